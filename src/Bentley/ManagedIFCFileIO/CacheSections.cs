/*
 * Integer codes for cache sections: ALL is -1, and the others are values from 1 to 7.
 */
namespace Bentley.ManagedIFCFileIO
{
    public enum CacheSections : int
    {
        CACHE_SECTION_ALL = -1,
        CACHE_SECTION_VALID = 7,
        CACHE_SECTION_MODEL = 6,
        CACHE_SECTION_GRAPHIC_ELMS = 4,
        CACHE_SECTION_CONTROL_ELMS = 2,
        CACHE_SECTION_NONMODEL = 1,
    }
}

namespace Bentley.ManagedIFCFileIO
{
    public class LoadStatusUpdater
    {
        // this is native point to MSDGNFile object
        unsafe private Bentley.Ustn.MSDgnFile* m_msDgnFile;

        /// <summary>
        /// Need to store a pointed to MSDgnFile object
        /// </summary>
        /// <param name="msDgnFileP"></param>
        unsafe public LoadStatusUpdater(Bentley.Ustn.MSDgnFile* msDgnFileP)
        {
            // The pointer is kept as given; this class neither copies nor frees the native object.
            m_msDgnFile = msDgnFileP;
        }
    }
}

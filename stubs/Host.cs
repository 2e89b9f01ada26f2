// Stand-in for the CAD host's native types, which Module1 uses only through pointers and
// signatures, and for the C runtime's exception types. Sizes are given where Module1 writes at
// fixed offsets. HostModels makes a model reference in the native host stand-in (dgnhost.dll).
using System;
using System.Runtime.InteropServices;

namespace Bentley.Ustn
{
    public struct MSDgnFile { }
    public struct DgnModelRef { }
    public struct DgnFile { }
    public struct DgnCache { }
    public struct DgnFileIO { }
    public struct ModelInfo { }
    public struct DgnFileHandle { }
    public struct DesignFileHeader { }
    public struct msElementDescr { }
    public struct ModelIndex { }
    public struct DgnIndex { }
    public struct IDgnFileLoadContext { }
    public struct IStorage { }
    public struct DgnModelReader { }
    public struct DgnModelWriter { }
    public struct EmbeddedFileList { }
    public struct CryptographerHash { }
    [StructLayout(LayoutKind.Sequential, Size = 2)]
    public struct DgnFileCapabilities { }
    [StructLayout(LayoutKind.Sequential, Size = 5656)]
    public struct tcbTag { }
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    public struct WString { }
    public enum DgnOpenStatus { }
    public enum DgnModelType { }
    public enum DgnFileOpenMode { }

    public static class HostModels
    {
        [DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr dgnHost_createModelRef(double unitsPerMeter);
        [DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr mdlModelRef_getCache(IntPtr modelRef);

        /// <summary>A new model reference with its own cache, in units of unitsPerMeter to the metre.</summary>
        public static IntPtr CreateModelRef(double unitsPerMeter)
        {
            return dgnHost_createModelRef(unitsPerMeter);
        }

        public static IntPtr GetCache(IntPtr modelRef)
        {
            return mdlModelRef_getCache(modelRef);
        }
    }
}

namespace Bentley.Memory
{
    public struct MemoryBlock { }
}

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    public struct StdString { }
    public struct StdAliasMap { }
}

public struct _s__ThrowInfo { }
public struct _EXCEPTION_POINTERS { }

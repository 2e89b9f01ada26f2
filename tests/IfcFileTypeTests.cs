/*
 * Checks Module1's native IFC file-type entry points by reading raw bytes at fixed offsets: the
 * file IO starts without a handle, the reader points back at the cache and the IO, capabilities
 * and settings are set, and closing drops the handle. A second test checks the connection options
 * placed in the extended parameters.
 */
using System;
using System.Linq;
using Bentley.DGNECPlugin;
using Bentley.Ustn;
using Xunit;

public unsafe class IfcFileTypeTests
{
    [Fact]
    public void OpensReadsSettingsAndClosesAnIfcFile()
    {
        IFCFileType type;
        DgnFile file;
        DgnCache cache;
        DgnFileIO* io = Module1.CreateIfcFileIO(&type, &file);
        Assert.False(Module1.HasFileHandle(io));
        // -1 at offset 8 means no handle.
        Assert.Equal(new IntPtr(-1), (IntPtr)Module1.GetFileHandle(io));
        Assert.Equal((IntPtr)(&file), *(IntPtr*)((byte*)io + 16));

        // Preset to all ones, so the check proves GetIfcCapabilities cleared it.
        ushort capabilities = 0xFFFF;
        Module1.GetIfcCapabilities(&type, (DgnFileCapabilities*)&capabilities);
        Assert.Equal(0, capabilities);

        DgnModelReader* reader;
        Assert.Equal(0, Module1.CreateIfcModelReader((IFCFileIO*)io, &reader, &cache));
        Assert.Equal((IntPtr)(&cache), *(IntPtr*)((byte*)reader + 4));
        Assert.Equal((IntPtr)io, *(IntPtr*)((byte*)reader + 12));

        tcbTag tcb;
        byte* settings = (byte*)&tcb;
        *(int*)(settings + 5480) = 2 | 8;
        Module1.InitTcbDefaults((IFCIOModelReader*)reader, &tcb);
        Assert.Equal(0.3, *(double*)(settings + 5616));
        Assert.Equal(1.0, *(double*)(settings + 5648));
        Assert.Equal(1 | 4 | 8, *(int*)(settings + 5480));

        *(IntPtr*)((byte*)io + 8) = new IntPtr(7);
        Assert.True(Module1.HasFileHandle(io));
        Assert.Equal(0, Module1.CloseIfcFile((IFCFileIO*)io));
        Assert.False(Module1.HasFileHandle(io));
        Module1.delete(reader);
        Module1.delete(io);
    }

    [Fact]
    public void ConnectionParametersCarryTheDgnEcOptions()
    {
        DgnECConnectionOptions options = DgnECConnectionOptions.GetOptions(Module1.CreateConnectionParameters());
        Assert.Equal(new[] { "AllowEditing=Yes", "DiscoverComponentTypes=ScanForSchemasStoredInTheFile" },
            options.ConnectionInfo.Fields.Select(field => field.Name + "=" + field.Value));
    }
}

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Bentley.Ustn;
using Bentley.ManagedIFCFileIO;
using Bentley.ECObjects.Schema;
using Bentley.DGNECPlugin;

internal partial class Module1
{
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern double mdlModelRef_getUnitsPerMeter(DgnModelRef* modelRef);

	/// <summary>
	/// The 32-byte IO object: the embedded DgnFileHandle at offset 4 with the handle itself at 8,
	/// -1 for no handle, and the DgnFile at 16. All other bytes are cleared.
	/// </summary>
	internal unsafe static IFCFileIO* ConstructIfcFileIO(IFCFileIO* s, DgnFile* pFile)
	{
		*s = default(IFCFileIO);
		*(nint*)((byte*)s + 8) = -1;
		*(DgnFile**)((byte*)s + 16) = pFile;
		return s;
	}
	/// <summary>The 20-byte reader: the cache at offset 4 and the file IO at 12.</summary>
	internal unsafe static IFCIOModelReader* ConstructIfcModelReader(IFCIOModelReader* s, DgnCache* pCache, IFCFileIO* pFileIO)
	{
		*s = default(IFCIOModelReader);
		*(DgnCache**)((byte*)s + 4) = pCache;
		*(IFCFileIO**)((byte*)s + 12) = pFileIO;
		return s;
	}
	/// <summary>
	/// File coordinates are in metres. Model units are divided by the model's units per metre on
	/// the way to the file (false) and multiplied by them on the way to the model (true).
	/// </summary>
	internal unsafe static IfcTransform ReadIfcTransform(string schemaName, [MarshalAs(UnmanagedType.U1)] bool toModel, DgnModelRef* pModelRef)
	{
		double unitsPerMeter = mdlModelRef_getUnitsPerMeter(pModelRef);
		return new IfcTransform(toModel ? unitsPerMeter : 1.0 / unitsPerMeter);
	}
	internal unsafe static IECSchema LocateSchema(string schemaName, DgnModelRef* pModelRef)
	{
		return ModelSchemas.Find(new IntPtr(pModelRef), schemaName);
	}
}

using System.Runtime.InteropServices;

/// <summary>The IO object of an open .ifc file: see Module1.ConstructIfcFileIO for its layout.</summary>
[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct IFCFileIO
{
}

/// <summary>The model reader of an .ifc file: see Module1.ConstructIfcModelReader for its layout.</summary>
[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct IFCIOModelReader
{
}

/// <summary>The IFC file type that the host asks for file IO and capabilities.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct IFCFileType
{
}

/// <summary>The 4-byte slot that holds a GC handle as a 32-bit value.</summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct ManagedHandle
{
}

internal enum __enative_startup_state
{
	__uninitialized,
	__initializing,
	__initialized
}

namespace CrtImplementationDetails
{
	/// <summary>The module's language support: its ManagedHandle holds the current load message.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct LanguageSupport
	{
	}

	internal class Progress
	{
		internal enum State
		{
			NotStarted,
			Started,
			Finished
		}
	}

	/// <summary>Names this module, for the handle of the module that holds it.</summary>
	internal class ThisModule
	{
	}
}

/*
 * Connects managed code to a native DGN host library and the C runtime. It declares P/Invoke entry
 * points, builds a wide-character string type over raw memory, and supplies an IFC file-IO layer
 * whose members mostly return fixed values. It also keeps the module's startup and unload
 * bookkeeping. The string helpers treat a struct as holding text inline at offset 4 while the int
 * at offset 24 (the capacity) is below 8, and a heap pointer at offset 4 otherwise, with the
 * length at offset 20. Startup and unload share static flags and an interlocked initialization
 * count, so domain teardown runs only when that count reaches zero.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using Bentley;
using Bentley.Ustn;
using Bentley.ManagedIFCFileIO;
using Bentley.ECObjects.Schema;
using Bentley.ECXAttributes;
using Bentley.ECSystem.Repository;
using Bentley.DGNECPlugin;

internal partial class Module1
{
	/// <summary>
	/// FixedAddressValueType keeps each of these statics at one address, so native code may hold a
	/// pointer to it. OnAppDomainUnload sets this flag to 1 with Interlocked.Exchange, so only the
	/// first unload or exit event runs its body. ResetExitInProgress sets it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int exitInProgress;
	/// <summary>
	/// The four progress states are returned to their default value by ResetProgressStateA through
	/// ResetProgressStateD.
	/// </summary>
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State progressStateA;
	[FixedAddressValueType]
	internal static bool startupFlag;
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State progressStateB;
	/// <summary>
	/// OnAppDomainUnload does nothing while this is 0, and ResetExitHooked sets it to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int exitHooked;
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State progressStateC;
	[FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State progressStateD;
	/// <summary>
	/// _initatexit_app_domain sets this to 32 entries for a 128-byte block, which is 4 bytes per
	/// entry.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;
	// The exit lists are held encoded, as void*: Mono cannot load a pointer to a function pointer.
	[FixedAddressValueType]
	internal unsafe static void* __onexitbegin_app_domain;
	/// <summary>
	/// _initatexit_app_domain sets this equal to the begin pointer, which marks the list as empty.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static void* __onexitend_app_domain;
	/// <summary>
	/// Holds the raw value of a GCHandle. Null means there is no token; GetManagedToken rebuilds
	/// the handle from it.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static void* managedTokenHandle;
	/// <summary>
	/// Counts how many callers hold the managed token. EnsureManagedToken increments it, and
	/// ReleaseAtexitDepth releases the token when it drops to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int atexitDepth;

	/// <summary>
	/// The exit-list begin pointers are stored only after going through this encoding, so a stored
	/// value must pass through _decode_pointer before it is dereferenced.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DllImport("MSVCR80.dll", EntryPoint = "_encode_pointer", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern void* _encode_pointer(void* ptr);
	[SuppressUnmanagedCodeSecurity]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DllImport("MSVCR80.dll", EntryPoint = "_decode_pointer", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern void* _decode_pointer(void* ptr);
	[SuppressUnmanagedCodeSecurity]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DllImport("MSVCR80.dll", EntryPoint = "_encoded_null", CallingConvention = CallingConvention.Cdecl)]
	public unsafe static extern void* _encoded_null();
	/// <summary>
	/// These C runtime wide-character primitives back the StdString helpers further down.
	/// CopyWideChars and MoveWideChars take the destination size in characters before the source
	/// pointer and count.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern void CopyWideString(char* s, char* @in);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern uint WideStringLength(char* s);
	/// <summary>
	/// ResetStdString and AssignSubstring call this with the destination capacity as the second
	/// argument, for example 8 when writing into the inline area.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern char* MoveWideChars(char* _First1, uint _Size, char* _First2, uint _Count);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern char* CopyWideChars(char* _First1, uint _Size, char* _First2, uint _Count);
	/// <summary>
	/// For ThisCall imports such as this one, the first argument is the native object that the
	/// member acts on.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	public unsafe static extern MSDgnFile* GetCacheFile(DgnCache* s);
	/// <summary>
	/// ResizeStdString calls this when a requested size is above 2147483646 characters.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public static void ThrowLengthError()
	{
		throw new ArgumentException("string too long");
	}
	/// <summary>
	/// AssignSubstring and EraseChars call this when an offset lies past the current length. An
	/// offset equal to the length is allowed.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public static void ThrowOutOfRange()
	{
		throw new ArgumentOutOfRangeException(null, "invalid string position");
	}
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern int mdlOutput_messageCenterW(int messageType, char* pMessage, char* pNoEncMessage, int resolveToWChar);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern DgnFile* mdlModelRef_getDgnFile(DgnModelRef* modelRef);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern void dgnFileObj_setHighestElementID(DgnFile* dgnFile, ulong id);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern int mdlColor_saveExtendedTable(DgnModelRef* modelRef);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern void dgnFileObj_clearModelIndexDirty(DgnFile* dgn);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern void dgnFileObj_setNonModelFilled(DgnFile* dgn);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern int dgnModelRef_getRootForCache(DgnModelRef** ppModelRef, DgnCache* pCache);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern uint mdlElmdscr_read(msElementDescr** ppElmDscr, uint elemNum, DgnModelRef* modelRef, int useFilePos, uint* pUnkVal);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern int dgnCache_loadDscrFromFile(DgnCache* pCache, msElementDescr* pDscr, double sortVal);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern int mdlCnv_convertMultibyteToUnicode(sbyte* szMultibyte, int MultibyteCount, char* szWChar, int WCharChCount);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern int msDgnFile_getDgnSeedFile(char* seedFileName);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern int mdlFile_validDesignFile(int* handle, int* reserved, int* pFormat, int* pDesignDimen, byte** ppBufPtr, int* pBufSize, sbyte* fileName);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern int msDgnFile_release(DgnFile* pDgnFile);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	public unsafe static extern void SetModelName(ModelInfo* s, char* name);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	public unsafe static extern void SetModelDescription(ModelInfo* s, char* description);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	public unsafe static extern void CopyModelInfo(ModelInfo* s, ModelInfo* source);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern DgnCache* mdlModelRef_getCache(DgnModelRef* modelRef);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern ModelInfo* dgnCache_getModelInfoP(DgnCache* pCache);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern int msDgnFile_modelRefFromModelID(DgnModelRef** ppModelRef, int* fileIndicies, DgnFile* dgnFile, int modelId, int fileIndex, int forEditing, int loadVisibleAttachments);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern DgnOpenStatus msDgnFile_loadFromFileName(DgnFile** ppDgnFile, char* fileName, int fileAccess, int* fileIndicies, int fileIndex, IDgnFileLoadContext* pLoadContext);
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void SetDgnFileFlag(DgnFile* s, int flag);
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void msDgnFile_appendToModelIndex(DgnFile* dgnFile, ModelInfo* pModelInfo, int addToHardEof);
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int msDgnFile_createCache(DgnCache** uppCache, DgnFile* dgnFile, ModelInfo* pModelInfo, int fileAccess, int addToHardEOF);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DeleteModelInfo(ModelInfo* s);
	/// <summary>
	/// createID is marshalled as a one-byte bool to match the native signature. The same applies to
	/// the other U1 bool parameters here.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern ModelInfo* CreateModelInfo(ModelInfo* s, DgnModelType dmType, char* pName, [MarshalAs(UnmanagedType.U1)] bool createID);
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void CloseFileHandle(DgnFileHandle* s);
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern DgnOpenStatus OpenFileHandle(DgnFileHandle* s, char* fileName, DgnFileOpenMode openMode, [MarshalAs(UnmanagedType.U1)] bool __unnamed003, bool* __unnamed004, int* __unnamed005);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern int strcmpi(sbyte* _Str1, sbyte* _Str2);
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void mdlFile_parseName(sbyte* fileSpec, sbyte* dir, sbyte* fileName, sbyte* fileExt, sbyte* version);
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int util_waccess(char* pFileName, int mode);
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int mdlSystem_getenvW(char* pEnvName, char* wStrValue, uint env_cfg_type);
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern void mdlSystem_freeCfgVarBuffer(sbyte* mbFreeStr);
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* mdlSystem_expandCfgVar(sbyte* pEnvName);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int SetFileHandlePath(DgnFileHandle* s, char* path);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern DgnFileHandle* CloneFileHandle(DgnFileHandle* s);
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void mdlElmdscr_freeAll(msElementDescr** ppElm);
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* MSWCharToChar(sbyte* newCharStr, char* wcharStr, uint maxOutLen);
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern char* CharToMSWChar(char* newWCharStr, sbyte* oldCharStr, uint maxOutWChLen);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void __CxxUnregisterExceptionObject(void* _ExceptionObj, int _FrameCheck);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxQueryExceptionSize();
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern int __CxxDetectRethrow(void* _ExceptionObj);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxRegisterExceptionObject(void* _ExceptionObj, void* _RegistrationNode);
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int __CxxExceptionFilter(void* ppExcPtr, void* pType, int _PerformEH, void* _RN);
	/// <summary>
	/// The IFC factories use this for raw storage. If construction in that storage throws, the
	/// block is released with delete.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern void* AllocateMemory(uint size);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void _CxxThrowException(void* pExceptionObject, _s__ThrowInfo* pThrowInfo);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern void memutil_free(void* pMem);
	/// <summary>
	/// AllocateCharBuffer requests byte counts through this with a fixed tag. ResetStdString
	/// releases heap text with memutil_free, so heap buffers for the strings must come from this
	/// allocator.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern void* memutil_malloc(uint size, int tag);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("dgnhost.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void FreeBlock(void* s);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public unsafe static extern void delete(void* ptr);
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public unsafe static extern void* _getFiberPtrId();
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern void _amsg_exit(int __unnamed001);
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern void __security_init_cookie();
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public static extern void Sleep(uint dwMilliseconds);

	/// <summary>
	/// Writes s and the exception message back to back with no separator. The stage messages set
	/// through SetManagedHandleMessage each end in a newline, so the two parts land on separate
	/// lines.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public static void LogExceptionWithMessage(string s, Exception innerException)
	{
		Console.Error.WriteLine(s + innerException.Message);
	}
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern void LogMessage(string s);
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void LogFlush();
	/// <summary>
	/// Puts the original failure and the cleanup failure on separate lines. ReleaseAfterFailure
	/// uses this when undoing a failed load throws as well.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public static void LogNestedException(Exception original, Exception nested)
	{
		Console.Error.WriteLine(original.Message + Environment.NewLine + nested.Message);
	}
	/// <summary>
	/// Subscribes to both DomainUnload and ProcessExit, so the handler can be raised twice.
	/// OnAppDomainUnload relies on its exitInProgress exchange to act only once.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	public static void RegisterUnloadHandler(EventHandler onProcessExit)
	{
		AppDomain.CurrentDomain.DomainUnload += onProcessExit;
		AppDomain.CurrentDomain.ProcessExit += onProcessExit;
	}
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _cexit();
	[SuppressUnmanagedCodeSecurity]
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* exceptionPointers);
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void terminate();

	/// <summary>
	/// WString is handled through the StdString helpers by a pointer cast, so both must share the
	/// same layout.
	/// </summary>
	internal unsafe static WString* InitWString(WString* s)
	{
		InitStdString((std.StdString*)s);
		return s;
	}
	internal unsafe static WString* InitWStringFromChars(WString* s, char* @in)
	{
		InitStdStringFromChars((std.StdString*)s, @in);
		return s;
	}
	/// <summary>
	/// When maxOutBytes is 0, the output size is derived from the length at offset 20 as two bytes
	/// per character plus two. For a length of 5 that gives 5*2+2 = 12 bytes. Otherwise the
	/// caller's limit is used. The result is whatever MSWCharToChar returns for the out buffer.
	/// </summary>
	internal unsafe static sbyte* CopyWStringToNarrow(WString* s, sbyte* @out, int maxOutBytes)
	{
		uint num;
		if (maxOutBytes == 0)
		{
			num = (uint)(*(int*)((byte*)s + 20) * 2 + 2);
		}
		else
		{
			num = (uint)maxOutBytes;
		}
		char* ptr = GetStdStringBuffer((std.StdString*)s);
		return MSWCharToChar(@out, ptr, num);
	}
	/// <summary>
	/// Frees any heap buffer and leaves the string empty in inline mode. It calls ResetStdString
	/// with _Built set and a new size of 0.
	/// </summary>
	internal unsafe static void ClearWString(WString* s)
	{
		ResetStdString((std.StdString*)s, true, 0u);
	}
	/// <summary>
	/// Returns true for any s without inspecting it.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsFileIOValid(DgnFileIO* s)
	{
		return true;
	}
	internal unsafe static int GetFileHash(DgnFileIO* s, CryptographerHash* hash)
	{
		return 0;
	}
	/// <summary>
	/// Returns 32768 without reading s or writing *ppStream. A model reader for IFC files is built
	/// by CreateIfcModelReader instead.
	/// </summary>
	internal unsafe static int GetModelReader(DgnFileIO* s, DgnModelReader** ppStream, DgnCache* pCache)
	{
		return 32768;
	}
	internal unsafe static int GetModelWriter(DgnFileIO* s, DgnModelWriter** ppStream, DgnCache* pCache, [MarshalAs(UnmanagedType.U1)] bool createIfNotThere)
	{
		return 32768;
	}
	/// <summary>
	/// The slot at offset 8 holds -1 when no handle is present, so any other value counts as having
	/// a handle.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasFileHandle(DgnFileIO* s)
	{
		uint num;
		if (*(int*)((byte*)s + 8) != -1)
		{
			num = 1u;
		}
		else
		{
			num = 0u;
		}
		return (byte)num != 0;
	}
	internal unsafe static int ReadDesignFileHeader(DgnFileIO* s, DesignFileHeader* pHdr)
	{
		return 32768;
	}
	internal unsafe static int SetStorage(DgnFileIO* s, IStorage* storage, [MarshalAs(UnmanagedType.U1)] bool isSameFile)
	{
		return 32768;
	}
	internal unsafe static int ReadModelIndex(DgnFileIO* s, ModelIndex* pModelIndex)
	{
		return 0;
	}
	internal unsafe static int ReadCellTypeIndex(DgnFileIO* s, ModelIndex* pModelIndex, DgnIndex* pCellTypeIndex)
	{
		return 0;
	}
	internal unsafe static int WriteDesignFileHeader(DgnFileIO* s, DesignFileHeader* pHdr)
	{
		return 32768;
	}
	internal unsafe static int SetFileCache(DgnFileIO* s, DgnCache* pCache)
	{
		return 32768;
	}
	internal unsafe static int GetFileStorage(DgnFileIO* s, void** pStorage)
	{
		return 32768;
	}
	internal unsafe static int GetFileStream(DgnFileIO* s, void** pStream)
	{
		return 32768;
	}
	/// <summary>
	/// Returns the raw slot at offset 8, the same slot HasFileHandle tests against -1.
	/// </summary>
	internal unsafe static void* GetFileHandle(DgnFileIO* s)
	{
		return *(void**)((byte*)s + 8);
	}
	/// <summary>
	/// Returns the same stored value as GetFileHandle; no duplicate handle is created here.
	/// </summary>
	internal unsafe static void* GetFileHandleCopy(DgnFileIO* s)
	{
		return *(void**)((byte*)s + 8);
	}
	internal unsafe static int GetFileStatus(DgnFileIO* s)
	{
		return 32768;
	}
	/// <summary>
	/// The reload and save notifications below do nothing.
	/// </summary>
	internal unsafe static void NotifyBeforeReload(DgnFileIO* s, [MarshalAs(UnmanagedType.U1)] bool beforeReload)
	{
	}
	internal unsafe static void NotifyAfterReload(DgnFileIO* s)
	{
	}
	internal unsafe static int SaveFile(DgnFileIO* s, [MarshalAs(UnmanagedType.U1)] bool doFullSave)
	{
		return 32768;
	}
	internal unsafe static void NotifyAfterSave(DgnFileIO* s, [MarshalAs(UnmanagedType.U1)] bool fromSaveAs)
	{
	}
	/// <summary>
	/// The embedding members below do nothing. They return 98305 for operations, or null for the
	/// list and file getters.
	/// </summary>
	internal unsafe static int EmbedFile(DgnFileIO* s, char* fileName, char* embedName, std.StdAliasMap* aliases, IDgnFileLoadContext* pLoadContext)
	{
		return 98305;
	}
	internal unsafe static int ExtractEmbeddedFile(DgnFileIO* s, uint embeddedFileId, std.StdAliasMap* aliases)
	{
		return 98305;
	}
	internal unsafe static int RemoveEmbeddedFile(DgnFileIO* s, uint embeddedFileId)
	{
		return 98305;
	}
	internal unsafe static EmbeddedFileList* GetEmbeddedFileList(DgnFileIO* s)
	{
		return null;
	}
	internal unsafe static int CreateEmbeddedFileIO(DgnFileIO* s, DgnFileIO** newFileIO, DgnFile* pFile, uint embeddedID)
	{
		return 98305;
	}
	internal unsafe static int CloseEmbeddedFiles(DgnFileIO* s)
	{
		return 98305;
	}
	internal unsafe static DgnFile* GetEmbeddedDgnFile(DgnFileIO* s, uint* id)
	{
		return null;
	}
	internal unsafe static void SetCacheForIO(DgnFileIO* s, DgnCache* pCache)
	{
	}
	internal unsafe static void SetDgnFileForIO(DgnFileIO* s, DgnFile* pFile)
	{
	}
	/// <summary>
	/// Ignores the donor and header and returns 32768.
	/// </summary>
	internal unsafe static int InitIfcFromDonor(IFCFileIO* s, DesignFileHeader* pHdr, char* pFileName, DgnFileIO* pDonor)
	{
		return 32768;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsIfcReadOnly(IFCFileIO* s)
	{
		return false;
	}
	/// <summary>
	/// Returns 104 for any s, independent of the actual file.
	/// </summary>
	internal unsafe static int GetIfcFileSize(IFCFileIO* s)
	{
		return 104;
	}
	internal unsafe static int GetIfcModelWriter(IFCFileIO* s, DgnModelWriter** ppStream, DgnCache* pCache, [MarshalAs(UnmanagedType.U1)] bool createIfNotThere)
	{
		return 32768;
	}
	internal unsafe static int ReadIfcHeader(IFCFileIO* s, DesignFileHeader* pHdr)
	{
		return 32768;
	}
	internal unsafe static int GetIfcStatus(IFCFileIO* s)
	{
		return 32768;
	}
	internal unsafe static int SaveIfcFile(IFCFileIO* s, [MarshalAs(UnmanagedType.U1)] bool doFullSave)
	{
		return 32768;
	}
	internal unsafe static int GetIfcVersion(IFCFileIO* s)
	{
		return 32768;
	}
	internal unsafe static int GetIfcFlags(IFCFileIO* s)
	{
		return 32768;
	}
	internal unsafe static void* GetIfcStorage(IFCFileIO* s)
	{
		return null;
	}
	internal unsafe static int GetIfcStorageStream(IFCFileIO* s, void** pStorage)
	{
		return 32768;
	}
	internal unsafe static int SetIfcFileTime(IFCFileIO* s, double fileTime)
	{
		return 32768;
	}
	internal unsafe static void* GetIfcHandle(IFCFileIO* s)
	{
		return null;
	}
	internal unsafe static int GetIfcStream(IFCFileIO* s, void** pStorage)
	{
		return 32768;
	}
	internal unsafe static double GetIfcFileTime(IFCFileIO* s)
	{
		return 0.0;
	}
	internal unsafe static int GetIfcLastError(IFCFileIO* s)
	{
		return 32768;
	}
	/// <summary>
	/// Builds the object in a 32-byte block from AllocateMemory. flag becomes true only after
	/// ConstructIfcFileIO returns, so the finally block frees the block only when construction
	/// threw. A null allocation yields null, and the caller owns the returned object.
	/// </summary>
	internal unsafe static DgnFileIO* CreateIfcFileIO(IFCFileType* s, DgnFile* pFile)
	{
		IFCFileIO* ptr = (IFCFileIO*)AllocateMemory(32u);
		bool flag = false;
		DgnFileIO* result;
		try
		{
			if (ptr != null)
			{
				result = (DgnFileIO*)ConstructIfcFileIO(ptr, pFile);
				flag = true;
			}
			else
			{
				result = null;
				flag = true;
			}
		}
		finally
		{
			// flag is false only if an exception left the try block before construction finished.
			if (!flag)
			{
				delete(ptr);
			}
		}
		return result;
	}
	/// <summary>
	/// Clears the first two capability bytes and leaves the rest of the struct untouched.
	/// </summary>
	internal unsafe static void GetIfcCapabilities(IFCFileType* s, DgnFileCapabilities* capabilities)
	{
		*(sbyte*)capabilities = 0;
		*(sbyte*)((byte*)capabilities + 1) = 0;
	}
	/// <summary>
	/// Uses the same allocate-then-construct pattern with a 20-byte block. It writes the new reader
	/// to *ppStream and returns 0 even when the allocation gave null, in which case *ppStream is
	/// null.
	/// </summary>
	internal unsafe static int CreateIfcModelReader(IFCFileIO* s, DgnModelReader** ppStream, DgnCache* pCache)
	{
		IFCIOModelReader* ptr = (IFCIOModelReader*)AllocateMemory(20u);
		bool flag = false;
		IFCIOModelReader* value;
		try
		{
			if (ptr != null)
			{
				value = ConstructIfcModelReader(ptr, pCache, s);
				flag = true;
			}
			else
			{
				value = null;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				delete(ptr);
			}
		}
		*ppStream = (DgnModelReader*)value;
		return 0;
	}
	/// <summary>
	/// The file handle is embedded at offset 4 inside the IFC IO object and is closed in place. The
	/// result is always 0.
	/// </summary>
	internal unsafe static int CloseIfcFile(IFCFileIO* s)
	{
		CloseFileHandle((DgnFileHandle*)((byte*)s + 4));
		return 0;
	}
	/// <summary>
	/// Writes fixed default doubles at offsets 5592 to 5648 of the settings block. The int at 5480
	/// has the 2 bit cleared and the 1 and 4 bits set, while other bits are kept. For example, 6
	/// &amp; ~2 gives 4, and 4 | 5 gives 5.
	/// </summary>
	internal unsafe static void InitTcbDefaults(IFCIOModelReader* s, tcbTag* pTcb)
	{
		*(double*)((byte*)pTcb + 5616) = 0.3;
		*(double*)((byte*)pTcb + 5608) = 1.0;
		*(double*)((byte*)pTcb + 5600) = 1.0;
		*(double*)((byte*)pTcb + 5592) = 1.0;
		*(int*)((byte*)pTcb + 5480) = (*(int*)((byte*)pTcb + 5480) & ~2) | 5;
		*(double*)((byte*)pTcb + 5648) = 1.0;
		*(double*)((byte*)pTcb + 5640) = 1.0;
		*(double*)((byte*)pTcb + 5632) = 1.0;
		*(double*)((byte*)pTcb + 5624) = 1.0;
	}
	/// <summary>
	/// LocateSchema is tried first. Only if it returns null is the schema looked up among those
	/// stored in the model's cache, and whatever that lookup returns is passed back.
	/// </summary>
	internal unsafe static Bentley.ECObjects.Schema.IECSchema FindOrLoadSchema(string schemaName, DgnModelRef* pModelRef)
	{
		IECSchema iECSchema = LocateSchema(schemaName, pModelRef);
		if (iECSchema == null)
		{
			// The cache pointer is wrapped in an IntPtr because the lookup takes a managed pointer
			// value.
			iECSchema = ECXAttributes.FindStoredSchema(new IntPtr(mdlModelRef_getCache(pModelRef)), schemaName, 1, 0);
		}
		return iECSchema;
	}
	/// <summary>
	/// The ConnectionInfo is sized for 2 fields, and exactly indexes 0 and 1 are filled. Adding a
	/// field needs a larger size here. The options are attached to a fresh parameter set, which is
	/// returned.
	/// </summary>
	internal static IExtendedParameters CreateConnectionParameters()
	{
		ConnectionInfo connectionInfo = new ConnectionInfo(2);
		connectionInfo.Fields[0] = new ConnectionFieldInfo("AllowEditing", "Yes");
		connectionInfo.Fields[1] = new ConnectionFieldInfo("DiscoverComponentTypes", "ScanForSchemasStoredInTheFile");
		IExtendedParameters extendedParameters = ExtendedParameters.Create();
		DgnECConnectionOptions options = new DgnECConnectionOptions(connectionInfo);
		DgnECConnectionOptions.SetOptions(extendedParameters, options);
		return extendedParameters;
	}
	/// <summary>
	/// The capacity is set to 7 before the length, so GetStdStringData picks the inline storage at
	/// offset 4 when the length is written.
	/// </summary>
	internal unsafe static std.StdString* InitStdString(std.StdString* s)
	{
		*(int*)((byte*)s + 24) = 7;
		SetStdStringLength(s, 0u);
		return s;
	}
	internal unsafe static std.StdString* InitStdStringFromChars(std.StdString* s, char* _Ptr)
	{
		*(int*)((byte*)s + 24) = 7;
		SetStdStringLength(s, 0u);
		AssignChars(s, _Ptr);
		return s;
	}
	internal unsafe static void ReleaseStdString(std.StdString* s)
	{
		ResetStdString(s, true, 0u);
	}
	/// <summary>
	/// Measures the terminated source with WideStringLength, then hands off to the overload that
	/// takes an explicit count.
	/// </summary>
	internal unsafe static std.StdString* AssignChars(std.StdString* s, char* _Ptr)
	{
		return AssignChars(s, _Ptr, WideStringLength(_Ptr));
	}
	/// <summary>
	/// Acts only when the current length is at most the request and the capacity differs from it.
	/// The old length is saved and restored after a successful resize. For example, with length 3
	/// and capacity 7, a request of 20 grows the buffer and sets the length back to 3.
	/// </summary>
	internal unsafe static void ReserveCapacity(std.StdString* s, uint _Newcap)
	{
		uint num = (uint)(*(int*)((byte*)s + 20));
		if (num <= _Newcap && (uint)(*(int*)((byte*)s + 24)) != _Newcap)
		{
			uint num2 = num;
			if (ResizeStdString(s, _Newcap, true))
			{
				SetStdStringLength(s, num2);
			}
		}
	}
	/// <summary>
	/// Throws when _Roff is past the source length. It then copies min(_Count, length - _Roff)
	/// characters. For example, with a source length of 10, _Roff 3 and _Count uint.MaxValue, 7
	/// characters are copied.
	/// </summary>
	internal unsafe static std.StdString* AssignSubstring(std.StdString* s, std.StdString* _Right, uint _Roff, uint _Count)
	{
		if ((uint)(*(int*)((byte*)_Right + 20)) < _Roff)
		{
			ThrowOutOfRange();
		}
		uint num = (uint)(*(int*)((byte*)_Right + 20)) - _Roff;
		if (_Count < num)
		{
			num = _Count;
		}
		// When assigning from itself, the tail after num + _Roff is erased first and then the
		// first _Roff characters. Erasing the head first would shift the tail and invalidate the
		// first offset.
		if (s == _Right)
		{
			EraseChars(s, num + _Roff, uint.MaxValue);
			EraseChars(s, 0u, _Roff);
		}
		else if (ResizeStdString(s, num, false))
		{
			MoveWideChars(GetStdStringData(s), (uint)(*(int*)((byte*)s + 24)), GetStdStringBuffer(_Right) + _Roff, num);
			SetStdStringLength(s, num);
		}
		return s;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ResizeStdString(std.StdString* s, uint _Newsize, [MarshalAs(UnmanagedType.U1)] bool _Trim)
	{
		if (2147483646u < _Newsize)
		{
			ThrowLengthError();
		}
		if ((uint)(*(int*)((byte*)s + 24)) < _Newsize)
		{
			GrowStdString(s, _Newsize, (uint)(*(int*)((byte*)s + 20)));
		}
		else if (_Trim && _Newsize < 8u)
		{
			uint val;
			uint mysize = (uint)(*(int*)((byte*)s + 20));
			if (_Newsize < mysize)
			{
				val = _Newsize;
			}
			else
			{
				val = mysize;
			}
			ResetStdString(s, true, val);
		}
		else if (_Newsize == 0u)
		{
			SetStdStringLength(s, 0u);
		}
		return 0u < _Newsize;
	}
	/// <summary>
	/// In heap mode, the first _Newsize characters are moved into the 8-character inline area
	/// before the heap block is freed, so the copy reads memory that is still valid. In every case
	/// the string ends in inline mode (capacity 7) with the given length.
	/// </summary>
	internal unsafe static void ResetStdString(std.StdString* s, [MarshalAs(UnmanagedType.U1)] bool _Built, uint _Newsize)
	{
		if (_Built && 8u <= (uint)(*(int*)((byte*)s + 24)))
		{
			nint num = *(nint*)((byte*)s + 4);
			if (0u < _Newsize)
			{
				// _Newsize must be at most 8 here, which ResizeStdString ensures by trimming only
				// for sizes below 8.
				MoveWideChars((char*)((byte*)s + 4), 8u, (char*)num, _Newsize);
			}
			memutil_free((void*)num);
		}
		*(int*)((byte*)s + 24) = 7;
		SetStdStringLength(s, _Newsize);
	}
	/// <summary>
	/// With a capacity of 8 or more, offset 4 holds a heap pointer; otherwise the characters start
	/// at offset 4 itself.
	/// </summary>
	internal unsafe static char* GetStdStringData(std.StdString* s)
	{
		nint value;
		if (8u <= (uint)(*(int*)((byte*)s + 24)))
		{
			value = *(nint*)((byte*)s + 4);
		}
		else
		{
			value = (nint)((byte*)s + 4);
		}
		return (char*)value;
	}
	/// <summary>
	/// Chooses between the heap pointer and the inline area on the same capacity test as
	/// GetStdStringData.
	/// </summary>
	internal unsafe static char* GetStdStringBuffer(std.StdString* s)
	{
		nint value;
		if (8u <= (uint)(*(int*)((byte*)s + 24)))
		{
			value = *(nint*)((byte*)s + 4);
		}
		else
		{
			value = (nint)((byte*)s + 4);
		}
		return (char*)value;
	}
	/// <summary>
	/// Throws when _Off is past the length and clamps _Count to the characters left. The tail is
	/// then shifted left and the length reduced. For example, with length 10, _Off 2 and _Count 3,
	/// 5 characters move from position 5 to 2 and the length becomes 7. With _Count 100, the count
	/// clamps to 8 and the length becomes 2.
	/// </summary>
	internal unsafe static std.StdString* EraseChars(std.StdString* s, uint _Off, uint _Count)
	{
		if ((uint)(*(int*)((byte*)s + 20)) < _Off)
		{
			ThrowOutOfRange();
		}
		uint mysize = (uint)(*(int*)((byte*)s + 20));
		if (mysize - _Off < _Count)
		{
			_Count = mysize - _Off;
		}
		// A count of 0, either passed in or after clamping at the end of the string, leaves the
		// string unchanged.
		if (0u < _Count)
		{
			CopyWideCharsOverlap(GetStdStringData(s) + _Off, (uint)(*(int*)((byte*)s + 24)) - _Off, GetStdStringData(s) + (_Off + _Count), mysize - _Off - _Count);
			SetStdStringLength(s, (uint)(*(int*)((byte*)s + 20)) - _Count);
		}
		return s;
	}
	/// <summary>
	/// Tests the half-open range from the data start up to data plus length, so a pointer to the
	/// terminator counts as outside.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInsideStdString(std.StdString* s, char* _Ptr)
	{
		if (_Ptr >= GetStdStringData(s) && GetStdStringData(s) + *(int*)((byte*)s + 20) > _Ptr)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Converts a character count to bytes by shifting left once, so 10 characters request 20
	/// bytes. No extra room for a terminator is added here.
	/// </summary>
	internal unsafe static char* AllocateCharBuffer(Bentley.Memory.MemoryBlock* s, uint _Count)
	{
		return (char*)memutil_malloc(_Count << 1, 1299005804);
	}
	internal unsafe static char* MoveWideCharsChecked(char* _First1, uint _Size, char* _First2, uint _Count)
	{
		return MoveWideChars(_First1, _Size, _First2, _Count);
	}
	internal unsafe static char* CopyWideCharsOverlap(char* _First1, uint _Size, char* _First2, uint _Count)
	{
		return CopyWideChars(_First1, _Size, _First2, _Count);
	}
	/// <summary>
	/// Returns false only when __native_dllmain_reason is 0 or 1 and __native_vcclrit_reason is
	/// uint.MaxValue. For example, a dllmain reason of 1 with the other at uint.MaxValue gives
	/// false. A dllmain reason of uint.MaxValue gives true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsNativeRuntimeUnloading()
	{
		int num;
		if (__native_dllmain_reason == uint.MaxValue)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		if ((byte)num == 0)
		{
			return true;
		}
		int num2;
		if (__native_vcclrit_reason == uint.MaxValue)
		{
			num2 = 0;
		}
		else
		{
			num2 = 1;
		}
		if ((byte)num2 != 0)
		{
			return true;
		}
		int num3;
		if (__native_dllmain_reason != 1u && __native_dllmain_reason != 0u)
		{
			num3 = 1;
		}
		else
		{
			num3 = 0;
		}
		return (byte)num3 != 0;
	}
	/// <summary>
	/// Returns 0 whatever the cookie is.
	/// </summary>
	internal unsafe static int KeepAliveCookie(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}
	/// <summary>
	/// True when per-process data exists but is not yet initialized, or when native data exists, is
	/// not initialized, and the native startup state is still its default value.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsStartupPending()
	{
		int num;
		if ((HasPerProcessData() && !perProcessInitialized) || (HasNativeData() && !nativeInitialized && __native_startup_state == default(__enative_startup_state)))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}
	/// <summary>
	/// The reset helpers below restore the shared flags and progress states to their starting
	/// values. With exitHooked at 0, OnAppDomainUnload becomes a no-op.
	/// </summary>
	internal static void ResetExitHooked()
	{
		exitHooked = 0;
	}
	internal static void ResetExitInProgress()
	{
		exitInProgress = 0;
	}
	internal static void ResetStartupFlag()
	{
		startupFlag = false;
	}
	internal static void ResetProgressStateC()
	{
		progressStateC = default(CrtImplementationDetails.Progress.State);
	}
	internal static void ResetProgressStateB()
	{
		progressStateB = default(CrtImplementationDetails.Progress.State);
	}
	internal static void ResetProgressStateD()
	{
		progressStateD = default(CrtImplementationDetails.Progress.State);
	}
	internal static void ResetProgressStateA()
	{
		progressStateA = default(CrtImplementationDetails.Progress.State);
	}
	/// <summary>
	/// The handle's message is replaced before each stage. A failure caught in LoadLanguageSupport
	/// therefore logs the message of the stage last entered.
	/// </summary>
	internal unsafe static void StartDefaultDomain(CrtImplementationDetails.LanguageSupport* s)
	{
		SetManagedHandleMessage((ManagedHandle*)s, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeDefaultDomain();
	}
	[DebuggerStepThrough]
	internal unsafe static void RegisterForUnload(CrtImplementationDetails.LanguageSupport* s)
	{
		SetManagedHandleMessage((ManagedHandle*)s, "The C++ module failed to load during registration for the unload events.\n");
		RegisterUnloadHandler(OnAppDomainUnload);
	}
	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}
	/// <summary>
	/// Runs the exit callback and clears the per-process flag. _cexit and the reset of the native
	/// startup state happen only when native init came from the constructor. nativeInitialized is
	/// cleared in every case, and the result is always 0.
	/// </summary>
	internal unsafe static int RunExitCleanup(void* cookie)
	{
		_exit_callback();
		perProcessInitialized = false;
		if (nativeInitializedFromConstructor)
		{
			_cexit();
			__native_startup_state = default(__enative_startup_state);
			nativeInitializedFromConstructor = false;
		}
		nativeInitialized = false;
		return 0;
	}
	/// <summary>
	/// Acts only if exitHooked is set and this is the first call to swap exitInProgress to 1. The
	/// app exit callback runs before the default domain is torn down.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void OnAppDomainUnload(object source, EventArgs arguments)
	{
		if (exitHooked != 0 && Interlocked.Exchange(ref exitInProgress, 1) == 0)
		{
			// Only the caller that drops the count to 0 uninitializes the default domain. For
			// example, a count of 2 becomes 1, and only the callback runs.
			bool num = Interlocked.Decrement(ref initializationCount) == 0;
			_app_exit_callback();
			if (num)
			{
				UninitializeDefaultDomain();
			}
		}
	}
	/// <summary>
	/// Undoes the count increment from LoadLanguageSupport without the exitInProgress guard. If
	/// that cleanup throws, both exceptions are logged and nothing is rethrown.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void ReleaseAfterFailure(CrtImplementationDetails.LanguageSupport* s, Exception innerException)
	{
		try
		{
			bool flag = Interlocked.Decrement(ref initializationCount) == 0;
			RunAppExitCallback();
			if (flag)
			{
				UninitializeDefaultDomain();
			}
		}
		catch (Exception nested)
		{
			LogNestedException(innerException, nested);
		}
	}
	/// <summary>
	/// Any exception from initialization is logged with the current stage message and not rethrown
	/// to the caller.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void LoadLanguageSupport(CrtImplementationDetails.LanguageSupport* s)
	{
		bool flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetManagedHandleMessage((ManagedHandle*)s, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// The increment and flag = true sit in the finally block of an empty try inside a
				// constrained region. This keeps them together, so the catch block undoes the
				// count only if it was really raised.
				Interlocked.Increment(ref initializationCount);
				flag = true;
			}
			InitializeLanguageSupport(s);
		}
		catch (Exception e)
		{
			if (flag)
			{
				ReleaseAfterFailure(s, e);
			}
			LogExceptionWithMessage(GetManagedHandleMessage((ManagedHandle*)s), e);
		}
	}
	internal unsafe static CrtImplementationDetails.LanguageSupport* AllocateLanguageHandle(CrtImplementationDetails.LanguageSupport* s)
	{
		AllocateManagedHandle((ManagedHandle*)s);
		return s;
	}
	internal unsafe static void FreeLanguageHandle(CrtImplementationDetails.LanguageSupport* s)
	{
		FreeManagedHandle((ManagedHandle*)s);
	}
	/// <summary>
	/// Allocates a GCHandle with a null target and stores its value as an int in the first four
	/// bytes. The other ManagedHandle helpers rebuild the handle from that int.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static ManagedHandle* AllocateManagedHandle(ManagedHandle* s)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(int*)s = (int)value.ToPointer();
		return s;
	}
	/// <summary>
	/// Zeroes the slot after freeing it, so the stale handle value is not left behind.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeManagedHandle(ManagedHandle* s)
	{
		IntPtr value = new IntPtr(*(int*)s);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Free();
		*(int*)s = 0;
	}
	/// <summary>
	/// Replaces the handle's target with the message string; any earlier message is dropped.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static ManagedHandle* SetManagedHandleMessage(ManagedHandle* s, string message)
	{
		IntPtr value = new IntPtr(*(int*)s);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = message;
		return s;
	}
	/// <summary>
	/// Returns the last message set, or null if none has been set since the handle was allocated.
	/// </summary>
	internal unsafe static string GetManagedHandleMessage(ManagedHandle* s)
	{
		IntPtr value = new IntPtr(*(int*)s);
		GCHandle gCHandle = (GCHandle)value;
		return (string)gCHandle.Target;
	}
	/// <summary>
	/// Returns the boxed GCHandle when managedTokenHandle is set, and null otherwise.
	/// HasManagedToken only tests that result for null.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static ValueType GetManagedToken()
	{
		if (managedTokenHandle != null)
		{
			IntPtr value = new IntPtr(managedTokenHandle);
			return GCHandle.FromIntPtr(value);
		}
		return null;
	}
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasManagedToken()
	{
		return GetManagedToken() != null;
	}
	/// <summary>
	/// When no token exists, it creates one and resets the depth to 0. It then increments in every
	/// case, so the first call leaves the depth at 1 and each later call adds one.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void EnsureManagedToken()
	{
		if (!HasManagedToken())
		{
			object value = new object();
			managedTokenHandle = null;
			SetManagedToken(value);
			atexitDepth = 0;
		}
		atexitDepth++;
	}
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnsureManagedTokenReady()
	{
		EnsureManagedToken();
		return HasManagedToken();
	}
	/// <summary>
	/// Each call pairs with one EnsureManagedToken. The token is released when the depth returns to
	/// 0.
	/// </summary>
	[DebuggerStepThrough]
	internal static void ReleaseAtexitDepth()
	{
		atexitDepth--;
		if (atexitDepth == 0)
		{
			ReleaseManagedToken();
		}
	}
	/// <summary>
	/// Returns 1 only when a token is available. It then allocates 128 bytes for 32 entries and
	/// stores the encoded start as both begin and end, meaning an empty list. Otherwise it returns
	/// 0 and leaves the list fields as they were.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		int result = 0;
		if (EnsureManagedTokenReady())
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			atexitBegin = _encode_pointer(intPtr.ToPointer());
			atexitEnd = atexitBegin;
			atexitListSize = 32u;
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Same setup as _initatexit_m, but for the per-domain list. It returns 1 even when no token is
	/// available, in which case the list fields are left unchanged.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		if (EnsureManagedTokenReady())
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = _encode_pointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
	}
	/// <summary>
	/// Reads the function-pointer value as a metadata token by casting it to int. It resolves that
	/// token against this module and returns the method's native entry point.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		RuntimeMethodHandle methodHandle = GetThisModuleHandle().ResolveMethodHandle((int)methodToken);
		return (delegate*<void*>)methodHandle.GetFunctionPointer().ToPointer();
	}
}

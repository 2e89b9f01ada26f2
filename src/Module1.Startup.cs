using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
	[FixedAddressValueType]
	internal static int initializationCount;
	[FixedAddressValueType]
	internal unsafe static void* atexitBegin;
	[FixedAddressValueType]
	internal unsafe static void* atexitEnd;
	[FixedAddressValueType]
	internal static uint atexitListSize;
	// uint.MaxValue: no DLL notification has been recorded.
	[FixedAddressValueType]
	internal static uint __native_dllmain_reason = uint.MaxValue;
	[FixedAddressValueType]
	internal static uint __native_vcclrit_reason = uint.MaxValue;
	[FixedAddressValueType]
	internal static __enative_startup_state __native_startup_state;
	[FixedAddressValueType]
	internal static bool perProcessInitialized;
	[FixedAddressValueType]
	internal static bool nativeInitialized;
	[FixedAddressValueType]
	internal static bool nativeInitializedFromConstructor;

	/// <summary>
	/// The module's start: the language support is loaded once, when the assembly is first used,
	/// with a handle that carries the message of the step under way.
	/// </summary>
	unsafe static Module1()
	{
		CrtImplementationDetails.LanguageSupport languageSupport;
		AllocateLanguageHandle(&languageSupport);
		try
		{
			LoadLanguageSupport(&languageSupport);
		}
		finally
		{
			FreeLanguageHandle(&languageSupport);
		}
	}
	internal unsafe static void InitializeLanguageSupport(CrtImplementationDetails.LanguageSupport* s)
	{
		StartDefaultDomain(s);
		_initatexit_app_domain();
		RegisterForUnload(s);
		// From here on the unload handler runs the exit.
		exitHooked = 1;
	}
	/// <summary>
	/// The per-process start: the native side, then the per-process exit list, each only once;
	/// RunExitCleanup undoes both.
	/// </summary>
	internal static void InitializeDefaultDomain()
	{
		if (HasNativeData() && !nativeInitialized)
		{
			// A native start still under way cannot be entered again from here.
			if (__native_startup_state == __enative_startup_state.__initializing)
			{
				throw new InvalidOperationException("The native start of the module is already under way.");
			}
			// A native side started elsewhere is not this module's to end.
			if (__native_startup_state == __enative_startup_state.__uninitialized)
			{
				__native_startup_state = __enative_startup_state.__initialized;
				nativeInitializedFromConstructor = true;
			}
			nativeInitialized = true;
		}
		if (HasPerProcessData() && !perProcessInitialized)
		{
			_initatexit_m();
			perProcessInitialized = true;
		}
	}
	internal unsafe static void UninitializeDefaultDomain()
	{
		RunExitCleanup(null);
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasPerProcessData()
	{
		// The module keeps per-process data: its exit list.
		return true;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasNativeData()
	{
		// The module keeps native data: the state of the native libraries it calls.
		return true;
	}
	internal unsafe static void _app_exit_callback()
	{
		RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain, ref __exit_list_size_app_domain);
	}
	internal unsafe static void _exit_callback()
	{
		RunExitList(ref atexitBegin, ref atexitEnd, ref atexitListSize);
	}
	/// <summary>
	/// Runs an exit list from its last entry back to its first, frees it and gives back the depth
	/// taken when it was made. A list not made, or already run, has size 0 and is left alone.
	/// </summary>
	internal unsafe static void RunExitList(ref void* begin, ref void* end, ref uint size)
	{
		if (size == 0u)
		{
			return;
		}
		size = 0u;
		void** first = (void**)_decode_pointer(begin);
		void** last = (void**)_decode_pointer(end);
		while (last > first)
		{
			last--;
			delegate*<void> callback = (delegate*<void>)*last;
			if (callback != null)
			{
				callback();
			}
		}
		Marshal.FreeHGlobal((IntPtr)first);
		begin = _encoded_null();
		end = begin;
		ReleaseAtexitDepth();
	}
	internal unsafe static void SetManagedToken(object value)
	{
		managedTokenHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
	}
	internal unsafe static void ReleaseManagedToken()
	{
		if (managedTokenHandle != null)
		{
			GCHandle.FromIntPtr(new IntPtr(managedTokenHandle)).Free();
			managedTokenHandle = null;
		}
	}
}

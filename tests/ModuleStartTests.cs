/*
 * Drives the module's startup and shutdown code directly through Module1's static members and
 * checks the shared state it leaves behind. The first test runs the class constructor, adds one
 * exit callback, unloads twice, then forces a native start marked as under way and checks that the
 * load reports failure. The second test sets the flags by hand to check both predicates case by
 * case, restoring every field it touches.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

public unsafe class ModuleStartTests
{
    /// <summary>
    /// Counts calls made through the app-domain exit list; the target is static so it can be taken
    /// as an unmanaged function pointer.
    /// </summary>
    static int s_exitCallbacks;

    static void CountExitCallback()
    {
        s_exitCallbacks++;
    }

    [Fact]
    public void LoadsOnceUnloadsOnceAndUndoesAFailedLoad()
    {
        RuntimeHelpers.RunClassConstructor(typeof(Module1).TypeHandle);
        Assert.Equal(1, Module1.initializationCount);
        Assert.Equal(1, Module1.exitHooked);
        Assert.Equal(32u, Module1.atexitListSize);
        Assert.Equal(32u, Module1.__exit_list_size_app_domain);
        Assert.True(Module1.perProcessInitialized);

        // An exit callback in the app-domain list, registered as the native side would.
        void** end = (void**)Module1._decode_pointer(Module1.__onexitend_app_domain);
        *end = (delegate*<void>)&CountExitCallback;
        // The end pointer is kept encoded, so it was decoded to write the callback into the next
        // free slot, and end + 1 is encoded back so the unload walk sees one more entry.
        Module1.__onexitend_app_domain = Module1._encode_pointer(end + 1);

        // The second unload must find nothing left to do: the callback count stays at one and the
        // counters stay cleared.
        Module1.OnAppDomainUnload(null, EventArgs.Empty);
        Module1.OnAppDomainUnload(null, EventArgs.Empty);
        Assert.Equal(1, s_exitCallbacks);
        Assert.Equal(0, Module1.initializationCount);
        Assert.False(Module1.perProcessInitialized);
        Assert.False(Module1.nativeInitialized);
        Assert.False(Module1.HasManagedToken());

        // A native start found under way fails the load in the default domain's step.
        Module1.__native_startup_state = __enative_startup_state.__initializing;
        TextWriter standardError = Console.Error;
        StringWriter log = new StringWriter();
        // Standard error is redirected because the failed load is expected to write its message
        // there rather than throw; there is no catch, so an exception would fail the test.
        Console.SetError(log);
        CrtImplementationDetails.LanguageSupport languageSupport;
        try
        {
            Module1.AllocateLanguageHandle(&languageSupport);
            Module1.LoadLanguageSupport(&languageSupport);
        }
        finally
        {
            Module1.FreeLanguageHandle(&languageSupport);
            Console.SetError(standardError);
            Module1.__native_startup_state = __enative_startup_state.__uninitialized;
        }
        Assert.Equal(0, Module1.initializationCount);
        Assert.StartsWith("The C++ module failed to load while attempting to initialize the default appdomain.", log.ToString());
    }

    [Fact]
    public void TellsAPendingStartAndANativeUnload()
    {
        bool perProcess = Module1.perProcessInitialized, native = Module1.nativeInitialized;
        __enative_startup_state state = Module1.__native_startup_state;
        uint dllMainReason = Module1.__native_dllmain_reason, vcclritReason = Module1.__native_vcclrit_reason;
        try
        {
            // A start counts as pending when per-process setup is missing, or when native setup is
            // missing and the start state is uninitialized; with the state set to initialized it
            // is not.
            Module1.perProcessInitialized = false;
            Module1.nativeInitialized = true;
            Assert.True(Module1.IsStartupPending());
            Module1.perProcessInitialized = true;
            Module1.nativeInitialized = false;
            Module1.__native_startup_state = __enative_startup_state.__uninitialized;
            Assert.True(Module1.IsStartupPending());
            Module1.__native_startup_state = __enative_startup_state.__initialized;
            Assert.False(Module1.IsStartupPending());

            // Cases checked: dllmain reason MaxValue or 3 reports unloading; with dllmain reason 1
            // the answer follows the vcclrit reason, true for 0 and false for MaxValue.
            Module1.__native_dllmain_reason = uint.MaxValue;
            Assert.True(Module1.IsNativeRuntimeUnloading());
            Module1.__native_dllmain_reason = 1u;
            Module1.__native_vcclrit_reason = uint.MaxValue;
            Assert.False(Module1.IsNativeRuntimeUnloading());
            Module1.__native_vcclrit_reason = 0u;
            Assert.True(Module1.IsNativeRuntimeUnloading());
            Module1.__native_vcclrit_reason = uint.MaxValue;
            Module1.__native_dllmain_reason = 3u;
            Assert.True(Module1.IsNativeRuntimeUnloading());
        }
        finally
        {
            Module1.perProcessInitialized = perProcess;
            Module1.nativeInitialized = native;
            Module1.__native_startup_state = state;
            Module1.__native_dllmain_reason = dllMainReason;
            Module1.__native_vcclrit_reason = vcclritReason;
        }
    }
}

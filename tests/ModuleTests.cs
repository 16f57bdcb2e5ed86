/*
 * Tests the start-up and shutdown bookkeeping kept in Module1's static fields: the module and
 * app-domain exit lists, the load count, the initialized flags, a lock governed by a scope count,
 * and a few startup queries. Exit-list begin and end pointers are stored encoded, so they go
 * through DecodePointer before being compared or walked. Each test saves the shared fields it
 * changes and restores them in finally. Parallel test runs are disabled for the assembly so no
 * test sees another's half-changed state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brarovo.NativeInterop.Tests
{
	public unsafe class ModuleTests
	{
		/// <summary>
		/// Records the order in which registered exit functions run; the test that reads it clears
		/// it first.
		/// </summary>
		private static readonly List<string> calls = new List<string>();

		private static void First() => calls.Add("first");
		private static void Second() => calls.Add("second");
		private static void App() => calls.Add("app");
		/// <summary>
		/// Registered as an app-domain exit function so that cleanup throws.
		/// </summary>
		private static void Fails() => throw new InvalidOperationException("exit failed");

		/// <summary>
		/// Decoding an encoded begin or end pointer yields the raw array of function pointers.
		/// </summary>
		private static void** Decode(void* pointer) => (void**)Module1.DecodePointer(pointer);

		/// <summary>
		/// Appends a function to the app-domain exit list through the shared helper. The three
		/// statics are pinned so the helper can grow the array and update size, end and begin in
		/// place; it returns 0 on success.
		/// </summary>
		private static int AddAppExit(void* func)
		{
			fixed (uint* size = &Module1.__exit_list_size_app_domain)
			fixed (void*** end = &Module1.__onexitend_app_domain)
			fixed (void*** begin = &Module1.__onexitbegin_app_domain)
			{
				return Module1._atexit_helper((delegate*<void>)func, size, end, begin);
			}
		}

		[Fact]
		public void LoadingTheModuleStartsIt()
		{
			// The module is expected to be loaded already when the tests start, with one load and
			// exactly two entries on the module exit list.
			Assert.True(Module1.IsInitialized());
			Assert.Equal(1, Module1.LoadCount);
			void** begin = Decode(Module1.__onexitbegin_m);
			Assert.Equal(2, Decode(Module1.__onexitend_m) - begin);
			// After a node is pushed, running the first module exit entry must leave FacetList
			// null, so that entry is the facet-list cleanup.
			Module1.PushFacetNode(null);
			((delegate*<void>)begin[0])();
			Assert.True(Module1.FacetList == null);
		}

		[Fact]
		public void AFailedLoadStepUndoesTheCountAndNamesTheStep()
		{
			void** appBegin = Module1.__onexitbegin_app_domain, appEnd = Module1.__onexitend_app_domain;
			uint appSize = Module1.__exit_list_size_app_domain;
			ModuleUninitializer uninitializer = ModuleUninitializer._ModuleUninitializer;
			// Clearing the uninitializer makes the unload-event registration step throw
			// NullReferenceException, which LoadCppModule wraps in a ModuleLoadException naming
			// that step.
			ModuleUninitializer._ModuleUninitializer = null;
			LanguageSupport support;
			Module1.InitLanguageSupport(&support);
			try
			{
				Module1.LoadCppModule(&support);
				Assert.Fail("the load did not fail");
			}
			catch (ModuleLoadException e)
			{
				Assert.Equal("The C++ module failed to load during registration for the unload events.\n", e.Message);
				Assert.IsType<NullReferenceException>(e.InnerException);
				// The failed load must undo its own increment, leaving the single start-up load,
				// and must clear the app-domain exit list.
				Assert.Equal(1, Module1.LoadCount);
				Assert.True(Module1.__onexitbegin_app_domain == null);
			}
			finally
			{
				// Restores everything the failed load touched, DomainInitialized included, so
				// later tests see a loaded module.
				Module1.FreeLanguageSupportHandle(&support);
				ModuleUninitializer._ModuleUninitializer = uninitializer;
				Module1.DomainInitialized = 1;
				Module1.__onexitbegin_app_domain = appBegin;
				Module1.__onexitend_app_domain = appEnd;
				Module1.__exit_list_size_app_domain = appSize;
			}
		}

		[Fact]
		public void ACleanupThatThrowsKeepsBothExceptions()
		{
			void** appBegin = Module1.__onexitbegin_app_domain, appEnd = Module1.__onexitend_app_domain;
			uint appSize = Module1.__exit_list_size_app_domain;
			// Starts a fresh app-domain list holding a throwing function and bumps the load count
			// as a load in progress would. CleanupAfterFailure then has both a count to undo and
			// an exit function that fails.
			Module1._initatexit_app_domain();
			AddAppExit((void*)(delegate*<void>)&Fails);
			System.Threading.Interlocked.Increment(ref Module1.LoadCount);
			Exception cause = new Exception("load step failed");
			try
			{
				// The load failure stays the InnerException, while the exception thrown during
				// cleanup is kept as NestedException.
				ModuleLoadExceptionHandlerException e = Assert.Throws<ModuleLoadExceptionHandlerException>(() => Module1.CleanupAfterFailure(null, cause));
				Assert.Same(cause, e.InnerException);
				Assert.Equal("exit failed", e.NestedException.Message);
				Assert.Equal(1, Module1.LoadCount);
			}
			finally
			{
				Module1.__onexitbegin_app_domain = appBegin;
				Module1.__onexitend_app_domain = appEnd;
				Module1.__exit_list_size_app_domain = appSize;
			}
		}

		[Fact]
		public void ProcessExitRunsTheExitListsOnce()
		{
			void** begin = Module1.__onexitbegin_m, end = Module1.__onexitend_m, appBegin = Module1.__onexitbegin_app_domain, appEnd = Module1.__onexitend_app_domain;
			uint size = Module1.__exit_list_size, appSize = Module1.__exit_list_size_app_domain;
			calls.Clear();
			try
			{
				// With DomainInitialized 0 the exit handler must do nothing, leaving LoadCount at
				// 1.
				Module1.DomainInitialized = 0;
				Module1.OnProcessExit(null, EventArgs.Empty);
				Assert.Equal(1, Module1.LoadCount);
				Module1.DomainInitialized = 1;
				Module1._initatexit_m();
				Module1._atexit_m(&First);
				Module1._atexit_m(&Second);
				// TidyFacetList is registered last, so it runs first among the module exits and
				// frees the two nodes pushed next.
				Module1._atexit_m(&Module1.TidyFacetList);
				Module1.PushFacetNode(null);
				Module1.PushFacetNode(null);
				Module1._initatexit_app_domain();
				AddAppExit((void*)(delegate*<void>)&App);
				Module1.OnProcessExit(null, EventArgs.Empty);
				// The second call must be a no-op: each name appears once in calls, and the count
				// is not decremented twice.
				Module1.OnProcessExit(null, EventArgs.Empty);
				// App-domain exits run before module exits, and each list runs in reverse order of
				// registration.
				Assert.Equal(new[] { "app", "second", "first" }, calls);
				Assert.Equal(0, Module1.LoadCount);
				Assert.True(Module1.FacetList == null && Module1.__onexitbegin_m == null && Module1.__onexitbegin_app_domain == null);
				Assert.False(Module1.IsProcessInitialized || Module1.IsNativeInitialized);
			}
			finally
			{
				// Puts the module back into its loaded state for the other tests.
				Module1.LoadCount = 1;
				Module1.DomainUninitialized = 0;
				Module1.DomainInitialized = 1;
				Module1.IsProcessInitialized = Module1.IsNativeInitialized = true;
				Module1.__onexitbegin_m = begin;
				Module1.__onexitend_m = end;
				Module1.__exit_list_size = size;
				Module1.__onexitbegin_app_domain = appBegin;
				Module1.__onexitend_app_domain = appEnd;
				Module1.__exit_list_size_app_domain = appSize;
			}
		}

		[Fact]
		public void TheExitListRefusesNullAndGrowsKeepingEntriesAsStored()
		{
			// The 128-byte buffer has room for 32 pointers of 4 bytes; begin and end are encoded,
			// as the helper expects.
			uint size = 32;
			void** begin = (void**)Module1.EncodePointer((void*)Marshal.AllocHGlobal(128));
			void** end = begin;
			// A null function is rejected with -1.
			Assert.Equal(-1, Module1._atexit_helper(null, &size, &end, &begin));
			// Adding 33 entries overflows the 32-entry capacity once, so size must double to 64
			// and all 33 entries must survive the move.
			for (int i = 0; i < 33; i++)
			{
				Assert.Equal(0, Module1._atexit_helper(&First, &size, &end, &begin));
			}
			Assert.Equal(64u, size);
			Assert.Equal(33, Decode(end) - Decode(begin));
			for (void** entry = Decode(begin); entry < Decode(end); entry++)
			{
				// Entries match the raw function address, so the helper stores functions
				// unencoded.
				Assert.Equal((IntPtr)(void*)(delegate*<void>)&First, (IntPtr)(*entry));
			}
			Marshal.FreeHGlobal((IntPtr)Decode(begin));
		}

		[Fact]
		public void TheScopeCountCreatesAndFreesTheLock()
		{
			void* pointer = Module1.LockObjectHandle;
			int flag = Module1.LockScopeCount;
			Module1.LockObjectHandle = null;
			Module1.LockScopeCount = 0;
			try
			{
				// With no lock object and a zero count, both try calls fail; one increment makes
				// them succeed, and the matching decrement frees the lock and nulls the handle.
				Assert.False(Module1.TryLockStoredValue());
				Assert.False(Module1.TryUnlockStoredValue());
				Module1.IncrementScopeCount();
				Assert.True(Module1.TryLockStoredValue() && Module1.TryUnlockStoredValue());
				Module1.DecrementScopeCount();
				Assert.True(Module1.LockObjectHandle == null);
			}
			finally
			{
				Module1.LockObjectHandle = pointer;
				Module1.LockScopeCount = flag;
			}
		}

		[Fact]
		public void StartupQueriesAnswerFromTheModuleState()
		{
			// Native startup counts as pending only while IsProcessInitialized is false.
			Assert.False(Module1.IsNativeStartupPending());
			Module1.IsProcessInitialized = false;
			Assert.True(Module1.IsNativeStartupPending());
			Module1.IsProcessInitialized = true;
			// The check reports unsafe for a dllmain reason of 0 and safe for 2; the reason is
			// reset to 0 afterwards.
			Assert.False(Module1.__scrt_is_safe_for_managed_code());
			Module1.__scrt_native_dllmain_reason = 2;
			Assert.True(Module1.__scrt_is_safe_for_managed_code());
			Module1.__scrt_native_dllmain_reason = 0;
			// Builds an exception-pointers pair on the stack: pointers[0] holds the address of a
			// record whose first field, the exception code, is set to a value HandleCppException
			// is expected to answer with 0.
			int* record = stackalloc int[2];
			record[0] = 0x12345678;
			int* pointers = stackalloc int[2];
			pointers[0] = (int)record;
			Assert.Equal(0, Module1.HandleCppException((_EXCEPTION_POINTERS*)pointers));
			// The metadata token of __current_exception is passed as if it were a function
			// pointer; ResolveFunctionPointer must turn it into a callable pointer to that same
			// method.
			int token = typeof(Module1).GetMethod("__current_exception", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).MetadataToken;
			delegate*<void*> resolved = Module1.ResolveFunctionPointer((delegate*<void*>)token);
			Assert.True(resolved() == Module1.__current_exception());
		}
	}
}

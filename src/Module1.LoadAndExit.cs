/*
 * Sets the module up when it loads and runs its cleanup when it goes away. ModuleStart, which the
 * runtime runs before other code in the module, prepares a LanguageSupport value on the stack,
 * passes it to LoadCppModule and frees its handle even if loading throws. InitializeModule then
 * walks the vtable, native, process and app-domain phases, storing a message that names each phase
 * before it starts, and registers OnProcessExit through AddModuleUninitializeHandler. At exit, two
 * exit lists run from last entry to first, one process-wide and one per app domain, and
 * ModuleUninitializer calls its handlers newest first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Brarovo.braratroVideoSecurity.AgentC;
using std;
using g;

/// <summary>
/// InitializeModule sets a phase to Started before its work and to Finished after it, so a phase
/// still at Started stopped part way.
/// </summary>
internal enum Progress
{
	NotStarted,
	Started,
	Finished
}

internal enum __scrt_native_startup_state
{
	__scrt_native_startup_not_started,
	__scrt_native_startup_initializing,
	__scrt_native_startup_initialized
}

internal unsafe partial class Module1
{
	internal static int LoadCount;
	internal static bool IsProcessInitialized;
	internal static bool IsNativeInitialized;
	internal static bool IsNativeRuntimeStarted;
	internal static bool IsModuleInitialized;
	internal static bool IsShutdownPending;
	internal static int DomainUninitialized;
	internal static int DomainInitialized;
	internal static uint __scrt_native_dllmain_reason;
	internal static __scrt_native_startup_state __scrt_current_native_startup_state;
	/// <summary>
	/// Head of a singly linked list of native nodes that TidyFacetList frees; null when the list is
	/// empty.
	/// </summary>
	internal static _Fac_node* FacetList;
	/// <summary>
	/// Encoded begin and end of the process-wide exit list that _atexit_m fills and _exit_callback
	/// runs; the app-domain pair below works the same way for _app_exit_callback.
	/// </summary>
	internal static void** __onexitbegin_m;
	internal static void** __onexitend_m;
	internal static uint __exit_list_size;
	internal static void** __onexitbegin_app_domain;
	internal static void** __onexitend_app_domain;
	internal static uint __exit_list_size_app_domain;
	internal static Progress VtableProgress;
	internal static Progress NativeProgress;
	internal static Progress ProcessProgress;
	internal static Progress AppDomainProgress;
	/// <summary>
	/// GCHandle kept as a raw pointer; null means no handle is allocated, and SetLockObject and
	/// FreeLockObject keep to that.
	/// </summary>
	internal static void* LockObjectHandle;
	internal static int LockScopeCount;

	/// <summary>
	/// Each thread has its own copy, which starts at IntPtr.Zero until GetCurrentExceptionSlots
	/// allocates that thread's block.
	/// </summary>
	[ThreadStatic]
	private static IntPtr currentExceptionSlots;

	[DllImport("msvcrt", EntryPoint = "malloc", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void* @new(uint _Size);

	[DllImport("msvcrt", EntryPoint = "malloc", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void* AllocateLargeBlock(uint _Bytes);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl)]
	private static extern void free(void* _Block);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void* memmove(void* _Dst, void* _Src, uint _Size);

	/// <summary>
	/// Bound to the C runtime's abort: the process ends at once, with no unwinding and no managed
	/// finally blocks.
	/// </summary>
	[DllImport("msvcrt", EntryPoint = "abort", CallingConvention = CallingConvention.Cdecl)]
	internal static extern void terminate();

	/// <summary>
	/// The size argument is ignored, because free needs only the block address.
	/// </summary>
	internal static void delete(void* _Block, uint _Size)
	{
		free(_Block);
	}

	internal static void FreeBlock(uint _Block)
	{
		free((void*)_Block);
	}

	internal static void ThrowLengthError()
	{
		throw new Exception("vector too long");
	}

	/// <summary>
	/// Returns the first 4-byte slot of the calling thread's block; __current_exception_context
	/// below returns the second slot, 4 bytes further on.
	/// </summary>
	internal static void* __current_exception()
	{
		return (void*)GetCurrentExceptionSlots();
	}

	internal static void* __current_exception_context()
	{
		return (void*)(GetCurrentExceptionSlots() + 4);
	}

	/// <summary>
	/// On a thread's first call, 8 bytes come from AllocHGlobal and are cleared in one 64-bit
	/// write, so both slots read zero until written. Example: a block at address A gives A for the
	/// exception slot and A + 4 for the context slot.
	/// </summary>
	private static IntPtr GetCurrentExceptionSlots()
	{
		if (currentExceptionSlots == IntPtr.Zero)
		{
			currentExceptionSlots = Marshal.AllocHGlobal(8);
			*(long*)currentExceptionSlots = 0;
		}
		return currentExceptionSlots;
	}

	/// <summary>
	/// The module's start: what the static constructor of a mixed module does.
	/// </summary>
	[ModuleInitializer]
	[SecuritySafeCritical]
	internal static void ModuleStart()
	{
		// The value lives in this frame, and its address is handed down, so it must stay in scope
		// until FreeLanguageSupportHandle runs.
		LanguageSupport support;
		InitLanguageSupport(&support);
		try
		{
			LoadCppModule(&support);
		}
		finally
		{
			// Runs whether or not LoadCppModule throws, so a failed load also releases the handle.
			FreeLanguageSupportHandle(&support);
		}
	}

	/// <summary>
	/// Steps run in a fixed order: vtable, default app domain, native, process, app domain, then
	/// unload registration. DomainInitialized and IsModuleInitialized are set only after every step
	/// has returned.
	/// </summary>
	[SecurityCritical]
	internal static void InitializeModule(LanguageSupport* support)
	{
		ResetDomainInitialized();
		ResetDomainUninitialized();
		ClearShutdownPending();
		ResetVtableProgress();
		ResetNativeProgress();
		ResetProcessProgress();
		ResetAppDomainProgress();
		SetLoadErrorMessage((LoadErrorHandle*)support, "The C++ module failed to load during vtable initialization.\n");
		VtableProgress = Progress.Started;
		VtableProgress = Progress.Finished;
		InitializeDefaultAppDomain(support);
		SetLoadErrorMessage((LoadErrorHandle*)support, "The C++ module failed to load during native initialization.\n");
		NativeProgress = Progress.Started;
		NativeProgress = Progress.Finished;
		SetLoadErrorMessage((LoadErrorHandle*)support, "The C++ module failed to load during process initialization.\n");
		ProcessProgress = Progress.Started;
		ProcessProgress = Progress.Finished;
		SetLoadErrorMessage((LoadErrorHandle*)support, "The C++ module failed to load during appdomain initialization.\n");
		AppDomainProgress = Progress.Started;
		// The only phase with work between Started and Finished; if _initatexit_app_domain throws,
		// AppDomainProgress stays Started.
		_initatexit_app_domain();
		AppDomainProgress = Progress.Finished;
		SetLoadErrorMessage((LoadErrorHandle*)support, "The C++ module failed to load during registration for the unload events.\n");
		// Hooked up only after every earlier phase has succeeded.
		AddModuleUninitializeHandler(new EventHandler(OnProcessExit));
		DomainInitialized = 1;
		IsModuleInitialized = true;
	}

	/// <summary>
	/// Acts only while IsNativeStartupPending reports true. The native state is marked initialized
	/// before the exit list and callbacks are set up, and IsProcessInitialized is set after all of
	/// them return.
	/// </summary>
	[SecurityCritical]
	internal static void InitializeNativeAndProcess()
	{
		if (IsNativeStartupPending())
		{
			IsNativeInitialized = true;
			__scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_initialized;
			_initatexit_m();
			RegisterExitCallback();
			RegisterAtExit();
			IsProcessInitialized = true;
		}
	}

	internal static bool HasPerProcessInitializers()
	{
		return true;
	}

	internal static bool HasNativeInitializers()
	{
		return false;
	}

	[SecurityCritical]
	internal static void UninitializeDefaultDomain()
	{
		RunExitCallbacks(null);
	}

	/// <summary>
	/// C# allows taking a static field's address only inside fixed, so the three statics are pinned
	/// while _atexit_helper updates them; note the argument order size, end, begin.
	/// </summary>
	[SecurityCritical]
	internal static int _atexit_m(delegate*<void> func)
	{
		fixed (uint* size = &__exit_list_size)
		fixed (void*** end = &__onexitend_m)
		fixed (void*** begin = &__onexitbegin_m)
		{
			return _atexit_helper(func, size, end, begin);
		}
	}

	[SecurityCritical]
	internal static void _exit_callback()
	{
		RunExitList(ref __onexitbegin_m, ref __onexitend_m);
	}

	[SecurityCritical]
	internal static void _app_exit_callback()
	{
		RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain);
	}

	/// <summary>
	/// Runs an exit list, whose begin and end pointers are encoded and whose entries are stored as
	/// given, from its last entry to its first, frees it and zeroes its pointers; the scope taken
	/// when the list was set up is left once.
	/// </summary>
	private static void RunExitList(ref void** begin, ref void** end)
	{
		// A null begin means the list was never set up or has already run, so nothing happens and
		// no scope is left.
		if (begin != null)
		{
			void** first = (void**)DecodePointer((void*)begin);
			void** last = (void**)DecodePointer((void*)end);
			try
			{
				// The decoded end points one past the last entry, so the pre-decrement reaches
				// that entry first. Example: entries at first, first+1 and first+2 with end at
				// first+3 run first+2, then first+1, then first, and null entries are skipped.
				while (--last >= first)
				{
					delegate*<void> func = (delegate*<void>)*last;
					if (func != null)
					{
						func();
					}
				}
			}
			finally
			{
				// Runs even if a callback throws, in which case the earlier entries are skipped;
				// the block must come from AllocHGlobal. Nulling begin and end through ref makes a
				// second call a no-op instead of a second free.
				Marshal.FreeHGlobal(new IntPtr(first));
				begin = null;
				end = null;
				ExitScope();
			}
		}
	}

	/// <summary>
	/// Reads the handle from GetStoredValue, not from LockObjectHandle, and gives null when that
	/// returns null.
	/// </summary>
	[SecurityCritical]
	internal static object GetLockObject()
	{
		ValueType handle = GetStoredValue();
		return handle == null ? null : ((GCHandle)handle).Target;
	}

	/// <summary>
	/// The first call allocates a normal GCHandle, which keeps value alive; later calls retarget
	/// the same handle.
	/// </summary>
	[SecurityCritical]
	internal static void SetLockObject(object value)
	{
		if (LockObjectHandle == null)
		{
			LockObjectHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
		}
		else
		{
			GCHandle handle = GCHandle.FromIntPtr(new IntPtr(LockObjectHandle));
			handle.Target = value;
		}
	}

	/// <summary>
	/// Needs a handle from SetLockObject, since GCHandle.FromIntPtr throws
	/// InvalidOperationException on zero; nulling the field lets the next SetLockObject allocate
	/// again.
	/// </summary>
	[SecurityCritical]
	internal static void FreeLockObject()
	{
		GCHandle.FromIntPtr(new IntPtr(LockObjectHandle)).Free();
		LockObjectHandle = null;
	}

	/// <summary>
	/// Moves the head on before freeing, reading the next pointer from the node's first 4 bytes, so
	/// no freed node is touched; FacetList ends null.
	/// </summary>
	internal static void TidyFacetList()
	{
		while (FacetList != null)
		{
			_Fac_node* node = FacetList;
			FacetList = (_Fac_node*)(*(int*)node);
			delete(node, 8u);
		}
	}

	internal static void DestroyNilStringData()
	{
	}
}

internal class ModuleLoadException : Exception
{
	public ModuleLoadException(string message) : base(message)
	{
	}

	public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
	{
	}
}

internal class ModuleLoadExceptionHandlerException : ModuleLoadException
{
	public Exception NestedException { get; }

	public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
	{
		NestedException = nestedException;
	}
}

/// <summary>
/// Runs the module's uninitialize handlers, last added first, when the process exits or the
/// domain unloads.
/// </summary>
internal class ModuleUninitializer
{
	/// <summary>
	/// The static initializer creates the single instance, so the constructor subscribes to the
	/// events once.
	/// </summary>
	internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();
	private readonly List<EventHandler> handlers = new List<EventHandler>();

	private ModuleUninitializer()
	{
		// A process exit and a domain unload each call Uninitialize; whichever comes second finds
		// the list already empty.
		AppDomain.CurrentDomain.ProcessExit += Uninitialize;
		AppDomain.CurrentDomain.DomainUnload += Uninitialize;
	}

	internal void AddHandler(EventHandler handler)
	{
		lock (handlers)
		{
			handlers.Add(handler);
		}
	}

	/// <summary>
	/// Copies and clears the list under the lock, then calls the copies outside it, so no handler
	/// runs twice and one added meanwhile waits for a later event. An exception from one handler
	/// stops the handlers after it.
	/// </summary>
	private void Uninitialize(object sender, EventArgs e)
	{
		EventHandler[] pending;
		lock (handlers)
		{
			pending = handlers.ToArray();
			handlers.Clear();
		}
		for (int i = pending.Length - 1; i >= 0; i--)
		{
			pending[i](sender, e);
		}
	}
}

internal class ThisModule
{
}

/// <summary>
/// Ties a native video to its managed agent.
/// </summary>
internal unsafe class NetVideoEventWrapper
{
	/// <summary>
	/// Raw native pointer that the garbage collector neither tracks nor frees.
	/// </summary>
	private NetVideoManagedImp* m_video;
	private VideoAgent m_agent;

	public NetVideoEventWrapper(NetVideoManagedImp* video, VideoAgent agent)
	{
		m_video = video;
		m_agent = agent;
	}
}

namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// The compiler matches this attribute by its full name, so declaring it here lets ModuleStart
	/// run as the module initializer.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	internal sealed class ModuleInitializerAttribute : Attribute
	{
	}
}

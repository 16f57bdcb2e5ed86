/*
 * Bridges native callers to managed scale and video drivers, to the C++ runtime's module load and
 * exit machinery, and to a native agent run on its own thread. Each native wrapper keeps a 32-bit
 * GCHandle value in a word-sized slot. The Alloc, Set, Resolve/Read and Free helpers for each
 * managed type create that handle, fill it, read it and release it, so Alloc must come first and
 * Free zeroes the slot. The vector helpers grow and fill native arrays of 48-byte records. Module
 * loading counts live loads in LoadCount and undoes the count on failure or process exit, while the
 * exit-list helpers keep an encoded, growable array of function pointers guarded by a shared lock
 * object.
 */
using Brarovo.braratroVideoSecurity.AgentC;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using System.Security;
using System.Security.Permissions;
using g;
using Protocol;
using std;
using Brarovo.CashServer.Devices.Scales;
using Brarovo.CashServer.Devices.Scales.NciEcr;
using Brarovo.CashServer.Devices.Scales.MassaVpm;

internal unsafe partial class Module1
{
	/// <summary>
	/// Stores priceFactor in the double at offset 8 of the wrapper, turns the native text at
	/// address into a managed string, and returns the result of Create on the wrapper's MassaVpm
	/// driver as a one-byte bool.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool InitializeMassaVpm(MassaVpmUnmanagedWrapper* wrapper, CppString* address, int remoteTcpPort, int localUdpPort, int remoteUdpPort, int portTimeoutInMs, double priceFactor)
	{
		*(double*)((nint)wrapper + 8) = priceFactor;
		// The characters sit inside the string object itself unless the value at offset 20 is
		// above 7, in which case the first word points to them; a value of 7 keeps the text
		// inline, and 8 or more switches to the pointer.
		char* text = (char*)address;
		if ((uint)(*(int*)((nint)address + 20)) > 7u)
		{
			text = *(char**)address;
		}
		// new string reads up to the first null character, so the native text must be
		// null-terminated.
		return ResolveMassaVpmDriver((MassaVpmHandle*)wrapper).Create(new string(text), remoteTcpPort, localUdpPort, remoteUdpPort, portTimeoutInMs);
	}
	/// <summary>
	/// Builds the Guid field by field: a 4-byte value at offset 0, two 2-byte values at offsets 4
	/// and 6, then the single bytes at offsets 8 through 15.
	/// </summary>
	internal static unsafe Guid UnmanagedGuidToGuid(_GUID* guid)
	{
		return new Guid((uint)(*(int*)guid), *(ushort*)((nint)guid + 4), *(ushort*)((nint)guid + 6), *(byte*)((nint)guid + 8), *(byte*)((nint)guid + 9), *(byte*)((nint)guid + 10), *(byte*)((nint)guid + 11), *(byte*)((nint)guid + 12), *(byte*)((nint)guid + 13), *(byte*)((nint)guid + 14), *(byte*)((nint)guid + 15));
	}
	/// <summary>
	/// Converts the 32-bit value in the handle's first word back to a GCHandle and casts its
	/// target. It returns null if no driver was set, and it throws InvalidOperationException once
	/// Free has zeroed the slot.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe MassaVpmDriver ResolveMassaVpmDriver(MassaVpmHandle* handle)
	{
		return (MassaVpmDriver)((GCHandle)new IntPtr(*(int*)handle)).Target;
	}
	[SecuritySafeCritical]
	internal static unsafe MassaVpmDriver ReadMassaVpmDriver(MassaVpmHandle* handle)
	{
		return (MassaVpmDriver)((GCHandle)new IntPtr(*(int*)handle)).Target;
	}
	/// <summary>
	/// Replaces the target of the existing handle in place, so the slot value does not change; the
	/// handle must already be allocated.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe MassaVpmHandle* SetMassaVpmDriver(MassaVpmHandle* handle, MassaVpmDriver driver)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(int*)handle);
		gcHandle.Target = driver;
		return handle;
	}
	/// <summary>
	/// Frees the GCHandle so the driver can be collected, and zeroes the slot so that later reads
	/// throw instead of touching a freed handle.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeMassaVpmHandle(MassaVpmHandle* handle)
	{
		((GCHandle)new IntPtr(*(int*)handle)).Free();
		*(int*)handle = 0;
	}
	/// <summary>
	/// Creates an empty handle. ToInt32 throws OverflowException if the handle value does not fit
	/// in 32 bits. Assign the driver afterwards with SetMassaVpmDriver.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe MassaVpmHandle* AllocMassaVpmHandle(MassaVpmHandle* handle)
	{
		*(int*)handle = ((IntPtr)GCHandle.Alloc(null)).ToInt32();
		return handle;
	}
	internal static unsafe void ClearVectorStorage(CppResultVector* vector)
	{
		TidyResultVector(vector);
	}
	internal static unsafe CppVectorIterator* SetIteratorPointer(CppVectorIterator* iterator, SendPluItem* _Parg, _Container_base0* _Pvector)
	{
		*(int*)iterator = (int)_Parg;
		return iterator;
	}
	/// <summary>
	/// The vector is three pointers: begin at offset 0, last at offset 4 and end of storage at
	/// offset 8. When last differs from end there is spare room, so CopyPluItemResult builds the copy at
	/// last and last moves forward by one 48-byte record; otherwise EmplacePluItemResultReallocate
	/// handles the insertion at last.
	/// </summary>
	internal static unsafe SendPluItemResult* AppendPluItemResult(CppResultVector* vector, SendPluItemResult* item)
	{
		if (*(int*)((nint)vector + 4) != *(int*)((nint)vector + 8))
		{
			SendPluItemResult** last = (SendPluItemResult**)((nint)vector + 4);
			CopyPluItemResult(*last, item);
			SendPluItemResult* result = *last;
			*(int*)last = (int)result + 48;
			return result;
		}
		return EmplacePluItemResultReallocate(vector, *(SendPluItemResult**)((nint)vector + 4), item);
	}
	/// <summary>
	/// Capacity grows by half of itself, so 10 records become 15, but a _Newsize of 20 wins and
	/// gives 20. The first check keeps capacity plus half from passing 89478485 and returns that
	/// cap instead.
	/// </summary>
	internal static unsafe uint GetGrowthCapacity(CppResultVector* vector, uint _Newsize)
	{
		uint capacity = (uint)((*(int*)((nint)vector + 8) - *(int*)vector) / 48);
		if (capacity > 89478485 - (capacity >> 1))
		{
			return 89478485u;
		}
		uint newCapacity = (capacity >> 1) + capacity;
		if (newCapacity < _Newsize)
		{
			return _Newsize;
		}
		return newCapacity;
	}
	internal static unsafe SendPluItemResult* AllocPluItemResults(CppResultBuffer* buffer, uint _Count)
	{
		// Counts above 89478485 go to ThrowLengthError before the size is computed. Requests of 4096
		// bytes or more use AllocateLargeBlock and smaller ones use @new: 100 records need 4800 bytes
		// and take the AllocateLargeBlock path, and a zero count returns null without allocating.
		if (_Count > 89478485)
		{
			ThrowLengthError();
		}
		uint size = _Count * 48;
		void* result;
		if (size >= 4096)
		{
			result = AllocateLargeBlock(size);
		}
		else if (size != 0)
		{
			result = @new(size);
		}
		else
		{
			result = null;
		}
		return (SendPluItemResult*)result;
	}
	/// <summary>
	/// Reads a weight from the NciEcr driver using timeStableInMs and calls EndWeightRead on the wrapper. It
	/// then fills the caller's record with Weight as a double at offset 0, and State and Unit as
	/// 32-bit integers at offsets 8 and 12.
	/// </summary>
	internal static unsafe WeightingResult* GetNciWeight(NciEcrUnmanagedWrapper* wrapper, WeightingResult* result, int timeStableInMs)
	{
		ManagedWeightingResult weight = ResolveNciEcrDriver((NciEcrHandle*)wrapper).GetWeight(timeStableInMs);
		EndWeightRead(wrapper);
		*(double*)result = weight.Weight;
		*(int*)((nint)result + 8) = (int)weight.State;
		*(int*)((nint)result + 12) = (int)weight.Unit;
		return result;
	}
	/// <summary>
	/// Uses the same handle scheme as the MassaVpm helpers, this time holding an NciEcrDriver.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe NciEcrDriver ResolveNciEcrDriver(NciEcrHandle* handle)
	{
		return (NciEcrDriver)((GCHandle)new IntPtr(*(int*)handle)).Target;
	}
	[SecuritySafeCritical]
	internal static unsafe NciEcrDriver ReadNciEcrDriver(NciEcrHandle* handle)
	{
		return (NciEcrDriver)((GCHandle)new IntPtr(*(int*)handle)).Target;
	}
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe NciEcrHandle* SetNciEcrDriver(NciEcrHandle* handle, NciEcrDriver driver)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(int*)handle);
		gcHandle.Target = driver;
		return handle;
	}
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeNciEcrHandle(NciEcrHandle* handle)
	{
		((GCHandle)new IntPtr(*(int*)handle)).Free();
		*(int*)handle = 0;
	}
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe NciEcrHandle* AllocNciEcrHandle(NciEcrHandle* handle)
	{
		*(int*)handle = ((IntPtr)GCHandle.Alloc(null)).ToInt32();
		return handle;
	}
	/// <summary>
	/// Frees the video agent handle kept in the first word of video; afterwards the slot reads as
	/// zero.
	/// </summary>
	internal static unsafe void ReleaseNetVideo(NetVideoManagedImp* video)
	{
		FreeVideoAgentHandle((VideoAgentHandle*)video);
	}
	internal static unsafe void StartNetVideo(NetVideoManagedImp* video, int httpPort)
	{
		// A NetVideoEventWrapper is built from video and the same agent before Start runs on
		// httpPort.
		new NetVideoEventWrapper(video, ReadVideoAgent((VideoAgentHandle*)video));
		ResolveVideoAgent((VideoAgentHandle*)video).Start(httpPort);
	}
	internal static unsafe void StopNetVideo(NetVideoManagedImp* video)
	{
		ResolveVideoAgent((VideoAgentHandle*)video).Stop();
	}
	/// <summary>
	/// Uses the same handle scheme again, holding a VideoAgent.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe VideoAgent ResolveVideoAgent(VideoAgentHandle* handle)
	{
		return (VideoAgent)((GCHandle)new IntPtr(*(int*)handle)).Target;
	}
	[SecuritySafeCritical]
	internal static unsafe VideoAgent ReadVideoAgent(VideoAgentHandle* handle)
	{
		return (VideoAgent)((GCHandle)new IntPtr(*(int*)handle)).Target;
	}
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe VideoAgentHandle* SetVideoAgent(VideoAgentHandle* handle, VideoAgent agent)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(int*)handle);
		gcHandle.Target = agent;
		return handle;
	}
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeVideoAgentHandle(VideoAgentHandle* handle)
	{
		((GCHandle)new IntPtr(*(int*)handle)).Free();
		*(int*)handle = 0;
	}
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe VideoAgentHandle* AllocVideoAgentHandle(VideoAgentHandle* handle)
	{
		*(int*)handle = ((IntPtr)GCHandle.Alloc(null)).ToInt32();
		return handle;
	}
	/// <summary>
	/// Uses the same three-pointer layout as the result vector: with room left
	/// EmplaceVideoDeviceInfoWithRoom appends in place, otherwise EmplaceVideoDeviceInfoReallocate
	/// inserts at last.
	/// </summary>
	internal static unsafe VideoDeviceInfoNet* AppendVideoDeviceInfo(CppVideoInfoVector* vector, VideoDeviceInfoNet* info)
	{
		if (*(int*)((nint)vector + 4) != *(int*)((nint)vector + 8))
		{
			return EmplaceVideoDeviceInfoWithRoom(vector, info);
		}
		return EmplaceVideoDeviceInfoReallocate(vector, *(VideoDeviceInfoNet**)((nint)vector + 4), info);
	}
	/// <summary>
	/// Applies the same rule as GetGrowthCapacity to the video info vector: growth by half, capped
	/// at 89478485, and raised to _Newsize when that is larger.
	/// </summary>
	internal static unsafe uint GetVideoGrowthCapacity(CppVideoInfoVector* vector, uint _Newsize)
	{
		uint capacity = (uint)((*(int*)((nint)vector + 8) - *(int*)vector) / 48);
		if (capacity > 89478485 - (capacity >> 1))
		{
			return 89478485u;
		}
		uint newCapacity = (capacity >> 1) + capacity;
		if (newCapacity < _Newsize)
		{
			return _Newsize;
		}
		return newCapacity;
	}
	/// <summary>
	/// Applies the same allocation thresholds as AllocPluItemResults to device info records.
	/// </summary>
	internal static unsafe VideoDeviceInfoNet* AllocVideoDeviceInfos(CppVideoInfoBuffer* buffer, uint _Count)
	{
		if (_Count > 89478485)
		{
			ThrowLengthError();
		}
		uint size = _Count * 48;
		void* result;
		if (size >= 4096)
		{
			result = AllocateLargeBlock(size);
		}
		else if (size != 0)
		{
			result = @new(size);
		}
		else
		{
			result = null;
		}
		return (VideoDeviceInfoNet*)result;
	}
	/// <summary>
	/// Raised when cleanup after a failed load throws as well, and carries both the original and
	/// the nested exception.
	/// </summary>
	internal static void ThrowNestedModuleLoadFailure(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}
	internal static void ThrowModuleLoadFailure(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}
	internal static void ThrowModuleLoadFailure(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}
	/// <summary>
	/// The handler runs when the module is uninitialized, through the shared ModuleUninitializer
	/// instance.
	/// </summary>
	internal static void AddModuleUninitializeHandler(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}
	/// <summary>
	/// Uses the same byte layout as UnmanagedGuidToGuid.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe Guid NativeGuidToGuid(_GUID* guid)
	{
		return new Guid((uint)(*(int*)guid), *(ushort*)((nint)guid + 4), *(ushort*)((nint)guid + 6), *(byte*)((nint)guid + 8), *(byte*)((nint)guid + 9), *(byte*)((nint)guid + 10), *(byte*)((nint)guid + 11), *(byte*)((nint)guid + 12), *(byte*)((nint)guid + 13), *(byte*)((nint)guid + 14), *(byte*)((nint)guid + 15));
	}
	/// <summary>
	/// Returns false while __scrt_native_dllmain_reason is 0 or 1, and true for any other value.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool __scrt_is_safe_for_managed_code()
	{
		uint reason = __scrt_native_dllmain_reason;
		return reason != 0 && reason != 1;
	}
	/// <summary>
	/// Always returns 0, whatever cookie is.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe int KeepAliveAndReturn(void* cookie)
	{
		GC.KeepAlive(0x7FFFFFFF);
		return 0;
	}
	/// <summary>
	/// Pending means HasPerProcessInitializers() holds and IsProcessInitialized is still false, or
	/// HasNativeInitializers() holds, IsNativeInitialized is false and native
	/// startup has not begun.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	[SecuritySafeCritical]
	internal static bool IsNativeStartupPending()
	{
		return (HasPerProcessInitializers() && !IsProcessInitialized) || (HasNativeInitializers() && !IsNativeInitialized && __scrt_current_native_startup_state == __scrt_native_startup_state.__scrt_native_startup_not_started);
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInitialized()
	{
		return IsModuleInitialized;
	}
	/// <summary>
	/// Each reset helper puts one shared counter or progress field back to its starting value.
	/// </summary>
	internal static void ResetDomainInitialized()
	{
		DomainInitialized = 0;
	}
	internal static void ResetDomainUninitialized()
	{
		DomainUninitialized = 0;
	}
	internal static void ClearShutdownPending()
	{
		IsShutdownPending = false;
	}
	internal static void ResetAppDomainProgress()
	{
		AppDomainProgress = Progress.NotStarted;
	}
	internal static void ResetProcessProgress()
	{
		ProcessProgress = Progress.NotStarted;
	}
	internal static void ResetVtableProgress()
	{
		VtableProgress = Progress.NotStarted;
	}
	internal static void ResetNativeProgress()
	{
		NativeProgress = Progress.NotStarted;
	}
	/// <summary>
	/// The handle holds the default-appdomain failure text while InitializeNativeAndProcess runs.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe void InitializeDefaultAppDomain(LanguageSupport* support)
	{
		SetLoadErrorMessage((LoadErrorHandle*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeNativeAndProcess();
	}
	[SecurityCritical]
	internal static void InvokeAppExitCallback()
	{
		_app_exit_callback();
	}
	/// <summary>
	/// Runs _exit_callback and clears IsProcessInitialized. Only when IsNativeRuntimeStarted is set
	/// does it call _cexit, return native startup to not-started and clear IsNativeRuntimeStarted.
	/// IsNativeInitialized is cleared in every case.
	/// </summary>
	[SecurityCritical]
	internal static unsafe int RunExitCallbacks(void* cookie)
	{
		_exit_callback();
		IsProcessInitialized = false;
		if (IsNativeRuntimeStarted)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_not_started;
			IsNativeRuntimeStarted = false;
		}
		IsNativeInitialized = false;
		return 0;
	}
	/// <summary>
	/// Acts only if DomainInitialized is non-zero. Interlocked.Exchange lets just the first caller
	/// that sees DomainUninitialized at 0 proceed. That caller drops LoadCount and runs the app exit callback,
	/// and UninitializeDefaultDomain runs only when this was the last load.
	/// </summary>
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void OnProcessExit(object sender, EventArgs e)
	{
		if (DomainInitialized != 0 && Interlocked.Exchange(ref DomainUninitialized, 1) == 0)
		{
			bool isLast = Interlocked.Decrement(ref LoadCount) == 0;
			InvokeAppExitCallback();
			if (isLast)
			{
				UninitializeDefaultDomain();
			}
		}
	}
	/// <summary>
	/// Undoes the load count taken by LoadCppModule. Any exception raised during cleanup is
	/// rethrown wrapped, together with innerException.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void CleanupAfterFailure(LanguageSupport* support, Exception innerException)
	{
		try
		{
			bool isLast = Interlocked.Decrement(ref LoadCount) == 0;
			InvokeAppExitCallback();
			if (isLast)
			{
				UninitializeDefaultDomain();
			}
		}
		catch (Exception nestedException)
		{
			ThrowNestedModuleLoadFailure(innerException, nestedException);
		}
		catch
		{
			ThrowNestedModuleLoadFailure(innerException, null);
		}
	}
	/// <summary>
	/// The first word of support doubles as the load error handle, so allocating it here is what
	/// makes the later Set and Get message calls valid.
	/// </summary>
	[SecurityCritical]
	internal static unsafe LanguageSupport* InitLanguageSupport(LanguageSupport* support)
	{
		AllocLoadErrorHandle((LoadErrorHandle*)support);
		return support;
	}
	[SecurityCritical]
	internal static unsafe void FreeLanguageSupportHandle(LanguageSupport* support)
	{
		FreeLoadErrorHandle((LoadErrorHandle*)support);
	}
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal static unsafe void LoadCppModule(LanguageSupport* support)
	{
		bool incremented = false;
		// Doing the increment in the finally of a constrained region keeps the increment and the
		// flag together even if the thread is aborted. The catch blocks therefore undo the count
		// only when it really happened.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetLoadErrorMessage((LoadErrorHandle*)support, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref LoadCount);
				incremented = true;
			}
			InitializeModule(support);
		}
		catch (Exception ex)
		{
			if (incremented)
			{
				CleanupAfterFailure(support, ex);
			}
			// The message used is whatever the handle holds when the failure is caught.
			ThrowModuleLoadFailure(GetLoadErrorMessage((LoadErrorHandle*)support), ex);
		}
		catch
		{
			if (incremented)
			{
				CleanupAfterFailure(support, null);
			}
			ThrowModuleLoadFailure(GetLoadErrorMessage((LoadErrorHandle*)support), null);
		}
	}
	/// <summary>
	/// Uses the same GCHandle slot scheme, holding the current load error message string.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe string GetLoadErrorMessage(LoadErrorHandle* handle)
	{
		return (string)((GCHandle)new IntPtr(*(int*)handle)).Target;
	}
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe LoadErrorHandle* SetLoadErrorMessage(LoadErrorHandle* handle, string message)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(int*)handle);
		gcHandle.Target = message;
		return handle;
	}
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeLoadErrorHandle(LoadErrorHandle* handle)
	{
		((GCHandle)new IntPtr(*(int*)handle)).Free();
		*(int*)handle = 0;
	}
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe LoadErrorHandle* AllocLoadErrorHandle(LoadErrorHandle* handle)
	{
		*(int*)handle = ((IntPtr)GCHandle.Alloc(null)).ToInt32();
		return handle;
	}
	internal static unsafe void RegisterExitCallback()
	{
		_atexit_m((delegate*<void>)(&TidyFacetList));
	}
	/// <summary>
	/// Pushes _This onto the list headed by FacetList. Each 8-byte node holds the previous head in its
	/// first word and _This in its second, and the new node becomes the head. The finally deletes
	/// the node if filling it throws.
	/// </summary>
	internal static unsafe void PushFacetNode(_Facet_base* _This)
	{
		_Fac_node* ptr = (_Fac_node*)@new(8u);
		bool constructed = false;
		_Fac_node* result;
		try
		{
			if (ptr != null)
			{
				*(int*)ptr = (int)FacetList;
				*(int*)((nint)ptr + 4) = (int)_This;
				result = ptr;
			}
			else
			{
				result = null;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(ptr, 8u);
			}
		}
		FacetList = result;
	}
	/// <summary>
	/// Records whose first word is not the expected code return 0 and are left to other handlers. A
	/// matching record is stored as the current exception with its context, the second word of
	/// pExPtrs, and then terminate ends the process.
	/// </summary>
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityPermission(SecurityAction.Assert, UnmanagedCode = true)]
	internal static unsafe int HandleCppException(_EXCEPTION_POINTERS* pExPtrs)
	{
		EHExceptionRecord* ptr = *(EHExceptionRecord**)pExPtrs;
		if (*(int*)ptr != -529697949)
		{
			return 0;
		}
		*(int*)__current_exception() = (int)ptr;
		*(int*)__current_exception_context() = *(int*)((nint)pExPtrs + 4);
		terminate();
		return 0;
	}
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe ValueType GetStoredValue()
	{
		if (LockObjectHandle != null)
		{
			return (ValueType)GCHandle.FromIntPtr(new IntPtr(LockObjectHandle));
		}
		return null;
	}
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void SetStoredValue(object value)
	{
		LockObjectHandle = null;
		SetLockObject(value);
	}
	/// <summary>
	/// Lock handling and scope counting both depend on GetLockObject returning an object.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasStoredValue()
	{
		return GetLockObject() != null;
	}
	/// <summary>
	/// On the first call, when nothing is stored, a new lock object is stored and LockScopeCount
	/// restarts at 0; each call then adds one, so the first caller leaves it at 1.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void IncrementScopeCount()
	{
		if (!HasStoredValue())
		{
			SetStoredValue(new object());
			LockScopeCount = 0;
		}
		LockScopeCount = LockScopeCount + 1;
	}
	/// <summary>
	/// Pairs with IncrementScopeCount; FreeLockObject runs when the count returns to 0.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void DecrementScopeCount()
	{
		LockScopeCount = LockScopeCount - 1;
		if (LockScopeCount == 0)
		{
			FreeLockObject();
		}
	}
	/// <summary>
	/// Uses GetLockObject's object as a Monitor, so Exit must run on the thread that entered.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void LockStoredValue()
	{
		Monitor.Enter(GetLockObject());
	}
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void UnlockStoredValue()
	{
		Monitor.Exit(GetLockObject());
	}
	/// <summary>
	/// These variants lock or unlock only when the object exists, and report whether they did.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryLockStoredValue()
	{
		bool result = false;
		if (HasStoredValue())
		{
			LockStoredValue();
			result = true;
		}
		return result;
	}
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryUnlockStoredValue()
	{
		bool result = false;
		if (HasStoredValue())
		{
			UnlockStoredValue();
			result = true;
		}
		return result;
	}
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnsureStoredValue()
	{
		IncrementScopeCount();
		return HasStoredValue();
	}
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ExitScope()
	{
		DecrementScopeCount();
	}
	/// <summary>
	/// Appends func to the exit list under the shared lock. The list pointers are stored encoded
	/// and are decoded here, then encoded again after the append.
	/// </summary>
	[SecurityCritical]
	internal static unsafe int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, void*** __ponexitend_e, void*** __ponexitbegin_e)
	{
		delegate*<void> registered = null;
		if (func == null)
		{
			return -1;
		}
		if (TryLockStoredValue())
		{
			try
			{
				void** begin = (void**)DecodePointer((void*)(*(int*)__ponexitbegin_e));
				void** end = (void**)DecodePointer((void*)(*(int*)__ponexitend_e));
				int used = (int)((nint)end - (nint)begin);
				// The list is full once the used entries (bytes divided by 4) reach the slot
				// count: with 32 slots and 128 bytes used, 31 < 32, so the list grows.
				if ((uint)(*(int*)__pexit_list_size - 1) < ((uint)used >> 2))
				{
					try
					{
						// The byte size grows by up to 2048 bytes and the slot count rises by
						// min(size, 512) to match: 32 slots become 64 in 256 bytes, and 1024 slots
						// become 1536 in 6144 bytes.
						uint bytes = (uint)(*(int*)__pexit_list_size * 4);
						uint growth;
						if (bytes < 2048)
						{
							growth = bytes;
						}
						else
						{
							growth = 2048u;
						}
						nint reallocated = Marshal.ReAllocHGlobal(new IntPtr(begin), new IntPtr((int)(bytes + growth)));
						end = (void**)(reallocated + used);
						begin = (void**)reallocated;
						uint size = *__pexit_list_size;
						uint increment;
						if (512u < size)
						{
							increment = 512u;
						}
						else
						{
							increment = size;
						}
						*__pexit_list_size = size + increment;
					}
					catch (OutOfMemoryException)
					{
						// If that reallocation runs out of memory, a much smaller increase is
						// tried: four more slots, 16 bytes.
						nint reallocated = Marshal.ReAllocHGlobal(new IntPtr(begin), new IntPtr(*(int*)__pexit_list_size * 4 + 16));
						end = (void**)(reallocated - (nint)begin + (nint)end);
						begin = (void**)reallocated;
						*__pexit_list_size = *__pexit_list_size + 4;
					}
				}
				*end = (void*)func;
				// Each entry takes 4 bytes, one 32-bit function pointer.
				end = (void**)((nint)end + 4);
				registered = func;
				*(int*)__ponexitbegin_e = (int)EncodePointer((void*)begin);
				*(int*)__ponexitend_e = (int)EncodePointer((void*)end);
			}
			catch (OutOfMemoryException)
			{
			}
			finally
			{
				TryUnlockStoredValue();
			}
			// Returns 0 only when func was stored; a missing lock object or a second out-of-memory
			// failure gives -1.
			if (registered != null)
			{
				return 0;
			}
		}
		return -1;
	}
	/// <summary>
	/// Starts the list with 128 bytes, room for 32 four-byte entries. Begin and end start equal, so
	/// the list is empty, and the count is 32. Returns 1 only if the lock object exists.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe int _initatexit_m()
	{
		int result = 0;
		if (EnsureStoredValue())
		{
			IntPtr list = Marshal.AllocHGlobal(128);
			__onexitbegin_m = (void**)EncodePointer((void*)list);
			__onexitend_m = __onexitbegin_m;
			__exit_list_size = 32u;
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Sets up the appdomain list the same way, but returns 1 even when no lock object is
	/// available.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe int _initatexit_app_domain()
	{
		if (EnsureStoredValue())
		{
			IntPtr list = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (void**)EncodePointer((void*)list);
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}
	/// <summary>
	/// Treats the pointer value as a metadata token, resolves it to a method in this module and
	/// returns that method's native entry point.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		return (delegate*<void*>)GetThisModuleHandle().ResolveMethodHandle((int)(void*)methodToken).GetFunctionPointer().ToPointer();
	}
}

namespace Brarovo.NativeInterop
{
	public partial class Agent : IDisposable
	{
		private AgentCallback m_callback;
		/// <summary>
		/// A non-null m_thread means started; CheckStarted and CheckStopped test only this field.
		/// </summary>
		private Thread m_thread;
		/// <summary>
		/// Start waits on this event, so it returns only after the event is signaled.
		/// </summary>
		private AutoResetEvent m_eventStarted;
		private string m_rootFolder;
		private Guid m_agentId;
		/// <summary>
		/// Release shuts the native agent down with ShutdownAgent, joins the thread, then destroys and
		/// deletes the agent.
		/// </summary>
		private unsafe NativeInteropImpl.CInteropAgent* m_pAgent;
		private unsafe CInteropAgentCallback* m_pCallback;

		/// <summary>
		/// Settings can change only before Start; after that the setter throws.
		/// </summary>
		public string RootFolder
		{
			set
			{
				CheckStopped();
				m_rootFolder = value;
			}
		}

		public Guid AgentId
		{
			set
			{
				CheckStopped();
				m_agentId = value;
			}
		}

		/// <summary>
		/// Unlike the other setters, this one works at any time. It stores value and also writes it
		/// through SetAgentCallback into the native callback at offset 8. KeepAlive keeps this object alive
		/// until that write is done.
		/// </summary>
		public unsafe AgentCallback Callback
		{
			set
			{
				m_callback = value;
				Module1.SetAgentCallback((CallbackHandle*)((nint)m_pCallback + 8), value);
				GC.KeepAlive(this);
			}
		}

		public void Start()
		{
			CheckStopped();
			// Resetting first stops an earlier signal from releasing the wait. m_thread is
			// assigned before the thread starts, so the agent counts as started from that point.
			m_eventStarted.Reset();
			Thread thread = new Thread(new ThreadStart(ThreadMain));
			m_thread = thread;
			thread.Start();
			m_eventStarted.WaitOne();
			GC.KeepAlive(this);
		}

		public void Stop()
		{
			CheckStarted();
			Release();
		}

		/// <summary>
		/// Wraps the request in DoRequest and hands its Action to CallSafe as a NativeAction; this
		/// throws if the agent is not started.
		/// </summary>
		public void PutRequest(string agentRequest)
		{
			CheckStarted();
			CallSafe(new NativeAction(new DoRequest(this, agentRequest).Action));
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsStarted()
		{
			return m_thread != null;
		}

		private void CheckStopped()
		{
			if (m_thread != null)
			{
				throw new Exception("Agent already started");
			}
		}

		private void CheckStarted()
		{
			if (m_thread == null)
			{
				throw new Exception("Agent not started");
			}
		}

		/// <summary>
		/// The native agent is deleted only after Join returns, so the thread never runs against a
		/// deleted agent. Clearing m_thread lets the agent be configured and started again.
		/// </summary>
		private unsafe void Release()
		{
			NativeInteropImpl.CInteropAgent* agent = m_pAgent;
			if (agent != null)
			{
				Module1.ShutdownAgent(agent);
				Thread thread = m_thread;
				if (thread != null)
				{
					thread.Join();
					m_thread = null;
				}
				NativeInteropImpl.CInteropAgent* current = m_pAgent;
				if (current != null)
				{
					Module1.DestroyAgent(current);
					Module1.delete(current, 8u);
				}
				m_pAgent = null;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			ReleaseAndFreeCallback();
		}

		/// <summary>
		/// Suppressing finalization after Dispose(true) keeps the release work from running twice.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		private partial class DoRequest
		{
			/// <summary>
			/// Captures the agent and the request text so PutRequest can pass a parameterless
			/// delegate.
			/// </summary>
			private Agent m_agent;
			private string m_agentRequest;

			public DoRequest(Agent agent, string agentRequest)
			{
				m_agent = agent;
				m_agentRequest = agentRequest;
			}
		}

		private delegate void NativeAction();
	}
}

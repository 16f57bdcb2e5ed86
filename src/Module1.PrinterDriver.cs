/*
 * Helpers for a native driver struct reached by byte offsets, and for the managed objects it
 * keeps. The driver holds an order diff uploader service and a WCF ServiceHost, each in a 4-byte
 * slot that stores a GCHandle as an int. Each slot goes through Init (a handle with a null
 * target), then Set, then Get or Peek, then Free, which releases the handle and zeroes the slot.
 * StopOrderDiffService uses the getters to detach the uploader's four handlers and close the host.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.ServiceModel;
using Brarovo.CashServer.Devices.Services;

internal partial class Module1 {
    /// <summary>
    /// Widths of zero or below fall back to 48 and others pass through: 0 and -5 give 48, 32 gives
    /// 32. The driver pointer is not read.
    /// </summary>
    internal static unsafe int ResolveLineWidth(CSparkDriver* driver, int fontWidth) {
        if (fontWidth <= 0) {
            return 48;
        }
        return fontWidth;
    }

    /// <summary>
    /// Acts only when the byte at offset 200 is nonzero; the host slot is at 220 and the uploader
    /// slot at 224. The flag is cleared only after Close returns, so after a throw it stays set
    /// with the handlers already null, and a repeat call after success does nothing.
    /// </summary>
    internal static unsafe void StopOrderDiffService(CSparkDriver* driver) {
        byte* isStarted = (byte*)driver + 200;
        if (*isStarted != 0) {
            OrderDiffUploaderHandle* uploaderRoot = (OrderDiffUploaderHandle*)((byte*)driver + 224);
            GetOrderDiffUploader(uploaderRoot).OrderChangedHandler = null;
            GetOrderDiffUploader(uploaderRoot).CheckPrinterAvailableHandler = null;
            GetOrderDiffUploader(uploaderRoot).GetPrinterAvailableDescriptionHandler = null;
            GetOrderDiffUploader(uploaderRoot).CheckSessionIsOpenHandler = null;
            GetServiceHost((ServiceHostHandle*)((byte*)driver + 220)).Close();
            *isStarted = 0;
        }
    }

    /// <summary>
    /// Passes the lock's first 4 bytes to ReleaseMutex.
    /// </summary>
    internal static unsafe void ReleaseManagedLock(ManagedLock* managedLock) {
        ReleaseMutex(*(int*)managedLock);
    }

    /// <summary>
    /// Needs a slot set up by InitOrderDiffUploader and not yet freed, because a zeroed slot makes
    /// GCHandle.FromIntPtr throw InvalidOperationException. Returns null while no service has been
    /// set, and PeekOrderDiffUploader does the same.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe OrderDiffUploaderService GetOrderDiffUploader(OrderDiffUploaderHandle* root) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        return (OrderDiffUploaderService)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe OrderDiffUploaderService PeekOrderDiffUploader(OrderDiffUploaderHandle* root) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        return (OrderDiffUploaderService)handle.Target;
    }

    /// <summary>
    /// Retargets the existing handle rather than allocating one, and returns root so calls can be
    /// chained.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe OrderDiffUploaderHandle* SetOrderDiffUploader(OrderDiffUploaderHandle* root, OrderDiffUploaderService service) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        handle.Target = service;
        return root;
    }

    /// <summary>
    /// After Free the slot is zeroed, and any Get, Set or Free on it throws until it is set up
    /// again.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeOrderDiffUploader(OrderDiffUploaderHandle* root) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        handle.Free();
        *(int*)root = 0;
    }

    /// <summary>
    /// Stores the new handle's value as a 32-bit int; IntPtr.ToInt32 throws OverflowException if
    /// the value does not fit.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe OrderDiffUploaderHandle* InitOrderDiffUploader(OrderDiffUploaderHandle* root) {
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(int*)root = handle.ToInt32();
        return root;
    }

    /// <summary>
    /// The ServiceHost slot follows the same Init, Set, Get, Free order as the uploader slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ServiceHost GetServiceHost(ServiceHostHandle* root) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        return (ServiceHost)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ServiceHostHandle* SetServiceHost(ServiceHostHandle* root, ServiceHost host) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        handle.Target = host;
        return root;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeServiceHost(ServiceHostHandle* root) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        handle.Free();
        *(int*)root = 0;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe ServiceHostHandle* InitServiceHost(ServiceHostHandle* root) {
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(int*)root = handle.ToInt32();
        return root;
    }
}

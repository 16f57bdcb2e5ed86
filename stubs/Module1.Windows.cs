// Stand-ins for the Windows APIs that the module calls (ole32, kernel32, the C runtime's _cexit and
// oleaut32's SysFreeString): there is no Windows here. This file is compiled into the module.
using System;
using System.Runtime.InteropServices;
using System.Threading;

internal unsafe partial class Module1
{
	private static readonly int pointerCookie = new Random().Next(1, int.MaxValue);

	/// <summary>Stands in for ole32's CoUninitialize: there is no COM here, so nothing to undo.</summary>
	internal static void CoUninitialize()
	{
	}

	/// <summary>Stands in for kernel32's ReleaseMutex: the slot holds a GCHandle of a Mutex.</summary>
	internal static int ReleaseMutex(int hMutex)
	{
		((Mutex)GCHandle.FromIntPtr(new IntPtr(hMutex)).Target).ReleaseMutex();
		return 1;
	}

	/// <summary>Stands in for kernel32's EncodePointer: XOR with one per-process random value.</summary>
	internal static void* EncodePointer(void* Ptr)
	{
		return (void*)((int)Ptr ^ pointerCookie);
	}

	/// <summary>Stands in for kernel32's DecodePointer: undoes EncodePointer.</summary>
	internal static void* DecodePointer(void* Ptr)
	{
		return (void*)((int)Ptr ^ pointerCookie);
	}

	/// <summary>Stands in for the Windows C runtime's _cexit: there is no native CRT state to flush.</summary>
	internal static void _cexit()
	{
	}

	/// <summary>Stands in for oleaut32's SysFreeString.</summary>
	internal static void SysFreeString(uint bstrString)
	{
		Marshal.FreeBSTR(new IntPtr((int)bstrString));
	}
}

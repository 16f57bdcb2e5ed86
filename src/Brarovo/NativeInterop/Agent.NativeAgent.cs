using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using g;
using NativeInteropImpl;

internal unsafe partial class Module1
{
	/// <summary>
	/// Sets the target of the callback block's handle slot, like SetVideoAgent.
	/// </summary>
	[SecurityCritical]
	internal static CallbackHandle* SetAgentCallback(CallbackHandle* handle, Brarovo.NativeInterop.AgentCallback callback)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(int*)handle);
		gcHandle.Target = callback;
		return handle;
	}

	/// <summary>
	/// Asks the engine held in the agent's first word to stop.
	/// </summary>
	[SecuritySafeCritical]
	internal static void ShutdownAgent(CInteropAgent* agent)
	{
		((AgentEngine)((GCHandle)new IntPtr(*(int*)agent)).Target).Stop();
	}

	/// <summary>
	/// Releases the engine handle held in the agent's first word.
	/// </summary>
	[SecurityCritical]
	internal static void DestroyAgent(CInteropAgent* agent)
	{
		((GCHandle)new IntPtr(*(int*)agent)).Free();
		*(int*)agent = 0;
	}
}

namespace Brarovo.NativeInterop
{
	/// <summary>
	/// Receives each answer of the native agent.
	/// </summary>
	public delegate void AgentCallback(string answer);

	public partial class Agent
	{
		/// <summary>
		/// The callback block is 12 bytes; its handle slot at offset 8 starts empty.
		/// </summary>
		public unsafe Agent()
		{
			m_eventStarted = new AutoResetEvent(false);
			m_pCallback = (CInteropAgentCallback*)Module1.@new(12u);
			*(int*)m_pCallback = 0;
			*(int*)((nint)m_pCallback + 4) = 0;
			*(int*)((nint)m_pCallback + 8) = ((IntPtr)GCHandle.Alloc(null)).ToInt32();
		}

		/// <summary>
		/// Creates the native agent (word 0 a handle to the engine, word 4 the callback block) and
		/// runs the engine on this thread until it is asked to stop.
		/// </summary>
		private unsafe void ThreadMain()
		{
			CInteropAgent* agent = (CInteropAgent*)Module1.@new(8u);
			AgentEngine engine = new AgentEngine();
			*(int*)agent = ((IntPtr)GCHandle.Alloc(engine)).ToInt32();
			*(int*)((nint)agent + 4) = (int)m_pCallback;
			m_pAgent = agent;
			CInteropAgentCallback* callback = m_pCallback;
			engine.Run(m_rootFolder, m_agentId, delegate(string answer)
			{
				((AgentCallback)((GCHandle)new IntPtr(*(int*)((nint)callback + 8))).Target)?.Invoke(answer);
			}, delegate
			{
				m_eventStarted.Set();
			});
		}

		private void CallSafe(NativeAction action)
		{
			action();
		}

		/// <summary>
		/// Releases a started agent, then frees the callback slot and block.
		/// </summary>
		private unsafe void ReleaseAndFreeCallback()
		{
			if (IsStarted())
			{
				Release();
			}
			CInteropAgentCallback* callback = m_pCallback;
			if (callback != null)
			{
				((GCHandle)new IntPtr(*(int*)((nint)callback + 8))).Free();
				Module1.delete(callback, 12u);
				m_pCallback = null;
			}
		}

		private partial class DoRequest
		{
			public unsafe void Action()
			{
				CInteropAgent* agent = m_agent.m_pAgent;
				((AgentEngine)((GCHandle)new IntPtr(*(int*)agent)).Target).Request(m_agentRequest);
			}
		}
	}
}

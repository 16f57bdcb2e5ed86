// Stand-in for the native agent engine, a native library that is not here. It runs on the agent's
// thread until asked to stop, and answers each request it is handed, through the callback, with a
// line naming its agent id and the request.
using System;
using System.Collections.Concurrent;

namespace NativeInteropImpl
{
	public class AgentEngine
	{
		private readonly BlockingCollection<string> m_requests = new BlockingCollection<string>();

		public void Run(string rootFolder, Guid agentId, Action<string> answer, Action started)
		{
			started();
			foreach (string request in m_requests.GetConsumingEnumerable())
			{
				answer("Agent " + agentId + ": " + request);
			}
		}

		public void Request(string request)
		{
			m_requests.Add(request);
		}

		public void Stop()
		{
			m_requests.CompleteAdding();
		}
	}
}

// Stand-in for the network video agent, an outside managed library that is not here: Start opens an
// HTTP listener on 127.0.0.1 at the given port and Stop closes it; it serves no video.
using System.Net;

namespace Brarovo.braratroVideoSecurity.AgentC
{
	public class VideoAgent
	{
		private HttpListener m_listener;

		public void Start(int httpPort)
		{
			m_listener = new HttpListener();
			m_listener.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
			m_listener.Start();
		}

		public void Stop()
		{
			m_listener?.Close();
			m_listener = null;
		}
	}
}

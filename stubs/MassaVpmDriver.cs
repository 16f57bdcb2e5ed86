// Stand-in for the MassaVpm scale driver, an outside managed library that is not here. The network
// Create really connects over TCP; the serial Create has no port here and only keeps its settings.
using System;
using System.Net.Sockets;

namespace Brarovo.CashServer.Devices.Scales.MassaVpm
{
	public class MassaVpmDriver
	{
		public string Address { get; private set; }
		public int RemoteTcpPort { get; private set; }
		public int LocalUdpPort { get; private set; }
		public int RemoteUdpPort { get; private set; }
		public int Port { get; private set; }
		public int BaudRate { get; private set; }
		public int TimeoutMs { get; private set; }

		public bool Create(string address, int remoteTcpPort, int localUdpPort, int remoteUdpPort, int timeoutMs)
		{
			Address = address;
			RemoteTcpPort = remoteTcpPort;
			LocalUdpPort = localUdpPort;
			RemoteUdpPort = remoteUdpPort;
			TimeoutMs = timeoutMs;
			using (TcpClient client = new TcpClient(System.Net.IPAddress.TryParse(address, out System.Net.IPAddress ip) ? ip.AddressFamily : AddressFamily.InterNetwork))
			{
				try
				{
					return client.ConnectAsync(address, remoteTcpPort).Wait(timeoutMs) && client.Connected;
				}
				catch (AggregateException)
				{
					return false;
				}
			}
		}

		public bool Create(int port, int baudRate, int timeoutMs)
		{
			Port = port;
			BaudRate = baudRate;
			TimeoutMs = timeoutMs;
			return true;
		}
	}
}

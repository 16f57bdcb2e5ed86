// Stand-ins for outside managed device libraries that are not here (order-diff uploader service,
// power device, Posnet thermal printer, CAS scale): only the members the module calls.
using System;
using System.IO;

namespace Brarovo.CashServer.Devices.Services
{
	public class OrderDiffUploaderService
	{
		public Action<string> OrderChangedHandler { get; set; }
		public Func<bool> CheckPrinterAvailableHandler { get; set; }
		public Func<string> GetPrinterAvailableDescriptionHandler { get; set; }
		public Func<bool> CheckSessionIsOpenHandler { get; set; }
	}
}

namespace Brarovo.CashServer.PowerManagement.POSDevices.TransportProtocol
{
	public enum DeviceBaudRate
	{
		BAUD_RATE_600, BAUD_RATE_1200, BAUD_RATE_2400, BAUD_RATE_4800, BAUD_RATE_9600,
		BAUD_RATE_19200, BAUD_RATE_38400, BAUD_RATE_57600, BAUD_RATE_115200
	}
}

namespace Brarovo.CashServer.PowerManagement.POSDevices
{
	public class PowerDevice
	{
		private readonly Stream m_connection;

		public PowerDevice(Stream connection)
		{
			m_connection = connection;
		}

		public void CloseConnect()
		{
			m_connection.Close();
		}
	}
}

namespace Brarovo.CashServer.Devices.CashRegisters.PosnetThermal
{
	public class PosnetThermalImpl { }
}

namespace Brarovo.CashServer.ScaleManagement.CASScale
{
	public class CASScaleDevice { }
}

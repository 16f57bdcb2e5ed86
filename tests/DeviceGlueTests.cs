/*
 * Exercises the managed glue that binds device objects into native-style slots. Each test writes a
 * handle into stack memory at fixed offsets, passes a pointer to that memory to a Module1 entry
 * point, frees the handle, and then checks the device object or the slot itself. Alloc, Set, the
 * call under test and Free must run in that order, because the call reaches the object through the
 * slot. Free or Release is expected to zero the slot's first int.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Brarovo.braratroVideoSecurity.AgentC;
using Brarovo.CashServer.Devices.CashRegisters.PosnetThermal;
using Brarovo.CashServer.Devices.Services;
using Brarovo.CashServer.PowerManagement.POSDevices;
using Brarovo.CashServer.PowerManagement.POSDevices.TransportProtocol;
using g;
using Xunit;

namespace Brarovo.NativeInterop.Tests
{
	public unsafe class DeviceGlueTests
	{
		/// <summary>
		/// Empty type so a ServiceHost can be built without opening any endpoint; the test only
		/// inspects the host's CommunicationState.
		/// </summary>
		public class Service { }

		/// <summary>
		/// Returns whether a TCP connect to the loopback port succeeds; a refused connection
		/// surfaces as SocketException and maps to false, and the client is disposed either way.
		/// </summary>
		private static bool Connects(int port)
		{
			using (TcpClient client = new TcpClient())
			{
				try { client.Connect(IPAddress.Loopback, port); return true; }
				catch (SocketException) { return false; }
			}
		}

		[Fact]
		public void NetVideoListensOnItsPortUntilStopped()
		{
			// FreePort binds port 0 and releases it, so the port is expected to be unused when the
			// agent starts listening on it.
			int port = ScaleTests.FreePort(IPAddress.Loopback);
			VideoAgentHandle* video = stackalloc VideoAgentHandle[1];
			Module1.AllocVideoAgentHandle(video);
			Module1.SetVideoAgent(video, new VideoAgent());
			// The same slot is reinterpreted as a NetVideoManagedImp, so the agent handle must sit
			// at offset 0 of that layout.
			Module1.StartNetVideo((NetVideoManagedImp*)video, port);
			// The port is probed while the agent runs; the probe after stop and release must be
			// refused.
			bool started = Connects(port);
			Module1.StopNetVideo((NetVideoManagedImp*)video);
			Module1.ReleaseNetVideo((NetVideoManagedImp*)video);
			Assert.True(started);
			Assert.False(Connects(port));
			Assert.Equal(0, *(int*)video);
		}

		[Theory]
		[InlineData(1)]
		[InlineData(0)]
		public void StoppingTheOrderDiffServiceActsOnlyWhenStarted(int startedFlag)
		{
			// 228 bytes covers what StopOrderDiffService reads: a started flag at offset 200, the
			// service host handle at 220 and the uploader handle at 224.
			byte* driver = stackalloc byte[228];
			driver[200] = (byte)startedFlag;
			OrderDiffUploaderService service = new OrderDiffUploaderService
			{
				OrderChangedHandler = _ => { },
				CheckPrinterAvailableHandler = () => true,
				GetPrinterAvailableDescriptionHandler = () => "",
				CheckSessionIsOpenHandler = () => true,
			};
			ServiceHost host = new ServiceHost(typeof(Service));
			// Each Init call returns the slot it filled, so the result feeds Set directly.
			Module1.SetServiceHost(Module1.InitServiceHost((ServiceHostHandle*)(driver + 220)), host);
			Module1.SetOrderDiffUploader(Module1.InitOrderDiffUploader((OrderDiffUploaderHandle*)(driver + 224)), service);
			Module1.StopOrderDiffService((CSparkDriver*)driver);
			Module1.FreeServiceHost((ServiceHostHandle*)(driver + 220));
			Module1.FreeOrderDiffUploader((OrderDiffUploaderHandle*)(driver + 224));
			// With flag 1, stop is expected to close the host and null all four handlers; with
			// flag 0 the host stays Created and the handlers stay set. The flag reads 0 afterwards
			// in both cases.
			bool started = startedFlag != 0;
			Assert.Equal(0, driver[200]);
			Assert.Equal(started ? CommunicationState.Closed : CommunicationState.Created, host.State);
			Assert.Equal(started, service.OrderChangedHandler == null);
			Assert.Equal(started, service.CheckPrinterAvailableHandler == null);
			Assert.Equal(started, service.GetPrinterAvailableDescriptionHandler == null);
			Assert.Equal(started, service.CheckSessionIsOpenHandler == null);
		}

		[Theory]
		[InlineData(0, 48)]
		[InlineData(1, 1)]
		public void LineWidthDefaultsTo48ForAFontWidthOfZeroOrLess(int fontWidth, int expected)
		{
			// A null first argument is accepted; font width 0 yields 48, while width 1 comes back
			// as 1.
			Assert.Equal(expected, Module1.ResolveLineWidth(null, fontWidth));
		}

		[Fact]
		public void BaudRatesMapToTheirNamesAndAnUnlistedOneTo600()
		{
			// Each listed rate must map to the enum member named BAUD_RATE_ plus the number; 14400
			// is not listed and falls back to BAUD_RATE_600.
			foreach (int rate in new[] { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 })
			{
				Assert.Equal("BAUD_RATE_" + rate, Module1.ToDeviceBaudRate(rate).ToString());
			}
			Assert.Equal(DeviceBaudRate.BAUD_RATE_600, Module1.ToDeviceBaudRate(14400));
		}

		[Fact]
		public void ClosingThePowerDeviceClosesItsConnection()
		{
			// Eight bytes: the power device handle sits at offset 4, while the driver pointer
			// passed to the close call is the start of the block.
			byte* driver = stackalloc byte[8];
			MemoryStream connection = new MemoryStream();
			Module1.AllocPowerDeviceHandle((PowerDeviceHandle*)(driver + 4));
			Module1.SetPowerDevice((PowerDeviceHandle*)(driver + 4), new PowerDevice(connection));
			Module1.ClosePowerDeviceConnection((PowerDeviceDriverImplClr*)driver);
			Module1.FreePowerDeviceHandle((PowerDeviceHandle*)(driver + 4));
			// A disposed MemoryStream reports CanRead false, which shows the close reached the
			// stream.
			Assert.False(connection.CanRead);
		}

		[Fact]
		public void ThePosnetSlotRoundTripsItsPrinter()
		{
			PosnetThermalHandle* slot = stackalloc PosnetThermalHandle[1];
			PosnetThermalImpl printer = new PosnetThermalImpl();
			Module1.SetPosnetThermal(Module1.AllocPosnetThermalHandle(slot), printer);
			// Get must hand back the same instance that Set stored.
			Assert.Same(printer, Module1.GetPosnetThermal(slot));
			Module1.FreePosnetThermalHandle(slot);
			Assert.Equal(0, *(int*)slot);
		}

		[Fact]
		public void BothGuidReadersReturnTheSameGuid()
		{
			Guid expected = new Guid("f1e2d3c4-b5a6-9788-f96a-5b4c3d2e1f00");
			// ToByteArray gives the GUID struct's in-memory byte layout, which both readers are
			// expected to turn back into the same value.
			fixed (byte* bytes = expected.ToByteArray())
			{
				Assert.Equal(expected, Module1.UnmanagedGuidToGuid((_GUID*)bytes));
				Assert.Equal(expected, Module1.NativeGuidToGuid((_GUID*)bytes));
			}
		}
	}
}

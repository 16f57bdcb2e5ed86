/*
 * Tests the scale glue. Each test places a driver object in a handle slot inside a 16-byte stack
 * wrapper and calls a Module1 entry point with that wrapper. It then frees the handle and checks
 * what reached the driver and what came back in the wrapper or a result record. The handle sits at
 * offset 0 of the wrapper and a double at offset 8, which the initialize and create calls fill.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Brarovo.CashServer.Devices.Scales;
using Brarovo.CashServer.Devices.Scales.MassaVpm;
using Brarovo.CashServer.Devices.Scales.NciEcr;
using Brarovo.CashServer.ScaleManagement.CASScale;
using g;
using Xunit;

namespace Brarovo.NativeInterop.Tests
{
	public unsafe class ScaleTests
	{
		/// <summary>
		/// Port 0 lets the OS pick a free port; stopping the listener releases it, and nothing
		/// listens on it afterwards.
		/// </summary>
		internal static int FreePort(IPAddress ip)
		{
			TcpListener l = new TcpListener(ip, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		// Lays text out as an MSVC wide string: inline while it fits in 7 chars, else through a pointer.
		private static bool Initialize(MassaVpmDriver driver, string text, int port, double price, out double stored)
		{
			byte* wrapper = stackalloc byte[16];
			byte* str = stackalloc byte[24];
			char* heap = stackalloc char[16];
			bool inline = text.Length <= 7;
			char* chars = inline ? (char*)str : heap;
			for (int i = 0; i <= text.Length; i++) chars[i] = i < text.Length ? text[i] : '\0';
			// Out of line, the first 4 bytes hold the pointer; in both layouts the length sits at
			// offset 16 and the capacity at 20.
			if (!inline) *(char**)str = heap;
			*(int*)(str + 16) = text.Length;
			*(int*)(str + 20) = inline ? 7 : 15;
			Module1.AllocMassaVpmHandle((MassaVpmHandle*)wrapper);
			Module1.SetMassaVpmDriver((MassaVpmHandle*)wrapper, driver);
			try
			{
				// The fixed 5001, 5002 and 700 come back from the driver as local UDP port, remote
				// UDP port and timeout.
				return Module1.InitializeMassaVpm((MassaVpmUnmanagedWrapper*)wrapper, (CppString*)str, port, 5001, 5002, 700, price);
			}
			finally
			{
				// The price is read in finally, before the handle is freed, so it is captured even
				// if initialization throws.
				stored = *(double*)(wrapper + 8);
				Module1.FreeMassaVpmHandle((MassaVpmHandle*)wrapper);
			}
		}

		[Fact]
		public void AnAddressLongerThanSevenCharsConnectsThroughThePointer()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			MassaVpmDriver driver = new MassaVpmDriver();
			// A listener is running on the port, so the connection must succeed.
			bool connected = Initialize(driver, "127.0.0.1", port, 1.5, out double stored);
			listener.Stop();
			Assert.True(connected);
			Assert.Equal(new object[] { "127.0.0.1", port, 5001, 5002, 700, 1.5 },
				new object[] { driver.Address, driver.RemoteTcpPort, driver.LocalUdpPort, driver.RemoteUdpPort, driver.TimeoutMs, stored });
		}

		[Fact]
		public void AnInlineAddressReachesTheDriverAndNoListenerMeansFalse()
		{
			MassaVpmDriver driver = new MassaVpmDriver();
			// Nothing listens on the chosen IPv6 port, so initialization returns false, but
			// address, port and price must still have been stored.
			int port = FreePort(IPAddress.IPv6Loopback);
			Assert.False(Initialize(driver, "::1", port, 0.01, out double stored));
			Assert.Equal("::1", driver.Address);
			Assert.Equal(port, driver.RemoteTcpPort);
			Assert.Equal(0.01, stored);
		}

		[Fact]
		public void TheSerialScaleGetsPortBaudRateTimeoutAndPriceFactor()
		{
			byte* wrapper = stackalloc byte[16];
			MassaVpmDriver driver = new MassaVpmDriver();
			Module1.AllocMassaVpmHandle((MassaVpmHandle*)wrapper);
			Module1.SetMassaVpmDriver((MassaVpmHandle*)wrapper, driver);
			// Passes port 3, baud 9600, timeout 250 and price factor 100.0; the factor lands at
			// offset 8 of the wrapper.
			Assert.True(Module1.CreateMassaScale((MassaVpmUnmanagedWrapper*)wrapper, 3, 9600, 250, 100.0));
			Module1.FreeMassaVpmHandle((MassaVpmHandle*)wrapper);
			Assert.Equal(new[] { 3, 9600, 250 }, new[] { driver.Port, driver.BaudRate, driver.TimeoutMs });
			Assert.Equal(100.0, *(double*)(wrapper + 8));
		}

		[Fact]
		public void TheNciWeightStateAndUnitLandInTheRecord()
		{
			byte* wrapper = stackalloc byte[16];
			// Result record layout: the weight double at 0, the state int at 8 and the unit int at
			// 12.
			byte* result = stackalloc byte[16];
			NciEcrDriver driver = new NciEcrDriver();
			driver.Load = new ManagedWeightingResult { Weight = 1.235, State = WeightState.Stable, Unit = WeightUnit.Pound };
			Module1.AllocNciEcrHandle((NciEcrHandle*)wrapper);
			Module1.SetNciEcrDriver((NciEcrHandle*)wrapper, driver);
			Module1.GetNciWeight((NciEcrUnmanagedWrapper*)wrapper, (WeightingResult*)result, 300);
			Module1.FreeNciEcrHandle((NciEcrHandle*)wrapper);
			Assert.Equal(1.235, *(double*)result);
			Assert.Equal((int)WeightState.Stable, *(int*)(result + 8));
			Assert.Equal((int)WeightUnit.Pound, *(int*)(result + 12));
		}

		[Fact]
		public void AFreedSlotReadsZeroAndResolvingItThrows()
		{
			MassaVpmHandle* slot = stackalloc MassaVpmHandle[1];
			Module1.AllocMassaVpmHandle(slot);
			Module1.FreeMassaVpmHandle(slot);
			// Free zeroes the slot, and resolving a zeroed slot throws InvalidOperationException.
			Assert.Equal(0, *(int*)slot);
			Assert.Throws<InvalidOperationException>(() => Module1.ResolveMassaVpmDriver(slot));
		}

		[Fact]
		public void TheCasHandleRoundTripsItsDevice()
		{
			ScaleDeviceHandle* slot = stackalloc ScaleDeviceHandle[1];
			CASScaleDevice device = new CASScaleDevice();
			Module1.AllocScaleDeviceHandle(slot);
			Module1.SetScaleDevice(slot, device);
			Assert.Same(device, Module1.GetScaleDevice(slot));
			Module1.FreeScaleDeviceHandle(slot);
			Assert.Equal(0, *(int*)slot);
		}
	}
}

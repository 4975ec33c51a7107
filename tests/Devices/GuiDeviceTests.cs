/*
 * Adds devices to a HostedMeasurement the way the Sources menu does, runs each against a StandIn
 * until its first channel has data, and saves and reopens a measurement with many devices to check
 * their types. The constructor sets the static host form and dock panel that HostedMeasurement
 * uses, so each test shows a fresh form, and Pump keeps the WinForms message loop running while it
 * waits.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DeviceStandIns;
using MeterFramework.Core;
using MeterFramework.Gui;
using MeterFramework.SellaLio;
using MeterFramework.SellaLio.Helpers;
using MeterFramework.Tests.Gui;
using ValreNor.Transport;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace MeterFramework.Tests.Devices
{
	/// <summary>
	/// The devices of Meter's Sources menu, added through its add-device command to a hosted measurement.
	/// </summary>
	public class GuiDeviceTests : DeviceTestBase
	{
		/// <summary>
		/// Workspace for the measurements, removed after the form in Dispose and before the base
		/// class removes the scheme directory.
		/// </summary>
		readonly string _workSpace = Path.Combine(Path.GetTempPath(), "gui-devices-" + Guid.NewGuid().ToString("N"));
		readonly Form _form = new Form { Width = 1000, Height = 700 };

		public GuiDeviceTests()
		{
			Directory.CreateDirectory(_workSpace);
			// HostDockPanel and HostForm are static, so each test sets them again on its own form;
			// the assembly runs its tests one at a time.
			HostedMeasurement.HostDockPanel = new DockPanel { Dock = DockStyle.Fill, Theme = new DockPanelSuiteTheme.ClassicTheme() };
			_form.Controls.Add(HostedMeasurement.HostDockPanel);
			HostedMeasurement.HostForm = _form;
			_form.Show();
		}

		public override void Dispose()
		{
			_form.Dispose();
			Directory.Delete(_workSpace, true);
			base.Dispose();
		}

		/// <summary>
		/// Waits with the message loop running: the measurement hands the core's news over to the GUI thread.
		/// </summary>
		static void Pump(Func<bool> condition)
		{
			WaitFor(() => { Application.DoEvents(); return condition(); }, 20000);
		}

		static GuiUnit Add(GuiMeasurement meas, Type type)
		{
			// GuiCmdAddDevice<T> is made for the device type at run time and built with the
			// measurement and the text "add"; the new device is taken as the last of the Sources
			// children.
			var command = (GuiCommand)Activator.CreateInstance(typeof(GuiCmdAddDevice<>).MakeGenericType(type), meas, "add");
			command.Execute();
			return meas.Sources.Childs.Last();
		}

		[Theory]
		[InlineData("b362alm2", typeof(GuiB362Alm2))]
		[InlineData("b363alm2", typeof(GuiB363Alm2))]
		[InlineData("b384", typeof(GuiB384ADC))]
		[InlineData("b386", typeof(GuiB386ADC))]
		[InlineData("b391", typeof(GuiB391Termometer))]
		[InlineData("b380", typeof(GuiB380ADC))]
		[InlineData("b360i", typeof(GuiB361ADCI))]
		[InlineData("b360s", typeof(GuiB360ADCS))]
		[InlineData("b390", typeof(GuiB390Termometer))]
		public void SourcesMenuDeviceAcquiresAFrameFromItsStandIn(string name, Type type)
		{
			using (var standIn = StandIn.Start(name))
			using (var meas = new HostedMeasurement(_workSpace))
			{
				var device = Add(meas, type);
				Assert.IsType(type, device);
				// MultiTransport is read by reflection from the device's own type.
				var transport = (GuiMultiTransport)type.GetProperty("MultiTransport").GetValue(device);
				// TCP is used where the transport supports it; otherwise only the port changes,
				// for the UDP link.
				if (transport.GetSupportTransport().Contains(TypeProtocol.TCP))
				{
					transport.TypeProtocol = TypeProtocol.TCP;
					transport.NetworkSettings.Port = (uint)standIn.Tcp.Port;
				}
				else
					transport.NetworkSettings.Port = (uint)standIn.Udp.Port;
				// The address stays at its default, which must be loopback.
				Assert.Equal(System.Net.IPAddress.Loopback, transport.NetworkSettings.IPAddress);
				var source = (MeterFramework.Core.Devices.ICapturedDevice)device.CoreUnit;
				Pump(() => source.IsReady);

				var channel = device.Childs.OfType<GuiChannel>().First();
				meas.Start();
				Assert.Equal(EnumMeasurementState.Running, meas.State);
				// One point on the first channel is enough to show that a frame arrived through
				// the GUI thread.
				Pump(() => channel.Signal.PointsCnt > 0);
				meas.Stop();
			}
		}

		/// <summary>
		/// Devices whose Gui or Core type derives from another device's reopen as themselves.
		/// </summary>
		[Fact]
		public void SavedMeasurementReopensEachDeviceAsItsOwnType()
		{
			var types = new[] { typeof(GuiB360ADCS), typeof(GuiB362Alm2), typeof(GuiB363ADCS), typeof(GuiB361ADCI),
				typeof(GuiB362ICP), typeof(GuiB380ADC), typeof(GuiB384ADC), typeof(GuiB390Termometer),
				typeof(GuiB391Termometer), typeof(GuiB382Meter), typeof(GuiB385Meter), typeof(GuiB386ADC) };
			string file = Path.Combine(_workSpace, "devices.m3m");
			Type[] cores;
			using (var meas = new HostedMeasurement(_workSpace))
			{
				// Core types are recorded before saving so the reopened units can be compared with
				// them in the same order.
				cores = types.Select(type => Add(meas, type).CoreUnit.GetType()).ToArray();
				meas.SaveAsMeasurement(file);
			}
			using (var meas = new HostedMeasurement(_workSpace))
			{
				meas.Open(file);
				// Both the Gui types and the Core types must come back in the order the devices
				// were added.
				Assert.Equal(types, meas.Sources.Childs.Select(unit => unit.GetType()));
				Assert.Equal(cores, meas.Sources.Childs.Select(unit => unit.CoreUnit.GetType()));
			}
		}
	}
}

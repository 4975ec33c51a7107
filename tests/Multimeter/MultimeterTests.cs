using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Altalia.Signals;
using DeviceStandIns;
using MeterFramework.Core;
using MeterFramework.Core.Signal;
using ValreNor.DockExtension;
using ValreNor.Transport;
using Xunit;
using MultimeterForm = Multimeter.MainForm;
using DisplayBox = Multimeter.DisplayBox;

namespace MeterFramework.Tests.MultimeterApp
{
	/// <summary>
	/// The Multimeter program's main form against the B385 stand-in on 127.0.0.1.
	/// </summary>
	public class MultimeterTests : IDisposable
	{
		private readonly StandIn _standIn;
		private readonly AmBoard _board;
		private readonly MultimeterForm _form;

		public MultimeterTests()
		{
			// The device's default address is a fixed one; this points it at the stand-in from the first connect.
			Environment.SetEnvironmentVariable("SELLALIO_DEVICE_HOST", "127.0.0.1");
			_standIn = StandIn.Start("b385");
			_board = (AmBoard)_standIn.Device;

			// Every setting at its default (what earlier runs stored is overwritten), the address that of the stand-in.
			var settings = Settings;
			foreach (SettingsProperty p in settings.Properties)
				settings[p.Name] = p.DefaultValue is string text && p.PropertyType != typeof(string)
					? TypeDescriptor.GetConverter(p.PropertyType).ConvertFromInvariantString(text) : p.DefaultValue;
			// An upgrade would reload the stored settings over the ones set here.
			settings["NeedUpgradeUserSettings"] = false;
			settings["IPAddress"] = "127.0.0.1";
			settings["Port"] = _standIn.Tcp.Port.ToString();
			Multimeter.Program.MainForm = _form = new MultimeterForm();
			_form.Show();
			WaitFor(() => _form.Text.Contains("B385") && Boxes.All(box => !double.IsNaN(box.Value)));
		}

		public void Dispose()
		{
			if (!_form.IsDisposed)
				_form.Close();
			_form.Dispose();
			_standIn.Dispose();
		}

		private static ApplicationSettingsBase Settings =>
			(ApplicationSettingsBase)typeof(MultimeterForm).Assembly.GetType("Multimeter.Properties.Settings")
				.GetProperty("Default").GetValue(null);

		private T Field<T>(string name) =>
			(T)typeof(MultimeterForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);

		private void Call(string method, params object[] args) =>
			typeof(MultimeterForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance,
				null, args.Select(a => a.GetType()).ToArray(), null).Invoke(_form, args);

		private DisplayBox[] Boxes => new[] { "_boxV1", "_boxV2", "_boxA1", "_boxA2" }.Select(Field<DisplayBox>).ToArray();
		/// <summary>The box shows the value to its last digit (5 digits: within 1e-4 of 1 + |value|).</summary>
		private static void AssertShows(DisplayBox box, double value)
		{
			double shown = double.Parse(DisplayBoxTests.Shown(box), System.Globalization.CultureInfo.InvariantCulture);
			Assert.True(Math.Abs(shown - value) <= 1e-4 * (1 + Math.Abs(value)));
		}

		private Multimeter.MultimeterMeasurement Measurement => _form.CurrentMeasurement.Instance;

		private static void WaitFor(Func<bool> condition, int ms = 15000)
		{
			var sw = Stopwatch.StartNew();
			while (!condition() && sw.ElapsedMilliseconds < ms)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			Assert.True(condition(), "timed out");
		}

		/// <summary>
		/// The samples of the view's input ch (the last frame once the device is stopped).
		/// </summary>
		private float[] FrozenFrame(int ch)
		{
			DataSample[] data = null;
			BaseSignal signal = ((CoreUnit)Measurement.CoreView).Inputs[ch].Signal;
			Assert.True(signal.GetTableData(0, (int)signal.PointsCnt, ref data));
			return data.Select(s => s.Value).ToArray();
		}

		/// <summary>
		/// Stops the device and waits until it starts no more frames, so the last frame stays in the inputs.
		/// </summary>
		private void StopAndWait()
		{
			Measurement.Stop();
			int starts = -1;
			WaitFor(() =>
			{
				bool still = starts == _board.Starts;
				starts = _board.Starts;
				System.Threading.Thread.Sleep(300);
				return still;
			});
			Application.DoEvents();
		}

		/// <summary>
		/// The form's reading: exponential filter (weight 0.9 of the previous value) over the frame, from NaN.
		/// </summary>
		private static double Filtered(float[] frame, double scale)
		{
			double value = double.NaN;
			foreach (float sample in frame)
				value = double.IsNaN(value) ? sample * scale : 0.9 * value + 0.1 * (sample * scale);
			return value;
		}

		[Fact]
		public void BoxesShowTheStandInsSignalsFilteredAndZeroed()
		{
			Assert.Contains(_board.Serial.ToString(), _form.Text);
			StopAndWait();
			var boxes = Boxes;
			foreach (var box in boxes)
				box.Value = double.NaN;
			Call("DisplayData", this, EventArgs.Empty);

			// V1, V2 in volts; A1, A2 in the ampere range (range code 1).
			for (int ch = 0; ch < 4; ch++)
			{
				float[] frame = FrozenFrame(ch);
				Assert.True(frame.Length > 100);
				double quantum = _board.Calibration[ch, _board.Range(ch)].Gain;
				Assert.True(_board.Signal.Match(ch, frame, 1.5 * quantum) >= 0, "input " + ch + " is not the stand-in's signal");
				Assert.Equal(Filtered(frame, 1), boxes[ch].Value, 9);
				AssertShows(boxes[ch], boxes[ch].Value);
			}

			// Set zero: the reading shows 0, and later readings are shown relative to it.
			Field<ToolStripMenuItem>("_menuItemSetZeroV2").PerformClick();
			double zero = boxes[1].Value;
			Assert.Equal("0.0000", DisplayBoxTests.Shown(boxes[1]));
			boxes[1].Value = double.NaN;
			Call("DisplayData", this, EventArgs.Empty);
			AssertShows(boxes[1], boxes[1].Value - zero);
		}

		[Fact]
		public void CurrentRangeFollowsTheBoxAndTheMilliampereReadingIsScaled()
		{
			var boxA2 = Field<DisplayBox>("_boxA2");
			var range = Measurement.Multimeter.CoreDevice.ChRange(3);
			Assert.Equal(1u, range.Code);

			// The box's range 1 (the mA label) is the device's range code 0.
			boxA2.ActiveRange = 1;
			Assert.Equal(0u, range.Code);
			Assert.Equal("мА", boxA2.Units);
			Assert.Equal("±10 мА", boxA2.Range1);
			WaitFor(() => _board.Range(3) == 0);
			int starts = _board.Starts;
			WaitFor(() => _board.Starts > starts + 1);
			StopAndWait();
			boxA2.Value = double.NaN;
			Call("DisplayData", this, EventArgs.Empty);
			float[] frame = FrozenFrame(3);
			Assert.True(_board.Signal.Match(3, frame, 1.5 * _board.Calibration[3, 0].Gain) >= 0);
			Assert.Equal(Filtered(frame, 1000), boxA2.Value, 9);

			boxA2.ActiveRange = 0;
			Assert.Equal(1u, range.Code);
			Assert.Equal("А", boxA2.Units);
		}

		[Fact]
		public void TemplateSavedAndOpenedBringsBackTheSettings()
		{
			string file = Path.Combine(Path.GetTempPath(), "multimeter-" + Guid.NewGuid() + ".mms");
			try
			{
				var boxV2 = Field<DisplayBox>("_boxV2");
				var boxA1 = Field<DisplayBox>("_boxA1");
				Field<ToolStripMenuItem>("_menuItemV2").PerformClick();
				Field<ToolStripMenuItem>("_menuItem3digitV").PerformClick();
				boxA1.ActiveRange = 1;
				Assert.False(boxV2.Visible);
				Call("SaveTemplate", file);

				Field<ToolStripMenuItem>("_menuItemV2").PerformClick();
				Field<ToolStripMenuItem>("_menuItem5digitV").PerformClick();
				boxA1.ActiveRange = 0;
				Assert.True(boxV2.Visible);

				Call("OpenTemplate", file);
				Assert.False(boxV2.Visible);
				Assert.False(Field<ToolStripMenuItem>("_menuItemV2").Checked);
				Assert.False(Field<ToolStripMenuItem>("_menuItemSetZeroV2").Enabled);
				Assert.Equal(3, Field<DisplayBox>("_boxV1").DigitCount);
				Assert.Equal(CheckState.Indeterminate, Field<ToolStripMenuItem>("_menuItem3digitV").CheckState);
				Assert.Equal(1, boxA1.ActiveRange);
				Assert.Equal(0u, Measurement.Multimeter.CoreDevice.ChRange(2).Code);
				Assert.Equal("127.0.0.1", Field<ToolStripTextBox>("_menuTextBoxIP").Text);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void UsbConnectionDropsTheEthernetLinkAndEthernetBringsItBack()
		{
			var connection = Field<ToolStripComboBox>("_menuItemConnectionType");
			var fused = Measurement.Multimeter.CoreDevice.FusedSettings;
			Assert.Equal(TypeProtocol.TCP, fused.TypeProtocol);

			// USB is the FTDI virtual COM port; no such port here, so the multimeter is not connected.
			connection.SelectedItem = TypeProtocol.FTDI;
			Assert.Equal(TypeProtocol.FTDI, fused.TypeProtocol);
			Assert.False(Field<ToolStripMenuItem>("_menuItemNetAddress").Enabled);
			WaitFor(() => _form.Text == "Мультиметр не подключен" && Boxes.All(box => double.IsNaN(box.Value)));

			connection.SelectedItem = TypeProtocol.TCP;
			Assert.True(Field<ToolStripMenuItem>("_menuItemNetAddress").Enabled);
			WaitFor(() => _form.Text.Contains("B385") && Boxes.All(box => !double.IsNaN(box.Value)));
		}

		[Fact]
		public void FloatedBoxKeepsShowingAndTheNextStartDocksIt()
		{
			var boxV1 = Field<DisplayBox>("_boxV1");
			var container = Field<DockingContainer>("_dockingContainer");
			var floaty = container.DockingInterface.Floaties.OfType<Floaty>().Single(f => f.Control == boxV1);
			floaty.MakeFloatable(new System.Drawing.Point(300, 300));
			Assert.True(floaty.IsFloating);
			Assert.Same(floaty, boxV1.Parent);
			string before = DisplayBoxTests.Shown(boxV1);
			WaitFor(() => DisplayBoxTests.Shown(boxV1) != before);

			// The floating box has no place among the docked ones; the next start shows it docked.
			_form.Close();
			using (var next = new MultimeterForm())
			{
				Multimeter.Program.MainForm = next;
				next.Show();
				var boxes = new[] { "_boxV1", "_boxV2", "_boxA1", "_boxA2" }.Select(name =>
					(DisplayBox)typeof(MultimeterForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(next)).ToArray();
				WaitFor(() => boxes.All(box => !double.IsNaN(box.Value)));
				Assert.All(boxes, box => Assert.IsType<DockingContainer>(box.Parent));
				next.Close();
			}
		}
	}

	public class DisplayBoxTests
	{
		/// <summary>
		/// The text the box shows as its reading.
		/// </summary>
		public static string Shown(DisplayBox box) => box.Controls.OfType<Label>().Single(l => l.Name == "_labelValue").Text;

		[Fact]
		public void EachRangeKeepsItsOwnZeroAndAnUndefinedReadingSetsNone()
		{
			using (var box = new DisplayBox { RangeCount = 2, DigitCount = 4 })
			{
				int raised = -1;
				box.OnNeedNewRange += (s, e) => raised = e.Range;
				box.Value = 2;
				box.SetZero();
				Assert.Equal("0.000", Shown(box));
				box.ActiveRange = 1;
				Assert.Equal(1, raised);
				Assert.Equal("2.000", Shown(box));
				box.Value = double.NaN;
				box.SetZero();
				box.Value = 3;
				Assert.Equal("3.000", Shown(box));
			}
		}
	}
}

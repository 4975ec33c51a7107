/*
 * Runs the whole Meter application in-process through MeterHost. Each test starts the main form
 * and usually adds a virtual device and acquires from it. It then exercises one feature through
 * menus, commands or the property grid, and closes the form again. Modal prompts and file dialogs
 * block the call that opens them, so their answers are queued through MeterHost beforehand and
 * applied by a timer. Tests share the scratch workspace and the stored user settings; Start clears
 * the kept settings unless told not to, and the tests run in name order.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Reflection;
using DocumentFormat.OpenXml.Packaging;
using System.Windows.Forms;
using BrireDex.Theme;
using MeterFramework.App;
using MeterFramework.Core.Signal;
using MeterFramework.Gui;
using Xunit;

namespace Meter.Tests
{
	/// <summary>
	/// ByName sorts by method name, which puts WordReportIsWrittenFromTheShippedTemplate last.
	/// </summary>
	[TestCaseOrderer("Meter.Tests.ByName", "MeterFramework.Tests")]
	public class MeterTests
	{
		/// <summary>The values of the output's signal as it reads now.</summary>
		static float[] Values(GuiOutput output)
		{
			// Reads every point by index; PointsCnt is cast to int, so the count must fit in an
			// int.
			return Enumerable.Range(0, (int)output.Signal.PointsCnt).Select(i => BaseSignal.GetSample(output.Signal, i).Value).ToArray();
		}

		[Fact]
		public void StartShowsStartupWindowAndNewBuildsTheTree()
		{
			bool shown = false;
			// The startup callback records that the window appeared and presses New, which builds
			// the measurement that Start waits for.
			var form = MeterHost.Start(null, w => { shown = true; ((Button)w.Controls["_BtnNew"]).PerformClick(); });
			var meas = form.CurrentMeasurement.Instance;

			Assert.True(shown);
			Assert.IsType<Osc3Measurement>(meas);
			// Assert.Equal compares the children in order, so the tree must list Sources, Graphs,
			// Mathematics and Signals in that order.
			Assert.Equal(new GuiUnit[] { meas.Sources, meas.Graphs, meas.Mathematics, meas.Signals }, meas.Childs);
			// The logger import is offered under Signals.
			Assert.Single(meas.Signals.Commands.OfType<GuiCmdAction>());
			// The workspace folder is joined with the platform separator.
			Assert.Equal(Path.Combine(MeterHost.Dir, "Meter32 workspace"), meas.WorkSpace);
			MeterHost.Close(form);
		}

		[Theory]
		[InlineData("_MenuItemOscilloscopeMode", EnumMeasurementMode.Oscilloscope)]
		[InlineData("_MenuItemRun1Mode", EnumMeasurementMode.Run1)]
		[InlineData("_MenuItemMeterMode", EnumMeasurementMode.Meter)]
		public void EachWorkModeFillsTheSheet(string modeItem, EnumMeasurementMode mode)
		{
			var form = MeterHost.StartNew();
			var output = MeterHost.AddVirtualDevice(form);
			MeterHost.Click(form, modeItem);
			// The menu item alone must switch the measurement's mode, before any acquisition.
			Assert.Equal(mode, form.CurrentMeasurement.Instance.MeasurementMode);

			MeterHost.Acquire(form, output);

			// Whatever the mode, acquisition leaves exactly one sheet, fed by the virtual device's
			// output.
			var sheet = form.CurrentMeasurement.Instance.GetAllGraphs().Single();
			Assert.Same(output, sheet.Inputs.Single().Output);
			Assert.True(output.Signal.PointsCnt > 0);
			MeterHost.Close(form);
		}

		[Fact]
		public void SavedMeasurementTemplateAndFragmentOpenAgain()
		{
			string m = Path.Combine(MeterHost.Dir, "rt.m3m"), t = Path.Combine(MeterHost.Dir, "rt.m3t"), f = Path.Combine(MeterHost.Dir, "rt_f.m3m");
			var form = MeterHost.StartNew();
			var output = MeterHost.AddVirtualDevice(form);
			MeterHost.Acquire(form, output);
			var meas = form.CurrentMeasurement.Instance;
			long points = output.Signal.PointsCnt;
			// The fragment spans the first half of the acquired time: samples from 0 to 2 s keep 0
			// to 1 s. Its point count must therefore fall between 1 and points − 1.
			double t0 = BaseSignal.GetFirstSample(output.Signal).Time, t1 = BaseSignal.GetLastSample(output.Signal).Time;
			meas.SaveAsMeasurement(m);
			meas.SaveAsTemplate(t);
			meas.SaveFragment(f, t0, (t0 + t1) / 2);
			MeterHost.Close(form);

			// Start clears the recent list by default, so m heading it comes from opening the file
			// here.
			form = MeterHost.Start(m);
			Assert.Equal(points, form.CurrentMeasurement.Instance.Sources.Get<GuiOutput>(false, true).Single().Signal.PointsCnt);
			Assert.Equal(m, form.RecentMeasurements.List.First());
			MeterHost.Close(form);

			form = MeterHost.Start(t);
			// A template reopens with the device but none of its points, and without a file name.
			Assert.Equal(0, form.CurrentMeasurement.Instance.Sources.Get<GuiOutput>(false, true).Single().Signal.PointsCnt);
			Assert.Null(form.CurrentMeasurement.Instance.FileName);
			Assert.Equal(t, form.LastTemplates.First());
			MeterHost.Close(form);

			form = MeterHost.Start(f);
			long part = form.CurrentMeasurement.Instance.Sources.Get<GuiOutput>(false, true).Single().Signal.PointsCnt;
			Assert.InRange(part, 1, points - 1);
			MeterHost.Close(form);
		}

		[Fact]
		public void CancelledSaveAsKeepsTheChangedMeasurement()
		{
			var form = MeterHost.StartNew();
			MeterHost.AddVirtualDevice(form);
			var meas = form.CurrentMeasurement.Instance;
			Assert.True(meas.Changed);

			// Yes to the save prompt, then Cancel in the file dialog: neither New nor closing goes on.
			MeterHost.Answer(DialogResult.Yes);
			// Both handlers are registered before the click because the prompt and the file dialog
			// are modal, and Click returns only after they close.
			MeterHost.CancelFile();
			MeterHost.Click(form, "_MenuItemNewMeasurement");
			Assert.Same(meas, form.CurrentMeasurement.Instance);

			MeterHost.Answer(DialogResult.Yes);
			MeterHost.CancelFile();
			// The same two answers cancel the close, so the form stays undisposed and the
			// measurement keeps its changes.
			form.Close();
			Assert.False(form.IsDisposed);
			Assert.True(form.CurrentMeasurement.IsValid && meas.Changed);
			// MeterHost.Close answers No to the save prompt, because the measurement is still
			// changed.
			MeterHost.Close(form);
		}

		[Fact]
		public void FreezeCopiesTheSelectedSignalOntoTheSheet()
		{
			var form = MeterHost.StartNew();
			var output = MeterHost.AddVirtualDevice(form);
			MeterHost.Acquire(form, output);
			// Freeze acts on the selected unit, so the output is selected before the menu item is
			// clicked.
			form.CurrentMeasurement.Instance.SelectedGuiUnit = output;

			MeterHost.Click(form, "_MenuItemFreezeSignal");

			var frozen = form.CurrentMeasurement.Instance.Signals.Get<GuiFrozenSignal>(false, false).Single();
			Assert.Equal(output.Signal.PointsCnt, frozen.Signal.PointsCnt);
			Assert.Contains(frozen, form.GetActiveGuiGraph().Inputs.Select(i => i.Output));
			MeterHost.Close(form);
		}

		[Fact]
		public void MathUnitGoesOnTheActiveSheetAndParameterGivesAValue()
		{
			var form = MeterHost.StartNew();
			var output = MeterHost.AddVirtualDevice(form);
			// The Abs command is found by its caption at the end of the command's full name. The
			// caption is looked up in OperationCaptions by the enum's index.
			string abs = GuiMath1ArgOperation.OperationCaptions[(int)GuiMath1ArgOperation.EnumMathOperation.Abs];
			output.Commands.OfType<GuiCmdAdd1ArgOperation>().Single(c => c.FullName.EndsWith(abs)).Execute();
			var math = form.CurrentMeasurement.Instance.Mathematics.Get<GuiMathUnit>(false, false).Single();
			var parameter = new GuiParameter(form.CurrentMeasurement.Instance);
			parameter.CoreParameter.Type = MeterFramework.Core.EnumParameterType.MaxPeak;
			parameter.AddLink(output);

			MeterHost.Acquire(form, output);
			// The math signal and the parameter update after acquisition; "--" is the parameter's
			// text while it has no value.
			MeterHost.Pump(() => math.Signal.PointsCnt > 0 && parameter.Value != "--", 5000);

			Assert.Contains(math, form.GetActiveGuiGraph().Inputs.Select(i => i.Output));
			var samples = Values(math);
			// An Abs output can hold no negative samples.
			Assert.True(samples.All(v => v >= 0));
			Assert.NotEqual("--", parameter.Value);
			MeterHost.Close(form);
		}

		[Fact]
		public void SignalSavedToATextFileHoldsItsSamples()
		{
			string txt = Path.Combine(MeterHost.Dir, "signal.txt");
			// The old file is deleted so that a stale one cannot satisfy the line count.
			File.Delete(txt);
			var form = MeterHost.StartNew();
			var output = MeterHost.AddVirtualDevice(form);
			MeterHost.Acquire(form, output);

			// Queued before Execute, since the save dialog blocks until it is answered.
			MeterHost.AnswerFile(txt);
			output.Commands.OfType<SaveSignalToTxtFile>().Single().Execute();

			var lines = File.ReadAllLines(txt);
			Assert.Equal(output.Signal.PointsCnt, lines.Length);
			var last = BaseSignal.GetLastSample(output.Signal);
			// The file has one line per point, with time and value tab-separated as default string
			// conversion writes them.
			Assert.Equal(last.Time + "\t" + last.Value, lines.Last());
			MeterHost.Close(form);
		}

		[Fact]
		public void ValueSetThroughThePropertyGridReachesTheUnit()
		{
			var form = MeterHost.StartNew();
			var device = (GuiVirtualDevice)MeterHost.AddVirtualDevice(form);
			form.CurrentMeasurement.Instance.SelectedGuiUnit = device;
			form.ShowPropertiesPanel(null);
			var grid = form.PropertiesPanel.PropertyGrid;
			// The grid may not show the selection at once, so the test pumps until it holds the
			// device.
			MeterHost.Pump(() => grid.SelectedObject == device);

			// The grid asks for the browsable properties; their names come from the resources.
			var property = TypeDescriptor.GetProperties(grid.SelectedObject, new Attribute[] { BrowsableAttribute.Yes })["AddNoise"];
			Assert.NotEqual("AddNoise", property.DisplayName);
			// Setting the value through the descriptor, as the grid does, must reach the core
			// unit's AddNoise.
			property.SetValue(grid.SelectedObject, true);
			Assert.True(((MeterFramework.Core.CoreVirtualDevice)device.CoreUnit).AddNoise);
			MeterHost.Close(form);
		}

		[Fact]
		public void PostProcessingButtonSmoothsTheSelectedSignal()
		{
			var form = MeterHost.StartNew();
			var output = MeterHost.AddVirtualDevice(form);
			MeterHost.Acquire(form, output);
			var raw = Values(output);
			form.CurrentMeasurement.Instance.SelectedGuiUnit = output;
			// The post-processing button is a private field of FormMain, read by reflection.
			var button = (ToolStripButton)typeof(MeterFramework.App.FormMain).GetField("_toolBtnPostProc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			MeterHost.Pump(() => button.Enabled);

			button.PerformClick();

			Assert.True(output.PostProcOn);
			MeterHost.Pump(() => output.Signal.PointsCnt > 0, 5000);
			var smoothed = Values(output);
			Assert.NotEmpty(smoothed);
			// Only the overlapping prefix is compared, as the smoothed signal may be shorter than
			// the raw one.
			Assert.NotEqual(raw.Take(smoothed.Length), smoothed);
			MeterHost.Close(form);
		}

		[Fact]
		public void LoggerFileImportsItsAccelerationAndTemperature()
		{
			// Two headerless 128-byte frames: x = 32896 (9.815 m/s² with the default calibration), temperature 25.25.
			var frame = new byte[128];
			frame[0] = frame[1] = 0xF0;
			frame[127] = 0x0F;
			frame[2] = 50;
			frame[4] = 8;
			// Each of 20 six-byte groups from offset 6 starts with 0x80 0x80, which is 32896
			// (0x8080). Twenty samples per frame over two frames give the 40 points checked below.
			for (int i = 0; i < 20; i++)
				frame[6 + i * 6] = frame[7 + i * 6] = 0x80;
			string dat = Path.Combine(MeterHost.Dir, "logger.dat");
			File.WriteAllBytes(dat, frame.Concat(frame).ToArray());
			var form = MeterHost.StartNew();
			var meas = form.CurrentMeasurement.Instance;

			MeterHost.AnswerFile(dat);
			meas.Signals.Commands.OfType<GuiCmdAction>().Single().Execute();

			var imported = meas.Signals.Get<GuiImportedSignal>(false, false).ToDictionary(s => s.Name);
			Assert.Equal(new[] { "ax", "ay", "az", "T" }, imported.Keys);
			var ax = imported["ax"].Signal;
			Assert.Equal(40, ax.PointsCnt);
			Assert.Equal(9.815, BaseSignal.GetSample(ax, 39).Value, 3);
			// Sample 39 at 0.039 s means 1 ms between samples.
			Assert.Equal(0.039, BaseSignal.GetSample(ax, 39).Time, 6);
			Assert.Equal(25.25, BaseSignal.GetSample(imported["T"].Signal, 0).Value, 3);
			// The imported acceleration is also placed on the active sheet.
			Assert.Contains(imported["ax"], form.GetActiveGuiGraph().Inputs.Select(i => i.Output));
			MeterHost.Close(form);
		}

		[Fact]
		public void WindowRecentFilesLayoutAndThemeComeBackAtTheNextStart()
		{
			string m = Path.Combine(MeterHost.Dir, "kept.m3m");
			File.Delete(m);
			var form = MeterHost.StartNew();
			form.Bounds = new Rectangle(40, 30, 900, 650);
			MeterHost.AnswerFile(m);
			MeterHost.Click(form, "_MenuItemSaveMeasurementAs");
			MeterHost.Click(form, "_MenuItemShowPropertiesPanel");
			var state = form.PropertiesPanel.DockState;
			// The theme is cloned and the clone assigned back, so the change goes through the
			// Theme setter.
			var theme = (ThemeV3)form.Theme.Clone();
			theme.NodeByPath<ThemeColorV3>("DockPanels/Tab/ForeColor").Color = Color.FromArgb(1, 2, 3);
			form.Theme = theme;
			MeterHost.Close(form);

			// fresh = false keeps what the previous close saved; the default would clear the
			// recent list, the dock layout and the window state.
			form = MeterHost.StartNew(false);
			Assert.Equal(new Rectangle(40, 30, 900, 650), form.Bounds);
			Assert.Equal(m, form.RecentMeasurements.List.First());
			Assert.Equal(state, form.PropertiesPanel.DockState);
			Assert.Equal(Color.FromArgb(1, 2, 3), form.Theme.NodeByPath<ThemeColorV3>("DockPanels/Tab/ForeColor").Color);
			MeterHost.Close(form);
		}

		[Fact]
		public void WordReportIsWrittenFromTheShippedTemplate()
		{
			string report = Path.Combine(MeterHost.Dir, "report.doc");
			File.Delete(report);
			var form = MeterHost.StartNew();
			var output = MeterHost.AddVirtualDevice(form);
			MeterHost.Acquire(form, output);
			var meas = form.CurrentMeasurement.Instance;
			// Single requires exactly one .doc template in ReportTemplates beside the FormMain
			// assembly.
			string template = Directory.GetFiles(Path.Combine(Path.GetDirectoryName(new Uri(typeof(FormMain).Assembly.CodeBase).LocalPath), "ReportTemplates"), "*.doc").Single();

			// The finished report is then handed to the desktop; where that fails, a box names the saved file.
			MeterHost.Answer(DialogResult.OK);
			meas.GenerateMSWordReport(template, report, form.GetActiveGuiGraph(), form.PrintTheme);

			// The report is opened read-only with the Open XML SDK and must contain the
			// measurement's name and at least one image.
			using (var doc = WordprocessingDocument.Open(report, false))
			{
				Assert.Contains(meas.Name, doc.MainDocumentPart.Document.Body.InnerText);
				Assert.NotEmpty(doc.MainDocumentPart.ImageParts);
			}
			MeterHost.Close(form);
		}

		[Fact]
		public void GlobalSettingsAreKeptForTheNextStart()
		{
			var form = MeterHost.StartNew();
			// Registered before the click because the settings dialog is modal; the handler swaps
			// in new settings and presses OK.
			MeterHost.WhenShown<FormGlobalSettings>(d =>
			{
				d.Settings = new BaseGlobalSettings { WorkSpace = MeterHost.Dir, TrackRange = 150 };
				d.Controls.OfType<Button>().Single(b => b.DialogResult == DialogResult.OK).PerformClick();
			});
			MeterHost.Click(form, "_MenuItemGlobalSettings");
			// The new track range takes effect at once in GuiGraph's default.
			Assert.Equal(150, GuiGraph.DefaultTrackRange);
			MeterHost.Close(form);

			// Reload rereads the stored settings, so these checks see what was saved rather than
			// the in-memory object.
			Properties.Settings.Default.Reload();
			Assert.Equal(150, Properties.Settings.Default.Global.TrackRange);
			Assert.Equal(MeterHost.Dir, Properties.Settings.Default.Global.WorkSpace);
		}
	}
}

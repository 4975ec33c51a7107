using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using System.Windows.Forms;
using MeterFramework.App;
using MeterFramework.Core.Signal;
using MeterFramework.Gui;
using Xunit;

namespace Meter.Tests
{
	[TestCaseOrderer("Meter.Tests.ByName", "MeterFramework.Tests")]
	public class MeterTests
	{
		[Fact]
		public void StartShowsStartupWindowAndNewBuildsTheTree()
		{
			bool shown = false;
			var form = MeterHost.Start(null, w => { shown = true; ((Button)w.Controls["_BtnNew"]).PerformClick(); });
			var meas = form.CurrentMeasurement.Instance;

			Assert.True(shown);
			Assert.IsType<Osc3Measurement>(meas);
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
			Assert.Equal(mode, form.CurrentMeasurement.Instance.MeasurementMode);

			MeterHost.Acquire(form, output);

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
			double t0 = BaseSignal.GetFirstSample(output.Signal).Time, t1 = BaseSignal.GetLastSample(output.Signal).Time;
			meas.SaveAsMeasurement(m);
			meas.SaveAsTemplate(t);
			meas.SaveFragment(f, t0, (t0 + t1) / 2);
			MeterHost.Close(form);

			form = MeterHost.Start(m);
			Assert.Equal(points, form.CurrentMeasurement.Instance.Sources.Get<GuiOutput>(false, true).Single().Signal.PointsCnt);
			Assert.Equal(m, form.RecentMeasurements.List.First());
			MeterHost.Close(form);

			form = MeterHost.Start(t);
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
		public void FreezeCopiesTheSelectedSignalOntoTheSheet()
		{
			var form = MeterHost.StartNew();
			var output = MeterHost.AddVirtualDevice(form);
			MeterHost.Acquire(form, output);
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
			string abs = GuiMath1ArgOperation.OperationCaptions[(int)GuiMath1ArgOperation.EnumMathOperation.Abs];
			output.Commands.OfType<GuiCmdAdd1ArgOperation>().Single(c => c.FullName.EndsWith(abs)).Execute();
			var math = form.CurrentMeasurement.Instance.Mathematics.Get<GuiMathUnit>(false, false).Single();
			var parameter = new GuiParameter(form.CurrentMeasurement.Instance);
			parameter.CoreParameter.Type = MeterFramework.Core.EnumParameterType.MaxPeak;
			parameter.AddLink(output);

			MeterHost.Acquire(form, output);
			MeterHost.Pump(() => math.Signal.PointsCnt > 0 && parameter.Value != "--", 5000);

			Assert.Contains(math, form.GetActiveGuiGraph().Inputs.Select(i => i.Output));
			var samples = Enumerable.Range(0, (int)math.Signal.PointsCnt).Select(i => BaseSignal.GetSample(math.Signal, i).Value);
			Assert.True(samples.All(v => v >= 0));
			Assert.NotEqual("--", parameter.Value);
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
			string template = Directory.GetFiles(Path.Combine(Path.GetDirectoryName(new Uri(typeof(FormMain).Assembly.CodeBase).LocalPath), "ReportTemplates"), "*.doc").Single();

			// The finished report is then handed to the desktop; a box without a .doc handler refuses.
			var ex = Record.Exception(() => meas.GenerateMSWordReport(template, report, form.GetActiveGuiGraph(), form.PrintTheme));
			Assert.True(ex == null || ex is Win32Exception);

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
			MeterHost.WhenShown<FormGlobalSettings>(d =>
			{
				d.Settings = new BaseGlobalSettings { WorkSpace = MeterHost.Dir, TrackRange = 150 };
				d.Controls.OfType<Button>().Single(b => b.DialogResult == DialogResult.OK).PerformClick();
			});
			MeterHost.Click(form, "_MenuItemGlobalSettings");
			Assert.Equal(150, GuiGraph.DefaultTrackRange);
			MeterHost.Close(form);

			Properties.Settings.Default.Reload();
			Assert.Equal(150, Properties.Settings.Default.Global.TrackRange);
			Assert.Equal(MeterHost.Dir, Properties.Settings.Default.Global.WorkSpace);
		}
	}
}

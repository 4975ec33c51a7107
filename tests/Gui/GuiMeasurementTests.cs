/*
 * Runs GUI measurements inside a real form with a docking panel, each test in a fresh temporary
 * workspace that Dispose deletes. The tests start a virtual device and check math outputs against
 * it, save and reopen measurements, and reload a filter's cutoff from XML. They also check that
 * archive entries outside the work directory are rejected, and drive the measurement tree panel.
 * Work that reaches the UI thread runs only while the message loop is pumped, so WaitFor polls a
 * condition and pumps messages in between.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MeterFramework.Core;
using MeterFramework.Gui;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace MeterFramework.Tests.Gui
{
	/// <summary>
	/// A measurement hosted the way a main form hosts it: the form and its DockPanel exist before
	/// the measurement, whose base constructor already reads MainForm.
	/// </summary>
	public class HostedMeasurement : GuiMeasurement
	{
		/// <summary>
		/// These are static, so they hold whatever the last test constructor set. xUnit runs the
		/// tests of one class one at a time, so each test sees its own form.
		/// </summary>
		public static Form HostForm;
		public static DockPanel HostDockPanel;

		public HostedMeasurement(string workSpace) : base(workSpace) { }

		public override Form MainForm => HostForm;
		public override DockPanel DockPanel => HostDockPanel;

		public void Open(string file) { OpenMeasurement(file); }
	}

	public class GuiMeasurementTests : IDisposable
	{
		/// <summary>
		/// The GUID keeps each test's workspace apart from the others and from earlier runs.
		/// </summary>
		private readonly string _workSpace = Path.Combine(Path.GetTempPath(), "gui-tests-" + Guid.NewGuid());
		private readonly Form _form = new Form { Width = 1000, Height = 700 };

		public GuiMeasurementTests()
		{
			Directory.CreateDirectory(_workSpace);
			HostedMeasurement.HostDockPanel = new DockPanel { Dock = DockStyle.Fill, Theme = new DockPanelSuiteTheme.ClassicTheme() };
			_form.Controls.Add(HostedMeasurement.HostDockPanel);
			HostedMeasurement.HostForm = _form;
			_form.Show();
		}

		public void Dispose()
		{
			_form.Dispose();
			// The recursive delete also removes saved files and the work directories that
			// measurements created inside the workspace.
			Directory.Delete(_workSpace, true);
		}

		/// <summary>
		/// Polls every 20 ms for up to ms milliseconds (10 s by default), pumping messages each
		/// time. The condition is checked once more afterwards, so a timeout fails the test instead
		/// of returning quietly.
		/// </summary>
		private static void WaitFor(Func<bool> condition, int ms = 10000)
		{
			var sw = Stopwatch.StartNew();
			while (!condition() && sw.ElapsedMilliseconds < ms)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			Assert.True(condition(), "timed out");
		}

		private static GuiMath1ArgOperation AddAbsOf(GuiOutput output)
		{
			new GuiCmdAdd1ArgOperation(output, GuiMath1ArgOperation.EnumMathOperation.Abs).Execute();
			// The new operation is taken as the last Abs-style operation under Mathematics, which
			// relies on Execute appending it to the end.
			return output.Measurement.Mathematics.Childs.OfType<GuiMath1ArgOperation>().Last();
		}

		[Fact]
		public void VirtualDeviceFillsItsOutputInOscilloscopeModeAndMathFollows()
		{
			using (var meas = new HostedMeasurement(_workSpace))
			{
				var device = (GuiVirtualDevice)meas.AddDevice<GuiVirtualDevice>();
				// Math outputs are computed only when a view pulls them, so the next line puts
				// both curves on one sheet.
				var abs = AddAbsOf(device);
				// Math is computed when a view pulls it: both curves go on one sheet.
				meas.ShowSignalsOnNewGraphPanel(new GuiOutput[] { device, abs });
				Assert.Equal(EnumMeasurementMode.Oscilloscope, meas.MeasurementMode);

				meas.Start();
				Assert.Equal(EnumMeasurementState.Running, meas.State);
				// Both signals must hold 500 points before stopping, because the checks below read
				// exactly 500 rows.
				WaitFor(() => device.Signal.PointsCnt >= 500 && abs.Signal.PointsCnt >= 500);
				meas.Stop();
				// The state returns to Ready only some time after Stop, so it is polled rather
				// than asserted at once.
				WaitFor(() => meas.State == EnumMeasurementState.Ready);

				// The sine of amplitude 1 with noise swings both ways; its modulus never goes below 0.
				Assert.Equal(device.Signal.PointsCnt, abs.Signal.PointsCnt);
				Altalia.Signals.DataSample[] raw = null, mod = null;
				Assert.True(device.Signal.GetTableData(0, 500, ref raw));
				Assert.True(abs.Signal.GetTableData(0, 500, ref mod));
				// Requiring a sample below −0.5 makes sure the raw data really goes negative, so
				// the Abs check below can fail.
				Assert.Contains(raw, s => s.Value < -0.5);
				for (int i = 0; i < 500; i++)
					Assert.Equal(Math.Abs(raw[i].Value), mod[i].Value, 5);
			}
		}

		[Fact]
		public void SavedMeasurementOpensWithItsUnitsAndLinks()
		{
			string file = Path.Combine(_workSpace, "saved.m3m");
			using (var meas = new HostedMeasurement(_workSpace))
			{
				var device = (GuiVirtualDevice)meas.AddDevice<GuiVirtualDevice>();
				// The third predefined signal is chosen. The reopened device must point to the
				// same instance from its list, not to an equal copy.
				device.GeneratedSignal = device.GeneratedSignalValues[2];
				var core = (CoreVirtualDevice)device.CoreUnit;
				core.AddNoise = false;
				core.NoiseToSignal = 0.25;
				AddAbsOf(device);
				meas.SaveAsMeasurement(file);
				// Saving under a new name clears the changed flag.
				Assert.False(meas.Changed);
			}

			// A second measurement in the same workspace opens the saved file, so everything
			// asserted below comes from the file.
			using (var meas = new HostedMeasurement(_workSpace))
			{
				meas.Open(file);
				var device = Assert.Single(meas.Sources.Childs.OfType<GuiVirtualDevice>());
				Assert.Same(device.GeneratedSignalValues[2], device.GeneratedSignal);
				var core = (CoreVirtualDevice)device.CoreUnit;
				Assert.False(core.AddNoise);
				Assert.Equal(0.25, core.NoiseToSignal);
				var abs = Assert.Single(meas.Mathematics.Childs.OfType<GuiMath1ArgOperation>());
				Assert.Equal(GuiMath1ArgOperation.EnumMathOperation.Abs, abs.Operation);
				// The link is restored to the reopened device itself, so the math output still
				// reads from that source.
				Assert.Same(device, abs.Inputs.Single().Output);
				Assert.Equal(file, meas.FileName);
			}
		}

		[Fact]
		public void ButterworthCutoffReadFromXmlRecomputesTheOutput()
		{
			using (var meas = new HostedMeasurement(_workSpace))
			{
				var device = (GuiVirtualDevice)meas.AddDevice<GuiVirtualDevice>();
				new GuiCmdAddButterworthFilter(device).Execute();
				new GuiCmdAddButterworthFilter(device).Execute();
				var filters = meas.Mathematics.Childs.OfType<MeterFramework.Gui.Mathematics.GuiMathButterworthFilter>().ToArray();
				// The second filter gets cutoff 5 before running, so the two outputs differ until
				// the first filter takes over that cutoff.
				filters[1].Fcut1 = "5";
				meas.ShowSignalsOnNewGraphPanel(new GuiOutput[] { device, filters[0], filters[1] });
				meas.Start();
				WaitFor(() => filters.All(f => f.Signal.PointsCnt >= 500));
				meas.Stop();
				WaitFor(() => meas.State == EnumMeasurementState.Ready);

				// The first filter, already computed with the default cutoff, loads the second's cutoff from a
				// file without the output transform (whose loading alone would refresh the output).
				var node = ValreNor.Xml.XMLLib.CreateEmptyXml().DocumentElement;
				filters[0].WriteToXml(node);
				node["Fcut1"].InnerText = "5";
				node.RemoveChild(node["LinearTransform"]);
				filters[0].ReadFromXml(node, null);
				// Reads the first 500 values of an output, or null when the table data cannot be
				// read.
				Func<GuiOutput, float[]> rows = o =>
				{
					Altalia.Signals.DataSample[] data = null;
					return o.Signal.GetTableData(0, 500, ref data) ? data.Select(d => d.Value).ToArray() : null;
				};
				// The two outputs become equal only if reading the cutoff alone recomputes the
				// first filter.
				WaitFor(() => rows(filters[0]).SequenceEqual(rows(filters[1])));
			}
		}

		[Fact]
		public void ArchiveEntryOutsideTheWorkDirStopsTheOpenBeforeAnythingIsWritten()
		{
			string file = Path.Combine(_workSpace, "evil.m3m");
			using (var zip = new Ionic.Zip.ZipFile())
			{
				zip.AddEntry("gui.cfg", "<x/>");
				// This entry's parent segment would place it in the workspace, outside the
				// measurement's work directory.
				zip.AddEntry("../escaped.txt", "x");
				zip.Save(file);
			}
			using (var meas = new HostedMeasurement(_workSpace))
			{
				Assert.Throws<IOException>(() => meas.Open(file));
				// The work directory is still empty, so the harmless gui.cfg was not extracted
				// either. The whole archive is checked before any entry is written.
				Assert.Empty(Directory.GetFiles(meas.WorkDir));
				Assert.False(File.Exists(Path.Combine(_workSpace, "escaped.txt")));
				// The failed open leaves no file name behind.
				Assert.Null(meas.FileName);
			}
		}

		[Fact]
		public void MeasurementPanelShowsTheTreeAndFollowsNewUnits()
		{
			using (var meas = new HostedMeasurement(_workSpace))
			using (var panel = new MeasurementPanel())
			{
				panel.Show(HostedMeasurement.HostDockPanel, DockState.DockLeft);
				// Connecting the measurement fills the tree. The device is added afterwards, so
				// the tree must follow the new unit, and DoEvents lets that update run.
				panel.Connector.GuiUnit = meas;
				var device = meas.AddDevice<GuiVirtualDevice>();
				Application.DoEvents();

				var tree = panel.Controls.OfType<Aga.Controls.Tree.TreeViewAdv>().Single();
				var root = (GuiUnitNode)tree.Root.Children.Single().Tag;
				Assert.Same(meas, root.GuiUnit);
				// The root lists its three groups in the order Sources, Graphs, Mathematics.
				Assert.Equal(new[] { meas.Sources.Name, meas.Graphs.Name, meas.Mathematics.Name }, root.Nodes.Select(n => n.Text));
				var sourceNode = (GuiUnitNode)root.Nodes[0].Nodes.Single();
				Assert.Same(device, sourceNode.GuiUnit);
				Assert.Equal(device.Name, sourceNode.Text);

				// Disconnecting the measurement empties the tree.
				panel.Connector.GuiUnit = null;
				Assert.Empty(tree.Root.Children);
			}
		}

		[Fact]
		public void TreeRepaintsOnItsOwnThreadWhenAUnitChangesOnAnother()
		{
			using (var meas = new HostedMeasurement(_workSpace))
			using (var panel = new MeasurementPanel())
			{
				panel.Show(HostedMeasurement.HostDockPanel, DockState.DockLeft);
				panel.Connector.GuiUnit = meas;
				var core = (CoreVirtualDevice)meas.AddDevice<GuiVirtualDevice>().CoreUnit;
				Application.DoEvents();
				var tree = panel.Controls.OfType<Aga.Controls.Tree.TreeViewAdv>().Single();
				var threads = new System.Collections.Concurrent.ConcurrentQueue<int>();
				// Each invalidation records the thread it ran on, so the test can check where the
				// repaint happened.
				tree.Invalidated += (s, e) => threads.Enqueue(System.Threading.Thread.CurrentThread.ManagedThreadId);

				// The measurement thread reports a device's change the same way.
				var worker = new System.Threading.Thread(() => core.AddNoise = !core.AddNoise);
				worker.Start();
				worker.Join();
				WaitFor(() => threads.Count > 0);
				// Every repaint must run on this thread, which owns the form, so the change notice
				// is passed back to the UI thread.
				Assert.All(threads, id => Assert.Equal(System.Threading.Thread.CurrentThread.ManagedThreadId, id));
			}
		}

		private class Node : GuiUnit
		{
			/// <summary>
			/// Children are added in the order given, and that order decides the search results
			/// below.
			/// </summary>
			public Node(params GuiUnit[] childs) : base(null)
			{
				foreach (var child in childs)
					AddChild(child);
			}
		}

		private class Leaf : Node { }

		[Fact]
		public void RecursiveSearchFindsTheShallowerMatchFirst()
		{
			Leaf deep = new Leaf(), shallow = new Leaf();
			// deep sits three levels below the root under the first child, and shallow two levels
			// down under the second. Searching the first branch to the bottom would find deep
			// first.
			var root = new Node(new Node(new Node(deep)), new Node(shallow));

			// shallow is found first, and Get lists it before deep, so matches are returned level
			// by level.
			Assert.Same(shallow, root.FindByType<Leaf>(false, true));
			Assert.Equal(new[] { shallow, deep }, root.Get<Leaf>(false, true));
		}
	}
}

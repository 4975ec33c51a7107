using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MeterFramework.App;
using MeterFramework.Gui;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Meter.Tests
{
	/// <summary>
	/// Runs Meter's main form in the test process: settings pointed at a scratch workspace, menus clicked
	/// by name, modal dialogs answered from a timer while their loop runs.
	/// </summary>
	static class MeterHost
	{
		public static readonly string Dir = Path.Combine(Path.GetTempPath(), "meter-tests");

		/// <summary>Starts Meter; fresh clears what the last run kept (workspace, recent files, layout).</summary>
		public static FormMain Start(string file = null, Action<FormStartupWindow> onStartup = null, bool fresh = true)
		{
			Directory.CreateDirectory(Dir);
			var st = Properties.Settings.Default;
			if (fresh)
			{
				st.Global = new BaseGlobalSettings { WorkSpace = Dir };
				st.RecentMeasurements = null;
				st.DockSettings = "";
				st.FormMain_WindowState = FormWindowState.Normal;
			}
			if (onStartup != null)
				WhenShown(onStartup);
			var form = new FormMain { FileToOpen = file };
			Program.MainForm = form;
			form.Show();
			Pump(() => form.CurrentMeasurement.IsValid, 15000);
			return form;
		}

		/// <summary>Starts with the startup window's New button.</summary>
		public static FormMain StartNew(bool fresh = true)
		{
			return Start(null, w => ((Button)w.Controls["_BtnNew"]).PerformClick(), fresh);
		}

		public static bool Pump(Func<bool> done, int ms = 10000)
		{
			var sw = Stopwatch.StartNew();
			while (!done() && sw.ElapsedMilliseconds < ms)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			return done();
		}

		public static void Click(Form form, string item)
		{
			var menuItem = Find(form.MainMenuStrip.Items, item);
			// The form enables its commands as the measurement's notices arrive.
			Pump(() => menuItem.Enabled, 3000);
			menuItem.PerformClick();
		}

		static ToolStripItem Find(ToolStripItemCollection items, string name)
		{
			foreach (ToolStripItem i in items)
			{
				var found = i.Name == name ? i : i is ToolStripMenuItem m ? Find(m.DropDownItems, name) : null;
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>Runs the action on the first visible form of type T once it shows.</summary>
		public static void WhenShown<T>(Action<T> action) where T : Form
		{
			WhenShown(f => true, action);
		}

		/// <summary>Presses the button with that result in the next message box.</summary>
		public static void Answer(DialogResult result)
		{
			WhenShown<Form>(f => f.GetType().Name.Contains("MessageBox"), f =>
				f.Controls.OfType<Button>().First(b => b.DialogResult == result || b.Text == result.ToString()).PerformClick());
		}

		/// <summary>Types the path into the next file dialog (Mono's own) and confirms it.</summary>
		public static void AnswerFile(string path)
		{
			WhenShown<Form>(f => f.GetType().Name == "DialogForm", f =>
			{
				f.Controls.OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
				f.Controls.OfType<Button>().Single(b => b.Text == "Save" || b.Text == "Open").PerformClick();
			});
		}

		/// <summary>Cancels the next file dialog (Mono's own).</summary>
		public static void CancelFile()
		{
			WhenShown<Form>(f => f.GetType().Name == "DialogForm", f => f.Controls.OfType<Button>().Single(b => b.Text == "Cancel").PerformClick());
		}

		static void WhenShown<T>(Func<T, bool> match, Action<T> action) where T : Form
		{
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				var f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible && match(x));
				if (f == null)
					return;
				timer.Dispose();
				action(f);
			};
			timer.Start();
		}

		/// <summary>Adds a virtual device through the Sources command and returns its output.</summary>
		public static GuiOutput AddVirtualDevice(FormMain form)
		{
			var meas = form.CurrentMeasurement.Instance;
			meas.Sources.Commands.Single(c => c.FullName == Properties.Resources.Osc3Measurement_CreateGuiCommands_AddVirtualDevice).Execute();
			return meas.Sources.Get<GuiOutput>(false, true).Single();
		}

		/// <summary>Start from the Control menu, wait for points, stop.</summary>
		public static void Acquire(FormMain form, GuiOutput output)
		{
			var meas = form.CurrentMeasurement.Instance;
			Click(form, "_MenuItemStartMeasurement");
			Pump(() => output.Signal.PointsCnt > 0);
			if (meas.State != MeterFramework.Core.EnumMeasurementState.Ready)
				Click(form, "_MenuItemStopMeasurement");
			Pump(() => meas.State == MeterFramework.Core.EnumMeasurementState.Ready);
		}

		public static void Close(FormMain form)
		{
			if (form.CurrentMeasurement.IsValid && form.CurrentMeasurement.Instance.Changed)
				Answer(DialogResult.No);
			form.Close();
			Pump(() => form.IsDisposed, 5000);
		}
	}

	/// <summary>
	/// Runs the tests by name. The report loads the Word library's large assemblies, and every later start
	/// scans all loaded types (TypeLib), so the report test is named to run last.
	/// </summary>
	public class ByName : ITestCaseOrderer
	{
		public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
		{
			return testCases.OrderBy(t => t.TestMethod.Method.Name);
		}
	}
}

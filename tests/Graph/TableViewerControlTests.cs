/*
 * Exports a two-column table to a text file through the control's own menu item and the modal save
 * dialog. The private grid and menu item are reached by reflection. A timer started before the
 * click fills in and confirms the dialog while the dialog's loop runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Altalia.Common;
using Altalia.GraphComponent;
using Altalia.GraphComponent.Signals;
using Altalia.GraphComponent.Table;
using Altalia.Signals;
using Xunit;

namespace MeterFramework.Tests.Graph
{
	public class TableViewerControlTests
	{
		static object Field(object owner, string name)
		{
			// Reads a private instance field by name; a renamed field makes GetField return null
			// and this line throw.
			return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		/// <summary>
		/// Types the file name into the save dialog once it is open and presses Save. Any window
		/// still open a few seconds later is closed, so an unexpected dialog fails the test rather
		/// than hanging it.
		/// </summary>
		static Timer AnswerSaveDialog(Form owner, string path)
		{
			var timer = new Timer { Interval = 100 };
			int ticks = 0;
			timer.Tick += delegate
			{
				// The open forms are copied first because clicking Save or closing a dialog
				// changes Application.OpenForms during the loop.
				foreach (Form dialog in Application.OpenForms.Cast<Form>().ToList())
				{
					if (dialog == owner) continue;
					foreach (Control c in dialog.Controls)
						if (c is ComboBox box && box.DropDownStyle == ComboBoxStyle.DropDown) box.Text = path;
					foreach (Control c in dialog.Controls)
						if (c is Button button && button.Text == "Save") button.PerformClick();
					// ticks grows once per dialog on each 100 ms tick, so a single dialog still
					// open is closed after about 3 seconds.
					if (++ticks > 30) dialog.Close();
				}
			};
			timer.Start();
			return timer;
		}

		[Fact]
		public void ColumnValuesAreExportedTabSeparated()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
			var signal = new SignalSimpleSorted();
			signal.AddSamples(new List<DataSample> { new DataSample(1, 1.5f), new DataSample(2.5, -2f) });
			using (var form = new Form { ClientSize = new Size(400, 300) })
			using (var table = new TableViewerControl { Dock = DockStyle.Fill })
			{
				form.Controls.Add(table);
				table.GetTableData = new DataSourceTableViewer(new object(), "");
				table.AddTimeColumn(ColumnConfig.CreateTimeColumn("t", "s", new TimeFormater(false)), null, true, false);
				table.AddColumn(new ColumnConfig(signal, "u", "V", "", new SimpleFormater("0.0", "."), false, false,
					ColumnConfig.Interpolation.None), null, true, false);
				form.Show();
				Application.DoEvents();

				var grid = (DataGridView)Field(table, "_grid");
				grid.CurrentCell = grid[grid.ColumnCount - 1, 0];
				using (AnswerSaveDialog(form, path))
					((ToolStripMenuItem)Field(table, "_tsmiExport")).PerformClick();
			}
			// Runs after the using block, once the modal dialog has returned. The header joins the
			// value column's name and unit with ", ". Values are written as plain numbers, not in
			// the columns' display formats (-2, not -2.0).
			Assert.Equal(new[] { "t\tu, V", "1\t1.5", "2.5\t-2" }, File.ReadAllLines(path));
			File.Delete(path);
		}
	}
}

/*
 * Checks themes. A theme saved to an XML string loads back equal, and the pen cache follows
 * changes to a descriptor after an equal one was cached. Applying a theme sets the tool strip
 * renderer's colours, and ThemeDialog edits its theme through its tree view. FindRow finds a
 * node's row by scanning pixel rows of the tree. Click feeds mouse events straight into a
 * control's protected handlers. ContextMenuCommandsChangeTheEditedTheme reaches the dialog's
 * private menu items by reflection.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Aga.Controls.Tree;
using BrireDex.Theme;
using ValreNor;
using ValreNor.Controls;
using Xunit;

namespace MeterFramework.Tests.ColourTheme
{
	public class ThemeTests
	{
		[Fact]
		public void ThemeSavedToAStringLoadsBackEqual()
		{
			var theme = new ThemeV3();
			theme.AddByPath("Panel/Back", new ThemeColorV3(Color.FromArgb(10, 20, 30)));
			theme.AddByPath("Panel/Font", new ThemeFontV3("Arial", 12f, FontStyle.Bold));
			theme.AddByPath("Line", new ThemePenV3(Color.Blue, 2f, DashStyle.Dash));

			// The application name is written into the XML. LoadFromString hands it back together
			// with the format version.
			string xml = theme.SaveToString("Meter", null);
			var loaded = new ThemeV3();
			string app, version;
			loaded.LoadFromString(xml, out app, out version);

			Assert.Equal("Meter", app);
			Assert.Equal(ThemeV3.CurrentXMLVersion, version);
			Assert.True(BaseTreeNode.Verify(theme, loaded, true));
			Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), loaded.NodeByPath<ThemeColorV3>("Panel/Back").Color.ToArgb());
			Assert.Equal(theme.NodeByPath<ThemeFontV3>("Panel/Font").Descriptor, loaded.NodeByPath<ThemeFontV3>("Panel/Font").Descriptor);
			var pen = loaded.Node<ThemePenV3>("Line").Descriptor;
			// The width 2f is compared as the integer 2, next to the colour and dash style.
			Assert.Equal(new[] { Color.Blue.ToArgb(), 2, (int)DashStyle.Dash }, new[] { pen.Color.ToArgb(), (int)pen.Width, (int)pen.DashStyle });
		}

		[Fact]
		public void CachedPenFollowsADescriptorChangedAfterAnEqualOneWasCached()
		{
			var cache = new Altalia.Themes.PenCache();
			cache.Get(new Altalia.Themes.PenDescr(Color.Red));
			var descr = new Altalia.Themes.PenDescr(Color.Red);
			// The second, equal descriptor is looked up after the first red one was cached, so it
			// can hit the cached red pen.
			cache.Get(descr);

			descr.Color = Color.Blue;
			// The descriptor is changed after it was cached, so Get must return a blue pen rather
			// than the red one stored for the old value.
			Assert.Equal(Color.Blue.ToArgb(), cache.Get(descr).Color.ToArgb());
		}

		[Fact]
		public void AppliedThemeColoursTheMenuRenderer()
		{
			ThemeV3 theme = ToolStripTheme.CreateDefaultTheme();
			theme.NodeByPath<ThemeColorV3>("Menu/BorderColor").Color = Color.Crimson;
			theme.Node<ThemeColorV3>("ForeColor").Color = Color.Navy;

			// ApplyTheme sets the process-wide ToolStripManager.Renderer, so the change also
			// reaches other code running in the same process.
			ToolStripTheme.ApplyTheme(theme);

			var renderer = Assert.IsType<ToolStripProfessionalRendererEx>(ToolStripManager.Renderer);
			var table = Assert.IsType<ToolStripTheme>(renderer.ColorTable);
			Assert.Equal(Color.Crimson, table.MenuBorder);
			Assert.Equal(Color.Navy, table.CustomForeColor);
		}

		/// <summary>
		/// Scans every pixel row at x = 300 and returns the first row whose tag wraps the given
		/// theme node. The result is null when the node has no visible row.
		/// </summary>
		static TreeNodeAdv FindRow(TreeViewAdv tree, BaseTreeNode source)
		{
			for (int y = 0; y < tree.Height; y++)
			{
				TreeNodeAdv node = tree.GetNodeAt(new Point(300, y));
				if (node != null && ((TreeNodeNode)node.Tag).SourceNode == source)
					return node;
			}
			return null;
		}

		/// <summary>
		/// The mouse handlers are protected, so reflection calls them in the order down, up, click,
		/// as one left click at (x, y) without real input.
		/// </summary>
		static void Click(Control control, int x, int y)
		{
			var args = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
			foreach (string name in new[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
				typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { args });
		}

		[Fact]
		public void DialogChangesAColourThroughItsValuePicker()
		{
			ThemeV3 defTheme = ToolStripTheme.CreateDefaultTheme();
			// The dialog edits a clone, so the last assertion can check that the default theme
			// itself stays unchanged.
			using (var dlg = new ThemeDialog(defTheme, (ThemeV3)defTheme.Clone()) { Localization = ToolStripTheme.ThemeLocalization })
			using (var timer = new Timer { Interval = 50 })
			{
				int changes = 0;
				dlg.ThemeChanged += (sender, e) => changes++;
				dlg.Show();
				Application.DoEvents();
				TreeViewAdv tree = dlg.Controls.OfType<TreeViewAdv>().Single();
				ThemeColorV3 back = dlg.Theme.Node<ThemeColorV3>("BackColor");
				// Finds the first pixel row that hits the BackColor row, so the click lands on
				// that entry.
				int y = Enumerable.Range(0, tree.Height).First(v => tree.GetNodeAt(new Point(300, v)) == FindRow(tree, back));

				// The picker opens the colour dialog modally; the timer picks red in it.
				timer.Tick += (sender, e) =>
				{
					// The tick runs inside the picker's modal loop. It waits until the picker form
					// is open, stops the timer, and picks red. Setting DialogResult then closes
					// the modal form.
					SimpleColorDialog picker = Application.OpenForms.OfType<SimpleColorDialog>().FirstOrDefault();
					if (picker == null)
						return;
					timer.Stop();
					picker.Color = Color.Red;
					picker.DialogResult = DialogResult.OK;
				};
				timer.Start();
				// The click opens the picker modally, so it returns only after the timer has
				// closed the picker. The assertions then see the result.
				Click(tree, 300, y);

				Assert.Equal(Color.Red, dlg.Theme.Node<ThemeColorV3>("BackColor").Color);
				// One colour pick must raise ThemeChanged exactly once.
				Assert.Equal(1, changes);
				Assert.NotEqual(Color.Red, defTheme.Node<ThemeColorV3>("BackColor").Color);
			}
		}

		[Fact]
		public void ContextMenuCommandsChangeTheEditedTheme()
		{
			ThemeV3 defTheme = ToolStripTheme.CreateDefaultTheme();
			using (var dlg = new ThemeDialog(defTheme))
			{
				dlg.Show();
				Application.DoEvents();
				TreeViewAdv tree = dlg.Controls.OfType<TreeViewAdv>().Single();
				// The menu items are private fields of the dialog, read by name through
				// reflection.
				Func<string, ToolStripMenuItem> item = name => (ToolStripMenuItem)typeof(ThemeDialog)
					.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg);
				BaseTreeNode menu = dlg.Theme.Node("Menu");

				tree.SelectedNode = FindRow(tree, menu);
				item("_MenuItemAddColorNode").PerformClick();
				// The second add must not reuse the first name. It gets the same base name with
				// the suffix " 2".
				item("_MenuItemAddColorNode").PerformClick();
				Assert.IsType<ThemeColorV3>(menu.Node("Цвет"));
				Assert.IsType<ThemeColorV3>(menu.Node("Цвет 2"));

				BaseTreeNode removed = menu.Node("Цвет");
				tree.SelectedNode = FindRow(tree, removed);
				// Deleting acts on the selected row.
				item("_MenuItemDelete").PerformClick();
				Assert.False(menu.Contains("Цвет"));
				Assert.Null(FindRow(tree, removed));
				// Only the selected node is removed; its sibling keeps its row.
				Assert.NotNull(FindRow(tree, menu.Node("Цвет 2")));
			}
		}
	}
}

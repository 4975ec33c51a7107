using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DockPanelSuiteTheme;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace MeterFramework.Tests.Docking
{
	public class ClassicThemeTests
	{
		[Fact]
		public void DockedToolWindowAndDocumentShowInFrontOfTheAutoHideStrip()
		{
			using (var form = new Form { ClientSize = new Size(800, 600) })
			{
				var panel = new DockPanel { Dock = DockStyle.Fill, DocumentStyle = DocumentStyle.DockingWindow, Theme = new ClassicTheme() };
				form.Controls.Add(panel);
				form.Show();
				var tool = new DockContent { Text = "Measurement" };
				var document = new DockContent { Text = "Sheet" };
				tool.Show(panel, DockState.DockLeft);
				document.Show(panel, DockState.Document);
				Application.DoEvents();

				// The tool window has a caption and the document a tab strip to draw on.
				Assert.True(tool.Pane.Controls.OfType<DockPaneCaptionBase>().Single().Height > 0);
				Assert.True(document.Pane.Controls.OfType<DockPaneStripBase>().Single().Height > 0);
				// The strip spans the whole panel; under Mono nothing clips it to the edges, so it must lie behind
				// the dock windows or it hides them.
				int strip = panel.Controls.GetChildIndex(panel.Controls.OfType<AutoHideStripBase>().Single());
				Assert.True(panel.Controls.GetChildIndex(tool.Pane.DockWindow) < strip);
				Assert.True(panel.Controls.GetChildIndex(document.Pane.DockWindow) < strip);
			}
		}
	}
}

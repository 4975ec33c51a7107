/*
 * Builds a context menu from items whose paths name nested groups. It checks that a group's check
 * state follows its items: all checked gives Checked, and a mix gives Indeterminate. x and y share
 * group a/b while z sits directly in a, so b follows x and y, and a follows all three.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Altalia.Menu;
using Xunit;

namespace MeterFramework.Tests.Foundation
{
	public class MenuBuilderTests
	{
		[Fact]
		public void NestedGroupsFromPathsShowTriStateChecks()
		{
			var x = new MenuBuilder.ItemInfo(null, "x", "a/b", true);
			var y = new MenuBuilder.ItemInfo(null, "y", "a/b", false);
			var z = new MenuBuilder.ItemInfo(null, "z", "a", true);
			var menu = new ContextMenuStrip();
			new MenuBuilder(new List<MenuBuilder.ItemInfo> { x, y, z }, false).AppendMenuItemsTo(menu);

			var a = (ToolStripMenuItem)Assert.Single(menu.Items);
			Assert.Equal("a", a.Text);
			var b = (ToolStripMenuItem)a.DropDownItems[0];
			Assert.Equal("b", b.Text);
			Assert.Equal(CheckState.Indeterminate, b.CheckState);
			Assert.Equal(CheckState.Indeterminate, a.CheckState);

			y.CheckItem(true);
			Assert.Equal(CheckState.Checked, b.CheckState);
			Assert.Equal(CheckState.Checked, a.CheckState);

			z.CheckItem(false);
			Assert.Equal(CheckState.Indeterminate, a.CheckState);
			Assert.Equal(CheckState.Checked, b.CheckState);
		}
	}
}

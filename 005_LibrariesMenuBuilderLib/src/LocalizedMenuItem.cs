/*
 * A WinForms menu item whose displayed text comes from a localized sentence and is refreshed
 * whenever the culture changes.
 */
using System.Windows.Forms;
using Libraries.Globalization;

namespace Libraries.MenuBuilderLib {

	public class LocalizedMenuItem : ToolStripMenuItem {
		public readonly LocalizSentence LocalizedName;
		public readonly ToolStripDropDown ParentMenu;

		public LocalizedMenuItem(LocalizSentence name, ToolStripDropDown parentMenu) {
			LocalizedName = name;
			ParentMenu = parentMenu;

			// Subscribing keeps the text current; the immediate call sets the initial text.
			LocalizationMan.OnCultureChanged += _UpdateResources;
			_UpdateResources();
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// The static event holds a reference to this item, so unsubscribing lets a
				// disposed item be collected and stop updating.
				LocalizationMan.OnCultureChanged -= _UpdateResources;
			}

			base.Dispose(disposing);
		}

		private void _UpdateResources() {
			Text = LocalizedName.GetTranslation();
		}
	}
}

/*
 * Menu item whose text follows the current culture: it subscribes to the culture-changed event,
 * sets its text at once, and unsubscribes on disposal.
 */
using System.Windows.Forms;
using Altalia.Globalization;

namespace Altalia.Menu
{
    public class LocalizedMenuItem : ToolStripMenuItem
    {
        public readonly LocalizSentence LocalizedName;

        public readonly ToolStripDropDown ParentMenu;

        public LocalizedMenuItem(LocalizSentence name, ToolStripDropDown parentMenu)
        {
            LocalizedName = name;
            ParentMenu = parentMenu;

            // Later culture changes rerun the update, and the direct call below fills the text for
            // the current culture.
            LocalizationMan.OnCultureChanged += _UpdateResources;
            _UpdateResources();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing the handler stops updates to a disposed item and drops the event's
                // reference to it.
                LocalizationMan.OnCultureChanged -= _UpdateResources;
            }

            base.Dispose(disposing);
        }
        private void _UpdateResources()
        {
            Text = LocalizedName.GetTranslation();
        }
    }
}

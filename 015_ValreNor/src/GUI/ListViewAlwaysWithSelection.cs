using System.Windows.Forms;

namespace ValreNor.GUI
{
    /// <summary>
    /// ListView that keeps an item selected: a click on empty space selects the last item again.
    /// </summary>
    public class ListViewAlwaysWithSelection : ListView
    {
        private int _lastSelected = -1;

        protected override void OnItemSelectionChanged(ListViewItemSelectionChangedEventArgs e)
        {
            base.OnItemSelectionChanged(e);
            if (e.IsSelected)
                _lastSelected = e.ItemIndex;
            else if (IsHandleCreated)
                BeginInvoke((MethodInvoker)RestoreSelection);
        }

        private void RestoreSelection()
        {
            if (SelectedIndices.Count == 0 && _lastSelected >= 0 && _lastSelected < Items.Count)
                Items[_lastSelected].Selected = true;
        }
    }
}

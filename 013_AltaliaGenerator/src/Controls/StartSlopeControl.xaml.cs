/*
 * Maps a combo box with two named items, FallingItem and RisingItem, to a SignalSlope value.
 * Selection changes are forwarded as this control's SelectionChanged event.
 */
using System;
using System.Windows.Controls;
using GeneratorsLibrary.Interop;

namespace Altalia.Generator.Controls
{
    /// <summary>
    /// Interaction logic for StartSlopeControl.xaml
    /// </summary>
    public partial class StartSlopeControl
    {
        public StartSlopeControl()
        {
            InitializeComponent();
        }

        public SignalSlope Slope
        {
            // Compares by item identity. Any selection other than FallingItem, including no
            // selection, reads as a rising slope.
            get => ComboBox.SelectedItem == FallingItem ? SignalSlope.FallingSlope : SignalSlope.RisingSlope;
            // Every value other than FallingSlope selects RisingItem. This raises SelectionChanged
            // through the XAML handler whenever the selection actually changes.
            set => ComboBox.SelectedItem = (value == SignalSlope.FallingSlope ? FallingItem : RisingItem);
        }

        #region Events

        public event EventHandler SelectionChanged;

        protected void OnSelectionChanged(EventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
        }

        #endregion Events

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSelectionChanged(e);
        }
    }
}

/*
 * Lets the user pick a logic level from a combo box. The box's selection changes are re-raised as
 * this control's own SelectionChanged event, so owners need not reach into the XAML.
 */
using GeneratorsLibrary.Interop;
using System;
using System.Windows.Controls;

namespace Altalia.Generator.Controls
{
    /// <summary>
    /// Interaction logic for LogicLevelControl.xaml
    /// </summary>
    public partial class LogicLevelControl
    {
        public LogicLevelControl()
        {
            InitializeComponent();
        }

        public LogicLevel Level
        {
            // Index 1 means TTL. Any other index, including -1 when nothing is selected, reads as
            // CMOS.
            get => ComboBox.SelectedIndex == 1 ? LogicLevel.LogicLevel_Ttl : LogicLevel.LogicLevel_Cmos;
            set => ComboBox.SelectedIndex = value == LogicLevel.LogicLevel_Ttl ? 1 : 0;
        }

        #region Events

        public event EventHandler SelectionChanged;

        protected void OnSelectionChanged(EventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
        }

        #endregion Events

        /// <summary>
        /// Wired to the combo box in XAML; it passes the original SelectionChangedEventArgs through
        /// unchanged.
        /// </summary>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSelectionChanged(e);
        }
    }
}

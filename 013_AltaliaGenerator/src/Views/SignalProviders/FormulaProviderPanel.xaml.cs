/*
 * Wraps a formula waveform that the factory creates once and offers it to the rest of the program
 * as a signal provider. Callers get a copy from GetSignalProvider, and ValueChanged tells them to
 * fetch a new one. The formula text is saved under the "Formula" bundle key. It is edited in a
 * modal dialog that is given the panel's own waveform, not a copy.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Altalia.Generator.Configuration;
using Altalia.Generator.Controls.Value;
using GeneratorsLibrary.Interop;
using Application = System.Windows.Application;

namespace Altalia.Generator.Views.SignalProviders
{
    /// <summary>
    /// Interaction logic for FormulaProviderPanel.xaml
    /// </summary>
    public partial class FormulaProviderPanel : StackPanel, ISignalProviderControl, IConfigurable
    {
        private readonly IFormulaForm waveform;

        public FormulaProviderPanel()
        {
            InitializeComponent();
            WaveFormFactory factory = new WaveFormFactory();
            // The factory returns a general waveform, so this explicit cast throws
            // InvalidCastException if the Formula type does not yield an IFormulaForm.
            waveform = (IFormulaForm) factory.Create(WaveformType.Formula);
        }

        public event EventHandler ValueChanged;

        public IWaveform GetSignalProvider()
        {
            return waveform.Copy();
        }

        public UIElement GetControl()
        {
            return this;
        }

        //===============================
        // configuration control
        //===============================
        public void LoadSettings(Bundle bundle)
        {
            // The current formula is the fallback, so a bundle without the key leaves it
            // unchanged; listeners are notified either way.
            waveform.SetFormula(bundle.GetValue("Formula", waveform.GetFormula()));
            OnValueChanged(EventArgs.Empty);
        }

        public void SaveSettings(Bundle bundle)
        {
            bundle.SetValue("Formula", waveform.GetFormula());
        }

        protected void OnValueChanged(EventArgs args)
        {
            ValueChanged?.Invoke(this, args);
        }

        //===============================
        // gui events
        //===============================
        private void ButtonEdit_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new FormulaEditDialog(waveform) {Owner = Window.GetWindow(this)};
            dialog.ShowDialog();
            // Raised whatever the dialog's result, because the dialog worked on the waveform
            // itself and may already have changed it.
            OnValueChanged(EventArgs.Empty);
        }
    }
}

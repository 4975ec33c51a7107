/*
 * Keeps a meander waveform in step with two numeric boxes: phase in degrees and duty cycle in
 * percent. Each box's change handler converts its value, writes it into the waveform and raises
 * ValueChanged. Saving and loading read and write only the boxes, so after a load the waveform
 * follows only through those handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GeneratorsLibrary.Interop;
using Application = System.Windows.Application;
using Altalia.Generator.Configuration;

namespace Altalia.Generator.Views.SignalProviders
{
    /// <summary>
    /// Interaction logic for MeanderProviderPanel.xaml
    /// </summary>
    public partial class MeanderProviderPanel : StackPanel, ISignalProviderControl, IConfigurable
    {
        private readonly IMeandrForm _waveform;

        public MeanderProviderPanel()
        {
            InitializeComponent();
            WaveFormFactory factory = new WaveFormFactory();
            _waveform = (IMeandrForm) factory.Create(WaveformType.Meander);

            PhaseBox.Value = _waveform.GetPhase();
            // The waveform holds duty as a fraction while the box shows percent, so a duty of 0.5
            // is shown as 50.
            DutyCycleBox.Value = _waveform.GetDuty()*100;
        }

        public event EventHandler ValueChanged;

        public IWaveform GetSignalProvider()
        {
            // Like the other panels this returns a copy, so later edits here do not reach
            // whoever holds it.
            return _waveform.Copy();
        }

        public UIElement GetControl()
        {
            return this;
        }

        //===============================
        // configuration controls
        //===============================
        public void LoadSettings(Bundle bundle)
        {
            // Values stay in display units, percent for duty and degrees for phase, and the
            // current box values are the fallbacks for missing keys.
            DutyCycleBox.Value = bundle.GetValue("DutyCycle", DutyCycleBox.Value);
            PhaseBox.Value = bundle.GetValue("Phase", PhaseBox.Value);
        }

        public void SaveSettings(Bundle bundle)
        {
            bundle.SetValue("DutyCycle", DutyCycleBox.Value);
            bundle.SetValue("Phase", PhaseBox.Value);
        }

        //===============================
        // gui events
        //===============================
        private void PhaseBox_OnValueChanged(object sender, EventArgs e)
        {
            var phase = PhaseBox.Value;
            // Folds the phase into the range 0 to 360. The int cast truncates toward zero, so 725
            // becomes 725 - 2*360 = 5, while -30 is left at -30 here and becomes 330 on the next
            // line.
            phase -= (int)(phase / 360) * 360;
            if (phase < 0) phase += 360;
            _waveform.SetPhase(phase);
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void DutyCycleBox_OnValueChanged(object sender, EventArgs e)
        {
            // Converts percent back to a fraction, so 25 in the box sets a duty of 0.25.
            _waveform.SetDuty(DutyCycleBox.Value/100);
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

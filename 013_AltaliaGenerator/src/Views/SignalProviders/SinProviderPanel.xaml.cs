/*
 * Ties a sine waveform's phase to one numeric box that shows degrees. The box handler folds the
 * value into one turn, writes it to the waveform and raises ValueChanged. Persistence reads and
 * writes only the box, under the "Phase" key, so the waveform follows a load only through that
 * handler.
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
    /// Interaction logic for SinProviderPanel.xaml
    /// </summary>
    public partial class SinProviderPanel : StackPanel, ISignalProviderControl, IConfigurable
    {
        private readonly ISinusForm waveform;

        public SinProviderPanel()
        {
            InitializeComponent();
            WaveFormFactory factory = new WaveFormFactory();
            waveform = (ISinusForm) factory.Create(WaveformType.Sinus);

            // Starts the box from the waveform's default phase as returned by the factory.
            PhaseBox.Value = waveform.GetPhase();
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
        // configuration controls
        //===============================
        public void LoadSettings(Bundle bundle)
        {
            // The current box value is the fallback when the bundle has no "Phase" key.
            PhaseBox.Value = bundle.GetValue("Phase", PhaseBox.Value);
        }

        public void SaveSettings(Bundle bundle)
        {
            bundle.SetValue("Phase", PhaseBox.Value);
        }

        //===============================
        // gui events
        //===============================
        private void PhaseBox_OnValueChanged(object sender, EventArgs e)
        {
            var phase = PhaseBox.Value;
            // Same folding into 0 to 360 as the other panels: 400 gives 400 - 1*360 = 40, and -90
            // truncates to 0 turns and becomes 270 on the next line.
            phase -= (int) (phase/360)*360;
            if (phase < 0) phase += 360;
            waveform.SetPhase(phase);
            OnValueChanged(EventArgs.Empty);
        }

        protected void OnValueChanged(EventArgs args)
        {
            ValueChanged?.Invoke(this, args);
        }
    }
}

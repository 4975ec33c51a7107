/*
 * Edits an exponent waveform made by the waveform factory: the constructor copies its phase, time
 * and inversion into the controls, and each control handler writes its changed value back into the
 * waveform and raises ValueChanged. LoadSettings and SaveSettings keep the same three values in a
 * Bundle under the keys Time, Phase and Inverted.
 */
using System;
using System.Windows;
using Altalia.Generator.Configuration;

namespace Altalia.Generator.Views.SignalProviders
{
    public partial class ExpProviderPanel : ISignalProviderControl
    {
        private GeneratorsLibrary.Interop.IExponentForm waveform;

        public ExpProviderPanel()
        {
            InitializeComponent();
            var generationFormFactory = new GeneratorsLibrary.Interop.WaveFormFactoryClass();
            waveform = (GeneratorsLibrary.Interop.IExponentForm) generationFormFactory.Create(GeneratorsLibrary.Interop.WaveformType.Exponent);
            PhaseBox.Value = waveform.GetPhase();
            TimeBox.Value = waveform.GetTime();
            InvertCheckBox.IsChecked = waveform.GetInverted();
        }

		public event EventHandler ValueChanged;

		public GeneratorsLibrary.Interop.IWaveform GetSignalProvider()
        {
            return waveform.Copy();
        }

        public UIElement GetControl()
        {
            return this;
        }

        public void LoadSettings(Bundle bundle)
        {
            // Each key falls back to the control's current value when the bundle does not hold it.
            TimeBox.Value = bundle.GetValue("Time", TimeBox.Value);
            PhaseBox.Value = bundle.GetValue("Phase", PhaseBox.Value);
            InvertCheckBox.IsChecked = bundle.GetValue<bool?>("Inverted", InvertCheckBox.IsChecked);
        }

        public void SaveSettings(Bundle bundle)
        {
            bundle.SetValue("Time", TimeBox.Value);
            bundle.SetValue("Phase", PhaseBox.Value);
            bundle.SetValue<bool?>("Inverted", InvertCheckBox.IsChecked);
        }

        /// <summary>
        /// Checked and Unchecked are handled separately, each setting a fixed inversion state.
        /// </summary>
        private void InvertCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            waveform.SetInverted(true);
            OnValueChanged(EventArgs.Empty);
        }

        private void PhaseBox_OnValueChanged(object sender, EventArgs e)
        {
            // Phase is folded into the range 0 up to but not including 360 before it reaches the
            // waveform: 725 becomes 725 - 2*360 = 5, 360 becomes 0, and -30 is unchanged by the
            // truncating step and then becomes 330.
            var phase = PhaseBox.Value;
            phase -= (int) (phase/360)*360;
            if (phase < 0)
            {
                phase += 360;
            }

            waveform.SetPhase(phase);
			ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void TimeBox_OnValueChanged(object sender, EventArgs e)
        {
            waveform.SetTime(TimeBox.Value);
            OnValueChanged(EventArgs.Empty);
        }

        private void InvertCheckBox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            waveform.SetInverted(false);
            OnValueChanged(EventArgs.Empty);
        }

        protected void OnValueChanged(EventArgs args)
        {
            ValueChanged?.Invoke(this, args);
        }
    }
}

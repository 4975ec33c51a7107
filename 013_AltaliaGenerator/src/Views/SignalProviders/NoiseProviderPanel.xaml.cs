/*
 * Exposes a noise waveform as a signal provider that has no settings of its own. LoadSettings and
 * SaveSettings do nothing, and nothing in this class calls OnValueChanged. Consumers receive the
 * result of the waveform's Copy through GetSignalProvider.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GeneratorsLibrary.Interop;
using Altalia.Generator.Configuration;

namespace Altalia.Generator.Views.SignalProviders
{
    /// <summary>
    /// Interaction logic for NoiseProviderPanel.xaml
    /// </summary>
    public partial class NoiseProviderPanel : UserControl, ISignalProviderControl, IConfigurable
    {
        private INoiseForm waveform;

        public NoiseProviderPanel()
        {
            InitializeComponent();
            WaveFormFactory factory = new WaveFormFactory();
            // The explicit cast throws InvalidCastException if the factory's Noise waveform does
            // not implement INoiseForm.
            waveform = (INoiseForm) factory.Create(WaveformType.Noise);

        }

        public void LoadSettings(Bundle bundle)
        {
        }

        public void SaveSettings(Bundle bundle)
        {
        }

        public IWaveform GetSignalProvider()
        {
            return waveform.Copy();
        }

        public event EventHandler ValueChanged;

        public UIElement GetControl()
        {
            return this;
        }

        protected void OnValueChanged(EventArgs args)
        {
            ValueChanged?.Invoke(this, args);
        }
    }
}

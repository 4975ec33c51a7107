/*
 * Edits a trapezium waveform through an invert check box, a phase box and three percentage boxes
 * for the rise, length and fall shares, and the handlers keep these shares from going over 100 in
 * total. Each handler writes to the waveform and raises ValueChanged. The _controlsLocked flag is
 * shared by the three share handlers and SetProviderSettings. While it is set, the share handlers
 * return at once, so values written by code do not start another rebalance. All settings travel as
 * one ProviderSettings value under the "ProviderSettings" bundle key and pass through the controls
 * in both directions.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using GeneratorsLibrary.Interop;
using Application = System.Windows.Application;
using Altalia.Generator.Configuration;

namespace Altalia.Generator.Views.SignalProviders
{
    /// <summary>
    /// Interaction logic for TrapeziumProviderPanel.xaml
    /// </summary>
    public partial class TrapeziumProviderPanel : StackPanel, ISignalProviderControl, IConfigurable
    {
        private readonly ITrapezForm _waveform;
        /// <summary>
        /// True only while code is writing the share boxes itself; the three share handlers return
        /// at once while it is set.
        /// </summary>
        private bool _controlsLocked;

        public TrapeziumProviderPanel()
        {
            InitializeComponent();
            WaveFormFactory factory = new WaveFormFactory();
            _waveform = (ITrapezForm) factory.Create(WaveformType.Trapezium);

            // The controls start from the factory defaults; SetProviderSettings turns the share
            // fractions into percent.
            SetProviderSettings(new ProviderSettings() {Inverted = _waveform.GetInverted(), Phase = _waveform.GetPhase(), Trapezium = _waveform.GetTrapezParams()});
        }

        public event EventHandler ValueChanged;

        public IWaveform GetSignalProvider()
        {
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
            // The current controls form the fallback, so a bundle without the key reapplies what
            // is already shown.
            SetProviderSettings(bundle.GetValue("ProviderSettings", GetProviderSettings()));
        }

        public void SaveSettings(Bundle bundle)
        {
            bundle.SetValue("ProviderSettings", GetProviderSettings());
        }

        //===============================
        // gui events
        //===============================
        private void InvertCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            _waveform.SetInverted(true);
            OnValueChanged(EventArgs.Empty);
        }

        private void PhaseBox_OnValueChanged(object sender, EventArgs e)
        {
            var phase = PhaseBox.Value;
            phase -= (int) (phase/360)*360;
            if (phase < 0) phase += 360;
            _waveform.SetPhase(phase);
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void InvertCheckBox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            _waveform.SetInverted(false);
            OnValueChanged(EventArgs.Empty);
        }

        protected void OnValueChanged(EventArgs args)
        {
            ValueChanged?.Invoke(this, args);
        }

        private void RaiseBox_OnValueChanged(object sender, EventArgs e)
        {
            if (_controlsLocked) return;
            
            // Percent left after all three shares; a negative value means the box just edited
            // pushed the total past 100.
            var free = 100d-(RaiseBox.Value+LengthBox.Value+FallBox.Value);
            if (free < 0)
            {
                // The overflow is taken from the other two boxes in proportion to their current
                // values.
                var currentReserve = LengthBox.Value + FallBox.Value;
                _controlsLocked = true;
                if (currentReserve <= 0)
                {
                    LengthBox.Value = 0;
                    FallBox.Value = 0;
                }
                else
                {
                    // Example: raise 60, length 30, fall 20 gives free -10 and reserve 50. Length
                    // changes by floor(-6) and fall by floor(-4), giving 24 and 16 for a total of
                    // 100. For a fractional share, floor rounds the cut up in size, which keeps
                    // the total at 100 or below.
                    LengthBox.Value += Math.Floor(LengthBox.Value / currentReserve * free);
                    FallBox.Value += Math.Floor(FallBox.Value / currentReserve * free);
                }
                _controlsLocked = false;
            }
            
            // Sent as fractions, so a raise of 25 percent becomes 0.25.
            _waveform.SetTrapezParams(GetTrapezium());
            OnValueChanged(EventArgs.Empty);
        }

        private TrapezParams GetTrapezium() => new TrapezParams() {raise = RaiseBox.Value/100, length = LengthBox.Value/100, fall = FallBox.Value/100};

        /// <summary>
        /// Takes a snapshot of the controls for saving; the phase stays in degrees as shown, and
        /// the shares become fractions.
        /// </summary>
        private ProviderSettings GetProviderSettings() => new ProviderSettings()
        {
            Inverted = ((ToggleButton) InvertCheckBox).IsChecked.GetValueOrDefault(false),
            Phase = PhaseBox.Value,
            Trapezium = new TrapezParams()
            {
                raise = RaiseBox.Value/100,
                length = LengthBox.Value/100,
                fall = FallBox.Value/100
            },
        };

        private void SetProviderSettings(ProviderSettings trapezium)
        {
            // The lock stops the three writes below from rebalancing against each other while the
            // values are only partly updated.
            _controlsLocked = true;

            RaiseBox.Value = trapezium.Trapezium.raise*100;
            LengthBox.Value = trapezium.Trapezium.length * 100;
            FallBox.Value = trapezium.Trapezium.fall * 100;
            // With the handlers muted, the waveform gets the whole set of shares in one call.
            _waveform.SetTrapezParams(GetTrapezium());
            _controlsLocked = false;

            ((ToggleButton) InvertCheckBox).IsChecked = trapezium.Inverted;
            // The phase handler does not check the lock, so this write goes through its usual
            // folding and notification.
            PhaseBox.Value = trapezium.Phase;
            // The shares were pushed under the lock without notice, so listeners are told here.
            OnValueChanged(EventArgs.Empty);
        }

        private void LengthBox_OnValueChanged(object sender, EventArgs e)
        {
            if (_controlsLocked) return;

            // Same rebalance as the rise handler, but here raise and fall absorb the overflow.
            var free = 100d - (RaiseBox.Value + LengthBox.Value + FallBox.Value);
            if (free < 0)
            {
                var currentReserve = RaiseBox.Value + FallBox.Value;
                _controlsLocked = true;
                if (currentReserve <= 0)
                {
                    RaiseBox.Value = 0;
                    FallBox.Value = 0;
                }
                else
                {
                    RaiseBox.Value += Math.Floor(RaiseBox.Value / currentReserve * free);
                    FallBox.Value += Math.Floor(FallBox.Value / currentReserve * free);
                }

                _controlsLocked = false;
            }
            
            _waveform.SetTrapezParams(GetTrapezium());
            OnValueChanged(EventArgs.Empty);
        }

        private void FallBox_OnValueChanged(object sender, EventArgs e)
        {
            if (_controlsLocked) return;

            // Same rebalance again, with raise and length absorbing the overflow.
            var free = 100d - (RaiseBox.Value + LengthBox.Value + FallBox.Value);
            if (free < 0)
            {
                var currentReserve = RaiseBox.Value + LengthBox.Value;
                _controlsLocked = true;
                if (currentReserve <= 0)
                {
                    RaiseBox.Value = 0;
                    LengthBox.Value = 0;
                }
                else
                {
                    RaiseBox.Value += Math.Floor(RaiseBox.Value / currentReserve * free);
                    LengthBox.Value += Math.Floor(LengthBox.Value / currentReserve * free);
                }
                _controlsLocked = false;
            }
            
            _waveform.SetTrapezParams(GetTrapezium());
            OnValueChanged(EventArgs.Empty);
        }

        /// <summary>
        /// The unit in which SaveSettings and LoadSettings move all settings: phase in degrees as
        /// shown and the shares as fractions, as GetProviderSettings builds them.
        /// </summary>
        [Serializable]
        public struct ProviderSettings
        {
            public bool Inverted;
            public double Phase;
            public TrapezParams Trapezium;
        }
    }
}

/*
 * Shows one channel in a frame: a graph of its output signal, nested panels for signal, channel,
 * sweep and modulation settings, and start, stop and pause buttons enabled by the channel's
 * status. The constructor builds the graph, creates each panel on the same channel and subscribes
 * to channel events, which redraw the graph through UpdateSignal and refresh the buttons and mode
 * combo through UpdateStatus. Disabling the channel drops every subscription except EnabledChanged
 * and clears the traces; re-enabling restores them. LoadSettings and SaveSettings keep the graph
 * color and the signal panel's settings in a Bundle.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Altalia.GraphComponent;
using Altalia.GraphComponent.Graph;
using Altalia.GraphComponent.Graph.Axes;
using Altalia.GraphComponent.Graph.Plotter;
using Altalia.GraphComponent.Signals;
using Altalia.Generator.Configuration;
using Altalia.Generator.Controls.Value;
using Altalia.Generator.Device;
using Altalia.Generator.Properties;
using Altalia.Themes;
using GeneratorsLibrary.Interop;

namespace Altalia.Generator.Views
{
    /// <summary>
    /// Interaction logic for ChannelFrame.xaml
    /// </summary>
    public partial class ChannelFrame : IConfigurable
    {
        /// <summary>
        /// Alpha for the second trace, whose color is the main trace's color at this alpha, roughly
        /// half opacity.
        /// </summary>
        private const int SignalOpacity = 127;

        private YarrayXdxSignalF _fixedSignal1;
        private YarrayXdxSignalF _fixedSignal2;
        private GraphControl _graph;
        private PlotterY_t _plotter;

        private SignalConfigPanel SignalCfgPanel => (SignalConfigPanel) SignalConfigBox.Content;

        public ChannelFrame(Channel channel)
        {
            Channel = channel;
            
            InitializeComponent();
            
            // The graph is built first, so the UpdateSignal call at the end of the constructor has
            // plotters to fill.
            InitGraph();

            SignalConfigBox.Content = new SignalConfigPanel(channel);
            ChannelConfigBox.Content = new ChannelConfigPanel(channel);
            SweepConfigBox.Content = new SweepPanel(channel);
            // Only the sweep and FM panels depend on the DDS mode; the AM and PM panels are
            // created but kept hidden, here and on every mode change.
            SweepConfigBox.Visibility = Channel.DdsMode == ChannelDDSMode.Sweep ? Visibility.Visible : Visibility.Hidden;
            AmConfigBox.Content = new AmPanel(channel);
            AmConfigBox.Visibility = Visibility.Hidden;
            FmConfigBox.Content = new FmPanel(channel);
            FmConfigBox.Visibility = Channel.DdsMode == ChannelDDSMode.FM ? Visibility.Visible : Visibility.Hidden;
            PmConfigBox.Content = new PmPanel(channel);
            PmConfigBox.Visibility = Visibility.Hidden;

            if (!channel.ChannlInfo.IsCallibrateSupport)
            {
                Callibrate.IsEnabled = false;
            }
            else
            {
                Callibrate.Click += Calibrate_Click;
            }

            if (!channel.ChannlInfo.IsClockOutSupport)
            {
                ChannelClockOut.Visibility = Visibility.Hidden;
            }
            else
            {
                ChannelClockOut.Content = channel.GetClockOutput();
                channel.Generator.UpdateClockOutputControl();
            }

            SubscribeToEvents();
            UpdateStatus();
            UpdateSignal();
        }

        public Channel Channel { get; private set; }

        public string Title
        {
            get { return Channel.FullName; }
        }

        public void LoadSettings(Bundle bundle)
        {
            // The stored ARGB integer is used when present; otherwise the current color stays,
            // since it is passed as the default. The second trace color is then derived again from
            // it.
            _plotter.Color = Color.FromArgb(bundle.GetValue("GraphColor", _plotter.Color.ToArgb()));
            _plotter.SubPlotterAdaptor.Plotter.Color = Color.FromArgb(SignalOpacity, _plotter.Color);
            SignalCfgPanel.LoadSettings(bundle.GetBundle("SignalConfigPanel"));
        }

        public void SaveSettings(Bundle bundle)
        {
            bundle.SetValue("GraphColor", _plotter.Color.ToArgb());
            ((SignalConfigPanel) SignalConfigBox.Content).SaveSettings(bundle.GetBundle("SignalConfigPanel"));
        }

        private void SubscribeToEvents()
        {
            Channel.EnabledChanged += ChannelOnEnabledChanged;
            Channel.StatusChanged += ChannelOnStatusChanged;
            Channel.SignalChanged += ChannelOnSignalChanged;
            Channel.Calibration.CalibrationChanged += ChannelOnSignalChanged;
            Channel.VoltageChange += ChannelVoltageChange;
        }

        private void ChannelVoltageChange(object sender, EventArgs eventArgs)
        {
        }

        private void ChannelOnSignalChanged(object sender, EventArgs eventArgs)
        {
            UpdateStatus();
            UpdateSignal();
        }

        private void ChannelOnStatusChanged(object sender, EventArgs eventArgs)
        {
            UpdateStatus();
        }

        /// <summary>
        /// When the channel is disabled, the frame stops listening and clears both traces. When it
        /// is enabled again, the frame listens again and refreshes.
        /// </summary>
        private void ChannelOnEnabledChanged(object sender, EventArgs eventArgs)
        {
            // UnsubscribeFromEvents also drops this handler, so it is added back to hear the
            // channel being enabled again.
            if (!Channel.Enabled)
            {
                UnsubscribeFromEvents();
                Channel.EnabledChanged += ChannelOnEnabledChanged;
                _fixedSignal1.Ys = null;
                _fixedSignal2.Ys = null;
            }
            else
            {
                // Release removes every handler, VoltageChange included, before SubscribeToEvents
                // adds them all, so each stays attached once.
                Release();
                SubscribeToEvents();
                UpdateStatus();
                UpdateSignal();
            }
        }

        /// <summary>
        /// Called when the frame is closed: it stops listening to the channel for good.
        /// </summary>
        public void Release()
        {
            // VoltageChange is removed only here, since SubscribeToEvents adds it but
            // UnsubscribeFromEvents leaves it.
            UnsubscribeFromEvents();
            Channel.VoltageChange -= ChannelVoltageChange;
        }

        private void UnsubscribeFromEvents()
        {
            Channel.EnabledChanged -= ChannelOnEnabledChanged;
            Channel.StatusChanged -= ChannelOnStatusChanged;
            Channel.SignalChanged -= ChannelOnSignalChanged;
            Channel.Calibration.CalibrationChanged -= ChannelOnSignalChanged;
        }

        /// <summary>
        /// Draws two signals on one graph: _fixedSignal1 through the main plotter and _fixedSignal2
        /// through its sub-plotter, whose color is the main color at SignalOpacity, so the initial
        /// (255,196,79,35) gives (127,196,79,35).
        /// </summary>
        private void InitGraph()
        {
            _graph = new GraphControl();
            Host.Child = _graph;

            _graph.ShowToolStrip = false;
            _graph.GraphColorChanged += Graph_OnGraphColorChanged;
            _graph.XAxis.MinZoom = 0.00001;
            _graph.XAxis.MaxZoom = 100000000000;

            _fixedSignal1 = new YarrayXdxSignalF();
            _fixedSignal2 = new YarrayXdxSignalF();

            _plotter = new PlotterY_t(_fixedSignal1, new ThemePen(Color.DarkRed), LineStyle.Linear)
            {
                SubPlotterAdaptor = new SubPlotterMarkersAsParent(new PlotterY_t(_fixedSignal2, new ThemePen(Color.Beige))),
                Color = Color.FromArgb(255, 196, 079, 35)
            };
            _plotter.SubPlotterAdaptor.Plotter.Color = Color.FromArgb(SignalOpacity, _plotter.Color);

            var graph = new SimpleGraph(_plotter, Properties.Resources.ChannelFrame_SignalName, Properties.Resources.Unit_Volt)
            {
                Visible = true
            };

            _graph.AddGraph(graph);
        }

        /// <summary>
        /// Synchronized locks on the frame instance, so calls to FillSignal run one at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void FillSignal(YarrayXdxSignalF signal, float[] data)
        {
            // A null array leaves the signal's previous samples in place.
            if (data == null)
            {
                return;
            }

            // The samples span one period: XFactor is 1/(frequency × count), so 1000 Hz with 500
            // samples gives 2 µs per sample and 1 ms in total. A frequency within double.Epsilon
            // of zero is taken as 1 to keep the division finite.
            double frequency = Math.Abs(Channel.Frequency) < double.Epsilon ? 1 : Channel.Frequency;

            signal.XOrigin = 0;
            signal.XFactor = 1 / (frequency * data.Length);
            signal.Ys = data;
        }

        private void UpdateSignal()
        {
            // GetResultSignal(true) feeds the main trace and GetResultSignal(false) the sub-trace;
            // DataChanged then redraws once for both.
            float[] signal = Channel.GetResultSignal(true);
            float[] signalLf = Channel.GetResultSignal(false);
            FillSignal(_fixedSignal1, signal);
            FillSignal(_fixedSignal2, signalLf);
            _graph.DataChanged();
        }

        private void UpdateStatus()
        {
            var status = Channel.Status;
            // All three buttons are judged against the same status snapshot.
            Start.IsEnabled = Channel.CanStart(status);
            Stop.IsEnabled = Channel.CanStop(status);
            Pause.IsEnabled = Channel.CanPause(status);

            StatusControl.Status = status;

            // The DDS mode can be changed only while the channel is idle in generator mode; the
            // combo shows the mode the channel is in.
            ModeComboBox.SelectedItem = Channel.DdsMode;
            ModeComboBox.IsEnabled = status == ChannelStatus.StoppedStatus && Channel.Mode == ChannelMode.Generator;
        }

        #region Events handlers

        private void Calibrate_Click(object sender, EventArgs e)
        {
            new CalibrationDialog(Channel).ShowDialog();
        }

        private void Stop_Click(object sender, EventArgs e)
        {
            Channel.Stop();
        }

        private void Start_Click(object sender, EventArgs e)
        {
            Channel.Start(true);
        }

        private void Pause_Click(object sender, EventArgs e)
        {
            Channel.Pause();
        }
   
        private void Graph_OnGraphColorChanged(object sender, GraphControl.GraphChangedEventArgs e)
        {
            _plotter.SubPlotterAdaptor.Plotter.Color = Color.FromArgb(SignalOpacity, _plotter.Color);
        }

        #endregion

        private void GetAdcValue_OnClick(object sender, RoutedEventArgs e)
        {
        }

        private void StartCalibrateMany_OnClick(object sender, RoutedEventArgs e)
        {
            // Calibration is reset before Calibrate runs; while subscribed, a CalibrationChanged
            // event redraws the frame through ChannelOnSignalChanged.
            Channel.Calibration.ResetCalibration();
            Channel.Calibration.Calibrate();
        }

        private void DigitalFilter_OnClick(object sender, RoutedEventArgs e)
        {
            new DigitalFilters(Channel).ShowDialog();
        }

        private void ModeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The mode is written to the channel before the panel visibility is derived from it.
            // The null checks let this handler run while the panel boxes are still unassigned,
            // such as a selection raised during InitializeComponent.
            Channel.DdsMode = (ChannelDDSMode)ModeComboBox.SelectedValue;
            if (SweepConfigBox != null)
            {
                SweepConfigBox.Visibility = Channel.DdsMode == ChannelDDSMode.Sweep
                    ? Visibility.Visible
                    : Visibility.Hidden;
            }

            if (AmConfigBox != null)
            {
                AmConfigBox.Visibility = Visibility.Hidden;
            }

            if (FmConfigBox != null)
            {
                FmConfigBox.Visibility = Channel.DdsMode == ChannelDDSMode.FM
                    ? Visibility.Visible
                    : Visibility.Hidden;
            }

            if (PmConfigBox != null)
            {
                PmConfigBox.Visibility = Visibility.Hidden;
            }
        }
    }
}

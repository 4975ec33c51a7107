/*
 * Shows and edits the trigger-output settings of the generator assigned through Device. The setter
 * rebuilds the trigger source list for that device, subscribes to its ConfigChanged event and
 * calls UpdateState, which copies the trigger configuration into the controls. Each control
 * handler does a read-modify-write: it fetches the current config, changes one field and writes it
 * back with SetConfig, so the other fields keep the device's values. _updatingSource marks
 * selections made by UpdateState so they are not written back to the device.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Altalia.Generator.Device;
using Altalia.Generator.Properties;
using GeneratorsLibrary.Interop;

namespace Altalia.Generator.Views
{
    public partial class TrigOutFrame
	{
		private TriggerInfo _info;
		private ObservableCollection<TriggerSourceItem> _sourceItems;
		private TriggerOut _trigger;
		/// <summary>
		/// True only while UpdateState assigns SelectedItem; SourceComboBox_SelectionChanged then
		/// skips writing the config.
		/// </summary>
		private bool _updatingSource;

		public TrigOutFrame()
		{
			InitializeComponent();
		}

		public Generator.Device.Generator Device
		{
			set
			{
				if (_trigger != null)
				{
					_trigger.ConfigChanged -= TriggerOnConfigChanged;
				}

				// With no trigger output the panel is hidden and _trigger cleared, so every
				// handler returns early; _info and _sourceItems keep their previous contents.
				if (value == null || value.TriggerOut == null)
				{
					MainPanel.Visibility = Visibility.Hidden;
					_trigger = null;
					DeviceInfoControl.Text = null;
					return;
				}
				_trigger = value.TriggerOut;
				_info = value.Info.TriggerInfo;
				DeviceInfoControl.Text = value.Name;
				// The list is Internal, then one entry per channel index from 0, then the pulse
				// generator; a two-channel device gives Internal, 0, 1, pulse generator.
				_sourceItems = new ObservableCollection<TriggerSourceItem>
				{
					new TriggerSourceItem(TriggerSource.InternalTriggerSource)
				};
				for (uint channel = 0; channel < value.Channels.Count(); channel++)
				{
					_sourceItems.Add(new TriggerSourceItem(TriggerSource.ChannelTriggerSource, channel));
				}
				_sourceItems.Add(new TriggerSourceItem(TriggerSource.PulseGenTriggerSource));
				SourceComboBox.ItemsSource = _sourceItems;

				// The panel is shown only after UpdateState has filled the controls with this
				// device's values.
				_trigger.ConfigChanged += TriggerOnConfigChanged;
				UpdateState();
				MainPanel.Visibility = Visibility.Visible;
			}
		}

		public string Title => Properties.Resources.TrigOutFrame_Title;

		private void TriggerOnConfigChanged(object sender, EventArgs eventArgs)
		{
			if (_trigger != null)
			{
				UpdateState();
			}
		}

		private void UpdateState()
		{
			var config = _trigger.GetConfig();
            // The external input and the oscilloscope and logic-analyser sources have no entry in the
            // source list, so they are shown as Internal; the device config itself is left unchanged here.
            if (config.source == TriggerSource.ExternalTriggerSource ||
                config.source == TriggerSource.OscTriggerSource ||
                config.source == TriggerSource.LagTriggerSource)
            {
                config.source = TriggerSource.InternalTriggerSource;
            }

			foreach (var item in _sourceItems)
			{
				// Channel entries must also match the channel index, while other sources match on
				// source alone; if nothing matches, the previous selection stays.
				if (item.Source == config.source && (config.source != TriggerSource.ChannelTriggerSource || config.channel == item.Channel))
				{
					_updatingSource = true;
					// The finally block clears the flag even if the selection handler throws, so
					// later user selections still reach the device.
					try
					{
						SourceComboBox.SelectedItem = item;
					}
					finally
					{
						_updatingSource = false;
					}
					break;
				}
			}

			// Enabled is a property of the trigger itself, separate from the config fields set
			// below.
			CheckBoxEnabled.IsChecked = _trigger.Enabled;

			// Each box gets its limits before its value, so the value is applied within this
			// device's range.
			PeriodBox.Minimum = _info.minTriggerPulsePeriod;
			PeriodBox.Maximum = _info.maxTriggerPulsePeriod;
			PeriodBox.Value = config.period;

			SlopeSelect.Slope = config.slope;

			LogicLevelComboBox.Level = config.polarity;

			DelayBox.Minimum = _info.minTriggerDelay;
			DelayBox.Maximum = _info.maxTriggerDelay;
			DelayBox.Value = config.delay;

			LengthBox.Minimum = _info.minTriggerPulseLength;
			LengthBox.Maximum = _info.maxTriggerPulseLength;
			LengthBox.Value = config.length;
		}

		private void SourceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_trigger == null)
			{
				return;
			}

			var selected = SourceComboBox.SelectedItem as TriggerSourceItem;
			if (selected == null)
			{
				return;
			}

			// Visibility is updated before the _updatingSource check, so it also follows
			// selections made by UpdateState: the period row shows only for the pulse generator,
			// and the slope selector is hidden for pulse generator and channel sources.
			PeriodPanel.Visibility = selected.Source == TriggerSource.PulseGenTriggerSource ? Visibility.Visible : Visibility.Collapsed;
			SlopeSelect.Visibility = selected.Source == TriggerSource.PulseGenTriggerSource || selected.Source == TriggerSource.ChannelTriggerSource ? Visibility.Collapsed : Visibility.Visible;

			if (_updatingSource)
			{
				return;
			}

			var config = _trigger.GetConfig();
			config.source = selected.Source;
			// Non-channel entries carry channel 0, and that 0 is written to config.channel as
			// well.
			config.channel = selected.Channel;
			_trigger.SetConfig(config);
		}

		private void CheckBoxEnabled_Checked(object sender, RoutedEventArgs e)
		{
			if (_trigger == null)
			{
				return;
			}
			// Enabled is set on the trigger directly, not through SetConfig.
			_trigger.Enabled = true;
		}

		private void CheckBoxEnabled_OnUnchecked(object sender, RoutedEventArgs e)
		{
			if (_trigger == null)
			{
				return;
			}
			_trigger.Enabled = false;
		}

		private void PeriodBox_OnValueChanged(object sender, EventArgs e)
		{
			if (_trigger == null)
			{
				return;
			}
			
			var config = _trigger.GetConfig();
			config.period = PeriodBox.Value;
			_trigger.SetConfig(config);
		}

		private void SlopeSelect_OnSelectionChanged(object sender, EventArgs e)
		{
			if (_trigger == null)
			{
				return;
			}

			var config = _trigger.GetConfig();
			config.slope = SlopeSelect.Slope;
			_trigger.SetConfig(config);
		}

		private void LogicLevelComboBox_OnSelectionChanged(object sender, EventArgs e)
		{
			if (_trigger == null)
			{
				return;
			}

			var config = _trigger.GetConfig();
			config.polarity = LogicLevelComboBox.Level;
			_trigger.SetConfig(config);
		}

		private void DelayBox_OnValueChanged(object sender, EventArgs e)
		{
			if (_trigger == null)
			{
				return;
			}

			var config = _trigger.GetConfig();
			config.delay = DelayBox.Value;
			_trigger.SetConfig(config);
		}

		private void LengthBox_OnValueChanged(object sender, EventArgs e)
		{
			if (_trigger == null)
			{
				return;
			}

			var config = _trigger.GetConfig();
			config.length = LengthBox.Value;
			_trigger.SetConfig(config);
		}

		/// <summary>
		/// Immutable entry of the source list; its Source and Channel are what the selection
		/// handler writes into the config.
		/// </summary>
		private class TriggerSourceItem
		{
			private readonly uint _channel;
			private readonly TriggerSource _source;

			public TriggerSourceItem(TriggerSource source, uint channel = 0)
			{
				_source = source;
				_channel = channel;
			}

			public TriggerSource Source => _source;
			public uint Channel => _channel;

			/// <summary>
			/// Display text for the entry: channel sources use the channel name, and other sources
			/// use the resource TriggerSource_&lt;name&gt;, falling back to the enum name when that
			/// resource is missing.
			/// </summary>
			public override string ToString()
			{
				if (_source == TriggerSource.ChannelTriggerSource)
				{
					return Generator.Device.Channel.GetChannelName(_channel);
				}
				return Properties.Resources.ResourceManager.GetString($"TriggerSource_{_source}") ?? _source.ToString();
			}
		}
	}
}

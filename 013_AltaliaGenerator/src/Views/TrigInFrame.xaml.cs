/*
 * Shows and edits the trigger-input settings of the generator assigned through Device: a sync mode
 * chosen from a localized list and a sync level kept within the device's limits. Setting Device
 * moves the ConfigChanged subscription from the old trigger input to the new one and calls Update,
 * which copies the device state into the controls. User edits go straight to the device through
 * the change handlers. With no device or no trigger input the panel is hidden and the handlers do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Altalia.Generator.Common;
using Altalia.Generator.Device;
using Altalia.Generator.Properties;
using GeneratorsLibrary.Interop;

namespace Altalia.Generator.Views
{
    public partial class TrigInFrame
    {
        private TriggerIn _device;
        private SyncInfo _info;

        public TrigInFrame()
        {
            InitializeComponent();
            // Each SyncMode is paired with its display text from resource key SyncMode_<name>; the
            // combo shows Key and yields the enum through Value.
            var list = ((SyncMode[])Enum.GetValues(typeof(SyncMode)))
                .Cast<SyncMode>()
                .Select(item => new KeyValuePair<string, SyncMode>(Properties.Resources.ResourceManager.GetString($"SyncMode_{item}"), item)).ToList();
            ComboBox.DataContext = this;
            ComboBox.ItemsSource = list;
            ComboBox.SelectedValuePath = "Value";
            ComboBox.DisplayMemberPath = "Key";
            ComboBox.SelectedIndex = 0;
            // Until Device is set, _device is null and Update returns without changing anything.
            Update();
        }

        public string Title => Properties.Resources.TrigInFrame_Title;

        public Generator.Device.Generator Device
        {
            set
            {
                // The old handler is detached first so a replaced device no longer refreshes this
                // view.
                if (_device != null)
                {
                    _device.ConfigChanged -= DeviceOnConfigChanged;
                }
                if (value == null || value.TriggerIn == null)
                {
                    _device = null;
                    DeviceInfoControl.Text = null;
                    MainPanel.Visibility = Visibility.Hidden;
                }
                else
                {
                    _device = value.TriggerIn;
                    // _info is only set together with a non-null trigger input; it supplies the
                    // level limits read in Update.
                    _info = value.Info.SyncInfo;
                    DeviceInfoControl.Text = value.Name;
                    MainPanel.Visibility = Visibility.Visible;
                    _device.ConfigChanged += DeviceOnConfigChanged;
                    Update();
                }
            }
        }

        private void DeviceOnConfigChanged(object sender, EventArgs eventArgs)
        {
            // Ignores a notification that arrives after the panel has been detached from its
            // device.
            if (_device == null)
            {
                return;
            }
            Update();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_device == null)
            {
                return;
            }
            _device.SyncMode = (SyncMode) ComboBox.SelectedValue;
        }

        private void ValueBox_OnValueChanged(object sender, EventArgs e)
        {
            if (_device == null)
            {
                return;
            }
            _device.SyncLevel = ValueBox.Value;
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from the search is logged and reported, and the level box keeps
                // its value.
                ValueBox.Value = _device.FindSyncLevel();
            }
            catch (Exception exception)
            {
                ApplicationLog.Error("Sync find level failed.", exception);
                MessageBox.Show(Properties.Resources.TrigInFrame_FindError);
            }
        }

        private void Update()
        {
            if (_device == null)
            {
                return;
            }
            ComboBox.SelectedValue = _device.SyncMode;
            // Limits are assigned before Value, so the device's level is set against this device's
            // range.
            ValueBox.Minimum = _info.minSyncLevel;
            ValueBox.Maximum = _info.maxSyncLevel;
            ValueBox.Value = _device.SyncLevel;
        }
    }
}

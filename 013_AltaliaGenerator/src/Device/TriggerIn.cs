/*
 * Exposes an external sync input's level, mode and whole configuration for saving and restoring.
 * Every change is forwarded to the device, and ConfigChanged is raised after each write.
 */
using Altalia.Generator.Common;
using System;
using Altalia.Generator.Configuration;
using GeneratorsLibrary.Interop;

namespace Altalia.Generator.Device
{
    public class TriggerIn : IConfigurable
    {
        private readonly IExternalSync _device;

        /// <summary>
        /// Starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event EventHandler ConfigChanged = (a, c) => { };

        public TriggerIn(IExternalSync device)
        {
            _device = device;
        }

        public double SyncLevel
        {
            get => _device.GetSyncLevel();
            set { _device.SetSyncLevel(value); ConfigChanged(this, EventArgs.Empty); }
        }

        public SyncMode SyncMode
        {
            get => _device.GetSyncMode();
            set { _device.SetSyncMode(value); ConfigChanged(this, EventArgs.Empty); }
        }

        public void LoadSettings(Bundle bundle)
        {
            // The device's current configuration is the default, so a bundle without "Config"
            // writes back the same values and still raises ConfigChanged.
            SetConfig(bundle.GetValue("Config", GetConfig()));
        }

        public void SaveSettings(Bundle bundle)
        {
            bundle.SetValue("Config", GetConfig());
        }

        private ExtSyncConfig GetConfig()
        {
            return _device.GetConfig();
        }

        private void SetConfig(ExtSyncConfig config)
        {
            _device.SetConfig(config);
            ConfigChanged(this, EventArgs.Empty);
        }

        public double FindSyncLevel()
        {
            return _device.FindSyncLevel();
        }
    }
}

/*
 * Wraps a trigger output. Its enabled flag and its configuration go straight to the device, and
 * every write raises ConfigChanged.
 */
using Altalia.Generator.Common;
using System;
using Altalia.Generator.Configuration;
using GeneratorsLibrary.Interop;

namespace Altalia.Generator.Device
{
    public class TriggerOut : IConfigurable
    {
        private readonly ITrigger _device;

        public event EventHandler ConfigChanged = (a, c) => { };

        public TriggerOut(ITrigger device)
        {
            _device = device;         
        }

		public bool Enabled
		{
			get => _device.GetEnabled();
            set { _device.SetEnabled(value); ConfigChanged(this, EventArgs.Empty); }
		}
		
        public void LoadSettings(Bundle bundle)
        {
            // The configuration is applied before Enabled. Missing bundle values default to the
            // device's current state, and loading raises ConfigChanged twice.
            SetConfig(bundle.GetValue("Config", GetConfig()));
            Enabled = bundle.GetValue(nameof(Enabled), Enabled);
        }

        public void SaveSettings(Bundle bundle)
        {
            bundle.SetValue("Config", GetConfig());
            bundle.SetValue(nameof(Enabled), Enabled);
        }

        public TriggerConfig GetConfig()
        {
            return _device.GetConfig();
        }

        public void SetConfig(TriggerConfig config)
        {
            _device.SetConfig(config);
            ConfigChanged(this, EventArgs.Empty);
        }
    }
}

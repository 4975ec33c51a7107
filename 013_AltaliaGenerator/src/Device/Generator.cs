/*
 * Wraps one hardware generator from the interop layer, building Channel wrappers and, where the
 * device supports them, trigger input and output objects. Most properties query the device on each
 * access. Settings are stored per part in named sub-bundles. Dispose releases channels, then
 * triggers, then the device; after that, members that touch the device fail, so ToString checks
 * Disposed first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Altalia.Generator.Configuration;
using GeneratorsLibrary.Interop;
using static Altalia.Generator.Common.ApplicationLog;

namespace Altalia.Generator.Device
{
    public class Generator : IDisposable, IConfigurable
    {
        private readonly List<Channel> _channels = new List<Channel>(2);

        private IGenerator _device;

        public Generator(IGenerator generator)
        {
            _device = generator ?? throw new ArgumentNullException("generator");

            // The count is read from the device on each pass. Null channels are skipped, so
            // _channels may hold fewer entries than the device reports.
            for (uint i = 0; i < _device.GetChannelsCount(); i++)
            {
                var channel = _device.GetChannel(i);
                if (channel != null)
                {
                    _channels.Add(new Channel(channel, this));
                }
            }
            // A device that throws NotSupportedException leaves TriggerIn or TriggerOut null.
            // Other exceptions propagate out of the constructor.
            try
            {
                TriggerIn = new TriggerIn(_device.GetExternalSync());
            }
            catch (NotSupportedException)
            {
                Warning("TriggerIn is not supported");
            }
            try
            {
                TriggerOut = new TriggerOut(_device.GetTrigger());
            }
            catch (NotSupportedException)
            {
                Warning("TriggerOut is not supported");
            }
        }

        public void UpdateClockOutputControl()
        {
            foreach (var channel in _channels)
            {
                if (channel != null)
                    channel.UpdateClockOutputControl();
            }
        }

        public GeneratorType Type => _device.GetGeneratorType();

        public IEnumerable<Channel> Channels => _channels;

        public string FullName => string.Format(Properties.Resources.Generator_FullName, Name, _device.GetLocation());

        public string Name
        {
            get
            {
                // The resource key comes from the enum name. Every type except GeneratorType_AWGDC
                // gets a three-digit serial suffix, e.g. serial 7 gives the name followed by
                // ".007".
                var result = Properties.Resources.ResourceManager.GetString("Generator_" + _device.GetGeneratorType().ToString());
                if (_device.GetGeneratorType() == GeneratorType.GeneratorType_AWGDC)
                    return result;
                return result + "." + SerialNumber.ToString("000", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public int SerialNumber => _device.GetHardID();

        public bool Disposed { get; private set; }

        /// <summary>
        /// Each of these reads GeneratorInfo from the device again.
        /// </summary>
        public bool TriggerOutSupport => Convert.ToBoolean(Info.isTriggerOutSupport);

        public bool TriggerInSupport => Convert.ToBoolean(Info.isTriggerInSupport);

        public GeneratorInfo Info => _device.GetGeneratorInfo();

        public TriggerIn TriggerIn { get; private set; }

        public TriggerOut TriggerOut { get; private set; }

        public IDirectControl DirectControl => _device.GetDirectControl();

        public IFreqCounter FreqCounter
        {
			get{
				// When the device does not support a frequency counter, this returns null and logs
				// a message on every access.
				try { return _device.GetFreqCounter(); }
				catch (NotSupportedException) {
					Message(string.Format("FreqCounter is not supported for this device ({0}).", Name));
				}
				return null;
			}
		}

        /// <summary>
        /// Sub-bundles are named "Channel" plus the channel number, "TriggerIn" and "TriggerOut".
        /// Triggers absent on this device are skipped. SaveSettings uses the same names, so the two
        /// methods must stay in step.
        /// </summary>
        public void LoadSettings(Bundle bundle)
        {
            foreach (var channel in Channels)
            {
                channel.LoadSettings(bundle.GetBundle("Channel" + channel.Number));
            }
            if (TriggerIn != null)
            {
                TriggerIn.LoadSettings(bundle.GetBundle(nameof(TriggerIn)));
            }
            if (TriggerOut != null)
            {
                TriggerOut.LoadSettings(bundle.GetBundle(nameof(TriggerOut)));
            }
        }

        public void SaveSettings(Bundle bundle)
        {
            foreach (var channel in Channels)
            {
                channel.SaveSettings(bundle.GetBundle("Channel" + channel.Number));
            }
            if (TriggerIn != null)
            {
                TriggerIn.SaveSettings(bundle.GetBundle(nameof(TriggerIn)));
            }
            if (TriggerOut != null)
            {
                TriggerOut.SaveSettings(bundle.GetBundle(nameof(TriggerOut)));
            }
        }

        public void Dispose()
        {
            // The flag is set before teardown, so a second call returns at once even if the first
            // failed part way.
            if (Disposed)
                return;
            Disposed = true;
            try
            {
                foreach (var channel in Channels)
                {
                    channel.Dispose();
                }
                _channels.Clear();
                TriggerIn = null;
                TriggerOut = null;
                // The device is uninitialized only after the channel and trigger wrappers have
                // been released.
                _device.Uninitialize();
                _device = null;
                GC.Collect();
            }
            catch (COMException e)
            {
                // COM failures are logged rather than thrown, and the object stays marked as
                // disposed.
                Error("Device shutdown failed.", e);
            }
        }

        public void DisableClockOut()
        {
            _device.DisableClockOutput();
        }

        public void StartAll(bool calibrate)
        {
            // Calibration is requested only for enabled channels, and before the device starts.
            if (calibrate)
                foreach (var ch in Channels)
                    if (ch.Enabled)
                        ch.Calibration.AskForCalibration();
            _device.StartAll();
        }

        public void StopAll()
        {
            _device.StopAll();
        }

        public override string ToString()
        {
            return Disposed ? base.ToString() : FullName;
        }
    }
}

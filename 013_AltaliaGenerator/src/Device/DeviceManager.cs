/*
 * Discovers and owns the connected generators. UpdateDeviceList shows a modal progress dialog and
 * queues one CreateGenerator call per GeneratorType on the dialog's dispatcher. Each call opens
 * one device and requeues itself until that type fails. Found devices are held in a private list
 * and exposed as snapshots sorted by serial number. CloseGenerator removes and disposes a
 * generator after raising GeneratorClosing.
 */
using Altalia.Generator.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using static Altalia.Generator.Common.ApplicationLog;
using GeneratorsLibrary.Interop;

namespace Altalia.Generator.Device
{
    public class DeviceManager : IDisposable
    {
        private const int ErrorNoMoreDevices = unchecked((int)0x800704E0);

        private readonly IGeneratorsFactory _factory = new GeneratorsFactoryClass();

        private readonly List<Generator> _generators = new List<Generator>(5);

        /// <summary>
        /// Builds a new list on every call, so callers may close generators while iterating over
        /// it.
        /// </summary>
        public IEnumerable<Generator> Generators => _generators.OrderBy(gen => gen.SerialNumber).ToList();

        public IEnumerable<Channel> Channels => Generators.SelectMany(gen => gen.Channels).ToList();

        public void Dispose()
        {
            // Iterates over a copy because CloseGenerator removes items from _generators.
            foreach (var gen in _generators.ToArray())
                CloseGenerator(gen);
        }

        public class GeneratorEventArgs : EventArgs
        {
            public GeneratorEventArgs(Generator generator)
            {
                Generator = generator;
            }

            public Generator Generator { get; private set; }
        }

        public event EventHandler<GeneratorEventArgs> GeneratorClosing;

        public void CloseGenerator(Generator generator)
        {
            // Raised before removal and disposal, so handlers can still read the generator. The
            // generator is disposed even if it was not in the list.
            GeneratorClosing?.Invoke(this, new GeneratorEventArgs(generator));
            if (_generators.Contains(generator))
                _generators.Remove(generator);
            generator.Dispose();
        }

        public void CloseAllDisabled()
        {
            // A generator with no channels also counts as disabled, since All returns true on an
            // empty sequence.
            foreach (var gen in _generators.Where(gen => gen.Channels.All(ch => !ch.Enabled)).ToArray())
                CloseGenerator(gen);
        }

        public void UpdateDeviceList()
        {
            var dlg = new ProgressDialog
            {
                Text = Properties.Resources.DeviceManager_DeviceSearch,
                NumOfStages = Enum.GetValues(typeof(GeneratorType)).Length
            };
            foreach (GeneratorType type in Enum.GetValues(typeof(GeneratorType)))
            {
                // Calls are only queued here. They run once ShowDialog starts the dispatcher loop,
                // at Background priority so the dialog can render between devices.
                dlg.Dispatcher?.BeginInvoke(DispatcherPriority.Background, new Action<ProgressDialog, GeneratorType>(CreateGenerator), dlg, type);
            }
            try
            {
                dlg.ShowDialog();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Warning("Device init failed.", e);
                // Logged, then rethrown to the caller.
                throw;
            }
        }

        /// <summary>
        /// Makes one attempt to open the next device of the given type. With two devices of a type,
        /// calls one and two succeed, each adding a Generator and requeueing. Call three throws
        /// COMException with ErrorNoMoreDevices, which advances the dialog's stage and ends the
        /// chain for that type.
        /// </summary>
        private void CreateGenerator(ProgressDialog progress, GeneratorType type)
        {
            try
            {
                Message($"Try load device {type}");
                var result = _factory.CreateGenerator(type);
                Message($"Device {type} was loaded");
                result.Initialize();
                Message($"Device {type} was initialized");
                _generators.Add(new Generator(result));
            }
            catch (COMException e)
            {
                // Any failure ends the search for this type, not only running out of devices. Only
                // ErrorNoMoreDevices is logged as a plain message instead of a warning.
                progress.NextStage();
                if (e.ErrorCode != ErrorNoMoreDevices)
                    Warning($"Device {type} init failed.", e);
                else
                    Message($"There are no more generators of type {type}");
                return;
            }
            catch (Exception e)
            {
                progress.NextStage();
                Error($"Unexpected error (device {type})", e);
                return;
            }
            progress.NextDevice();
            if (progress.Dispatcher == null)
                return;
            // Requeued through the dispatcher rather than looped here, so the dialog keeps
            // processing between device openings.
            progress.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action<ProgressDialog, GeneratorType>(CreateGenerator), progress, type);
        }
    }
}

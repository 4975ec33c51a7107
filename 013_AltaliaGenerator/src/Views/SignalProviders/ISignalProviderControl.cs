/*
 * Settings-aware UI control that supplies a waveform, its visual element and a change
 * notification.
 */
using System;
using System.Windows;
using Altalia.Generator.Configuration;
using GeneratorsLibrary.Interop;

namespace Altalia.Generator.Views.SignalProviders
{
    public interface ISignalProviderControl : IConfigurable
    {
        IWaveform GetSignalProvider();
        event EventHandler ValueChanged;
        UIElement GetControl();
    }
}

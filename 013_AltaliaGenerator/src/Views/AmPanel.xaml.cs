/*
 * Builds a user control for one Channel whose modulation depth box is limited to 0–100 and starts
 * at 100. The control's event handlers and the SetControlValue and UpdateControls methods have
 * empty bodies, so control changes are not passed on to the channel. UpdateControl is the public
 * refresh entry and routes through SetControlValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Altalia.Generator.Device;
using Altalia.Generator.Properties;
using GeneratorsLibrary.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Altalia.Generator.Configuration;
using Brushes = System.Windows.Media.Brushes;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;

namespace Altalia.Generator.Views;

public partial class AmPanel : UserControl
{
    /// <summary>
    /// The channel passed in by the creator of the panel.
    /// </summary>
    private Channel _channel;
    /// <summary>
    /// Label text read from the string resources when the panel is created.
    /// </summary>
    private string _offText = Properties.Resources.SignalFrame_off;
    public AmPanel(Channel channel)
    {
        _channel = channel;
        InitializeComponent();
        // Limits and the starting value are set before ValueChanged is subscribed, so assigning
        // 100 here does not reach the handler.
        ValueUpDownModulationDepth.Minimum = 0;
        ValueUpDownModulationDepth.Maximum = 100;
        ValueUpDownModulationDepth.Value = 100;
        ValueUpDownModulationDepth.ValueChanged += ValueUpDownModulationDepth_ValueChanged;
    }

    private void ValueUpDownModulationDepth_ValueChanged(object sender, EventArgs e)
    {
        
    }
    private void ValueUpDownFrequencyStep_AutoChanged(object sender, EventArgs e)
    {
            
    }
    private void SetControlValue()
    {
            
    }

    /// <summary>
    /// Public refresh called from outside the panel, delegating to SetControlValue.
    /// </summary>
    public void UpdateControl()
    {
            
        SetControlValue();
    }
    private void UpdateControls()
    {
    }
    private void SimpleValueBox_OnValueChanged(object sender, EventArgs e)
    {
            
    }
    private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }
}

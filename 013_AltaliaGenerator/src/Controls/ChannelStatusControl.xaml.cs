/*
 * Shows a channel's status as an icon plus a localized caption in the XAML-defined control.
 * Setting Status swaps both at once. The icon comes from one static table that every instance
 * shares.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GeneratorsLibrary.Interop;
using Altalia.Generator.Properties;

namespace Altalia.Generator.Controls
{
    /// <summary>
    /// Interaction logic for ChannelStatusControl.xaml
    /// </summary>
    public partial class ChannelStatusControl
    {
        /// <summary>
        /// Shared icons for each status; waiting for the start source and waiting out the start
        /// delay both use the yellow icon.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
            Justification = "Object is stored in static Dictionary.")]
        public static readonly Dictionary<ChannelStatus, ImageSource> StatusIcons =
            new Dictionary<ChannelStatus, ImageSource>
            {
                { ChannelStatus.WaitStatus, new BitmapImage(new System.Uri("pack://application:,,,/Resources/Yellow.png")) },
                { ChannelStatus.PausedStatus, new BitmapImage(new System.Uri("pack://application:,,,/Resources/Orange.png")) },
                { ChannelStatus.StartedStatus, new BitmapImage(new System.Uri("pack://application:,,,/Resources/Green.png")) },
                { ChannelStatus.StoppedStatus, new BitmapImage(new System.Uri("pack://application:,,,/Resources/Red.png")) },
                { ChannelStatus.DelayedStatus, new BitmapImage(new System.Uri("pack://application:,,,/Resources/Yellow.png"))}
            };

        public ChannelStatusControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only. The control keeps no copy of the status, so callers must set it again to
        /// refresh the display.
        /// </summary>
        public ChannelStatus Status
        {
            set
            {
                // The indexer throws KeyNotFoundException for any ChannelStatus value that is not
                // a key in StatusIcons, and the caption is not touched in that case.
                StatusImage.Source = StatusIcons[value];
                // The key is built from the enum name, e.g. StartedStatus gives
                // "ChannelStatus_StartedStatus". If that resource is absent, GetString returns
                // null and no caption is shown.
                StatusBlock.Text = Properties.Resources.ResourceManager.GetString("ChannelStatus_" + value.ToString());
            }
        }
    }
}

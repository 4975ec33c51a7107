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
        /// Shared icons for each status; hardware failure and communication error both use the
        /// yellow icon.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
            Justification = "Object is stored in static Dictionary.")]
        public static readonly Dictionary<ChannelStatus, ImageSource> StatusIcons =
            new Dictionary<ChannelStatus, ImageSource>
            {
                { ChannelStatus.ChannelStatus_HardwareFailure, new BitmapImage(new System.Uri("pack://application:,,,/Resources/Yellow.png")) },
                { ChannelStatus.ChannelStatus_Overheat, new BitmapImage(new System.Uri("pack://application:,,,/Resources/Orange.png")) },
                { ChannelStatus.ChannelStatus_Normal, new BitmapImage(new System.Uri("pack://application:,,,/Resources/Green.png")) },
                { ChannelStatus.ChannelStatus_OutOfOperationalRange, new BitmapImage(new System.Uri("pack://application:,,,/Resources/Red.png")) },
                { ChannelStatus.ChannelStatus_CommunicationError, new BitmapImage(new System.Uri("pack://application:,,,/Resources/Yellow.png"))}
            };

        public ChannelStatusControl()
        {
            InitializeComponent();
        }

        public ChannelStatus Status
        {
            set
            {
                // A status missing from StatusIcons throws KeyNotFoundException.
                StatusImage.Source = StatusIcons[value];
                // Text comes from the resource named "ChannelStatus_" plus the enum name, or null
                // if none exists.
                StatusBlock.Text = Properties.Resources.ResourceManager.GetString("ChannelStatus_" + value.ToString());
            }
        }
    }
}

/*
 * Main window that hosts one docked document per enabled generator channel, plus three tool panes
 * for trigger input, trigger output and the frequency counter. The tool panes follow the generator
 * of the active channel frame. At startup it restores the window bounds, binds the frame
 * collection to the docking manager, listens for generators closing, and opens the device
 * selection dialog. After that dialog closes, frames are synchronized with the enabled channels,
 * and the global config is loaded on the first run only. The dock layout and each frame's settings
 * are stored in a Bundle, and each frame's settings are keyed by generator type and channel
 * number.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Altalia.Generator.Common;
using Altalia.Generator.Configuration;
using Altalia.Generator.Device;
using Altalia.Generator.Properties;
using Microsoft.Win32;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock.Layout.Serialization;

namespace Altalia.Generator.Views {
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : IConfigurable {

        /// <summary>
        /// Bound as the docking manager's document source, so adding or removing a frame here opens
        /// or closes its document.
        /// </summary>
        private readonly ObservableCollection<ChannelFrame> _frames = new ObservableCollection<ChannelFrame>();
        /// <summary>
        /// Set after the first device dialog, so that later dialogs do not reload the global
        /// config.
        /// </summary>
        private bool _globalConfigLoaded;

        public MainWindow() {
            InitializeComponent();
            LoadDimensions();
            DockingManager.DocumentsSource = _frames;

            App.CurrentApp.DeviceManager.GeneratorClosing += DeviceManagerOnGeneratorClosing;

            App.BackgroundInvoke(ShowDeviceList);
        }

        private ChannelFrame ActiveFrame {
            get {
                // When the active content is a tool pane rather than a channel frame, the last
                // focused document is used, or else the selected document.
                var activeFrame = DockingManager.ActiveContent as ChannelFrame;
                if (activeFrame == null) {
                    var activeContent = DockingManager.Layout.LastFocusedDocument ?? DockingManager.Layout
                        .Descendents().OfType<LayoutDocument>().FirstOrDefault(d => d.IsSelected);
                    activeFrame = activeContent?.Content as ChannelFrame;
                }
                // A frame whose generator is disposed counts as no active frame, so menu commands
                // and tool panes ignore it.
                if (activeFrame == null || activeFrame.Channel.Generator.Disposed) {
                    return null;
                }
                return activeFrame;
            }
        }

        public void LoadSettings(Bundle bundle) {
            // An empty layout string makes LoadLayout return at once and keep the current docking.
            string layout = bundle.GetValue("Layout", "");
            LoadLayout(layout);
            foreach (var frame in _frames) {
                var t = frame.Channel.Generator.Type;
                // The key must match the one in SaveSettings. For example, generator type A with
                // channel 2 uses the sub-bundle "A_2".
                frame.LoadSettings(bundle.GetBundle($"{t}_{frame.Channel.Number}"));
            }
        }

        public void SaveSettings(Bundle bundle) {
            bundle.SetValue("Layout", SaveLayout());
            foreach (var frame in _frames) {
                var t = frame.Channel.Generator.Type;
                frame.SaveSettings(bundle.GetBundle($"{t}_{frame.Channel.Number}"));
            }
        }

        private void LoadDimensions() {
            Top = Settings.Default.MainWindow_Top;
            Left = Settings.Default.MainWindow_Left;
            Width = Settings.Default.MainWindow_Width;
            Height = Settings.Default.MainWindow_Height;
            // Only the maximized and normal states are restored; a saved window never starts
            // minimized.
            WindowState = Settings.Default.MainWindow_Maximized
                ? WindowState.Maximized
                : WindowState.Normal;
        }

        private void DeviceManagerOnGeneratorClosing(object sender, DeviceManager.GeneratorEventArgs args) {
            // The matches are copied with ToArray first, because CloseChannelFrame removes items
            // from _frames while this loop runs.
            var frames = _frames.Where(frame => frame.Channel.Generator == args.Generator).ToArray();
            foreach (var frame in frames) {
                CloseChannelFrame(frame);
            }
        }

        private void ShowDeviceList() {
            App.BackgroundInvoke(() => {
                App.CurrentApp.DeviceManager.UpdateDeviceList();
                var dialog = new DeviceSelectDialog();
                dialog.ShowDialog();
                // Disabled devices are closed before the frames are rebuilt, so that
                // UpdateDocumentsList works from the final channel list.
                App.CurrentApp.DeviceManager.CloseAllDisabled();
                UpdateDocumentsList();

                if (!_globalConfigLoaded) {
                    // при первом запуске
                    App.CurrentApp.LoadConfig();
                    _globalConfigLoaded = true;
                }
            });
        }

        private void LoadLayout(string layout) {
            if (string.IsNullOrEmpty(layout)) {
                return;
            }
            var serializer = new XmlLayoutSerializer(DockingManager);
            serializer.LayoutSerializationCallback += (sender, args) => {
                // Tool panes are matched by their Title. Channel frames are matched by frame
                // title, and entries with no open frame are cancelled so that they drop out of the
                // layout.
                if (args.Model.Title == TrigInFrame.Title) {
                    args.Content = TrigInFrame;
                } else if (args.Model.Title == TrigOutFrame.Title) {
                    args.Content = TrigOutFrame;
                } else if (args.Model.Title == FreqCounterFrame.Title) {
                    args.Content = FreqCounterFrame;
                } else {
                    var frame = _frames.FirstOrDefault(f => f.Title.Equals(args.Model.Title));
                    if (frame != null) {
                        args.Content = frame;
                    } else {
                        args.Cancel = true;
                    }
                }
            };
            // A layout that cannot be read is logged as a warning, and the window keeps the
            // docking it had before.
            try {
                using (var reader = new StringReader(layout)) {
                    serializer.Deserialize(reader);
                }
            } catch (Exception e) {
                ApplicationLog.Warning("LoadLayout failed", e);
            }
        }

        private string SaveLayout() {
            var serializer = new XmlLayoutSerializer(DockingManager);
            using (var layoutStr = new StringWriter()) {
                serializer.Serialize(layoutStr);
                return layoutStr.ToString();
            }
        }

        private void UpdateDocumentsList() {
            // добавление новых каналов
            foreach (var channel in App.CurrentApp.DeviceManager.Channels) {
                // Each enabled channel gets a frame if it has none. A disabled channel's frame is
                // released before it is removed.
                if (channel.Enabled) {
                    if (_frames.All(frame => frame.Channel != channel)) {
                        var frame = new ChannelFrame(channel);
                        _frames.Add(frame);
                    }
                } else {
                    var frame = _frames.FirstOrDefault(fr => fr.Channel == channel);
                    if (frame != null) {
                        frame.Release();
                        _frames.Remove(frame);
                    }
                }
            }
            UpdateActiveFrame();
        }

        private void CloseChannelFrame(ChannelFrame frame) {
            // The channel is disabled first so that a later UpdateDocumentsList does not create
            // its frame again.
            frame.Channel.Enabled = false;
            frame.Release();
            _frames.Remove(frame);
            UpdateActiveFrame();
        }

        private void MenuItemDeviceList_OnClick(object sender, RoutedEventArgs e) {
            ShowDeviceList();
        }

        private void MenuItemExit_OnClick(object sender, RoutedEventArgs e) {
            Close();
        }

        private void MenuItemTrigIn_OnClick(object sender, RoutedEventArgs e) {
            ToggleAnchorable(TrigInFrame);
        }

        private void MenuItemTrigOut_OnClick(object sender, RoutedEventArgs e) {
            ToggleAnchorable(TrigOutFrame);
        }

        private void MenuItemStartAll_OnClick(object sender, RoutedEventArgs e) {
            var frame = ActiveFrame;
            // With no usable active frame, nothing happens.
            frame?.Channel.Generator.StartAll(true);
        }

        private void MenuItemStopAll_OnClick(object sender, RoutedEventArgs e) {
            var frame = ActiveFrame;
            frame?.Channel.Generator.StopAll();
        }

        private void MenuItemDisconnect_OnClick(object sender, RoutedEventArgs e) {
            var frame = ActiveFrame;
            if (frame == null) {
                return;
            }

            App.CurrentApp.DeviceManager.CloseGenerator(frame.Channel.Generator);
        }

        private void MenuItemAbout_OnClick(object sender, RoutedEventArgs e) {
            var dialog = new AboutDialog();
            dialog.ShowDialog();
        }

        private void UpdateActiveFrame() {
            var frame = ActiveFrame;

            if (frame != null) {
                Title =
                    $"{Properties.Resources.MainWindow_Title} {frame.Channel.Generator.Name} {frame.Channel.Name}";
                MenuItemGenerator.Header =
                    $"{Properties.Resources.Menu_Generator} ({frame.Channel.Generator.Name})";
                MenuItemGenerator.Visibility = Visibility.Visible;

                // The Sync menu is hidden only when the generator supports neither trigger input
                // nor trigger output.
                if (!frame.Channel.Generator.TriggerInSupport &&
                    !frame.Channel.Generator.TriggerOutSupport) {
                    SyncMenuItem.Visibility = Visibility.Collapsed;
                } else {
                    SyncMenuItem.Visibility = Visibility.Visible;
                }

                // When a trigger is unsupported, only the menu item is disabled; the pane's Device
                // is left unchanged.
                TrigInFrameMenu.IsEnabled = frame.Channel.Generator.TriggerInSupport;
                if (frame.Channel.Generator.TriggerInSupport) {
                    TrigInFrame.Device = frame.Channel.Generator;
                }

                TrigOutFrameMenu.IsEnabled = frame.Channel.Generator.TriggerOutSupport;
                if (frame.Channel.Generator.TriggerOutSupport) {
                    TrigOutFrame.Device = frame.Channel.Generator;
                }
                // The counter pane always receives the generator, because its own setter hides it
                // when the generator has no counter.
                FreqCounterFrame.Device = frame.Channel.Generator;
            } else {
                MenuItemGenerator.Visibility = Visibility.Collapsed;
                Title = Properties.Resources.MainWindow_Title;
                TrigInFrame.Device = null;
                TrigOutFrame.Device = null;
                FreqCounterFrame.Device = null;
            }
        }

        private void DockingManager_OnActiveContentChanged(object sender, EventArgs e) {
            UpdateActiveFrame();
        }

        private void DockingManager_OnDocumentClosing(object sender, DocumentClosingEventArgs e) {
            var frame = e.Document.Content as ChannelFrame;
            if (frame != null) {
                // The dock's own close is cancelled, and the frame is removed from the bound
                // collection instead. Once every channel of that generator is disabled, the
                // generator itself is closed.
                e.Cancel = true;
                CloseChannelFrame(frame);
                if (frame.Channel.Generator.Channels.All(c => !c.Enabled)) {
                    App.CurrentApp.DeviceManager.CloseGenerator(frame.Channel.Generator);
                }
            }
            UpdateActiveFrame();
        }

        private void SaveDimensions() {
            // Any state other than Normal is saved as maximized. The stored position and size stay
            // those of the last normal window.
            if (WindowState != WindowState.Normal) {
                Settings.Default.MainWindow_Maximized = true;
            } else {
                Settings.Default.MainWindow_Maximized = false;
                Settings.Default.MainWindow_Top = Top;
                Settings.Default.MainWindow_Left = Left;
                Settings.Default.MainWindow_Width = Width;
                Settings.Default.MainWindow_Height = Height;
            }
            Settings.Default.Save();
        }

        private void MainWindow_OnClosing(object sender, CancelEventArgs e) {
            SaveDimensions();
            // Window bounds and the application config are both written when the window closes.
            App.CurrentApp.SaveConfig();
        }

        private void ToggleAnchorable(FrameworkElement content) {
            var anchorable = DockingManager.Layout.Descendents().OfType<LayoutAnchorable>()
                .FirstOrDefault(a => a.Content == content);
            if (anchorable != null) {
                // A pane that has been hidden is docked and shown again. If it has no earlier
                // container index, it is floated, and its floating bounds are copied to the
                // enclosing pane.
                if (anchorable.IsHidden) {
                    anchorable.Dock();
                    anchorable.Show();
                    if (anchorable.PreviousContainerIndex < 0) {
                        anchorable.Float();
                        var paneGroup = anchorable.FindParent<LayoutAnchorablePane>();
                        if (paneGroup != null) {
                            paneGroup.FloatingLeft = anchorable.FloatingLeft;
                            paneGroup.FloatingTop = anchorable.FloatingTop;
                            paneGroup.FloatingWidth = anchorable.FloatingWidth;
                            paneGroup.FloatingHeight = anchorable.FloatingHeight;
                        }
                    }
                } else if (anchorable.IsAutoHidden) {
                    anchorable.ToggleAutoHide();
                } else if (!anchorable.IsVisible && !anchorable.IsActive) {
                    anchorable.IsActive = true;
                } else {
                    anchorable.Hide();
                }
            } else {
                // The content is not yet in the layout, for example after a layout without it was
                // loaded. It is added as a non-closable pane in its own group at the root.
                var newAnchorable = new LayoutAnchorable {
                    CanClose = false,
                    Content = content
                };
                anchorable = newAnchorable;
                DockingManager.Layout.RootPanel.Children.Add(
                    new LayoutAnchorablePaneGroup(
                        new LayoutAnchorablePane(anchorable)));
                DockingManager.UpdateLayout();
            }
        }

        private void MenuItemFreqCounter_OnClick(object sender, RoutedEventArgs e) {
            ToggleAnchorable(FreqCounterFrame);
        }

        private void MenuItemImport_OnClick(object sender, RoutedEventArgs e) {
            App.BackgroundInvoke(() => {
                var dialog = new OpenFileDialog { Filter = "Config file|*.json" };
                bool? result = dialog.ShowDialog(this);
                // ShowDialog returns a nullable result, and only an explicit true loads the chosen
                // file.
                if (result != null && result.Value) {
                    App.CurrentApp.LoadConfig(dialog.FileName);
                }
            });
        }

        private void MenuItemExport_OnClick(object sender, RoutedEventArgs e) {
            App.BackgroundInvoke(() => {
                var dialog = new SaveFileDialog { Filter = "Config file|*.json" };
                bool? result = dialog.ShowDialog(this);
                // Only an explicit true from the dialog writes the config to the chosen path.
                if (result != null && result.Value) {
                    App.CurrentApp.SaveConfig(dialog.FileName);
                }
            });
        }
    }
}

// Stand-in for Xceed AvalonDock's DockingManager (Xceed.Wpf.AvalonDock): shows its LayoutRoot as a grid of panes
// with splitters; each pane is a tab control (documents with a close button, tool panes with an auto-hide
// button), auto-hidden tool panes become buttons above their pane, floating ones tool windows. Documents follow
// DocumentsSource. Every content gets a LayoutItem styled by LayoutItemContainerStyle, whose Title becomes the
// content's title.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock
{
    public class DocumentClosingEventArgs : CancelEventArgs
    {
        public DocumentClosingEventArgs(LayoutDocument document)
        {
            Document = document;
        }

        public LayoutDocument Document { get; }
    }

    /// <summary>
    /// Unlike AvalonDock, where DockingManager is a templated Control and Layout, DocumentsSource,
    /// ActiveContent and LayoutItemContainerStyle are dependency properties that accept bindings,
    /// this stub derives from FrameworkElement and keeps them as plain CLR properties. A XAML
    /// Binding on any of them therefore fails, and a change of the active content is reported only
    /// through ActiveContentChanged.
    /// </summary>
    [ContentProperty("Layout")]
    public class DockingManager : FrameworkElement
    {
        private readonly Grid _grid = new Grid();
        private readonly Dictionary<LayoutContent, LayoutItem> _items = new Dictionary<LayoutContent, LayoutItem>();
        private readonly Dictionary<LayoutContent, TabItem> _tabs = new Dictionary<LayoutContent, TabItem>();
        private readonly Dictionary<ILayoutContainer, TabControl> _paneTabs = new Dictionary<ILayoutContainer, TabControl>();
        private readonly Dictionary<LayoutContent, Window> _floating = new Dictionary<LayoutContent, Window>();
        private LayoutRoot _layout;
        private IEnumerable _documentsSource;
        private object _activeContent;
        private Style _itemStyle;
        private bool _redrawQueued;
        private bool _drawing;

        public DockingManager()
        {
            AddVisualChild(_grid);
            AddLogicalChild(_grid);
            Layout = new LayoutRoot();
        }

        public event EventHandler ActiveContentChanged;

        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        public LayoutRoot Layout
        {
            get => _layout;
            set
            {
                if (_layout != null)
                {
                    _layout.Updated -= LayoutOnUpdated;
                    _layout.Manager = null;
                }
                _layout = value ?? new LayoutRoot();
                _layout.Manager = this;
                _layout.Updated += LayoutOnUpdated;
                SyncDocuments();
                QueueRedraw();
            }
        }

        public Style LayoutItemContainerStyle
        {
            get => _itemStyle;
            set
            {
                _itemStyle = value;
                foreach (var item in _items.Values)
                    item.Style = value;
            }
        }

        public IEnumerable DocumentsSource
        {
            get => _documentsSource;
            set
            {
                if (_documentsSource is INotifyCollectionChanged oldSource)
                    oldSource.CollectionChanged -= DocumentsSourceOnCollectionChanged;
                _documentsSource = value;
                if (_documentsSource is INotifyCollectionChanged newSource)
                    newSource.CollectionChanged += DocumentsSourceOnCollectionChanged;
                SyncDocuments();
            }
        }

        /// <summary>The content of the active document or tool pane; setting it activates that content.</summary>
        public object ActiveContent
        {
            get => _activeContent;
            set
            {
                var content = Contents().FirstOrDefault(c => Equals(c.Content, value));
                if (content != null)
                    content.IsActive = true;
                else
                    SetActiveContent(value);
            }
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _grid;

        protected override Size MeasureOverride(Size constraint)
        {
            _grid.Measure(constraint);
            return _grid.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _grid.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        private IEnumerable<LayoutContent> Contents() => _layout.Descendents().OfType<LayoutContent>();

        private void LayoutOnUpdated(object sender, EventArgs e) => QueueRedraw();

        private void DocumentsSourceOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => SyncDocuments();

        /// <summary>Adds a document for each new item of DocumentsSource and removes those of items gone.</summary>
        private void SyncDocuments()
        {
            var items = _documentsSource?.Cast<object>().ToList() ?? new List<object>();
            foreach (var document in Contents().OfType<LayoutDocument>().Where(d => d.FromSource && !items.Contains(d.Content)).ToList())
            {
                document.Parent?.RemoveChild(document);
                if (document == _layout.LastFocusedDocument)
                    _layout.LastFocusedDocument = null;
                if (Equals(_activeContent, document.Content))
                    SetActiveContent(null);
            }
            foreach (var item in items)
            {
                var document = Contents().OfType<LayoutDocument>().FirstOrDefault(d => Equals(d.Content, item));
                if (document == null)
                {
                    var pane = _layout.Descendents().OfType<LayoutDocumentPane>().FirstOrDefault();
                    if (pane == null)
                    {
                        pane = new LayoutDocumentPane();
                        _layout.RootPanel.Children.Insert(0, pane);
                    }
                    document = new LayoutDocument { Content = item };
                    pane.Children.Add(document);
                    // A pane shows one of its documents: the first one added is selected.
                    if (!pane.Children.Any(c => c.IsSelected))
                        document.IsSelected = true;
                }
                document.FromSource = true;
                ItemOf(document);
            }
        }

        /// <summary>The styled item of a content; its Title, once set by the style, is the content's title.</summary>
        private LayoutItem ItemOf(LayoutContent content)
        {
            if (!_items.TryGetValue(content, out var item))
            {
                item = new LayoutItem(content);
                _items[content] = item;
                if (LayoutItemContainerStyle != null)
                    item.Style = LayoutItemContainerStyle;
            }
            return item;
        }

        private void QueueRedraw()
        {
            if (_redrawQueued || _drawing)
                return;
            _redrawQueued = true;
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(Redraw));
        }

        private void Redraw()
        {
            _redrawQueued = false;
            _drawing = true;
            try
            {
                foreach (var tabControl in _paneTabs.Values)
                {
                    tabControl.SelectionChanged -= TabControlOnSelectionChanged;
                    tabControl.Items.Clear();
                }
                foreach (var tab in _tabs.Values)
                    tab.Content = null;
                var contents = Contents().ToList();
                foreach (var pair in _floating.ToList())
                {
                    if (!(pair.Key is LayoutAnchorable a) || !contents.Contains(a) || !a.IsFloating || a.IsHidden)
                        CloseFloating(pair.Key);
                }
                foreach (var gone in _items.Keys.Except(contents).ToList())
                {
                    _items.Remove(gone);
                    _tabs.Remove(gone);
                }
                foreach (var gone in _paneTabs.Keys.Except(_layout.Descendents().OfType<ILayoutContainer>()).ToList())
                    _paneTabs.Remove(gone);
                // Every content gets its item now, so even a pane hidden from the start has its title.
                foreach (var content in contents)
                    ItemOf(content);
                _grid.Children.Clear();
                var view = _layout.RootPanel == null ? null : PanelView(_layout.RootPanel);
                if (view != null)
                    _grid.Children.Add(view);
            }
            finally
            {
                _drawing = false;
            }
        }

        private UIElement PanelView(ILayoutContainer panel)
        {
            bool horizontal = !(panel is LayoutPanel p) || p.Orientation == Orientation.Horizontal;
            if (panel is LayoutAnchorablePaneGroup)
                horizontal = false;
            var grid = new Grid();
            foreach (var child in panel.Children)
            {
                UIElement view;
                GridLength size;
                switch (child)
                {
                    case LayoutDocumentPane documents:
                        view = PaneView(documents);
                        size = new GridLength(1, GridUnitType.Star);
                        break;
                    case LayoutAnchorablePane tools:
                        view = PaneView(tools);
                        size = panel is LayoutAnchorablePaneGroup ? new GridLength(1, GridUnitType.Star) : horizontal ? tools.DockWidth : tools.DockHeight;
                        break;
                    case LayoutAnchorablePaneGroup group:
                        view = PanelView(group);
                        size = group.DockWidth;
                        break;
                    case ILayoutContainer inner:
                        view = PanelView(inner);
                        size = new GridLength(1, GridUnitType.Star);
                        break;
                    default:
                        continue;
                }
                if (view == null)
                    continue;
                if (grid.Children.Count > 0)
                    AddToGrid(grid, new GridSplitter
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        ResizeBehavior = GridResizeBehavior.PreviousAndNext,
                        Background = SystemColors.ControlBrush,
                    }, new GridLength(4), horizontal);
                AddToGrid(grid, view, size, horizontal);
            }
            return grid.Children.Count == 0 ? null : grid;
        }

        private static void AddToGrid(Grid grid, UIElement view, GridLength size, bool horizontal)
        {
            if (horizontal)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = size });
                Grid.SetColumn(view, grid.ColumnDefinitions.Count - 1);
            }
            else
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = size });
                Grid.SetRow(view, grid.RowDefinitions.Count - 1);
            }
            grid.Children.Add(view);
        }

        /// <summary>The pane's tabs, with the buttons of its auto-hidden tool panes above them; null when it shows nothing.</summary>
        private UIElement PaneView(ILayoutContainer pane)
        {
            if (!_paneTabs.TryGetValue(pane, out var tabControl))
            {
                tabControl = new TabControl { TabStripPlacement = pane is LayoutDocumentPane ? Dock.Top : Dock.Bottom };
                tabControl.GotKeyboardFocus += (sender, args) =>
                {
                    if ((sender as TabControl)?.SelectedItem is TabItem tab && tab.Tag is LayoutContent content)
                        content.IsActive = true;
                };
                _paneTabs[pane] = tabControl;
            }
            var strip = new WrapPanel();
            TabItem selected = null;
            foreach (var content in pane.Children.OfType<LayoutContent>())
            {
                if (content is LayoutAnchorable anchorable)
                {
                    if (anchorable.IsHidden)
                        continue;
                    if (anchorable.IsFloating)
                    {
                        ShowFloating(anchorable);
                        continue;
                    }
                    if (anchorable.IsAutoHidden)
                    {
                        var button = new Button { Margin = new Thickness(2), Padding = new Thickness(4, 0, 4, 0) };
                        button.SetBinding(ContentControl.ContentProperty, new Binding(nameof(LayoutItem.Title)) { Source = ItemOf(content) });
                        button.Click += (sender, args) => anchorable.ToggleAutoHide();
                        strip.Children.Add(button);
                        continue;
                    }
                }
                if (!_tabs.TryGetValue(content, out var tab))
                {
                    tab = new TabItem { Tag = content, Header = Header(content) };
                    _tabs[content] = tab;
                }
                tab.Content = content.Content;
                tabControl.Items.Add(tab);
                if (content.IsSelected)
                    selected = tab;
            }
            if (tabControl.Items.Count == 0 && strip.Children.Count == 0)
                return null;
            tabControl.SelectedItem = selected ?? (tabControl.Items.Count > 0 ? tabControl.Items[0] : null);
            if (tabControl.SelectedItem is TabItem first)
                ((LayoutContent)first.Tag).IsSelected = true;
            tabControl.SelectionChanged += TabControlOnSelectionChanged;
            if (strip.Children.Count == 0)
                return tabControl;
            var dock = new DockPanel();
            DockPanel.SetDock(strip, Dock.Top);
            dock.Children.Add(strip);
            if (tabControl.Items.Count > 0)
                dock.Children.Add(tabControl);
            return dock;
        }

        private object Header(LayoutContent content)
        {
            var header = new StackPanel { Orientation = Orientation.Horizontal };
            var title = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            title.SetBinding(TextBlock.TextProperty, new Binding(nameof(LayoutItem.Title)) { Source = ItemOf(content) });
            header.Children.Add(title);
            Button button = null;
            if (content is LayoutDocument document && document.CanClose)
            {
                button = new Button { Content = "×", ToolTip = "Close" };
                button.Click += (sender, args) => Close(document);
            }
            else if (content is LayoutAnchorable anchorable)
            {
                button = new Button { Content = "–", ToolTip = "Auto hide" };
                button.Click += (sender, args) => anchorable.ToggleAutoHide();
            }
            if (button != null)
            {
                button.Margin = new Thickness(6, 0, 0, 0);
                button.Padding = new Thickness(3, 0, 3, 0);
                button.Background = Brushes.Transparent;
                button.BorderThickness = new Thickness(0);
                header.Children.Add(button);
            }
            return header;
        }

        private void TabControlOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource != sender)
                return;
            if ((sender as TabControl)?.SelectedItem is TabItem tab && tab.Tag is LayoutContent content)
                content.IsActive = true;
        }

        /// <summary>Asks DocumentClosing; unless cancelled, the document leaves the layout and its item the source.</summary>
        private void Close(LayoutDocument document)
        {
            var args = new DocumentClosingEventArgs(document);
            DocumentClosing?.Invoke(this, args);
            if (args.Cancel)
                return;
            if (_documentsSource is IList list && list.Contains(document.Content) && !list.IsReadOnly)
                list.Remove(document.Content);
            document.Parent?.RemoveChild(document);
            if (Equals(_activeContent, document.Content))
                SetActiveContent(null);
        }

        /// <summary>Makes the content the active one: its tab is selected and ActiveContentChanged is raised.</summary>
        internal void Activate(LayoutContent content)
        {
            foreach (var other in Contents().Where(c => c != content))
                other.Deactivate();
            if (content is LayoutDocument document)
                _layout.LastFocusedDocument = document;
            if (_tabs.TryGetValue(content, out var tab) && tab.Parent is TabControl tabControl && tabControl.SelectedItem != tab)
                tabControl.SelectedItem = tab;
            if (_floating.TryGetValue(content, out var window))
                window.Activate();
            SetActiveContent(content.Content);
        }

        private void SetActiveContent(object content)
        {
            if (Equals(_activeContent, content))
                return;
            _activeContent = content;
            ActiveContentChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ShowFloating(LayoutAnchorable anchorable)
        {
            if (!_floating.TryGetValue(anchorable, out var window))
            {
                window = new Window
                {
                    WindowStyle = WindowStyle.ToolWindow,
                    ShowInTaskbar = false,
                    Left = anchorable.FloatingLeft,
                    Top = anchorable.FloatingTop,
                    Width = anchorable.FloatingWidth,
                    Height = anchorable.FloatingHeight,
                    Owner = Window.GetWindow(this),
                };
                window.SetBinding(Window.TitleProperty, new Binding(nameof(LayoutItem.Title)) { Source = ItemOf(anchorable) });
                window.Closed += (sender, args) =>
                {
                    // Closed by the user (not by a redraw): the tool pane is hidden, as its close button does.
                    if (_floating.Remove(anchorable))
                    {
                        window.Content = null;
                        anchorable.Hide();
                    }
                };
                _floating[anchorable] = window;
                window.Content = anchorable.Content;
                window.Show();
            }
            else
            {
                window.Content = anchorable.Content;
            }
        }

        private void CloseFloating(LayoutContent content)
        {
            if (!_floating.TryGetValue(content, out var window))
                return;
            _floating.Remove(content);
            content.FloatingLeft = window.Left;
            content.FloatingTop = window.Top;
            content.FloatingWidth = window.Width;
            content.FloatingHeight = window.Height;
            window.Content = null;
            window.Close();
        }
    }
}

namespace Xceed.Wpf.AvalonDock.Controls
{
    /// <summary>The view-side item of a layout content; its Title (usually bound by a style) is the content's title.</summary>
    public class LayoutItem : FrameworkElement
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(LayoutItem),
            new PropertyMetadata(null, (d, e) => ((LayoutItem)d).LayoutElement.Title = (string)e.NewValue));

        internal LayoutItem(LayoutContent content)
        {
            LayoutElement = content;
            DataContext = this;
            if (content.Title != null)
                Title = content.Title;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public LayoutContent LayoutElement { get; }

        public object Model => LayoutElement.Content;
    }
}

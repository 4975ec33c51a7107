// Stand-in for Xceed AvalonDock's layout model (Xceed.Wpf.AvalonDock.Layout): a root with one panel of panes; each
// change of the model raises LayoutRoot.Updated, from which the DockingManager redraws.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Xceed.Wpf.AvalonDock.Layout
{
    public interface ILayoutElement
    {
        ILayoutContainer Parent { get; }
        LayoutRoot Root { get; }
    }

    public interface ILayoutContainer : ILayoutElement
    {
        IEnumerable<ILayoutElement> Children { get; }
        void RemoveChild(ILayoutElement element);
    }

    public interface ILayoutPanelElement : ILayoutElement
    {
    }

    /// <summary>
    /// Unlike AvalonDock, whose layout elements derive from DependencyObject and raise
    /// PropertyChanged, the elements of this stub raise no property notifications; changes are
    /// reported only through LayoutRoot.Updated.
    /// </summary>
    public abstract class LayoutElement : ILayoutElement
    {
        public ILayoutContainer Parent { get; internal set; }

        public virtual LayoutRoot Root => Parent?.Root;

        /// <summary>Tells the root that the layout changed.</summary>
        protected void OnChanged() => Root?.RaiseUpdated();
    }

    public abstract class LayoutGroup<T> : LayoutElement, ILayoutContainer where T : LayoutElement
    {
        protected LayoutGroup()
        {
            Children.CollectionChanged += (sender, args) =>
            {
                foreach (var child in args.NewItems?.Cast<T>() ?? Enumerable.Empty<T>())
                    child.Parent = this;
                foreach (var child in args.OldItems?.Cast<T>() ?? Enumerable.Empty<T>())
                    if (child.Parent == this && !Children.Contains(child))
                        child.Parent = null;
                OnChanged();
            };
        }

        public ObservableCollection<T> Children { get; } = new ObservableCollection<T>();

        IEnumerable<ILayoutElement> ILayoutContainer.Children => Children;

        public void RemoveChild(ILayoutElement element) => Children.Remove((T)element);
    }

    [ContentProperty("RootPanel")]
    public class LayoutRoot : LayoutElement, ILayoutContainer
    {
        private LayoutPanel _rootPanel;
        private LayoutDocument _lastFocusedDocument;

        public LayoutRoot()
        {
            RootPanel = new LayoutPanel();
        }

        public event EventHandler Updated;

        public override LayoutRoot Root => this;

        /// <summary>The manager that shows this layout.</summary>
        internal DockingManager Manager { get; set; }

        public LayoutPanel RootPanel
        {
            get => _rootPanel;
            set
            {
                if (_rootPanel != null)
                    _rootPanel.Parent = null;
                _rootPanel = value;
                if (_rootPanel != null)
                    _rootPanel.Parent = this;
                RaiseUpdated();
            }
        }

        public LayoutDocument LastFocusedDocument
        {
            get => _lastFocusedDocument?.Root == this ? _lastFocusedDocument : null;
            internal set => _lastFocusedDocument = value;
        }

        public IEnumerable<ILayoutElement> Children => new ILayoutElement[] { RootPanel };

        public void RemoveChild(ILayoutElement element)
        {
            if (element == RootPanel)
                RootPanel = null;
        }

        internal void RaiseUpdated() => Updated?.Invoke(this, EventArgs.Empty);
    }

    [ContentProperty("Children")]
    public class LayoutPanel : LayoutGroup<LayoutElement>, ILayoutPanelElement
    {
        private Orientation _orientation;

        public Orientation Orientation
        {
            get => _orientation;
            set { _orientation = value; OnChanged(); }
        }
    }

    [ContentProperty("Children")]
    public class LayoutDocumentPane : LayoutGroup<LayoutContent>, ILayoutPanelElement
    {
    }

    [ContentProperty("Children")]
    public class LayoutAnchorablePane : LayoutGroup<LayoutAnchorable>, ILayoutPanelElement
    {
        public LayoutAnchorablePane()
        {
        }

        public LayoutAnchorablePane(LayoutAnchorable anchorable)
        {
            Children.Add(anchorable);
        }

        /// <summary>
        /// This stub defaults DockWidth and DockHeight to 200 pixels, unlike AvalonDock, where a
        /// pane's dock sizes default to one star.
        /// </summary>
        public GridLength DockWidth { get; set; } = new GridLength(200);
        public GridLength DockHeight { get; set; } = new GridLength(200);
        public double FloatingLeft { get; set; }
        public double FloatingTop { get; set; }
        public double FloatingWidth { get; set; }
        public double FloatingHeight { get; set; }
    }

    [ContentProperty("Children")]
    public class LayoutAnchorablePaneGroup : LayoutGroup<LayoutAnchorablePane>, ILayoutPanelElement
    {
        public LayoutAnchorablePaneGroup()
        {
        }

        public LayoutAnchorablePaneGroup(LayoutAnchorablePane pane)
        {
            Children.Add(pane);
        }

        public GridLength DockWidth { get; set; } = new GridLength(200);
    }

    [ContentProperty("Content")]
    public abstract class LayoutContent : LayoutElement
    {
        private string _title;
        private object _content;
        private bool _isSelected;
        private bool _isActive;

        public string Title
        {
            get => _title;
            set { _title = value; OnChanged(); }
        }

        public object Content
        {
            get => _content;
            set { _content = value; OnChanged(); }
        }

        /// <summary>Selection is view state: the manager's tabs follow it without a redraw.</summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                if (value && Parent != null)
                    foreach (var other in Parent.Children.OfType<LayoutContent>().Where(c => c != this))
                        other._isSelected = false;
            }
        }

        /// <summary>The active content is the one the manager reports; activating selects it in its pane.</summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (_isActive == value)
                    return;
                _isActive = value;
                if (value)
                {
                    IsSelected = true;
                    Root?.Manager?.Activate(this);
                }
            }
        }

        internal void Deactivate() => _isActive = false;

        public bool CanClose { get; set; } = true;
        public double FloatingLeft { get; set; } = 100;
        public double FloatingTop { get; set; } = 100;
        public double FloatingWidth { get; set; } = 300;
        public double FloatingHeight { get; set; } = 300;
    }

    public class LayoutDocument : LayoutContent
    {
        /// <summary>Made for an item of the manager's DocumentsSource, and removed with it.</summary>
        internal bool FromSource { get; set; }
    }

    public class LayoutAnchorable : LayoutContent
    {
        private bool _isHidden;
        private bool _isAutoHidden;
        private bool _isFloating;

        public bool IsHidden => _isHidden;

        public bool IsAutoHidden => _isAutoHidden;

        public bool IsFloating => _isFloating;

        /// <summary>Shown and not hidden away: docked in a pane or floating.</summary>
        public bool IsVisible => !_isHidden && Parent != null;

        /// <summary>Place in its pane it had when it was hidden; -1 when it has no pane.</summary>
        public int PreviousContainerIndex => Parent == null ? -1 : Parent.Children.ToList().IndexOf(this);

        /// <summary>
        /// In this stub Hide, Show, Dock, Float and ToggleAutoHide only set flags and leave the
        /// anchorable in its pane. AvalonDock instead moves it into the root's hidden list, a
        /// floating window or a side anchor group.
        /// </summary>
        public void Hide()
        {
            _isHidden = true;
            Deactivate();
            OnChanged();
        }

        public void Show()
        {
            _isHidden = false;
            OnChanged();
        }

        public void Dock()
        {
            _isFloating = false;
            _isAutoHidden = false;
            OnChanged();
        }

        public void Float()
        {
            _isHidden = false;
            _isFloating = true;
            OnChanged();
        }

        public void ToggleAutoHide()
        {
            _isAutoHidden = !_isAutoHidden;
            OnChanged();
        }

        internal void Restore(bool hidden, bool autoHidden, bool floating)
        {
            _isHidden = hidden;
            _isAutoHidden = autoHidden;
            _isFloating = floating;
        }
    }

    public static class Extensions
    {
        public static IEnumerable<ILayoutElement> Descendents(this ILayoutElement element)
        {
            if (!(element is ILayoutContainer container))
                yield break;
            foreach (var child in container.Children.Where(c => c != null))
            {
                yield return child;
                foreach (var descendent in child.Descendents())
                    yield return descendent;
            }
        }

        public static T FindParent<T>(this ILayoutElement element)
        {
            var parent = element.Parent;
            while (parent != null && !(parent is T))
                parent = parent.Parent;
            return parent is T found ? found : default(T);
        }
    }
}

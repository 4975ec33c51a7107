// Stand-in for a DockPanelSuite theme with the 2.x built-in look. DockPanelSuite 3.x draws nothing until a theme is
// set and its theme packages are not served here. This ThemeBase gives every DockPanel tabbed pane strips, tool window
// captions with close and auto-hide buttons, the auto-hide strip and window, splitters, the drag outline and the dock
// indicators, all painted with the colours of its Skin (the 2.x DockPanelSkin, which 3.x keeps on the theme).
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace DockPanelSuiteTheme
{
    /// <summary>
    /// The 2.x look. Set it on a DockPanel before any content is shown; its Skin may be replaced or edited at any time
    /// (repaint the panel afterwards).
    /// </summary>
    public class ClassicTheme : ThemeBase
    {
        public ClassicTheme()
        {
            base.Skin = CreateDefaultSkin();
            Measures.SplitterSize = 4;
            ShowAutoHideContentOnHover = true;

            Factories factories = new Factories();
            Extender.DockPaneStripFactory = factories;
            Extender.DockPaneCaptionFactory = factories;
            Extender.AutoHideStripFactory = factories;
            Extender.AutoHideWindowFactory = factories;
            Extender.DockWindowFactory = factories;
            Extender.DockPaneSplitterControlFactory = factories;
            Extender.WindowSplitterControlFactory = factories;
            Extender.DockOutlineFactory = factories;
            Extender.DockIndicatorFactory = factories;
            Extender.PaneIndicatorFactory = factories;
            Extender.PanelIndicatorFactory = factories;
        }

        /// <summary>
        /// The colours and fonts every part is drawn with. Settable here, as DockPanel.Skin was in 2.x.
        /// </summary>
        public new DockPanelSkin Skin
        {
            get { return base.Skin; }
            set { base.Skin = value; }
        }

        /// <summary>
        /// The 2.x DocumentStyle.DockingSdi, which 3.x dropped: documents are docked as with DockingWindow, but a
        /// document pane that holds a single document shows no tab strip.
        /// </summary>
        public bool DockingSdi { get; set; }

        /// <summary>The skin 2.x gave a new DockPanel.</summary>
        public static DockPanelSkin CreateDefaultSkin()
        {
            DockPanelSkin skin = new DockPanelSkin();

            AutoHideStripSkin autoHide = skin.AutoHideStripSkin;
            SetGradient(autoHide.DockStripGradient, SystemColors.ControlLight, SystemColors.ControlLight);
            SetGradient(autoHide.TabGradient, SystemColors.Control, SystemColors.Control);
            autoHide.TabGradient.TextColor = SystemColors.ControlDarkDark;
            autoHide.TextFont = SystemFonts.MenuFont;

            DockPaneStripGradient document = skin.DockPaneStripSkin.DocumentGradient;
            SetGradient(document.DockStripGradient, SystemColors.Control, SystemColors.Control);
            SetGradient(document.ActiveTabGradient, SystemColors.ControlLightLight, SystemColors.ControlLightLight);
            document.ActiveTabGradient.TextColor = SystemColors.ControlText;
            SetGradient(document.InactiveTabGradient, SystemColors.ControlLight, SystemColors.ControlLight);
            document.InactiveTabGradient.TextColor = SystemColors.ControlText;

            DockPaneStripToolWindowGradient tool = skin.DockPaneStripSkin.ToolWindowGradient;
            SetGradient(tool.DockStripGradient, SystemColors.ControlLight, SystemColors.ControlLight);
            SetGradient(tool.ActiveTabGradient, SystemColors.Control, SystemColors.Control);
            tool.ActiveTabGradient.TextColor = SystemColors.ControlText;
            SetGradient(tool.InactiveTabGradient, Color.Transparent, Color.Transparent);
            tool.InactiveTabGradient.TextColor = SystemColors.ControlDarkDark;
            SetGradient(tool.ActiveCaptionGradient, SystemColors.GradientActiveCaption, SystemColors.ActiveCaption);
            tool.ActiveCaptionGradient.LinearGradientMode = LinearGradientMode.Vertical;
            tool.ActiveCaptionGradient.TextColor = SystemColors.ActiveCaptionText;
            SetGradient(tool.InactiveCaptionGradient, SystemColors.GradientInactiveCaption, SystemColors.GradientInactiveCaption);
            tool.InactiveCaptionGradient.LinearGradientMode = LinearGradientMode.Vertical;
            tool.InactiveCaptionGradient.TextColor = SystemColors.ControlText;

            skin.DockPaneStripSkin.TextFont = SystemFonts.MenuFont;
            return skin;
        }

        private static void SetGradient(DockPanelGradient gradient, Color start, Color end)
        {
            gradient.StartColor = start;
            gradient.EndColor = end;
        }

        private sealed class Factories :
            DockPanelExtender.IDockPaneStripFactory,
            DockPanelExtender.IDockPaneCaptionFactory,
            DockPanelExtender.IAutoHideStripFactory,
            DockPanelExtender.IAutoHideWindowFactory,
            DockPanelExtender.IDockWindowFactory,
            DockPanelExtender.IDockPaneSplitterControlFactory,
            DockPanelExtender.IWindowSplitterControlFactory,
            DockPanelExtender.IDockOutlineFactory,
            DockPanelExtender.IDockIndicatorFactory,
            DockPanelExtender.IPaneIndicatorFactory,
            DockPanelExtender.IPanelIndicatorFactory
        {
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane)
            {
                return new ClassicDockPaneStrip(pane);
            }

            public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane)
            {
                return new ClassicDockPaneCaption(pane);
            }

            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel)
            {
                return new ClassicAutoHideStrip(panel);
            }

            public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel)
            {
                return new ClassicAutoHideWindow(panel);
            }

            public DockWindow CreateDockWindow(DockPanel dockPanel, DockState dockState)
            {
                return new ClassicDockWindow(dockPanel, dockState);
            }

            public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane)
            {
                return new ClassicPaneSplitter(pane);
            }

            public SplitterBase CreateSplitterControl(ISplitterHost host)
            {
                return new ClassicWindowSplitter(host);
            }

            public DockOutlineBase CreateDockOutline()
            {
                return new ClassicDockOutline();
            }

            public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler dockDragHandler)
            {
                return new DockPanel.DockDragHandler.DockIndicator(dockDragHandler);
            }

            public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme)
            {
                return new ClassicPaneIndicator();
            }

            public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme)
            {
                return new ClassicPanelIndicator(style);
            }
        }
    }
}

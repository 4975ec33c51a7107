/*
 * Describes the dock panel's look as a tree of theme nodes keyed by slash paths, supplies English
 * and Russian labels for the same paths, and turns a theme into a classic-style skin for a
 * DockPanel. CreateDefaultTheme builds the default nodes from system colors, ThemeLocalization
 * holds their display names in a cached static tree, and ApplyTheme reads the nodes back by the
 * same keys and copies their colors and font into a fresh DockPanelSkin. The three members share
 * only these key strings, so a key renamed in one place must be renamed in the others.
 */
using BrireDex.Theme;
using WeifenLuo.WinFormsUI.Docking;

namespace MeterFramework.Gui
{
    public class DockPanelTheme
    {
        /// <summary>
        /// Cached localization tree, null until ThemeLocalization is first read.
        /// </summary>
        private static ThemeLocalization _themeLocalization;

        /// <summary>
        /// Returns a new theme on each call, so a caller can edit it without changing later
        /// defaults. Nested entries use "Group/Name" paths; Font alone is added with Add rather
        /// than AddByPath, and ApplyTheme reads it back with Node.
        /// </summary>
        public static ThemeV3 CreateDefaultTheme()
        {
            ThemeV3 theme = new ThemeV3();

            // BackColor fills the dock strips and the panel's dock area; SplitterColor becomes the
            // panel's own BackColor in ApplyTheme unless a background image is set.
            theme.AddByPath("BackColor", new ThemeColorV3(System.Drawing.SystemColors.Window));
            theme.AddByPath("SplitterColor", new ThemeColorV3(System.Drawing.SystemColors.InactiveBorder));

            theme.Add("Font", new ThemeFontV3("Microsoft Sans Serif", 9f));

            theme.AddByPath("Tab/BackColor", new ThemeColorV3(System.Drawing.SystemColors.Control));
            theme.AddByPath("Tab/ForeColor", new ThemeColorV3(System.Drawing.SystemColors.ControlText));

            theme.AddByPath("ActiveTab/BackColor", new ThemeColorV3(System.Drawing.SystemColors.Control));
            theme.AddByPath("ActiveTab/ForeColor", new ThemeColorV3(System.Drawing.SystemColors.ControlText));

            // Captions have two back colors because ApplyTheme paints them as a vertical gradient
            // from BackColor1 to BackColor2.
            theme.AddByPath("Caption/BackColor1", new ThemeColorV3(System.Drawing.SystemColors.ControlLight));
            theme.AddByPath("Caption/BackColor2", new ThemeColorV3(System.Drawing.SystemColors.InactiveCaption));
            theme.AddByPath("Caption/ForeColor", new ThemeColorV3(System.Drawing.SystemColors.InactiveCaptionText));

            theme.AddByPath("ActiveCaption/BackColor1", new ThemeColorV3(System.Drawing.SystemColors.ControlLight));
            theme.AddByPath("ActiveCaption/BackColor2", new ThemeColorV3(System.Drawing.SystemColors.ActiveCaption));
            theme.AddByPath("ActiveCaption/ForeColor", new ThemeColorV3(System.Drawing.SystemColors.ActiveCaptionText));

            return theme;
        }

        /// <summary>
        /// Built on first access and cached, so later reads return the same instance. Besides one
        /// entry per theme key, it holds group entries such as Tab and Caption that carry only a
        /// label for the group.
        /// </summary>
        public static ThemeLocalization ThemeLocalization
        {
            get
            {
                if (_themeLocalization == null)
                {
                    _themeLocalization = new ThemeLocalization();

                    _themeLocalization.AddByPath("BackColor", new ThemeLocalization("en", "Back color", "ru", "Цвет фона"));
                    _themeLocalization.AddByPath("SplitterColor", new ThemeLocalization("en", "Text color", "ru", "Цвет разделителя"));

                    _themeLocalization.Add("Font", new ThemeLocalization("en", "Font", "ru", "Шрифт"));

                    _themeLocalization.AddByPath("Tab", new ThemeLocalization("en", "Tab", "ru", "Закладка"));
                    _themeLocalization.AddByPath("Tab/BackColor", new ThemeLocalization("en", "Back color", "ru", "Цвет фона"));
                    _themeLocalization.AddByPath("Tab/ForeColor", new ThemeLocalization("en", "Text color", "ru", "Цвет текста"));

                    _themeLocalization.AddByPath("ActiveTab", new ThemeLocalization("en", "Active tab", "ru", "Активная закладка"));
                    _themeLocalization.AddByPath("ActiveTab/BackColor", new ThemeLocalization("en", "Back color", "ru", "Цвет фона"));
                    _themeLocalization.AddByPath("ActiveTab/ForeColor", new ThemeLocalization("en", "Text color", "ru", "Цвет текста"));

                    _themeLocalization.AddByPath("Caption", new ThemeLocalization("en", "Caption", "ru", "Заголовок"));
                    _themeLocalization.AddByPath("Caption/BackColor1", new ThemeLocalization("en", "Main color", "ru", "Основной цвет"));
                    _themeLocalization.AddByPath("Caption/BackColor2", new ThemeLocalization("en", "Additional color", "ru", "Дополнительный цвет"));
                    _themeLocalization.AddByPath("Caption/ForeColor", new ThemeLocalization("en", "Text color", "ru", "Цвет текста"));

                    _themeLocalization.AddByPath("ActiveCaption", new ThemeLocalization("en", "Active сaption", "ru", "Активный заголовок"));
                    _themeLocalization.AddByPath("ActiveCaption/BackColor1", new ThemeLocalization("en", "Main color", "ru", "Основной цвет"));
                    _themeLocalization.AddByPath("ActiveCaption/BackColor2", new ThemeLocalization("en", "Additional color", "ru", "Дополнительный цвет"));
                    _themeLocalization.AddByPath("ActiveCaption/ForeColor", new ThemeLocalization("en", "Text color", "ru", "Цвет текста"));
                }

                return _themeLocalization;
            }
        }

        /// <summary>
        /// Builds a new skin from the theme and installs it on dockPanel. It reads every key that
        /// CreateDefaultTheme writes, so a theme passed in is expected to hold all of them.
        /// </summary>
        public static void ApplyTheme(DockPanel dockPanel, ThemeV3 theme)
        {
            // The font is created once here and later shared by the auto-hide and pane strips.
            System.Drawing.Font recommendedFont = theme.Node<ThemeFontV3>("Font").Descriptor.Create();
            System.Drawing.Color recommendedColor;

            recommendedColor = theme.Node<ThemeColorV3>("BackColor").Color;
            // With a background image set, the panel's BackColor and DockBackColor are left
            // unchanged; the strip gradients below are themed either way.
            if (dockPanel.BackgroundImage == null)
            {
                dockPanel.BackColor = theme.Node<ThemeColorV3>("SplitterColor").Color;
                dockPanel.DockBackColor = recommendedColor;
            }

            // The new skin replaces the panel's current one as a whole, so any part not set below
            // keeps the value a new DockPanelSkin starts with.
            DockPanelSkin dockPanelSkin = new DockPanelSkin();

            // Strip backgrounds get a flat fill: each gradient starts and ends on the same
            // BackColor.
            dockPanelSkin.AutoHideStripSkin.DockStripGradient.StartColor = recommendedColor;
            dockPanelSkin.AutoHideStripSkin.DockStripGradient.EndColor = recommendedColor;

            dockPanelSkin.DockPaneStripSkin.ToolWindowGradient.DockStripGradient.StartColor = recommendedColor;
            dockPanelSkin.DockPaneStripSkin.ToolWindowGradient.DockStripGradient.EndColor = recommendedColor;

            dockPanelSkin.DockPaneStripSkin.DocumentGradient.DockStripGradient.StartColor = recommendedColor;
            dockPanelSkin.DockPaneStripSkin.DocumentGradient.DockStripGradient.EndColor = recommendedColor;

            // recommendedColor and txtcolor are reused by each group below; each block reads its
            // pair just before using it, so moving a block ahead of its reads would paint it with
            // the previous group's colors.
            recommendedColor = theme.NodeByPath<ThemeColorV3>("Tab/BackColor").Color;
            System.Drawing.Color txtcolor = theme.NodeByPath<ThemeColorV3>("Tab/ForeColor").Color;

            // Tab colors cover auto-hide tabs and the inactive tabs of both document and
            // tool-window strips.
            dockPanelSkin.AutoHideStripSkin.TabGradient.StartColor = recommendedColor;
            dockPanelSkin.AutoHideStripSkin.TabGradient.EndColor = recommendedColor;
            dockPanelSkin.AutoHideStripSkin.TabGradient.TextColor = txtcolor;

            dockPanelSkin.DockPaneStripSkin.DocumentGradient.InactiveTabGradient.StartColor = recommendedColor;
            dockPanelSkin.DockPaneStripSkin.DocumentGradient.InactiveTabGradient.EndColor = recommendedColor;
            dockPanelSkin.DockPaneStripSkin.DocumentGradient.InactiveTabGradient.TextColor = txtcolor;

            dockPanelSkin.DockPaneStripSkin.ToolWindowGradient.InactiveTabGradient.StartColor = recommendedColor;
            dockPanelSkin.DockPaneStripSkin.ToolWindowGradient.InactiveTabGradient.EndColor = recommendedColor;
            dockPanelSkin.DockPaneStripSkin.ToolWindowGradient.InactiveTabGradient.TextColor = txtcolor;

            // ActiveTab colors reach only the active tabs of document and tool-window strips;
            // auto-hide tabs have no active variant here.
            recommendedColor = theme.NodeByPath<ThemeColorV3>("ActiveTab/BackColor").Color;
            txtcolor = theme.NodeByPath<ThemeColorV3>("ActiveTab/ForeColor").Color;

            dockPanelSkin.DockPaneStripSkin.DocumentGradient.ActiveTabGradient.StartColor = recommendedColor;
            dockPanelSkin.DockPaneStripSkin.DocumentGradient.ActiveTabGradient.EndColor = recommendedColor;
            dockPanelSkin.DockPaneStripSkin.DocumentGradient.ActiveTabGradient.TextColor = txtcolor;

            dockPanelSkin.DockPaneStripSkin.ToolWindowGradient.ActiveTabGradient.StartColor = recommendedColor;
            dockPanelSkin.DockPaneStripSkin.ToolWindowGradient.ActiveTabGradient.EndColor = recommendedColor;
            dockPanelSkin.DockPaneStripSkin.ToolWindowGradient.ActiveTabGradient.TextColor = txtcolor;

            // Captions are styled for tool windows only; txtcolor1 carries the second background
            // color here, not a text color.
            recommendedColor = theme.NodeByPath<ThemeColorV3>("Caption/BackColor1").Color;
            System.Drawing.Color txtcolor1 = theme.NodeByPath<ThemeColorV3>("Caption/BackColor2").Color;
            txtcolor = theme.NodeByPath<ThemeColorV3>("Caption/ForeColor").Color;

            dockPanelSkin.DockPaneStripSkin.ToolWindowGradient.InactiveCaptionGradient.StartColor = recommendedColor;
            dockPanelSkin.DockPaneStripSkin.ToolWindowGradient.InactiveCaptionGradient.EndColor = txtcolor1;
            // Vertical mode runs top to bottom, so with the default theme an inactive caption
            // shades from ControlLight down to InactiveCaption.
            dockPanelSkin.DockPaneStripSkin.ToolWindowGradient.InactiveCaptionGradient.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            dockPanelSkin.DockPaneStripSkin.ToolWindowGradient.InactiveCaptionGradient.TextColor = txtcolor;

            recommendedColor = theme.NodeByPath<ThemeColorV3>("ActiveCaption/BackColor1").Color;
            txtcolor1 = theme.NodeByPath<ThemeColorV3>("ActiveCaption/BackColor2").Color;
            txtcolor = theme.NodeByPath<ThemeColorV3>("ActiveCaption/ForeColor").Color;

            dockPanelSkin.DockPaneStripSkin.ToolWindowGradient.ActiveCaptionGradient.StartColor = recommendedColor;
            dockPanelSkin.DockPaneStripSkin.ToolWindowGradient.ActiveCaptionGradient.EndColor = txtcolor1;
            dockPanelSkin.DockPaneStripSkin.ToolWindowGradient.ActiveCaptionGradient.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            dockPanelSkin.DockPaneStripSkin.ToolWindowGradient.ActiveCaptionGradient.TextColor = txtcolor;

            // The statement after this casts dockPanel.Theme to ClassicTheme, which throws
            // InvalidCastException if the panel uses any other theme type.
            dockPanelSkin.AutoHideStripSkin.TextFont = recommendedFont;
            dockPanelSkin.DockPaneStripSkin.TextFont = recommendedFont;

            ((DockPanelSuiteTheme.ClassicTheme)dockPanel.Theme).Skin = dockPanelSkin;
            // Repaints the panel so the new skin shows at once.
            dockPanel.Refresh();
        }
    }
}

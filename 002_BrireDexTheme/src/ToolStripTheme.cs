/*
 * Supplies Windows Forms tool strips, menus and status strips with a color table whose colors come
 * either from the stock professional table or from values stored on the object, and builds such
 * tables from a path-keyed theme. The constructor copies each stock ProfessionalColorTable color
 * into a matching Custom* property. Each override then returns the stock base color when
 * UseSystemColors is true, and the Custom* value otherwise. SaveToXmlFile and LoadFromXmlFile
 * round-trip the table through an XML file under a ToolbarColors node. For theme editing,
 * CreateDefaultTheme builds the tree of named colors, ThemeLocalization labels that tree in
 * English and Russian, and ApplyTheme turns a theme into a fresh table and installs it as the
 * renderer that ToolStripManager hands out.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;
using ValreNor;
using ValreNor.Xml;

namespace BrireDex.Theme
{
    /// <summary>
    /// Цветовая схема элементов интерфейса на панели инструментов
    /// </summary>
    public class ToolStripTheme : ProfessionalColorTable
    {
        /// <summary>
        /// Fills each Custom* value from the base class getters, so a new table, with
        /// UseSystemColors left false, paints like the stock professional table. The reads go
        /// through base rather than through this class's overrides, because the overrides return
        /// the Custom* properties, which are still Color.Empty at this point; reading them would
        /// copy empty colors. The values are a snapshot taken now, so a later change of system
        /// colors or visual style does not reach them while the custom values are in use.
        /// ApplyTheme, and LoadFromXmlFile when its node is missing, start from this state.
        /// </summary>
        public ToolStripTheme()
        {
            // ArrowColor-like and fore colors have no counterpart in ProfessionalColorTable, so no
            // override in this class reads CustomArrayColor or CustomForeColor; they start at the
            // control text color and are only stored and serialized here. ApplyTheme overwrites
            // both from the theme's ArrayColor and ForeColor entries.
            CustomArrayColor = SystemColors.ControlText;
            CustomForeColor = SystemColors.ControlText;
            // The content panel pair is never written by ApplyTheme, so a themed table keeps the
            // values captured here for it.
            CustomToolStripContentPanelGradientBegin = base.ToolStripContentPanelGradientBegin;
            CustomToolStripContentPanelGradientEnd = base.ToolStripContentPanelGradientBegin;
            CustomToolStripPanelGradientBegin = base.ToolStripPanelGradientBegin;
            CustomToolStripPanelGradientEnd = base.ToolStripPanelGradientEnd;
            // ApplyTheme later replaces all three toolbar stops; Begin and End both come from
            // Toolbar/AddColor, and Middle comes from Toolbar/MainColor.
            CustomToolStripGradientBegin = base.ToolStripGradientBegin;
            CustomToolStripGradientMiddle = base.ToolStripGradientMiddle;
            CustomToolStripGradientEnd = base.ToolStripGradientEnd;
            // The checked-button gradient, all pressed-button colors, the three check backgrounds,
            // the revealed image margin, the rafting container and the status strip stay at these
            // snapshot values after ApplyTheme, because it does not map any theme entry to them.
            CustomButtonCheckedGradientBegin = base.ButtonCheckedGradientBegin;
            CustomButtonCheckedGradientEnd = base.ButtonCheckedGradientEnd;
            CustomButtonCheckedGradientMiddle = base.ButtonCheckedGradientMiddle;
            CustomButtonCheckedHighlight = base.ButtonCheckedHighlight;
            CustomButtonCheckedHighlightBorder = base.ButtonCheckedHighlightBorder;
            CustomButtonPressedBorder = base.ButtonPressedBorder;
            CustomButtonPressedGradientBegin = base.ButtonPressedGradientBegin;
            CustomButtonPressedGradientEnd = base.ButtonPressedGradientEnd;
            CustomButtonPressedGradientMiddle = base.ButtonPressedGradientMiddle;
            CustomButtonPressedHighlight = base.ButtonPressedHighlight;
            CustomButtonPressedHighlightBorder = base.ButtonPressedHighlightBorder;
            CustomButtonSelectedBorder = base.ButtonSelectedBorder;
            CustomButtonSelectedGradientBegin = base.ButtonSelectedGradientBegin;
            CustomButtonSelectedGradientEnd = base.ButtonSelectedGradientEnd;
            CustomButtonSelectedGradientMiddle = base.ButtonSelectedGradientMiddle;
            CustomButtonSelectedHighlight = base.ButtonSelectedHighlight;
            CustomButtonSelectedHighlightBorder = base.ButtonSelectedHighlightBorder;
            CustomCheckBackground = base.CheckBackground;
            CustomCheckPressedBackground = base.CheckPressedBackground;
            CustomCheckSelectedBackground = base.CheckSelectedBackground;
            CustomGripDark = base.GripDark;
            CustomGripLight = base.GripLight;
            CustomImageMarginGradientBegin = base.ImageMarginGradientBegin;
            CustomImageMarginGradientEnd = base.ImageMarginGradientEnd;
            CustomImageMarginGradientMiddle = base.ImageMarginGradientMiddle;
            CustomImageMarginRevealedGradientBegin = base.ImageMarginRevealedGradientBegin;
            CustomImageMarginRevealedGradientEnd = base.ImageMarginRevealedGradientEnd;
            CustomImageMarginRevealedGradientMiddle = base.ImageMarginRevealedGradientMiddle;
            CustomMenuBorder = base.MenuBorder;
            CustomMenuItemBorder = base.MenuItemBorder;
            CustomMenuItemPressedGradientBegin = base.MenuItemPressedGradientBegin;
            CustomMenuItemPressedGradientEnd = base.MenuItemPressedGradientEnd;
            CustomMenuItemPressedGradientMiddle = base.MenuItemPressedGradientMiddle;
            CustomMenuItemSelected = base.MenuItemSelected;
            CustomMenuItemSelectedGradientBegin = base.MenuItemSelectedGradientBegin;
            CustomMenuItemSelectedGradientEnd = base.MenuItemSelectedGradientEnd;
            CustomMenuStripGradientBegin = base.MenuStripGradientBegin;
            CustomMenuStripGradientEnd = base.MenuStripGradientEnd;
            CustomOverflowButtonGradientBegin = base.OverflowButtonGradientBegin;
            CustomOverflowButtonGradientEnd = base.OverflowButtonGradientEnd;
            CustomOverflowButtonGradientMiddle = base.OverflowButtonGradientMiddle;
            CustomRaftingContainerGradientBegin = base.RaftingContainerGradientBegin;
            CustomRaftingContainerGradientEnd = base.RaftingContainerGradientEnd;
            CustomSeparatorDark = base.SeparatorDark;
            CustomSeparatorLight = base.SeparatorLight;
            CustomStatusStripGradientBegin = base.StatusStripGradientBegin;
            CustomStatusStripGradientEnd = base.StatusStripGradientEnd;
            CustomToolStripBorder = base.ToolStripBorder;
            CustomToolStripDropDownBackground = base.ToolStripDropDownBackground;
        }

        /// <summary>
        /// The Type argument names XmlColor as the type the serializer uses for this element.
        /// System.Drawing.Color exposes its channels only through read-only properties, so
        /// XmlSerializer could not round-trip it as a plain Color. The same attribute sits on every
        /// Custom* property below, which is what lets SaveToXmlFile and LoadFromXmlFile carry the
        /// colors.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomArrayColor { get; set; }

        /// <summary>
        /// Set by ApplyTheme from the theme's ForeColor entry, which is SystemColors.ControlText in
        /// the default theme.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomForeColor { get; set; }

        /// <summary>
        /// Backing value for the content panel gradient start. ApplyTheme does not assign it, so in
        /// a themed table it holds the constructor's snapshot.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomToolStripContentPanelGradientBegin { get; set; }

        /// <summary>
        /// Измененный цвет начала градиента фона панели содержимого
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override Color ToolStripContentPanelGradientBegin
        {
            // Pattern shared by every override in this class: the getter picks between base and
            // custom on each read, so flipping UseSystemColors changes what the renderer gets on
            // its next read without touching any stored value. Browsable(false) hides the override
            // from property grids, which leaves only the editable Custom* property visible there.
            get
            {
                if (UseSystemColors)
                    return base.ToolStripPanelGradientBegin;
                else
                    return CustomToolStripContentPanelGradientBegin;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomToolStripContentPanelGradientEnd { get; set; }

        /// <summary>
        /// Измененный конец градиента фона панели содержимого
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override Color ToolStripContentPanelGradientEnd
        {
            get
            {
                if (UseSystemColors)
                    return base.ToolStripPanelGradientEnd;
                else
                    return CustomToolStripContentPanelGradientEnd;
            }
        }

        /// <summary>
        /// Backing value for the panel background start. ApplyTheme writes the theme's BackColor
        /// into both this and CustomToolStripPanelGradientEnd, so a themed panel is a single flat
        /// color rather than a gradient.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomToolStripPanelGradientBegin { get; set; }

        /// <summary>
        /// Измененный начало градиента фона панели 
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override Color ToolStripPanelGradientBegin
        {
            get
            {
                if (UseSystemColors)
                    return base.ToolStripPanelGradientBegin;
                else
                    return CustomToolStripPanelGradientBegin;
            }
        }

        /// <summary>
        /// Receives the same BackColor value as the panel start in ApplyTheme; changing one later
        /// does not change the other.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomToolStripPanelGradientEnd { get; set; }

        /// <summary>
        /// Измененный конец градиента фона панели
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override Color ToolStripPanelGradientEnd
        {
            get
            {
                if (UseSystemColors)
                    return base.ToolStripPanelGradientEnd;
                else
                    return CustomToolStripPanelGradientEnd;
            }
        }

        /// <summary>
        /// First of the three toolbar gradient stops, taken from Toolbar/AddColor. With the default
        /// theme ApplyTheme yields White, ButtonFace, White for Begin, Middle and End, a gradient
        /// symmetric about its middle.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomToolStripGradientBegin { get; set; }

        /// <summary>
        /// Измененный цвет начала градиента фона панели инструментов
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override Color ToolStripGradientBegin
        {
            get
            {
                if (UseSystemColors)
                    return base.ToolStripGradientBegin;
                else
                    return CustomToolStripGradientBegin;
            }
        }

        /// <summary>
        /// The only table entry fed by Toolbar/MainColor.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomToolStripGradientMiddle { get; set; }

        /// <summary>
        /// Измененный цвет середины градиента фона панели инструментов
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override Color ToolStripGradientMiddle
        {
            get
            {
                if (UseSystemColors)
                    return base.ToolStripGradientMiddle;
                else
                    return CustomToolStripGradientMiddle;
            }
        }

        /// <summary>
        /// ApplyTheme copies Begin into this value instead of reading a separate theme entry, so
        /// Toolbar/AddColor sets both ends.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomToolStripGradientEnd { get; set; }

        /// <summary>
        /// Измененный цвет конца градиента фона панели инструментов
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override Color ToolStripGradientEnd
        {
            get
            {
                if (UseSystemColors)
                    return base.ToolStripGradientEnd;
                else
                    return CustomToolStripGradientEnd;
            }
        }

        /// <summary>
        /// Not themed: ApplyTheme leaves the checked-button Begin, End and Middle stops at the
        /// constructor's snapshot of the stock colors.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonCheckedGradientBegin { get; set; }

        /// <summary>
        /// Аналогично ToolStripGradientBegin для нажатой кнопки в панели инструментов
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override Color ButtonCheckedGradientBegin
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonCheckedGradientBegin;
                else
                    return CustomButtonCheckedGradientBegin;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonCheckedGradientEnd { get; set; }

        /// <summary>
        /// Аналогично ToolStripGradientEnd для нажатой кнопки в панели инструментов
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override Color ButtonCheckedGradientEnd
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonCheckedGradientEnd;
                else
                    return CustomButtonCheckedGradientEnd;
            }
        }

        /// <summary>
        /// Like the other checked gradient stops, this one keeps its constructor value in a themed
        /// table.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonCheckedGradientMiddle { get; set; }

        /// <summary>
        /// Серединной цвет градиента для нажатой кнопки
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        public override Color ButtonCheckedGradientMiddle
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonCheckedGradientMiddle;
                else
                    return CustomButtonCheckedGradientMiddle;
            }
        }

        /// <summary>
        /// Themed from Button/CheckedHighlightColor. The default theme puts ARGB 176, 188, 208
        /// here, the same value it gives the selected highlight, so checked and hovered buttons
        /// share a fill until one of the two is edited.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonCheckedHighlight { get; set; }

        /// <summary>
        /// Цвет внутри кнопки (включенного выключателя). Например в Visual Studio при нажатии кнопки в панели инструментов - сначала меняется цвет кнопки на этот цвет, а после отпускания устанавливается ButtonPressedBorder
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        public override Color ButtonCheckedHighlight
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonCheckedHighlight;
                else
                    return CustomButtonCheckedHighlight;
            }
        }

        /// <summary>
        /// ApplyTheme does not set the checked highlight border, unlike the selected highlight
        /// border, which it copies from the selected border.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonCheckedHighlightBorder { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color ButtonCheckedHighlightBorder
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonCheckedHighlightBorder;
                else
                    return CustomButtonCheckedHighlightBorder;
            }
        }

        /// <summary>
        /// None of the six ButtonPressed* colors are mapped from the theme; they keep their
        /// constructor values.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonPressedBorder { get; set; }

        /// <summary>
        /// Граница нажатой кнопки
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        public override Color ButtonPressedBorder
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonPressedBorder;
                else
                    return CustomButtonPressedBorder;
            }
        }

        /// <summary>
        /// Keeps its constructor value in a themed table, like the rest of the pressed-button
        /// group.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonPressedGradientBegin { get; set; }

        /// <summary>
        /// Цвет начала градиента для нажатой
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        public override Color ButtonPressedGradientBegin
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonPressedGradientBegin;
                else
                    return CustomButtonPressedGradientBegin;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonPressedGradientEnd { get; set; }

        /// <summary>
        /// Цвет конца градиента для нажатой кнопки
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        public override Color ButtonPressedGradientEnd
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonPressedGradientEnd;
                else
                    return CustomButtonPressedGradientEnd;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonPressedGradientMiddle { get; set; }

        /// <summary>
        /// Середина градиента нажатой кнопки
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        public override Color ButtonPressedGradientMiddle
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonPressedGradientMiddle;
                else
                    return CustomButtonPressedGradientMiddle;
            }
        }

        /// <summary>
        /// Keeps its constructor value in a themed table, like the rest of the pressed-button
        /// group.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonPressedHighlight { get; set; }

        /// <summary>
        /// Цвет внутри нажатой кнопки
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        public override Color ButtonPressedHighlight
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonPressedHighlight;
                else
                    return CustomButtonPressedHighlight;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonPressedHighlightBorder { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color ButtonPressedHighlightBorder
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonPressedHighlightBorder;
                else
                    return CustomButtonPressedHighlightBorder;
            }
        }

        /// <summary>
        /// Themed from Button/SelectedBorderColor, which is SystemColors.Highlight by default.
        /// ApplyTheme then copies the same value into CustomButtonSelectedHighlightBorder, so both
        /// borders match right after a theme is applied.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonSelectedBorder { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color ButtonSelectedBorder
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonSelectedBorder;
                else
                    return CustomButtonSelectedBorder;
            }
        }

        /// <summary>
        /// The selected-button gradient stops are not themed; in that group only the border, the
        /// highlight and the highlight border are.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonSelectedGradientBegin { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color ButtonSelectedGradientBegin
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonSelectedGradientBegin;
                else
                    return CustomButtonSelectedGradientBegin;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonSelectedGradientEnd { get; set; }

        /// <summary>
        /// Аналогично ToolStripGradientEnd
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        public override Color ButtonSelectedGradientEnd
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonSelectedGradientEnd;
                else
                    return CustomButtonSelectedGradientEnd;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonSelectedGradientMiddle { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color ButtonSelectedGradientMiddle
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonSelectedGradientMiddle;
                else
                    return CustomButtonSelectedGradientMiddle;
            }
        }

        /// <summary>
        /// Themed from Button/SelectedHighlightColor, which is ARGB 176, 188, 208 in the default
        /// theme.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonSelectedHighlight { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color ButtonSelectedHighlight
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonSelectedHighlight;
                else
                    return CustomButtonSelectedHighlight;
            }
        }

        /// <summary>
        /// Holds a copy of CustomButtonSelectedBorder after ApplyTheme. The two are separate
        /// properties, so setting one afterwards leaves the other as it was.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomButtonSelectedHighlightBorder { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color ButtonSelectedHighlightBorder
        {
            get
            {
                if (UseSystemColors)
                    return base.ButtonSelectedHighlightBorder;
                else
                    return CustomButtonSelectedHighlightBorder;
            }
        }

        /// <summary>
        /// The three Check* backgrounds have no theme entry and keep their constructor values.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomCheckBackground { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color CheckBackground
        {
            get
            {
                if (UseSystemColors)
                    return base.CheckBackground;
                else
                    return CustomCheckBackground;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomCheckPressedBackground { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color CheckPressedBackground
        {
            get
            {
                if (UseSystemColors)
                    return base.CheckPressedBackground;
                else
                    return CustomCheckPressedBackground;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomCheckSelectedBackground { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color CheckSelectedBackground
        {
            get
            {
                if (UseSystemColors)
                    return base.CheckSelectedBackground;
                else
                    return CustomCheckSelectedBackground;
            }
        }

        /// <summary>
        /// Grip colors have no theme entries of their own. ApplyTheme copies Separator/DarkColor
        /// into CustomGripDark and Separator/LightColor into CustomGripLight, so in a freshly
        /// themed table the grip dots and the separators share colors.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomGripDark { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color GripDark
        {
            get
            {
                if (UseSystemColors)
                    return base.GripDark;
                else
                    return CustomGripDark;
            }
        }

        /// <summary>
        /// Receives the separator light color in ApplyTheme; see CustomGripDark.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomGripLight { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color GripLight
        {
            get
            {
                if (UseSystemColors)
                    return base.GripLight;
                else
                    return CustomGripLight;
            }
        }

        /// <summary>
        /// The image margin stops come from the Menu/Icon node. Begin and End both take
        /// BeginEndColor, and Middle takes MiddleColor, so the default theme gives White,
        /// ButtonFace, White.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomImageMarginGradientBegin { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color ImageMarginGradientBegin
        {
            get
            {
                if (UseSystemColors)
                    return base.ImageMarginGradientBegin;
                else
                    return CustomImageMarginGradientBegin;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomImageMarginGradientEnd { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color ImageMarginGradientEnd
        {
            get
            {
                if (UseSystemColors)
                    return base.ImageMarginGradientEnd;
                else
                    return CustomImageMarginGradientEnd;
            }
        }

        /// <summary>
        /// The only entry fed by Menu/Icon/MiddleColor.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomImageMarginGradientMiddle { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color ImageMarginGradientMiddle
        {
            get
            {
                if (UseSystemColors)
                    return base.ImageMarginGradientMiddle;
                else
                    return CustomImageMarginGradientMiddle;
            }
        }

        /// <summary>
        /// The revealed image margin gradient is not themed, so all three of its stops keep their
        /// constructor values.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomImageMarginRevealedGradientBegin { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color ImageMarginRevealedGradientBegin
        {
            get
            {
                if (UseSystemColors)
                    return base.ImageMarginRevealedGradientBegin;
                else
                    return CustomImageMarginRevealedGradientBegin;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomImageMarginRevealedGradientEnd { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color ImageMarginRevealedGradientEnd
        {
            get
            {
                if (UseSystemColors)
                    return base.ImageMarginRevealedGradientEnd;
                else
                    return CustomImageMarginRevealedGradientEnd;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomImageMarginRevealedGradientMiddle { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color ImageMarginRevealedGradientMiddle
        {
            get
            {
                if (UseSystemColors)
                    return base.ImageMarginRevealedGradientMiddle;
                else
                    return CustomImageMarginRevealedGradientMiddle;
            }
        }

        /// <summary>
        /// Themed from Menu/BorderColor, which is SystemColors.ButtonShadow by default.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomMenuBorder { get; set; }

        /// <summary>
        /// Цвет границы меню
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        public override Color MenuBorder
        {
            get
            {
                if (UseSystemColors)
                    return base.MenuBorder;
                else
                    return CustomMenuBorder;
            }
        }

        /// <summary>
        /// Themed from Menu/ItemBorderColor, which is SystemColors.Highlight by default.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomMenuItemBorder { get; set; }

        /// <summary>
        /// Граница нажатых пунктов меню
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        public override Color MenuItemBorder
        {
            get
            {
                if (UseSystemColors)
                    return base.MenuItemBorder;
                else
                    return CustomMenuItemBorder;
            }
        }

        /// <summary>
        /// ApplyTheme gives both the Begin and End stops of a pressed menu item
        /// Menu/PressedItemColor.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomMenuItemPressedGradientBegin { get; set; }

        /// <summary>
        /// Цвет заливки нажатых пунктов меню
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        public override Color MenuItemPressedGradientBegin
        {
            get
            {
                if (UseSystemColors)
                    return base.MenuItemPressedGradientBegin;
                else
                    return CustomMenuItemPressedGradientBegin;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomMenuItemPressedGradientEnd { get; set; }

        /// <summary>
        /// Цвет заливки нажатых пунктов меню
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        public override Color MenuItemPressedGradientEnd
        {
            get
            {
                if (UseSystemColors)
                    return base.MenuItemPressedGradientEnd;
                else
                    return CustomMenuItemPressedGradientEnd;
            }
        }

        /// <summary>
        /// Unlike the pressed Begin and End stops, ApplyTheme does not set the Middle stop, so it
        /// keeps the constructor's stock value.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomMenuItemPressedGradientMiddle { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color MenuItemPressedGradientMiddle
        {
            get
            {
                if (UseSystemColors)
                    return base.MenuItemPressedGradientMiddle;
                else
                    return CustomMenuItemPressedGradientMiddle;
            }
        }

        /// <summary>
        /// Themed from Menu/SelectedItemColor, which is SystemColors.Window by default.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomMenuItemSelected { get; set; }

        /// <summary>
        /// Цвет заливки выбранного пункта меню
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        public override Color MenuItemSelected
        {
            get
            {
                if (UseSystemColors)
                    return base.MenuItemSelected;
                else
                    return CustomMenuItemSelected;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomMenuItemSelectedGradientBegin { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color MenuItemSelectedGradientBegin
        {
            get
            {
                // The selected-item gradient is not mapped from the theme. Only MenuItemSelected's
                // custom value exists for it, and ApplyTheme sets that one from the theme.
                if (UseSystemColors)
                    return base.MenuItemSelectedGradientBegin;
                else
                    return CustomMenuItemSelectedGradientBegin;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomMenuItemSelectedGradientEnd { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color MenuItemSelectedGradientEnd
        {
            get
            {
                if (UseSystemColors)
                    return base.MenuItemSelectedGradientEnd;
                else
                    return CustomMenuItemSelectedGradientEnd;
            }
        }

        /// <summary>
        /// The menu strip stops take Menu/BeginColor and Menu/EndColor. Both are ButtonFace in the
        /// default theme, so the strip is flat until one of them is changed.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomMenuStripGradientBegin { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color MenuStripGradientBegin
        {
            get
            {
                if (UseSystemColors)
                    return base.MenuStripGradientBegin;
                else
                    return CustomMenuStripGradientBegin;
            }
        }

        /// <summary>
        /// Takes Menu/EndColor, which the localization labels as the menu's additional color.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomMenuStripGradientEnd { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color MenuStripGradientEnd
        {
            get
            {
                if (UseSystemColors)
                    return base.MenuStripGradientEnd;
                else
                    return CustomMenuStripGradientEnd;
            }
        }

        /// <summary>
        /// All three overflow stops take the theme's top-level BorderColor, ARGB 215, 215, 215 by
        /// default. The overflow button is therefore one flat color that matches
        /// CustomToolStripBorder.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomOverflowButtonGradientBegin { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color OverflowButtonGradientBegin
        {
            get
            {
                if (UseSystemColors)
                    return base.OverflowButtonGradientBegin;
                else
                    return CustomOverflowButtonGradientBegin;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomOverflowButtonGradientEnd { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color OverflowButtonGradientEnd
        {
            get
            {
                if (UseSystemColors)
                    return base.OverflowButtonGradientEnd;
                else
                    return CustomOverflowButtonGradientEnd;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomOverflowButtonGradientMiddle { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color OverflowButtonGradientMiddle
        {
            get
            {
                if (UseSystemColors)
                    return base.OverflowButtonGradientMiddle;
                else
                    return CustomOverflowButtonGradientMiddle;
            }
        }

        /// <summary>
        /// The rafting container pair has no theme entry and keeps its constructor values.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomRaftingContainerGradientBegin { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color RaftingContainerGradientBegin
        {
            get
            {
                if (UseSystemColors)
                    return base.RaftingContainerGradientBegin;
                else
                    return CustomRaftingContainerGradientBegin;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomRaftingContainerGradientEnd { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color RaftingContainerGradientEnd
        {
            get
            {
                if (UseSystemColors)
                    return base.RaftingContainerGradientEnd;
                else
                    return CustomRaftingContainerGradientEnd;
            }
        }

        /// <summary>
        /// Themed from Separator/DarkColor, SystemColors.ButtonShadow by default; ApplyTheme also
        /// reuses it for CustomGripDark.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomSeparatorDark { get; set; }

        /// <summary>
        /// Цвет разделителя между пунктами меню'
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        public override Color SeparatorDark
        {
            get
            {
                if (UseSystemColors)
                    return base.SeparatorDark;
                else
                    return CustomSeparatorDark;
            }
        }

        /// <summary>
        /// Themed from Separator/LightColor, SystemColors.ButtonHighlight by default; ApplyTheme
        /// also reuses it for CustomGripLight.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomSeparatorLight { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color SeparatorLight
        {
            get
            {
                if (UseSystemColors)
                    return base.SeparatorLight;
                else
                    return CustomSeparatorLight;
            }
        }

        /// <summary>
        /// The status strip pair has no theme entry and keeps its constructor values.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomStatusStripGradientBegin { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color StatusStripGradientBegin
        {
            get
            {
                if (UseSystemColors)
                    return base.StatusStripGradientBegin;
                else
                    return CustomStatusStripGradientBegin;
            }
        }

        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomStatusStripGradientEnd { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color StatusStripGradientEnd
        {
            get
            {
                if (UseSystemColors)
                    return base.StatusStripGradientEnd;
                else
                    return CustomStatusStripGradientEnd;
            }
        }

        /// <summary>
        /// Takes the same top-level BorderColor as the three overflow button stops.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomToolStripBorder { get; set; }

        /// <summary>
        /// Цвет границы панели инструментов
        /// </summary>

        [System.ComponentModel.Browsable(false)]
        public override Color ToolStripBorder
        {
            get
            {
                if (UseSystemColors)
                    return base.ToolStripBorder;
                else
                    return CustomToolStripBorder;
            }
        }

        /// <summary>
        /// Themed from Menu/DropDownBackColor, which is SystemColors.ButtonFace by default.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color CustomToolStripDropDownBackground { get; set; }

        [System.ComponentModel.Browsable(false)]
        public override Color ToolStripDropDownBackground
        {
            get
            {
                if (UseSystemColors)
                    return base.ToolStripDropDownBackground;
                else
                    return CustomToolStripDropDownBackground;
            }
        }

        /// <summary>
        /// Метод сохраняет параметры цветовой схемы пользовательского интерфейса в файл
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        public void SaveToXmlFile(string fileName)
        {
            // Starts from an empty XMLLib document; the table is placed under its root element as
            // the ToolbarColors child, the location LoadFromXmlFile looks in.
            XmlDocument xml = XMLLib.CreateEmptyXml();

            // Xml serializes this object's public properties (XmlSerializer) into ToolbarColors.
            // Only the Custom* values and UseSystemColors carry state; the overrides have no
            // setters.
            XMLLib.AddXmlNode((XmlNode)xml.DocumentElement, "ToolbarColors", this, XMLLib.EnumSerializeType.Xml);

            XMLLib.SaveXmlToFile(xml, fileName, false);
        }

        /// <summary>
        /// Метод создаёт объект цветовой схемы пользовательского интерфейса из XML-файла
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        /// <returns>Объект цветовой схемы пользовательского интерфейса</returns>
        public static ToolStripTheme LoadFromXmlFile(string fileName)
        {
            // Reads the whole file and expects the table as the ToolbarColors child of the root
            // element, where SaveToXmlFile writes it.
            XmlDocument xml = XMLLib.LoadXmlFromFile(fileName);

            XmlNode node = XMLLib.GetXmlNode((XmlNode)xml.DocumentElement, "ToolbarColors");

            // A document without that node gives a fresh table holding the constructor's snapshot
            // of stock colors, so the caller still gets a usable table instead of null.
            if (node == null)
                return new ToolStripTheme();

            // Rebuilds the object with the same Xml serialize type that SaveToXmlFile used; the
            // cast assumes the node was written from a ToolStripTheme.
            return (ToolStripTheme)XMLLib.NodeToObject(node, typeof(ToolStripTheme), XMLLib.EnumSerializeType.Xml);
        }

        #region Theme V3

        /// <summary>
        /// Builds the default theme tree, in which each path names one editable color. Its 20 paths
        /// are exactly the 20 distinct paths that ApplyTheme reads, so passing this theme straight
        /// to ApplyTheme resolves every lookup. A theme missing any of these paths would leave one
        /// of ApplyTheme's lookups without a node.
        /// </summary>
        public static ThemeV3 CreateDefaultTheme()
        {
            ThemeV3 theme = new ThemeV3();

            // The top-level entries feed several table slots. BackColor fills both panel stops,
            // and BorderColor covers the strip border and all three overflow stops. ForeColor and
            // ArrayColor are carried as the two extra custom colors.
            theme.AddByPath("BackColor", new ThemeColorV3(SystemColors.ControlDark));
            theme.AddByPath("BorderColor", new ThemeColorV3(Color.FromArgb(215, 215, 215)));
            theme.AddByPath("ForeColor", new ThemeColorV3(SystemColors.ControlText));
            theme.AddByPath("ArrayColor", new ThemeColorV3(SystemColors.ControlText));

            // AddColor goes to both ends of the toolbar gradient and MainColor to its middle,
            // which gives White, ButtonFace, White with these defaults.
            theme.AddByPath("Toolbar/AddColor", new ThemeColorV3(Color.White));
            theme.AddByPath("Toolbar/MainColor", new ThemeColorV3(SystemColors.ButtonFace));

            theme.AddByPath("Separator/LightColor", new ThemeColorV3(SystemColors.ButtonHighlight));
            theme.AddByPath("Separator/DarkColor", new ThemeColorV3(SystemColors.ButtonShadow));

            // The menu strip gradient runs from BeginColor to EndColor. PressedItemColor fills
            // both outer stops of a pressed item, and the remaining entries map one-to-one to menu
            // table slots.
            theme.AddByPath("Menu/BeginColor", new ThemeColorV3(SystemColors.ButtonFace));
            theme.AddByPath("Menu/EndColor", new ThemeColorV3(SystemColors.ButtonFace));
            theme.AddByPath("Menu/BorderColor", new ThemeColorV3(SystemColors.ButtonShadow));
            theme.AddByPath("Menu/SelectedItemColor", new ThemeColorV3(SystemColors.Window));
            theme.AddByPath("Menu/PressedItemColor", new ThemeColorV3(SystemColors.ButtonFace));
            theme.AddByPath("Menu/ItemBorderColor", new ThemeColorV3(SystemColors.Highlight));
            theme.AddByPath("Menu/DropDownBackColor", new ThemeColorV3(SystemColors.ButtonFace));
            // BeginEndColor fills both outer stops of the menu image margin, and MiddleColor fills
            // its center stop.
            theme.AddByPath("Menu/Icon/BeginEndColor", new ThemeColorV3(Color.White));
            theme.AddByPath("Menu/Icon/MiddleColor", new ThemeColorV3(SystemColors.ButtonFace));

            // Both highlights start at the same color, ARGB 176, 188, 208. ApplyTheme maps them to
            // the checked highlight and the selected highlight, and maps SelectedBorderColor to
            // both selected borders.
            theme.AddByPath("Button/CheckedHighlightColor", new ThemeColorV3(Color.FromArgb(176, 188, 208)));
            theme.AddByPath("Button/SelectedHighlightColor", new ThemeColorV3(Color.FromArgb(176, 188, 208)));
            theme.AddByPath("Button/SelectedBorderColor", new ThemeColorV3(SystemColors.Highlight));

            return theme;
        }

        /// <summary>
        /// Cache for the localization tree; it stays null until ThemeLocalization is first read.
        /// </summary>
        private static ThemeLocalization _themeLocalization;

        /// <summary>
        /// Labels for the theme tree, keyed by the same paths as CreateDefaultTheme, each with an
        /// English and a Russian caption. Besides the 20 color leaves it labels the group nodes
        /// Toolbar, Separator, Menu, Menu/Icon and Button, so an editor can show a caption for
        /// every level of a path.
        /// </summary>
        public static ThemeLocalization ThemeLocalization
        {
            get
            {
                // The tree is built on the first read, and that same instance is returned on every
                // later read, so any change a caller makes to it lasts for the rest of the
                // process.
                if (_themeLocalization == null)
                {
                    _themeLocalization = new ThemeLocalization();
                    #region BackColor
                    _themeLocalization.AddByPath("BackColor", new ThemeLocalization("en", "Back color", "ru", "Цвет фона"));
                    #endregion
                    #region BorderColor
                    _themeLocalization.AddByPath("BorderColor", new ThemeLocalization("en", "Border color", "ru", "Цвет границы"));
                    #endregion

                    #region ForeColor
                    _themeLocalization.AddByPath("ForeColor", new ThemeLocalization("en", "Text color", "ru", "Цвет текста"));
                    #endregion

                    #region ArrayColor
                    _themeLocalization.AddByPath("ArrayColor", new ThemeLocalization("en", "Array color", "ru", "Цвет стрелки"));
                    #endregion

                    #region Toolbar
                    // The toolbar captions name MainColor as the main color and AddColor as the
                    // additional one, matching their places as the middle and the ends of the
                    // toolbar gradient in ApplyTheme.
                    _themeLocalization.Add("Toolbar", new ThemeLocalization("en", "Toolbar", "ru", "Панель инструментов"));
                    _themeLocalization.AddByPath("Toolbar/MainColor", new ThemeLocalization("en", "Main color", "ru", "Основной цвет"));
                    _themeLocalization.AddByPath("Toolbar/AddColor", new ThemeLocalization("en", "Additional color", "ru", "Дополнительный цвет"));

                    #endregion

                    #region Separator
                    _themeLocalization.AddByPath("Separator", new ThemeLocalization("en", "Separator", "ru", "Разделитель"));
                    _themeLocalization.AddByPath("Separator/LightColor", new ThemeLocalization("en", "Light color", "ru", "Светлый цвет"));
                    _themeLocalization.AddByPath("Separator/DarkColor", new ThemeLocalization("en", "Dark color", "ru", "Темный цвет"));

                    #endregion

                    #region Menu
                    _themeLocalization.AddByPath("Menu", new ThemeLocalization("en", "Menu", "ru", "Меню"));
                    // The menu captions reuse the toolbar's Main and Additional wording. Here Main
                    // labels the menu strip's begin color and Additional labels its end color.
                    _themeLocalization.AddByPath("Menu/BeginColor", new ThemeLocalization("en", "Main color", "ru", "Основной цвет"));
                    _themeLocalization.AddByPath("Menu/EndColor", new ThemeLocalization("en", "Additional color", "ru", "Дополнительный цвет"));
                    _themeLocalization.AddByPath("Menu/BorderColor", new ThemeLocalization("en", "Border color", "ru", "Цвет границы"));
                    _themeLocalization.AddByPath("Menu/SelectedItemColor", new ThemeLocalization("en", "Selected item color", "ru", "Цвет выделенного пункта"));
                    _themeLocalization.AddByPath("Menu/PressedItemColor", new ThemeLocalization("en", "Pressed item color", "ru", "Цвет нажатого пункта"));
                    _themeLocalization.AddByPath("Menu/ItemBorderColor", new ThemeLocalization("en", "Item border color", "ru", "Цвет границы пункта"));
                    _themeLocalization.AddByPath("Menu/DropDownBackColor", new ThemeLocalization("en", "Dropdown list back color", "ru", "Цвет выпадающего списка"));

                    _themeLocalization.AddByPath("Menu/Icon", new ThemeLocalization("en", "Icon", "ru", "Иконка"));
                    // In the icon group, Additional labels BeginEndColor, the two outer stops of
                    // the image margin, and Main labels MiddleColor, its center.
                    _themeLocalization.AddByPath("Menu/Icon/BeginEndColor", new ThemeLocalization("en", "Additional color", "ru", "Дополнительный цвет"));
                    _themeLocalization.AddByPath("Menu/Icon/MiddleColor", new ThemeLocalization("en", "Main color", "ru", "Основной цвет"));

                    #endregion

                    #region Button
                    _themeLocalization.AddByPath("Button", new ThemeLocalization("en", "Button", "ru", "Кнопка"));
                    // The Button captions cover the same three paths that ApplyTheme reads under
                    // Button.
                    _themeLocalization.AddByPath("Button/CheckedHighlightColor", new ThemeLocalization("en", "Сolor of checked button", "ru", "Цвет нажатой кнопки"));
                    _themeLocalization.AddByPath("Button/SelectedBorderColor", new ThemeLocalization("en", "Border color of selected button", "ru", "Цвет границы выделенной кнопки"));
                    _themeLocalization.AddByPath("Button/SelectedHighlightColor", new ThemeLocalization("en", "Сolor of selected button","ru", "Цвет выделенной кнопки"));
                    #endregion
                }
                // Later reads skip the build above and return the cached tree.
                return _themeLocalization;
            }
        }

        /// <summary>
        /// Turns a theme into a new ToolStripTheme and installs it for the whole process. Each path
        /// is looked up with NodeByPath and its Color is read without a null check, so the theme
        /// must contain every path that CreateDefaultTheme creates. Several theme colors fan out to
        /// more than one slot: BorderColor goes to the three overflow stops and the strip border,
        /// BackColor to both panel stops, the separator colors to the grip colors, and each
        /// additional color to both ends of its gradient. UseSystemColors stays false, so the
        /// custom values are what get painted.
        /// </summary>
        public static void ApplyTheme(ThemeV3 theme)
        {
            // A new table is built on every call, so an installed table is never changed in place.
            // Slots that this method does not assign hold the stock snapshot from the constructor,
            // not values left over from an earlier theme.
            ToolStripTheme colorTable = new ToolStripTheme();

            //[Кнопка(Цвет нажатой кнопки)]
            colorTable.CustomButtonCheckedHighlight = theme.NodeByPath<ThemeColorV3>("Button/CheckedHighlightColor").Color;
            //[Кнопка(Цвет границы выделенной кнопки)]
            colorTable.CustomButtonSelectedBorder = theme.NodeByPath<ThemeColorV3>("Button/SelectedBorderColor").Color;
            //[Кнопка(Цвет выделенной кнопки)]
            colorTable.CustomButtonSelectedHighlight = theme.NodeByPath<ThemeColorV3>("Button/SelectedHighlightColor").Color;
            //[Кнопка(Цвет границы выделенной нажатой кнопки)]
            colorTable.CustomButtonSelectedHighlightBorder = colorTable.CustomButtonSelectedBorder;


            //[Menu(Иконка(Дополнительный цвет))]
            colorTable.CustomImageMarginGradientBegin = theme.NodeByPath<ThemeColorV3>("Menu/Icon/BeginEndColor").Color;
            //[Menu(Иконка(Основной цвет))]
            colorTable.CustomImageMarginGradientMiddle = theme.NodeByPath<ThemeColorV3>("Menu/Icon/MiddleColor").Color;
            //[Menu(Иконка(Дополнительный цвет))]
            colorTable.CustomImageMarginGradientEnd = colorTable.CustomImageMarginGradientBegin;
            //[Menu(Цвет границы)]
            colorTable.CustomMenuBorder = theme.NodeByPath<ThemeColorV3>("Menu/BorderColor").Color;
            //[Menu(Цвет границы пункта)]
            colorTable.CustomMenuItemBorder = theme.NodeByPath<ThemeColorV3>("Menu/ItemBorderColor").Color;
            //[Menu(Цвет выделенного пункта)]
            colorTable.CustomMenuItemSelected = theme.NodeByPath<ThemeColorV3>("Menu/SelectedItemColor").Color;
            //[Menu(Цвет выпадающего списка)]
            colorTable.CustomToolStripDropDownBackground = theme.NodeByPath<ThemeColorV3>("Menu/DropDownBackColor").Color;
            //[Menu(Цвет заливки нажатого пункта)]
            colorTable.CustomMenuItemPressedGradientBegin = theme.NodeByPath<ThemeColorV3>("Menu/PressedItemColor").Color;
            //[Menu(Цвет заливки нажатого пункта)]
            colorTable.CustomMenuItemPressedGradientEnd = colorTable.CustomMenuItemPressedGradientBegin;
            //[Menu(Основной цвет)]
            colorTable.CustomMenuStripGradientBegin = theme.NodeByPath<ThemeColorV3>("Menu/BeginColor").Color;
            //[Menu(Дополнительный цвет)]
            colorTable.CustomMenuStripGradientEnd = theme.NodeByPath<ThemeColorV3>("Menu/EndColor").Color;
            //[OverflowButton(Цвет границы)]
            colorTable.CustomOverflowButtonGradientBegin = theme.NodeByPath<ThemeColorV3>("BorderColor").Color;
            //[OverflowButton(Цвет границы)]
            colorTable.CustomOverflowButtonGradientMiddle = colorTable.CustomOverflowButtonGradientBegin;
            //[OverflowButton(Цвет границы)]
            colorTable.CustomOverflowButtonGradientEnd = colorTable.CustomOverflowButtonGradientBegin;
            //[Разделитель(Светлый цвет)]
            colorTable.CustomSeparatorLight = theme.NodeByPath<ThemeColorV3>("Separator/LightColor").Color;
            //[Разделитель(Темный цвет)]
            colorTable.CustomSeparatorDark = theme.NodeByPath<ThemeColorV3>("Separator/DarkColor").Color;
            //[Разделитель(Темный цвет)]
            colorTable.CustomGripDark = colorTable.CustomSeparatorDark;
            //[Разделитель(Светлый цвет)]
            colorTable.CustomGripLight = colorTable.CustomSeparatorLight;
            //[Общие(Цвет фона)]
            colorTable.CustomToolStripPanelGradientBegin = theme.NodeByPath<ThemeColorV3>("BackColor").Color;
            //[Общие(Цвет фона)]
            colorTable.CustomToolStripPanelGradientEnd = colorTable.CustomToolStripPanelGradientBegin;
            //[Общие(Цвет стрелки)]
            colorTable.CustomArrayColor = theme.NodeByPath<ThemeColorV3>("ArrayColor").Color;
            //[Общие(Цвет текста)]
            colorTable.CustomForeColor = theme.NodeByPath<ThemeColorV3>("ForeColor").Color;
            //[Панель инструментов(Дополнительный цвет)]
            colorTable.CustomToolStripGradientBegin = theme.NodeByPath<ThemeColorV3>("Toolbar/AddColor").Color;
            //[Панель инструментов(Основной цвет)]
            colorTable.CustomToolStripGradientMiddle = theme.NodeByPath<ThemeColorV3>("Toolbar/MainColor").Color;
            //[Панель инструментов(Дополнительный цвет)]
            colorTable.CustomToolStripGradientEnd = colorTable.CustomToolStripGradientBegin;
            //[Панель инструментов(Цвет границы)]
            colorTable.CustomToolStripBorder = theme.NodeByPath<ThemeColorV3>("BorderColor").Color;

          
            // ToolStripManager.Renderer applies process-wide. Every ToolStrip whose RenderMode is
            // ManagerRenderMode draws with the new renderer, while strips that use their own
            // renderer or another RenderMode keep their current look.
            ToolStripManager.Renderer = new ToolStripProfessionalRendererEx(colorTable);
        }

        #endregion
    }
}

/*
 * Displays one measured parameter as a two-row tile: a caption with up to two input icons on top,
 * a parameter icon and value text below, and a grip strip on the left. The tile paints its own
 * border with cut corners. A left click raises OnActivate while the tile is inactive. Setting
 * Active switches the border to the active colour and a 2-pixel pen. Colours and fonts come from a
 * ThemeV3 whose six named nodes ApplyTheme copies onto the border properties and the two labels.
 * Each new tile starts from the class-wide DefaultTheme.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using ValreNor;
using ValreNor.GUI;
using BrireDex.Theme;

namespace MeterFramework.Gui.Parameters
{
    public partial class ParameterBox2Row : UserControl, IParameterBox
    {
        #region Construction and Destruction

        public ParameterBox2Row()
        {
            InitializeComponent();
            // This assignment runs ApplyTheme, so the theme's caption and value fonts replace the
            // ones set by InitializeComponent. DefaultTheme hands out the result of Clone, not the
            // stored default instance.
            Theme = DefaultTheme;
        }

        #endregion

        #region Properties

        public GripControl Grip
        {
            get { return _GripControl; }
        }

        public UserControl Control
        {
            get { return this; }
        }

        public Image Input1Icon
        {
            get { return _BoxInput1Icon.Image; }
            set { _BoxInput1Icon.Image = value; }
        }

        public Image Input2Icon
        {
            get { return _BoxInput2Icon.Image; }
            set { _BoxInput2Icon.Image = value; }
        }

        public bool Input2IconIsVisible
        {
            get { return _BoxInput2Icon.Visible; }
            set { _BoxInput2Icon.Visible = value; }
        }

        public Image ParameterIcon
        {
            get { return _BoxParameterIcon.Image; }
            set { _BoxParameterIcon.Image = value; }
        }

        public string Caption
        {
            get { return _LabelCaption.Text; }
            set { _LabelCaption.Text = value;}
        }

        public string Value
        {
            get { return _LabelValue.Text; }
            set { _LabelValue.Text = value; }
        }

        #endregion

        #region Serialization

        internal void SaveToXml(XmlNode destNode)
        {
        }

        internal void LoadFromXml(XmlNode sourceNode)
        {
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Builds a 12-point open polyline around an nWidth by nHeight box, moving the box to
        /// (nLeftEdge, nTopEdge) and stepping in one pixel at each corner. Example from OnPaint
        /// with a 181x52 tile: the call is (1,1,179,50), so nRight=178 and nBottom=49. After the
        /// offset the top edge runs (2,1)-(178,1), the right edge is x=179 from y=2 to 49, and the
        /// bottom is y=50. The path ends at (2,2), just below its start at (2,1), which closes the
        /// shape visually.
        /// </summary>
        private Point[] GetBorderPoints(int nLeftEdge, int nTopEdge, int nWidth,
                                        int nHeight)
        {
            int nRight = nWidth - 1,
                nBottom = nHeight - 1;
            Point[] points = new[]
                                 {
                                     new Point(1, 0),
                                     new Point(nRight - 1, 0),
                                     new Point(nRight - 1, 1),
                                     new Point(nRight, 1),
                                     new Point(nRight, nBottom - 1),
                                     new Point(nRight - 1, nBottom - 1),
                                     new Point(nRight - 1, nBottom),
                                     new Point(1, nBottom),
                                     new Point(1, nBottom - 1),
                                     new Point(0, nBottom - 1),
                                     new Point(0, 1),
                                     new Point(1, 1)
                                 };
            for (int i = 0; i < points.Length; i++)
            {
                points[i].Offset(nLeftEdge, nTopEdge);
            }
            return points;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The active border uses a 2-pixel pen on the same path, so it is thicker without
            // moving the outline.
            int nBorderWidth = _active ? 2 : 1;
            using (Pen p = new Pen(_active ? ActiveBorderColor : BorderColor, nBorderWidth))
            {
                Point[] points = GetBorderPoints(1, 1, Width - 2, Height - 2);
                e.Graphics.DrawLines(p, points);
            }
        }

        private Color _BorderColor = Color.Gray;

        public Color BorderColor
        {
            get { return _BorderColor; }
            set
            {
                // The equality check skips a repaint when ApplyTheme sets the colour the tile
                // already has.
                if (BorderColor == value) return;
                _BorderColor = value;
                Invalidate();
            }
        }

        private Color _ActiveBorderColor = Color.Red;

        public Color ActiveBorderColor
        {
            get { return _ActiveBorderColor; }
            set
            {
                if (ActiveBorderColor == value) return;
                _ActiveBorderColor = value;
                Invalidate();
            }
        }
        #endregion

        #region Active

        private bool _active;

        public bool Active
        {
            get { return _active; }
            set
            {
                // Changing Active only repaints the border. Nothing in this class sets it, so the
                // OnActivate subscriber must set it, or every left click raises the event again.
                if (Active == value) return;
                _active = value;
                Invalidate();
            }
        }

        private void ParameterBox2Row_MouseDown(object sender, MouseEventArgs e)
        {
            // This handler is wired to the tile, both labels, the three icons and the grip, so a
            // click on any of them counts. It is not wired to the two inner panels.
            if (e.Button == MouseButtons.Left && !Active && OnActivate != null)
                OnActivate(this, System.EventArgs.Empty);
        }

        public event System.EventHandler OnActivate;
        #endregion

        private ThemeV3 _theme;

        public ThemeV3 Theme
        {
            get { return _theme; }
            set
            {
                // There is no null or equality check. Every assignment calls ApplyTheme again and
                // builds new fonts through Descriptor.Create, and a null theme throws inside
                // ApplyTheme.
                _theme = value;
                ApplyTheme();
            }
        }

        private void ApplyTheme()
        {
            // The node names must match the keys added in CreateDefaultTheme. BorderColor and
            // ActiveBorderColor go through their setters, so a change repaints the tile.
            BorderColor = _theme.Node<ThemeColorV3>("BorderColor").Color;
            ActiveBorderColor = _theme.Node<ThemeColorV3>("ActiveBorderColor").Color;
            _LabelCaption.ForeColor = _theme.Node<ThemeColorV3>("CaptionColor").Color;
            _LabelCaption.Font = _theme.Node<ThemeFontV3>("CaptionFont").Descriptor.Create();
            _LabelValue.ForeColor = _theme.Node<ThemeColorV3>("ValueColor").Color;
            _LabelValue.Font = _theme.Node<ThemeFontV3>("ValueFont").Descriptor.Create();
        }

        /// <summary>
        /// Builds the six theme nodes from system colours and Microsoft Sans Serif 9, bold for the
        /// value. The same keys are read by ApplyTheme and labelled by ThemeLocalization.
        /// </summary>
        public static ThemeV3 CreateDefaultTheme()
        {
            ThemeV3 theme = new ThemeV3();
            theme.Add("BorderColor", new ThemeColorV3(SystemColors.InactiveBorder));
            theme.Add("ActiveBorderColor", new ThemeColorV3(SystemColors.ActiveBorder));
            theme.Add("CaptionColor", new ThemeColorV3(SystemColors.ControlText));
            theme.Add("CaptionFont", new ThemeFontV3("Microsoft Sans Serif", 9f));
            theme.Add("ValueColor", new ThemeColorV3(SystemColors.ControlText));
            theme.Add("ValueFont", new ThemeFontV3("Microsoft Sans Serif", 9F, FontStyle.Bold));
            return theme;
        }

        private static ThemeV3 _defaultTheme = CreateDefaultTheme();

        private static ThemeLocalization _themeLocalization;

        public static ThemeLocalization ThemeLocalization
        {
            get
            {
                // Built on the first read and reused afterwards. It gives English and Russian
                // display names for the six theme keys.
                if (_themeLocalization == null)
                {
                    _themeLocalization = new ThemeLocalization();
                    _themeLocalization.Add("BorderColor",
                                            new ThemeLocalization("en", "Border color",
                                                "ru", "Цвет рамки"));
                    _themeLocalization.Add("ActiveBorderColor",
                                            new ThemeLocalization("en", "Active border color",
                                                "ru", "Цвет рамки (активный)"));
                    _themeLocalization.Add("CaptionColor",
                                            new ThemeLocalization("en", "Caption color",
                                                "ru", "Цвет названия"));
                    _themeLocalization.Add("CaptionFont",
                                            new ThemeLocalization("en", "Caption font",
                                                "ru", "Шрифт названия"));
                    _themeLocalization.Add("ValueColor",
                                            new ThemeLocalization("en", "Value color",
                                                "ru", "Цвет значения"));
                    _themeLocalization.Add("ValueFont",
                                            new ThemeLocalization("en", "Value font",
                                                "ru", "Шрифт значения"));
                }
                return _themeLocalization;
            }
        }
        
        public static ThemeV3 DefaultTheme
        {
            get { return (ThemeV3)_defaultTheme.Clone(); }
            set
            {
                // Assigning the same instance does nothing, and null resets the default to a fresh
                // CreateDefaultTheme. Any other value is checked by BaseTreeNode.Validate against
                // the current default before it replaces it. Tiles that already exist keep their
                // own theme; only tiles created later pick up the new default.
                if(_defaultTheme == value)
                    return;
                if (value == null)
                {
                    _defaultTheme = CreateDefaultTheme();
                    return;
                }
                BaseTreeNode.Validate(_defaultTheme, value, true, true);
                _defaultTheme = value; 
            }
        }
    }
}

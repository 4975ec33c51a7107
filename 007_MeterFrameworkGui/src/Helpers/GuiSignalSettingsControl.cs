/*
 * Shows one signal's settings as a strip of buttons and keeps them in step with the signal reached
 * through a GuiConnector<GuiOutput>. The connector's events drive the display: a connection change
 * re-runs Init and UpdateEnabled, and unit messages update button availability, the Active
 * selection border or, for this control's own unit, the images and tooltips built in
 * UpdateSettings. Button clicks write straight to the connected instance: inversion,
 * post-processing and linear transform toggle, a double left click on the icon toggles Enabled,
 * and right clicks open editors. The two additional panels are shown or hidden with the instance's
 * Enabled flag, and the client height is resized to match.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MeterFramework.Core;
using BrireDex.Theme;
using ValreNor;

namespace MeterFramework.Gui.Helpers
{
    /// <summary>
    /// Панель настроек сигнала
    /// </summary>
    public partial class GuiSignalSettingsControl : UserControl
    {
        private GuiConnector<GuiOutput> _Connector = new GuiConnector<GuiOutput>();

        private bool _active = false;
        private Color _BorderColor = SystemColors.ActiveBorder;
        private int _MouseClicks = 0;
        private ThemeV3 _theme;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public GuiSignalSettingsControl()
        {
            // InitializeComponent must run first, because InternalInit and InternalUpdateEnabled
            // use the tooltip and buttons it creates.
            InitializeComponent();
            InternalInit();
            InternalUpdateEnabled();
            // Each additional panel holds a flow panel, so both become visible here; with the
            // designer sizes the client height becomes 26 + 3 * 2 + 26 + 26 = 84.
            this.ShowAddPanels();
            // Assigned to the field rather than the Theme property, so ApplyTheme does not run
            // here and button colors stay as the designer set them until Theme is assigned.
            _theme = QuickSettingsTheme.DefaultTheme;

            _Connector.AfterConnectionChanged += new GuiConnector.DelegateOnConnectionChanged(Connector_OnConnectionChanged);
            _Connector.OnGuiUnitChanged += new GuiConnector.DelegateOnGuiUnitChanged(Connector_OnGuiUnitChanged);
            _Connector.OnGuiMeasurementChanged += new GuiConnector.DelegateOnGuiUnitChanged(Connector_OnGuiMeasurementChanged);
        }

        /// <summary>
        /// Коннектор гуишного сигнала
        /// </summary>
        public GuiConnector<GuiOutput> Connector { get { return _Connector; } }

        protected virtual void Connector_OnGuiUnitChanged(object sender, GuiMessage msg)
        {
            // Connector messages may arrive off the UI thread; the call is re-dispatched
            // synchronously to the UI thread, and the return keeps the original call from touching
            // controls.
            if (this.InvokeRequired)
            {
                Invoke(new MethodInvoker(() => Connector_OnGuiUnitChanged(sender, msg)));
                return;
            }
            if (msg.Value == EnumGuiUnitChangeType.AfterStop || msg.Value == EnumGuiUnitChangeType.AfterStart)
            {
                UpdateEnabled();
            }
            else if (msg.Value == EnumGuiUnitChangeType.Selected)
            {
                Active = true;
            }
            else if (msg.Value == EnumGuiUnitChangeType.Unselected)
            {
                Active = false;
            }
            else if (msg.Value == EnumGuiUnitChangeType.SettingsChanged)
            {
                // A message may name another unit as its source, so only settings and core changes
                // from this control's own unit refresh the buttons.
                if (_Connector.GuiUnit == msg.SourceUnit)
                {
                    UpdateSettings();
                }
            }
            else if (msg.Value == EnumGuiUnitChangeType.CoreChanged)
            {
                if (_Connector.GuiUnit == msg.SourceUnit)
                {
                    UpdateSettings();
                }
            }
        }

        protected void Connector_OnGuiMeasurementChanged(object sender, GuiMessage msg)
        {

        }

        /// <summary>
        /// обновление свойств
        /// </summary>
        protected virtual void UpdateSettings()
        {
            // Everything here is read from _Connector.Instance, so callers need a valid
            // connection; a disabled signal hides both additional panels and shrinks the control
            // to its main row.
            SetAddPanelsVisible(_Connector.Instance.Enabled);
            _ToolTip.ToolTipTitle = _Connector.Instance.Name + (_Connector.Instance.Enabled ? "" : " (Выкл.)");

            _BtnIcon.Image = _Connector.Instance.Icon;
            _ToolTip.SetToolTip(this._BtnIcon, _Connector.Instance.Enabled ? "Включен" : "Выключен");

            var inv = _Connector.Instance.Inversion;
            _BtnInversion.Image = inv ? GuiResources.ICO24_InversionOn : GuiResources.ICO24_InversionOff;
            _ToolTip.SetToolTip(this._BtnInversion, "Инверсия сигнала: " + ((inv) ? "Вкл." : "Выкл."));

            var lintr = _Connector.Instance.LinearTransform.Enabled;
            _BtnLinTransform.Image = lintr ? GuiResources.LinTransformOn_24px : GuiResources.LinTransformOff_24px;
            // The transform tooltip spans three lines: the on/off state, then a and b formatted
            // with ToString in the current culture.
            var sb = "Преобразование сигнала вида ax+b: ";
            sb += lintr ? "Вкл." : "Выкл.";
            sb += "\r\na =  " + _Connector.Instance.LinearTransform.A.ToString();
            sb += "\r\nb =  " + _Connector.Instance.LinearTransform.B.ToString();
            _ToolTip.SetToolTip(this._BtnLinTransform, sb);

            var postProc = _Connector.Instance.PostProcOn;
            // One button serves both kinds of post-processing: Smoothing gets its own images and
            // text, and every other type is shown as filtering.
            if (_Connector.Instance.PostProcType == EnumPostProcType.Smoothing)
            {
                _BtnFilter.Image = postProc ? GuiResources.SmothingOn_24px : GuiResources.SmothingOff_24px;
                _ToolTip.SetToolTip(this._BtnFilter, "Сглаживание сигнала: " + ((postProc) ? "Вкл." : "Выкл."));
            }
            else
            {
                _BtnFilter.Image = postProc ? GuiResources.FilterOn_24px : GuiResources.FilterOff_24px;
                _ToolTip.SetToolTip(this._BtnFilter, "Фильтрация сигнала: " + ((postProc) ? "Вкл." : "Выкл."));
            }
        }

        private void Connector_OnConnectionChanged(object sender)
        {
            // Init copes with an invalid connector itself; button availability is refreshed only
            // when the connection is valid.
            Init();
            if(_Connector.IsValid)
            {
                UpdateEnabled();
            }
        }

        private void InternalInit()
        {
            if (_Connector.IsValid)
            {
                _ToolTip.ToolTipTitle = _Connector.Instance.Name;
                Active = _Connector.Instance.Selected;
            }
            else
            {
                _ToolTip.SetToolTip(this._BtnIcon, "");
                Active = false;
            }
        }

        private void InternalUpdateEnabled()
        {
            // The icon and inversion buttons share one flag, true only when connected and the
            // instance allows changing the Inversion property; the filter and transform buttons
            // are not touched here.
            var enabled = _Connector.IsValid && _Connector.Instance.GetEnabledOfProperty("Inversion");
            _BtnIcon.Enabled = enabled;
            _BtnInversion.Enabled = enabled;
        }

        /// <summary>
        /// инициализация отображения
        /// </summary>
        protected virtual void Init()
        {
            InternalInit();
            if (_Connector.IsValid)
            {
                UpdateSettings();
            }
        }

        /// <summary>
        /// обновить состояние Enabled кнопок
        /// </summary>
        protected virtual void UpdateEnabled()
        {
            InternalUpdateEnabled();
        }

        /// <summary>
        /// нажатие доступно
        /// </summary>
        protected bool ClickIsEnabled
        {
            get
            {
                if (!_Connector.IsValid)
                    return false;
                var Measurement = _Connector.Instance.Measurement;

                // Clicks are allowed while the measurement is in the Ready state, or in any
                // mode other than Meter.
                return Measurement.State == EnumMeasurementState.Ready ||
                       Measurement.MeasurementMode != EnumMeasurementMode.Meter;
            }
        }
        private void _InversionBtn_Click(object sender, EventArgs e)
        {
            if (!_Connector.IsValid)
                return;
            _Connector.Instance.Inversion = !_Connector.Instance.Inversion;
        }

        private void ShowAddPanels()
        {
            // Starts from the main row plus equal top and bottom margins, using _MainPanel.Top (3,
            // from the control's padding) as the margin.
            int newSize = _MainPanel.Height + _MainPanel.Top * 2;
            if (_AddPanel1.Controls.Count > 0)
            {
                _AddPanel1.Visible = true;
                newSize += _AddPanel1.Height;
            }
            if (_AddPanel2.Controls.Count > 0)
            {
                _AddPanel2.Visible = true;
                // Among Top-docked siblings the control at the front of the z-order is docked
                // last, so bringing _AddPanel2 forward keeps it below _AddPanel1.
                _AddPanel2.BringToFront();
                newSize += _AddPanel2.Height;
            }
            this.ClientSize = new System.Drawing.Size(ClientSize.Width, newSize);
        }

        private void HideAddPanels()
        {
            _AddPanel2.Visible = false;
            _AddPanel1.Visible = false;
            // Height drops back to the main row alone, 26 + 3 * 2 = 32 with the designer sizes.
            this.ClientSize = new System.Drawing.Size(ClientSize.Width, _MainPanel.Height + _MainPanel.Top * 2);                
        }

        private void SetAddPanelsVisible(bool visible)
        {
            if (visible)
                ShowAddPanels();
            else
                HideAddPanels();
        }

        private void _BtnLinTransform_Click(object sender, EventArgs e)
        {
            if (!_Connector.IsValid)
                return;

            _Connector.Instance.LinearTransform.Enabled = !_Connector.Instance.LinearTransform.Enabled;
        }

        private void _BtnLinTransform_MouseUp(object sender, MouseEventArgs e)
        {
            if(_Connector.IsValid && e.Button == MouseButtons.Right)
            {
                // A right click opens the transform editor prefilled with the current a, b and
                // state, themed from the DropDownPanels node of this control's Theme.
                var form = new GuiLinearTransformEditorForm()
                {
                    A = _Connector.Instance.LinearTransform.A,
                    B = _Connector.Instance.LinearTransform.B,
                    TransformEnabled = _Connector.Instance.LinearTransform.Enabled,
                    Theme = Theme.NodeByPath<ThemeV3>("DropDownPanels")
                };
                // Button bounds are in the parent's coordinates, so the parent converts them to
                // screen coordinates for docking the editor beside the button.
                form.DockTo(_BtnLinTransform.Parent.RectangleToScreen(_BtnLinTransform.Bounds), System.Windows.Forms.Orientation.Horizontal, ValreNor.EnumCorner.RightBottom);
                form.OnApplySettings += (obj, args) => 
                {
                    // The editor is shown modelessly and outlives this handler, so the connection
                    // is checked again when settings are applied; A and B are cast to float before
                    // being stored.
                    if (_Connector.IsValid)
                    {
                        _Connector.Instance.LinearTransform.Enabled = form.TransformEnabled;
                        _Connector.Instance.LinearTransform.A = (float)form.A;
                        _Connector.Instance.LinearTransform.B = (float)form.B;
                    }
                };
                form.Show();
            }
        }

        /// <summary>
        /// признак активности
        /// </summary>
        public bool Active
        {
            get => _active;
            set
            {
                // Equal values return early so repeated Selected messages cause no repaint; a
                // change invalidates the control so OnPaint adds or removes the border.
                if (Active == value)
                    return;
                else
                    _active = value;

                this.Invalidate();
            }
        }

        /// <summary>
        /// Цвет рамки выделения
        /// </summary>
        public Color BorderColor
        {
            get => _BorderColor;
            set
            {
                if (_BorderColor == value)
                    return;
                else
                    _BorderColor = value;

                this.Invalidate();
            }
        }

        private void _TimerDblClick_Tick(object sender, EventArgs e)
        {
            // The timer acts once: it stops on its first tick. Exactly two counted releases toggle
            // Enabled, one or three are ignored, and the counter is reset either way.
            _TimerDblClick.Stop();
            if (_MouseClicks == 2)
            {
                if (_Connector.IsValid)
                {
                    _Connector.Instance.Enabled = !_Connector.Instance.Enabled;
                }
            }
            _MouseClicks = 0;
        }

        private void _BtnIcon_MouseUp(object sender, MouseEventArgs e)
        {
            if (!_Connector.IsValid)
                return;
            // Any mouse release on the icon selects the signal first; the right button then opens
            // the measurement's properties panel for this control.
            _Connector.Instance.Select();
            if (e.Button == MouseButtons.Right)
            {
                _Connector.Instance.Measurement.ShowPropertiesPanel(this);
            }
            else if (e.Button == MouseButtons.Left)
            {
                // Left releases add e.Clicks while the 300 ms designer timer runs; for example two
                // single releases before the tick add 1 each, reach 2 and toggle Enabled, while a
                // third makes 3 and nothing changes.
                _TimerDblClick.Start();
                if (_TimerDblClick.Enabled)
                    _MouseClicks += e.Clicks;
            }
        }

        private void SetColors(Control.ControlCollection controls, ThemeV3 theme)
        {
            // Only FlowLayoutPanel children are themed, by passing their inner controls (the
            // buttons) to QuickSettingsTheme.SetColors; other controls are skipped.
            for(int i=0; i<controls.Count; i++)
            {
                FlowLayoutPanel panel = controls[i] as FlowLayoutPanel;
                if (panel != null)
                    QuickSettingsTheme.SetColors(panel.Controls, theme);
            }
        }

        /// <summary>
        /// Тема оформления
        /// </summary>
        public ThemeV3 Theme
        {
            get => _theme;
            set
            {
                // A null theme is stored but nothing is reapplied, so the current colors remain.
                _theme = value;
                if (_theme != null)
                    ApplyTheme();
            }
        }

        protected virtual void ApplyTheme()
        {
            // Going through the BorderColor property repaints the border; the Buttons sub-node
            // themes the buttons of all three panels.
            this.BorderColor = _theme.Node<ThemeColorV3>("BorderColor").Color;
            ThemeV3 theme = _theme.Node<ThemeV3>("Buttons");
            SetColors(_MainPanel.Controls, theme);
            SetColors(_AddPanel1.Controls, theme);
            SetColors(_AddPanel2.Controls, theme);
        }


        private Point[] GetBorderPoints(int nLeftEdge, int nTopEdge, int nWidth, int nHeight)
        {
            // Traces a rectangle a wide and b high with each corner cut by one pixel, as twelve
            // points then shifted by the left and top offsets.
            int a = nWidth;
            int b = nHeight;
            Point[] points = new Point[] {
                new Point(1, 0), 
                new Point(a - 1, 0), 
                new Point(a - 1, 1), 
                new Point(a, 1), 
                new Point(a, b - 1), 
                new Point(a - 1, b - 1), 
                new Point(a - 1, b), 
                new Point(1, b), 
                new Point(1, b - 1), 
                new Point(0, b - 1), 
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
            if (!_active)
                return;
            using (Pen pen = new Pen(_BorderColor, 3))
            {
                // Width - 3 and Height - 3 with an offset of 1 keep the 3-pixel pen inside the
                // control: at the designer width 126, a is 123, the rightmost points land at x =
                // 124, and the pen reaches 125, the last column.
                var points = GetBorderPoints(1, 1, Width - 3, Height - 3);
                e.Graphics.DrawLines(pen, points);
            }
        }

        protected void _Btn_MouseDown(object sender, MouseEventArgs e)
        {
            // Wired to MouseDown on the three panels and four buttons, so pressing anywhere on the
            // control selects its signal through the connector before any Click or MouseUp handler
            // runs.
            _Connector.Select();
        }

        private void _BtnFilter_Click(object sender, EventArgs e)
        {
            if (!_Connector.IsValid)
                return;
            // One toggle serves smoothing and filtering alike; PostProcType only decides how
            // UpdateSettings shows it.
            _Connector.Instance.PostProcOn = !_Connector.Instance.PostProcOn;
        }
    }
}

/*
 * Serves as a base popup form for editing settings: it fades itself out when the pointer leaves
 * it, closes when it loses activation, and passes edits to listeners through OnApplySettings.
 * Subclasses call SettingsChanged on each edit. A monitor timer then applies the edits once
 * DelayTime ms pass with no further change. Closing applies anything still pending unless Escape
 * discarded it. A message filter, registered in OnLoad and removed in OnFormClosed, feeds pointer
 * moves into MouseMoved, which starts or cancels the fade run by the close timer. Colors come from
 * a ThemeV3 tree, and static members supply a default theme and its English and Russian labels.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using ValreNor;
using BrireDex.Theme;

namespace MeterFramework.Gui.Helpers
{
    public class SettingsEditorForm : Form, IMessageFilter
    {
        /// <summary>
        /// The fade ends in Close once Opacity drops below this value.
        /// </summary>
        private const double OpacityThreshold = 0.1;
        /// <summary>
        /// Starting opacity step for each fade; StartClosing copies it into _OpacityDelta, which
        /// then grows tick by tick.
        /// </summary>
        private const double OpacityDelta = 0.003;
        private double _OpacityDelta;
        /// <summary>
        /// Set in OnFormClosed so that a later OnDeactivate does not call Close again.
        /// </summary>
        private bool _closed;
        /// <summary>
        /// Raised by ApplySettings, both from the debounce timer and from OnFormClosed when edits
        /// are still pending.
        /// </summary>
        public EventHandler OnApplySettings;
        /// <summary>
        /// Time of the latest SettingsChanged call; the monitor timer measures DelayTime from here.
        /// </summary>
        private DateTime _LastChange;
        /// <summary>
        /// Null until DockTo is called; OnLoad positions the form against this rectangle only when
        /// it is set.
        /// </summary>
        private Rectangle? _dockRect;
        private Orientation _dockOrientation;
        private EnumCorner _dockCorner;
        private ThemeV3 _Theme;
        private IContainer components;

        private Timer _TimerCloseForm;
        private Timer _TimerChangeSettingsMonitor;

        protected Label _btnClose;

        protected bool CloseSlowlyEnabled = true;
        /// <summary>
        /// Set by StartClosing; no opacity is removed until _closingDelay ms have passed since
        /// then.
        /// </summary>
        private DateTime _closingStartDate = DateTime.Now;
        protected int _ClosingDelayNormal = 100;
        protected int _ClosingDelayLong = 1000;
        /// <summary>
        /// Grace period before fading begins. OnLoad sets it to _ClosingDelayNormal, and any key
        /// press raises it to _ClosingDelayLong for later fades.
        /// </summary>
        private int _closingDelay = 100;

        /// <summary>
        /// False between a SettingsChanged call and the next ApplySettings or ResetChanged; starts
        /// true so an untouched form applies nothing.
        /// </summary>
        private bool _ChangeSaved = true;

        /// <summary>
        /// Quiet time in milliseconds that the monitor timer waits after the last change before
        /// applying settings.
        /// </summary>
        protected int DelayTime = 300;

        private Color CloseBtnColorActive = Color.OrangeRed;
        private Color CloseBtnColorInactive = Color.LightCoral;
        private Color CloseBtnTextColorActive = Color.White;
        private Color CloseBtnTextColorInactive = Color.Gainsboro;

        public SettingsEditorForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fades the form out when CloseSlowlyEnabled is set, otherwise closes it at once.
        /// </summary>
        public void CloseSlowly()
        {
            if (CloseSlowlyEnabled)
                StartClosing();
            else
                Close();
        }

        /// <summary>
        /// Returns early while the fade timer runs, so the stream of pointer moves outside the form
        /// does not keep resetting the start time and step, which would postpone the fade
        /// indefinitely.
        /// </summary>
        private void StartClosing()
        {
            if (_TimerCloseForm.Enabled) return;

            _OpacityDelta = OpacityDelta;
            _closingStartDate = DateTime.Now;
            _TimerCloseForm.Start();
        }

        /// <summary>
        /// Cancels a fade in progress and restores the form to near-full opacity; the step is reset
        /// only when StartClosing runs again.
        /// </summary>
        private void StopClosing()
        {
            _TimerCloseForm.Stop();
            Opacity = 0.99;
        }

        /// <summary>
        /// Each tick first waits out _closingDelay, then removes _OpacityDelta from Opacity. The
        /// step grows 20% per tick while opacity is above 0.8 and 5% while above 0.4, then stays
        /// fixed, so the fade starts gently and speeds up: from 0.003 the step passes 0.03 after
        /// about 13 ticks. Below OpacityThreshold the form closes.
        /// </summary>
        private void _TimerCloseForm_Tick(object sender, EventArgs e)
        {
            if ((DateTime.Now - _closingStartDate).TotalMilliseconds < _closingDelay) return;

            Opacity -= _OpacityDelta;

            if (Opacity > 0.8)
                _OpacityDelta *= 1.2;
            else if (Opacity > 0.4)
                _OpacityDelta *= 1.05;

            if (Opacity < OpacityThreshold)
                Close();
        }

        /// <summary>
        /// Stops the fade while the pointer is over the form and starts it otherwise; Bounds and
        /// the position passed from PreFilterMessage are both in screen coordinates for this
        /// top-level form.
        /// </summary>
        private void MouseMoved(MouseEventArgs e)
        {
            if (!CloseSlowlyEnabled) return;

            if (Bounds.Contains(e.Location))
                StopClosing();
            else
                StartClosing();
        }

        /// <summary>
        /// Sees messages bound for every window of this thread's message loop, not only this form,
        /// and reads the pointer from Control.MousePosition in screen coordinates. Returning false
        /// lets each message continue to its target.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == 0x200) //WM_MOUSEMOVE
            {
                var p = Control.MousePosition;
                MouseMoved(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
            }

            return false;
        }

        /// <summary>
        /// InitSettings decides whether the form is usable; the base returns false, leaving the
        /// form disabled unless a subclass overrides it. Theme colors are applied before the close
        /// button gets its inactive colors, so those colors already reflect the theme.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Enabled = InitSettings();

            // StartPosition is Manual, so this Location is kept when the form is shown.
            if (_dockRect != null)
                Location = WindowsLib.LocateDocking(_dockRect.Value, Size, _dockOrientation, _dockCorner);

            Application.AddMessageFilter(this);
            _closingDelay = _ClosingDelayNormal;

            if (_Theme != null)
                ApplyTheme();

            _btnClose.BackColor = CloseBtnColorInactive;
            _btnClose.ForeColor = CloseBtnTextColorInactive;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }

        /// <summary>
        /// Marks the form closed and stops both timers before anything else, so no tick runs during
        /// teardown. Any edit not yet applied is then passed through ApplySettings, unless Escape
        /// or an earlier apply cleared the flag.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _closed = true;
            _TimerChangeSettingsMonitor.Stop();
            _TimerCloseForm.Stop();

            Application.RemoveMessageFilter(this);

            if (!_ChangeSaved)
                ApplySettings();

            base.OnFormClosed(e);
        }

        /// <summary>
        /// Losing activation closes the form, so clicking elsewhere dismisses it without waiting
        /// for a fade.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);

            if (!_closed)
                Close();
        }

        /// <summary>
        /// KeyPreview routes keys here before child controls see them. Any key cancels a running
        /// fade and lengthens the grace period of later fades to _ClosingDelayLong.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (CloseSlowlyEnabled)
                StopClosing();

            _closingDelay = _ClosingDelayLong;
        }

        /// <summary>
        /// Marking the key handled keeps Enter and Escape from also reaching the focused control.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            if (e.KeyChar == (char)Keys.Enter)
                e.Handled = OnENTERKeyPress();
            else if (e.KeyChar == (char)Keys.Escape)
                e.Handled = OnESCKeyPress();
        }

        /// <summary>
        /// Closes the form; pending edits are then applied by OnFormClosed.
        /// </summary>
        protected virtual bool OnENTERKeyPress()
        {
            Close();
            return true;
        }

        /// <summary>
        /// Clears the pending flag first so OnFormClosed skips ApplySettings; edits already applied
        /// by the monitor timer stay applied.
        /// </summary>
        protected virtual bool OnESCKeyPress()
        {
            ResetChanged();
            Close();
            return true;
        }

        /// <summary>
        /// Override to load current values into the controls and return true; the result becomes
        /// Enabled in OnLoad.
        /// </summary>
        protected virtual bool InitSettings()
        {
            return false;
        }

        /// <summary>
        /// Subclasses call this on every edit; each call restarts the DelayTime countdown.
        /// </summary>
        protected void SettingsChanged()
        {
            _LastChange = DateTime.Now;
            _ChangeSaved = false;
        }

        protected void ResetChanged()
        {
            _ChangeSaved = true;
        }

        /// <summary>
        /// Notifies listeners first, then marks all edits saved.
        /// </summary>
        protected virtual void ApplySettings()
        {
            OnApplySettings?.Invoke(this, EventArgs.Empty);
            ResetChanged();
        }

        /// <summary>
        /// Turns the debounce timer on or off. It starts on, and with it off edits are applied only
        /// when the form closes.
        /// </summary>
        public bool AutoSaveSettings
        {
            get { return _TimerChangeSettingsMonitor.Enabled; }
            set { _TimerChangeSettingsMonitor.Enabled = value; }
        }

        /// <summary>
        /// Debounces edits: with the default 100 ms timer interval and DelayTime 300, changes at 0
        /// ms and 200 ms are applied together by the first tick at or after 500 ms.
        /// </summary>
        private void _TimerSettingsChangeMonitor_Tick(object sender, EventArgs e)
        {
            if (_ChangeSaved) return;

            if ((DateTime.Now - _LastChange).TotalMilliseconds >= DelayTime)
                ApplySettings();
        }

        public bool CloseBtnVisible
        {
            get { return _btnClose.Visible; }
            set { _btnClose.Visible = value; }
        }

        private void _btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Highlights the close label while the pointer is over it; MouseLeave restores the
        /// inactive colors.
        /// </summary>
        private void _btnClose_MouseEnter(object sender, EventArgs e)
        {
            _btnClose.BackColor = CloseBtnColorActive;
            _btnClose.ForeColor = CloseBtnTextColorActive;
        }

        private void _btnClose_MouseLeave(object sender, EventArgs e)
        {
            _btnClose.BackColor = CloseBtnColorInactive;
            _btnClose.ForeColor = CloseBtnTextColorInactive;
        }

        /// <summary>
        /// Only stores the docking target. OnLoad applies it, so this must be called before the
        /// form loads to take effect.
        /// </summary>
        public void DockTo(Rectangle dockRect, Orientation orientation, EnumCorner corner)
        {
            _dockRect = dockRect;
            _dockOrientation = orientation;
            _dockCorner = corner;
        }

        public ThemeV3 Theme
        {
            get { return _Theme; }
            set { _Theme = value; }
        }

        /// <summary>
        /// Reads the form back color and the four close-button colors from the theme by path; the
        /// default theme defines all five. It does not read TextBoxColor, ForeColor or the Item and
        /// ActiveItem entries.
        /// </summary>
        protected virtual void ApplyTheme()
        {
            BackColor = _Theme.NodeByPath<ThemeColorV3>("BackColor").Color;

            CloseBtnColorActive = _Theme.NodeByPath<ThemeColorV3>("CloseButton/ActiveBackColor").Color;
            CloseBtnTextColorActive = _Theme.NodeByPath<ThemeColorV3>("CloseButton/ActiveForeColor").Color;
            CloseBtnColorInactive = _Theme.NodeByPath<ThemeColorV3>("CloseButton/InactiveBackColor").Color;
            CloseBtnTextColorInactive = _Theme.NodeByPath<ThemeColorV3>("CloseButton/InactiveForeColor").Color;
        }

        #region theme bonus

        /// <summary>
        /// Built on the first read of ThemeLocalization and cached for the life of the process.
        /// </summary>
        private static ThemeLocalization _themeLocalization = null;

        /// <summary>
        /// Builds a new tree from system colors on each call, so callers may change the result
        /// freely.
        /// </summary>
        public static ThemeV3 CreateDefaultTheme()
        {
            var defaultTheme = new ThemeV3();

            defaultTheme.AddByPath("BackColor", new ThemeColorV3(SystemColors.ControlLightLight));
            defaultTheme.AddByPath("TextBoxColor", new ThemeColorV3(SystemColors.Window));
            defaultTheme.AddByPath("ForeColor", new ThemeColorV3(SystemColors.ControlText));

            defaultTheme.AddByPath("CloseButton/ActiveBackColor", new ThemeColorV3(SystemColors.Control));
            defaultTheme.AddByPath("CloseButton/ActiveForeColor", new ThemeColorV3(SystemColors.ControlText));
            defaultTheme.AddByPath("CloseButton/InactiveBackColor", new ThemeColorV3(SystemColors.ControlLightLight));
            defaultTheme.AddByPath("CloseButton/InactiveForeColor", new ThemeColorV3(SystemColors.ControlText));

            defaultTheme.AddByPath("Item/MainColor", new ThemeColorV3(SystemColors.ButtonHighlight));
            defaultTheme.AddByPath("Item/AddColor", new ThemeColorV3(SystemColors.ButtonHighlight));
            defaultTheme.AddByPath("Item/BorderColor", new ThemeColorV3(SystemColors.ControlText));
            defaultTheme.AddByPath("Item/BorderColorOnFocus", new ThemeColorV3(SystemColors.ActiveBorder));
            defaultTheme.AddByPath("Item/BorderColorOnMouseOver", new ThemeColorV3(SystemColors.ActiveBorder));

            defaultTheme.AddByPath("ActiveItem/MainColor", new ThemeColorV3(SystemColors.ButtonFace));
            defaultTheme.AddByPath("ActiveItem/AddColor", new ThemeColorV3(SystemColors.ButtonFace));
            defaultTheme.AddByPath("ActiveItem/BorderColor", new ThemeColorV3(SystemColors.ControlText));
            defaultTheme.AddByPath("ActiveItem/BorderColorOnFocus", new ThemeColorV3(SystemColors.ActiveBorder));
            defaultTheme.AddByPath("ActiveItem/BorderColorOnMouseOver", new ThemeColorV3(SystemColors.ActiveBorder));

            return defaultTheme;
        }

        /// <summary>
        /// Gives an English and a Russian label for each default-theme path and for the
        /// CloseButton, Item and ActiveItem group nodes.
        /// </summary>
        public static ThemeLocalization ThemeLocalization
        {
            get
            {
                if (_themeLocalization == null)
                {
                    _themeLocalization = new ThemeLocalization();

                    _themeLocalization.AddByPath(
                        "BackColor",
                        new ThemeLocalization("en", "Back color",
                            "ru", "Цвет фона"));

                    _themeLocalization.AddByPath(
                        "TextBoxColor",
                        new ThemeLocalization("en", "Textbox color",
                            "ru", "Цвет текстового поля"));

                    _themeLocalization.AddByPath(
                        "ForeColor",
                        new ThemeLocalization("en", "Text color",
                            "ru", "Цвет текста"));

                    _themeLocalization.AddByPath(
                        "CloseButton",
                        new ThemeLocalization("en", "Close button",
                            "ru", "Кнопка Закрыть"));

                    _themeLocalization.AddByPath(
                        "CloseButton/ActiveBackColor",
                        new ThemeLocalization("en", "Back color (active)",
                            "ru", "Цвет фона (активная)"));

                    _themeLocalization.AddByPath(
                        "CloseButton/ActiveForeColor",
                        new ThemeLocalization("en", "Text color (active)",
                            "ru", "Цвет текста (активная)"));

                    _themeLocalization.AddByPath(
                        "CloseButton/InactiveBackColor",
                        new ThemeLocalization("en", "Back color (inactive)",
                            "ru", "Цвет фона (неактивная)"));

                    _themeLocalization.AddByPath(
                        "CloseButton/InactiveForeColor",
                        new ThemeLocalization("en", "Text color (inactive)",
                            "ru", "Цвет текста (неактивная)"));

                    _themeLocalization.AddByPath(
                        "Item",
                        new ThemeLocalization("en", "List item",
                            "ru", "Пункт списка"));

                    _themeLocalization.AddByPath(
                        "Item/MainColor",
                        new ThemeLocalization("en", "Main color",
                            "ru", "Основной цвет"));

                    _themeLocalization.AddByPath(
                        "Item/AddColor",
                        new ThemeLocalization("en", "Additional color",
                            "ru", "Дополнительный цвет"));

                    _themeLocalization.AddByPath(
                        "Item/BorderColor",
                        new ThemeLocalization("en", "Border color",
                            "ru", "Цвет границы"));

                    _themeLocalization.AddByPath(
                        "Item/BorderColorOnFocus",
                        new ThemeLocalization("en", "Border color (focused)",
                            "ru", "Цвет границы (фокус)"));

                    _themeLocalization.AddByPath(
                        "Item/BorderColorOnMouseOver",
                        new ThemeLocalization("en", "Border color (mouse over)",
                            "ru", "Цвет границы (курсор мыши)"));

                    _themeLocalization.AddByPath(
                        "ActiveItem",
                        new ThemeLocalization("en", "List item (active)",
                            "ru", "Пункт списка (активный)"));

                    _themeLocalization.AddByPath(
                        "ActiveItem/MainColor",
                        new ThemeLocalization("en", "Main color",
                            "ru", "Основной цвет"));

                    _themeLocalization.AddByPath(
                        "ActiveItem/AddColor",
                        new ThemeLocalization("en", "Additional color",
                            "ru", "Дополнительный цвет"));

                    _themeLocalization.AddByPath(
                        "ActiveItem/BorderColor",
                        new ThemeLocalization("en", "Border color",
                            "ru", "Цвет границы"));

                    _themeLocalization.AddByPath(
                        "ActiveItem/BorderColorOnFocus",
                        new ThemeLocalization("en", "Border color (focused)",
                            "ru", "Цвет границы (фокус)"));

                    _themeLocalization.AddByPath(
                        "ActiveItem/BorderColorOnMouseOver",
                        new ThemeLocalization("en", "Border color (mouse over)",
                            "ru", "Цвет границы (курсор мыши)"));
                }

                return _themeLocalization;
            }
        }

        /// <summary>
        /// Initialized when the type is first used, so DefaultTheme starts from the built-in
        /// system-color tree.
        /// </summary>
        private static ThemeV3 _defaultTheme = CreateDefaultTheme();
        /// <summary>
        /// The getter returns a clone so callers cannot alter the shared default. The setter
        /// ignores the current instance and restores the built-in tree on null. Otherwise it checks
        /// the new tree against the current default with BaseTreeNode.Validate before storing it.
        /// </summary>
        public static ThemeV3 DefaultTheme
        {
            get
            {
                return (ThemeV3)_defaultTheme.Clone();
            }
            set
            {
                if (value == _defaultTheme) return;
                if (value == null)
                {
                    _defaultTheme = CreateDefaultTheme();
                    return;
                }

                BaseTreeNode.Validate(_defaultTheme, value, true, true);

                _defaultTheme = value;
            }
        }

        #endregion

        /// <summary>
        /// components owns both timers, so disposing it also disposes them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The settings monitor timer starts enabled, so auto-save is on by default, while the fade
        /// timer starts stopped. KeyPreview lets OnKeyDown and OnKeyPress see keys first.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();

            _TimerCloseForm = new System.Windows.Forms.Timer(components);
            _TimerChangeSettingsMonitor = new System.Windows.Forms.Timer(components);
            _btnClose = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // _TimerCloseForm
            // 
            _TimerCloseForm.Tick += new EventHandler(_TimerCloseForm_Tick);
            // 
            // _TimerChangeSettingsMonitor
            // 
            _TimerChangeSettingsMonitor.Enabled = true;
            _TimerChangeSettingsMonitor.Tick += new EventHandler(_TimerSettingsChangeMonitor_Tick);
            // 
            // _btnClose
            // 
            _btnClose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            _btnClose.BackColor = System.Drawing.Color.LightCoral;
            _btnClose.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            _btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold);
            _btnClose.ForeColor = System.Drawing.Color.White;
            _btnClose.Location = new System.Drawing.Point(91, 2);
            _btnClose.Margin = new System.Windows.Forms.Padding(0);
            _btnClose.Name = "_btnClose";
            _btnClose.Size = new System.Drawing.Size(17, 17);
            _btnClose.TabIndex = 1;
            _btnClose.Text = "X";
            _btnClose.Click += new EventHandler(_btnClose_Click);
            _btnClose.MouseEnter += new EventHandler(_btnClose_MouseEnter);
            _btnClose.MouseLeave += new EventHandler(_btnClose_MouseLeave);
            // 
            // SettingsEditorForm
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(110, 220);
            Controls.Add(_btnClose);
            DoubleBuffered = true;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            KeyPreview = true;
            Name = "SettingsEditorForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            ResumeLayout(false);

        }
    }
}

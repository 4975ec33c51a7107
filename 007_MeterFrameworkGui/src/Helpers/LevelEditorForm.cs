/*
 * Pop-up editor for one numeric level, using a vertical track bar above a label and a text box.
 * Init maps the Min..Max range onto integer ticks with value = _A * tick + _B, where _A is a power
 * of ten. Whichever control changes writes _Value, updates the other control and calls
 * SettingsChanged. Set Min, Max and Level before InitSettings runs, because Init reads the range
 * and places the bar from the current value. Enter and Esc in the text box are counted, so the
 * first press only applies or reverts the text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ValreNor;
using BrireDex.Theme;

namespace MeterFramework.Gui.Helpers
{
    /// <summary>
    /// Форма редактора уровней.
    /// </summary>
    public class LevelEditorForm : SettingsEditorForm
    {
        #region Константы

        /// <summary>
        /// Количество тиков полосы прокрутки.
        /// </summary>
        private const int N = 100000;

        #endregion

        #region Переменные и константы

        /// <summary>
        /// Размер одного тика.
        /// </summary>
        private double _A;

        /// <summary>
        /// Смещение.
        /// </summary>
        private double _B;

        /// <summary>
        /// Текущее значения.
        /// </summary>
        protected double _Value;

        /// <summary>
        /// Максимальное значения.
        /// </summary>
        private double _MaxValue = 1000;

        /// <summary>
        /// Минимально значение.
        /// </summary>
        private double _MinValue;

        /// <summary>
        /// Количество нажатий ESC.
        /// </summary>
        private int _ESCpressCount;

        /// <summary>
        /// Количество нажатий ENTER.
        /// </summary>
        private int _ENTERpressCount;

        #endregion

        #region свойства

        /// <summary>
        /// Единица измерения.
        /// </summary>
        public string Units { get; set; }

        /// <summary>
        /// Минимальное значение уровня.
        /// </summary>
        public double Min { get; set; }

        /// <summary>
        /// Максимальное значения уровня.
        /// </summary>
        public double Max { get; set; }

        /// <summary>
        /// Настраиваемое значение.
        /// </summary>
        public double Level { get { return _Value; } set { _Value = value; } }

        #endregion

        #region Методы

        /// <summary>
        /// Конструктор.
        /// </summary>
        public LevelEditorForm()
        {
            InitializeComponent();
        }

        protected override bool InitSettings()
        {
            Init(Min, Max);
            return true;
        }

        /// <summary>
        /// Инициализирует полосу прокрутки.
        /// </summary>
        /// <param name="min">Минимальное значения.</param>
        /// <param name="max">Максимальное значения.</param>
        protected void Init(double min, double max)
        {
            double delta = max - min;
            // An empty or inverted range disables both controls and only shows the current value.
            if (delta <= 0)
            {
                _TrackBar.Enabled = false;
                _TextBoxValue.Enabled = false;
                _TrackBar.Value = 0;
                SetTextBoxValue();
                return;
            }

            // The step is the power of ten at or below one ten-thousandth of the range, so the bar
            // spans from 10,000 to just under 100,000 ticks. For Min 0 and Max 10: 10 / 100000 *
            // 10 = 0.001, log10 gives -3, the step is 0.001, and the bar runs from tick 0 to
            // 10,000.
            double tick0 = delta / N * 10;
            tick0 = Math.Pow(10, Math.Floor(Math.Log10(tick0)));
            _MaxValue = Math.Floor(max / tick0) * tick0;
            _MinValue = Math.Floor(min / tick0) * tick0;
            // The offset is Min rounded down to the step, so every tick lands on a multiple of the
            // step. The lowest allowed value is Min rounded up, so it stays inside the range: Min
            // 0.0004 with step 0.001 gives _B = 0 and _MinValue = 0.001.
            _B = _MinValue;
            _A = tick0;
            _MinValue = Math.Ceiling(min / tick0) * tick0;

            _TrackBar.Maximum = ConvertToTick(_MaxValue);
            _TrackBar.Minimum = ConvertToTick(_MinValue);
            // Arrow keys move the bar 10 ticks and page keys move it 100, replacing the designer
            // values.
            _TrackBar.SmallChange = 10;
            _TrackBar.LargeChange = 100;
            _TrackBar.TickFrequency = _TrackBar.Maximum / 20;

            // The tick is clamped because TrackBar.Value throws outside Minimum..Maximum. If the
            // position changes, ValueChanged fires and rewrites _Value from the tick, snapping it
            // to the grid and calling SettingsChanged during initialisation.
            _TrackBar.Value = MathLib.Bound(ConvertToTick(_Value), _TrackBar.Minimum, _TrackBar.Maximum);
            SetTextBoxValue();
        }

        private double ConvertToValue(int tick)
        {
            return _A * tick + _B;
        }

        private int ConvertToTick(double value)
        {
            // Rounds to the nearest tick: with _A = 0.001 and _B = 0, the value 2.5004 becomes
            // tick 2500, which converts back to 2.5.
            return (int)Math.Round((value - _B) / _A);
        }

        private void _TrackBar_ValueChanged(object sender, EventArgs e)
        {
            _Value = ConvertToValue(_TrackBar.Value);
            SetTextBoxValue();
            SettingsChanged();
        }

        private void ApplyTextBoxValue()
        {
            try
            {
                // If parsing throws, _Value keeps its old value, the error is reported and the
                // text is rewritten from _Value.
                _Value = FloatNumberFormatter.ToDouble(_TextBoxValue.Text, Units);
            }
            catch (Exception e)
            {
                MessageLib.OutputException(e);
                SetTextBoxValue();
                return;
            }

            // The value is clamped to the grid-aligned _MinValue and _MaxValue, not to Min and
            // Max.
            if (_Value > _MaxValue)
            {
                _Value = _MaxValue;
                SetTextBoxValue();
            }
            else if (_Value < _MinValue)
            {
                _Value = _MinValue;
                SetTextBoxValue();
            }

            // Setting the bar raises ValueChanged only when the tick differs, so a typed 2.5004
            // normally snaps to 2.5 through the handler, which also calls SettingsChanged. If the
            // bar was already at 2500, the unsnapped value is kept.
            _TrackBar.Value = ConvertToTick(_Value);
            SettingsChanged();
        }

        /// <summary>
        /// Устанавливает значение в _TextBoxValue.
        /// </summary>
        private void SetTextBoxValue()
        {
            _TextBoxValue.Text = FloatNumberFormatter.ToString(_Value, Units);
        }

        private void _TextBoxValue_Leave(object sender, EventArgs e)
        {
            ApplyTextBoxValue();
        }

        private void _TextBoxValue_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter (13) applies the text and Esc (27) rewrites it from _Value. Each resets the
            // other's count and any other key resets both, so only consecutive presses add up.
            if (e.KeyChar == (char)13)
            {
                ApplyTextBoxValue();
                _ENTERpressCount++;
                _ESCpressCount = 0;
            }
            else if (e.KeyChar == (char)27)
            {
                SetTextBoxValue();
                _ESCpressCount++;
                _ENTERpressCount = 0;
            }
            else
            {
                _ESCpressCount = 0;
                _ENTERpressCount = 0;
            }
        }

        protected override bool OnESCKeyPress()
        {
            // While the text box has focus and no Esc has been counted, false is returned and the
            // base handling is skipped; otherwise base.OnESCKeyPress decides.
            if (ActiveControl == _TextBoxValue && _ESCpressCount < 1)
                return false;
            else
                return base.OnESCKeyPress();
        }

        protected override bool OnENTERKeyPress()
        {
            // Same rule as the Esc case, using the Enter count.
            if (ActiveControl == _TextBoxValue && _ENTERpressCount < 1)
                return false;
            else
                return base.OnENTERKeyPress();
        }

        protected override void ApplyTheme()
        {
            base.ApplyTheme();

            // The colours come from the theme nodes BackColor, ForeColor and TextBoxColor; the
            // bar, the label and the text box share ForeColor.
            _TrackBar.BackColor = Theme.NodeByPath<ThemeColorV3>("BackColor").Color;
            Color c = Theme.NodeByPath<ThemeColorV3>("ForeColor").Color;
            _TrackBar.ForeColor = c;
            _labelValue.ForeColor = c;
            _TextBoxValue.ForeColor = c;
            _TextBoxValue.BackColor = Theme.NodeByPath<ThemeColorV3>("TextBoxColor").Color;
        }

        #endregion

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this._TrackBar = new System.Windows.Forms.TrackBar();
            this._TextBoxValue = new System.Windows.Forms.TextBox();
            this._labelValue = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._TrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // _btnClose
            // 
            this._btnClose.Location = new System.Drawing.Point(59, 2);
            // 
            // _TrackBar
            // 
            this._TrackBar.LargeChange = 1000;
            this._TrackBar.Location = new System.Drawing.Point(16, 7);
            this._TrackBar.Maximum = 100000;
            this._TrackBar.Name = "_TrackBar";
            this._TrackBar.Orientation = System.Windows.Forms.Orientation.Vertical;
            this._TrackBar.Size = new System.Drawing.Size(45, 227);
            this._TrackBar.SmallChange = 100;
            this._TrackBar.TabIndex = 0;
            this._TrackBar.TickFrequency = 10000;
            this._TrackBar.TickStyle = System.Windows.Forms.TickStyle.Both;
            this._TrackBar.ValueChanged += new System.EventHandler(this._TrackBar_ValueChanged);
            // 
            // _TextBoxValue
            // 
            this._TextBoxValue.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._TextBoxValue.Location = new System.Drawing.Point(5, 257);
            this._TextBoxValue.Name = "_TextBoxValue";
            this._TextBoxValue.Size = new System.Drawing.Size(68, 21);
            this._TextBoxValue.TabIndex = 2;
            this._TextBoxValue.Text = "3.32";
            this._TextBoxValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this._TextBoxValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._TextBoxValue_KeyPress);
            this._TextBoxValue.Leave += new System.EventHandler(this._TextBoxValue_Leave);
            // 
            // _labelValue
            // 
            this._labelValue.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._labelValue.Location = new System.Drawing.Point(5, 237);
            this._labelValue.Name = "_labelValue";
            this._labelValue.Size = new System.Drawing.Size(68, 20);
            this._labelValue.TabIndex = 3;
            this._labelValue.Text = "Значение:";
            this._labelValue.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // LevelEditorForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(78, 283);
            this.CloseBtnVisible = true;
            this.ControlBox = false;
            this.Controls.Add(this._TrackBar);
            this.Controls.Add(this._labelValue);
            this.Controls.Add(this._TextBoxValue);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LevelEditorForm";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Controls.SetChildIndex(this._TextBoxValue, 0);
            this.Controls.SetChildIndex(this._labelValue, 0);
            this.Controls.SetChildIndex(this._TrackBar, 0);
            this.Controls.SetChildIndex(this._btnClose, 0);
            ((System.ComponentModel.ISupportInitialize)(this._TrackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.TrackBar _TrackBar;
        private System.Windows.Forms.TextBox _TextBoxValue;
        private System.Windows.Forms.Label _labelValue;
    }
}

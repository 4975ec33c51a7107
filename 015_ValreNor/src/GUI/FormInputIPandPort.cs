/*
 * Runs a modal dialog for entering an IPv4/IPv6 address and a port. The caller presets IPAddress
 * and Port, shows the form, and reads both back after OK. Each text change re-parses its box,
 * records any error in the ErrorProvider, and enables OK only when both boxes are error-free. A
 * one-second timer pings the current address and colours the LED green or red, with a matching
 * tooltip.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace ValreNor.GUI
{
    public class FormInputIPandPort : Form
    {
        public FormInputIPandPort()
        {
            InitializeComponent();
        }

        public IPAddress IPAddress
        {
            get { return _IP; }
            set { _IP = value; }
        }

        public UInt32 Port
        {
            get { return _Port; }
            set { _Port = value; }
        }

        /// <summary>
        /// Runs on every timer tick with the last parsed address, which is IPAddress.None whenever
        /// the box holds invalid text. The 100 passed to PingTest looks like a timeout.
        /// </summary>
        private void PingDevice()
        {
            if (NetLib.PingTest(_IP, 100))
            {
                _Led.ColorTrue = Color.Lime;
                _ToolTip.SetToolTip(_Led, "IP адрес " + _IP.ToString() + " доступен");
            }
            else
            {
                _Led.ColorTrue = Color.Red;
                _ToolTip.SetToolTip(_Led, "IP адрес " + _IP.ToString() + " недоступен");
            };
        }

        /// <summary>
        /// The timer is enabled in InitializeComponent with a 1000 ms interval, so pinging starts
        /// as soon as the form exists, before Shown fills the boxes.
        /// </summary>
        private void _Timer_Tick(object sender, EventArgs e)
        {
            PingDevice();
        }

        private void TestInputs()
        {
            // OK is enabled only when neither box has an error text set. An empty error string is
            // what the two TextChanged handlers store on success.
            bool enabled = _ErrorProvider.GetError(_TextBoxIPAddress) == string.Empty && _ErrorProvider.GetError(_TextBoxPort) == string.Empty;

            _BtnOk.Enabled = enabled;
        }

        private void _TextBoxIPAddress_TextChanged(object sender, EventArgs e)
        {
            try
            {
                _IP = IPAddress.Parse(_TextBoxIPAddress.Text);
                if (_IP.Equals(IPAddress.None)) 
                    throw new Exception("IP адрес введен с ошибкой");

                _ErrorProvider.SetError(_TextBoxIPAddress, string.Empty);
            }
            catch (Exception Ex)
            {
                _ErrorProvider.SetError(_TextBoxIPAddress, Ex.Message);
                // The field is reset to the None marker, so Shown and callers see "no address"
                // rather than the last valid one.
                _IP = IPAddress.None;
            }

            TestInputs();
        }

        private void _TextBoxPort_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Empty, non-numeric, negative or too-large text throws. The catch then stores the
                // message and sets the port to 0.
                _Port = Convert.ToUInt32(_TextBoxPort.Text);
                _ErrorProvider.SetError(_TextBoxPort, string.Empty);
            }
            catch (Exception Ex)
            {
                _ErrorProvider.SetError(_TextBoxPort, Ex.Message);
                _Port = 0;
            }

            TestInputs();
        }

        private void FormInputIPandPort_Shown(object sender, EventArgs e)
        {
            // Writing the Text properties below fires the TextChanged handlers, which re-validate
            // both values and set the OK button state for the preset values.
            if (_IP == IPAddress.None)
            {
                _TextBoxIPAddress.Text = "";
            }
            else
            {
                _TextBoxIPAddress.Text = _IP.ToString();
            }

            _TextBoxPort.Text = _Port.ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormInputIPandPort));
            this._TextBoxIPAddress = new System.Windows.Forms.TextBox();
            this._TextBoxPort = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this._BtnOk = new System.Windows.Forms.Button();
            this._BtnCancel = new System.Windows.Forms.Button();
            this._Timer = new System.Windows.Forms.Timer(this.components);
            this._ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this._Led = new ValreNor.GUI.LEDContol();
            this._ToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this._ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // _TextBoxIPAddress
            // 
            resources.ApplyResources(this._TextBoxIPAddress, "_TextBoxIPAddress");
            this._ErrorProvider.SetIconPadding(this._TextBoxIPAddress, ((int)(resources.GetObject("_TextBoxIPAddress.IconPadding"))));
            this._TextBoxIPAddress.Name = "_TextBoxIPAddress";
            this._TextBoxIPAddress.TextChanged += new System.EventHandler(this._TextBoxIPAddress_TextChanged);
            // 
            // _TextBoxPort
            // 
            resources.ApplyResources(this._TextBoxPort, "_TextBoxPort");
            this._ErrorProvider.SetIconPadding(this._TextBoxPort, ((int)(resources.GetObject("_TextBoxPort.IconPadding"))));
            this._TextBoxPort.Name = "_TextBoxPort";
            this._TextBoxPort.TextChanged += new System.EventHandler(this._TextBoxPort_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _BtnOk
            // 
            this._BtnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this._BtnOk, "_BtnOk");
            this._BtnOk.Name = "_BtnOk";
            this._BtnOk.UseVisualStyleBackColor = true;
            // 
            // _BtnCancel
            // 
            this._BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._BtnCancel, "_BtnCancel");
            this._BtnCancel.Name = "_BtnCancel";
            this._BtnCancel.UseVisualStyleBackColor = true;
            // 
            // _Timer
            // 
            this._Timer.Enabled = true;
            this._Timer.Interval = 1000;
            this._Timer.Tick += new System.EventHandler(this._Timer_Tick);
            // 
            // _ErrorProvider
            // 
            this._ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this._ErrorProvider.ContainerControl = this;
            // 
            // _Led
            // 
            this._Led.ColorFalse = System.Drawing.Color.DarkRed;
            this._Led.ColorTrue = System.Drawing.Color.Lime;
            resources.ApplyResources(this._Led, "_Led");
            this._Led.Name = "_Led";
            this._Led.State = true;
            // 
            // FormInputIPandPort
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._Led);
            this.Controls.Add(this._BtnCancel);
            this.Controls.Add(this._BtnOk);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._TextBoxPort);
            this.Controls.Add(this._TextBoxIPAddress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "FormInputIPandPort";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Shown += new System.EventHandler(this.FormInputIPandPort_Shown);
            ((System.ComponentModel.ISupportInitialize)(this._ErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private IContainer components;
        private TextBox _TextBoxIPAddress;
        private TextBox _TextBoxPort;
        private Label label1;
        private Label label2;
        private Button _BtnOk;
        private Button _BtnCancel;
        private LEDContol _Led;
        private Timer _Timer;
        private ErrorProvider _ErrorProvider;
        private ToolTip _ToolTip;

        private IPAddress _IP = IPAddress.None;
        private UInt32 _Port;
    }
}

namespace Multimeter
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this._mainMenu = new System.Windows.Forms.MenuStrip();
            this._menuItemConnectionType = new System.Windows.Forms.ToolStripComboBox();
            this._menuItemSettings = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemNetAddress = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemIPCaption = new System.Windows.Forms.ToolStripMenuItem();
            this._menuTextBoxIP = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._menuItemPortCaption = new System.Windows.Forms.ToolStripMenuItem();
            this._menuTextBoxPort = new System.Windows.Forms.ToolStripTextBox();
            this._menuItemInputs = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemV1 = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemV2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._menuItemA1 = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemA2 = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemAccuracy = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemDigitsV = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItem2digitV = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItem3digitV = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItem4digitV = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItem5digitV = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this._menuItemDigitsA = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItem2digitA = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItem3digitA = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItem4digitA = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItem5digitA = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItem6digitA = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemSetZero = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemSetZeroV1 = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemSetZeroV2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this._menuItemSetZeroA1 = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemSetZeroA2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this._menuItemOpenTemplate = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemSaveTemplate = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this._menuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
            this._deviceList = new System.Windows.Forms.ToolStripComboBox();
            this._dockingContainer = new ValreNor.DockExtension.DockingContainer();
            this._boxV1 = new Multimeter.DisplayBox();
            this._boxV2 = new Multimeter.DisplayBox();
            this._boxA1 = new Multimeter.DisplayBox();
            this._boxA2 = new Multimeter.DisplayBox();
            this._mainMenu.SuspendLayout();
            this._dockingContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // _mainMenu
            // 
            this._mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._menuItemConnectionType,
            this._menuItemSettings,
            this.toolStripMenuItem1,
            this._deviceList});
            resources.ApplyResources(this._mainMenu, "_mainMenu");
            this._mainMenu.Name = "_mainMenu";
            // 
            // _menuItemConnectionType
            // 
            this._menuItemConnectionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._menuItemConnectionType.Name = "_menuItemConnectionType";
            resources.ApplyResources(this._menuItemConnectionType, "_menuItemConnectionType");
            this._menuItemConnectionType.SelectedIndexChanged += new System.EventHandler(this._menuItemConnectionType_SelectedIndexChanged);
            // 
            // _menuItemSettings
            // 
            this._menuItemSettings.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._menuItemNetAddress,
            this._menuItemInputs,
            this._menuItemAccuracy,
            this._menuItemSetZero,
            this.toolStripSeparator4,
            this._menuItemOpenTemplate,
            this._menuItemSaveTemplate});
            this._menuItemSettings.Name = "_menuItemSettings";
            resources.ApplyResources(this._menuItemSettings, "_menuItemSettings");
            // 
            // _menuItemNetAddress
            // 
            this._menuItemNetAddress.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._menuItemIPCaption,
            this._menuTextBoxIP,
            this.toolStripSeparator2,
            this._menuItemPortCaption,
            this._menuTextBoxPort});
            this._menuItemNetAddress.Name = "_menuItemNetAddress";
            resources.ApplyResources(this._menuItemNetAddress, "_menuItemNetAddress");
            this._menuItemNetAddress.DropDownClosed += new System.EventHandler(this._menuItemNetAddress_DropDownClosed);
            // 
            // _menuItemIPCaption
            // 
            this._menuItemIPCaption.Name = "_menuItemIPCaption";
            resources.ApplyResources(this._menuItemIPCaption, "_menuItemIPCaption");
            // 
            // _menuTextBoxIP
            // 
            resources.ApplyResources(this._menuTextBoxIP, "_menuTextBoxIP");
            this._menuTextBoxIP.Name = "_menuTextBoxIP";
            this._menuTextBoxIP.KeyUp += new System.Windows.Forms.KeyEventHandler(this._menuTextBoxIP_KeyUp);
            this._menuTextBoxIP.TextChanged += new System.EventHandler(this._menuTextBoxIP_TextChanged);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // _menuItemPortCaption
            // 
            this._menuItemPortCaption.Name = "_menuItemPortCaption";
            resources.ApplyResources(this._menuItemPortCaption, "_menuItemPortCaption");
            // 
            // _menuTextBoxPort
            // 
            resources.ApplyResources(this._menuTextBoxPort, "_menuTextBoxPort");
            this._menuTextBoxPort.Name = "_menuTextBoxPort";
            this._menuTextBoxPort.KeyUp += new System.Windows.Forms.KeyEventHandler(this._menuTextBoxPort_KeyUp);
            this._menuTextBoxPort.TextChanged += new System.EventHandler(this._menuTextBoxPort_TextChanged);
            // 
            // _menuItemInputs
            // 
            this._menuItemInputs.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._menuItemV1,
            this._menuItemV2,
            this.toolStripSeparator1,
            this._menuItemA1,
            this._menuItemA2});
            this._menuItemInputs.Name = "_menuItemInputs";
            resources.ApplyResources(this._menuItemInputs, "_menuItemInputs");
            // 
            // _menuItemV1
            // 
            this._menuItemV1.CheckOnClick = true;
            this._menuItemV1.Name = "_menuItemV1";
            resources.ApplyResources(this._menuItemV1, "_menuItemV1");
            this._menuItemV1.CheckedChanged += new System.EventHandler(this._InputsMenuItem_CheckedChanged);
            // 
            // _menuItemV2
            // 
            this._menuItemV2.CheckOnClick = true;
            this._menuItemV2.Name = "_menuItemV2";
            resources.ApplyResources(this._menuItemV2, "_menuItemV2");
            this._menuItemV2.CheckedChanged += new System.EventHandler(this._InputsMenuItem_CheckedChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // _menuItemA1
            // 
            this._menuItemA1.CheckOnClick = true;
            this._menuItemA1.Name = "_menuItemA1";
            resources.ApplyResources(this._menuItemA1, "_menuItemA1");
            this._menuItemA1.CheckedChanged += new System.EventHandler(this._InputsMenuItem_CheckedChanged);
            // 
            // _menuItemA2
            // 
            this._menuItemA2.CheckOnClick = true;
            this._menuItemA2.Name = "_menuItemA2";
            resources.ApplyResources(this._menuItemA2, "_menuItemA2");
            this._menuItemA2.CheckedChanged += new System.EventHandler(this._InputsMenuItem_CheckedChanged);
            // 
            // _menuItemAccuracy
            // 
            this._menuItemAccuracy.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._menuItemDigitsV,
            this._menuItem2digitV,
            this._menuItem3digitV,
            this._menuItem4digitV,
            this._menuItem5digitV,
            this.toolStripSeparator3,
            this._menuItemDigitsA,
            this._menuItem2digitA,
            this._menuItem3digitA,
            this._menuItem4digitA,
            this._menuItem5digitA,
            this._menuItem6digitA});
            this._menuItemAccuracy.Name = "_menuItemAccuracy";
            resources.ApplyResources(this._menuItemAccuracy, "_menuItemAccuracy");
            // 
            // _menuItemDigitsV
            // 
            this._menuItemDigitsV.Name = "_menuItemDigitsV";
            resources.ApplyResources(this._menuItemDigitsV, "_menuItemDigitsV");
            // 
            // _menuItem2digitV
            // 
            this._menuItem2digitV.Name = "_menuItem2digitV";
            resources.ApplyResources(this._menuItem2digitV, "_menuItem2digitV");
            this._menuItem2digitV.Click += new System.EventHandler(this._menuItemDigitV_Click);
            // 
            // _menuItem3digitV
            // 
            this._menuItem3digitV.Name = "_menuItem3digitV";
            resources.ApplyResources(this._menuItem3digitV, "_menuItem3digitV");
            this._menuItem3digitV.Click += new System.EventHandler(this._menuItemDigitV_Click);
            // 
            // _menuItem4digitV
            // 
            this._menuItem4digitV.Name = "_menuItem4digitV";
            resources.ApplyResources(this._menuItem4digitV, "_menuItem4digitV");
            this._menuItem4digitV.Click += new System.EventHandler(this._menuItemDigitV_Click);
            // 
            // _menuItem5digitV
            // 
            this._menuItem5digitV.Checked = true;
            this._menuItem5digitV.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this._menuItem5digitV.Name = "_menuItem5digitV";
            resources.ApplyResources(this._menuItem5digitV, "_menuItem5digitV");
            this._menuItem5digitV.Click += new System.EventHandler(this._menuItemDigitV_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // _menuItemDigitsA
            // 
            this._menuItemDigitsA.Name = "_menuItemDigitsA";
            resources.ApplyResources(this._menuItemDigitsA, "_menuItemDigitsA");
            // 
            // _menuItem2digitA
            // 
            this._menuItem2digitA.Name = "_menuItem2digitA";
            resources.ApplyResources(this._menuItem2digitA, "_menuItem2digitA");
            this._menuItem2digitA.Click += new System.EventHandler(this._menuItemDigitA_Click);
            // 
            // _menuItem3digitA
            // 
            this._menuItem3digitA.Name = "_menuItem3digitA";
            resources.ApplyResources(this._menuItem3digitA, "_menuItem3digitA");
            this._menuItem3digitA.Click += new System.EventHandler(this._menuItemDigitA_Click);
            // 
            // _menuItem4digitA
            // 
            this._menuItem4digitA.Name = "_menuItem4digitA";
            resources.ApplyResources(this._menuItem4digitA, "_menuItem4digitA");
            this._menuItem4digitA.Click += new System.EventHandler(this._menuItemDigitA_Click);
            // 
            // _menuItem5digitA
            // 
            this._menuItem5digitA.Checked = true;
            this._menuItem5digitA.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this._menuItem5digitA.Name = "_menuItem5digitA";
            resources.ApplyResources(this._menuItem5digitA, "_menuItem5digitA");
            this._menuItem5digitA.Click += new System.EventHandler(this._menuItemDigitA_Click);
            // 
            // _menuItem6digitA
            // 
            this._menuItem6digitA.Name = "_menuItem6digitA";
            resources.ApplyResources(this._menuItem6digitA, "_menuItem6digitA");
            this._menuItem6digitA.Click += new System.EventHandler(this._menuItemDigitA_Click);
            // 
            // _menuItemSetZero
            // 
            this._menuItemSetZero.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._menuItemSetZeroV1,
            this._menuItemSetZeroV2,
            this.toolStripSeparator5,
            this._menuItemSetZeroA1,
            this._menuItemSetZeroA2});
            this._menuItemSetZero.Name = "_menuItemSetZero";
            resources.ApplyResources(this._menuItemSetZero, "_menuItemSetZero");
            // 
            // _menuItemSetZeroV1
            // 
            this._menuItemSetZeroV1.Name = "_menuItemSetZeroV1";
            resources.ApplyResources(this._menuItemSetZeroV1, "_menuItemSetZeroV1");
            this._menuItemSetZeroV1.Click += new System.EventHandler(this._menuItemSetZero_Click);
            // 
            // _menuItemSetZeroV2
            // 
            this._menuItemSetZeroV2.Name = "_menuItemSetZeroV2";
            resources.ApplyResources(this._menuItemSetZeroV2, "_menuItemSetZeroV2");
            this._menuItemSetZeroV2.Click += new System.EventHandler(this._menuItemSetZero_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // _menuItemSetZeroA1
            // 
            this._menuItemSetZeroA1.Name = "_menuItemSetZeroA1";
            resources.ApplyResources(this._menuItemSetZeroA1, "_menuItemSetZeroA1");
            this._menuItemSetZeroA1.Click += new System.EventHandler(this._menuItemSetZero_Click);
            // 
            // _menuItemSetZeroA2
            // 
            this._menuItemSetZeroA2.Name = "_menuItemSetZeroA2";
            resources.ApplyResources(this._menuItemSetZeroA2, "_menuItemSetZeroA2");
            this._menuItemSetZeroA2.Click += new System.EventHandler(this._menuItemSetZero_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // _menuItemOpenTemplate
            // 
            this._menuItemOpenTemplate.Name = "_menuItemOpenTemplate";
            resources.ApplyResources(this._menuItemOpenTemplate, "_menuItemOpenTemplate");
            this._menuItemOpenTemplate.Click += new System.EventHandler(this._menuItemOpenTemplate_Click);
            // 
            // _menuItemSaveTemplate
            // 
            this._menuItemSaveTemplate.Name = "_menuItemSaveTemplate";
            resources.ApplyResources(this._menuItemSaveTemplate, "_menuItemSaveTemplate");
            this._menuItemSaveTemplate.Click += new System.EventHandler(this._menuItemSaveTemplate_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._menuItemAbout});
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // _menuItemAbout
            // 
            this._menuItemAbout.Name = "_menuItemAbout";
            resources.ApplyResources(this._menuItemAbout, "_menuItemAbout");
            this._menuItemAbout.Click += new System.EventHandler(this._MenuItemAbout_Click);
            // 
            // _deviceList
            // 
            this._deviceList.Name = "_deviceList";
            resources.ApplyResources(this._deviceList, "_deviceList");
            this._deviceList.SelectedIndexChanged += new System.EventHandler(this._deviceList_SelectedIndexChanged);
            // 
            // _dockingContainer
            // 
            resources.ApplyResources(this._dockingContainer, "_dockingContainer");
            this._dockingContainer.Controls.Add(this._boxV1);
            this._dockingContainer.Controls.Add(this._boxV2);
            this._dockingContainer.Controls.Add(this._boxA1);
            this._dockingContainer.Controls.Add(this._boxA2);
            this._dockingContainer.Name = "_dockingContainer";
            // 
            // _boxV1
            // 
            this._boxV1.Active = false;
            this._boxV1.ActiveRange = 0;
            this._boxV1.BorderColor = System.Drawing.Color.Gray;
            this._boxV1.Caption = "V1";
            this._boxV1.DigitCount = 4;
            resources.ApplyResources(this._boxV1, "_boxV1");
            this._boxV1.Name = "_boxV1";
            this._boxV1.Range0 = "±30 В";
            this._boxV1.Range1 = "±1 мA";
            this._boxV1.RangeCount = 1;
            this._boxV1.Units = "В";
            this._boxV1.Value = double.NaN;
            // 
            // _boxV2
            // 
            this._boxV2.Active = false;
            this._boxV2.ActiveRange = 0;
            this._boxV2.BorderColor = System.Drawing.Color.Gray;
            this._boxV2.Caption = "V2";
            this._boxV2.DigitCount = 4;
            resources.ApplyResources(this._boxV2, "_boxV2");
            this._boxV2.Name = "_boxV2";
            this._boxV2.Range0 = "±30 В";
            this._boxV2.Range1 = "±1 мA";
            this._boxV2.RangeCount = 1;
            this._boxV2.Units = "В";
            this._boxV2.Value = double.NaN;
            // 
            // _boxA1
            // 
            this._boxA1.Active = false;
            this._boxA1.ActiveRange = 0;
            this._boxA1.BorderColor = System.Drawing.Color.Gray;
            this._boxA1.Caption = "A1";
            this._boxA1.DigitCount = 4;
            resources.ApplyResources(this._boxA1, "_boxA1");
            this._boxA1.Name = "_boxA1";
            this._boxA1.Range0 = "±1 А";
            this._boxA1.Range1 = "±10 мA";
            this._boxA1.RangeCount = 2;
            this._boxA1.Units = "А";
            this._boxA1.Value = double.NaN;
            this._boxA1.OnNeedNewRange += new System.EventHandler<Multimeter.DisplayBox.NeedNewRangeEventArgs>(this._boxI_OnNeedNewRange);
            // 
            // _boxA2
            // 
            this._boxA2.Active = false;
            this._boxA2.ActiveRange = 0;
            this._boxA2.BorderColor = System.Drawing.Color.Gray;
            this._boxA2.Caption = "A2";
            this._boxA2.DigitCount = 4;
            resources.ApplyResources(this._boxA2, "_boxA2");
            this._boxA2.Name = "_boxA2";
            this._boxA2.Range0 = "±1 А";
            this._boxA2.Range1 = "±1 мA";
            this._boxA2.RangeCount = 2;
            this._boxA2.Units = "А";
            this._boxA2.Value = double.NaN;
            this._boxA2.OnNeedNewRange += new System.EventHandler<Multimeter.DisplayBox.NeedNewRangeEventArgs>(this._boxI_OnNeedNewRange);
            // 
            // MainForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._dockingContainer);
            this.Controls.Add(this._mainMenu);
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this._mainMenu.ResumeLayout(false);
            this._mainMenu.PerformLayout();
            this._dockingContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private ValreNor.DockExtension.DockingContainer _dockingContainer;
        private Multimeter.DisplayBox _boxV1;
        private Multimeter.DisplayBox _boxV2;
        private Multimeter.DisplayBox _boxA1;
        private Multimeter.DisplayBox _boxA2;
        private System.Windows.Forms.MenuStrip _mainMenu;
        private System.Windows.Forms.ToolStripMenuItem _menuItemSettings;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem _menuItemNetAddress;
        private System.Windows.Forms.ToolStripMenuItem _menuItemIPCaption;
        private System.Windows.Forms.ToolStripMenuItem _menuItemPortCaption;
        private System.Windows.Forms.ToolStripTextBox _menuTextBoxIP;
        private System.Windows.Forms.ToolStripTextBox _menuTextBoxPort;
        private System.Windows.Forms.ToolStripMenuItem _menuItemAbout;
        private System.Windows.Forms.ToolStripMenuItem _menuItemInputs;
        private System.Windows.Forms.ToolStripMenuItem _menuItemV1;
        private System.Windows.Forms.ToolStripMenuItem _menuItemV2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem _menuItemA1;
        private System.Windows.Forms.ToolStripMenuItem _menuItemA2;
        private System.Windows.Forms.ToolStripMenuItem _menuItemAccuracy;
        private System.Windows.Forms.ToolStripMenuItem _menuItemDigitsV;
        private System.Windows.Forms.ToolStripMenuItem _menuItemDigitsA;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem _menuItem4digitV;
        private System.Windows.Forms.ToolStripMenuItem _menuItem5digitV;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem _menuItem4digitA;
        private System.Windows.Forms.ToolStripMenuItem _menuItem5digitA;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem _menuItemOpenTemplate;
        private System.Windows.Forms.ToolStripMenuItem _menuItemSaveTemplate;
        private System.Windows.Forms.ToolStripMenuItem _menuItem2digitV;
        private System.Windows.Forms.ToolStripMenuItem _menuItem3digitV;
        private System.Windows.Forms.ToolStripMenuItem _menuItem2digitA;
        private System.Windows.Forms.ToolStripMenuItem _menuItem3digitA;
        private System.Windows.Forms.ToolStripComboBox _menuItemConnectionType;
        private System.Windows.Forms.ToolStripComboBox _deviceList;
        private System.Windows.Forms.ToolStripMenuItem _menuItem6digitA;
        private System.Windows.Forms.ToolStripMenuItem _menuItemSetZero;
        private System.Windows.Forms.ToolStripMenuItem _menuItemSetZeroV1;
        private System.Windows.Forms.ToolStripMenuItem _menuItemSetZeroV2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem _menuItemSetZeroA1;
        private System.Windows.Forms.ToolStripMenuItem _menuItemSetZeroA2;
    }
}

/*
 * Lets the user pick a .doc file from a folder to base a report on, and is shown as a modal
 * dialog. The caller must set ReportTemplateDir before showing it. Each time the form is shown,
 * the list is rebuilt from that folder. Selecting an entry copies the matching full path into
 * SelectedReportTemplate and enables the OK button, which the caller reads after the dialog closes
 * with OK.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace MeterFramework.App
{
    public partial class FormSelectReportTemplate : Form
    {
        /// <summary>
        /// Kept in the same order as the list box items, so a list index maps straight to the file
        /// at the same position here.
        /// </summary>
        private FileInfo[] _ReportTemplateFiles;

        public FormSelectReportTemplate()
            : base()
        {
            InitializeComponent();
        }

        public string ReportTemplateDir { get; set; }
        public string SelectedReportTemplate { get; set; }

        private void FormSelectReportTemplate_Shown(object sender, EventArgs e)
        {
            InitTemplateList();
        }

        private void InitTemplateList()
        {
            // Clearing the selection and disabling OK on every rebuild means no earlier choice
            // survives a second showing.
            _ListBoxReportTemlates.Items.Clear();
            SelectedReportTemplate = null;
            _BtnOk.Enabled = false;
            // ReportTemplateDir must already be set here, because DirectoryInfo throws on null.
            DirectoryInfo dir = new DirectoryInfo(ReportTemplateDir);
            // A missing folder and a folder with no matching files both end in the same message,
            // with the list hidden.
            if (!dir.Exists)
            {
                DisableTemplateList();
                return;
            }
            _ReportTemplateFiles = dir.GetFiles("*.doc");
            if (_ReportTemplateFiles.Length < 1)
            {
                DisableTemplateList();
                return;
            }
            foreach (FileInfo file in _ReportTemplateFiles)
            {
                _ListBoxReportTemlates.Items.Add(file.Name);
            }
        }

        private void DisableTemplateList()
        {
            _TextBoxMsg.Text = "Папка '" + ReportTemplateDir + "' не содержит шаблонов для отчетов.";
            _TextBoxMsg.Visible = true;
            _ListBoxReportTemlates.Visible = false;
            _BtnOk.Enabled = false;
        }

        private void _ListBoxReportTemlates_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_ListBoxReportTemlates.SelectedIndex < 0)
            {
                _BtnOk.Enabled = false;
                return;
            }
            _BtnOk.Enabled = true;
            // Example: selecting the third entry gives index 2, so the path becomes
            // _ReportTemplateFiles[2].FullName.
            SelectedReportTemplate = _ReportTemplateFiles[_ListBoxReportTemlates.SelectedIndex].FullName;
        }

        private void _ListBoxReportTemlates_DoubleClick(object sender, EventArgs e)
        {
            if (_ListBoxReportTemlates.SelectedIndex < 0) return;
            // Setting DialogResult closes the modal dialog with OK, and SelectedReportTemplate is
            // already set by the selection change.
            DialogResult = DialogResult.OK;
            return;
        }

        public event EventHandler OnNeedPrintThemeEdit;       
        private void _btnPrintThemeEditor_Click(object sender, EventArgs e)
        {
            EventHandler handler = OnNeedPrintThemeEdit;
            if (handler != null)
            {                
                handler(this, EventArgs.Empty);
            }
        }
    }
}

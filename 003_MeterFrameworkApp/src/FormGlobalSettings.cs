using System;
using System.IO;
using System.Windows.Forms;
using MeterFramework.App.Properties;

namespace MeterFramework.App
{
    /// <summary>
    /// Диалог основных настроек приложения: папка для временных файлов измерений (со сведениями о ее диске)
    /// и интервал слежения листов.
    /// </summary>
    public partial class FormGlobalSettings : Form
    {
        private BaseGlobalSettings _settings = new BaseGlobalSettings();

        public FormGlobalSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Редактируемые настройки. Диалог работает с копией: исходный объект меняется только тем,
        /// кто примет новое значение после OK.
        /// </summary>
        public BaseGlobalSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = (value ?? new BaseGlobalSettings()).Clone();
                _TextBoxWorkSpace.Text = _settings.WorkSpace;
                // The track range is kept in seconds and edited in minutes.
                _NumTrackRange.Value = Math.Max(_NumTrackRange.Minimum, Math.Min(_NumTrackRange.Maximum, (decimal)(_settings.TrackRange / 60)));
            }
        }

        private void _BtnOk_Click(object sender, EventArgs e)
        {
            _settings.WorkSpace = _TextBoxWorkSpace.Text;
            _settings.TrackRange = (double)_NumTrackRange.Value * 60;
        }

        private void _TextBoxWorkSpace_TextChanged(object sender, EventArgs e)
        {
            UpdateDiskInfo();
        }

        private void _BtnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = Resources.FormGlobalSettings_temp_measuring_files;
                dlg.SelectedPath = _TextBoxWorkSpace.Text;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    _TextBoxWorkSpace.Text = dlg.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Сведения о диске, на котором находится выбранная папка. Для несуществующей папки поля пусты.
        /// </summary>
        private void UpdateDiskInfo()
        {
            _LabelDisk.Text = _LabelType.Text = _LabelSize.Text = _LabelFree.Text = "";
            try
            {
                if (!Directory.Exists(_TextBoxWorkSpace.Text))
                {
                    return;
                }
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(_TextBoxWorkSpace.Text)));
                _LabelDisk.Text = drive.Name;
                _LabelType.Text = drive.DriveType.ToString();
                _LabelSize.Text = drive.TotalSize.ToString("N0") + " " + Resources.FormGlobalSettings_byte;
                _LabelFree.Text = drive.AvailableFreeSpace.ToString("N0") + " " + Resources.FormGlobalSettings_byte;
            }
            catch (Exception ex)
            {
                ValreNor.MessageLib.OutputException(ex);
            }
        }
    }
}

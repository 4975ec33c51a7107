using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MeterFramework.App.Properties;

namespace MeterFramework.App
{
    /// <summary>
    /// Диалог основных настроек приложения: папка для временных файлов измерений (со сведениями о ее диске)
    /// и интервал слежения листов.
    /// </summary>
    public class FormGlobalSettings : Form
    {
        private readonly TextBox _TextBoxWorkSpace = new TextBox();
        private readonly Button _BtnBrowse = new Button();
        private readonly Label _LabelDisk = new Label();
        private readonly Label _LabelType = new Label();
        private readonly Label _LabelSize = new Label();
        private readonly Label _LabelFree = new Label();
        private readonly NumericUpDown _NumTrackRange = new NumericUpDown();
        private BaseGlobalSettings _settings = new BaseGlobalSettings();

        public FormGlobalSettings()
        {
            Text = Resources.FormGlobalSettings_Settings;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 300);
            Font = new Font("Microsoft Sans Serif", 9F);

            GroupBox groupFiles = new GroupBox { Text = Resources.FormGlobalSettings_file_location, Location = new Point(12, 8), Size = new Size(436, 176) };
            Label labelTemp = new Label { Text = Resources.FormGlobalSettings_temp_measuring_files, Location = new Point(10, 22), Size = new Size(416, 18) };
            _TextBoxWorkSpace.Location = new Point(10, 42);
            _TextBoxWorkSpace.Size = new Size(376, 22);
            _TextBoxWorkSpace.TextChanged += (o, e) => UpdateDiskInfo();
            _BtnBrowse.Text = "...";
            _BtnBrowse.Location = new Point(392, 40);
            _BtnBrowse.Size = new Size(34, 25);
            _BtnBrowse.Click += _BtnBrowse_Click;
            groupFiles.Controls.AddRange(new Control[] { labelTemp, _TextBoxWorkSpace, _BtnBrowse });
            string[] captions = { Resources.FormGlobalSettings_disk, Resources.FormGlobalSettings_type, Resources.FormGlobalSettings_size, Resources.FormGlobalSettings_free };
            Label[] values = { _LabelDisk, _LabelType, _LabelSize, _LabelFree };
            for (int i = 0; i < captions.Length; i++)
            {
                groupFiles.Controls.Add(new Label { Text = captions[i] + ":", Location = new Point(10, 76 + i * 24), Size = new Size(90, 20) });
                values[i].Location = new Point(104, 76 + i * 24);
                values[i].Size = new Size(322, 20);
                groupFiles.Controls.Add(values[i]);
            }

            GroupBox groupSheets = new GroupBox { Text = Resources.FormGlobalSettings_sheets, Location = new Point(12, 190), Size = new Size(436, 56) };
            Label labelFrame = new Label { Text = Resources.FormGlobalSettings_frame + ":", Location = new Point(10, 24), Size = new Size(90, 20) };
            _NumTrackRange.Location = new Point(104, 22);
            _NumTrackRange.Size = new Size(90, 22);
            _NumTrackRange.DecimalPlaces = 1;
            _NumTrackRange.Increment = 0.5M;
            _NumTrackRange.Minimum = 0.1M;
            _NumTrackRange.Maximum = 100000M;
            Label labelMin = new Label { Text = Resources.FormGlobalSettings_min, Location = new Point(200, 24), Size = new Size(60, 20) };
            groupSheets.Controls.AddRange(new Control[] { labelFrame, _NumTrackRange, labelMin });

            Button buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(262, 260), Size = new Size(90, 28) };
            Button buttonCancel = new Button { Text = Resources.FormGlobalSettings_Cancel, DialogResult = DialogResult.Cancel, Location = new Point(358, 260), Size = new Size(90, 28) };
            buttonOk.Click += _BtnOk_Click;

            Controls.AddRange(new Control[] { groupFiles, groupSheets, buttonOk, buttonCancel });
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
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

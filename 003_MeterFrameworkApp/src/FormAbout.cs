using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace MeterFramework.App
{
    /// <summary>
    /// Окно "О программе": значок, название и версия программы.
    /// </summary>
    public class FormAbout : Form
    {
        public FormAbout(string appName, string appVer, Icon icon)
        {
            Text = "О программе";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(340, 150);
            Font = new Font("Microsoft Sans Serif", 9F);

            PictureBox picture = new PictureBox { Location = new Point(16, 16), Size = new Size(32, 32), SizeMode = PictureBoxSizeMode.StretchImage };
            if (icon != null)
            {
                picture.Image = icon.ToBitmap();
            }

            Label labelName = new Label { Location = new Point(64, 16), Size = new Size(260, 22), Text = appName, Font = new Font(Font, FontStyle.Bold) };
            Label labelVer = new Label { Location = new Point(64, 42), Size = new Size(260, 20), Text = "Версия " + appVer };
            // The copyright line is the entry assembly's, empty when the assembly has none.
            AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute));
            Label labelCopyright = new Label { Location = new Point(64, 64), Size = new Size(260, 20), Text = copyright != null ? copyright.Copyright : "" };
            Button buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(244, 108), Size = new Size(80, 28) };

            Controls.AddRange(new Control[] { picture, labelName, labelVer, labelCopyright, buttonOk });
            AcceptButton = buttonOk;
            CancelButton = buttonOk;
        }
    }
}

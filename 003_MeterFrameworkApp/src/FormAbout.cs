using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace MeterFramework.App
{
    /// <summary>
    /// Окно "О программе": значок, название и версия программы.
    /// </summary>
    public partial class FormAbout : Form
    {
        public FormAbout(string appName, string appVer, Icon icon)
        {
            InitializeComponent();
            if (icon != null)
            {
                _picture.Image = icon.ToBitmap();
            }

            _labelName.Text = appName;
            _labelVer.Text = "Версия " + appVer;
            // The copyright line is the entry assembly's, empty when the assembly has none.
            AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute));
            _labelCopyright.Text = copyright != null ? copyright.Copyright : "";
        }
    }
}

/*
 * Fills the About dialog's name, version and title from the executing assembly's metadata when the
 * form is built.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Multimeter
{
    /// <summary>
    /// About box: the program's name, version and what it does.
    /// </summary>
    public partial class FormAbout : Form
    {
        public FormAbout()
        {
            InitializeComponent();
            var assembly = Assembly.GetExecutingAssembly();
            var product = assembly.GetCustomAttribute<AssemblyProductAttribute>();
            // Without an AssemblyProduct attribute, the assembly's simple name is shown instead.
            _labelProduct.Text = product != null ? product.Product : assembly.GetName().Name;
            _labelVersion.Text = @"Версия " + assembly.GetName().Version;
            // The title reuses the label text, so it matches whichever name was chosen above.
            Text = @"О программе " + _labelProduct.Text;
        }
    }
}

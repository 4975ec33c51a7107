using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Altalia.Generator.Common;

namespace Altalia.Generator.Views
{
    /// <summary>
    /// AboutDialog.xaml 
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            VersionBlock.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The dialog's only button closes it.
            Close();
        }

      
    }
}

/*
 * A dialog that shows a message and a detail text, both set through write-only properties, and
 * closes from its button.
 */
using System.Windows;


namespace Altalia.Generator.Views
{
    /// <summary>
    ///     Логика взаимодействия для ErrorDialog.xaml
    /// </summary>
    public partial class ErrorDialog : Window
    {
        public ErrorDialog()
        {
            this.InitializeComponent();
            MainWindow owner = App.CurrentApp.MainWindow;
            // The main window becomes the owner only when it is shown, because WPF rejects an
            // owner that has never been shown. Otherwise the dialog centers on the screen.
            if (owner != null && owner.IsVisible)
                this.Owner = owner;
            else
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        public string Text { set => TextBox.Text = value; }
        public string Message { set => MessageBlock.Text = value; }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

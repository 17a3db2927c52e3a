/*
 * Code-behind for a modal dialog. Its two button handlers close the window with DialogResult set
 * to true or false, and ShowDialog returns that value to the code that opened it.
 */
using System.Windows;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for RetrieveSerialNumberWindow.xaml
    /// </summary>
    public partial class RetrieveSerialNumberWindow : Window
    {
        public RetrieveSerialNumberWindow()
        {
            InitializeComponent();
        }

        private void Success_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}

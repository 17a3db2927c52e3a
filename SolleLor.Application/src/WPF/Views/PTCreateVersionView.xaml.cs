/*
 * Code-behind whose hyperlink handler starts a process for the link's absolute URI. It then marks
 * the event handled so it stops routing up the element tree.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for PTCreateVersionView.xaml
    /// </summary>
    public partial class PTCreateVersionView : UserControl
    {
        public PTCreateVersionView()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}

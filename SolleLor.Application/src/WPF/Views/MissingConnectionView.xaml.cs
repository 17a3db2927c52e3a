/*
 * Code-behind for the missing-connection view. Its hyperlink handler passes the link's URI string
 * to Process.Start; the event is not marked handled here.
 */
using System.Windows;
using System.Windows.Controls;
using Torlafen.Common.Logging;
using Torlafen.WEB;
using System.Diagnostics;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for MissingConnectionView.xaml
    /// </summary>
    public partial class MissingConnectionView : UserControl
    {
        public MissingConnectionView()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.ToString());
        }
    }
}

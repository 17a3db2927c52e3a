/*
 * Code-behind for the registration view. Once it has loaded, it gives keyboard focus to its
 * embedded RegisterFormView element, so typing can start without a click.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for RegisterView.xaml
    /// </summary>
    public partial class RegisterView : UserControl
    {
        public RegisterView()
        {
            InitializeComponent();
            Loaded += RegisterView_Loaded;
        }

        private void RegisterView_Loaded(object sender, RoutedEventArgs e)
        {
            RegisterFormView.Focus();
        }
    }
}

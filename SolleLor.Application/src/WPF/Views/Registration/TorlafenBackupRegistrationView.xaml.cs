/*
 * WPF user control whose content comes only from its XAML markup, with no added behavior.
 */
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views.Registration
{
    /// <summary>
    /// Interaction logic for TorlafenBackupRegistrationView.xaml
    /// </summary>
    public partial class TorlafenBackupRegistrationView : UserControl
    {
        public TorlafenBackupRegistrationView()
        {
            // Builds the elements declared in the XAML; without this call the control stays empty.
            this.InitializeComponent();
        }
    }
}

/*
 * Code-behind for a registration view whose constructor loads its XAML content.
 */
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views.Registration
{
    public partial class SyranexRegisterView : UserControl
    {
        public SyranexRegisterView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for StaticIpViaUsbEnum.xaml
    /// </summary>
    public partial class StaticIpViaUsbEnum : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML; named elements exist only after this call.
        /// </summary>
        public StaticIpViaUsbEnum()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the BarTender install view. The copy-coupon click handler only makes the
 * copied-feedback text visible; nothing here hides it again.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for BarTenderInstallView.xaml
    /// </summary>
    public partial class BarTenderInstallView : UserControl
    {
        public BarTenderInstallView()
        {
            InitializeComponent();
        }


        private void button_CopyCoupon_Click(object sender, RoutedEventArgs e)
        {
            textblock_CopiedFeedback.Visibility = Visibility.Visible;
        }
    }
}

/*
 * Code-behind for the offline-installer options user control; construction only loads the
 * control's XAML-defined content through InitializeComponent.
 */
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views.CreateOfflineInstaller
{
  /// <summary>
  /// Interaction logic for OfflineInstallerOptionsView.xaml
  /// </summary>
  public partial class OfflineInstallerOptionsView : UserControl
  {
    public OfflineInstallerOptionsView()
    {
      InitializeComponent();
    }

    private void listBox_Models_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {

    }
  }
}

/*
 * Code-behind whose constructor calls InitializeComponent to load the control's markup; nothing
 * else runs at construction.
 */
using Torlafen.Common.Net;
using Torlafen.Common.UI.WPF;
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views.Network
{
    /// <summary>
    /// Interaction logic for StaticIpSettings.xaml
    /// </summary>
    public partial class StaticIpSettings : UserControl
    {
        public StaticIpSettings()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a user control; its constructor builds the content defined in the matching
 * markup.
 */
using Torlafen.Common;
using System.Windows;
using System.Windows.Controls;

namespace SolleLor.Application.WPF.Views.Network
{
    public partial class EditDescriptionBox : UserControl
    {
        public EditDescriptionBox()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the component selection view. It moves each toggle button into a named visual
 * state built from its hover and checked state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for ChooseComponentsView.xaml
    /// </summary>
    public partial class ChooseComponentsView : UserControl
    {
        public ChooseComponentsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a state name such as "MouseOver_Checked" or "MouseLeave_Unchecked". Transitions
        /// are skipped on Loaded so the first state shows at once. The sender must be a
        /// ToggleButton; a null IsChecked counts as unchecked.
        /// </summary>
        private void UpdateToggleButtonState(object sender, RoutedEventArgs e)
        {
            bool useTransitions = e.RoutedEvent.Name != "Loaded";
            var element = sender as ToggleButton;
            bool mouseOver = element.IsMouseOver;
            bool isChecked = element.IsChecked.GetValueOrDefault();
            string prefix = mouseOver ? "MouseOver" : "MouseLeave";
            string suffix = isChecked ? "Checked" : "Unchecked";
            VisualStateManager.GoToElementState(element, prefix + "_" + suffix, useTransitions);
        }
    }
}

/*
 * Code-behind for a registration form whose pages are tabs. The bindable PageIndex dependency
 * property selects the tab, so a bound view model can page through the form. The control also
 * opens a modal serial-number helper window, and once loaded it moves focus into the form.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolleLor.Application.WPF.Views
{
    /// <summary>
    /// Interaction logic for RegisterFormView.xaml
    /// </summary>
    public partial class RegisterFormView : UserControl
    {
        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            set { SetValue(PageIndexProperty, value); }
        }

        // Using a DependencyProperty as the backing store for PageIndex.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PageIndexProperty =
            DependencyProperty.Register("PageIndex", typeof(int), typeof(RegisterFormView), new PropertyMetadata(0, PageIndex_PropertyChanged));

        /// <summary>
        /// Called whenever PageIndex changes, it copies the new value to the tab control's
        /// SelectedIndex. WPF does not call it for the default 0, so the tab control keeps its own
        /// initial selection until PageIndex first changes.
        /// </summary>
        private static void PageIndex_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RegisterFormView formView = (RegisterFormView)d;
            formView.RegistrationPagesTabControl.SelectedIndex = (int)e.NewValue;
        }

        public RegisterFormView()
        {
            InitializeComponent();
            Loaded += RegisterFormView_Loaded;
        }

        /// <summary>
        /// Polling is cancelled before the modal window opens. The window gets this button's
        /// DataContext, the form view model, so both work on the same state.
        /// </summary>
        private void FindYourSerialNumber_Button_Click(object sender, RoutedEventArgs e)
        {
            // Cancel the polling operation.
            ((sender as FrameworkElement).DataContext as Views.RegistrationPages.TorlafenRegistrationFormVM).CancelSerialNumberPollingCommand.Execute(null);

            // Show the Retrieve Serial Number Window.
            RetrieveSerialNumberWindow window = new RetrieveSerialNumberWindow()
            {
                DataContext = (sender as FrameworkElement).DataContext
            };
            window.ShowDialog();
        }

        /// <summary>
        /// Moves keyboard focus to the next element in tab order, so input starts inside the form.
        /// </summary>
        private void RegisterFormView_Loaded(object sender, RoutedEventArgs e)
        {
            TraversalRequest moveFocusForwardsRequest
                = new TraversalRequest(FocusNavigationDirection.Next);
            MoveFocus(moveFocusForwardsRequest);
        }
    }
}

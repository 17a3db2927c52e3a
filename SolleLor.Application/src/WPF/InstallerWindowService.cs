/*
 * Opens the window that belongs to a view model, either modeless or modal. The window is always
 * created on the application's dispatcher thread, so these methods can be called from any thread.
 */
using System;
using System.Windows;
using SolleLor.Application.WPF.Views;
using SolleLor.Application.WPF.Views.RegistrationPages;

namespace SolleLor.Application.WPF
{
    public class InstallerWindowService : IWindowService
    {
        public void DisplayModelessViewModel(object viewmodelInstance)
        {
            if (viewmodelInstance is null)
                throw new ArgumentNullException(nameof(viewmodelInstance));

            // Modeless windows go through SingleWindowManager. A second request for the same
            // window type only focuses the open window, and the new view model is not used.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                SingleWindowManager.ShowOrFocusWindow(
                    GetWindowType( viewmodelInstance ), viewmodelInstance ) );
        }

        public bool? DisplayModalViewModel(object viewmodelInstance)
        {
            if (viewmodelInstance is null)
                throw new ArgumentNullException(nameof(viewmodelInstance));

            var windowType = GetWindowType( viewmodelInstance );
            // Invoke waits for the dialog to close, so the caller blocks until then and receives
            // ShowDialog's result.
            return System.Windows.Application.Current.Dispatcher.Invoke( () =>
            {
                var window = WindowHelper.GetWindowInstance( windowType );

                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.DataContext = viewmodelInstance;
                window.Owner = System.Windows.Application.Current.MainWindow;

                return window.ShowDialog();
            } );
        }

        private Type GetWindowType(object instance)
        {
            if( instance is null )
                throw new ArgumentNullException( nameof( instance ) );

            Type type;
            // Only RetrieveSerialNumberVM has a window; any other view model throws
            // ArgumentOutOfRangeException.
            switch (instance)
            {
                case RetrieveSerialNumberVM:
                    type = typeof(RetrieveSerialNumberWindow);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(instance));
            }

            return type;
        }
    }
}

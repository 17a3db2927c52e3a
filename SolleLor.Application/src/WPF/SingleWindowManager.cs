/*
 * Keeps at most one open window per window type. A repeat request focuses the existing window and
 * ignores the new data context. Closing a window removes its entry, so the next request builds a
 * fresh one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SolleLor.Application.WPF.Views;

namespace SolleLor.Application.WPF
{
    static class SingleWindowManager
    {
        /// <summary>
        /// A plain dictionary with no locking. InstallerWindowService calls in through
        /// Dispatcher.Invoke, which keeps access on the UI thread.
        /// </summary>
        static Dictionary<Type, Window> ActiveWindows { get; } = new Dictionary<Type, Window>();

        internal static void ShowOrFocusWindow(Type windowType,object dataContext)
        {
            if (ActiveWindows.ContainsKey( windowType ))
            {
                ActiveWindows[ windowType ].Focus();
                return;
            }

            var window = WindowHelper.GetWindowInstance( windowType );
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.DataContext = dataContext;
            window.Owner = System.Windows.Application.Current.MainWindow;

            ActiveWindows.Add( windowType, window );
            window.Closed += (s, a) => ActiveWindows.Remove( windowType );

            window.Show();
        }

        /// <summary>
        /// Follows the same rules as the Type overload, but constructs TWindow directly instead of
        /// going through WindowHelper.
        /// </summary>
        internal static void ShowOrFocusWindow<TWindow>(object dataContext)
            where TWindow : Window, new()
        {
            var windowType = typeof(TWindow);
            if (ActiveWindows.ContainsKey(windowType))
            {
                ActiveWindows[windowType].Focus();
                return;
            }

            var window = new TWindow()
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = dataContext,
                Owner = System.Windows.Application.Current.MainWindow
            };

            ActiveWindows.Add(windowType, window);
            window.Closed += (s, a) => ActiveWindows.Remove(windowType);

            window.Show();
        }
    }
}

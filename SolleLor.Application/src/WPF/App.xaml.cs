/*
 * Sets up the WPF application, choosing a tracer and routing unhandled exceptions to it. UI-thread
 * exceptions are logged and shut the installer down; other unhandled exceptions are only logged.
 */
using Torlafen.Common.Logging;
using SolleLor.Application.WPF.Properties;
using SolleLor.Application.WPF.Views.Navigation;
using System;
using System.Windows;
using System.Windows.Threading;

namespace SolleLor.Application.WPF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application, IShutdownApplication
    {
        internal App()
        {
            InitializeComponent();
            // Without a tracer, logging goes to a NullTracer, so the exception handlers always
            // have a Trace to call.
            Trace = new NullTracer();
        }

        internal App(ITrace trace)
        {
            InitializeComponent();
            this.Trace = trace;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Handlers are attached before base.OnStartup raises the Startup event, so exceptions
            // from Startup handlers already reach them.
            SetupExceptionHandler();
            base.OnStartup(e);
        }

        private ITrace Trace { get; }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so a thrown value that is not an Exception
            // arrives here as null. The runtime still ends the process after this event.
            HandleException(e.ExceptionObject as Exception);
        }

        private void HandleException(Exception e)
        {
            Trace.Error( "Unhandled exception encountered. Logging then shutting Installer." );
            Trace.Critical( ExceptionMessage.Fatal( e ) );
        }

        private void UnhandledExceptionHandler(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF from ending the process for UI-thread
            // exceptions. The exception is logged, then the installer shuts down.
            e.Handled = true;
            HandleException( e.Exception );
            Shutdown();
        }

        private void SetupExceptionHandler()
        {
            DispatcherUnhandledException += UnhandledExceptionHandler;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }
        public static string CompanyName => OemSettings.Default.CompanyName;

        void IShutdownApplication.Shutdown() => this.Shutdown();
    }
}

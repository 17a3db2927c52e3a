/*
 * Exposes one USB printer's online state and queue name for binding, and raises IsOnline
 * notifications whenever the printer reports a change in its online status.
 */
using Torlafen.Common.UI.WPF;
using Torlafen.Print;
using Torlafen.Print.Printers;

namespace SolleLor.Application.WPF.Views.PrinterInstall.UsbPages
{
    public class UsbPrinterViewModel : ViewModelBase
    {
        #region Constructors

        public UsbPrinterViewModel(ITorlafenPrinter printer)
        {
            Printer = printer;
            // The handler ignores the event's bool and lets the binding re-read Printer.IsOnline.
            Printer.OnlineStatusChanged += Printer_OnlineStatusChanged;
        }

        #endregion Constructors

        #region Properties

        internal ITorlafenPrinter Printer { get; }
        public bool IsOnline => Printer.IsOnline;
        public string QueueName => Printer.PrintQueue.Instance.QueueName;

        #endregion Properties

        #region Event Handlers

        private void Printer_OnlineStatusChanged(object sender, bool e)
        {
            OnPropertyChanged(nameof(IsOnline));
        }

        #endregion Event Handlers
    }
}

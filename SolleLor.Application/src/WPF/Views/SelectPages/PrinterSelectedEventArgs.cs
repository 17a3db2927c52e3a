using System;

namespace SolleLor.Application.WPF.Views.SelectPages
{
    /// <summary>
    /// Provides data for the <see cref="SelectPrinterVM.PrinterSelected" /> event.
    /// </summary>
    public sealed class PrinterSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="PrinterSelectedEventArgs" /> class.
        /// </summary>
        /// <param name="printer">The selected printer.</param>
        public PrinterSelectedEventArgs(PrinterModel printer)
        {
            // Printer is read-only after construction, so every handler sees the same selection.
            Printer = printer;
        }

        /// <summary>
        /// Gets the selected printer.
        /// </summary>
        public PrinterModel Printer { get; }
    }
}

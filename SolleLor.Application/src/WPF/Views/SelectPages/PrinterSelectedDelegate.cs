/*
 * Event-handler signature carrying the sender and printer-selection event arguments.
 */
namespace SolleLor.Application.WPF.Views.SelectPages
{
    public delegate void PrinterSelectedDelegate(object sender, PrinterSelectedEventArgs args);
}

/*
 * Exposes the selected printer model as a nullable value that is read-only here.
 */
namespace SolleLor.Application.WPF.Views.SelectPages
{
    public interface ISelectPrinters
    {
        PrinterModel? SelectedPrinter { get; }
    }
}

/*
 * Lists five outcomes of refreshing a serial, numbered zero to four.
 */
namespace SolleLor.Application.WPF.Views.RegistrationPages
{
    public enum RefreshSerialStates
    {
        NoOnlinePrinters,
        BusyPrinter,
        GotInvalidSerial,
        GotValidSerial,
        ExceptionEncountered
    }
}

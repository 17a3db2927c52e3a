/*
 * Lists ten static-IP states numbered zero to nine by position, so DiscoveringPrinterAtNewIp and
 * Cancelled come after Success numerically.
 */
namespace SolleLor.Application.ViewModel
{
    public enum SetStaticIpStates
    {
        SettingStaticIp,
        CheckingDestinationIp,
        IpNotAvailable,
        FailedToSetConfig,
        NotFoundAtNewIp,
        WrongPrinter,
        Success,
        UnexpectedException,
        DiscoveringPrinterAtNewIp,
        Cancelled
    }
}

/*
 * Enumerates five host-name pages, with implicit values zero through four in order.
 */
namespace SolleLor.Application.ViewModel
{
    public enum HostNamePages
    {
        CurrentStatic,
        Discovering,
        Ready,
        SettingDynamic,
        FailedToSetDynamic
    }
}

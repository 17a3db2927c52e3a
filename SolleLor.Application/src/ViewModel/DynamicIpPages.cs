/*
 * Enumerates five dynamic-IP pages, with implicit values zero through four in declaration order.
 */
namespace SolleLor.Application.ViewModel
{
    public enum DynamicIpPages
    {
        CurrentStatic,
        SettingDynamic,
        DiscoveringNewIp,
        SetDynamicFailed,
        ReadyToInstall
    }
}

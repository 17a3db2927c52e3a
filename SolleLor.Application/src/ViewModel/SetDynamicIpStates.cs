/*
 * Lists six states for setting a dynamic IP, implicitly numbered zero to five.
 */
namespace SolleLor.Application.ViewModel
{
    public enum SetDynamicIpStates
    {
        SettingDynamicConfig,
        FailedToSet,
        NewIpNotFound,
        DiscoveringNewIp,
        Success,
        UnexpectedException
    }
}

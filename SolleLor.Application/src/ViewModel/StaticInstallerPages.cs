/*
 * Enumerates five static-installer pages, implicitly valued zero to four by position.
 */
namespace SolleLor.Application.ViewModel
{
    public enum StaticInstallerPages
    {
        CurrentDynamic,
        SettingStatic,
        StaticSetFailed,
        ReadyToInstall,
        EditConfiguration
    }
}

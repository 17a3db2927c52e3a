/*
 * Names the device levels, firmware kinds, driver install types and driver progress events used by
 * the installers. FirmwareInstaller branches on DeviceLevel and FirmwareUpdateTypes, and
 * DriverInstaller reports InstallDriverEvent values.
 */
namespace SolleLor
{
    public enum DeviceLevel
    {
        Printer = 0,
        Autoloader
    }

    public enum FirmwareUpdateTypes
    {
        HC11 = 0,
        PGA,
        STM32
    }

    public enum DriverInstallType
    {
        PreInstall = 0,
        Upgrade
    }

    public enum InstallDriverEvent
    {
        Installing,
        ErrorEncountered,
        InstalledSuccessfully,
        FailedToInstall,
        Verified,
        FailedToVerify,
        Start,
        Succeeded,
        InstalledNewerVersion,
        Failed,
        RejectedNewerVersion,
        Cancelled
    }
}

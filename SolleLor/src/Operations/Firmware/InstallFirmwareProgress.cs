/*
 * Defines the firmware update states and the progress object that carries one of them to
 * FirmwareInstaller's listeners.
 */
namespace Operations.Firmware
{
    public enum UpdateStates
    {
        Ready = 0,
        Downloading,
        Installing,
        Verifying,
        Done,
        FailedVerification,
        Error
    }

    public class InstallFirmwareProgress
    {
        public InstallFirmwareProgress(UpdateStates e)
        {
            Event = e;
        }

        public UpdateStates Event { get; }
    }
}

/*
 * Lists the events a software install reports; InstallSoftwareProgress uses Start, Failed and
 * Succeeded.
 */
namespace SolleLor
{
    public enum InstallSoftwareEvent
    {
        FindInstallerFile,
        RunProcess,
        SoftwareVerified,
        ProcessFailed,
        VerificationError,
        Start,
        DownloadSucceeded,
        Succeeded,
        Failed,
        DownloadFailed
    }
}

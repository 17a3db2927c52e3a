using System;

namespace SolleLor
{
    /// <summary>
    /// One step of a driver install as reported to progress listeners.
    /// </summary>
    public class InstallDriverProgress
    {
        public InstallDriverProgress(InstallDriverEvent installEvent, Version driverVersion = null, string errorMessage = null)
        {
            InstallEvent = installEvent;
            DriverVersion = driverVersion;
            ErrorMessage = errorMessage;
        }

        public InstallDriverEvent InstallEvent { get; }
        public Version DriverVersion { get; }
        public string ErrorMessage { get; }
    }
}

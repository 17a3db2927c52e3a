using System;
using System.Threading;
using System.Threading.Tasks;
using Torlafen.Common;
using Torlafen.Common.Logging;
using SolleLor.Extensions;

namespace SolleLor.Implementations
{
    /// <summary>
    /// Selects how a driver file's version is obtained; GivenVersion is the default.
    /// </summary>
    public enum FileVersionParsingMethod
    {
        GivenVersion = 0,
        ExplicitlyDefined
    }

    public enum DriverInstallationMethod
    {
        Preload = 0,
        Update
    }

    /// <summary>
    /// A driver install step that reports through InstallDriverProgress and accepts a token.
    /// </summary>
    public interface IDriverInstallStrategy
    {
        Task<bool> InstallAsync(string fileLocation, IProgress<InstallDriverProgress> progress, CancellationToken token);
    }
}

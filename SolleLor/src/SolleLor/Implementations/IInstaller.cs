/*
 * Declares the install contract shared by the driver, firmware and software installers: install
 * from a path, check against a target version and report typed progress, optionally with
 * cancellation.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Torlafen.Common;
using Torlafen.Common.Logging;
using SolleLor.Extensions;

namespace SolleLor.Implementations
{
    public interface IInstaller<TProgress>
    {
        Task<bool> InstallAsync(string filePath, Version targetVersion, IProgress<TProgress> progress);
        Task<bool> InstallAsync(string filePath, Version targetVersion, IProgress<TProgress> progress, CancellationToken cancellationToken);
    }
}

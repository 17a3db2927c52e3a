// Stand-in for the maker's web library (Torlafen.WEB): the file store. Local mode copies from the network
// location folder, any other mode downloads over HTTP from the download location; zip packages are extracted.
// Layout of a store (folder or address): InstallerManifest.json, Drivers/{model}/{version}.zip,
// Software/{title}/{version}.zip, DotNet/{version string}.zip, and any file named by CreateFileStoreObject.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Torlafen.Common.Logging;

namespace Torlafen.WEB
{
    public class FileStore : IFileStore
    {
        public const string ManifestFileName = "InstallerManifest.json";

        private static readonly HttpClient Client = new HttpClient();

        public FileStore(IFileStoreLocations locations, ITrace trace, FileStoreTransferMode mode)
        {
            Locations = locations;
            Trace = trace;
            Mode = mode;
            // Each store receives into a folder of its own, so two stores never overwrite each other's files.
            LocalDirectory = Path.Combine(GetInstallerTempPath(), Guid.NewGuid().ToString("N"));
        }

        public IFileStoreLocations Locations { get; }
        public FileStoreTransferMode Mode { get; }
        internal string LocalDirectory { get; }
        internal ITrace Trace { get; }

        /// <summary>The folder every store receives into; the program empties it when it exits.</summary>
        public static string GetInstallerTempPath() => Path.Combine(Path.GetTempPath(), "Torlafen.Installer");

        public IFileStoreObject GetManifestFileObject() => CreateFileStoreObject(ManifestFileName);

        public IFileStoreObject GetDotNetUpdateObject(string versionString) => CreateFileStoreObject($"DotNet/{versionString}.zip");

        public IFileStoreObject GetDriverUpdateObject(Enum model, Version version) => CreateFileStoreObject($"Drivers/{model}/{version}.zip");

        public IFileStoreObject GetSoftwareUpdateObject(Enum title, Version version) => CreateFileStoreObject($"Software/{title}/{version}.zip");

        public IFileStoreObject CreateFileStoreObject(string fileName) => new FileStoreObject(this, fileName);

        /// <summary>Copies or downloads one store file to a local file, reporting through progress.</summary>
        internal async Task<FilePackage> TransferAsync(string storePath, string destination, IProgress<DownloadProgress> progress, CancellationToken token)
        {
            progress?.Report(new DownloadProgress(DownloadProgress.EventType.Started));
            Directory.CreateDirectory(Path.GetDirectoryName(destination));
            try
            {
                if (Mode == FileStoreTransferMode.Local)
                {
                    var source = Path.Combine(Path.GetFullPath(Locations.NetworkLocation ?? string.Empty), storePath.Replace('/', Path.DirectorySeparatorChar));
                    if (!File.Exists(source))
                    {
                        return Fail(progress, FileOperationError.NotFound, $"{source} does not exist.");
                    }

                    using (var input = File.OpenRead(source))
                    {
                        await CopyAsync(input, input.Length, destination, progress, token);
                    }
                }
                else
                {
                    var address = (Locations.DownloadLocation ?? string.Empty).TrimEnd('/') + "/" +
                                  string.Join("/", storePath.Split('/').Select(Uri.EscapeDataString));
                    using (var response = await Client.GetAsync(address, HttpCompletionOption.ResponseHeadersRead, token))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            var error = response.StatusCode == HttpStatusCode.NotFound ? FileOperationError.NotFound : FileOperationError.TransferFailed;
                            return Fail(progress, error, $"{address} answered {(int)response.StatusCode} {response.ReasonPhrase}.");
                        }

                        using (var input = await response.Content.ReadAsStreamAsync())
                        {
                            await CopyAsync(input, response.Content.Headers.ContentLength ?? -1, destination, progress, token);
                        }
                    }
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                File.Delete(destination);
                Trace.Info($"Transfer cancelled. [File: {storePath}]");
                progress?.Report(new DownloadProgress(DownloadProgress.EventType.UserCancelled));
                throw;
            }
            catch (Exception e)
            {
                File.Delete(destination);
                return Fail(progress, FileOperationError.TransferFailed, e.Message);
            }

            progress?.Report(new DownloadProgress(DownloadProgress.EventType.Succeeded));
            return new FilePackage(true, destination, FileOperationError.None);
        }

        /// <summary>Extracts a zip package into the folder named like it without ".zip".</summary>
        internal async Task<FilePackage> ExtractAsync(string zipPath, IProgress<ExtractProgress> progress, CancellationToken token)
        {
            var folder = Path.Combine(Path.GetDirectoryName(zipPath), Path.GetFileNameWithoutExtension(zipPath));
            progress?.Report(new ExtractProgress(ExtractProgressEvents.Started));
            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }

                var root = Directory.CreateDirectory(folder).FullName + Path.DirectorySeparatorChar;
                using (var archive = new ZipArchive(File.OpenRead(zipPath), ZipArchiveMode.Read))
                {
                    var total = archive.Entries.Sum(e => e.Length);
                    progress?.Report(new ExtractProgress(ExtractProgressEvents.Metadata, total));
                    foreach (var entry in archive.Entries)
                    {
                        token.ThrowIfCancellationRequested();
                        var target = Path.GetFullPath(Path.Combine(root, entry.FullName));
                        if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new InvalidDataException($"The entry {entry.FullName} lies outside the package.");
                        }

                        if (entry.FullName.EndsWith("/"))
                        {
                            Directory.CreateDirectory(target);
                            continue;
                        }

                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        using (var input = entry.Open())
                        using (var output = File.Create(target))
                        {
                            await CopyStreamAsync(input, output, written =>
                            {
                                if (total > 0)
                                {
                                    progress?.Report(new ExtractProgress(ExtractProgressEvents.Progress, total, entry.FullName, written));
                                }
                            }, token);
                        }
                    }
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                Trace.Info($"Extraction cancelled. [Package: {zipPath}]");
                progress?.Report(new ExtractProgress(ExtractProgressEvents.UserCancelled));
                throw;
            }
            catch (Exception e)
            {
                Trace.Warning(ExceptionMessage.Handled(e, $"Extraction failed. [Package: {zipPath}]"));
                progress?.Report(new ExtractProgress(ExtractProgressEvents.Failed, errorMessage: e.Message));
                return new FilePackage(false, null, FileOperationError.ExtractFailed);
            }

            progress?.Report(new ExtractProgress(ExtractProgressEvents.Succeeded));
            return new FilePackage(true, folder, FileOperationError.None);
        }

        private static async Task CopyAsync(Stream input, long length, string destination, IProgress<DownloadProgress> progress, CancellationToken token)
        {
            using (var output = File.Create(destination))
            {
                await CopyStreamAsync(input, output,
                    copied => progress?.Report(new DownloadProgress(DownloadProgress.EventType.ProgressChanged, length, copied)), token);
            }
        }

        /// <summary>Copies in chunks, telling after each chunk how many bytes are written so far.</summary>
        private static async Task CopyStreamAsync(Stream input, Stream output, Action<long> written, CancellationToken token)
        {
            var buffer = new byte[81920];
            long total = 0;
            int read;
            while ((read = await input.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
            {
                token.ThrowIfCancellationRequested();
                await output.WriteAsync(buffer, 0, read, token);
                total += read;
                written(total);
            }
        }

        private FilePackage Fail(IProgress<DownloadProgress> progress, FileOperationError error, string message)
        {
            Trace.Warning($"File store transfer failed. [Error: {error}] [Reason: {message}]");
            progress?.Report(new DownloadProgress(DownloadProgress.EventType.Failed, error: error, errorMessage: message));
            return new FilePackage(false, null, error);
        }

        private class FileStoreObject : IFileStoreObject
        {
            private readonly FileStore _store;
            private readonly string _storePath;

            public FileStoreObject(FileStore store, string storePath)
            {
                _store = store;
                _storePath = storePath;
                FileOperationsRequired = FileOperationsRequired.Download |
                    (storePath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ? FileOperationsRequired.Extract : FileOperationsRequired.None);
            }

            public FileOperationsRequired FileOperationsRequired { get; }

            public async Task<FilePackage> ReceiveInLocalDirectoryAsync(IProgress<DownloadProgress> downloadProgress = null,
                IProgress<ExtractProgress> extractProgress = null, CancellationToken token = default)
            {
                var received = await _store.TransferAsync(_storePath, Path.Combine(_store.LocalDirectory, LocalPath), downloadProgress, token);
                if (!received.Result || !FileOperationsRequired.HasFlag(FileOperationsRequired.Extract))
                {
                    return received;
                }

                return await _store.ExtractAsync(received.DestinationPath, extractProgress, token);
            }

            public Task<FilePackage> CopyToStoreAsync(string storeDirectory, CancellationToken token = default) =>
                _store.TransferAsync(_storePath, Path.Combine(storeDirectory, LocalPath), null, token);

            public override string ToString() => $"{_storePath} ({_store.Mode})";

            private string LocalPath => _storePath.Replace('/', Path.DirectorySeparatorChar);
        }
    }
}

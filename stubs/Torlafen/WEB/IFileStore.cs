// Stand-in for the maker's web library (Torlafen.WEB): the installer's file store.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torlafen.WEB
{
    public interface IFileStore
    {
        FileStoreTransferMode Mode { get; }
        IFileStoreObject GetManifestFileObject();
        IFileStoreObject GetDotNetUpdateObject(string versionString);

        /// <summary>The driver package of a printer model (any enum; its name is used).</summary>
        IFileStoreObject GetDriverUpdateObject(Enum model, Version version);

        /// <summary>The package of a software title (any enum; its name is used).</summary>
        IFileStoreObject GetSoftwareUpdateObject(Enum title, Version version);

        IFileStoreObject CreateFileStoreObject(string fileName);
    }

    public interface IFileStoreObject
    {
        FileOperationsRequired FileOperationsRequired { get; }

        /// <summary>
        /// Transfers the object into the installer's temporary folder and extracts it when it is a zip
        /// package. Failures come back as a package whose Result is false; a cancellation is reported
        /// as UserCancelled and then thrown as <see cref="OperationCanceledException"/>.
        /// </summary>
        Task<FilePackage> ReceiveInLocalDirectoryAsync(IProgress<DownloadProgress> downloadProgress = null,
            IProgress<ExtractProgress> extractProgress = null, CancellationToken token = default);

        /// <summary>
        /// Transfers the object unchanged into another store folder, at the same place in it, so that
        /// a local file store pointed at that folder serves it.
        /// </summary>
        Task<FilePackage> CopyToStoreAsync(string storeDirectory, CancellationToken token = default);
    }
}

// Stand-in for the maker's web library (Torlafen.WEB): one report of a file transfer.
namespace Torlafen.WEB
{
    public class DownloadProgress
    {
        public enum EventType
        {
            Started,
            ProgressChanged,
            Failed,
            Succeeded,
            UserCancelled
        }

        public DownloadProgress(EventType downloadEvent, long totalBytes = 0, long bytesDownloaded = 0,
            FileOperationError error = FileOperationError.None, string errorMessage = null)
        {
            DownloadEvent = downloadEvent;
            TotalBytes = totalBytes;
            BytesDownloaded = bytesDownloaded;
            Error = error;
            ErrorMessage = errorMessage;
        }

        public EventType DownloadEvent { get; }
        public FileOperationError Error { get; }
        public string ErrorMessage { get; }

        /// <summary>-1 when the source does not tell its length.</summary>
        public long TotalBytes { get; }

        public long BytesDownloaded { get; }

        /// <summary>From 0 to 1; 0 while the length is unknown.</summary>
        public double PercentDownloaded => TotalBytes > 0 ? (double)BytesDownloaded / TotalBytes : 0;
    }
}

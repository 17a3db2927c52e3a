// Stand-in for the maker's web library (Torlafen.WEB): one report of a zip package being extracted.
namespace Torlafen.WEB
{
    public enum ExtractProgressEvents
    {
        Started,
        Metadata,
        Progress,
        Succeeded,
        Failed,
        UserCancelled
    }

    public class ExtractProgress
    {
        public ExtractProgress(ExtractProgressEvents extractEvent, long packageTotalBytes = 0, string entryFileName = null,
            long entryBytesTransferred = 0, string errorMessage = null)
        {
            ExtractEvent = extractEvent;
            PackageTotalBytes = packageTotalBytes;
            EntryFileName = entryFileName;
            EntryBytesTransferred = entryBytesTransferred;
            ErrorMessage = errorMessage;
        }

        public ExtractProgressEvents ExtractEvent { get; }

        /// <summary>The uncompressed size of every entry together.</summary>
        public long PackageTotalBytes { get; }

        public string EntryFileName { get; }

        /// <summary>Bytes of <see cref="EntryFileName"/> written so far.</summary>
        public long EntryBytesTransferred { get; }

        public string ErrorMessage { get; }
    }
}

// Stand-in for the maker's web library (Torlafen.WEB): why a file store transfer failed.
namespace Torlafen.WEB
{
    public enum FileOperationError
    {
        None,
        NotFound,
        TransferFailed,
        ExtractFailed
    }
}

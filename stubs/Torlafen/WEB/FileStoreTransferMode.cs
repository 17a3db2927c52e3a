// Stand-in for the maker's web library (Torlafen.WEB): how the file store reaches its files.
namespace Torlafen.WEB
{
    public enum FileStoreTransferMode
    {
        /// <summary>Downloads over HTTP from the download location.</summary>
        Unknown,

        /// <summary>Copies from the network location folder.</summary>
        Local
    }
}

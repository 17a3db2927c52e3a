// Stand-in for the maker's web library (Torlafen.WEB): where a brand's file store lives.
namespace Torlafen.WEB
{
    public interface IFileStoreLocations
    {
        /// <summary>A folder (local path or share) that local mode copies from.</summary>
        string NetworkLocation { get; }

        /// <summary>An HTTP address that online mode downloads from.</summary>
        string DownloadLocation { get; }
    }
}

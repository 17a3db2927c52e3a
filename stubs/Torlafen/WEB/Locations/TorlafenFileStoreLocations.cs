// Stand-in for the maker's web library (Torlafen.WEB.Locations): the Torlafen file store, set from the program's settings.
namespace Torlafen.WEB.Locations
{
    public class TorlafenFileStoreLocations : IFileStoreLocations
    {
        public string NetworkLocation { get; set; }
        public string DownloadLocation { get; set; }
    }
}

// Stand-in for the maker's web library (Torlafen.WEB.Locations): the Syranex file store, set from the program's settings.
namespace Torlafen.WEB.Locations
{
    public class SyranexFileStoreLocations : IFileStoreLocations
    {
        public string NetworkLocation { get; set; }
        public string DownloadLocation { get; set; }
    }
}

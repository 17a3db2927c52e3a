// Stand-in for the maker's web library (Torlafen.WEB.Locations): the DrariLio file store, which the program
// has no settings for, so its shipped locations are given here.
namespace Torlafen.WEB.Locations
{
    public class DrariLioLocations : IFileStoreLocations
    {
        public string NetworkLocation { get; set; } = @"\\fileserver.example\Software_Testing\RTT\WEBOEM\DrariLio";
        public string DownloadLocation { get; set; } = "https://downloads.example/downloads/Updates/DrariLio/Windows/";
    }
}

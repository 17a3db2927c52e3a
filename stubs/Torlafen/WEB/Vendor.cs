// Stand-in for the maker's web library (Torlafen.WEB): the brands whose file stores the program can reach.
namespace Torlafen.WEB
{
    public enum Vendor
    {
        Torlafen,
        DrariLio,
        ElveLix,
        PrivateLabel,
        Sakura,
        Syranex
    }
}

// Stand-in for the maker's networking helpers (Torlafen.Common.Net): the IP helper a view imports under an alias and does not call.
namespace Torlafen.Common.Net
{
    public static class IP
    {
    }
}

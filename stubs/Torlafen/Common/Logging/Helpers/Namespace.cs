// Stand-in for the maker's logging helpers (Torlafen.Common.Logging.Helpers): the program imports this namespace and uses nothing from it.
namespace Torlafen.Common.Logging.Helpers
{
    internal static class NamespaceMarker
    {
    }
}

// Stand-in for the maker's error types (Torlafen.Common.Errors): the program imports this namespace and uses nothing from it.
namespace Torlafen.Common.Errors
{
    internal static class NamespaceMarker
    {
    }
}

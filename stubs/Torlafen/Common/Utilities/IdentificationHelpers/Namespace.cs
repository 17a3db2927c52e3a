// Stand-in for the maker's identification helpers (Torlafen.Common.Utilities.IdentificationHelpers): the program imports this namespace and uses nothing from it.
namespace Torlafen.Common.Utilities.IdentificationHelpers
{
    internal static class NamespaceMarker
    {
    }
}

// Stand-in for the maker's file extensions (Torlafen.FileSystem.Extensions): the program imports the namespace and uses none of its types.
namespace Torlafen.FileSystem.Extensions
{
    internal static class NamespacePlaceholder
    {
    }
}

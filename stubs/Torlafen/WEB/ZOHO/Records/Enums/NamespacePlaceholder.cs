// Stand-in for the maker's Zoho record enums (Torlafen.WEB.ZOHO.Records.Enums): the program imports the namespace and uses none of its types.
namespace Torlafen.WEB.ZOHO.Records.Enums
{
    internal static class NamespacePlaceholder
    {
    }
}

// Namespaces that the program's files import but that hold none of the types they use; a type must be in a
// namespace for a using of it to compile.
namespace SolleLor.Application.Manifest
{
    internal static class NamespaceMarker
    {
    }
}

namespace SolleLor.Application.WPF.Views.PrinterComponentOptions
{
    internal static class NamespaceMarker
    {
    }
}

namespace SolleLor.Application.ViewModel.Models
{
    internal static class NamespaceMarker
    {
    }
}

namespace SolleLor.Application.WPF.Views.Installation
{
    internal static class NamespaceMarker
    {
    }
}

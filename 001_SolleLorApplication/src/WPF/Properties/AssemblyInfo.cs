using System.Resources;
using System.Windows;

// Default styles of the lookless controls come from Themes/Generic.xaml in this assembly; there
// are no per-theme dictionaries.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

// Strings.resx holds the English texts, so English is offered in the language list.
[assembly: NeutralResourcesLanguage("en")]

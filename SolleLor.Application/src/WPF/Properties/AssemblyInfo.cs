using System.Resources;

// Strings.resx holds the English texts, so English is offered in the language list.
[assembly: NeutralResourcesLanguage("en")]

// No [assembly: ThemeInfo]: Mono's ResourceManager reads every assembly attribute and cannot load
// PresentationFramework, so Strings would fail under the tests. App.xaml merges Themes/Generic.xaml
// instead, and its styles apply to the controls as implicit styles.

using System.Windows;

// The default styles of the library's controls are in its generic theme dictionary, Themes/Generic.xaml; there are no
// dictionaries for particular system themes.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

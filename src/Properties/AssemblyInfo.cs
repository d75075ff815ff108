using System.Windows;

// The three window bases set DefaultStyleKey to their own type; their styles live in this
// assembly's themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

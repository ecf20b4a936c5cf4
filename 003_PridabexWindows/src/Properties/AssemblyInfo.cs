using System.Windows;

// Generic.xaml (themes/generic.baml) holds the default styles of the lookless controls.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

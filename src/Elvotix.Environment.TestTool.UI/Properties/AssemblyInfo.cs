using System.Windows;

// ElvotixWindow and BrowseFileControl take their default styles from Themes/Generic.xaml here.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

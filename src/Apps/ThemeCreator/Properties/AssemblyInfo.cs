using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using Zenvatix.Build;

[assembly: AssemblyTitle("Theme Creator")]
[assembly: AssemblyProduct("Theme Creator")]
[assembly: ComVisible(false)]
[assembly: InternalsVisibleTo("ThemeCreator.Tests")]

// Generic.xaml holds the default styles of the chromes in UI/, which set DefaultStyleKey.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

// CoreDataSingleton.AppVersion reads the product version and CompareAppVersionTo needs all four parts.
[assembly: AssemblyVersion("1.0.0." + BuildNumber.BuildNo)]
[assembly: AssemblyFileVersion("1.0.0." + BuildNumber.BuildNo)]
[assembly: AssemblyInformationalVersion("1.0.0." + BuildNumber.BuildNo)]

using System.Reflection;
using System.Resources;
using System.Windows;

[assembly: AssemblyTitle("VirtualKeyboardCreator")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("VirtualKeyboardCreator")]
[assembly: AssemblyCopyright("Copyright ©  2012")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: AssemblyVersion("2.3.2.0")]
[assembly: AssemblyFileVersion("2.3.2.0")]

[assembly: NeutralResourcesLanguage("en-US", UltimateResourceFallbackLocation.MainAssembly)]

[assembly: ThemeInfo(
	ResourceDictionaryLocation.None,			//where theme specific resource dictionaries are located
												//(used if a resource is not found in the page, 
												// or application resource dictionaries)

	ResourceDictionaryLocation.SourceAssembly	//where the generic resource dictionary is located
												//(used if a resource is not found in the page, 
												// app, or any theme specific resource dictionaries)
)]

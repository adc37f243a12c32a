using System.Reflection;
using BriviNo.MAP.MAP_Module;
using static BriviNo.MAP.Languages;

// The attributes ModuleContext reads from a module assembly; the tests stand in for a module.
[assembly: AssemblyTitle("VZT.Tests")]
[assembly: AssemblyCopyright("Copyright VZT.Tests")]
[assembly: ModuleVersion("2.5.7.1", "7")]
[assembly: SupportedLanguages(ELangID.EN, ELangID.CZ, ELangID.EN, ELangID.DE)]

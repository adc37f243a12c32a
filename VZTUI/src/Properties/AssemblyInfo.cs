using System.Reflection;
using System.Runtime.CompilerServices;
using BriviNo.MAP.MAP_Module;
using static BriviNo.MAP.Languages;

[assembly: AssemblyTitle("VZTUI")]
[assembly: AssemblyCopyright("Copyright © 2026")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: ModuleVersion("1.0.0.0", "0")]
[assembly: SupportedLanguages(ELangID.EN, ELangID.EN, ELangID.CZ)]
[assembly: InternalsVisibleTo("VZT.Tests")]

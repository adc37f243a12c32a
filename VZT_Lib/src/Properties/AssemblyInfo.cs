using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("VZT_Lib")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("VZT.Tests")]

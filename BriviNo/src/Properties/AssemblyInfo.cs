using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("BriviNo")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("VZT.Tests")]

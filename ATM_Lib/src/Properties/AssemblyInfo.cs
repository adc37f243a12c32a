using System.Reflection;

[assembly: AssemblyTitle("ATM_Lib")]
[assembly: AssemblyVersion("1.0.0.0")]

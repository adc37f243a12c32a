using System.Reflection;

[assembly: AssemblyTitle("CyviMex")]
[assembly: AssemblyVersion("1.0.0.0")]

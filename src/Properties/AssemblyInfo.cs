using System.Reflection;

[assembly: AssemblyTitle("ASM970Controller")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]

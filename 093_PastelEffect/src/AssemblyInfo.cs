using System.Reflection;

[assembly: AssemblyCompany("Paint.NET")]
[assembly: AssemblyVersion("4.0.*")]
[assembly: AssemblyFileVersion("4.0")]
[assembly: AssemblyCopyright("Copyright ©2006-2009 by SYVEREN")]
[assembly: AssemblyDescription("https://author.example/")]
[assembly: AssemblyProduct("ElvoZa's Pastel Effect v4.0")]
[assembly: AssemblyTitle("ElvoZa's Pastel Effect v4.0")]

[assembly: AssemblyConfiguration("")]
[assembly: AssemblyDelaySign(false)]
[assembly: AssemblyKeyName("")]
[assembly: AssemblyCulture("")]

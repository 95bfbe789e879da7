#region Using Directives

using System.Reflection;
using System.Runtime.CompilerServices;

#endregion

#region Assembly Attributes

[assembly: AssemblyTitle("Frames")]
[assembly: AssemblyDescription("An Effect Plugin for Paint.NET - Create frames with borders")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCopyright("By Jane Doe for Example Studio (October 2014)")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("Frames")]
[assembly: AssemblyCulture("")]

[assembly: AssemblyVersion("1.1.0.0")]

#endregion

using System;
using System.Reflection;
using PaintDotNet;

namespace SelectionTools
{
    /// <summary>The plug-in info of both selection effects, from the assembly's attributes.</summary>
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get { return "ElvoZa"; }
        }

        public string Copyright
        {
            // Needs an AssemblyCopyright attribute on the assembly, since indexing [0] into an
            // empty array throws.
            get { return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright; }
        }

        public string DisplayName
        {
            get { return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product; }
        }

        public Version Version
        {
            get { return GetType().Assembly.GetName().Version; }
        }

        public Uri WebsiteUri
        {
            get { return null; }
        }
    }
}

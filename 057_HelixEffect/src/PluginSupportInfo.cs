using System;
using System.Reflection;
using PaintDotNet;

namespace HelixEffect
{
    /// <summary>The plug-in's author and version; its name and copyright come from the assembly.</summary>
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Blue slate";
            }
        }

        public string Copyright
        {
            get
            {
                return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                // This is the assembly version from the assembly's name, not a version read from
                // any attribute.
                return GetType().Assembly.GetName().Version;
            }
        }

        /// <summary>The plug-in names no website.</summary>
        public Uri WebsiteUri
        {
            get
            {
                return null;
            }
        }
    }
}

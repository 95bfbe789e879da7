using System;
using System.Reflection;
using PaintDotNet;

namespace fendeDor
{
    public class PluginSupportInfo
        : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Sample Author";
            }
        }

        public string Copyright
        {
            get
            {
                object[] attributes = this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                object[] attributes = this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                // The version comes from the assembly name, so it follows whatever version the
                // assembly is built with.
                return this.GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.getpaint.net/redirect/plugins.html");
            }
        }
    }
}

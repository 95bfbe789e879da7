using System;
using System.Reflection;

namespace ChessFEN
{
    public class PluginSupportInfo
        : PaintDotNet.IPluginSupportInfo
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
                // Indexing with [0] requires the assembly to carry this attribute; DisplayName
                // reads the product attribute the same way.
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
                return GetType().Assembly.GetName().Version;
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

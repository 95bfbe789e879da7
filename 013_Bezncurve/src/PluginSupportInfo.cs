using System;
using System.Reflection;

namespace Bezncurve
{
    public class PluginSupportInfo
        : PaintDotNet.IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Sam Painter";
            }
        }

        public string Copyright
        {
            get
            {
                // Relies on the assembly carrying an AssemblyCopyrightAttribute; an empty
                // attribute array makes [0] throw, and the same holds for the product attribute
                // below.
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
                return new Uri("http://www.plugin-author.example");
            }
        }
    }
}

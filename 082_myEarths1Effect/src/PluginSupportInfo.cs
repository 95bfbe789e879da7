using System;
using System.Reflection;
using PaintDotNet;

namespace myEarths1Effect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Example Author";
            }
        }

        public string Copyright
        {
            get
            {
                // Needs an AssemblyCopyright attribute on the assembly; without one, indexing the
                // empty array throws.
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(
                                                typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                // Needs an AssemblyProduct attribute on the assembly, or the [0] index throws.
                return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(
                                                typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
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

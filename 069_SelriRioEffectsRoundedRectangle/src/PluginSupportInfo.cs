using System;
using System.Reflection;

using PaintDotNet;

namespace SelriRio.Effects.RoundedRectangle
{
    public sealed class PluginSupportInfo : IPluginSupportInfo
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
                // Uses the first AssemblyCopyrightAttribute found; indexing [0] throws if the
                // assembly declares none.
                return ((AssemblyCopyrightAttribute)this.GetType ().Assembly.GetCustomAttributes (typeof (AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                // Reads the product name from AssemblyProductAttribute in the same way.
                return ((AssemblyProductAttribute)this.GetType ().Assembly.GetCustomAttributes (typeof (AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                return this.GetType ().Assembly.GetName ().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri ("http://www.plugin-vendor.example/");
            }
        }
    }
}

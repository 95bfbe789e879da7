namespace SpongeEffect
{
    using PaintDotNet;
    using System;
    using System.Reflection;

    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get { return "Sample Author"; }
        }

        public string Copyright
        {
            get
            {
                // Needs an AssemblyCopyrightAttribute on the assembly; without one the returned
                // array is empty and indexing [0] throws.
                return ((AssemblyCopyrightAttribute)
                            GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((AssemblyProductAttribute)
                          GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get { return GetType().Assembly.GetName().Version; }
        }

        public Uri WebsiteUri
        {
            get { return new Uri("http://www.getpaint.net/redirect/plugins.html"); }
        }
    }
}

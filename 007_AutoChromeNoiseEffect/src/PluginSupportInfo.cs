using PaintDotNet;
using System.Reflection;

namespace AutoChromeNoiseEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "2010 MelraRio";
            }
        }

        public string Copyright
        {
            get
            {
                // Indexing [0] requires the assembly to carry an AssemblyCopyrightAttribute;
                // without one this throws.
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                // Likewise requires an AssemblyProductAttribute on the assembly.
                return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public System.Version Version
        {
            get
            {
                return this.GetType().Assembly.GetName().Version;
            }
        }

        public System.Uri WebsiteUri
        {
            get
            {
                return new System.Uri("http://www.getpaint.net/redirect/plugins.html");
            }
        }
    }
}

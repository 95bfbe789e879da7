using PaintDotNet;
using System;
using System.Reflection;

namespace Norm_RenderEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Sam Evrevex";
            }
        }

        public string Copyright
        {
            get
            {
                // This takes the first matching attribute, and indexing [0] throws if the assembly
                // declares none. DisplayName below has the same precondition.
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                // This returns the AssemblyVersion value, not AssemblyFileVersion.
                return this.GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://forums.getpaint.net/index.php?/topic/24587-normal-map-renderer/");
            }
        }
    }
}

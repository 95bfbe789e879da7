using System;
using System.Reflection;
using PaintDotNet;

namespace BasicPhotoAdjustmentsEffect
{
    public class PluginSupportInfo
        : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Jordan Vale";
            }
        }

        public string Copyright
        {
            get
            {
                // Indexing [0] assumes the attribute is present; if it is missing, the array is
                // empty and an exception is thrown.
                AssemblyCopyrightAttribute copyrightAttr = (AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0];
                return copyrightAttr.Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                AssemblyProductAttribute versionAttr = (AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0];
                return versionAttr.Product;
            }
        }

        public Version Version
        {
            get
            {
                // The assembly's own version number is reported, so it follows the build settings.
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

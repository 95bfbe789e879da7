using System;
using System.Reflection;

namespace SyvaTix
{
    public class PluginSupportInfo : PaintDotNet.IPluginSupportInfo
    {
        public string Author { get { return "MellaTia"; } }
        /// <summary>
        /// Reads the assembly attribute. Indexing [0] throws if the attribute is absent.
        /// </summary>
        public string Copyright { get { return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright; } }
        /// <summary>
        /// The display name comes from the assembly product attribute. It has the same requirement
        /// that the attribute is present.
        /// </summary>
        public string DisplayName { get { return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product; } }
        public Version Version
        {
            get
            {
                // Reports the plugin assembly's own version.
                return GetType().Assembly.GetName().Version;
            }
        }
        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.mellatia.com");
            }
        }
    }
}

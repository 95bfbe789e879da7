using System.Reflection;
using PaintDotNet;
using System;

namespace TorreNex
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Alex Sample";
            }
        }
        public string Copyright
        {
            get
            {
                return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(
                    typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }
        public string DisplayName
        {
            get
            {
                // The product attribute gives the name; a missing attribute throws the same way.
                return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(
                    typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }
        public Version Version
        {
            get
            {
                // Comes from the assembly's own version number.
                return GetType().Assembly.GetName().Version;
            }
        }
        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.collage-paint.example");
            }
        }
    }
}

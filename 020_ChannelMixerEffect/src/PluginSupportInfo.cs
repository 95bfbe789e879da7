using System;
using System.Reflection;

namespace ChannelMixerEffect
{
    public class PluginSupportInfo : PaintDotNet.IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "tallaria";
            }
        }

        public string Copyright
        {
            get
            {
                // Takes the first AssemblyCopyrightAttribute on the assembly; if none is declared,
                // the empty array makes the [0] index throw.
                return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(
                    typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(
                    typeof(AssemblyProductAttribute), false)[0]).Product;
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
                return new Uri("http://effects.example/");
            }
        }
    }
}

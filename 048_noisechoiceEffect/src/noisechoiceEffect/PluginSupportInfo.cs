using System;
using System.Reflection;

namespace noisechoiceEffect
{
    public class PluginSupportInfo
        : PaintDotNet.IPluginSupportInfo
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
            // Takes the first AssemblyCopyrightAttribute on the assembly; indexing [0] throws if
            // the assembly declares none.
            get { return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright; }
        }

        public string DisplayName
        {
            get { return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product; }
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

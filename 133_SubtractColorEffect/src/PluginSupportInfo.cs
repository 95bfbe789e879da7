using System;
using System.Reflection;
using PaintDotNet;
namespace SubtractColorEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get { return "Alex Maker"; }
        }
        public string Copyright
        {
            get
            {
                // The assembly must declare this attribute: with none, the returned array is empty
                // and indexing it throws. DisplayName below relies on the same rule.
                return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute),false)[0]).Copyright;
            }
        }
        public string DisplayName
        {
            get { return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute),false)[0]).Product; }
        }
        public Version Version
        {
            get { return GetType().Assembly.GetName().Version; }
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

namespace JalteVik
{
    using System;
    using System.Windows.Forms;
    using System.Reflection;
    using Data = PaintDotNet.Data;
    using Effects = PaintDotNet.Effects;
    using IndirectUI = PaintDotNet.IndirectUI;
    using Rendering = PaintDotNet.Rendering;
    using PaintDotNet;

    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return ((AssemblyCompanyAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0]).Company;
            }
        }

        public string Copyright
        {
            get
            {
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
                // The version comes from the assembly name, so this getter does no attribute
                // lookup that could fail.
                return this.GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.plugin-author.example");
            }
        }
    }
}

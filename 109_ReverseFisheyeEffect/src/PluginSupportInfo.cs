using System;
using System.Reflection;
using PaintDotNet;

namespace ReverseFisheyeEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "MellaTia";
            }
        }

        public string Copyright
        {
            get
            {
                // Element 0 of the returned array is read directly, so the assembly must declare
                // an AssemblyCopyrightAttribute for this getter to succeed.
                AssemblyCopyrightAttribute assemblyCopyright =
                    (AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0];

                return assemblyCopyright.Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                // The same rule holds for AssemblyProductAttribute.
                AssemblyProductAttribute assemblyProduct =
                   (AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0];

                return assemblyProduct.Product;
            }
        }

        public Version Version
        {
            get
            {
                // Comes from the assembly's own version number.
                return this.GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.mellatia.example");
            }
        }
    }
}

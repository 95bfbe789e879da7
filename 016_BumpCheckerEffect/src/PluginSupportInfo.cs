using System;
using PaintDotNet;
using System.Reflection;

namespace BumpCheckerEffect 
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author {
            get {
                return "Quarinex";
            }
        }
        public string Copyright {
            get {
                // Takes the first AssemblyCopyrightAttribute; indexing [0] throws if the assembly
                // has none.
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
		}

        public string DisplayName {
            get {
                return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product; 
            }
		}

        public Version Version {
            get {
                // Comes from the assembly name, so it follows the assembly's build version.
                return this.GetType().Assembly.GetName().Version;
            }
		}

        public Uri WebsiteUri {
            get {
                return new Uri("http://www.getpaint.net/redirect/plugins.html");
            }
		}
    }
}

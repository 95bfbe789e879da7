using PaintDotNet;
using System;
using System.Reflection;

namespace TwoToneThresholdEffect {
    public class PluginSupportInfo : IPluginSupportInfo {
        public string Author {
            get {
                return "Sample Author";
            }
        }

	    public string Copyright {
            get {
                AssemblyCopyrightAttribute copyrightAttribute = (AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0];
                return copyrightAttribute.Copyright;
            }
        }

	    public string DisplayName {
            get {
                // Reads the product attribute in the same way, so the assembly must declare one.
                AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0];
                return productAttribute.Product;
            }
        }

	    public Version Version {
            get {
                return GetType().Assembly.GetName().Version;
            }
        }

	    public Uri WebsiteUri {
            get {
                return new Uri("http://www.getpaint.net/redirect/plugins.html");
            }
        }
    }
}

using System;
using System.Reflection;
using System.Windows;
using PaintDotNet;

namespace PnmPropertyBasedFileTypes {
    public class PluginSupportInfo : IPluginSupportInfo {
        public string DisplayName {
            get {
                // Indexing [0] assumes the assembly carries an AssemblyProductAttribute; without
                // one this getter throws an IndexOutOfRangeException.
                return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }
        public Version Version {
            get {
                return GetType().Assembly.GetName().Version;
            }
        }
        public string Author {
            get {
                return "Alex Sample";
            }
        }
        public string Copyright {
            get {
                // Like DisplayName, this throws if the assembly has no AssemblyCopyrightAttribute.
                return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }
        public System.Uri WebsiteUri {
            get {
                return new System.Uri("http://forums.example/viewforum.php?title=Paint.NET Tools");
            }
        }
    }

}

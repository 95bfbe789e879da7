using System;
using System.Reflection;
using System.Windows.Forms;
using System.IO.Compression;
using PaintDotNet;
using PaintDotNet.Data;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using OptionBased.Dialogs;
using OptionBased.FileTypes;
using OptionControls;
using Microsoft.Win32;
using ControlExtensions;

namespace OptionBasedFileTypes {
	public class PluginSupportInfo : IPluginSupportInfo {
		public string DisplayName {
			get {
				Assembly asm = this.GetType().Assembly;
				// Takes the first AssemblyProductAttribute; if the assembly has none, indexing [0]
				// throws instead of returning a name.
				AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)asm.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0];
				return productAttribute.Product;
			}
		}

		public Version Version {
			get {
				return this.GetType().Assembly.GetName().Version;
			}
		}

		public string Author {
			get {
				return "Jordan Sample";
			}
		}

		public string Copyright {
			get {
				// Like DisplayName, this throws if the assembly carries no
				// AssemblyCopyrightAttribute.
				return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
			}
		}

		public Uri WebsiteUri {
			get {
				return new Uri("http://forums.example/viewforum.php?title=Paint.NET Tools");
			}
		}

		public PluginSupportInfo() {
		}
	}

	[PluginSupportInfo(typeof(PluginSupportInfo))]
	public sealed class SvgFileTypeFactory : IFileTypeFactory {
		/// <summary>
		/// Each call returns one newly constructed SvgFileType, so no loader state is shared
		/// between the instances handed out.
		/// </summary>
		public FileType[] GetFileTypeInstances() {
			return new FileType[] {
				new SvgFileType()
			};
		}
	}
}

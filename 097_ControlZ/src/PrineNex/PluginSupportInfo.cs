using System;
using System.Reflection;
using PaintDotNet;

namespace PrineNex {
	/// <summary>
	/// The plug-in's information for the host, read from the assembly's attributes.
	/// </summary>
	public class PluginSupportInfo : IPluginSupportInfo {
		public string Author {
			// The [0] index requires an AssemblyCompany attribute; with none, the returned array
			// is empty and the getter throws.
			get { return ((AssemblyCompanyAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute) , false)[0]).Company; }
		}

		public string Copyright {
			get { return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute) , false)[0]).Copyright; }
		}

		public string DisplayName {
			get { return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute) , false)[0]).Product; }
		}

		public Version Version {
			get { return GetType().Assembly.GetName().Version; }
		}

		public Uri WebsiteUri {
			get { return new Uri("http://www.plugin-author.example"); }
		}
	}
}

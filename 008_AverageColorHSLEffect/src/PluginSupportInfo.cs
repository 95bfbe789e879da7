using System;
using System.Reflection;
using PaintDotNet;

namespace AverageColorHSLEffect
{
  public class PluginSupportInfo : IPluginSupportInfo
  {
    public string Author
    {
      get
      {
        // Each lookup takes element 0, so the assembly must carry the attribute or the getter
        // throws.
        return ((AssemblyCompanyAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0]).Company;
      }
    }

    public string Copyright
    {
      get
      {
        return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
      }
    }

    public string DisplayName
    {
      get
      {
        return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
      }
    }

    public Version Version
    {
      get
      {
        return this.GetType().Assembly.GetName().Version;
      }
    }

    public Uri WebsiteUri
    {
      get
      {
        return new Uri("http://www.getpaint.net/rirect/plugins.html");
      }
    }
  }
}

namespace Tweaktrans2Effect
{
    using PaintDotNet;
    using System;
    using System.Reflection;

    public class PluginSupportInfo : IPluginSupportInfo
    {
        #region IPluginSupportInfo Members
        public string Author
        {
            get
            {
                return "Jane Doe";
            }
        }

        public string Copyright
        {
            get
            {
                // Takes the first attribute found; an assembly without AssemblyCopyrightAttribute
                // returns an empty array, and the [0] index then throws IndexOutOfRangeException.
                // base.GetType() gives the same runtime type as GetType().
                return ((AssemblyCopyrightAttribute)base.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((AssemblyProductAttribute)base.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                return base.GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return null;
            }
        }
        #endregion

    }
}

namespace slinkyEffect 
{ 
    using System; 
    using System.Reflection; 
    using PaintDotNet; 
 
    public class PluginSupportInfo : IPluginSupportInfo 
    { 
        public string Author 
        { 
            get 
            { 
                return "Blue Slate (Jane Doe)"; 
            } 
        } 

        public string Copyright 
        { 
            get 
            { 
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes( 
                    typeof(AssemblyCopyrightAttribute), false)[0]).Copyright; 
            } 
        } 

        public string DisplayName 
        { 
            get 
            { 
                return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes( 
                    typeof(AssemblyProductAttribute), false)[0]).Product; 
            } 
        } 

        public Version Version 
        { 
            get 
            { 
                // Comes from the assembly's version attribute, so the version shown follows the
                // build settings.
                return this.GetType().Assembly.GetName().Version; 
            } 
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

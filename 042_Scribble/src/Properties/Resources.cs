/*
 * Looks up the Scribble images embedded in the assembly by name. Each bitmap property goes through
 * one lazily created ResourceManager, which reads the resource set named after this class's full
 * name.
 */
namespace Scribble.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The manager is created on first use and reused after that. The name given
                    // here must match the name of the embedded resource set.
                    resourceMan = new global::System.Resources.ResourceManager("Scribble.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Bitmap openHS {
            get {
                // GetObject returns null for a key the resource set lacks, and the cast then
                // passes that null on.
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("openHS")));
            }
        }
        
        internal static System.Drawing.Bitmap saveHS {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("saveHS")));
            }
        }
        
        internal static System.Drawing.Bitmap ResetIconScreenshot {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("ResetIconScreenshot")));
            }
        }
    }
}

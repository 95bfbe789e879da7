namespace PaintDotNet.Effects
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class StarsResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal StarsResource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PaintDotNet.Effects.StarsResource", typeof(StarsResource).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap icon {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("icon")));
            }
        }
    }
}

namespace KaleidoGen
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class KaleidoGenResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal KaleidoGenResource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("KaleidoGen.KaleidoGenResource", typeof(KaleidoGenResource).Assembly);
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

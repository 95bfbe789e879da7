namespace Rosaces {
    
    
    internal partial class Resource {
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Rosaces {
            get {
                // Returns null when no "Rosaces" entry exists, and the cast then yields a null
                // Bitmap rather than throwing.
                object obj = ResourceManager.GetObject("Rosaces", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}

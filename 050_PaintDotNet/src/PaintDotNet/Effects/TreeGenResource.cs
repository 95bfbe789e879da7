/*
 * Gives the tree effect's icon, loading a new Bitmap from the embedded image on each get.
 */
using System.Drawing;

namespace PaintDotNet.Effects
{
    /// <summary>The tree effect's own images.</summary>
    public static class TreeGenResource
    {
        public static Bitmap icon
        {
            get
            {
                return new Bitmap(typeof(TreeGenResource), "TreeGenIcon.png");
            }
        }
    }
}

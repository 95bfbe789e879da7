using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ImageEngine
{
    /// <summary>
    /// A loaded tile image. pix is non-null while bitmap is locked.
    /// </summary>
    class ThumbLookup : IDisposable
    {

        internal BitmapData pix = null;

        internal float rw;
        internal float rh;

        internal  int w { get { return (int)rw; } }
        internal  int h { get { return (int)rh; } }

        internal bool available;

        /// <summary>
        /// Corner points of the image.
        /// </summary>
        internal PointF[] points; // to hold the corners of the image

        internal string name;
        internal string site; // the site name in xml feeds
        internal string title; // the site landing page for item in xml feeds

        internal Bitmap bitmap;

        /// <summary>
        /// Unlocks the bitmap before disposing it. Calling it again does nothing.
        /// </summary>
        public void Dispose()
        {
            if (bitmap == null)
            {
                return;
            }
            try
            {
                if (pix != null)
                    bitmap.UnlockBits(pix);
            }
            catch (Exception) { }
            pix = null;
            bitmap.Dispose();
            bitmap = null;
        }

    }
}

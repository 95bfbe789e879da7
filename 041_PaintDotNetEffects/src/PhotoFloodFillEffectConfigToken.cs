/*
 * Holds the settings of a photo flood fill effect: a photo file name, three flags and three
 * integers. The bitmap behind the file name is loaded lazily on the first read of Image and cached
 * until the file name changes. Cloning copies only the settings, so each copy loads and caches its
 * own bitmap.
 */
namespace PaintDotNet.Effects
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;

    public class PhotoFloodFillEffectConfigToken : EffectConfigToken
    {
        #region members

        /// <summary>
        /// Cached bitmap; null until Image is first read, and reset to null whenever PhotoFileName
        /// is assigned.
        /// </summary>
        private Bitmap _Image;
        private bool _Invert;
        private bool _AlphaMix;
        private bool _Masktype;
        private int _Xa;
        private int _Ya;

        public string PhotoFileName
        {
            get
            {
                return _PhotoFileName;
            }
            set
            {
            _PhotoFileName = value;
            // Dropping the cache makes the next Image read load the new file instead of returning
            // the old bitmap.
            _Image = null;
            }
        }

        public bool Invert
        {
            get
            {
                return _Invert;
            }
            set
            {
                _Invert = value;
            }
        }
        public bool AlphaMix
        {
            get
            {
                return _AlphaMix;
            }
            set
            {
                _AlphaMix = value;
            }
        }
        public bool Masktype
        {
            get
            {
                return _Masktype;
            }
            set
            {
                _Masktype = value;
            }
        }
        public int Xa
        {
            get
            {
                return _Xa;
            }
            set
            {
                _Xa = value;
            }
        }
        public int Ya
        {
            get
            {
                return _Ya;
            }
            set
            {
                _Ya = value;
            }
        }
        public int neu
        {
            get
            {
                return _neu;
            }
            set
            {
                _neu = value;
            }
        }

        public Bitmap Image
        {
            get
            {
                // A failed load leaves the cache null, so every later read tries to load the file
                // again.
                if (_Image != null)
                {
                    return _Image;
                }
                else
                {
                    _Image = GetImage(PhotoFileName);
                    return _Image;
                }
            }
        }

        protected Bitmap GetImage(string aFileName)
        {
            // A null or empty name yields a null bitmap without touching the file system.
            if (string.IsNullOrEmpty(aFileName))
            {
                return null;
            }

            try
            {
                return (Bitmap)System.Drawing.Image.FromFile(aFileName, true);
            }
            catch (System.OutOfMemoryException)
            {
                return null;
            }
        }

        private string _PhotoFileName = string.Empty;
        /// <summary>
        /// Default of 127 until set or copied.
        /// </summary>
        private int _neu = 127;

        #endregion members

        #region construction/destruction

        public PhotoFloodFillEffectConfigToken()
        {
        }

        // Copy Constructor
        protected PhotoFloodFillEffectConfigToken(PhotoFloodFillEffectConfigToken aOther) : base(aOther)
        {
            // Copying through the PhotoFileName setter leaves the new token's cache empty rather
            // than sharing the other token's bitmap.
            PhotoFileName = aOther.PhotoFileName;
            Invert = aOther.Invert;
            AlphaMix = aOther.AlphaMix;
            Masktype = aOther.Masktype;
            Xa = aOther.Xa;
            Ya = aOther.Ya;
            neu= aOther.neu;
        }

        public override object Clone()
        {
            return new PhotoFloodFillEffectConfigToken(this);
        }
        #endregion construction/destruction
    }
}

/*
 * Holds a colour or grey image as an array of float planes plus a gamma value, and moves it
 * between GDI+ bitmaps, files and the clipboard. Reading a Bitmap fills three planes in red,
 * green, blue order from GDI+'s blue-first memory through a byte-to-float table; painting goes the
 * other way through a float-to-byte table, with optional integer zoom. Both tables are built
 * lazily and dropped whenever Gamma changes. Files are routed by extension to handlers in a static
 * list shared by all instances, with GDI+ as the fallback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.IO;
using IxriVia.ImageProcessing.FileFormats;
using System.Windows.Forms;
using System.Linq;

namespace IxriVia.ImageProcessing
{
    public class PlanarBitmap : IEnumerable
    {
        /// <summary>
        /// Cached lookup tables, null until first needed and reset by the Gamma setter so they
        /// follow _gamma.
        /// </summary>
        private float _gamma = 2.2f;
        private byte[] _floatToByteGammaLUT;
        private float[] _byteToFloatGammaLUT;

        public BitmapPlane[] Planes;
        public string Name;

        /// <summary>
        /// Handlers are tried in registration order and the first whose extension list matches
        /// wins, for loading and saving alike.
        /// </summary>
        public static void RegisterFileFormatHandler(BitmapFileFormatHandler handler)
        {
            _fileFormatHandlers.Add(handler);
        }

        /// <summary>
        /// Float-to-byte table for the current gamma, built on first access; it stays null while
        /// Gamma is 1.
        /// </summary>
        public byte[] GammaLUT
        {
            get
            {
                if (_floatToByteGammaLUT == null && this.Gamma != 1)
                {
                    _floatToByteGammaLUT = BitmapGammaLookup.CreateGammaLookupFloatToByte(this._gamma);
                }
                return _floatToByteGammaLUT;
            }
        }

        /// <summary>
        /// Passing 1 / _gamma makes the table's exponent _gamma itself, so at 2.2 byte 128 maps to
        /// about 0.22 and byte 255 to 1; null while Gamma is 1.
        /// </summary>
        public float[] InvGammaLUT
        {
            get
            {
                if (_byteToFloatGammaLUT == null && this.Gamma != 1)
                {
                    _byteToFloatGammaLUT = BitmapGammaLookup.CreateGammaLookupByteToFloat(1/this._gamma);
                }
                return _byteToFloatGammaLUT;
            }
        }

        /// <summary>
        /// Without planes it falls back to the name alone, then to the type name.
        /// </summary>
        public override string ToString()
        {
            if (PlaneCount > 0)
                return Name + " " + Width + " x " + Height + " x " + PlaneCount;
            else if (!string.IsNullOrEmpty(Name))
                return Name;
            else
                return base.ToString();
        }

        public PlanarBitmap()
        {
        }

        /// <summary>
        /// Creates planeCount planes with the parameterless BitmapPlane constructor; New(width,
        /// height, ...) gives them a size.
        /// </summary>
        public PlanarBitmap(int planeCount, float gamma = 2.2f)
            : this()
        {
            New(planeCount, gamma);
        }

        public PlanarBitmap(PlanarBitmap source)
            : this()
        {
            Assign(source);
        }

        /// <summary>
        /// Width and Height read plane 0, so they need at least one plane and take all planes to
        /// share its size.
        /// </summary>
        public int Width
        {
            get
            {
                return Planes[0].Width;
            }
        }

        public int Height
        {
            get
            {
                return Planes[0].Height;
            }
        }

        public int PlaneCount
        {
            get
            {
                if (Planes != null)
                    return Planes.Length;
                else
                    return 0;
            }
        }

        public BitmapPlane this[int planeIndex]
        {
            get { return Planes[planeIndex]; }
            set { Planes[planeIndex] = value; }
        }

        public float Gamma
        {
            get
            {
                return this._gamma;
            }
            set
            {
                // Only a real change drops the cached tables, so assigning the same gamma keeps
                // them.
                if (value != this._gamma)
                {
                    _byteToFloatGammaLUT = null;
                    _floatToByteGammaLUT = null;
                    _gamma = value;
                }
            }
        }

        public IEnumerator GetEnumerator()
        {
            return Planes.GetEnumerator();
        }

        /// <summary>
        /// An existing plane array of the right length is kept with its contents; otherwise fresh
        /// planes replace it. Gamma is set in both cases.
        /// </summary>
        public void New(int planeCount, float gamma)
        {
            if (Planes == null || planeCount != Planes.Count())
            {
                Planes = new BitmapPlane[planeCount];
                for (int i = 0; i < PlaneCount; i++)
                {
                    Planes[i] = new BitmapPlane();
                }
            }
            Gamma = gamma;
        }

        /// <summary>
        /// Makes sure the plane count matches, then sizes every plane to width x height.
        /// </summary>
        public void New(int width, int height, int planeCount, float gamma)
        {
            New(planeCount, gamma);
            for (int i = 0; i < planeCount; i++)
            {
                this.Planes[i].New(width, height);
            }
        }

        /// <summary>
        /// Produces three planes for every source, grey ones included. The switch decides how many
        /// channel values a pixel holds and may ask LockBits for another format: 16-bit grey is
        /// read as 48-bit RGB and any unlisted format as 24-bit RGB, leaving the conversion to
        /// GDI+.
        /// </summary>
        public unsafe void Assign(Bitmap source)
        {
            PixelFormat format = source.PixelFormat;
            int nBitsPerColor;
            int bytesPerPixel;

            switch (format)
            {
                case PixelFormat.Format16bppGrayScale:
                    nBitsPerColor = 16;
                    bytesPerPixel = 3;
                    format = PixelFormat.Format48bppRgb;
                    break;
                case PixelFormat.Format48bppRgb:
                    nBitsPerColor = 16;
                    bytesPerPixel = 3;
                    break;
                case PixelFormat.Format64bppArgb:
                    nBitsPerColor = 16;
                    bytesPerPixel = 4;
                    break;
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppRgb:
                    nBitsPerColor = 8;
                    bytesPerPixel = 4;
                    break;
                default:
                    nBitsPerColor = 8;
                    bytesPerPixel = 3;
                    format = PixelFormat.Format24bppRgb;
                    break;
            }

            // The whole image is locked read-only in the chosen format and unlocked in finally
            // even when filling throws.
            BitmapData bmData = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadOnly, format);
            try
            {
                // The current Gamma is kept, so the loaded values are converted for it.
                this.New(source.Width, source.Height, 3, this.Gamma);
                if (nBitsPerColor == 16)
                {
                    // 16-bit sources use their own table over 8193 raw values with exponent Gamma
                    // / 2.2: at Gamma 2.2 it is linear and raw 4096 gives 0.5, at Gamma 1 raw 4096
                    // gives 0.5^(1 / 2.2), about 0.73.
                    float gamma = 2.2f / Gamma;
                    float[] GammaLUT = BitmapGammaLookup.CreateGammaLookupRangeToFloat(gamma, 8193);
                    for (int plane = 0; plane < 3; plane++)
                    {
                        // Offset 2 - plane reads the third, second and first value of each pixel
                        // into planes 0, 1 and 2, matching GDI+'s blue, green, red memory order.
                        Planes[plane].SetPixels((ushort*)bmData.Scan0, 2 - plane, bytesPerPixel, bmData.Stride, GammaLUT);
                    }
                }
                else
                    if (Gamma == 1)
                    {
                        // At gamma 1 bytes are only divided by 255; otherwise InvGammaLUT converts
                        // them.
                        for (int plane = 0; plane < 3; plane++)
                        {
                            Planes[plane].SetPixels((byte*)bmData.Scan0, 2 - plane, bytesPerPixel, bmData.Stride);
                        }
                    }
                    else
                    {
                        for (int plane = 0; plane < 3; plane++)
                        {
                            Planes[plane].SetPixels((byte*)bmData.Scan0, 2 - plane, bytesPerPixel, bmData.Stride, InvGammaLUT);
                        }
                    }
            }
            finally
            {
                source.UnlockBits(bmData);
            }
        }

        /// <summary>
        /// Copies gamma, name and every plane's data; existing planes are reused when the count
        /// already matches.
        /// </summary>
        public void Assign(PlanarBitmap source)
        {
            New(source.PlaneCount, source.Gamma);
            this.Name = source.Name;
            for (int i = 0; i < PlaneCount; i++)
            {
                Planes[i].Assign(source.Planes[i]);
            }
        }

        /// <summary>
        /// Moves the plane array without copying; the source is left with no planes and no name but
        /// keeps its own gamma.
        /// </summary>
        public void TakeOver(PlanarBitmap source)
        {
            this.Gamma = source.Gamma;
            this.Name = source.Name;
            this.Planes = source.Planes;
            source.Planes = null;
            source.Clear();
        }

        private void Clear()
        {
            Planes = null;
            Name = null;
        }

        public Bitmap GetBitmap()
        {
            return GetBitmap(new Rectangle(0, 0, Width, Height));
        }

        /// <summary>
        /// Renders the image area under srcRect into a new 24-bit bitmap of that size at scale 1.
        /// </summary>
        public Bitmap GetBitmap(Rectangle srcRect)
        {
            Bitmap result = new Bitmap(srcRect.Width, srcRect.Height, PixelFormat.Format24bppRgb);
            PaintToBitmap(result, new Point(srcRect.Left, srcRect.Top), 1);

            return result;
        }

        /// <summary>
        /// dstLocation is the image pixel that lands at the bitmap's top-left and scale is the
        /// zoom; destRect is the part of dest covered by the scaled image, roi the matching image
        /// region. Example: a 100x80 image, scale 2, dstLocation (10, 5) and a 150x150 bitmap give
        /// destRect (0, 0, 150, 150) and a roi starting at (10, 5), 75 wide and 75 tall.
        /// </summary>
        public unsafe void PaintToBitmap(Bitmap dest, Point dstLocation, float scale)
        {
            //intersect dest with image
            Rectangle destRect = new Rectangle(0, 0, dest.Width, dest.Height);
            Rectangle sourceRect = new Rectangle(0, 0, (int)(Width * scale), (int)(Height * scale));
            sourceRect.Offset((int)(-dstLocation.X * scale), (int)(-dstLocation.Y * scale));
            destRect.Intersect(sourceRect);

            if (destRect.Width > 0 && destRect.Height > 0)
            {
                Rectangle intersectRect = new Rectangle(0, 0, (int)(dest.Width / scale), (int)(dest.Height / scale));
                Rectangle roi = new Rectangle(0, 0, Width, Height);
                intersectRect.Offset(dstLocation.X, dstLocation.Y);
                roi.Intersect(intersectRect);

                int bytesPerPixel;
                PixelFormat format;
                // 32-bit targets keep their format with four bytes per pixel; every other target
                // is locked as 24-bit RGB.
                if (dest.PixelFormat == PixelFormat.Format32bppArgb || dest.PixelFormat == PixelFormat.Format32bppRgb)
                {
                    bytesPerPixel = 4;
                    format = dest.PixelFormat;
                }
                else
                {
                    bytesPerPixel = 3;
                    format = PixelFormat.Format24bppRgb;
                }

                // Only destRect is locked, so Scan0 points at its top-left pixel.
                BitmapData destData = dest.LockBits(destRect, ImageLockMode.ReadWrite, format);
                try
                {
                    // Scale 1 at gamma 1 writes without a table. A single plane goes to all three
                    // channels; otherwise plane index 2 - plane puts red, green and blue into
                    // GDI+'s blue-first order.
                    if (scale == 1 && this.Gamma == 1)
                    {
                        if (this.Planes.Count() == 1)
                        {
                            for (int plane = 0; plane < 3; plane++)
                            {
                                Planes[0].GetPixels((byte*)destData.Scan0, plane, bytesPerPixel, destData.Stride, roi);
                            }
                        }
                        else
                        {
                            for (int plane = 0; plane < 3; plane++)
                            {
                                Planes[plane].GetPixels((byte*)destData.Scan0, 2 - plane, bytesPerPixel, destData.Stride, roi);
                            }
                        }
                    }
                    else
                    {
                        // The remaining paths need the float-to-byte table, built here for the
                        // current gamma; at gamma 1 it is a plain linear table.
                        if (_floatToByteGammaLUT == null)
                        {
                            _floatToByteGammaLUT = BitmapGammaLookup.CreateGammaLookupFloatToByte(Gamma);
                        }
                        if (scale == 1)
                        {
                            if (this.Planes.Count() == 1)
                            {
                                for (int plane = 0; plane < 3; plane++)
                                {
                                    Planes[0].GetPixels((byte*)destData.Scan0, plane, bytesPerPixel,
                                        destData.Stride, roi, _floatToByteGammaLUT);
                                }
                            }
                            else
                            {
                                for (int plane = 0; plane < 3; plane++)
                                {
                                    Planes[plane].GetPixels((byte*)destData.Scan0, 2 - plane, bytesPerPixel,
                                        destData.Stride, roi, _floatToByteGammaLUT);
                                }
                            }
                        }
                        else
                            if (scale > 1)
                            {
                                if (this.Planes.Count() == 1)
                                {
                                    for (int plane = 0; plane < 3; plane++)
                                    {
                                        Planes[0].GetPixelsIncrease((byte*)destData.Scan0, plane, bytesPerPixel,
                                            destData.Stride, roi, (int)scale, _floatToByteGammaLUT);
                                    }
                                }
                                else
                                {
                                    for (int plane = 0; plane < 3; plane++)
                                    {
                                        Planes[plane].GetPixelsIncrease((byte*)destData.Scan0, 2 - plane, bytesPerPixel,
                                            destData.Stride, roi, (int)scale, _floatToByteGammaLUT);
                                    }
                                }
                            }
                            else
                            {
                                // Zooming out passes the truncated reciprocal: 0.25 gives 4, 0.3
                                // gives 3.
                                int denominator = (int)(1 / scale);
                                if (this.Planes.Count() == 1)
                                {
                                    for (int plane = 0; plane < 3; plane++)
                                    {
                                        Planes[0].GetPixelsReduce((byte*)destData.Scan0, plane, bytesPerPixel,
                                            destData.Stride, roi, denominator, _floatToByteGammaLUT);
                                    }
                                }
                                else
                                {
                                    for (int plane = 0; plane < 3; plane++)
                                    {
                                        Planes[plane].GetPixelsReduce((byte*)destData.Scan0, 2 - plane, bytesPerPixel,
                                            destData.Stride, roi, denominator, _floatToByteGammaLUT);
                                    }
                                }
                            }
                    }
                }
                finally
                {
                    dest.UnlockBits(destData);
                }
            }
        }

        /// <summary>
        /// Shared by every PlanarBitmap and filled only through RegisterFileFormatHandler.
        /// </summary>
        private static List<BitmapFileFormatHandler> _fileFormatHandlers = new List<BitmapFileFormatHandler>();

        /// <summary>
        /// Builds a WinForms file dialog filter of the form "Images (patterns)|patterns", starting
        /// with the GDI+ formats and appending each handler's non-empty load list.
        /// </summary>
        public static string GetFileFormatFilter()
        {
            string formats = "*.bmp;*.png;*.jpg;*.tif;*.gif;*.ico";
            foreach (BitmapFileFormatHandler handler in _fileFormatHandlers)
            {
                string culture = handler.GetLoadFormats();
                if (!String.IsNullOrEmpty(culture))
                    formats = formats + ";" + culture;
            }
            return "Images (" + formats + ")|" + formats;
        }

        public void LoadFromFile(string fileName)
        {
            // Planes and name are cleared first, so nothing of the previous image survives a load;
            // the gamma is kept and decides how pixels are converted.
            Clear();
            try
            {
                bool done = false;
                string thisExtension = Path.GetExtension(fileName).ToLower();
                foreach (BitmapFileFormatHandler handler in _fileFormatHandlers)
                {
                    // Appending ";" on both sides matches whole extensions only: ".tif;" is not
                    // found in "*.tiff;".
                    if ((handler.GetLoadFormats() + ";").Contains(thisExtension + ";"))
                    {
                        handler.LoadFromFile(fileName, this);
                        done = true;
                        break;
                    }
                }
                if (!done)
                {
                    // No handler matched: GDI+ decodes the file, and the temporary Bitmap is
                    // disposed once its pixels are copied.
                    using (Bitmap image = new Bitmap(fileName))
                    {
                        this.Assign(image);
                    }
                }
                // Name is the file name without its directory.
                this.Name = Path.GetFileName(fileName);
            }
            catch (Exception ex)
            {
                // Every failure is rethrown with a prefixed message and the original as inner
                // exception.
                throw new Exception("Unable to load file: " + ex.Message, ex);
            }
        }


        public void SaveToFile(string fileName)
        {
            bool done = false;
            string thisExtension = Path.GetExtension(fileName).ToLower();
            // Handlers are picked by their save list, with the same first-match rule as loading.
            foreach (BitmapFileFormatHandler handler in _fileFormatHandlers)
            {
                if ((handler.GetSaveFormats() + ";").Contains(thisExtension + ";"))
                {
                    handler.SaveToFile(fileName, this);
                    done = true;
                    break;
                }
            }
            if (!done)
            {
                // The fallback writes the 24-bit, gamma-encoded rendering at scale 1 through GDI+.
                Bitmap image = GetBitmap();
                image.Save(fileName);
            }
            // Name changes only after the save has returned without an exception.
            Name = Path.GetFileName(fileName);
        }

        public void CopyToClipboard()
        {
            // The clipboard receives the 24-bit rendering at scale 1.
            Clipboard.SetImage(GetBitmap());
        }

        public void GetFromClipboard()
        {
            // A clipboard without an image throws; an image is read as a Bitmap into three planes.
            Image image = Clipboard.GetImage();
            if (image == null)
                throw new Exception("Unsupported clipboard format");
            Assign((Bitmap)image);
        }

        /// <summary>
        /// Three TakeOver moves through an empty temporary swap planes, names and gammas without
        /// copying pixel data.
        /// </summary>
        public static void SwapContents(PlanarBitmap bitmap1, PlanarBitmap bitmap2)
        {
            PlanarBitmap tmpBitmap = new PlanarBitmap();
            tmpBitmap.TakeOver(bitmap1);
            bitmap1.TakeOver(bitmap2);
            bitmap2.TakeOver(tmpBitmap);
        }

        /// <summary>
        /// Pastes each plane of AImage into the plane with the same index, clipped by
        /// BitmapPlane.Paste; AImage needs at least as many planes as this bitmap.
        /// </summary>
        public void PasteImage(PlanarBitmap AImage, int destX, int destY)
        {
            for (int i = 0; i < PlaneCount; i++)
            {
                this[i].Paste(AImage[i], destX, destY);
            }
        }

    }
}

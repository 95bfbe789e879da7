/*
 * Base class for bitmap format handlers. Subclasses override the stream load and save methods,
 * which throw NotImplementedException by default, and the format-list methods, which return null
 * by default. The file methods open the file and pass the stream on together with the lower-cased
 * extension, dot included (for example ".png"), so the stream methods can choose the format.
 */
using System;
using IxriVia.ImageProcessing;

namespace IxriVia.ImageProcessing.FileFormats
{
    public abstract class BitmapFileFormatHandler
    {
        public virtual string GetLoadFormats() { return null; }
        public virtual string GetSaveFormats() { return null; }

        public virtual void LoadFromStream(System.IO.Stream source, string formatExt, PlanarBitmap bitmap)
        { throw new NotImplementedException(); }
        public virtual void SaveToStream(System.IO.Stream dest, string formatExt, PlanarBitmap bitmap)
        { throw new NotImplementedException(); }

        public virtual void LoadFromFile(string fileName, PlanarBitmap bitmap)
        {
            // FileMode.Open throws if the file does not exist.
            using (System.IO.FileStream source = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                LoadFromStream(source, System.IO.Path.GetExtension(fileName).ToLower(), bitmap);
            }
        }
        public virtual void SaveToFile(string fileName, PlanarBitmap bitmap)
        {
            // FileMode.Create truncates an existing file before the handler writes to it.
            using (System.IO.FileStream dest = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                SaveToStream(dest, System.IO.Path.GetExtension(fileName).ToLower(), bitmap);
            }
        }
    }
}

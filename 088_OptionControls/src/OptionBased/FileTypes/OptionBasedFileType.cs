using System;
using System.Drawing;
using OptionControls;
using PaintDotNet;

namespace OptionBased.FileTypes
{
    /// <summary>
    /// Base of file types whose options are option controls: it gives them their OptionContext
    /// (named after the file type's class, translated from the .dlc beside its assembly) and
    /// turns a drawn bitmap into a layer.
    /// </summary>
    public abstract class OptionBasedFileType : FileType
    {
        protected OptionBasedFileType(Type fileType, FileTypeFlags flags, string[] extensions)
            : base(fileType.Name, flags, extensions)
        {
            Context = OptionContext.GetContext(fileType.Name, fileType.Assembly);
        }

        public OptionContext Context { get; private set; }

        /// <summary>A layer holding a copy of the bitmap's pixels.</summary>
        public BitmapLayer BitmapLayerFromImage(Bitmap image)
        {
            return new BitmapLayer(Surface.CopyFromBitmap(image));
        }
    }
}

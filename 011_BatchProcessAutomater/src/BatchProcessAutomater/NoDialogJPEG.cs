/*
 * A save-only file type that writes a document as JPEG at a fixed quality of 100. It ignores the
 * save token and shows no options. OnSave clears the scratch surface to white, renders the
 * document into it, copies the document's properties onto a bitmap of that surface, and encodes it
 * with the GDI+ JPEG codec.
 */
using System;
using System.Text;
using PaintDotNet;
using System.IO;
using PaintDotNet.Effects;
using System.Drawing;
using System.Drawing.Imaging;


namespace BatchProcessAutomater
{
    class NoDialogJPEG: FileType
    {
        /// <summary>
        /// Only saving is flagged; the four extensions are the ones this type claims.
        /// </summary>
        public NoDialogJPEG()
          : base("JPEG", FileTypeFlags.SupportsSaving, new string[] { ".jpg", ".jpeg", ".jpe", ".jfif" })
        {

        }

        protected override Document OnLoad(Stream input)
        {
            throw new NotSupportedException();
        }

        

        protected override void OnSave(Document input, Stream output, SaveConfigToken token, Surface scratchSurface, ProgressEventHandler callback)
        {
            ImageCodecInfo info = GdiPlusFileType.GetImageCodecInfo(ImageFormat.Jpeg);

            EncoderParameters parms = new EncoderParameters(1);
            // Quality is fixed at 100 whatever the token holds.
            EncoderParameter param = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);

            parms.Param[0] = param;
             
            scratchSurface.Clear(ColorBgra.White);

            using (RenderArgs ra = new RenderArgs(scratchSurface))
            {
                input.Render(ra, false);
            }

            using (Bitmap image = scratchSurface.CreateAliasedBitmap())
            {
                // Copies the document's stored properties into the bitmap before encoding, so they
                // are written along with the pixels.
                GdiPlusFileType.LoadProperties(image, input);
                image.Save(output, info, parms);

            }

           
        }
    }
}

/*
 * Applies JPEG compression artifacts to the whole image as a Paint.NET distort effect.
 * OnSetRenderInfo encodes the entire source as a JPEG at a quality derived from the Extent
 * setting, decodes it back and caches the result in resultImageSurface. OnRender then copies the
 * cached pixels into the destination for each requested rectangle, so OnSetRenderInfo must run
 * before any render call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.Collections;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;

namespace JPEGEffect
{
    public class JPEGEffect : PropertyBasedEffect
    {
        public enum PropertyNames
        {
            Extent
        }

        PropertyBasedEffectConfigToken gNewToken = null;
        RenderArgs gSrcArgs = null;
        RenderArgs gDstArgs = null;

        /// <summary>
        /// Holds the decoded JPEG copy of the full source image, sized like the source so OnRender
        /// can index it with destination coordinates.
        /// </summary>
        private Surface resultImageSurface;

        public JPEGEffect()
            : base("JPEG Effect", (Image)null, SubmenuNames.Distort, EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Extent defaults to 50 and is limited to 0 through 100.
            props.Add(new Int32Property(PropertyNames.Extent, 50, 0, 100));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Extent, ControlInfoPropertyNames.DisplayName, "Extent");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            gNewToken = newToken;
            gSrcArgs = srcArgs;
            gDstArgs = dstArgs;

            int quality = (int)gNewToken.GetProperty(PropertyNames.Extent).Value;

            Bitmap src = new Bitmap(srcArgs.Bitmap);
            // Extent is inverted into JPEG quality: Extent 0 gives quality 100 (mildest), Extent
            // 80 gives quality 20, and Extent 100 gives quality 0 (strongest artifacts).
            src = JPEGCompress(src, 100 - quality);
            this.resultImageSurface = Surface.CopyFromBitmap(src);
        }

        private Bitmap JPEGCompress(Bitmap input, int quality)
        {
            EncoderParameters xps = new EncoderParameters(2);
            xps.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
            xps.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.Version, (byte) 1);

            ImageCodecInfo jgpici = GetCodecFromMimeType("image/jpeg");
            // With no JPEG encoder available the input bitmap comes back unchanged, so the effect
            // just reproduces the source.
            if (jgpici == null)
            {
                return input;
            }
            else
            {
                Bitmap img = input;
                MemoryStream ms = new MemoryStream();
                img.Save(ms, jgpici, xps); // Save to memory stream as a JPEG

                // The stream must be rewound after saving, or decoding would start reading at its
                // end.
                ms.Position = 0;
                // Wrapping the decoded image in a new Bitmap lets the memory stream be closed,
                // since GDI+ images loaded from a stream need that stream to stay open.
                Bitmap result = new Bitmap(Image.FromStream(ms));
                ms.Close();

                return result;
            }
        }

        private ImageCodecInfo GetCodecFromMimeType(string mimeType)
        {
            // Returns the first installed encoder whose MIME type matches exactly, or null if none
            // does.
            foreach (ImageCodecInfo encoder in ImageCodecInfo.GetImageEncoders())
            {
                if (encoder.MimeType == mimeType)
                {
                    return encoder;
                }
            }
            return null;
        }

        protected override void OnRender(Rectangle[] renderRects, int startIndex, int length)
        {
            // Only the slice of renderRects from startIndex for length entries belongs to this
            // call.
            for (int r = startIndex; r < startIndex + length; r++)
            {
                Rectangle rect = renderRects[r];

                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    for (int x = rect.Left; x < rect.Right; x++)
                    {
                        ColorBgra gray = resultImageSurface[x, y];
                        gDstArgs.Surface[x, y] = gray;
                    }
                }
            }
        }


    }
}

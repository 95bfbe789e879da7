/*
 * Builds a Paint.NET effect that derives each pixel's luminance from either the canvas or a
 * user-supplied image, and uses it in one of two ways. The optional image is tiled from the
 * selection's top-left corner. In alpha mode, the luminance becomes the pixel's alpha, optionally
 * inverted and optionally scaled by the existing alpha. In displacement mode, the luminance shifts
 * where each output pixel is bilinearly sampled from the source. Render locks the image's bits
 * once per call and unlocks them in a finally block.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace PaintDotNet.Effects
{
    [EffectCategory(EffectCategory.Effect)]
    public class PhotoFloodFillEffect : PaintDotNet.Effects.Effect
    {
        public static Bitmap Icon
        {
            get
            {
                // The Bitmap(Type, string) constructor loads the PNG as a manifest resource scoped
                // to this type's namespace.
                return new Bitmap(typeof(PhotoFloodFillEffect), "PhotoFloodFillIcon.png");
            }
        }

        public PhotoFloodFillEffect()
            : base("Alpha-Displacement", (Image)PhotoFloodFillEffect.Icon, true)
        {
        }

        public unsafe override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            PhotoFloodFillEffectConfigToken token = (PhotoFloodFillEffectConfigToken)parameters;
            // The selection's integer bounds give the origin from which the token image is tiled.
            Rectangle selection = base.EnvironmentParameters.GetSelection(dstArgs.Surface.Bounds).GetBoundsInt();
            int left = selection.Left;
            int top = selection.Top;
            BitmapData data = null;
            byte* pPixels = null;
            System.Drawing.Imaging.ColorPalette palette = null;
            if (token.Image != null)
            {
                palette = token.Image.Palette;
                // The image stays locked read-only for the whole Render call, so pPixels stays
                // valid until the finally block.
                data = token.Image.LockBits(new System.Drawing.Rectangle(0, 0, token.Image.Width, token.Image.Height), ImageLockMode.ReadOnly, token.Image.PixelFormat);
                pPixels = (byte*)data.Scan0.ToPointer();
            }

            try
            {
                float x, y;
                int delta;
                Rectangle rect;
                ColorBgra src, pixel;

                float displacexf = token.Xa / 100.0f;
                float displaceyf = token.Ya / 100.0f;
                // In displacement mode the shift factor is delta + cof, which is roughly neu minus
                // luminance, so a pixel whose luminance equals neu does not move.
                int cof = token.neu - 255;
                for (int i = startIndex; i < startIndex + length; ++i)
                {
                    rect = rois[i];

                    for (int y0 = rect.Top; y0 < rect.Bottom; y0++)
                    {
                        int imageXCounter = 0, imageXOffset = 0, imageYMultiply = 0;
                        if (token.Image != null)
                        {
                            // The image row is found by wrapping the row's distance from the
                            // selection top. For example, with height 100, top 20 and y0 250: 230
                            // / 100 = 2 tiles, leaving row 30, whose byte offset is 30 * Stride.
                            imageYMultiply = (y0 - top) / token.Image.Height;
                            imageXOffset = y0 - top - imageYMultiply * token.Image.Height;
                            // imageYMultiply is reused here: it now holds the byte offset of the
                            // wrapped row instead of the tile count.
                            imageYMultiply = imageXOffset * data.Stride;
                        }

                        for (int x0 = rect.Left; x0 < rect.Right; x0++)
                        {
                            // starting color for calc
                            src = srcArgs.Surface[x0, y0];

                            if (token.Image != null)
                            {
                                // The column wraps the same way as the row, using the image width.
                                imageXCounter = (x0 - left) / token.Image.Width;
                                imageXOffset = x0 - left - imageXCounter * token.Image.Width;

                                try
                                {
                                    // For pixel formats not listed here, src keeps the canvas
                                    // pixel read above.
                                    switch (data.PixelFormat)
                                    {
                                        case PixelFormat.Format24bppRgb:
                                            {
                                                int dataPos = imageYMultiply + imageXOffset * 3;
                                                src.B = pPixels[dataPos];
                                                src.G = pPixels[dataPos + 1];
                                                src.R = pPixels[dataPos + 2];
                                                src.A = 255;
                                                break;
                                            }

                                        case PixelFormat.Format8bppIndexed:
                                            {
                                                // Indexed images store one palette index per byte,
                                                // and the colour is looked up in the palette
                                                // captured before locking.
                                                byte bIndex = pPixels[imageYMultiply + imageXOffset];
                                                src.B = palette.Entries[bIndex].B;
                                                src.G = palette.Entries[bIndex].G;
                                                src.R = palette.Entries[bIndex].R;
                                                src.A = 255;
                                                break;
                                            }

                                        case PixelFormat.Format32bppArgb:
                                            {
                                                int dataPos = imageYMultiply + imageXOffset * 4;
                                                src.B = pPixels[dataPos];
                                                src.G = pPixels[dataPos + 1];
                                                src.R = pPixels[dataPos + 2];
                                                src.A = pPixels[dataPos + 3];
                                                break;
                                            }
                                    }
                                }
                                catch (Exception)
                                {
                                    // Any exception while reading the image, such as a palette
                                    // index out of range, falls back to the canvas pixel.
                                    src = srcArgs.Surface[x0, y0];
                                }
                            }

                            // alpha mod  
                            if (!token.Masktype)
                            {
                                if (!token.Invert)
                                {
                                    pixel = srcArgs.Surface[x0, y0];
                                    float alpha = pixel.A;
                                    // These weights sum to 1.0, so delta stays within 0..255 and
                                    // fits the byte alpha.
                                    delta = (int)(src.R * 0.3 + src.G * 0.59 + src.B * 0.11);
                                    pixel.A = (byte)delta;

                                    if (token.AlphaMix)
                                    {
                                        // AlphaMix scales by the original alpha. For example,
                                        // alpha 128 and delta 200 give 128 / 255 * 200 ≈ 100.
                                        pixel.A = (byte)(alpha / 255.0f * delta);
                                    }

                                    dstArgs.Surface[x0, y0] = pixel;
                                }
                                // The two Invert branches are mutually exclusive because Invert
                                // does not change inside the loop.
                                if (token.Invert)
                                {
                                    pixel = srcArgs.Surface[x0, y0];
                                    float alpha = pixel.A;
                                    delta = (int)(src.R * 0.3 + src.G * 0.59 + src.B * 0.11);
                                    pixel.A = (byte)(255 - delta);

                                    if (token.AlphaMix)
                                    {
                                        pixel.A = (byte)(alpha / 255.0f * (255 - delta));
                                    }

                                    dstArgs.Surface[x0, y0] = pixel;
                                }
                            }

                            // go go go move mode
                            if (token.Masktype)
                            {
                                // Here delta is the inverted luminance, so darker pixels get
                                // larger values.
                                delta = (int)(255.0 - (src.R * 0.3 + src.G * 0.59 + src.B * 0.11));

                                // The offset is scaled by Xa / 100. For example, with Xa 10, neu
                                // 255 and a black pixel, the shift is 0.1 * (255 + 0) = 25.5
                                // pixels.
                                x = x0 + displacexf * (delta + cof);
                                y = y0 + displaceyf * (delta + cof);

                                // Sampling at fractional coordinates blends the four neighbouring
                                // source pixels.
                                dstArgs.Surface[x0, y0] = srcArgs.Surface.GetBilinearSample(x, y);
                            }


                        }
                    }
                }
            }
            finally
            {
                if (token.Image != null) token.Image.UnlockBits(data);
            }
        }


        /// <summary>
        /// Render casts its parameters to PhotoFloodFillEffectConfigToken, so a token of any other
        /// type would make that cast throw.
        /// </summary>
        public override EffectConfigDialog CreateConfigDialog()
        {
            return new PhotoFloodFillEffectConfigDialog();
        }
    }
}

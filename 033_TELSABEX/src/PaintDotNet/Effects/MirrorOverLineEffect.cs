/*
 * Mirrors an image across a line taken from the config token. Pixels on one side of the line get a
 * bilinear sample of the source at their reflected position, and pixels on the other side are
 * copied unchanged. CreateConfigDialog gives the dialog a small thumbnail of the source.
 */
using PaintDotNet;

namespace PaintDotNet.Effects
{
    internal class MirrorOverLineEffect : Effect<MirrorOverLineConfigToken>
    {
        public MirrorOverLineEffect() 
            : base("Mirror over line", null, "Mirror", (EffectFlags.Configurable))
            {}

        public override EffectConfigDialog CreateConfigDialog()
        {
            int w = this.EnvironmentParameters.SourceSurface.Width;
            int h = this.EnvironmentParameters.SourceSurface.Height;
            float scaleFactor;
            // The longer side is scaled to 256 pixels and the shorter one in proportion, never
            // below 1. For example, 1024x512 gives a factor of 4 and a 256x128 thumbnail, while
            // 100x50 gives 0.390625 and is enlarged to 256x128.
            if (w > h)
            {
                scaleFactor = w / 256.0f;
                w = (int)(w/scaleFactor);
                h = System.Math.Max(1, (int)(h/scaleFactor));
            }
            else
            {
                scaleFactor = h / 256.0f;
                w = System.Math.Max(1, (int)(w/scaleFactor));
                h = (int)(h/scaleFactor);
            }

            Surface thumbnailSrc = new Surface(w,h);
            thumbnailSrc.FitSurface(ResamplingAlgorithm.SuperSampling, this.EnvironmentParameters.SourceSurface);

            MirrorOverLineConfigDialog dialog = new MirrorOverLineConfigDialog();
            dialog.SetThumbnailImage(new System.Drawing.Bitmap(thumbnailSrc.CreateAliasedBitmap()));
            return dialog;
        }

        protected unsafe override void OnRender(System.Drawing.Rectangle[] renderRects,
            int startIndex, int length)
        {
            Surface dstSurface = DstArgs.Surface;
            Surface srcSurface = SrcArgs.Surface;
            
            // The line is built from the whole source size rather than from the rectangles, so
            // every rectangle in every call uses the same line.
            TELSABEX.NormalizedGeneralLine2D line = this.Token.BuildLine(EnvironmentParameters.SourceSurface.Width,
                EnvironmentParameters.SourceSurface.Height);

            for(; length > 0; --length)
            {
                System.Drawing.Rectangle renderRect = renderRects[startIndex];
                for (int y = renderRect.Top; y < renderRect.Bottom; ++y)
                {
                    for(int x = renderRect.Left; x < renderRect.Right; ++x )
                    {
                        TELSABEX.Vector2D pt = new TELSABEX.Vector2D((float)x, (float)y);
                        float pDist = line.PointDistance(pt);

                        // BOverA picks which sign of PointDistance gets the mirrored content;
                        // points at a distance of exactly zero fail both tests and are copied.
                        if ((Token.BOverA && pDist < 0.0f) || (!Token.BOverA && pDist > 0.0f))
                        {
                            // reflect point over line
                            TELSABEX.Vector2D reflect = line.ReflectPoint(pt);
                            *dstSurface.GetPointAddress(x, y) = srcSurface.GetBilinearSample(reflect.X, reflect.Y);
                        }
                        else 
                        {
                            *dstSurface.GetPointAddress(x, y) = *srcSurface.GetPointAddress(x, y);
                        }
                    }
                }

                // length counts the rectangles still to do while startIndex walks through
                // renderRects.
                ++startIndex;
            }
        }

    }
}

/*
 * Tests the 067 effect, first through host renders with named settings and then by building its
 * image processing types through reflection. Most render tests use a striped 64x64 grey image and
 * compare, against the neutral settings, how large the stripes' swing is relative to the step up
 * to the light square. The reflection tests create planes and planar bitmaps by type name, fill
 * them, and run one operation at a time through dynamic calls. Member names are therefore resolved
 * only at run time, and a missing member fails the test when it runs.
 */
using System;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class IxriViaTests
    {
        private const string PartName = "067_IxriVia";
        /// <summary>
        /// Used only by the reflection helpers; renders go through the part name.
        /// </summary>
        private static readonly Assembly Part = Start.LoadPart(PartName);

        /// <summary>Settings under which the tone mapping keeps the image and the stretch is global.</summary>
        private static readonly string[] Neutral = { "Alpha=1", "Beta=1", "OutlierReduction=0" };

        /// <summary>
        /// 64x64 grey: dark (30) with a light (220) 16x16 square at (40, 24), all with vertical
        /// stripes of +-8 on alternate columns.
        /// </summary>
        private static Surface StripedSquare()
        {
            Surface src = new Surface(64, 64);
            for (int y = 0; y < 64; y++)
                for (int x = 0; x < 64; x++)
                {
                    bool light = x >= 40 && x < 56 && y >= 24 && y < 40;
                    // An even x adds 8 and an odd x subtracts 8, so the dark columns alternate 38
                    // and 22 and the light ones 228 and 212. All stay within 0..255, so the byte
                    // cast never wraps.
                    byte v = (byte)((light ? 220 : 30) + (x % 2 == 0 ? 8 : -8));
                    src[x, y] = ColorBgra.FromBgra(v, v, v, 255);
                }
            return src;
        }

        private static Surface Render(Surface src, params string[] settings)
        {
            return Host.Render(PartName, src, settings);
        }

        /// <summary>The stripes' swing on the dark side over the step up to the square.</summary>
        private static double DetailToStep(Surface dst)
        {
            // Columns 10 and 11 of row 32 are dark and differ by 16 in the source. Column 48 is
            // inside the square at 228, 190 above column 10's 38, so the source ratio is 16/190.
            return Math.Abs(dst[10, 32].R - dst[11, 32].R) / (double)Math.Abs(dst[48, 32].R - dst[10, 32].R);
        }

        private static dynamic New(string type, params object[] args)
        {
            // The given name may include a nested namespace, such as Operations. The args select
            // the matching constructor.
            return Activator.CreateInstance(Part.GetType("IxriVia.ImageProcessing." + type), args);
        }

        private static dynamic Bitmap(int width, int height, int planes, Func<int, int, int, float> value)
        {
            dynamic bitmap = New("PlanarBitmap");
            // The bitmap has to be sized through its New method before bitmap[p] can be indexed.
            bitmap.New(width, height, planes, 1f);
            for (int p = 0; p < planes; p++)
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                        bitmap[p][x, y] = value(p, x, y);
            return bitmap;
        }

        [Fact]
        public void WithNeutralSettingsTheImageIsOnlyStretchedOntoTheFullRange()
        {
            // The pyramid gives the image back exactly; the global stretch maps 50..250 onto
            // 0..255, so 100 becomes 64; alpha is the source's. "Show original" gives the source.
            Surface src = Host.Filled(16, 16, ColorBgra.FromBgra(50, 50, 50, 255));
            // Columns 8..15 become 250 while the left half stays 50, so the image's range is
            // 50..250.
            src.Clear(new System.Drawing.Rectangle(8, 0, 8, 16), ColorBgra.FromBgra(250, 250, 250, 255));
            src[3, 3] = ColorBgra.FromBgra(100, 100, 100, 255);
            // This pixel is the background colour with alpha 128, which the output must keep.
            src[5, 5] = ColorBgra.FromBgra(50, 50, 50, 128);
            using (src)
            using (Surface dst = Render(src, Neutral))
            using (Surface original = Render(src, "Alpha=0.3", "ShowOriginal=true"))
            {
                Assert.Equal(ColorBgra.FromBgra(0, 0, 0, 255), dst[0, 0]);
                Assert.Equal(ColorBgra.FromBgra(255, 255, 255, 255), dst[12, 0]);
                // (100 - 50) x 255 / 200 = 63.75, which rounds to 64.
                Assert.Equal(ColorBgra.FromBgra(64, 64, 64, 255), dst[3, 3]);
                Assert.Equal(128, dst[5, 5].A);
                // With ShowOriginal set, the Alpha of 0.3 must have no effect: every pixel equals
                // the source.
                for (int y = 0; y < 16; y++)
                    for (int x = 0; x < 16; x++)
                        Assert.Equal(src[x, y], original[x, y]);
            }
        }

        [Fact]
        public void BetaBelowOneCompressesTheStepAndAlphaBelowOneEnhancesTheDetail()
        {
            using (Surface src = StripedSquare())
            using (Surface neutral = Render(src, Neutral))
            using (Surface beta = Render(src, "Alpha=1", "Beta=0.5", "OutlierReduction=0"))
            using (Surface alpha = Render(src, "Alpha=0.5", "Beta=1", "OutlierReduction=0"))
            using (Surface smooth = Render(src, "Alpha=3", "Beta=1", "OutlierReduction=0"))
            {
                double plain = DetailToStep(neutral);
                // The stretch keeps the source ratio 16/190. The bounds 15/190 and 17/190 allow
                // one step of rounding either way.
                Assert.InRange(plain, 15 / 190.0, 17 / 190.0);
                Assert.True(DetailToStep(beta) > 1.3 * plain);
                Assert.True(DetailToStep(alpha) > 1.5 * plain);
                Assert.True(DetailToStep(smooth) < 0.7 * plain);
            }
        }

        [Fact]
        public void ALocalMinMaxFilterStretchesEachSideByItself()
        {
            // At 400 (infinite) one range 22..228 serves the whole image; with a small filter the
            // dark field's own range 22..38 is stretched.
            using (Surface src = StripedSquare())
            using (Surface global = Render(src, Neutral))
            using (Surface local = Render(src, "Alpha=1", "Beta=1", "OutlierReduction=0", "LocalMinMaxFilter=2"))
            {
                // The global stretch scales the swing of 16 by 255/206, to about 20. Stretching
                // the dark field's 22..38 over 0..255 gives roughly 16 times the swing, which is
                // well over the factor of 4.
                Assert.True(Math.Abs(local[10, 32].R - local[11, 32].R) > 4 * Math.Abs(global[10, 32].R - global[11, 32].R));
            }
        }

        [Fact]
        public void ExtraContrastAndColorSaturationAreAppliedAfterwards()
        {
            // Black and white keep the stretch neutral. Contrast 1 maps 64 (v = 0.251) on the
            // S-curve 3v²-2v³ = 0.157, i.e. 40; saturation 0 turns (200, 100, 50) into its luma 124.
            using (Surface src = Host.Filled(8, 8, ColorBgra.FromBgra(64, 64, 64, 255)))
            {
                src[0, 0] = ColorBgra.Black;
                src[1, 0] = ColorBgra.White;
                src[2, 0] = ColorBgra.FromBgra(50, 100, 200, 255);
                using (Surface contrast = Render(src, "Alpha=1", "Beta=1", "OutlierReduction=0", "ExtraContrast=1"))
                using (Surface grey = Render(src, "Alpha=1", "Beta=1", "OutlierReduction=0", "ColorSaturation=0"))
                {
                    Assert.Equal(40, contrast[4, 4].R);
                    Assert.Equal(ColorBgra.FromBgra(124, 124, 124, 255), grey[2, 0]);
                }
            }
        }

        [Fact]
        public void TheDialogOpensAndOkRendersItsToken()
        {
            StartOptions options = new StartOptions { Dialog = true, Accept = true };
            using (Effect effect = Start.CreateEffect(PartName))
            using (Surface src = StripedSquare())
            {
                // The token is built with the dialog shown and accepted, and its Beta must be 0.5,
                // not the neutral 1 used elsewhere.
                var token = (PropertyBasedEffectConfigToken)Start.CreateToken(effect, src, new PdnRegion(src.Bounds), options);
                Assert.Equal(0.5, token.GetProperty("Beta").Value);
                using (Surface dst = Start.RenderEffect(effect, src, options))
                {
                    // A changed dark pixel at (10, 32) shows that the accepted token was rendered.
                    Assert.NotEqual(src[10, 32], dst[10, 32]);
                }
            }
        }

        [Fact]
        public void TheMedianFilterPicksTheMiddleValue()
        {
            // 1..9 in a 3x3 window: the median is 5 (rank 5 of 9, counted from the largest).
            dynamic src = New("BitmapPlane", 3, 3);
            // i % 3 is x and i / 3 is y, so row 0 holds 1, 2, 3 and the centre (1, 1) holds 5.
            for (int i = 0; i < 9; i++)
                src[i % 3, i / 3] = i + 1;
            dynamic dst = New("BitmapPlane");
            // Apply reads src and writes into the separately created empty plane dst.
            New("Operations.MedianFilterOperation").Apply(src, dst);
            Assert.Equal(5f, (float)dst[1, 1]);
        }

        [Fact]
        public void InPlacePerPlaneModesOfIncreaseLocalContrastWork()
        {
            // IIRMin with an infinite size gives every pixel its plane's minimum.
            dynamic bitmap = Bitmap(5, 4, 3, (p, x, y) => 0.1f * p + 0.05f * x + 0.1f * y + 0.2f);
            dynamic op = New("Operations.IncreaseLocalContrastOperation");
            // There is no source bitmap; the operation works in place on DstBitmap.
            op.DstBitmap = bitmap;
            op.Operation = (dynamic)Enum.Parse(Part.GetType("IxriVia.ImageProcessing.Operations.IncreaseLocalContrastOperation+OperationType"), "IIRMin");
            op.LocalMinMaxFilterSize = float.PositiveInfinity;
            op.Apply();
            Assert.Equal(3, (int)bitmap.PlaneCount);
            // Plane 0's far corner (4, 3) starts at 0.2 + 0.2 + 0.3 = 0.7 and must fall to 0.2.
            // Plane 2 must hold its own minimum, 0.4.
            Assert.Equal(0.2f, (float)bitmap[0][4, 3], 5);
            Assert.Equal(0.4f, (float)bitmap[2][0, 0], 5);
        }

        [Fact]
        public void ThePerPlaneModesMapTheLogDomainBack()
        {
            // IIRMin in the log domain still gives the plane's minimum, not its log-mapped 0.73.
            dynamic bitmap = Bitmap(5, 4, 1, (p, x, y) => 0.05f * x + 0.1f * y + 0.2f);
            dynamic op = New("Operations.IncreaseLocalContrastOperation");
            op.DstBitmap = bitmap;
            op.Operation = (dynamic)Enum.Parse(Part.GetType("IxriVia.ImageProcessing.Operations.IncreaseLocalContrastOperation+OperationType"), "IIRMin");
            op.LocalMinMaxFilterSize = float.PositiveInfinity;
            op.LogDomain = true;
            op.Apply();
            // Compared to 4 decimal places, against 5 in the linear case, after the values go into
            // the log domain and back.
            Assert.Equal(0.2f, (float)bitmap[0][4, 3], 4);
        }

        [Fact]
        public void TheDomainTransformFilterSmoothsAcrossWeakEdgesOnly()
        {
            // A step 0 | 1: a tiny SigmaR makes it an edge nothing crosses, a huge one lets it blur.
            dynamic src = Bitmap(8, 2, 1, (p, x, y) => x < 4 ? 0f : 1f);
            // Each call builds a new operation over the same source with a fresh output bitmap and
            // SigmaS fixed at 4, so only SigmaR varies.
            Func<float, dynamic> filter = sigmaR =>
            {
                dynamic op = New("Operations.DomainTransformFilterOperation");
                op.SrcBitmap = src;
                op.DstBitmap = New("PlanarBitmap");
                op.SigmaS = 4f;
                op.SigmaR = sigmaR;
                op.Apply();
                return op.DstBitmap[0];
            };
            dynamic sharp = filter(0.001f);
            dynamic soft = filter(1000f);
            // Columns 3 and 4 lie on either side of the step. With the tiny SigmaR both keep their
            // side's value to 3 places; with the huge one, column 3 takes in some of the 1s beyond
            // it.
            Assert.Equal(0f, (float)sharp[3, 0], 3);
            Assert.Equal(1f, (float)sharp[4, 1], 3);
            Assert.InRange((float)soft[3, 0], 0.1f, 0.5f);
        }
    }
}

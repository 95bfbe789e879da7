/*
 * Exercises several effects held in one part assembly, each picked by a type name passed after
 * Part, with checks that compare rendered pixels against chosen source pixels or worked colour
 * values. Most renders go through Host.Render with either default StartOptions or Dialog(), and
 * pass settings as "Name=value" strings. Some tests instead build a token with Start.CreateToken,
 * edit it by reflection and call Effect.Render themselves on given rectangles. The last group
 * reaches internal model types directly through the loaded assembly. Ramp gives each pixel its own
 * colour, so equality with src[x, y] proves which source pixel a destination pixel came from.
 */
using System;
using System.Drawing;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class TelsabexTests
    {
        /// <summary>
        /// Assembly name shared by every render in this class; the string that follows it in each
        /// call selects the effect type inside that assembly.
        /// </summary>
        private const string Part = "033_TELSABEX";

        /// <summary>A 6x4 image whose pixel (x, y) has blue 10x, green 10y.</summary>
        private static Surface Ramp()
        {
            Surface src = new Surface(6, 4);
            // Blue peaks at 50 (x = 5) and green at 30 (y = 3), so the byte casts never wrap and
            // no two pixels are equal.
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 6; x++) src[x, y] = ColorBgra.FromBgra((byte)(10 * x), (byte)(10 * y), 0, 255);
            return src;
        }

        /// <summary>
        /// Sets both Dialog and Accept. The saturation slider test below sets only Dialog and
        /// presses OK from its own callback instead.
        /// </summary>
        private static StartOptions Dialog()
        {
            return new StartOptions { Dialog = true, Accept = true };
        }

        /// <summary>
        /// Each row gives a destination pixel and the source pixel mirrored onto it. For example,
        /// TopOverBottom on 4 rows maps row 0 to row 3 (4 - 1 - 0), and RightOverLeft on 6 columns
        /// maps x 5 to x 0.
        /// </summary>
        [Theory]
        [InlineData("MirrorTopOverBottom", 2, 3, 2, 0)]
        [InlineData("MirrorBottomOverTop", 2, 0, 2, 3)]
        [InlineData("MirrorRightOverLeft", 0, 1, 5, 1)]
        public void MirrorsOneHalfOverTheOther(string type, int x, int y, int fromX, int fromY)
        {
            using (Surface src = Ramp())
            using (Surface dst = Host.Render(Part, type, src, new StartOptions()))
            {
                // The second assert checks that the half which is copied keeps its own pixel.
                Assert.Equal(src[fromX, fromY], dst[x, y]);
                Assert.Equal(src[fromX, fromY], dst[fromX, fromY]);
            }
        }

        [Fact]
        public void MirrorOverLineReplacesTheChosenSide()
        {
            // The starting line runs down the middle and the left half replaces the right; from
            // the dialog with BOverA the right half replaces the left.
            using (Surface src = Ramp())
            using (Surface dst = Host.Render(Part, "MirrorOverLineEffect", src, new StartOptions()))
            using (Surface other = Host.Render(Part, "MirrorOverLineEffect", src, Dialog(), "BOverA=true"))
            {
                // The middle line of a 6-wide image pairs x 1 with x 4 (6 - 1 - 1). By default the
                // left pixel appears on both sides, and with BOverA the right pixel does.
                Assert.Equal(src[1, 2], dst[4, 2]);
                Assert.Equal(src[1, 2], dst[1, 2]);
                Assert.Equal(src[4, 2], other[1, 2]);
                Assert.Equal(src[4, 2], other[4, 2]);
            }
        }

        [Fact]
        public void Object3DDrawsTheSourceOnAGraphABoxAndATorus()
        {
            // Seen from (25,25,25), the origin is the middle pixel: on the graph and inside the
            // box it is drawn, in the torus's hole it is not; the torus's near side falls 9 rows
            // below it on a 64x64 image.
            ColorBgra orange = ColorBgra.FromBgra(0, 128, 255, 255);
            // A uniform source makes every drawn pixel orange whatever texture coordinate it
            // samples, so orange means drawn and transparent black means empty.
            using (Surface src = Host.Filled(64, 64, orange))
            using (Surface graph = Host.Render(Part, "Object3DRender", src, new StartOptions()))
            using (Surface box = Host.Render(Part, "Object3DRender", src, Dialog(), "ObjType=Box"))
            using (Surface torus = Host.Render(Part, "Object3DRender", src, Dialog(), "ObjType=Torus"))
            {
                // bilinear sampling may leave a channel one short
                Func<ColorBgra, bool> isOrange = c => c.A == 255 && c.R >= 254 && c.G >= 127 && c.G <= 128 && c.B == 0;
                // At the middle pixel the graph and the box are drawn, the torus has its hole
                // there, and box[0, 0] shows that space outside the object is cleared.
                Assert.True(isOrange(graph[32, 32]));
                Assert.True(isOrange(box[32, 32]));
                Assert.Equal(ColorBgra.TransparentBlack, box[0, 0]);
                Assert.Equal(ColorBgra.TransparentBlack, torus[32, 32]);
                Assert.True(isOrange(torus[32, 41]));
            }
        }

        [Fact]
        public void PolygonalTransparencyClearsOutsideOrInsideThePolygon()
        {
            // Invert clears the inside of the polygon. The default polygon covers the whole image,
            // so every pixel turns transparent.
            using (Surface src = Host.Filled(20, 10, ColorBgra.Red))
            using (Surface inverted = Host.Render(Part, "EOPolygonalTransparency", src, Dialog(), "Invert=true"))
            using (Effect effect = Start.CreateEffect(Part, "EOPolygonalTransparency"))
            using (Surface dst = new Surface(20, 10))
            using (RenderArgs dstArgs = new RenderArgs(dst))
            using (RenderArgs srcArgs = new RenderArgs(src))
            {
                // The starting polygon is the whole image.
                Assert.Equal(0, inverted[5, 5].A);

                // The left half as polygon: the right half turns transparent.
                EffectConfigToken token = Start.CreateToken(effect, src, new PdnRegion(src.Bounds), new StartOptions());
                // The Vertices array is read from the token and changed in place, so the Render
                // call below sees the new points. X is a fraction of the width: 0.5 on 20 pixels
                // is the border between columns 9 and 10.
                PointF[] vertices = (PointF[])token.GetType().GetProperty("Vertices").GetValue(token, null);
                vertices[0] = new PointF(0.5f, 0);
                vertices[1] = new PointF(0.5f, 1);
                effect.Render(token, dstArgs, srcArgs, new[] { src.Bounds });
                Assert.Equal(ColorBgra.Red, dst[9, 5]);
                Assert.Equal(0, dst[10, 5].A);
            }
        }

        [Fact]
        public void ConditionalHueShiftsOnlyHuesInTheRange()
        {
            // The starting token shifts hues 0..90 by +90: red (0) becomes 90, blue (240) stays.
            using (Surface src = Host.Filled(2, 1, ColorBgra.Red))
            {
                src[1, 0] = ColorBgra.Blue;
                using (Surface dst = Host.Render(Part, "CondHSAdjustment", src, Dialog()))
                {
                    // Red at hue 0 moves to 90. With full saturation and value this gives R = (120
                    // - 90) / 60 * 255 = 127.5, which becomes 127, with G 255 and B 0.
                    Assert.Equal(ColorBgra.FromBgra(0, 255, 127, 255), dst[0, 0]);
                    Assert.Equal(ColorBgra.Blue, dst[1, 0]);
                }
            }
        }

        [Fact]
        public void ConditionalHueDialogKeepsTheHueRangeOfItsToken()
        {
            // 180..300 takes in blue (240), which moves to 330; red stays.
            using (Surface src = Host.Filled(2, 1, ColorBgra.Red))
            {
                src[1, 0] = ColorBgra.Blue;
                // Blue at 240 lies in 180..300 and moves to 330, which gives R 255, G 0 and B =
                // (360 - 330) / 60 * 255 = 127. Red at 0 is outside the range and keeps its
                // colour.
                using (Surface dst = Host.Render(Part, "CondHSAdjustment", src, Dialog(), "LHueRange=180", "UHueRange=300"))
                {
                    Assert.Equal(ColorBgra.Red, dst[0, 0]);
                    Assert.Equal(ColorBgra.FromBgra(127, 0, 255, 255), dst[1, 0]);
                }
            }
        }

        [Fact]
        public void ConditionalHueDialogKeepsTheSaturationRangeOfItsTokenWhenASliderMoves()
        {
            // Red (saturation 1) is shifted by 90; pale red (saturation 0.5) lies below 0.6.
            using (Surface src = Host.Filled(2, 1, ColorBgra.Red))
            {
                // Pale red (255, 128, 128) has saturation (255 - 128) / 255, about 0.5. This is
                // below the lower bound of 0.6, so it stays unshifted.
                src[1, 0] = ColorBgra.FromBgra(128, 128, 255, 255);
                using (Surface dst = Start.RunWithMainForm(() =>
                {
                    // The callback runs once the dialog is shown. It calls the private scroll
                    // handler with the upper saturation slider as sender, then presses OK. The
                    // result shows whether moving a slider kept LSatRange from the settings.
                    OwnDialog.WhenShown(dialog =>
                    {
                        OwnDialog.Call(dialog, "tbSaturation_Scroll", OwnDialog.Field<object>(dialog, "tbUpperSat"), EventArgs.Empty);
                        Start.PressOk(dialog);
                    });
                    return Host.Render(Part, "CondHSAdjustment", src, new StartOptions { Dialog = true }, "LSatRange=0.6");
                }))
                {
                    Assert.Equal(ColorBgra.FromBgra(0, 255, 127, 255), dst[0, 0]);
                    Assert.Equal(src[1, 0], dst[1, 0]);
                }
            }
        }

        [Fact]
        public void ConditionalHueRendersOnlyTheGivenRectangles()
        {
            using (Surface src = Host.Filled(2, 2, ColorBgra.Red))
            using (Surface dst = Host.Filled(2, 2, ColorBgra.Black))
            using (RenderArgs dstArgs = new RenderArgs(dst))
            using (RenderArgs srcArgs = new RenderArgs(src))
            using (Effect effect = Start.CreateEffect(Part, "CondHSAdjustment"))
            {
                EffectConfigToken token = Start.CreateToken(effect, src, new PdnRegion(src.Bounds), new StartOptions());
                // Start index 1 with length 1 renders only the second rectangle, so row 0 keeps
                // the black it was filled with.
                effect.Render(token, dstArgs, srcArgs, new[] { new Rectangle(0, 0, 2, 1), new Rectangle(0, 1, 2, 1) }, 1, 1);
                Assert.Equal(ColorBgra.Black, dst[0, 0]);
                Assert.Equal(ColorBgra.FromBgra(0, 255, 127, 255), dst[0, 1]);
            }
        }

        [Fact]
        public void BoundingSphereLeavesOutInfiniteCoordinates()
        {
            Assembly part = Start.LoadPart(Part);
            Type vertexType = part.GetType("TELSABEX.Model+Vertex");
            Array vertices = Array.CreateInstance(vertexType, 3);
            float[][] points = { new[] { 0f, 0f, 0f }, new[] { 2f, 0f, 0f }, new[] { 0f, float.PositiveInfinity, 0f } };
            for (int i = 0; i < 3; i++)
            {
                // Only the first three of the twelve constructor floats are set from points; the
                // rest are zero. The third vertex has an infinite Y.
                object[] args = { points[i][0], points[i][1], points[i][2], 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f };
                vertices.SetValue(Activator.CreateInstance(vertexType, args), i);
            }
            object group = Activator.CreateInstance(part.GetType("TELSABEX.Model+Group"), "g");
            // Looking the method up by the Vertex[] parameter type selects the overload that takes
            // an array.
            group.GetType().GetMethod("AddVertices", new[] { vertices.GetType() }).Invoke(group, new object[] { vertices });
            object sphere = group.GetType().GetProperty("BoundingSphere").GetValue(group, null);
            object center = sphere.GetType().GetProperty("Center").GetValue(sphere, null);
            // Both finite points have Y 0, so a centre Y of exactly 0 shows the infinite vertex
            // was left out.
            Assert.Equal(0f, (float)center.GetType().GetField("Y").GetValue(center));
        }

        [Fact]
        public void MirrorOverLineDialogOpensOnAVeryWideImage()
        {
            // 600x2 scales to a 256x0 thumbnail unless its height is kept at one pixel.
            using (Surface src = Host.Filled(600, 2, ColorBgra.Red))
            using (Surface dst = Host.Render(Part, "MirrorOverLineEffect", src, Dialog()))
            {
                // Mirroring a uniform red image leaves it red, so red at (500, 1) shows that the
                // dialog opened and the render finished.
                Assert.Equal(ColorBgra.Red, dst[500, 1]);
            }
        }

        [Fact]
        public void PolygonalTransparencyCoversASliverWithinOneColumn()
        {
            // A polygon from x 5.25 to 5.75 on a 16 px wide image covers half of column 5.
            using (Surface src = Host.Filled(16, 4, ColorBgra.Red))
            using (Effect effect = Start.CreateEffect(Part, "EOPolygonalTransparency"))
            using (Surface dst = new Surface(16, 4))
            using (RenderArgs dstArgs = new RenderArgs(dst))
            using (RenderArgs srcArgs = new RenderArgs(src))
            {
                EffectConfigToken token = Start.CreateToken(effect, src, new PdnRegion(src.Bounds), new StartOptions());
                PointF[] vertices = (PointF[])token.GetType().GetProperty("Vertices").GetValue(token, null);
                // On a width of 16, 23/64 is 5.75 and 21/64 is 5.25. The four points outline a
                // full-height strip covering half of column 5, which gives alpha 128, while column
                // 6 lies outside and gets 0.
                vertices[0] = new PointF(23 / 64f, 0);
                vertices[1] = new PointF(23 / 64f, 1);
                vertices[2] = new PointF(21 / 64f, 1);
                vertices[3] = new PointF(21 / 64f, 0);
                effect.Render(token, dstArgs, srcArgs, new[] { src.Bounds });
                Assert.Equal(128, dst[5, 2].A);
                Assert.Equal(0, dst[6, 2].A);
            }
        }
    }
}

/*
 * Tests the film noir part, which inverts, applies sepia and inverts again with strong contrast.
 * Black and white come through unchanged, and mid grey turns cold. The second test drives the
 * Effect directly, calling SetRenderInfo and then Render over a destination prefilled with red. It
 * compares the result with a normal render to show the output depends only on the source.
 */
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class FilmNoirTests
    {
        private const string Part = "051_FilmNoir";

        [Fact]
        public void KeepsBlackAndWhiteAndTurnsMidGreyCold()
        {
            // Invert, sepia, invert: the sepia's warm tint comes back inverted, blue over red;
            // the strong contrast then leaves black and white as they were.
            using (Surface src = Host.Filled(3, 1, ColorBgra.Gray))
            {
                // Black, grey and white side by side on one row.
                src[0, 0] = ColorBgra.Black;
                src[2, 0] = ColorBgra.White;
                using (Surface dst = Host.Render(Part, src))
                {
                    Assert.Equal(ColorBgra.Black, dst[0, 0]);
                    Assert.Equal(ColorBgra.White, dst[2, 0]);
                    // Blue over green over red is the inverted warm sepia tint.
                    Assert.True(dst[1, 0].B > dst[1, 0].G && dst[1, 0].G > dst[1, 0].R);
                }
            }
        }

        [Fact]
        public void ReadsTheSourceWhateverTheDestinationHolds()
        {
            using (Surface src = Host.Filled(4, 4, ColorBgra.Gray))
            using (Surface expected = Host.Render(Part, src))
            using (Surface dst = Host.Filled(4, 4, ColorBgra.Red))
            using (Effect effect = Start.CreateEffect(Part))
            using (RenderArgs dstArgs = new RenderArgs(dst))
            using (RenderArgs srcArgs = new RenderArgs(src))
            {
                // No selection is given; the surface is the source.
                effect.EnvironmentParameters = new EffectEnvironmentParameters(ColorBgra.Black, ColorBgra.White, 2, null, src);
                // SetRenderInfo is called before Render, in the order a host uses.
                effect.SetRenderInfo(null, dstArgs, srcArgs);
                effect.Render(null, dstArgs, srcArgs, new[] { src.Bounds }, 0, 1);
                // The red fill of the destination must not leak into the result.
                Assert.Equal(expected[2, 2], dst[2, 2]);
            }
        }
    }
}

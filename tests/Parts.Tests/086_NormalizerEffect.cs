/*
 * Checks the height-to-normal conversion on a height step, where blue holds height, green strength
 * and red alpha. One test renders the whole image and checks a flat pixel, the pixel just before
 * the step and the bottom right corner. The other calls Render directly for one quarter on a
 * background thread. It checks that the call finishes within ten seconds and writes nothing
 * outside that rectangle.
 */
using System.Drawing;
using System.Threading;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class NormalizerEffectTests
    {
        /// <summary>
        /// An untilted normal is (127, 127, 254), and the source red 200 is carried into alpha.
        /// </summary>
        private static readonly ColorBgra Flat = ColorBgra.FromBgra(254, 127, 127, 200);
        /// <summary>
        /// Worked example: R = 127 - 100 = 27, and B = 127 + sqrt(65025 - 40000) / 2 = 127 + 158.2
        /// / 2, which gives 206.
        /// </summary>
        private static readonly ColorBgra Step = ColorBgra.FromBgra(206, 127, 27, 200);

        /// <summary>
        /// Height (blue) 0 left of x = 10 and 100 from there, strength (green) 255, red 200. Flat
        /// pixels give (127, 127, 254); the last pixel before the step tilts: dx = 200, so
        /// R = 127 - 100 and B = 127 + sqrt(255^2 - 200^2) / 2. Red becomes alpha.
        /// </summary>
        private static Surface HeightStep()
        {
            Surface src = Host.Filled(20, 20, ColorBgra.FromBgra(0, 255, 200, 255));
            src.Clear(new Rectangle(10, 0, 10, 20), ColorBgra.FromBgra(100, 255, 200, 255));
            return src;
        }

        [Fact]
        public void TurnsTheHeightMapIntoNormalsUpToTheLastRowAndColumn()
        {
            using (Surface src = HeightStep())
            using (Surface dst = Host.Render("086_NormalizerEffect", src))
            {
                Assert.Equal(Flat, dst[5, 5]);
                Assert.Equal(Step, dst[9, 5]);
                // (19,19) is the last row and column, and it must still be shaded as flat.
                Assert.Equal(Flat, dst[19, 19]);
            }
        }

        [Fact]
        public void ARectangleNarrowerThanTheSelectionIsRenderedAloneAndEnds()
        {
            // Only the top left quarter is rendered: it must finish and leave the rest alone.
            using (Effect effect = Start.CreateEffect("086_NormalizerEffect"))
            using (Surface src = HeightStep())
            using (Surface dst = src.Clone())
            using (RenderArgs dstArgs = new RenderArgs(dst))
            using (RenderArgs srcArgs = new RenderArgs(src))
            {
                effect.EnvironmentParameters = new EffectEnvironmentParameters(ColorBgra.Black, ColorBgra.White, 2, null, src);
                // The token is built from the effect's own property collection, so every property
                // keeps its default.
                EffectConfigToken token = new PropertyBasedEffectConfigToken(((PropertyBasedEffect)effect).CreatePropertyCollection());
                // SetRenderInfo runs before Render so the effect has its token and surfaces first.
                effect.SetRenderInfo(token, dstArgs, srcArgs);
                // Render gets a single 10x10 rectangle, with start index 0 and length 1.
                Thread render = new Thread(() => effect.Render(token, dstArgs, srcArgs, new[] { new Rectangle(0, 0, 10, 10) }, 0, 1));
                render.IsBackground = true;
                render.Start();
                // Join returns false if the thread is still running after 10000 ms, so a render
                // that never ends fails the test instead of hanging it.
                Assert.True(render.Join(10000));
                Assert.Equal(Step, dst[9, 5]);
                // dst starts as a clone of src, so any pixel outside the rendered quarter must
                // still match the source.
                Assert.Equal(src[15, 5], dst[15, 5]);
                Assert.Equal(src[5, 15], dst[5, 15]);
            }
        }
    }
}

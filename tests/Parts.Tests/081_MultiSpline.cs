/*
 * Tests for a spline grid effect driven by settings strings. Grid holds a base set with no
 * displacement or tension, white lines on black and three horizontal points. Render appends
 * further settings after these and renders on a red 20x20 source. The seed test reuses one effect
 * instance with displaced settings, so any change between renders comes from ReSeed.
 */
using System.Linq;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class MultiSplineTests
    {
        /// <summary>
        /// Three points over 20 pixels place the lines at 0, 10 and 20.
        /// </summary>
        private static readonly string[] Grid = { "Hdisp=0", "Vdisp=0", "Tension=0", "SCol=White", "BackCol=Black", "Hpoints=3" };

        private static Surface Render(params string[] more)
        {
            string[] settings = new string[Grid.Length + more.Length];
            Grid.CopyTo(settings, 0);
            more.CopyTo(settings, Grid.Length);
            // The source is disposed once Render returns, while the caller owns and disposes the
            // returned surface.
            using (Surface src = Host.Filled(20, 20, ColorBgra.Red))
            {
                return Host.Render("081_MultiSpline", src, settings);
            }
        }

        [Fact]
        public void UndisplacedSplinesDrawTheGridOverTheBackground()
        {
            // Three horizontal lines over 20 pixels: y = 0, 10 and 20, white on black.
            using (Surface dst = Render("ShowVH=Honly"))
            {
                // The line pixel may be less than full white, so the check accepts any grey (R
                // equal to B) brighter than 100.
                Assert.True(dst[10, 10].R > 100 && dst[10, 10].R == dst[10, 10].B);
                Assert.Equal(ColorBgra.Black, dst[10, 5]);
                Assert.Equal(ColorBgra.Black, dst[5, 15]);
            }
        }

        [Fact]
        public void LinkingTakesTheVerticalPointsFromTheHorizontal()
        {
            // Five vertical lines would cross x = 5; linked, the three at x = 0, 10, 20 do not.
            using (Surface apart = Render("ShowVH=Vonly", "Vpoints=5"))
            using (Surface linked = Render("ShowVH=Vonly", "Vpoints=5", "LinkVH=true"))
            {
                // Five points place vertical lines at 0, 5, 10, 15 and 20, one of them crossing x
                // 5. Linked, the three horizontal points give lines at 0, 10 and 20 only.
                Assert.True(apart[5, 7].R > 100);
                Assert.Equal(ColorBgra.Black, linked[5, 7]);
                Assert.True(linked[10, 7].R > 100);
            }
        }

        [Fact]
        public void RendersTheSamePatternForTheSameSeedAndAnotherAfterReseed()
        {
            // Two renders of one effect with the same settings give the same splines; Reseed
            // changes them.
            using (Surface src = Host.Filled(20, 20, ColorBgra.Red))
            using (Effect effect = Start.CreateEffect("081_MultiSpline"))
            using (Surface first = Start.RenderEffect(effect, src, Displaced()))
            using (Surface again = Start.RenderEffect(effect, src, Displaced()))
            using (Surface reseeded = Start.RenderEffect(effect, src, Displaced("ReSeed=1")))
            {
                Assert.True(Host.Same(first, again));
                Assert.False(Host.Same(first, reseeded));
            }
        }

        private static StartOptions Displaced(params string[] more)
        {
            // A displacement of 50 moves the splines so the random pattern shows. Extra settings
            // follow the base ones.
            return Host.WithSettings(new StartOptions(), new[] { "Hdisp=50", "Vdisp=50", "Hpoints=5", "BackCol=Black" }.Concat(more).ToArray());
        }
    }
}

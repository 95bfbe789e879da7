using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class StarsTests
    {
        // Four spokes only (DisplayOption 3) of radius 40 from the centre (50, 50) of a white
        // image: the spoke to the right passes (70, 50); (70, 30) lies between spokes.
        private static readonly string[] Spokes = { "Vertex=4", "ERadius=40", "IRadius=20", "DisplayOption=3" };

        [Fact]
        public void DrawsSpokesFromTheSelectionCentreInThePrimaryColour()
        {
            using (Surface src = Host.Filled(100, 100, ColorBgra.White))
            using (Surface dst = Start.RunOnStaThread(() => Host.Render("131_PaintDotNetEffects", src, Spokes)))
            {
                Assert.Equal(ColorBgra.Black, dst[70, 50]);
                Assert.Equal(ColorBgra.Black, dst[50, 70]);
                Assert.Equal(ColorBgra.White, dst[70, 30]);
            }
        }

        [Fact]
        public void DialogOkHandsBackTheSettingsItWasGiven()
        {
            StartOptions options = new StartOptions { Dialog = true, Accept = true };
            using (Surface src = Host.Filled(100, 100, ColorBgra.White))
            using (Surface dst = Start.RunOnStaThread(() => Host.Render("131_PaintDotNetEffects", null, src, options, Spokes)))
            {
                Assert.Equal(ColorBgra.Black, dst[70, 50]);
                Assert.Equal(ColorBgra.White, dst[70, 30]);
            }
        }

        [Fact]
        public void EachBandGetsTheStarOnce()
        {
            // Half-opaque black over white gives 127 once; the up spoke at (50, 12) lies in the first band.
            StartOptions options = new StartOptions { PrimaryColor = ColorBgra.FromBgra(0, 0, 0, 128) };
            using (Surface src = Host.Filled(100, 100, ColorBgra.White))
            using (Surface dst = Start.RunOnStaThread(() => Host.Render("131_PaintDotNetEffects", null, src, options, Spokes)))
            {
                Assert.InRange(dst[50, 12].R, 120, 135);
            }
        }
    }
}

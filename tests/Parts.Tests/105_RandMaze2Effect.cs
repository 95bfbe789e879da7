using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class RandMaze2Tests
    {
        [Fact]
        public void EveryCellGetsADiagonalWallAtFullChance()
        {
            // Either diagonal of a 10x10 cell crosses its centre and keeps clear of its side's middle.
            using (Surface src = Host.Filled(20, 20, ColorBgra.White))
            using (Surface dst = Host.Render("105_RandMaze2Effect", null, src, new StartOptions { PrimaryColor = ColorBgra.Red },
                "SizeX=10", "SizeY=10", "WallChance=100", "BrushW=3", "AntiA=false"))
            {
                Assert.Equal(ColorBgra.Red, dst[5, 5]);
                Assert.Equal(ColorBgra.Red, dst[15, 15]);
                Assert.Equal(ColorBgra.White, dst[1, 5]);
            }
        }
    }
}

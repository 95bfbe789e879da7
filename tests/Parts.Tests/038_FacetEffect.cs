using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class FacetTests
    {
        [Fact]
        public void DrawsOpaqueCellsOnlyWhereTheSourceIsOpaque()
        {
            // Left half transparent, right half opaque grey: cells (10 px apart) cover the
            // right half and the left stays clear. The light is above, so a cell's upper face
            // (row 45) comes out lighter than the grey and its lower face (row 52) darker.
            using (Surface src = Host.Filled(100, 100, ColorBgra.TransparentBlack))
            {
                src.Clear(new Rectangle(50, 0, 50, 100), ColorBgra.Gray);
                using (Surface dst = Host.Render("038_FacetEffect", src, "CrysNum=100"))
                {
                    Assert.Equal(0, dst[10, 50].A);
                    Assert.Equal(255, dst[80, 50].A);
                    Assert.True(dst[80, 45].B > 150 && dst[80, 52].B < 100);
                }
            }
        }

        [Fact]
        public void TheSameSettingsGiveTheSameLayoutAgain()
        {
            // Cells at random places: a second render by the same effect draws them again there.
            StartOptions options = new StartOptions();
            options.Values.Add(new KeyValuePair<string, string>("PosRand", "100"));
            using (Surface src = Host.Filled(60, 60, ColorBgra.Gray))
            using (Effect effect = Start.CreateEffect("038_FacetEffect"))
            using (Surface first = Start.RenderEffect(effect, src, options))
            using (Surface again = Start.RenderEffect(effect, src, options))
            {
                for (int y = 0; y < 60; y++)
                {
                    for (int x = 0; x < 60; x++) Assert.Equal(first[x, y], again[x, y]);
                }
            }
        }
    }
}

using System.Drawing;
using PaintDotNet;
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
    }
}

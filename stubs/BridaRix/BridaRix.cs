// Stand-in for the outside BridaRix library, which can't be had here: its 3D engine, the
// height-map renderer that part 146's dialog drives. It is a renderer, so it is not rebuilt; this
// plain stand-in lets the dialog run. It draws the texture (or the map itself) fitted into the
// view as seen from straight above, scaled by the zoom (500 fits) and moved by the level, each
// pixel shaded by the height map's slope lit from the sun position (the light setting gives the
// strength, Invert flips the heights, Rise steepens them), mixed with the haze colour by the
// atmosphere. Lo-Rez draws 2x2 blocks. Distance, tilt, rotation, depth of field, highlight,
// shadows, the mesh and particle looks and 1024 are not drawn. A newer request (streams no longer
// equal to source) stops it and keeps the last picture.
using System;
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet;

namespace BridaRix
{
    public static class MyUtils
    {
        public static void Renderer3D(object sender, int source, ref int streams, ref Bitmap LargeBmp, ref Bitmap PreMap, ref Bitmap PreTexture,
            ref ProgressBar progress, int distance, int zoom, int tilt, int rotate, int rise, int level, int light, int dof, int atmos, int hilight,
            PointF sun, Color fog, bool lorez, bool invert, bool pixels, bool texture, bool shadow, bool fourToOne)
        {
            if (PreMap == null) return;
            int w = LargeBmp.Width, h = LargeBmp.Height, step = lorez ? 2 : 1;
            using (Surface map = Surface.CopyFromBitmap(PreMap))
            using (Surface colors = Surface.CopyFromBitmap(texture && PreTexture != null ? PreTexture : PreMap))
            using (Surface view = new Surface(w, h))
            {
                float scale = Math.Min(w / (float)map.Width, h / (float)map.Height) * zoom / 500f;
                float left = (w - map.Width * scale) / 2, top = (h - map.Height * scale) / 2 - level * h / 2000f;
                double lz = Math.Sqrt(Math.Max(0, 1 - sun.X * sun.X - sun.Y * sun.Y));
                Func<float, float, double> height = (u, v) =>
                {
                    double i = map.GetBilinearSampleClamped(u, v).GetIntensityByte() / 255.0;
                    return (invert ? 1 - i : i) * rise / 10.0;
                };
                for (int y = 0; y < h; y += step)
                {
                    for (int x = 0; x < w; x += step)
                    {
                        float u = (x - left) / scale, v = (y - top) / scale;
                        if (u < 0 || v < 0 || u >= map.Width || v >= map.Height) continue;
                        double nx = height(u - 1, v) - height(u + 1, v), ny = height(u, v - 1) - height(u, v + 1);
                        double lambert = Math.Max(0, (nx * sun.X + ny * sun.Y + 2 * lz) / Math.Sqrt(nx * nx + ny * ny + 4));
                        double shade = 1 - light / 1000.0 * (1 - lambert), haze = atmos / 20.0;
                        ColorBgra c = colors.GetBilinearSampleClamped(u * colors.Width / map.Width, v * colors.Height / map.Height);
                        Func<byte, byte, byte> lit = (channel, f) => Utility.ClampToByte(channel * shade * (1 - haze) + f * haze);
                        view.Clear(new Rectangle(x, y, step, step), ColorBgra.FromBgra(lit(c.B, fog.B), lit(c.G, fog.G), lit(c.R, fog.R), c.A));
                    }
                    progress.Value = y * progress.Maximum / h;
                    Application.DoEvents();
                    if (streams != source) return;
                }
                using (Bitmap alias = view.CreateAliasedBitmap())
                {
                    LargeBmp = new Bitmap(alias);
                }
            }
        }
    }
}

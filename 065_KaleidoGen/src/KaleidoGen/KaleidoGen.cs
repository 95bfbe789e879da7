/*
 * Draws a symmetric pattern of random shapes over the selection as a Paint.NET render effect. On
 * each Render call the token settings are compared with cached copies, and any change clears Init.
 * While Init is false, the next pass under the Graphics lock rebuilds tbTri, one row per shape,
 * from a Random seeded by amount3. Each region of interest is then copied from source to
 * destination, and every row is drawn over it by one of four draw methods. Those methods take
 * their geometry and colors from instance fields that Render loads from tbTri just before each
 * call. Each method paints eight copies of its shape around the selection center, one for each
 * symmetry of a square, clipped to the region.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Threading;
using PaintDotNet;
using PaintDotNet.Effects;

namespace KaleidoGen
{
    public class KaleidoGen:Effect
    {

        /// <summary>
        /// Registers the effect under the Render submenu with the Configurable flag, so the host
        /// shows the dialog from CreateConfigDialog and passes the resulting KaleidoGenConfigToken
        /// to Render.
        /// </summary>
        public KaleidoGen() 
	        :base(StaticName,StaticIcon, SubmenuNames.Render     ,  EffectFlags.Configurable   ) 
	        {
            }

        public static string StaticName
        {
            get
            {
                return("KaleidoGen");
            }
        }

        /// <summary>
        /// Returned from the generated resource class and passed to the base constructor as the
        /// menu icon.
        /// </summary>
        public static Bitmap StaticIcon
        {
            get
            {

                return (KaleidoGenResource.icon);
            }
        }

        public static Random rand;
        /// <summary>
        /// tk1..tk7, tkS and tkb1..tkb4 hold the token values used to build tbTri. The draw methods
        /// read tk6 as alpha, tk7 as the line width limit, tkb1 as the anti-alias switch, tkb2 as
        /// the gradient switch and tkb3 as the border switch.
        /// </summary>
        public int br, bg, bb, b1r, b1g, b1b, b2r, b2g, b2b, CenterX, CenterY, x1, x2, x3, x4, y1, y2, y3, y4, tm, sav, bw,
            tk1, tk2, tk3, tk4, tk5, tk6, tk7, tkS;
        /// <summary>
        /// Shape table. For vertex v from 0 to 3, [i, v, 0] and [i, v, 1] hold the x and y offset
        /// from the center. [i, 0..2, 3] hold the three color channels, [i, 3, 3] holds the shape
        /// pick tm (0..3) and [i, 4, 3] holds the line width bw. Render fills it only while Init is
        /// false and reads it for every region.
        /// </summary>
        public int[,,] tbTri;
        /// <summary>
        /// Render overwrites this with amount4 before any rebuild. RandomValues widens each range
        /// by it and then subtracts it, so offsets can reach up to Overlay pixels on the negative
        /// side of the center.
        /// </summary>
        public int Overlay = 50;
        public override EffectConfigDialog CreateConfigDialog()
        {
            return new KaleidoGenConfigDialog();
        }
        /// <summary>
        /// Render clears this whenever a token value differs from its cached tk or tkb copy. It is
        /// false on a new instance, so the first Render builds tbTri.
        /// </summary>
        public bool Init, tkb1, tkb2, tkb3, tkb4;
        /// <summary>
        /// A ThreadStatic initializer runs only on the thread that triggers static initialization,
        /// so other threads start with null here. Render assigns a freshly seeded Random on the
        /// calling thread before RandomValues reads it.
        /// </summary>
        [ThreadStatic]
        public static Random threadRand = new Random();

        /// <summary>
        /// Returns the same submenu the constructor passes to the base class.
        /// </summary>
        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Render;
            }
        }


    


        /// <summary>
        /// Render an effect
        /// </summary>
        /// <param name="parameters">The parameters to render</param>
        /// <param name="dstArgs">Destination buffer</param>
        /// <param name="srcArgs">Source buffer</param>
        /// <param name="rois">The regions of interest of the image to process</param>
        /// <param name="startIndex">The first region of interest index to process</param>
        /// <param name="length">How many regions of interest to process</param>
        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs,
            Rectangle[] rois, int startIndex, int length)

        {
            // The cast throws InvalidCastException if the host passes any other token type.
            KaleidoGenConfigToken token = (KaleidoGenConfigToken)parameters;
            var amount1 = token.amount1;
            var amount2 = token.amount2;
            var amount3 = token.amount3;
            var amount4 = token.amount4;
            var amount5 = token.amount5;
            var amount6 = token.amount6;
            var amount7 = token.amount7;
            var shapes = token.shapes;
            var antia = token.antia;
            var fgrad = token.fgrad;
            var bordr = token.bordr;
            var greyc = token.greyc;

            // Each setting is cached in its tk or tkb field so that a difference from the previous
            // call forces tbTri to be rebuilt. RandomValues reads tk7 and the draw methods read
            // tk6 and tkb1 to tkb3 directly, so these copies must be current before any rebuild or
            // drawing.
            if (tk1 != amount1)
            {
                tk1 = amount1;
                Init = false;
            }
            if (tk2 != amount2)
            {
                tk2 = amount2;
                Init = false;
            }
            if (tk3 != amount3)
            {
                tk3 = amount3;
                Init = false;
            }
            if (tk4 != amount4)
            {
                tk4 = amount4;
                Init = false;
            }
            if (tk5 != amount5)
            {
                tk5 = amount5;
                Init = false;
            }
            if (tk6 != amount6)
            {
                tk6 = amount6;
                Init = false;
            }
            if (tk7 != amount7)
            {
                tk7 = amount7;
                Init = false;
            }
            if (tkS != shapes)
            {
                tkS = shapes;
                Init = false;
            }
            if (tkb1 != antia)
            {
                tkb1 = antia;
                Init = false;
            }

            if (tkb2 != fgrad)
            {
                tkb2 = fgrad;
                Init = false;
            }
            if (tkb3 != bordr)
            {
                tkb3 = bordr;
                Init = false;
            }
            if (tkb4 != greyc)
            {
                tkb4 = greyc;
                Init = false;
            }






            // RandomValues reads Overlay, so it has to be set before the rebuild below. amount4 is
            // also compared as tk4 above, so changing it always triggers a rebuild.
            Overlay = amount4;


            var env = base.EnvironmentParameters;
            // The bounds of the selection, not of the whole image, give the symmetry center.
            var sel = env.GetSelection(srcArgs.Bounds);
            Rectangle rect;
            int i;
            int j;

            int k;

            {
                rect = sel.GetBoundsInt();
                // Absolute pixel coordinates of the selection midpoint, using integer division. A
                // selection with Left 0 and Right 801 gives CenterX = 801 / 2 + 0 = 400.
                CenterX = (rect.Right - rect.Left) / 2 + rect.Left;
                CenterY = (rect.Bottom - rect.Top) / 2 + rect.Top;

            }

            // Caps the horizontal spread at twice CenterX and then at twice CenterY. With centers
            // 400 and 300, an amount2 of 1000 becomes 800 and then 600. Only this local is capped;
            // tk2 keeps the value from the token.
            if (amount2 > CenterX * 2) { amount2 = CenterX * 2; }

            if (amount2 > CenterY * 2) { amount2 = CenterY * 2; }



            // A nonzero amount3 seeds the generator directly, so the same settings rebuild the
            // same shapes on every call. Zero takes a seed from a throwaway Random whose bound is
            // the thread hash XOR the current ticks. The bound is masked to a nonnegative value
            // because Next throws on a negative maximum.
            int tRandSeed = amount3;
            if (tRandSeed == 0) { tRandSeed = new Random().Next((Thread.CurrentThread.GetHashCode() ^ (Int32)DateTime.Now.Ticks) & Int32.MaxValue); }

            // Reseeded on every call, so the sequence restarts at the same point for a fixed
            // nonzero seed.
            threadRand = new Random(tRandSeed);







            // Rebuilt under the lock the drawing below takes, so no thread draws from tbTri or the
            // shared fields while another fills them.
            lock (dstArgs.Graphics)
            if (!Init) //Init
            {
                // Set before the loop while the lock is held, so a thread waiting on the lock sees
                // true and skips the rebuild.
                Init = true;

                // One row per shape, and the loop fills amount1 rows. An amount1 of zero leaves
                // the loop empty, so Render only copies the source.
                tbTri = new int[amount1 + 1, 5, 4];

                for (i = 0; i < amount1; i++)
                {
                    // RandomValues writes x1 to y4, br, bg, bb, tm and bw into instance fields.
                    // The x values come from the amount2 range and the y values from the amount5
                    // range.
                    RandomValues(amount2, amount5);

                    // Reorders the first three vertices so that x ≤ y; for example, (120, 30)
                    // becomes (30, 120). The fourth vertex is not reordered. With x ≤ y, the
                    // identity copy and the swapped (y, x) copy of these vertices lie on opposite
                    // sides of the x = y diagonal through the center.
                    if (x1 > y1) { sav = x1; x1 = y1; y1 = sav; }

                    if (x2 > y2) { sav = x2; x2 = y2; y2 = sav; }

                    if (x3 > y3) { sav = x3; x3 = y3; y3 = sav; }


                    tbTri[i, 0, 0] = x1; tbTri[i, 0, 1] = y1;
                    tbTri[i, 1, 0] = x2; tbTri[i, 1, 1] = y2;
                    tbTri[i, 2, 0] = x3; tbTri[i, 2, 1] = y3;
                    tbTri[i, 3, 0] = x4; tbTri[i, 3, 1] = y4;
                    // In the last column the second index selects a color channel or setting
                    // rather than a vertex.
                    tbTri[i, 0, 3] = br; tbTri[i, 1, 3] = bg; tbTri[i, 2, 3] = bb; tbTri[i, 3, 3] = tm; tbTri[i, 4, 3] = bw;


                }



            }

            // All drawing runs inside this lock because the draw methods read geometry and colors
            // from instance fields that the loop below overwrites for each shape.
            var g = dstArgs.Graphics;
            lock (g)
            {
                try
                {
                    // Any failure setting the mode is swallowed. Each draw method sets
                    // SmoothingMode from tkb1 again on the Graphics of its own RenderArgs.
                    if (antia)
                    {
                        dstArgs.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    }
                    else
                    {
                        dstArgs.Graphics.SmoothingMode = SmoothingMode.None;
                    }

                }
                catch
                {
                }



                // Handles only the regions this call was given: indices startIndex to startIndex +
                // length − 1.
                for (k = startIndex; k < startIndex + length; k++)
                {
                    var roi = rois[k];



                    // Each region first receives the source pixels, so the shapes are painted over
                    // the original image rather than over an earlier result.
                    for (j = roi.Top; j < roi.Bottom; j++)
                    {
                        //Looop from left to right
                        for (int q = roi.Left; q < roi.Right; q++)
                        {
                            dstArgs.Surface[q, j] = srcArgs.Surface[q, j];

                        }
                    }

                    // Every shape is drawn once per region and clipped to that region, so a shape
                    // crossing several regions is painted piecewise by each call that covers them.
                    for (i = 0; i < amount1; i++)
                    {
                        // Reloads the shared fields for every shape. This also undoes the vertex
                        // overwrites that DrawRec and DrawCir make, so they never carry over to
                        // the next shape.
                        x1 = tbTri[i, 0, 0]; y1 = tbTri[i, 0, 1];
                        x2 = tbTri[i, 1, 0]; y2 = tbTri[i, 1, 1];
                        x3 = tbTri[i, 2, 0]; y3 = tbTri[i, 2, 1];
                        x4 = tbTri[i, 3, 0]; y4 = tbTri[i, 3, 1];

                        // The stored channels c0, c1, c2 are rotated into three colors: fill (c0,
                        // c1, c2), border b1 (c1, c2, c0) and gradient end b2 (c2, c0, c1). For
                        // (10, 20, 30) that gives fill (10, 20, 30), border (20, 30, 10) and end
                        // (30, 10, 20). With greyc each color repeats its first channel: fill 10,
                        // border 20 and end 30 on all channels.
                        br = tbTri[i, 0, 3]; if (!greyc) { bg = tbTri[i, 1, 3]; } else { bg = br; };
                        if (!greyc) { bb = tbTri[i, 2, 3]; } else { bb = br; };

                        b1r = tbTri[i, 1, 3]; if (!greyc) { b1g = tbTri[i, 2, 3]; } else { b1g = b1r; };
                        if (!greyc) { b1b = tbTri[i, 0, 3]; } else { b1b = b1r; };

                        b2r = tbTri[i, 2, 3]; if (!greyc) { b2g = tbTri[i, 0, 3]; } else { b2g = b2r; };
                        if (!greyc) { b2b = tbTri[i, 1, 3]; } else { b2b = b2r; };


                        // tm is only consulted when shapes is 5. bw is only used by DrawBez as the
                        // pen width.
                        tm = tbTri[i, 3, 3];
                        bw = tbTri[i, 4, 3];

                        // shapes values 1 to 4 select one method for every row. Any value outside
                        // 1 to 5 draws nothing and leaves the copied pixels.
                        if (shapes == 1) { DrawTri(dstArgs.Surface, roi); }
                        if (shapes == 2) { DrawRec(dstArgs.Surface, roi); }
                        if (shapes == 3) { DrawCir(dstArgs.Surface, roi); }
                        if (shapes == 4) { DrawBez(dstArgs.Surface, roi); }
                        if (shapes == 5)
                        {
                            // With the mixed setting, each row's tm (0 to 3) picks its own method:
                            // 0 triangle, 1 rectangle, 2 curve, 3 ellipse.
                            if (tm < 1) { DrawTri(dstArgs.Surface, roi); }
                            else if (tm < 2) { DrawRec(dstArgs.Surface, roi); }
                            else if (tm < 3) { DrawBez(dstArgs.Surface, roi); }
                            else DrawCir(dstArgs.Surface, roi);
                        }

                    }

                }
            }
        }
        /// <summary>
        /// Fills the shared fields for one shape from threadRand. Next(n) returns 0 to n − 1, so x
        /// lies in −Overlay to Xw − 1 and y in −Overlay to Yw − 1. For example, Xw 200 with Overlay
        /// 50 gives Next(250) − 50, a value from −50 to 199. Math.Abs keeps the bound nonnegative,
        /// and a bound of zero makes Next return 0, giving −Overlay.
        /// </summary>
        public void RandomValues(int Xw, int Yw)
        {
            var r1 = threadRand;
            x1 = r1.Next(Math.Abs(Xw + Overlay)) - Overlay;
            x2 = r1.Next(Math.Abs(Xw + Overlay)) - Overlay;
            x3 = r1.Next(Math.Abs(Xw + Overlay)) - Overlay;
            x4 = r1.Next(Math.Abs(Xw + Overlay)) - Overlay;
            y1 = r1.Next(Math.Abs(Yw + Overlay)) - Overlay;
            y2 = r1.Next(Math.Abs(Yw + Overlay)) - Overlay;
            y3 = r1.Next(Math.Abs(Yw + Overlay)) - Overlay;
            y4 = r1.Next(Math.Abs(Yw + Overlay)) - Overlay;
            // Each channel is 0 to 254, and tm is 0 to 3.
            br = r1.Next(255); bg = r1.Next(255); bb = r1.Next(255);
            tm = r1.Next(4);
            // bw runs from 1 to tk7. A tk7 of zero gives Next(0) = 0 and a width of 1, and a
            // negative tk7 makes Next throw.
            bw = r1.Next(tk7) + 1;
        }


        /// <summary>
        /// Fills the triangle x1,y1 / x2,y2 / x3,y3 in eight symmetric copies about the center,
        /// each with its own point array. The fill is solid, or with tkb2 a gradient from the fill
        /// color at the copy's first vertex to the b2 color at its second. With tkb3 each copy also
        /// gets a one-pixel outline in the b1 color.
        /// </summary>
        public void DrawTri(Surface dst, Rectangle rect)
        {
            // Alpha for every brush and pen is tk6. Color.FromArgb throws ArgumentException if tk6
            // or a channel lies outside 0 to 255.
            var b = new SolidBrush(Color.FromArgb(tk6, br, bg, bb));
            var pen = new Pen(Color.FromArgb(tk6, b1r, b1g, b1b));

            // A separate RenderArgs over the destination surface supplies the Graphics used here.
            // It is disposed at the end of the method.
            var args = new RenderArgs(dst);
            var g = args.Graphics;
            g.SmoothingMode = tkb1 ? SmoothingMode.AntiAlias : SmoothingMode.None;
            // Clipping to the region keeps this call from painting pixels that belong to other
            // regions.
            g.SetClip(rect);

            Point p1;
            Point p2;
            Point p3;
            LinearGradientBrush brush;

            p1 = new Point(CenterX + x1, CenterY + y1);
            p2 = new Point(CenterX + x2, CenterY + y2);
            p3 = new Point(CenterX + x3, CenterY + y3);
            Point[] points = new Point[] { p1, p2, p3 };
            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p2, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillPolygon(brush, points);
            }
            else
            {
                g.FillPolygon(b, points);
            }
            if (tkb3) { g.DrawPolygon(pen, points); }
            // After the identity copy, the remaining seven apply in order: the diagonal swap (y,
            // x), a quarter turn (y, −x), the vertical mirror (−x, y), a half turn (−x, −y), the
            // anti-diagonal mirror (−y, −x), the opposite quarter turn (−y, x) and the horizontal
            // mirror (x, −y). Together with the identity these are the eight symmetries of a
            // square about the center.
            p1 = new Point(CenterX + y1, CenterY + x1);
            p2 = new Point(CenterX + y2, CenterY + x2);
            p3 = new Point(CenterX + y3, CenterY + x3);
            Point[] points1 = new Point[] { p1, p2, p3 };
            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p2, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillPolygon(brush, points1);
            }
            else
            {
                g.FillPolygon(b, points1);
            }
            if (tkb3) { g.DrawPolygon(pen, points1); }
            p1 = new Point(CenterX + y1, CenterY - x1);
            p2 = new Point(CenterX + y2, CenterY - x2);
            p3 = new Point(CenterX + y3, CenterY - x3);
            Point[] points2 = new Point[] { p1, p2, p3 };
            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p2, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillPolygon(brush, points2);
            }
            else
            {
                g.FillPolygon(b, points2);
            }
            if (tkb3) { g.DrawPolygon(pen, points2); }
            p1 = new Point(CenterX - x1, CenterY + y1);
            p2 = new Point(CenterX - x2, CenterY + y2);
            p3 = new Point(CenterX - x3, CenterY + y3);
            Point[] points3 = new Point[] { p1, p2, p3 };
            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p2, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillPolygon(brush, points3);
            }
            else
            {
                g.FillPolygon(b, points3);
            }
            if (tkb3) { g.DrawPolygon(pen, points3); }
            p1 = new Point(CenterX - x1, CenterY - y1);
            p2 = new Point(CenterX - x2, CenterY - y2);
            p3 = new Point(CenterX - x3, CenterY - y3);
            Point[] points4 = new Point[] { p1, p2, p3 };
            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p2, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillPolygon(brush, points4);
            }
            else
            {
                g.FillPolygon(b, points4);
            }
            if (tkb3) { g.DrawPolygon(pen, points4); }
            p1 = new Point(CenterX - y1, CenterY - x1);
            p2 = new Point(CenterX - y2, CenterY - x2);
            p3 = new Point(CenterX - y3, CenterY - x3);
            Point[] points5 = new Point[] { p1, p2, p3 };
            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p2, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillPolygon(brush, points5);
            }
            else
            {
                g.FillPolygon(b, points5);
            }
            if (tkb3) { g.DrawPolygon(pen, points5); }
            p1 = new Point(CenterX - y1, CenterY + x1);
            p2 = new Point(CenterX - y2, CenterY + x2);
            p3 = new Point(CenterX - y3, CenterY + x3);
            Point[] points6 = new Point[] { p1, p2, p3 };
            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p2, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillPolygon(brush, points6);
            }
            else
            {
                g.FillPolygon(b, points6);
            }
            if (tkb3) { g.DrawPolygon(pen, points6); }
            p1 = new Point(CenterX + x1, CenterY - y1);
            p2 = new Point(CenterX + x2, CenterY - y2);
            p3 = new Point(CenterX + x3, CenterY - y3);
            Point[] points7 = new Point[] { p1, p2, p3 };
            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p2, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillPolygon(brush, points7);
            }
            else
            {
                g.FillPolygon(b, points7);
            }
            if (tkb3) { g.DrawPolygon(pen, points7); }
            // Disposes only the RenderArgs made above.
            args.Dispose();
        }
    /// <summary>
    /// Paints an axis-aligned rectangle in the same eight symmetric copies, colors and options as
    /// DrawTri. The rectangle is built from the x values of vertices 2 and 3 and the y values of
    /// vertices 3 and 2.
    /// </summary>
    public void DrawRec(Surface dst, Rectangle rect)
    {
        var b = new SolidBrush(Color.FromArgb(tk6, br, bg, bb));
        var pen = new Pen(Color.FromArgb(tk6, b1r, b1g, b1b));

        var args = new RenderArgs(dst);
        var g = args.Graphics;
        g.SmoothingMode = tkb1 ? SmoothingMode.AntiAlias : SmoothingMode.None;
        g.SetClip(rect);

        Point p1;
            Point p2;
            Point p3;
            Point p4;
            LinearGradientBrush brush;

        // Overwrites vertices 1 and 4 in the shared fields so the four points form rectangle
        // corners. With x2 = 10, y2 = 40, x3 = 60 and y3 = −5, p1 = (10, −5), p2 = (10, 40), p3 =
        // (60, −5) and p4 = (60, 40). Render reloads these fields before the next shape.
        x1 = x2;
        y1 = y3;
        x4 = x3;
        y4 = y2;


        p1 = new Point(CenterX + x1, CenterY + y1);
            p2 = new Point(CenterX + x2, CenterY + y2);
            p3 = new Point(CenterX + x3, CenterY + y3);
            p4 = new Point(CenterX + x4, CenterY + y4);
            // The order p1, p2, p4, p3 walks around the perimeter. The order p1, p2, p3, p4 would
            // cross the diagonal and make a bow tie.
            Point[] points = new Point[] { p1, p2, p4, p3 };
            if (tkb2)
            {
                // The gradient runs along the diagonal from p1 to p4, the opposite corner.
                brush = new LinearGradientBrush(p1, p4, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillPolygon(brush, points);
            }
            else
            {
                g.FillPolygon(b, points);
            }
            if (tkb3) { g.DrawPolygon(pen, points); }
            // Same eight mappings as DrawTri, applied to all four corners.
            p1 = new Point(CenterX + y1, CenterY + x1);
            p2 = new Point(CenterX + y2, CenterY + x2);
            p3 = new Point(CenterX + y3, CenterY + x3);
            p4 = new Point(CenterX + y4, CenterY + x4);
            Point[] points1 = new Point[] { p1, p2, p4, p3 };
            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p4, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillPolygon(brush, points1);
            }
            else
            {
                g.FillPolygon(b, points1);
            }
            if (tkb3) { g.DrawPolygon(pen, points1); }
            p1 = new Point(CenterX + y1, CenterY - x1);
            p2 = new Point(CenterX + y2, CenterY - x2);
            p3 = new Point(CenterX + y3, CenterY - x3);
            p4 = new Point(CenterX + y4, CenterY - x4);
            Point[] points2 = new Point[] { p1, p2, p4, p3 };
            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p4, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillPolygon(brush, points2);
            }
            else
            {
                g.FillPolygon(b, points2);
            }
            if (tkb3) { g.DrawPolygon(pen, points2); }
            p1 = new Point(CenterX - x1, CenterY + y1);
            p2 = new Point(CenterX - x2, CenterY + y2);
            p3 = new Point(CenterX - x3, CenterY + y3);
            p4 = new Point(CenterX - x4, CenterY + y4);
            Point[] points3 = new Point[] { p1, p2, p4, p3 };
            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p4, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillPolygon(brush, points3);
            }
            else
            {
                g.FillPolygon(b, points3);
            }
            if (tkb3) { g.DrawPolygon(pen, points3); }
            p1 = new Point(CenterX - x1, CenterY - y1);
            p2 = new Point(CenterX - x2, CenterY - y2);
            p3 = new Point(CenterX - x3, CenterY - y3);
            p4 = new Point(CenterX - x4, CenterY - y4);
            Point[] points4 = new Point[] { p1, p2, p4, p3 };
            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p4, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillPolygon(brush, points4);
            }
            else
            {
                g.FillPolygon(b, points4);
            }
            if (tkb3) { g.DrawPolygon(pen, points4); }
            p1 = new Point(CenterX - y1, CenterY - x1);
            p2 = new Point(CenterX - y2, CenterY - x2);
            p3 = new Point(CenterX - y3, CenterY - x3);
            p4 = new Point(CenterX - y4, CenterY - x4);
            Point[] points5 = new Point[] { p1, p2, p4, p3 };
            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p4, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillPolygon(brush, points5);
            }
            else
            {
                g.FillPolygon(b, points5);
            }
            if (tkb3) { g.DrawPolygon(pen, points5); }
            p1 = new Point(CenterX - y1, CenterY + x1);
            p2 = new Point(CenterX - y2, CenterY + x2);
            p3 = new Point(CenterX - y3, CenterY + x3);
            p4 = new Point(CenterX - y4, CenterY + x4);
            Point[] points6 = new Point[] { p1, p2, p4, p3 };
            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p4, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillPolygon(brush, points6);
            }
            else
            {
                g.FillPolygon(b, points6);
            }
            if (tkb3) { g.DrawPolygon(pen, points6); }
            p1 = new Point(CenterX + x1, CenterY - y1);
            p2 = new Point(CenterX + x2, CenterY - y2);
            p3 = new Point(CenterX + x3, CenterY - y3);
            p4 = new Point(CenterX + x4, CenterY - y4);
            Point[] points7 = new Point[] { p1, p2, p4, p3 };
            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p4, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillPolygon(brush, points7);
            }
            else
            {
                g.FillPolygon(b, points7);
            }
            if (tkb3) { g.DrawPolygon(pen, points7); }
            args.Dispose();
        }
    /// <summary>
    /// Strokes a cubic Bézier curve through the four stored vertices in the same eight symmetric
    /// copies. It has no fill and ignores tkb2 and tkb3. The pen uses the fill color with alpha tk6
    /// and width bw (1 to tk7).
    /// </summary>
    public void DrawBez(Surface dst, Rectangle rect)
    {
        var pen = new Pen(Color.FromArgb(tk6, br, bg, bb), bw);

        var args = new RenderArgs(dst);
        var g = args.Graphics;
        g.SmoothingMode = tkb1 ? SmoothingMode.AntiAlias : SmoothingMode.None;
        g.SetClip(rect);

        Point p1;
        Point p2;
        Point p3;
        Point p4;

        p1 = new Point(CenterX + x1, CenterY + y1);
            p2 = new Point(CenterX + x2, CenterY + y2);
            p3 = new Point(CenterX + x3, CenterY + y3);
            p4 = new Point(CenterX + x4, CenterY + y4);
            // DrawBezier treats p1 as the start, p2 and p3 as control points and p4 as the end.
            // The curve passes through only p1 and p4.
            g.DrawBezier(pen, p1, p2, p3, p4);
            p1 = new Point(CenterX + y1, CenterY + x1);
            p2 = new Point(CenterX + y2, CenterY + x2);
            p3 = new Point(CenterX + y3, CenterY + x3);
            p4 = new Point(CenterX + y4, CenterY + x4);
            g.DrawBezier(pen, p1, p2, p3, p4);
            p1 = new Point(CenterX + y1, CenterY - x1);
            p2 = new Point(CenterX + y2, CenterY - x2);
            p3 = new Point(CenterX + y3, CenterY - x3);
            p4 = new Point(CenterX + y4, CenterY - x4);
            g.DrawBezier(pen, p1, p2, p3, p4);
            p1 = new Point(CenterX - x1, CenterY + y1);
            p2 = new Point(CenterX - x2, CenterY + y2);
            p3 = new Point(CenterX - x3, CenterY + y3);
            p4 = new Point(CenterX - x4, CenterY + y4);
            g.DrawBezier(pen, p1, p2, p3, p4);
            p1 = new Point(CenterX - x1, CenterY - y1);
            p2 = new Point(CenterX - x2, CenterY - y2);
            p3 = new Point(CenterX - x3, CenterY - y3);
            p4 = new Point(CenterX - x4, CenterY - y4);
            g.DrawBezier(pen, p1, p2, p3, p4);
            p1 = new Point(CenterX - y1, CenterY - x1);
            p2 = new Point(CenterX - y2, CenterY - x2);
            p3 = new Point(CenterX - y3, CenterY - x3);
            p4 = new Point(CenterX - y4, CenterY - x4);
            g.DrawBezier(pen, p1, p2, p3, p4);
            p1 = new Point(CenterX - y1, CenterY + x1);
            p2 = new Point(CenterX - y2, CenterY + x2);
            p3 = new Point(CenterX - y3, CenterY + x3);
            p4 = new Point(CenterX - y4, CenterY + x4);
            g.DrawBezier(pen, p1, p2, p3, p4);
            p1 = new Point(CenterX + x1, CenterY - y1);
            p2 = new Point(CenterX + x2, CenterY - y2);
            p3 = new Point(CenterX + x3, CenterY - y3);
            p4 = new Point(CenterX + x4, CenterY - y4);
            g.DrawBezier(pen, p1, p2, p3, p4);
            args.Dispose();
        }
    /// <summary>
    /// Paints an ellipse inscribed in the rectangle that DrawRec would build, in the same eight
    /// symmetric copies, colors and options.
    /// </summary>
    public void DrawCir(Surface dst, Rectangle rect)
    {
        var b = new SolidBrush(Color.FromArgb(tk6, br, bg, bb));
        var pen = new Pen(Color.FromArgb(tk6, b1r, b1g, b1b));

        var args = new RenderArgs(dst);
        var g = args.Graphics;
        g.SmoothingMode = tkb1 ? SmoothingMode.AntiAlias : SmoothingMode.None;
        g.SetClip(rect);

        int X = 0;
            int Y = 0;
            int W = 0;
            int H = 0;
            Point p1;
            Point p2;
            Point p3;
            Point p4;
            LinearGradientBrush brush;

            // Same corner overwrite as DrawRec, and Render restores these fields for the next
            // shape.
            x1 = x2;
            y1 = y3;
            x4 = x3;
            y4 = y2;

            p1 = new Point(CenterX + x1, CenterY + y1);
            p2 = new Point(CenterX + x2, CenterY + y2);
            p3 = new Point(CenterX + x3, CenterY + y3);
            p4 = new Point(CenterX + x4, CenterY + y4);
            // The box is the minimum and maximum of the four mapped points. Corners (10, −5) and
            // (60, 40) around a center of (400, 300) give X 410, Y 295, W 50 and H 45. When x2
            // equals x3 or y2 equals y3, W or H is zero.
            X = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X));
            Y = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y));
            W = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X)) - X;
            H = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y)) - Y;

            if (tkb2)
            {
                // The gradient runs from p1 to p4, corner to opposite corner of the box.
                brush = new LinearGradientBrush(p1, p4, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillEllipse(brush, new Rectangle(X, Y, W, H));
            }
            else
            {
                g.FillEllipse(b, new Rectangle(X, Y, W, H));
            }
            if (tkb3) { g.DrawEllipse(pen, new Rectangle(X, Y, W, H)); }
            // The box is recomputed for each copy because the mirror mappings change which point
            // is the minimum or maximum.
            p1 = new Point(CenterX + y1, CenterY + x1);
            p2 = new Point(CenterX + y2, CenterY + x2);
            p3 = new Point(CenterX + y3, CenterY + x3);
            p4 = new Point(CenterX + y4, CenterY + x4);
            X = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X));
            Y = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y));
            W = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X)) - X;
            H = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y)) - Y;

            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p4, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillEllipse(brush, new Rectangle(X, Y, W, H));
            }
            else
            {
                g.FillEllipse(b, new Rectangle(X, Y, W, H));
            }

            if (tkb3) { g.DrawEllipse(pen, new Rectangle(X, Y, W, H)); }
            p1 = new Point(CenterX + y1, CenterY - x1);
            p2 = new Point(CenterX + y2, CenterY - x2);
            p3 = new Point(CenterX + y3, CenterY - x3);
            p4 = new Point(CenterX + y4, CenterY - x4);
            X = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X));
            Y = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y));
            W = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X)) - X;
            H = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y)) - Y;

            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p4, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillEllipse(brush, new Rectangle(X, Y, W, H));
            }
            else
            {
                g.FillEllipse(b, new Rectangle(X, Y, W, H));
            }
            if (tkb3) { g.DrawEllipse(pen, new Rectangle(X, Y, W, H)); }
            p1 = new Point(CenterX - x1, CenterY + y1);
            p2 = new Point(CenterX - x2, CenterY + y2);
            p3 = new Point(CenterX - x3, CenterY + y3);
            p4 = new Point(CenterX - x4, CenterY + y4);
            X = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X));
            Y = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y));
            W = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X)) - X;
            H = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y)) - Y;

            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p4, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillEllipse(brush, new Rectangle(X, Y, W, H));
            }
            else
            {
                g.FillEllipse(b, new Rectangle(X, Y, W, H));
            }
            if (tkb3) { g.DrawEllipse(pen, new Rectangle(X, Y, W, H)); }
            p1 = new Point(CenterX - x1, CenterY - y1);
            p2 = new Point(CenterX - x2, CenterY - y2);
            p3 = new Point(CenterX - x3, CenterY - y3);
            p4 = new Point(CenterX - x4, CenterY - y4);
            X = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X));
            Y = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y));
            W = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X)) - X;
            H = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y)) - Y;

            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p4, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillEllipse(brush, new Rectangle(X, Y, W, H));
            }
            else
            {
                g.FillEllipse(b, new Rectangle(X, Y, W, H));
            }
            if (tkb3) { g.DrawEllipse(pen, new Rectangle(X, Y, W, H)); }
            p1 = new Point(CenterX - y1, CenterY - x1);
            p2 = new Point(CenterX - y2, CenterY - x2);
            p3 = new Point(CenterX - y3, CenterY - x3);
            p4 = new Point(CenterX - y4, CenterY - x4);
            X = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X));
            Y = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y));
            W = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X)) - X;
            H = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y)) - Y;

            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p4, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillEllipse(brush, new Rectangle(X, Y, W, H));
            }
            else
            {
                g.FillEllipse(b, new Rectangle(X, Y, W, H));
            }
            if (tkb3) { g.DrawEllipse(pen, new Rectangle(X, Y, W, H)); }
            p1 = new Point(CenterX - y1, CenterY + x1);
            p2 = new Point(CenterX - y2, CenterY + x2);
            p3 = new Point(CenterX - y3, CenterY + x3);
            p4 = new Point(CenterX - y4, CenterY + x4);
            X = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X));
            Y = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y));
            W = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X)) - X;
            H = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y)) - Y;

            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p4, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillEllipse(brush, new Rectangle(X, Y, W, H));
            }
            else
            {
                g.FillEllipse(b, new Rectangle(X, Y, W, H));
            }
            if (tkb3) { g.DrawEllipse(pen, new Rectangle(X, Y, W, H)); }
            p1 = new Point(CenterX + x1, CenterY - y1);
            p2 = new Point(CenterX + x2, CenterY - y2);
            p3 = new Point(CenterX + x3, CenterY - y3);
            p4 = new Point(CenterX + x4, CenterY - y4);
            X = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X));
            Y = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y));
            W = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X)) - X;
            H = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y)) - Y;

            if (tkb2)
            {
                brush = new LinearGradientBrush(p1, p4, Color.FromArgb(tk6, br, bg, bb), Color.FromArgb(tk6, b2r, b2g, b2b));
                g.FillEllipse(brush, new Rectangle(X, Y, W, H));
            }
            else
            {
                g.FillEllipse(b, new Rectangle(X, Y, W, H));
            }
            if (tkb3) { g.DrawEllipse(pen, new Rectangle(X, Y, W, H)); }
            // Disposes the RenderArgs; clipping and smoothing were set only on its Graphics.
            args.Dispose();
        }
    }
}

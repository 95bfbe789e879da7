/*
 * Paints a frame made from a pasted image onto a Paint.NET canvas. It either draws four textured
 * strips along the canvas edges or stamps tiles along the outline of the current selection.
 * OnSetRenderInfo copies the dialog's token into fields and then draws the whole frame at once
 * through MyRender; Render draws nothing. MyRender gets the image from the clipboard (on its own
 * STA thread) or from a file, copies the source surface into the destination and scales the image
 * into a Border-square tile. In selection mode, PythagP decides where each tile goes along the
 * walked outline and rotateimage decides its angle.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using PaintDotNet;
using PaintDotNet.Effects;
using WelroVik.Properties;
using System.Threading;



namespace WelroVik 
{
    public class EffectPlugin : PaintDotNet.Effects.Effect
    {
        public static string StaticName
        {
            get
            {
                return "TR's Paste Frame";
            }
        }
        public static Bitmap StaticImage
        {
            get
            {
                return Resources.Icon;
            }
        }
        public static string StaticSubMenuName
        {
            get
            {
                return "Selection";
            }
        }
        
        /// <summary>
        /// Border is the side in pixels of the square tile and the width of the rectangle-mode
        /// strips. Squeeze, in thousandths of Border, shortens the step between stamped tiles in
        /// selection mode.
        /// </summary>
        int Border = 20;
        bool Wrap = true;
        bool Clip = false;
        bool selectionmode = false;
        string Filename = string.Empty;
        int Squeeze = 0;

        public EffectPlugin()
            : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {

        }

        public override EffectConfigDialog CreateConfigDialog()
        {
            return new EffectPluginConfigDialog();
        }



        protected override void OnSetRenderInfo(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Store the configuration values for later when we render
            EffectPluginConfigToken token1 = (EffectPluginConfigToken)parameters;
            Clip = token1.Clip;
            Border = token1.Border;
            Filename = token1.FileName;
            Wrap = token1.Wrap;
            selectionmode = token1.SelectionMode;
            Squeeze = token1.Squeeze;
            // Call the base implementation
            base.OnSetRenderInfo(parameters, dstArgs, srcArgs);

            // The frame is drawn here in one pass over the full surfaces, so it does not depend on
            // how the canvas is split into regions for Render.
            MyRender(dstArgs.Surface, srcArgs.Surface);

        }

        Bitmap _img;

        /// <summary>
        /// Stores the clipboard bitmap in _img, or null when there is no data object, no bitmap or
        /// an exception. It runs on the thread MyRender starts, so it reports through the field
        /// rather than a return value.
        /// </summary>
        void GetImageFromClipboard()
        {
            Bitmap ret = null;
            try
            {
                System.Windows.Forms.IDataObject data = System.Windows.Forms.Clipboard.GetDataObject();
                if (data != null)
                {
                    ret = (Bitmap)data.GetData(typeof(System.Drawing.Bitmap));
                }
            }
            catch (Exception)
            {
            }
            if (ret != null)
            {
                _img = ret;
                return;
            }
            _img = null;
        }

        private void MyRender(Surface dst, Surface src)
        {
            // Paired x and y offsets of the eight neighbours of a pixel, in turn: above,
            // upper-left, left, lower-left, below, lower-right, right, upper-right. Index 2, for
            // instance, is (-1, 0).
            int[] order = { 0, -1, -1, -1, 0, 1, 1, 1 };
            int[] order2 = { -1, -1, 0, 1, 1, 1, 0, -1 };

            if (Clip == true)
            {
                // Windows Forms clipboard access needs a single-threaded apartment. Join waits for
                // that thread before _img is checked.
                Thread thread1 = new Thread(GetImageFromClipboard);
                thread1.SetApartmentState(ApartmentState.STA);
                thread1.Start();
                thread1.Join();
                // Returning before CopySurface leaves the destination untouched when there is no
                // image.
                if (_img == null)
                    return;
            }
            else
            {
                if (Filename == string.Empty)
                    return;

                try
                {
                    _img = (Bitmap)Bitmap.FromFile(Filename);
                }
                catch
                {

                }
                if (_img == null)
                    return;
            }
            // The source is copied first so the frame is painted over the picture.
            dst.CopySurface(src);

            // The image is scaled into one tile; a 640x480 picture with Border 20 becomes 20x20.
            Bitmap FrameBit = new Bitmap(Border, Border);
            using (Graphics graph = Graphics.FromImage(FrameBit))
            {
                graph.DrawImage(_img, 0, 0, Border, Border);
            }

            if (!selectionmode)
            {
                TextureBrush brushFill = new TextureBrush(FrameBit);
                Point pStart = new Point(0, 0), pEnd, pEndInner, pStartInner;

                // Top strip: (0,0), (Right,0), (Right-Border,Border), (Border,Border). This is a
                // trapezoid with mitred corners, and FillPath closes the open figure back to its
                // first point.
                Point[] pts = new Point[4];
                pts[0] = pStart;
                pts[1] = pEnd = new Point(dst.Bounds.Right, 0);
                pts[2] = pEndInner = new Point(dst.Bounds.Right - Border, Border);
                pts[3] = pStartInner = new Point(Border, Border);


                using (Graphics gfx = new RenderArgs(dst).Graphics)
                {
                    using (var path = new GraphicsPath())
                    {
                        path.AddLines(pts);
                        // The textured pen also paints the path outline, so the edge pixels get
                        // the texture too.
                        gfx.DrawPath(new Pen(brushFill), path);
                        gfx.FillPath(brushFill, path);
                    }

                    // With Wrap the tile turns 180 degrees here, then 90 more for the left strip
                    // and 180 more for the right. On all four strips the picture's top then faces
                    // the outer canvas edge. A square tile keeps its size under each turn.
                    if (Wrap == true)
                        FrameBit.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    brushFill = new TextureBrush(FrameBit);

                    pts[1] = pStart = new Point(Border, dst.Bounds.Bottom - Border);
                    pts[2] = pEnd = new Point(dst.Bounds.Right - Border, dst.Bounds.Bottom - Border);
                    pts[3] = pEndInner = new Point(dst.Bounds.Right, dst.Bounds.Bottom);
                    pts[0] = pStartInner = new Point(0, dst.Bounds.Bottom);

                    using (var path = new GraphicsPath())
                    {
                        path.AddLines(pts);
                        // Texture tiling starts at the origin. Shifting it to Bottom-Border makes
                        // a tile row begin exactly at the strip; height 300 and Border 20 give y
                        // 280.
                        brushFill.TranslateTransform(0, dst.Bounds.Bottom - Border);
                        gfx.DrawPath(new Pen(brushFill), path);
                        gfx.FillPath(brushFill, path);
                    }

                    if (Wrap == true)
                        FrameBit.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    brushFill = new TextureBrush(FrameBit);

                    pts[0] = pStart = new Point(0, 0);
                    pts[1] = pEnd = new Point(Border, Border);
                    pts[2] = pEndInner = new Point(dst.Bounds.Left + Border, dst.Bounds.Bottom - Border);
                    pts[3] = pStartInner = new Point(dst.Bounds.Left, dst.Bounds.Bottom);

                    // The left strip needs no shift because its tiles already start at x 0.
                    using (var path = new GraphicsPath())
                    {
                        path.AddLines(pts);
                        gfx.DrawPath(new Pen(brushFill), path);
                        gfx.FillPath(brushFill, path);
                    }

                    if (Wrap == true)
                        FrameBit.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    brushFill = new TextureBrush(FrameBit);

                    pts[0] = pStart = new Point(dst.Bounds.Right - Border, Border);
                    pts[1] = pEnd = new Point(dst.Bounds.Right, 0);
                    pts[2] = pEndInner = new Point(dst.Bounds.Right, dst.Bounds.Bottom);
                    pts[3] = pStartInner = new Point(dst.Bounds.Right - Border, dst.Bounds.Bottom - Border);


                    using (var path = new GraphicsPath())
                    {
                        path.AddLines(pts);
                        // Shifted so a tile column starts at the strip; width 300 and Border 20
                        // give x 280.
                        brushFill.TranslateTransform(dst.Bounds.Right - Border, 0);
                        gfx.DrawPath(new Pen(brushFill), path);
                        gfx.FillPath(brushFill, path);
                    }
                }

                brushFill.Dispose();
                FrameBit.Dispose();
                return;
            }


            {// selection mode

                // The selection region bounds the walk below and, as rgnSel, clips every stamped
                // tile.
                PaintDotNet.PdnRegion rgnArray = base.EnvironmentParameters.GetSelection(src.Bounds);

                // The top-left corner of the first scan rectangle is where the outline walk starts
                // and ends.
                RectangleF rctRgn = rgnArray.GetRegionScans()[0];

                Region rgnSel;
                rgnSel = new Region(rgnArray.GetRegionData());
                Point pCurrPixel = new Point();
                Point pLastPixel = new Point();
                Point pStartPixel = new Point();
                
                
                PointF tmpPoint = rctRgn.Location;

                pCurrPixel = new Point((int)tmpPoint.X, (int)rctRgn.Location.Y);
                pLastPixel = pCurrPixel;
                pStartPixel = pCurrPixel;
                // iLastRotation is the index into order/order2 of the last step taken. It starts
                // at 2, the left neighbour.
                int i, iLastRotation = 2;

                int iMaxStroke;
                // Step between stamps, in integer arithmetic: Border 20 and Squeeze 200 give 20 -
                // 4000/1000 = 16, so tiles overlap by 4 pixels. Squeeze 900 gives 2.
                iMaxStroke = Border - (Squeeze * Border) / 1000;

                // Stroke Around Selected Area
                do
                {
                    // The search starts two directions before the last step and goes round all
                    // eight, taking the first neighbour inside the selection, so the walk follows
                    // its edge. After a step in direction 2, candidates run 0 through 7. With no
                    // neighbour inside, the point stays put and the loop ends at the start pixel.
                    for (i = -2; i < 6; i++)
                    {
                        bool found = false;
                        int iCurrRot = (i + iLastRotation + 8) % 8;
                        Point pCandidatePixel = new Point(order[iCurrRot] + pCurrPixel.X, order2[iCurrRot] + pCurrPixel.Y);

                            if(rgnArray.IsVisible(pCandidatePixel) )
                        {
                            pCurrPixel = pCandidatePixel;
                            iLastRotation = iCurrRot;
                            // A tile is stamped once the walk is at least iMaxStroke from the last
                            // stamp, and again on the return to the start.
                            if (PythagP(pCurrPixel, pLastPixel) >= iMaxStroke | pCurrPixel == pStartPixel)
                            {
                                // This works out to pLastPixel, so each tile is anchored at the
                                // previous stamp point.
                                Point centre = new Point(pCurrPixel.X - (pCurrPixel.X - pLastPixel.X), pCurrPixel.Y - (pCurrPixel.Y - pLastPixel.Y));

                                // Direction from the last stamp to the current point plus a
                                // half-turn, in radians. A step straight right gives atan2(0, dx)
                                // = 0, so Angle is PI.
                                double Angle = Math.Atan2(pCurrPixel.Y - pLastPixel.Y, pCurrPixel.X - pLastPixel.X) + Math.PI;

                                PointF[] pts2 = new PointF[3];
                                pts2 = rotateimage(centre.X, centre.Y, new Size(Border, Border), (float)Angle);
                                // Clipping to the selection cuts off the tile parts outside it.
                                // SourceOver blends the tile's alpha over the copied picture.
                                using (Graphics gfx = new RenderArgs(dst).Graphics)
                                {
                                    {
                                        gfx.CompositingMode = CompositingMode.SourceOver;
                              gfx.SetClip(rgnSel, System.Drawing.Drawing2D.CombineMode.Replace);

                              // The tile's upper-left, upper-right and lower-left corners go to
                              // the three points from rotateimage; the fourth corner completes the
                              // parallelogram.
                              gfx.DrawImage(FrameBit, pts2, new Rectangle(0,0,Border,Border), GraphicsUnit.Pixel);
                                    }
                                }

                                pLastPixel = pCurrPixel;
                            }
                            found = true;
                            break;
                        }

                        if (found)
                            break;
                    }
                } while (pCurrPixel != pStartPixel);
                rgnSel.Dispose();

            }
        }

        /// <summary>
        /// Euclidean distance; (0,0) and (3,4) give 5.
        /// </summary>
        private static double PythagP(Point p1, Point p2)
        {
            return Math.Sqrt((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y));

        }

        /// <summary>
        /// Returns the three corners DrawImage needs for a board whose top edge is centred on (x,
        /// y), rotated about that point by rotate radians. A 20x20 board at (100,50) gives (90,50),
        /// (110,50), (90,70) for angle 0, and (110,50), (90,50), (110,30) for PI.
        /// </summary>
        private PointF[] rotateimage(float x, float y, Size board, float rotate)
        {
            PointF[] Rpt = new PointF[3];

            float hougako = rotate;

            float cos = (float)Math.Cos(hougako);
            float sin = (float)Math.Sin(hougako);

            //ボードの大きさ
            float w = board.Width;
            float h = board.Height;
            //原点からの初期位置
            float oX = w / -2.0F;
            float oY = 0.0F;
            float oX1 = w / 2.0F;
            float oY1 = h;
            //座標変換
            Rpt[0] = new PointF(oX * cos - oY * sin + x, oY * cos + oX * sin + y);
            Rpt[1] = new PointF(oX1 * cos - oY * sin + x, oY * cos + oX1 * sin + y);
            Rpt[2] = new PointF(oX * cos - oY1 * sin + x, oY1 * cos + oX * sin + y);

            return Rpt;
        }

        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
        }



        protected override void OnDispose(bool disposing)
        {
            base.OnDispose(disposing);
        }
    
    }
}

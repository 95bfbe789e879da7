/*
 * Renders Paint.NET's light rays effect: a ring of four-cornered rays fanned around a point in the
 * selection, drawn with GDI+ in the primary and secondary colors. Render scales the token's
 * integer settings and compares them with the copies kept in the tk and tkb fields. It rebuilds
 * the ray table tbRay only when a setting changed or a new seed was picked. Each call then copies
 * its ROIs from source to destination and draws every stored ray, clipped to those ROIs and the
 * selection. The instance fields and the static Random objects are shared by all calls, so
 * seeding, building and drawing all run inside one lock.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using PaintDotNet;
using PaintDotNet.Effects;

using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Threading;

namespace LightRays {
    /// <summary>
    /// Rays are numbered from 1 to amount1. Each ray spans the angle between two edges, and its
    /// four corners are cached so that calls with unchanged settings reuse them.
    /// </summary>
    public class LightRays : Effect {

        /// <summary>
        /// tk1 to tk8 keep the scaled settings of the last call. A change that shows at two
        /// decimals in any of them clears Init (see the checks in Render).
        /// </summary>
        public int tk1;
        public double tk2;
        public double tk3;
        public double tk4;
        public double tk5;
        public double tk6;
        public double tk7;
        public double tk8;
        /// <summary>
        /// tkb1 to tkb8 do the same for the flags. tkb3 follows the local gradient flag in Render,
        /// not a token field.
        /// </summary>
        public bool tkb1;
        public bool tkb2;
        public bool tkb3;
        public bool tkb4;
        public bool tkb5;
        public bool tkb6;
        public bool tkb7;
        public bool tkb8;
        /// <summary>
        /// Seed for threadRand. 0 means none has been picked yet, so Render draws a fresh one and
        /// rebuilds the table.
        /// </summary>
        public int randgen;
        /// <summary>
        /// The last token.reseed seen. A different value clears randgen and Init.
        /// </summary>
        public int initrnd;
        /// <summary>
        /// True while tbRay matches the cached settings and seed.
        /// </summary>
        public bool Init;

        /// <summary>
        /// tbRay[i, corner, axis] for ray i from 1 to amount1. Corners 0 and 1 are the rd2 points
        /// on the ray's previous and next edge, and 2 and 3 are the rd1 points on its next and
        /// previous edge. [i, 4, 0] keeps the rd1 radius used and [i, 4, 1] the next edge's angle.
        /// Row 0 holds only [0, 4, 1], the first edge's angle, which ray 1's radial gradient reads.
        /// </summary>
        public double[,,] tbRay;

        /// <summary>
        /// Reassigned inside the lock with randgen as its seed before each use, so one seed always
        /// replays the same random sequence and the same rays.
        /// </summary>
        [ThreadStatic]
        public static Random threadRand = new Random();
        /// <summary>
        /// The generator the table build reads; it is pointed at threadRand just before the build.
        /// </summary>
        public static Random localRand;
        /// <summary>
        /// Recreated with a time-based seed on every call, and used only to pick a new randgen.
        /// </summary>
        public static Random randinit;

        public static string StaticName {
            get {
                return "LightRays";
            }
        }

        public static Bitmap StaticIcon {
            get {
                return PaintDotNet.Effects.LightRaysResource.icon;
            }
        }

        public static string StaticSubMenuName {
            get {
                return SubmenuNames.Render;
            }
        }


        /// <summary>
        /// Registers under the Render submenu with the Configurable flag, which lets the host ask
        /// CreateConfigDialog for a settings dialog.
        /// </summary>
        public LightRays()
            : base(LightRays.StaticName, LightRays.StaticIcon, LightRays.StaticSubMenuName, EffectFlags.Configurable) { }

        public override EffectConfigDialog CreateConfigDialog() {
            return new LightRaysConfigDialog();
        }



        /// <summary>
        /// Each call copies its ROIs from source to destination. Only the call holding the last ROI
        /// of its slice draws all rays, with the clip set to its own ROIs within the selection. The lock
        /// serialises those draws, because every call draws through a Graphics on the same
        /// destination surface.
        /// </summary>
        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length) {

            bool co = true;
            EnvironmentParameters.GetSelection(srcArgs.Bounds);


            Rectangle sel = EnvironmentParameters.GetSelection(srcArgs.Bounds).GetBoundsInt();

            // Half the selection's width and height are the base for both the center offset and
            // the radii. A 200 x 100 selection gives c1 = 100 and c2 = 50.
            double c1 = (sel.Right - sel.Left) / 2.0;
            double c2 = (sel.Bottom - sel.Top) / 2.0;

            LightRaysConfigToken token = (LightRaysConfigToken)parameters;

            // reseed is never used as a seed. A change in it only clears randgen, so a fresh seed
            // is drawn below and the table is rebuilt.
            if (this.initrnd != token.reseed) {
                this.initrnd = token.reseed;
                this.randgen = 0;
                this.Init = false;
            }

            // amount2 and amount3 (-50 to 50 from the dialog) become offsets of up to one
            // half-extent, so amount2 = 25 with c1 = 100 moves the center 50 pixels. amount4 and
            // amount7 become fractions of the half-diagonal for the two radii. amount5 / 200 is
            // the edge shift as a fraction of a ray's angle, amount6 / 100 + 1 scales the gradient
            // end points, and amount8 / 100 is the random radius spread.
            int amt1 = token.amount1;
            double amt2 = (double)token.amount2 / 50.0 * c1;
            double amt3 = (double)token.amount3 / 50.0 * c2;
            double amt4 = (double)token.amount4 / 100.0;
            double amt5 = (double)token.amount5 / 200.0;
            double amt6 = (double)token.amount6 / 100.0 + 1;
            double amt7 = (double)token.amount7 / 100.0;
            double amt8 = (double)token.amount8 / 100.0;

            bool _antia = token.antia;
            bool _filld = token.filld;
            bool _alpgrd = false;
            bool _colgrd = token.colgrd;
            bool _colswp = token.colswp;
            bool _grdswp = token.grdswp;
            bool _grdray = token.grdray;
            bool _hasard = token.hasard;

            if (this.tk1 != amt1) {
                this.tk1 = amt1;
                this.Init = false;
            }
            // The check truncates at two decimals, so tk2 = 12.344 and amt2 = 12.349 both give
            // 1234 and keep the table.
            if ((int)(100.0 * this.tk2) != (int)(100.0 * amt2)) {
                this.tk2 = amt2;
                this.Init = false;
            }
            if ((int)(100.0 * this.tk3) != (int)(100.0 * amt3)) {
                this.tk3 = amt3;
                this.Init = false;
            }
            if ((int)(100.0 * this.tk4) != (int)(100.0 * amt4)) {
                this.tk4 = amt4;
                this.Init = false;
            }
            if ((int)(100.0 * this.tk5) != (int)(100.0 * amt5)) {
                this.tk5 = amt5;
                this.Init = false;
            }
            if ((int)(100.0 * this.tk6) != (int)(100.0 * amt6)) {
                this.tk6 = amt6;
                this.Init = false;
            }
            if ((int)(100.0 * this.tk7) != (int)(100.0 * amt7)) {
                this.tk7 = amt7;
                this.Init = false;
            }
            if ((int)(100.0 * this.tk8) != (int)(100.0 * amt8)) {
                this.tk8 = amt8;
                this.Init = false;
            }
            // Flag changes also force a rebuild, even those that only change how the stored rays
            // are painted, such as anti-alias or the color swap.
            if (this.tkb1 != _antia) {
                this.tkb1 = _antia;
                this.Init = false;
            }
            if (this.tkb2 != _filld) {
                this.tkb2 = _filld;
                this.Init = false;
            }
            if (this.tkb3 != _alpgrd) {
                this.tkb3 = _alpgrd;
                this.Init = false;
            }
            if (this.tkb4 != _colgrd) {
                this.tkb4 = _colgrd;
                this.Init = false;
            }
            if (this.tkb5 != _colswp) {
                this.tkb5 = _colswp;
                this.Init = false;
            }
            if (this.tkb6 != _grdswp) {
                this.tkb6 = _grdswp;
                this.Init = false;
            }
            if (this.tkb7 != _grdray) {
                this.tkb7 = _grdray;
                this.Init = false;
            }
            if (this.tkb8 != _hasard) {
                this.tkb8 = _hasard;
                this.Init = false;
            }

            // With radial gradient the edge shift is clamped to 0.35 of a ray's angle. tk5 above
            // already holds the unclamped value, so change detection still follows the token.
            if (_grdray) {
                if (Math.Abs(amt5) > 0.35) {
                    amt5 = 0.35 * Math.Sign(amt5);
                }
            }
            // With both radial and color gradient, smoothing uses the opposite of the token's
            // anti-alias flag. tkb1 was already set from the unflipped value.
            if (_grdray) {
                if (_colgrd) {
                    _antia = !token.antia;
                }
            }
            // Without Randomize the seed is dropped on every call, so the table is rebuilt each
            // time; that mode draws no random numbers, so the rays come out the same. With
            // Randomize, randgen survives until reseed changes, keeping one random layout.
            if (!_hasard) {
                this.randgen = 0;
            }
            // The seed, the static generators, Init and tbRay are shared state, so they are set up
            // inside the same lock as the drawing.
            lock (dstArgs.Graphics) {
            randinit = new System.Random();
            if (randgen == 0) {
                // Next returns a value from 0 up to, but not including, 1 + |hash ^ ticks|. A
                // result of 0 leaves randgen unset, so the next call picks again.
                this.randgen = randinit.Next(1 + Math.Abs(Thread.CurrentThread.GetHashCode() ^ (int)(DateTime.Now.Ticks)));
                this.Init = false;
            }
            // Recreating the generator from the same seed on every call restarts its sequence, so
            // an unchanged seed rebuilds identical random rays.
            LightRays.threadRand = new System.Random(this.randgen);

            // Even rays fill with the first color and use the second as the gradient end; odd rays
            // use the reverse. colswp swaps which host color comes first.
            ColorBgra u1 = EnvironmentParameters.PrimaryColor;
            ColorBgra u2 = EnvironmentParameters.SecondaryColor;
            if (_colswp) {
                u1 = EnvironmentParameters.SecondaryColor;
                u2 = EnvironmentParameters.PrimaryColor;
            }
            ColorBgra u3 = u1;
            ColorBgra u4 = u2;

            // The brush width only sizes the outline pen used when Fill is off.
            float sz = (float)EnvironmentParameters.BrushWidth;
            bool sens = true;

            // Center of the ring: the selection center plus the offset. With sel.Left = 0, c1 =
            // 100 and amt2 = 50, this gives cx = 150.
            double cx = sel.Left + amt2 + c1;
            double cy = sel.Top + amt3 + c2;

            long _cx = (int)Math.Abs(0.5 + c1);
            long _cy = (int)Math.Abs(0.5 + c2);
            int amtRay = amt1;

            // rd1 and rd2 are the radii where each ray's corners sit. A 200 x 100 selection has a
            // half-diagonal of sqrt(100 * 100 + 50 * 50) ≈ 111.8, so amount4 = 100 gives rd1 ≈
            // 111.8. amount7 = 0 gives rd2 = 0, which puts both rd2 corners on the center and
            // makes each ray a triangle.
            double rd1 = amt4 * Math.Sqrt(_cx * _cx + _cy * _cy);
            double _rd1 = rd1;
            double rd2 = amt7 * Math.Sqrt(_cx * _cx + _cy * _cy);
            double _rd2 = rd2;
            // Angle per ray: 50 rays give 2π / 50 ≈ 0.126 rad (7.2°). The dialog's trackbar for
            // amount1 has a minimum of 3.
            double alpha1 = 2 * Math.PI / amtRay;
            // Each edge moves by espa from its even spacing. With amt5 = 0.25 and 7.2° per ray,
            // espa = 1.8°.
            double espa = amt5 * alpha1;
            double _espa = espa;

            localRand = threadRand;

            // The array has amtRay + 1 rows because row 0 stores the first edge's angle.
            if (!this.Init) {
                this.Init = true;
                this.tbRay = new double[amtRay + 1, 5, 2];
                if (_hasard) {
                    // In random mode the edge shift is drawn between 0 and twice espa. Each radius
                    // is scaled by a factor within amt8 / 2 of 1, so amount8 = 100 gives factors
                    // from 0.5 to 1.5.
                    _espa = alpha1 * amt5 * localRand.NextDouble() * 2;
                    _rd1 = rd1 * (1 + amt8 * (localRand.NextDouble() - .5));
                    _rd2 = rd2 * (1 + amt8 * (localRand.NextDouble() - .5));
                } else {
                    _espa = espa;
                    _rd1 = rd1;
                    _rd2 = rd2;
                }

                // The first edge lies half a ray's angle past 0, moved by +_espa. Its points are
                // saved so the last ray can close the ring.
                double a = alpha1 * .5 + _espa;
                double x1 = _rd1 * Math.Cos(a) + cx;
                double y1 = _rd1 * Math.Sin(a) + cy;
                double x3 = _rd2 * Math.Cos(a) + cx;
                double y3 = _rd2 * Math.Sin(a) + cy;

                double _x1 = x1;
                double _y1 = y1;
                double _x3 = x3;
                double _y3 = y3;

                double x2;
                double y2;
                double x4;
                double y4;

                tbRay[0, 4, 1] = a;

                // Each pass computes edge i and stores ray i between edge i - 1 and edge i. Even
                // edges draw new random values and move by +_espa; odd edges reuse those values
                // and move by -_espa. As a result, odd rays are 2 * _espa narrower than a ray's
                // angle and even rays 2 * _espa wider: with 7.2° and 1.8°, they are 3.6° and
                // 10.8°.
                for (int i = 1; i <= amtRay; i++) {
                    sens = (i % 2 == 0) ? true : false;
                    if (sens) {
                        if (_hasard) {
                            _espa = alpha1 * amt5 * localRand.NextDouble() * 2;
                            _rd1 = rd1 * (1 + amt8 * (localRand.NextDouble() - .5));
                            _rd2 = rd2 * (1 + amt8 * (localRand.NextDouble() - .5));
                        } else {
                            _espa = espa;
                            _rd1 = rd1;
                            _rd2 = rd2;
                        }
                        a = alpha1 * (i + 0.5) + _espa;
                    } else {
                        a = alpha1 * (i + 0.5) - _espa;
                    }
                    // The last ray ends on the saved first edge, so the ring closes exactly even
                    // when random radii differ.
                    if (!(i == amtRay)) {
                        x2 = _rd1 * Math.Cos(a) + cx;
                        y2 = _rd1 * Math.Sin(a) + cy;
                        x4 = _rd2 * Math.Cos(a) + cx;
                        y4 = _rd2 * Math.Sin(a) + cy;
                    } else {
                        x2 = _x1;
                        y2 = _y1;
                        x4 = _x3;
                        y4 = _y3;
                    }

                    // Stores the corners in tbRay's layout. Edge i then becomes the previous edge
                    // for the next ray.
                    tbRay[i, 0, 0] = x3;
                    tbRay[i, 0, 1] = y3;
                    tbRay[i, 1, 0] = x4;
                    tbRay[i, 1, 1] = y4;
                    tbRay[i, 2, 0] = x2;
                    tbRay[i, 2, 1] = y2;
                    tbRay[i, 3, 0] = x1;
                    tbRay[i, 3, 1] = y1;
                    tbRay[i, 4, 0] = _rd1;
                    tbRay[i, 4, 1] = a;
                    x1 = x2;
                    y1 = y2;
                    x3 = x4;
                    y3 = y4;
                }
            }

                // A separate RenderArgs over the destination surface supplies the Graphics used
                // for drawing; it is disposed after the loop.
                RenderArgs ra = new RenderArgs(dstArgs.Surface);
                Graphics graphics = ra.Graphics;

                // Every ROI of this call is copied before the drawing step at the last ROI, so no
                // later copy overwrites painted rays.
                for (int i = startIndex; i < startIndex + length; i++) {
                    Rectangle rect = rois[i];
                    for (int y = rect.Top; y < rect.Bottom; y++) {
                        for (int x = rect.Left; x < rect.Right; x++) {
                            dstArgs.Surface[x, y] = srcArgs.Surface[x, y];
                        }
                    }
                    // Drawing happens once per call, after its last ROI. Each drawing call paints
                    // every ray, clipped to its own ROIs within the selection.
                    if (i == (startIndex + length - 1)) {

                        // Anti-alias off gives no smoothing; anti-alias on gives GDI+
                        // anti-aliasing.
                        if (!_antia) {
                            graphics.SmoothingMode = SmoothingMode.None;
                        } else if (_antia == co) {
                            graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        } else {
                            graphics.SmoothingMode = SmoothingMode.Default;
                        }
                        // The clip starts empty, grows by union to cover this call's ROIs, and is
                        // then cut to the selection bounds. Any part of a ray outside both is
                        // never painted.
                        graphics.SetClip(Rectangle.Empty);
                        for (int k = startIndex; k < startIndex + length; k++) {
                            graphics.SetClip(rois[k], CombineMode.Union);
                        }
                        graphics.SetClip(sel, CombineMode.Intersect);
                        for (int _i = 1; _i <= amtRay; _i++) {
                            sens = (_i % 2 == 0) ? true : false;
                            if (sens) {
                                u3 = u1;
                                u4 = u2;
                            } else {
                                u3 = u2;
                                u4 = u1;
                            }

                            PointF poly0 = new PointF((float)tbRay[_i, 0, 0], (float)tbRay[_i, 0, 1]);
                            PointF poly1 = new PointF((float)tbRay[_i, 1, 0], (float)tbRay[_i, 1, 1]);
                            PointF poly2 = new PointF((float)tbRay[_i, 2, 0], (float)tbRay[_i, 2, 1]);
                            PointF poly3 = new PointF((float)tbRay[_i, 3, 0], (float)tbRay[_i, 3, 1]);
                            PointF[] polys;
                            polys = new PointF[4];
                            // Corners in the order rd2-previous, rd1-previous, rd1-next, rd2-next
                            // walk around the ray's outline.
                            polys[0] = poly0;
                            polys[1] = poly3;
                            polys[2] = poly2;
                            polys[3] = poly1;

                            SolidBrush solidBrush = new SolidBrush(Color.FromArgb(u3.A, u3.R, u3.G, u3.B));
                            Pen forPen = new Pen(solidBrush, sz);

                            // Fill mode works out gradient end points pf1 and pf2; outline mode
                            // only strokes the polygon.
                            if (_filld) {
                                double r1;
                                double r2;
                                double re1a;
                                double re2a;
                                double re1b;
                                double re2b;
                                if (_grdray) {
                                    // r1 is the larger of the distances from the center to the
                                    // ray's two rd1 corners.
                                    double r1a = Math.Sqrt((Math.Abs(poly2.X) - cx) * (Math.Abs(poly2.X) - cx) + (Math.Abs(poly2.Y) - cy) * (Math.Abs(poly2.Y) - cy));
                                    double r2a = Math.Sqrt((Math.Abs(poly3.X) - cx) * (Math.Abs(poly3.X) - cx) + (Math.Abs(poly3.Y) - cy) * (Math.Abs(poly3.Y) - cy));
                                    r1 = r1a; if (r2a > r1a) { r1 = r2a; }
                                    // With Randomize, the gradient runs from the previous edge's
                                    // direction to this edge's, both at r1 * amt6 from the center,
                                    // so it crosses the ray sideways. Without Randomize, it runs
                                    // between the two rd1 corners themselves.
                                    if (_hasard) {
                                        re1a = r1 * amt6 * Math.Cos(tbRay[_i - 1, 4, 1]) + cx;
                                        re2a = r1 * amt6 * Math.Sin(tbRay[_i - 1, 4, 1]) + cy;
                                        re1b = r1 * amt6 * Math.Cos(tbRay[_i, 4, 1]) + cx;
                                        re2b = r1 * amt6 * Math.Sin(tbRay[_i, 4, 1]) + cy;
                                    } else {
                                        re1a = poly2.X;
                                        re2a = poly2.Y;
                                        re1b = poly3.X;
                                        re2b = poly3.Y;
                                    }

                                } else {
                                    // Here the gradient runs along angle alpha1 * _i, from radius
                                    // r1 * amt6 to r2 * amt6. The factor 1 + amt8 / 2 is the
                                    // largest random radius scale, so the span reaches as far as a
                                    // randomized corner can lie. With amt8 = 0 and amt6 = 1, it
                                    // spans exactly rd1 to rd2.
                                    r1 = rd1 * (1 + amt8 * (0.5));
                                    r2 = rd2 * (1 + amt8 * (0.5));
                                    re1a = r1 * amt6 * Math.Cos(alpha1 * _i) + cx;
                                    re2a = r1 * amt6 * Math.Sin(alpha1 * _i) + cy;
                                    re1b = r2 * amt6 * Math.Cos(alpha1 * _i) + cx;
                                    re2b = r2 * amt6 * Math.Sin(alpha1 * _i) + cy;


                                }
                                PointF pf1 = new PointF((float)re1a, (float)re2a);
                                PointF pf2 = new PointF((float)re1b, (float)re2b);

                                // A gradient is used only when its end points are more than 5
                                // pixels apart. Shorter spans, such as when rd1 and rd2 nearly
                                // match, get the solid brush.
                                if (Math.Sqrt((pf1.X - pf2.X) * (pf1.X - pf2.X) + (pf1.Y - pf2.Y) * (pf1.Y - pf2.Y)) > 5) {

                                    if (_alpgrd) {
                                        if (_grdswp) {
                                            try {
                                                LinearGradientBrush lgb = new LinearGradientBrush(pf1, pf2, Color.FromArgb(u3.A, u3.R, u3.G, u3.B), Color.FromArgb(0, u3.R, u3.G, u3.B));
                                                graphics.FillPolygon(lgb, polys);
                                            } catch {
                                                continue;
                                            }
                                        } else {
                                            try {
                                                LinearGradientBrush lgb = new LinearGradientBrush(pf1, pf2, Color.FromArgb(0, u3.R, u3.G, u3.B), Color.FromArgb(u3.A, u3.R, u3.G, u3.B));
                                                graphics.FillPolygon(lgb, polys);
                                            } catch {
                                                continue;
                                            }
                                        }
                                        continue;
                                    }
                                    // The color gradient runs from u3 to u4, and grdswp picks
                                    // whether it starts at pf1 or pf2. If creating the brush or
                                    // filling throws, that ray is left undrawn and the loop moves
                                    // on.
                                    if (_colgrd) {
                                        if (_grdswp) {
                                            try {
                                                LinearGradientBrush lgb = new LinearGradientBrush(pf1, pf2, Color.FromArgb(u3.A, u3.R, u3.G, u3.B), Color.FromArgb(u4.A, u4.R, u4.G, u4.B));
                                                graphics.FillPolygon(lgb, polys);
                                            } catch {
                                                continue;
                                            }
                                        } else {
                                            try {
                                                LinearGradientBrush lgb = new LinearGradientBrush(pf2, pf1, Color.FromArgb(u3.A, u3.R, u3.G, u3.B), Color.FromArgb(u4.A, u4.R, u4.G, u4.B));
                                                graphics.FillPolygon(lgb, polys);
                                            } catch {
                                                continue;
                                            }
                                        }
                                        // Skips the solid fill below once a gradient ray is done.
                                        continue;
                                    }
                                    // Reached when Color Gradient is off. Radial Grad. alone still
                                    // fills solid: grdray only moves the end points and clamps the
                                    // edge shift.
                                    graphics.FillPolygon(solidBrush, polys);
                                } else {
                                    graphics.FillPolygon(solidBrush, polys);
                                }
                            } else {
                                // Outline mode strokes each ray with a pen as wide as the host's
                                // brush width.
                                graphics.DrawPolygon(forPen, polys);
                            }
                        }
                    }
                }
                ra.Dispose();
            }
        }
    }
}

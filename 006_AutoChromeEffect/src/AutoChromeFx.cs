/*
 * Paints an autochrome-style grain pattern as a Paint.NET effect. It copies the source into the
 * selection's bounding box, scatters random grain centres there and grows each grain until it
 * touches its neighbours. Each grain then gets one of three colours by a weighted random draw that
 * steers each colour toward its target share of the covered area. Finally the grains are drawn as
 * filled discs or outlined circles. All rendering runs from OnSetRenderInfo through RenderRI and
 * OnRender does nothing, so the T-prefixed settings must be loaded before RenderRI reads them and
 * the static Grain array.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Threading;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
namespace AutoChromeEffect
{
    public sealed class AutoChromeFx : PropertyBasedEffect
    {
        /// <summary>
        /// English name of the current UI culture. It is compared as an exact string, so only a
        /// culture whose English name is exactly "French" gets the French texts.
        /// </summary>
        public static string CICC = System.Globalization.CultureInfo.CurrentUICulture.EnglishName;
        public static string StaticName
        {
            get { if (CICC == "French") return "Autochrome"; else return "Autochroma"; }
        }
        public static Bitmap StaticImage
        {
            get { return AutoChrome.Resource.AutoChrome; }
        }
        public static string StaticSubMenuName
        {
            get { return SubmenuNames.Artistic; }
        }
        /// <summary>
        /// EffectFlags.Configurable makes the host show the dialog built by OnCreateConfigUI before
        /// rendering.
        /// </summary>
        public AutoChromeFx() : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }
        /// <summary>
        /// Because of [ThreadStatic], this initializer runs only for the first thread that touches
        /// the class. RenderRI replaces the value with a freshly seeded instance before using it.
        /// </summary>
        [ThreadStatic]
        public static Random Rand = new Random();
        /// <summary>
        /// Seed used by the last render. OnSetRenderInfo sets it to 0 before each call to RenderRI,
        /// so RenderRI always chooses a new seed.
        /// </summary>
        public static int randgen = 0;
        /// <summary>
        /// Length of Grain and the upper bound of Reseed. Quantity is capped at 10000, so grain
        /// indexes stay inside Grain.
        /// </summary>
        public const int MaxPoints = 100000;
        public enum PropertyNames
        {
            Quantity,
            Fill,
            RadiusMax,
            OrangeColor,
            GreenColor,
            PurpleColor,
            OrangeAmount,
            GreenAmount,
            PurpleAmount,
            Reseed
        }
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            props.Add(new Int32Property(PropertyNames.Quantity, 200, 1, 10000));
            props.Add(new BooleanProperty(PropertyNames.Fill, true));
            props.Add(new Int32Property(PropertyNames.RadiusMax, 80, 1, 1000));
            // The colours are stored as 0xRRGGBB integers without alpha. OnSetRenderInfo turns
            // them into opaque colours.
            props.Add(new Int32Property(PropertyNames.OrangeColor, 0xFF6633, 0, 0xffffff));
            props.Add(new Int32Property(PropertyNames.GreenColor, 0x66DD55, 0, 0xffffff));
            props.Add(new Int32Property(PropertyNames.PurpleColor, 0x8800AA, 0, 0xffffff));
            props.Add(new Int32Property(PropertyNames.OrangeAmount, 25, 0, 100));
            props.Add(new Int32Property(PropertyNames.GreenAmount, 40, 0, 100));
            props.Add(new Int32Property(PropertyNames.PurpleAmount, 35, 0, 100));
            // A Reseed of 0 asks RenderRI for a clock-based seed. Any other value is the seed
            // itself, so the same value and settings redraw the same pattern.
            props.Add(new Int32Property(PropertyNames.Reseed, 1, 0, MaxPoints));
            return new PropertyCollection(props);
        }
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            // Only labels and the colour pickers are customised. In the non-French branch, Fill
            // keeps its default label.
            ControlInfo configUI = CreateDefaultConfigUI(props);
            if (CICC == "French")
            {
                configUI.SetPropertyControlValue(PropertyNames.Quantity, ControlInfoPropertyNames.DisplayName, "Nombre de points à placer");
                configUI.SetPropertyControlValue(PropertyNames.Fill, ControlInfoPropertyNames.DisplayName, "Remplir");
                configUI.SetPropertyControlValue(PropertyNames.RadiusMax, ControlInfoPropertyNames.DisplayName, "Taille maxi du grain (rayon)");
                configUI.SetPropertyControlValue(PropertyNames.OrangeColor, ControlInfoPropertyNames.DisplayName, "Orange");
                configUI.SetPropertyControlValue(PropertyNames.GreenColor, ControlInfoPropertyNames.DisplayName, "Vert");
                configUI.SetPropertyControlValue(PropertyNames.PurpleColor, ControlInfoPropertyNames.DisplayName, "Pourpre");
                configUI.SetPropertyControlValue(PropertyNames.OrangeAmount, ControlInfoPropertyNames.DisplayName, "Coef. Orange (25)");
                configUI.SetPropertyControlValue(PropertyNames.GreenAmount, ControlInfoPropertyNames.DisplayName, "Coef. Vert (40)");
                configUI.SetPropertyControlValue(PropertyNames.PurpleAmount, ControlInfoPropertyNames.DisplayName, "Coef. Pourpre (35)");
                configUI.SetPropertyControlValue(PropertyNames.Reseed, ControlInfoPropertyNames.DisplayName, "Reseed");
            }
            else
            {
                configUI.SetPropertyControlValue(PropertyNames.Quantity, ControlInfoPropertyNames.DisplayName, "Quantity of point to draw");
                configUI.SetPropertyControlValue(PropertyNames.RadiusMax, ControlInfoPropertyNames.DisplayName, "Maximum size (radius)");
                configUI.SetPropertyControlValue(PropertyNames.OrangeColor, ControlInfoPropertyNames.DisplayName, "Orange");
                configUI.SetPropertyControlValue(PropertyNames.GreenColor, ControlInfoPropertyNames.DisplayName, "Green");
                configUI.SetPropertyControlValue(PropertyNames.PurpleColor, ControlInfoPropertyNames.DisplayName, "Purple");
                configUI.SetPropertyControlValue(PropertyNames.OrangeAmount, ControlInfoPropertyNames.DisplayName, "Orange Factor (25)");
                configUI.SetPropertyControlValue(PropertyNames.GreenAmount, ControlInfoPropertyNames.DisplayName, "Green Factor (40)");
                configUI.SetPropertyControlValue(PropertyNames.PurpleAmount, ControlInfoPropertyNames.DisplayName, "Purple Factor (35)");
                configUI.SetPropertyControlValue(PropertyNames.Reseed, ControlInfoPropertyNames.DisplayName, "Reseed");
            }
            configUI.SetPropertyControlType(PropertyNames.OrangeColor, PropertyControlType.ColorWheel);
            configUI.SetPropertyControlType(PropertyNames.GreenColor, PropertyControlType.ColorWheel);
            configUI.SetPropertyControlType(PropertyNames.PurpleColor, PropertyControlType.ColorWheel);
            return configUI;
        }
        /// <summary>
        /// Copies every setting into fields, then renders the whole effect immediately instead of
        /// in OnRender.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken,
                                                RenderArgs dstArgs,
                                                RenderArgs srcArgs)
        {
            Tquantity = newToken.GetProperty<Int32Property>(PropertyNames.Quantity).Value;
            TFill = newToken.GetProperty<BooleanProperty>(PropertyNames.Fill).Value;
            Tradiusmin = 1;
            Tradiusmax = newToken.GetProperty<Int32Property>(PropertyNames.RadiusMax).Value;
            Torangecol = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.OrangeColor).Value);
            Torangek = newToken.GetProperty<Int32Property>(PropertyNames.OrangeAmount).Value;
            Tgreencol = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.GreenColor).Value);
            Tgreenk = newToken.GetProperty<Int32Property>(PropertyNames.GreenAmount).Value;
            Tpurplecol = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.PurpleColor).Value);
            Tpurplek = newToken.GetProperty<Int32Property>(PropertyNames.PurpleAmount).Value;
            Treseed = newToken.GetProperty<Int32Property>(PropertyNames.Reseed).Value;
            Ttotal = Torangek + Tgreenk + Tpurplek;
            randgen = 0;
            // DstArgs, SrcArgs and EnvironmentParameters are read only after the base call, which
            // stores the new render arguments.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
            Rectangle selection = EnvironmentParameters.GetSelection(SrcArgs.Surface.Bounds).GetBoundsInt();
            RenderRI(DstArgs.Surface, SrcArgs.Surface, selection);
        }
        private int Tquantity;
        private int Tradiusmin;
        private int Tradiusmax;
        private int Treseed;
        private ColorBgra Torangecol;
        private ColorBgra Tgreencol;
        private ColorBgra Tpurplecol;
        private double Ttotal;
        private double Torangek;
        private double Tgreenk;
        private double Tpurplek;
        private bool TFill;
        public const double FULL_PI = 3.141592653589793;
        /// <summary>
        /// One grain: its centre (cx, cy), radius cr and colour code cc, where 1 is orange, 2 is
        /// green and 3 is purple. A cc value set by an earlier render stays until it is
        /// overwritten.
        /// </summary>
        public struct Circle
        {
            public int cx;
            public int cy;
            public int cr;
            public int cc;
        }
        /// <summary>
        /// Shared by all instances and threads. RenderRI rewrites only its first Quantity entries.
        /// </summary>
        public static Circle[] Grain = new Circle[MaxPoints];
        private int MaxiX;
        private int MaxiY;
        /// <summary>
        /// Returns the integer gap from the point to the edge of cercleB, negative if the point
        /// lies inside it. For example, a point at (0,0) and a circle at (3,4) with radius 2 give a
        /// distance of 5 and a result of 3. The checked arithmetic throws on overflow.
        /// </summary>
        public int TestCentre(int cx, int cy, Circle cercleB)
        {
            int d;
            d = checked((int)Math.Sqrt((double)((cx - cercleB.cx) * (cx - cercleB.cx) + (cy - cercleB.cy) * (cy - cercleB.cy))));
            return checked(d - cercleB.cr);
        }
        /// <summary>
        /// Left empty because RenderRI has already written the output during OnSetRenderInfo.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
        }
        private void RenderRI(Surface dst, Surface src, Rectangle rect)
        {
            // The source is copied over the whole bounding rectangle first, so pixels outside the
            // grains keep the original image.
            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    dst[x, y] = src[x, y];
                }
            }
            Random RN = new Random();
            // Treseed 0 gives a seed taken from the thread hash mixed with the clock ticks.
            // Otherwise the user's value is used.
            if (randgen == 0 || Treseed != 0)
            {
                if (Treseed == 0)
                {
                    randgen = RN.Next(1 + Math.Abs(Thread.CurrentThread.GetHashCode() ^ unchecked((int)DateTime.Now.Ticks)));
                }
                else
                {
                    randgen = Treseed;
                }
            }
            Rand = new Random(randgen);
            Rectangle selection = EnvironmentParameters.GetSelection(SrcArgs.Surface.Bounds).GetBoundsInt();
            // Width and height of the selection's bounding box. Centres come out as Left plus
            // floor(random times width), which stays inside [Left, Right-1].
            MaxiX = checked(selection.Right - selection.Left);
            MaxiY = checked(selection.Bottom - selection.Top);

            int i1 = 0, j1 = 0;
            int k = 0;
            int n = 0;
            int slt = 0;

            int q;
            q = Tquantity;
            int lb1;
            // The outline pens use the host's current brush width.
            lb1 = checked((int)EnvironmentParameters.BrushWidth);
            SolidBrush br1 = new SolidBrush((Color)Torangecol);
            SolidBrush br2 = new SolidBrush((Color)Tgreencol);
            SolidBrush br3 = new SolidBrush((Color)Tpurplecol);
            Pen pen1 = new Pen((Color)Torangecol, lb1);
            Pen pen2 = new Pen((Color)Tgreencol, lb1);
            Pen pen3 = new Pen((Color)Tpurplecol, lb1);
            Pen penb = new Pen(Color.FromArgb(80, 80, 80, 80));

            RenderArgs ra = new RenderArgs(dst);
            Graphics gfx = ra.Graphics;
            // Clipping to the bounding box keeps grains near the border from painting outside the
            // selection rectangle.
            gfx.SetClip(selection);
            gfx.SmoothingMode = SmoothingMode.AntiAlias;
            double sarea, sarea2, sarea3, sarea4;
            sarea = 0.0;
            sarea2 = 0.0;
            sarea3 = 0.0;
            sarea4 = 0.0;
            double tk1, tk2, tk3;
            tk1 = Torangek;
            tk2 = Tgreenk;
            tk3 = Tpurplek;
            for (int c = 0; c < q; ++c)
            {
                Grain[c].cx = checked((int)(Rand.NextDouble() * MaxiX) + selection.Left);
                Grain[c].cy = checked((int)(Rand.NextDouble() * MaxiY) + selection.Top);
                Grain[c].cr = 0;
            }
            // Runs at most Tradiusmax passes. In each pass every grain's radius is set to its gap
            // to the nearest other grain's edge, capped at Tradiusmax. Radii are updated in place,
            // so grains later in the same pass already see the new sizes of earlier ones.
            for (int n1 = 0; n1 < Tradiusmax; ++n1)
            {
                double nrtotal;
                nrtotal = 0.0;
                for (int c = 0; c < q; ++c)
                {
                    int minr;
                    minr = Tradiusmax;
                    for (int c2 = 0; c2 < q; ++c2)
                    {
                        if (c2 != c)
                        {
                            n = TestCentre(Grain[c].cx, Grain[c].cy, Grain[c2]);
                            // A gap under 1 means the centre touches or lies inside another grain.
                            // The radius is then fixed at 1 and the remaining neighbours are
                            // skipped.
                            if (n < Tradiusmin) { minr = 1; break; }
                            if (minr > n) minr = n;
                        }
                    }
                    Grain[c].cr = minr;
                    if (minr > 0)
                    {
                        nrtotal = nrtotal + FULL_PI * minr * minr;
                    }
                }
                // Stops once a pass covers exactly the same total area as the one before. sarea
                // keeps that total for the colour shares below.
                if (sarea == nrtotal) break;
                sarea = nrtotal;
            }
            // Each grain is assigned a colour with probability proportional to the weights tk1,
            // tk2 and tk3, which start at the three Amount settings.
            for (int i = 0; i < q; ++i)
            {

                if (Grain[i].cr > 0)
                {
                    double tk, tk2a, rnd;
                    tk = tk1;
                    tk2a = tk + tk2;
                    // rnd falls in [0, tk1+tk2+tk3). Below tk1 it picks orange, below tk1+tk2
                    // green, and otherwise purple.
                    rnd = Rand.NextDouble() * (tk1 + tk2 + tk3);
                    slt = Grain[i].cr;
                    double area;
                    area = FULL_PI * slt * slt;
                    if (rnd < tk)
                    {
                        Grain[i].cc = 1;
                        sarea2 = sarea2 + area;
                        // The weight becomes the target percentage minus the share of area already
                        // painted in this colour. For example, with sarea 10000, Torangek 25 and
                        // 1000 orange area assigned, tk1 drops to 25 − 10 = 15.
                        tk1 = Torangek - (sarea2 / sarea) * 100;
                    }
                    else
                        if (rnd < tk2a)
                    {
                        sarea3 = sarea3 + area;
                        tk2 = Tgreenk - (sarea3 / sarea) * 100;
                        Grain[i].cc = 2;
                    }
                    else
                    {
                        sarea4 = sarea4 + area;
                        tk3 = Tpurplek - (sarea4 / sarea) * 100;
                        Grain[i].cc = 3;
                    }
                }
            }
            // Fill draws solid discs with the brushes. Otherwise only outlines are drawn with the
            // pens.
            if (TFill)
            {
                for (int i = 0; i < q; ++i)
                {
                    slt = Grain[i].cr;
                    if (slt > 0)
                    {
                        // The ellipse's bounding square runs from centre minus radius with side
                        // 2·radius, so the circle is centred on the grain.
                        i1 = Grain[i].cx - slt;
                        j1 = Grain[i].cy - slt;
                        k = slt * 2;
                        switch (Grain[i].cc)
                        {
                            case 1: gfx.FillEllipse(br1, i1, j1, k, k); break;
                            case 2: gfx.FillEllipse(br2, i1, j1, k, k); break;
                            case 3: gfx.FillEllipse(br3, i1, j1, k, k); break;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < q; ++i)
                {
                    slt = Grain[i].cr;
                    if (slt > 0)
                    {
                        i1 = Grain[i].cx - slt;
                        j1 = Grain[i].cy - slt;
                        k = slt * 2;
                        switch (Grain[i].cc)
                        {
                            case 1: gfx.DrawEllipse(pen1, i1, j1, k, k); break;
                            case 2: gfx.DrawEllipse(pen2, i1, j1, k, k); break;
                            case 3: gfx.DrawEllipse(pen3, i1, j1, k, k); break;
                        }
                    }
                }
            }
            // Disposing the RenderArgs ends drawing on dst through its Graphics.
            ra.Dispose();
        }
    }
}

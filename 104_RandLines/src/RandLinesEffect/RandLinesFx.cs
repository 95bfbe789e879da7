/*
 * Implements a Paint.NET render effect that draws random straight lines or Bezier curves over a
 * copy of the source image. OnCreatePropertyCollection and OnCreateConfigUI define the settings
 * and their English or French labels. OnSetRenderInfo copies those settings into fields and clears
 * the shared seed randgen when the Seed value changes. Every OnRender call hands each tile to
 * RenderRI, which reseeds the thread's Rand from randgen. It then regenerates the whole set of
 * lines in the same order, so separate tiles get identical lines. RenderRI draws each tile clipped
 * to its own rectangle, using the HSV helpers for gradient colours.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Globalization;
using PaintDotNet;
using PaintDotNet.Rendering;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;


namespace RandLinesEffect
{
    public sealed class RandLinesFx : PropertyBasedEffect
    {

        /// <summary>
        /// English name of the current UI culture; only an exact match with "French" selects the
        /// French labels in StaticName and OnCreateConfigUI.
        /// </summary>
        public static string CICC = CultureInfo.CurrentUICulture.EnglishName;
        /// <summary>
        /// One instance per thread; RenderRI assigns a new Random seeded from randgen before
        /// generating anything, so each rendering thread draws from the same sequence.
        /// </summary>
        [ThreadStatic]
        public static Random Rand = new Random();

        /// <summary>
        /// Keys for the effect's properties, used both when creating them and when reading them
        /// back from the token.
        /// </summary>
        public enum PropertyNames
        {
            Quantity,
            Thickness,
            ThicknessR,
            ColorMode,
            Alpha,
            Clamp,
            Continu,
            Seed,
            EndCaps,
            Curves,
            AntiA
        }

        /// <summary>
        /// Colour modes; OnSetRenderInfo stores the choice as an int in CM and RenderRI tests 0 to
        /// 6, so the member order must match those tests.
        /// </summary>
        public enum ChoiceList
        {
            Primary,
            Secondary,
            RandomPS,
            RandomAll,
            GradPrimR,
            GradSecoR,
            GradBothR
        }

        /// <summary>
        /// End-cap choices read back as EC; RenderRI maps 1, 2 and 3 to round, triangle and square
        /// caps, so the order here must stay None, Round, Triangle, Square.
        /// </summary>
        public enum CapsList
        {
            None,
            Round,
            Triangle,
            Square
        }

        /// <summary>
        /// Hue value returned for black and grey colours; ObnozoHSVtoRGB turns any colour with this
        /// hue into a grey of brightness V.
        /// </summary>
        private const double HSV_UNDEFINED = -999;
        private int Qt;
        private int Th;
        private int ThR;
        private bool Cl;
        private bool Cnx;
        private bool AA;
        private bool RA;
        private bool Cu;
        private int CM;
        private int EC;
        /// <summary>
        /// seed holds the current Seed property value and seed2 the value from the previous
        /// OnSetRenderInfo call; comparing them detects a press of the reseed button.
        /// </summary>
        private byte seed;
        private byte seed2;
        /// <summary>
        /// Every assignment in this class sets Init to false, so the generation blocks guarded by
        /// it in RenderRI run on each call.
        /// </summary>
        private bool Init = false;
        /// <summary>
        /// Seed shared by all threads for Rand; zero means a new seed must be picked on the next
        /// render.
        /// </summary>
        private int randgen;

        public static string StaticName
        {
            get
            {
                if (CICC == "French")
                {
                    return "Lignes aléatoires";
                }
                else
                {
                    return "Random Lines";
                }
            }
        }

        public static Bitmap StaticImage
        {
            get
            {
                return RandLines.Resource.RandLines;
            }
        }

        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Render;
            }
        }

        public RandLinesFx()
            : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// Declares the settings with their defaults and ranges: 1 to 1000 lines, thickness 1 to
        /// 100, minimum thickness 0 to 100 where 0 means fixed, and a Seed from 0 to 255.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {

            List<Property> props = new List<Property>();

            props.Add(new Int32Property(PropertyNames.Quantity, 25, 1, 1000));
            props.Add(new Int32Property(PropertyNames.Thickness, 3, 1, 100));
            props.Add(new Int32Property(PropertyNames.ThicknessR, 0, 0, 100));
            props.Add(StaticListChoiceProperty.CreateForEnum<ChoiceList>(PropertyNames.ColorMode, ChoiceList.Primary, false));
            props.Add(new BooleanProperty(PropertyNames.Alpha, false));
            props.Add(new BooleanProperty(PropertyNames.Clamp, true));
            props.Add(new BooleanProperty(PropertyNames.Continu, false));
            props.Add(StaticListChoiceProperty.CreateForEnum<CapsList>(PropertyNames.EndCaps, CapsList.Round, false));
            props.Add(new BooleanProperty(PropertyNames.AntiA, true));
            props.Add(new BooleanProperty(PropertyNames.Curves, false));
            props.Add(new Int32Property(PropertyNames.Seed, 0, 0, 255));


            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            // The Seed property shows as a button, and each press changes its value, which
            // OnSetRenderInfo treats as a request for a new random seed.
            configUI.SetPropertyControlType(PropertyNames.Seed, PropertyControlType.IncrementButton);

            if (CICC == "French")
            {
                configUI.SetPropertyControlValue(PropertyNames.Quantity, ControlInfoPropertyNames.DisplayName, "Nombre de lignes");
                configUI.SetPropertyControlValue(PropertyNames.Thickness, ControlInfoPropertyNames.DisplayName, "Epaisseur du trait (max.)");
                configUI.SetPropertyControlValue(PropertyNames.ThicknessR, ControlInfoPropertyNames.DisplayName, "Epaisseur du trait (min.; 0 pour fixe)");
                configUI.SetPropertyControlValue(PropertyNames.ColorMode, ControlInfoPropertyNames.DisplayName, "Mode Couleurs:");
                PropertyControlInfo ColorModeControl = configUI.FindControlForPropertyName(PropertyNames.ColorMode);
                ColorModeControl.SetValueDisplayName(ChoiceList.Primary, "Couleur Primaire");
                ColorModeControl.SetValueDisplayName(ChoiceList.Secondary, "Couleur Secondaire");
                ColorModeControl.SetValueDisplayName(ChoiceList.RandomPS, "Couleurs Primaire/Secondaire aléatoires");
                ColorModeControl.SetValueDisplayName(ChoiceList.RandomAll, "Couleurs aléatoires");
                ColorModeControl.SetValueDisplayName(ChoiceList.GradPrimR, "Couleurs Primaire en dégradé aléatoire");
                ColorModeControl.SetValueDisplayName(ChoiceList.GradSecoR, "Couleurs Secondaire en dégradé aléatoire");
                ColorModeControl.SetValueDisplayName(ChoiceList.GradBothR, "Couleurs Primaire/Secondaire en dégradé aléatoire");
                configUI.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.DisplayName, "Options:");
                configUI.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.Description, "Canal Alpha aléatoire (transparence)");
                configUI.SetPropertyControlValue(PropertyNames.Clamp, ControlInfoPropertyNames.Description, "Accrocher les lignes sur les bords");
                configUI.SetPropertyControlValue(PropertyNames.Continu, ControlInfoPropertyNames.Description, "Tracer les lignes en continu (attachées)");
                configUI.SetPropertyControlValue(PropertyNames.EndCaps, ControlInfoPropertyNames.DisplayName, "Choisir la forme des bouts de lignes");
                PropertyControlInfo CapsControl = configUI.FindControlForPropertyName(PropertyNames.EndCaps);
                CapsControl.SetValueDisplayName(CapsList.None, "Aucunr");
                CapsControl.SetValueDisplayName(CapsList.Round, "Rond");
                CapsControl.SetValueDisplayName(CapsList.Square, "Carré");
                CapsControl.SetValueDisplayName(CapsList.Triangle, "Triangle");
                configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.Description, "Anti-Aliasing");
                configUI.SetPropertyControlValue(PropertyNames.Curves, ControlInfoPropertyNames.Description, "Tracer des courbes");
                configUI.SetPropertyControlValue(PropertyNames.Seed, ControlInfoPropertyNames.ButtonText, "Regénérer");
            }
            else
            {
                configUI.SetPropertyControlValue(PropertyNames.Quantity, ControlInfoPropertyNames.DisplayName, "Quantity of lines");
                configUI.SetPropertyControlValue(PropertyNames.Thickness, ControlInfoPropertyNames.DisplayName, "Thickness of the lines (max.)");
                configUI.SetPropertyControlValue(PropertyNames.ThicknessR, ControlInfoPropertyNames.DisplayName, "Thickness of the lines (min.; 0 for fixed)");
                configUI.SetPropertyControlValue(PropertyNames.ColorMode, ControlInfoPropertyNames.DisplayName, "Color mode:");
                PropertyControlInfo ColorModeControl = configUI.FindControlForPropertyName(PropertyNames.ColorMode);
                ColorModeControl.SetValueDisplayName(ChoiceList.Primary, "Primary color");
                ColorModeControl.SetValueDisplayName(ChoiceList.Secondary, "Secondary color");
                ColorModeControl.SetValueDisplayName(ChoiceList.RandomPS, "Random Primary/Secondary colors");
                ColorModeControl.SetValueDisplayName(ChoiceList.RandomAll, "Random colors");
                ColorModeControl.SetValueDisplayName(ChoiceList.GradPrimR, "Random Primary color Gradient");
                ColorModeControl.SetValueDisplayName(ChoiceList.GradSecoR, "Random Secondary color Gradient");
                ColorModeControl.SetValueDisplayName(ChoiceList.GradBothR, "Random Primary/Secondary colors Gradient");
                configUI.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.DisplayName, "Options:");
                configUI.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.Description, "Random Alpha chanel");
                configUI.SetPropertyControlValue(PropertyNames.Clamp, ControlInfoPropertyNames.Description, "Clamp lines to the borders");
                configUI.SetPropertyControlValue(PropertyNames.Continu, ControlInfoPropertyNames.Description, "Continous (linked) lines");
                configUI.SetPropertyControlValue(PropertyNames.EndCaps, ControlInfoPropertyNames.DisplayName, "Select the ends of the lines");
                configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.Description, "Anti-Aliasing");
                configUI.SetPropertyControlValue(PropertyNames.Curves, ControlInfoPropertyNames.Description, "Draw curves");
                configUI.SetPropertyControlValue(PropertyNames.Seed, ControlInfoPropertyNames.ButtonText, "Reseed");
            }
            // The checkboxes get empty display names so they appear under the single "Options:"
            // heading set on the Alpha property.
            configUI.SetPropertyControlValue(PropertyNames.Clamp, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Continu, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Curves, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Quantity, ControlInfoPropertyNames.SliderLargeChange, 10);
            configUI.SetPropertyControlValue(PropertyNames.Quantity, ControlInfoPropertyNames.SliderSmallChange, 3);
            configUI.SetPropertyControlValue(PropertyNames.Quantity, ControlInfoPropertyNames.UpDownIncrement, 1);
            configUI.SetPropertyControlValue(PropertyNames.Thickness, ControlInfoPropertyNames.SliderLargeChange, 5);
            configUI.SetPropertyControlValue(PropertyNames.Thickness, ControlInfoPropertyNames.SliderSmallChange, 1);
            configUI.SetPropertyControlValue(PropertyNames.Thickness, ControlInfoPropertyNames.UpDownIncrement, 1);
            configUI.SetPropertyControlValue(PropertyNames.ThicknessR, ControlInfoPropertyNames.SliderLargeChange, 5);
            configUI.SetPropertyControlValue(PropertyNames.ThicknessR, ControlInfoPropertyNames.SliderSmallChange, 1);
            configUI.SetPropertyControlValue(PropertyNames.ThicknessR, ControlInfoPropertyNames.UpDownIncrement, 1);
            configUI.SetPropertyControlValue(PropertyNames.Seed, ControlInfoPropertyNames.DisplayName, "'");

            return configUI;
        }



        /// <summary>
        /// Runs before rendering with the latest token; the Seed value itself is not used as a
        /// random seed, a change in it only sets randgen to 0 so the next RenderRI call picks a new
        /// one.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Qt = newToken.GetProperty<Int32Property>(PropertyNames.Quantity).Value;
            Th = newToken.GetProperty<Int32Property>(PropertyNames.Thickness).Value;
            CM = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.ColorMode).Value;
            EC = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.EndCaps).Value;
            ThR = newToken.GetProperty<Int32Property>(PropertyNames.ThicknessR).Value;
            Cl = newToken.GetProperty<BooleanProperty>(PropertyNames.Clamp).Value;
            Cnx = newToken.GetProperty<BooleanProperty>(PropertyNames.Continu).Value;
            RA = newToken.GetProperty<BooleanProperty>(PropertyNames.Alpha).Value;
            AA = newToken.GetProperty<BooleanProperty>(PropertyNames.AntiA).Value;
            Cu = newToken.GetProperty<BooleanProperty>(PropertyNames.Curves).Value;
            // The property range 0 to 255 fits a byte without loss.
            seed = (byte)newToken.GetProperty<Int32Property>(PropertyNames.Seed).Value;
            if (seed != seed2)
            {
                randgen = 0;
            }
            seed2 = seed;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
            Init = false;
        }


        /// <summary>
        /// Renders only the slice rois[startIndex .. startIndex + length - 1], one rectangle at a
        /// time.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; i++)
            {
                Rectangle rect = rois[i];
                RenderRI(this.DstArgs.Surface, this.SrcArgs.Surface, rect);
            }
        }

        /// <summary>
        /// Draws one tile: picks or reuses the shared seed, regenerates every line's end points,
        /// width and colour from it, copies src to dst inside rect, then draws all lines clipped to
        /// rect.
        /// </summary>
        private unsafe void RenderRI(Surface dst, Surface src, Rectangle rect)
        {
            this.EnvironmentParameters.GetSelection(src.Bounds);
            // Lines are placed relative to the bounding box of the current selection and shifted
            // by its top-left corner later.
            Rectangle selection = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            int areaw, areah, areaOx, areaOy;
            areaw = selection.Right - selection.Left;
            areah = selection.Bottom - selection.Top;
            areaOx = selection.Left;
            areaOy = selection.Top;
            int Qt2 = Qt;
            // With curves on, the arrays hold twice as many entries; entry n + Qt stores the
            // second pair of points for the Bezier of entry n.
            if (Cu) Qt2 += Qt;


            // When randgen is 0, CompareExchange stores a fresh value only if no other thread has
            // done so first, and every thread then seeds Rand from the stored value; this is what
            // makes all tiles produce the same lines.
            if (!Init || randgen == 0)
            {
                Random randint = new Random();
                if (randgen == 0)
                {
                    Interlocked.CompareExchange(ref randgen, randint.Next(1 + Math.Abs(Thread.CurrentThread.GetHashCode() ^ (int)DateTime.Now.Ticks)), 0);
                }
                Rand = new Random(randgen);
                this.Init = false;
            }

            ColorBgra SPc = EnvironmentParameters.PrimaryColor;
            ColorBgra SSc = EnvironmentParameters.SecondaryColor;
            ColorBgra BuColor = SPc;

            int tht = Th;


            SolidBrush LBrush;
            Pen LPen;
            // Parallel arrays indexed by line number: start point, end point, width and colour;
            // the extra slot beyond Qt2 is not filled.
            int[] lx1 = new int[1 + Qt2], ly1 = new int[1 + Qt2], lx2 = new int[1 + Qt2], ly2 = new int[1 + Qt2], lth = new int[1 + Qt2];
            ColorBgra[] LCol = new ColorBgra[1 + Qt2];
            int x1, y1, x2, y2, n;

            int x02 = 0;
            int y02 = 0;
            int x22 = 0;
            int y22 = 0;

            int RX1, RY1, RX2, RY2;
            RX1 = 0;

            byte alpha;

            if (!Init)
            {

                alpha = BuColor.A;

                double hsvH = 0;
                double hsvS = 0;
                double hsvV = 0;
                ObnozoRGBtoHSV(BuColor.R, BuColor.G, BuColor.B, ref hsvH, ref hsvS, ref hsvV);

                for (n = 0; n < Qt2; n++)
                {
                    int rndside1 = 0;
                    int rndside2 = 0;

                    if (!Cl)
                    {
                        rndside1 = 0;
                    }
                    else
                    {
                        // NextDouble is below 1, so this gives a side from 1 to 4: 1 left, 2
                        // right, 3 top, 4 bottom, each Th pixels beyond the selection edge so the
                        // line reaches past the border.
                        rndside1 = (int)(1 + Rand.NextDouble() * 4);
                    }

                    // Side 0, used when clamping is off, places the point anywhere inside the
                    // selection.
                    if (rndside1 == 0)
                    {
                        x1 = (int)(Rand.NextDouble() * areaw);
                        y1 = (int)(Rand.NextDouble() * areah);
                    }
                    else if (rndside1 == 1)
                    {
                        x1 = -Th;
                        y1 = (int)(Rand.NextDouble() * areah);
                    }
                    else if (rndside1 == 2)
                    {
                        x1 = areaw + Th;
                        y1 = (int)(Rand.NextDouble() * areah);
                    }
                    else if (rndside1 == 3)
                    {
                        y1 = -Th;
                        x1 = (int)(Rand.NextDouble() * areaw);
                    }
                    else
                    {
                        y1 = areah + Th;
                        x1 = (int)(Rand.NextDouble() * areaw);
                    }

                    if (!Cl)
                    {
                        rndside2 = 0;
                    }
                    else
                    {
                        // Up to ten tries for a second side different from the first; if all ten
                        // match, both ends stay on the same side.
                        for (int i1 = 0; i1 < 10; i1++)
                        {
                            rndside2 = (int)(1 + Rand.NextDouble() * 4);
                            if (rndside2 != rndside1) break;
                        }
                    }

                    if (rndside2 == 0)
                    {
                        x2 = (int)(Rand.NextDouble() * areaw);
                        y2 = (int)(Rand.NextDouble() * areah);
                    }
                    else if (rndside2 == 1)
                    {
                        x2 = -Th;
                        y2 = (int)(Rand.NextDouble() * areah);
                    }
                    else if (rndside2 == 2)
                    {
                        x2 = areaw + Th;
                        y2 = (int)(Rand.NextDouble() * areah);
                    }
                    else if (rndside2 == 3)
                    {
                        y2 = -Th;
                        x2 = (int)(Rand.NextDouble() * areaw);
                    }
                    else
                    {
                        y2 = areah + Th;
                        x2 = (int)(Rand.NextDouble() * areaw);
                    }

                    // Shifts from selection-relative to image coordinates.
                    lx1[n] = x1 + areaOx;
                    lx2[n] = x2 + areaOx;
                    ly1[n] = y1 + areaOy;
                    ly2[n] = y2 + areaOy;
                    tht = Th;
                    // Picks a width between the two settings inclusive; for Th = 3 and ThR = 8
                    // this is 3 + Next(6), giving 3 to 8.
                    if (ThR > 0) tht = Math.Min(Th, ThR) + Rand.Next(Math.Abs(Th - ThR) + 1);
                    if (tht < 1) tht = 1;
                    lth[n] = tht;


                    // Mode 0 keeps the primary colour; the later branches replace it for the other
                    // modes.
                    BuColor = SPc;
                    if (CM == 1)
                    {
                        BuColor = SSc;
                    }
                    else if (CM == 2)
                    { // Random P/S
                        // Picks primary or secondary with about equal chance.
                        if (Rand.NextDouble() > 0.5)
                        {
                            BuColor = SPc;
                        }
                        else
                        {
                            BuColor = SSc;
                        }
                    }
                    else if (CM == 3)
                    {  // Random all
                        // Next(255) yields 0 to 254 for each channel; the alpha is the primary
                        // colour's alpha.
                        BuColor = ColorBgra.FromBgr((byte)Rand.Next(255), (byte)Rand.Next(255), (byte)Rand.Next(255));
                        BuColor.A = alpha;
                    }

                    else if (CM >= 4 && CM <= 6) //4(PrimR),5(SecoR),6(Both)
                    {
                        // Gradient modes keep the hue of the chosen base colour and pick a random
                        // saturation and value for it.
                        if (CM == 5) BuColor = SSc;
                        if (CM == 6)
                        {// Random P/S
                            if (Rand.NextDouble() > 0.5)
                            {
                                BuColor = SPc;
                            }
                            else
                            {
                                BuColor = SSc;
                            }
                        }
                        alpha = BuColor.A;

                        hsvH = 0;
                        hsvS = 0;
                        hsvV = 0;
                        ObnozoRGBtoHSV(BuColor.R, BuColor.G, BuColor.B, ref hsvH, ref hsvS, ref hsvV);
                        //RndSV
                        int rsv = Rand.Next(200);
                        // rsv from 0 to 199 walks one edge of the S/V square: for rsv = 40 the
                        // colour is fully saturated at 40 % value, for rsv = 150 it is full value
                        // at 50 % saturation.
                        if (rsv <= 100)
                        {
                            hsvS = 100;
                            hsvV = rsv;
                        }
                        else
                        {
                            hsvV = 100;
                            hsvS = rsv - 100;
                        }
                        // S and V are on 0..100 here and divided down to the 0..1 range
                        // ObnozoHSVtoRGB expects. A grey or black base colour has H =
                        // HSV_UNDEFINED and comes out grey.
                        BuColor = ObnozoHSVtoRGB(hsvH, hsvS / 100, hsvV / 100, alpha);


                    }
                    // Replaces the alpha of any mode with a random 0 to 254.
                    if (RA == true) BuColor.A = (byte)Rand.Next(255);
                    LCol[n] = BuColor;

                }
                Init = false;
            }



            //Draw Image

            for (RY2 = rect.Top; RY2 < rect.Bottom; RY2++)
            {
                // Copies the source pixels of this tile first, so lines are drawn over the
                // original image.
                for (RX1 = rect.Left; RX1 < rect.Right; RX1++)
                {
                    dst[RX1, RY2] = src[RX1, RY2];
                }
            }

            // GDI+ drawing surface over dst; the graphics object and its wrapper are disposed
            // after the last line.
            RenderArgs ra = new RenderArgs(dst);
            Graphics g1 = ra.Graphics;
            if (AA)
            {
                g1.SmoothingMode = SmoothingMode.AntiAlias;
            }
            else
            {
                g1.SmoothingMode = SmoothingMode.None;
            }
            // Clipping to the tile keeps each call from drawing outside its own rectangle, while
            // lines crossing several tiles still join up because every tile draws the same full
            // set.
            g1.SetClip(rect);
            // Draws Qt items; with curves on, the second half of the arrays supplies their extra
            // points.
            Qt2 = Qt;

            RY2 = 0;
            for (RX2 = 0; RX2 < Qt2; RX2++)
            {
                x1 = lx1[RX2]; y1 = ly1[RX2]; x2 = lx2[RX2]; y2 = ly2[RX2];
                if (Cu)
                {
                    // For curves, entry RX2 + Qt gives the third point and the end point of the
                    // Bezier.
                    x02 = lx1[RX2 + Qt]; y02 = ly1[RX2 + Qt]; x22 = lx2[RX2 + Qt]; y22 = ly2[RX2 + Qt];
                }
                // Continuous mode starts each item where the previous one ended: the previous
                // curve's end point lives at RX2 + Qt - 1, the previous line's at RX2 - 1.
                if (RX2 > 0 && Cnx == true)
                {
                    if (Cu)
                    {
                        x1 = lx2[RX2 + Qt - 1]; y1 = ly2[RX2 + Qt - 1];
                    }
                    else
                    {
                        x1 = lx2[RX2 - 1]; y1 = ly2[RX2 - 1];
                    }
                }

                // A new brush and pen per line carry that line's colour and width; both are
                // disposed at the end of the iteration.
                LBrush = new SolidBrush(Color.FromArgb((int)LCol[RX2].A, (int)LCol[RX2].R, (int)LCol[RX2].G, (int)LCol[RX2].B));

                LPen = new Pen(LBrush, lth[RX2]);
                // EC 0 leaves the pen's default caps.
                if (EC > 0)
                {
                    if (EC == 1)
                    {
                        LPen.StartCap = LineCap.Round;
                        LPen.EndCap = LineCap.Round;
                    }

                    if (EC == 2)
                    {
                        LPen.StartCap = LineCap.Triangle;
                        LPen.EndCap = LineCap.Triangle;
                    }

                    if (EC == 3)
                    {
                        LPen.StartCap = LineCap.Square;
                        LPen.EndCap = LineCap.Square;
                    }

                }

                // DrawBezier takes start, first control, second control and end, so (x2, y2) and
                // (x02, y02) bend the curve and (x22, y22) is where it ends.
                if (Cu) g1.DrawBezier(LPen, (float)x1, (float)y1, (float)x2, (float)y2, (float)x02, (float)y02, (float)x22, (float)y22);
                else
                    g1.DrawLine(LPen, x1, y1, x2, y2);
                LPen.Dispose();
                LBrush.Dispose();


            }//EndFor
            g1.Dispose();
            ra.Dispose();
        }
        #region RGB HSL conversion


        /// <summary>
        /// Wraps an angle into 0 to 360: 370 becomes 370 - 360 = 10, and -30 becomes 330; a value
        /// below -360 would stay negative.
        /// </summary>
        public double AngleConstrain(double MyAngle)
        {
            if (MyAngle >= 360)
                MyAngle = MyAngle - ((Math.Floor(MyAngle / 360)) * 360);
            if (MyAngle < 0)
                MyAngle = MyAngle + 360;
            return MyAngle;
        }

        /// <summary>
        /// Converts hue in degrees with S and V in 0 to 1 into a colour with the given alpha; for H
        /// = 0, S = 0.5, V = 1 it computes p = 0.5, t = 0.5 and returns red 255 with green and blue
        /// 127.
        /// </summary>
        public ColorBgra ObnozoHSVtoRGB(double H, double S, double V, byte A)
        {
            byte gr;
            // Zero saturation or an undefined hue yields grey, V scaled to 0 to 255 on all three
            // channels.
            if ((S == 0) || (H == HSV_UNDEFINED))
            {
                gr = (byte)((int)(V * 255));
                return ColorBgra.FromBgra(gr, gr, gr, A);
            }
            if (H >= 360) H = AngleConstrain(H);
            double r = V;
            double g = V;
            double b = V;
            double f, p, q, t;
            int i;

            // i is the 60-degree sector of the hue wheel and f the fraction within it; p, q and t
            // are the falling and rising channel levels for that sector.
            i = (int)Math.Floor(H / 60);
            f = (H / 60) - i;
            p = V * ((1) - S);
            q = V * ((1) - (f * S));
            t = V * ((1) - ((1 - f) * S));
            if (i == 0)
            {
                r = V;
                g = t;
                b = p;
            }
            else if (i == 1)
            {
                r = q;
                g = V;
                b = p;
            }
            else if (i == 2)
            {
                r = p;
                g = V;
                b = t;
            }
            else if (i == 3)
            {
                r = p;
                g = q;
                b = V;
            }
            else if (i == 4)
            {
                r = t;
                g = p;
                b = V;
            }
            else if (i == 5)
            {
                r = V;
                g = p;
                b = q;
            }

            // Channels are truncated, not rounded, when scaled to 0 to 255.
            int nr = (int)(r * 255);
            int ng = (int)(g * 255);
            int nb = (int)(b * 255);
            return ColorBgra.FromBgra((byte)nb, (byte)ng, (byte)nr, A);

        }


        /// <summary>
        /// Converts 0 to 255 channels into hue in degrees from 0 to under 360, with saturation and
        /// value from 0 to 1, written through the ref parameters.
        /// </summary>
        public void ObnozoRGBtoHSV(int R, int G, int B, ref double outH, ref double outS, ref double outV)
        {
            double r = R / 255.0;
            double g = G / 255.0;
            double b = B / 255.0;
            double h, s, v, mx, mn, cr;

            mx = ObnozoMax3(r, g, b);
            mn = ObnozoMin3(r, g, b);

            cr = mx - mn;
            v = mx;
            // Black has no hue or saturation, so H is set to HSV_UNDEFINED.
            if (mx == 0)
            {
                h = HSV_UNDEFINED;
                s = 0;
                outH = h;
                outS = s;
                outV = v;
            }
            else
            {
                s = cr / mx;
                outS = s;
                outV = v;
                // Equal channels mean a grey with zero saturation and no defined hue.
                if (mx == mn)
                {
                    h = HSV_UNDEFINED;
                    outH = h;
                }
                else
                {
                    // The hue depends on which channel is largest; pure red (1, 0, 0) gives (0 -
                    // 0) / 1 * 60 = 0, and a negative result such as for magenta is wrapped by
                    // adding 360.
                    if (r == mx) h = ((g - b) / cr) * 60;
                    else if (g == mx) h = (2 + ((b - r) / cr)) * 60;
                    else h = (4 + ((r - g) / cr)) * 60;
                    if (h < 0) h = h + 360;
                    outH = h;
                }
            }

        }

        /// <summary>
        /// Returns the largest of three values; on ties it returns the later argument, which has
        /// the same value.
        /// </summary>
        public double ObnozoMax3(double x, double y, double z)
        {
            if (x > y)
            {
                if (x > z)
                    return x;
                else
                    return z;
            }
            else if (y > z)
                return y;
            else
                return z;
        }

        /// <summary>
        /// Returns the smallest of three values, with ties resolved like ObnozoMax3.
        /// </summary>
        public double ObnozoMin3(double x, double y, double z)
        {
            if (x < y)
            {
                if (x < z)
                    return x;
                else
                    return z;
            }
            else if ((y < z))
                return y;
            else
                return z;
        }

        #endregion

    }
}

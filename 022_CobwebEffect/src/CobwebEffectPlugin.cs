/*
 * Renders a cobweb-like effect as short streaks grown from random points of the source, blended
 * onto a chosen background. OnSetRenderInfo copies the token's values into fields, allocates
 * destSurface on first use and calls Render once for the bounding box of the selection. OnRender
 * then only copies the requested rectangles out of that finished surface, so OnSetRenderInfo must
 * run before any OnRender call. Render fills the background, then for each random point reads a
 * 3x3 tone neighbourhood, derives a direction, length and colour, and calls MyLine2Dest once per
 * direction. MyLine2Dest reads and writes destSurface as it goes, so each streak blends over the
 * ones drawn before it.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;
using Cobweb.Properties;

namespace CobwebEffect
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Cobweb")]
    public class CobwebEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Cobweb";
            }
        }

        /// <summary>
        /// Background choices, applied by the first switch in Render to the selection rectangle of
        /// the output surface before any streak is drawn.
        /// </summary>
        public enum Back
        {
            BSource,
            BTrans,
            BPrimCol,
            BBlack,
            BGrey,
            BltGrey,
            BWhite,
            BSecoCol
        }
        /// <summary>
        /// Field initialisers are only starting values; OnSetRenderInfo overwrites every one of
        /// these settings from the token before Render runs.
        /// </summary>
        Back backtype = Back.BBlack;
        /// <summary>
        /// Point density: Render seeds repCount * width * height / 100 points, e.g. 2 on a 200x100
        /// selection gives 400 points.
        /// </summary>
        double repCount = 2;
        /// <summary>
        /// How Render turns a point's neighbourhood into a streak length: gradient strength,
        /// average tone, or a constant.
        /// </summary>
        public enum Ltype
        {
            Ltonegrad,
            Lavelight,
            Lfixed
        }
        Ltype lengthType;
        /// <summary>
        /// Scales the length in every Ltype mode; 0 makes every streak zero length, so nothing is
        /// drawn.
        /// </summary>
        double lengthmult = 2;
        /// <summary>
        /// When set, Render inverts both the length source and the tone tested against
        /// startbrightness.
        /// </summary>
        bool dprior;
        /// <summary>
        /// Foreground choices; the switch in Render turns each into the nB/nG/nR/nA stroke colour,
        /// some of them scaled from the centre source pixel.
        /// </summary>
        public enum Fore
        {
            Finvsrc,
            FSource,
            Fltsrc,
            FVltsrc,
            Fdksrc,
            FVdksrc,
            FsrcGreys,
            FPrimCol,
            FBlack,
            FGrey,
            FWhite,
            FSecoCol,
            FTrans
        }
        Fore foretype = Fore.FSource;
        /// <summary>
        /// In degrees, from -90 to 90; Render converts it to radians and adds it to every streak
        /// angle.
        /// </summary>
        double angoffset = 0;
        /// <summary>
        /// Angle filter: Noright drops points whose angle lies on a horizontal or vertical,
        /// Justright snaps angles to one of them, Allang leaves them as they are.
        /// </summary>
        public enum VandH
        {
            Noright,
            Allang,
            Justright
        }
        VandH vandh;
        /// <summary>
        /// Count of evenly spaced streaks per point (1 to 20); the point's length is shared among
        /// them.
        /// </summary>
        int dirNum = 2;
        /// <summary>
        /// Threshold on the centre pixel's tone sum (0 to 765); points below it draw nothing.
        /// </summary>
        int startbrightness;
        /// <summary>
        /// From 0 to 1; MyLine2Dest uses 1 - blurAmount to set how fast a streak fades along its
        /// length.
        /// </summary>
        double blurAmount;
        /// <summary>
        /// Reseed counter, mixed into the random seed so each press of the button gives a new
        /// pattern.
        /// </summary>
        byte randomSeed;


        public static Image StaticIcon
        {
            get
            {
                return Cobweb.Properties.Resources.EffectIcon;
            }

        }
        /// <summary>
        /// Holds the full rendered result between OnSetRenderInfo and OnRender; it is allocated
        /// once at the destination size, reused on later renders and disposed in OnDispose.
        /// </summary>
        private Surface destSurface;


        /// <summary>
        /// Being ThreadStatic, each thread has its own copy; Render assigns it before drawing, so
        /// it is always seeded on the thread that uses it.
        /// </summary>
        [ThreadStatic]
        private static Random RandomNumber;
        /// <summary>
        /// Set once per instance, so two instances with identical settings still get different
        /// patterns, while one instance repeats the same pattern for the same settings.
        /// </summary>
        private int instanceSeed;
        public CobwebEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Artistic, EffectFlags.Configurable)
        {
            // The cast to int keeps only the low 32 bits of the tick count, which is all the seed
            // needs.
            this.instanceSeed = (int)DateTime.Now.Ticks;
        }
        /// <summary>
        /// Keys shared by OnCreatePropertyCollection, OnCreateConfigUI and OnSetRenderInfo; a
        /// property must be created under the same key it is later read by.
        /// </summary>
        public enum PropertyNames
        {
            Back,
            Fore,
            Reps,
            Lmult,
            Ltype,
            Dpriority,
            AngOff,
            VandH,
            DirNum,
            StartTone,
            BTrat,
            ReSeed
        }
        /// <summary>
        /// Releases the shared output surface only on explicit disposal, then lets the base class
        /// clean up.
        /// </summary>
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                if (destSurface != null)
                {
                    destSurface.Dispose();
                    destSurface = null;
                }
            }

            base.OnDispose(disposing);
        }


        /// <summary>
        /// Declares each setting with its default and range; the ranges bound the values Render
        /// gets, e.g. DirNum is never 0, so the division by dirNum in Render is always defined.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            props.Add(StaticListChoiceProperty.CreateForEnum<Back>(PropertyNames.Back, Back.BSource, false));
            props.Add(StaticListChoiceProperty.CreateForEnum<Fore>(PropertyNames.Fore, Fore.Finvsrc, false));
            props.Add(new DoubleProperty(PropertyNames.Reps, 2.0, 0.0, 20.0));
            props.Add(new DoubleProperty(PropertyNames.Lmult, 2.0, 0.0, 20.0));
            props.Add(StaticListChoiceProperty.CreateForEnum<Ltype>(PropertyNames.Ltype, Ltype.Ltonegrad, false));
            props.Add(new BooleanProperty(PropertyNames.Dpriority, false));
            props.Add(new DoubleProperty(PropertyNames.AngOff, 0.0, -90, 90));
            props.Add(StaticListChoiceProperty.CreateForEnum<VandH>(PropertyNames.VandH, VandH.Noright, false));
            props.Add(new Int32Property(PropertyNames.DirNum, 2, 1, 20));
            props.Add(new Int32Property(PropertyNames.StartTone, 0, 0, 765));
            props.Add(new DoubleProperty(PropertyNames.BTrat, 0.0, 0.0, 1.0));
            // Limited to 0..255 so the later cast to byte in OnSetRenderInfo keeps the whole
            // value.
            props.Add(new Int32Property(PropertyNames.ReSeed, 0, 0, 255));

            return new PropertyCollection(props);
        }

        /// <summary>
        /// Only labels controls and list entries; it does not change any value or range declared in
        /// OnCreatePropertyCollection.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Back, ControlInfoPropertyNames.DisplayName, "Background colour");
            PropertyControlInfo BackConfig = configUI.FindControlForPropertyName(PropertyNames.Back);
            BackConfig.SetValueDisplayName(Back.BSource, "Source image");
            BackConfig.SetValueDisplayName(Back.BPrimCol, "Primary Color");
            BackConfig.SetValueDisplayName(Back.BBlack, "Black");
            BackConfig.SetValueDisplayName(Back.BGrey, "Mid-Grey");
            BackConfig.SetValueDisplayName(Back.BltGrey, "Light-Grey");
            BackConfig.SetValueDisplayName(Back.BWhite, "White"); 
            BackConfig.SetValueDisplayName(Back.BSecoCol, "Secondary Color");
            BackConfig.SetValueDisplayName(Back.BTrans, "Transparent");

            configUI.SetPropertyControlValue(PropertyNames.Fore, ControlInfoPropertyNames.DisplayName, "Foreground colour");
            PropertyControlInfo ForeConfig = configUI.FindControlForPropertyName(PropertyNames.Fore);
            ForeConfig.SetValueDisplayName(Fore.Finvsrc, "Inverted source image");
            ForeConfig.SetValueDisplayName(Fore.Fltsrc, "Light source image");
            ForeConfig.SetValueDisplayName(Fore.FVltsrc, "Very light source image");
            ForeConfig.SetValueDisplayName(Fore.Fdksrc, "Dark source image");
            ForeConfig.SetValueDisplayName(Fore.FVdksrc, "Very dark source image");
            ForeConfig.SetValueDisplayName(Fore.FSource, "Source image");
            ForeConfig.SetValueDisplayName(Fore.FTrans, "Transparent");
            ForeConfig.SetValueDisplayName(Fore.FPrimCol, "Primary Color");
            ForeConfig.SetValueDisplayName(Fore.FSecoCol, "Secondary Color");
            ForeConfig.SetValueDisplayName(Fore.FBlack, "Black");
            ForeConfig.SetValueDisplayName(Fore.FWhite, "White");
            ForeConfig.SetValueDisplayName(Fore.FGrey, "Mid-Grey");
            ForeConfig.SetValueDisplayName(Fore.FsrcGreys, "Greys from source image");

            // With an empty display name, the description becomes the checkbox's own caption.
            configUI.SetPropertyControlValue(PropertyNames.Dpriority, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Dpriority, ControlInfoPropertyNames.Description, "Invert length");


            configUI.SetPropertyControlValue(PropertyNames.Reps, ControlInfoPropertyNames.DisplayName, "Repetitions:      big reps & big length = slow!");
            configUI.SetPropertyControlValue(PropertyNames.Lmult, ControlInfoPropertyNames.DisplayName, "Length multiplier");
            configUI.SetPropertyControlValue(PropertyNames.AngOff, ControlInfoPropertyNames.DisplayName, "Angular offset");
            configUI.SetPropertyControlValue(PropertyNames.AngOff, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.AngOff, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.AngOff, ControlInfoPropertyNames.UpDownIncrement, 0.01);


            // The empty label leaves the three radio choices to speak for themselves.
            configUI.SetPropertyControlValue(PropertyNames.VandH, ControlInfoPropertyNames.DisplayName, string.Empty);
            PropertyControlInfo VandHConfig = configUI.FindControlForPropertyName(PropertyNames.VandH);            
            VandHConfig.SetValueDisplayName(VandH.Allang, "All angles");
            VandHConfig.SetValueDisplayName(VandH.Noright, "All angles but no verticals or horizontals");
            VandHConfig.SetValueDisplayName(VandH.Justright, "Only verticals and horizontals");
            

            configUI.SetPropertyControlValue(PropertyNames.DirNum, ControlInfoPropertyNames.DisplayName, "Number of Directions ( make stars!)");
            configUI.SetPropertyControlValue(PropertyNames.Ltype, ControlInfoPropertyNames.DisplayName, "Length from this value");
            PropertyControlInfo LtypeConfig = configUI.FindControlForPropertyName(PropertyNames.Ltype);
            LtypeConfig.SetValueDisplayName(Ltype.Ltonegrad, "Tone gradient" );
            LtypeConfig.SetValueDisplayName(Ltype.Lavelight, "Average tone of 9 pixels");
            LtypeConfig.SetValueDisplayName(Ltype.Lfixed, "Fixed length - ( from slider )");
            configUI.SetPropertyControlValue(PropertyNames.StartTone, ControlInfoPropertyNames.DisplayName, "Start above this tone (reverses if 'Dark lines longer')");
            configUI.SetPropertyControlValue(PropertyNames.BTrat, ControlInfoPropertyNames.DisplayName, "Blur......................................................................Trail");
            configUI.SetPropertyControlValue(PropertyNames.BTrat, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.BTrat, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.BTrat, ControlInfoPropertyNames.UpDownIncrement, 0.01);



            configUI.SetPropertyControlValue(PropertyNames.ReSeed, ControlInfoPropertyNames.DisplayName, string.Empty);
            // Shown as a button; each press raises the integer by one, which changes the seed
            // Render builds.
            configUI.SetPropertyControlType(PropertyNames.ReSeed, PropertyControlType.IncrementButton);
            configUI.SetPropertyControlValue(PropertyNames.ReSeed, ControlInfoPropertyNames.ButtonText, "Reseed");

            return configUI;
        }

        /// <summary>
        /// Runs whenever settings change: reads every property, then renders the whole effect at
        /// once into destSurface, before OnRender is asked for any pixels.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            backtype = (Back)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Back).Value;
            foretype = (Fore)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Fore).Value;
            dprior = newToken.GetProperty<BooleanProperty>(PropertyNames.Dpriority).Value;
            repCount = newToken.GetProperty<DoubleProperty>(PropertyNames.Reps).Value;
            lengthmult = newToken.GetProperty<DoubleProperty>(PropertyNames.Lmult).Value;
            angoffset = newToken.GetProperty<DoubleProperty>(PropertyNames.AngOff).Value;
            vandh = (VandH)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.VandH).Value;
            dirNum = newToken.GetProperty<Int32Property>(PropertyNames.DirNum).Value;
            lengthType = (Ltype)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Ltype).Value;
            startbrightness = newToken.GetProperty<Int32Property>(PropertyNames.StartTone).Value;
            blurAmount = newToken.GetProperty<DoubleProperty>(PropertyNames.BTrat).Value;
            // The Int32Property range 0..255 makes the cast to byte lossless.
            randomSeed = (byte)(newToken.GetProperty<Int32Property>(PropertyNames.ReSeed).Value);

            // Allocated only on the first call and sized to the destination surface; later calls
            // draw over the same buffer.
            if (this.destSurface == null)
            {
                this.destSurface = new Surface(dstArgs.Surface.Width, dstArgs.Surface.Height);
            }

            // Render works on the bounding box of the selection, so a non-rectangular selection is
            // drawn over its whole enclosing rectangle.
            Rectangle selection = this.EnvironmentParameters.GetSelection(srcArgs.Surface.Bounds).GetBoundsInt();

            // The entire result is produced here in one pass on the calling thread; OnRender only
            // copies from it.
            Render(this.destSurface, srcArgs.Surface, selection);
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "Cobweb" + "                             July 2014     Sample Author" ;
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Copies the precomputed pixels for the requested regions; no drawing happens here, so the
        /// output is whatever the last OnSetRenderInfo left in destSurface.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;

            DstArgs.Surface.CopySurface(this.destSurface, rois, startIndex, length);
        }

        /// <summary>
        /// Draws one streak of L one-pixel steps from (Rx, Ry) along Angle (radians,
        /// counter-clockwise on screen), blending the stroke colour into the 2x2 block under each
        /// sub-pixel position with a weight that fades along the streak.
        /// </summary>
        void MyLine2Dest(Surface dest, Surface src, Rectangle rect, int L, double Angle, double Rx, double Ry, int nB, int nG, int nR, int nA)
        {
            ColorBgra tempIn = src.GetPointUnchecked((int)Rx, (int)Ry);
            double iRx = Rx;
            double iRy = Ry;
            double OBlur = 1.0 - blurAmount;

            for (int i = 0; i < L; ++i)
            {
                // Stroke weight at step i. With blur 0 and L = 4 it runs 1, 0.75, 0.5, 0.25; with
                // blur 0.5 it runs 1, 0.875, 0.75, 0.625; with blur 1 it stays 1 for the whole
                // length.
                double f = (double)(L - i * OBlur) / L;
                // Weight left to the existing pixel, so the two weights always sum to 1.
                double x = 1.0 - f;
                double X = (double)(L - i) / (double)L;
                double dx = Math.Cos(Angle);
                // Negated because image y grows downward, so a positive angle moves up on screen.
                double dy = -Math.Sin(Angle);
                double x1 = iRx + dx;
                double y1 = iRy + dy;

                int ix1 = (int)x1;
                int ix1p1 = ix1 + 1;
                int iy1 = (int)y1;
                int iy1p1 = iy1 + 1;

                // The whole 2x2 block must lie inside rect with a margin of a pixel. Because the
                // position is advanced only inside this block, once a step falls outside it no
                // later step moves, and the rest of the streak draws nothing.
                if (ix1 > rect.Left + 1 && ix1p1 < rect.Right - 1 &&
                    iy1 > rect.Top + 1 && iy1p1 < rect.Bottom - 1)
                {
                    // Each neighbour's colour is first composited over the stroke colour by its
                    // own alpha: an opaque pixel keeps its colour, a fully transparent one takes
                    // the stroke colour, so streaks over transparency get a usable base.
                    ColorBgra tempa = dest.GetPointUnchecked(ix1, iy1);
                    int tB = tempa.B;
                    int tG = tempa.G;
                    int tR = tempa.R;
                    int tA = tempa.A;
                    double tTA = tA / 255.0;
                    double tY = 1.0 - tTA;
                    tB = (int)(tB * tTA + nB * tY);
                    tG = (int)(tG * tTA + nG * tY);
                    tR = (int)(tR * tTA + nR * tY);

                    ColorBgra tempb = dest.GetPointUnchecked(ix1p1, iy1);
                    int tB1 = tempb.B;
                    int tG1 = tempb.G;
                    int tR1 = tempb.R;
                    int tA1 = tempb.A;
                    double tTA1 = tA1 / 255.0;
                    double tY1 = 1.0 - tTA1;
                    tB1 = (int)(tB1 * tTA1 + nB * tY1);
                    tG1 = (int)(tG1 * tTA1 + nG * tY1);
                    tR1 = (int)(tR1 * tTA1 + nR * tY1);

                    ColorBgra tempc = dest.GetPointUnchecked(ix1, iy1p1);
                    int tB2 = tempc.B;
                    int tG2 = tempc.G;
                    int tR2 = tempc.R;
                    int tA2 = tempc.A;
                    double tTA2 = tA2 / 255.0;
                    double tY2 = 1.0 - tTA2;
                    tB2 = (int)(tB2 * tTA2 + nB * tY2);
                    tG2 = (int)(tG2 * tTA2 + nG * tY2);
                    tR2 = (int)(tR2 * tTA2 + nR * tY2);

                    ColorBgra tempd = dest.GetPointUnchecked(ix1p1, iy1p1);
                    int tB3 = tempd.B;
                    int tG3 = tempd.G;
                    int tR3 = tempd.R;
                    int tA3 = tempd.A;
                    double tTA3 = tA3 / 255.0;
                    double tY3 = 1.0 - tTA3;
                    tB3 = (int)(tB3 * tTA3 + nB * tY3);
                    tG3 = (int)(tG3 * tTA3 + nG * tY3);
                    tR3 = (int)(tR3 * tTA3 + nR * tY3);

                    // Fractional part of the position, used as bilinear weights to spread the
                    // stroke over the four pixels.
                    double DRx = x1 - ix1;
                    double DRy = y1 - iy1;
                    double XRx = 1.0 - DRx;
                    double XRy = 1.0 - DRy;

                    // Mixes stroke and existing colour by f, then keeps that mix only in
                    // proportion XRx * XRy, the top-left pixel's bilinear share; the rest stays
                    // the existing colour. With DRx 0.25 and DRy 0.5 the share is 0.75 * 0.5 =
                    // 0.375.
                    double tnB = nB * f + tB * x;
                    double tnB2 = tnB * XRx + tB * DRx;
                    double tnB3 = tnB2 * XRy + tB * DRy;
                    int inB = (int)(tnB3);
                    double tnG = nG * f + tG * x;
                    double tnG2 = tnG * XRx + tG * DRx;
                    double tnG3 = tnG2 * XRy + tG * DRy;
                    int inG = (int)(tnG3);
                    double tnR = nR * f + tR * x;
                    double tnR2 = tnR * XRx + tR * DRx;
                    double tnR3 = tnR2 * XRy + tR * DRy;
                    int inR = (int)(tnR3);
                    double tnA = nA * f + tA * x;
                    double tnA2 = tnA * XRx + tA * DRx;
                    double tnA3 = tnA2 * XRy + tA * DRy;
                    int inA = (int)(tnA3);

                    // Clamping is needed because some foreground modes scale source channels by up
                    // to 1.75, e.g. 200 becomes 350.
                    ColorBgra tempa1 = ColorBgra.FromBgra(Int32Util.ClampToByte(inB), Int32Util.ClampToByte(inG), Int32Util.ClampToByte(inR), Int32Util.ClampToByte(inA));
                    dest[ix1, iy1] = tempa1;

                    // Same blend for the top-right pixel, whose share is DRx * XRy; the four
                    // shares always sum to 1.
                    double tnnB = nB * f + tB1 * x;
                    double tnnB2 = tnnB * DRx + tB1 * XRx;
                    double tnnB3 = tnnB2 * XRy + tB1 * DRy;
                    int innB = (int)(tnnB3);
                    double tnnG = nG * f + tG1 * x;
                    double tnnG2 = tnnG * DRx + tG1 * XRx;
                    double tnnG3 = tnnG2 * XRy + tG1 * DRy;
                    int innG = (int)(tnnG3);
                    double tnnR = nR * f + tR1 * x;
                    double tnnR2 = tnnR * DRx + tR1 * XRx;
                    double tnnR3 = tnnR2 * XRy + tR1 * DRy;
                    int innR = (int)(tnnR3);
                    double tnnA = nA * f + tA1 * x;
                    double tnnA2 = tnnA * DRx + tA1 * XRx;
                    double tnnA3 = tnnA2 * XRy + tA1 * DRy;
                    int innA = (int)(tnnA3);

                    ColorBgra tempa2 = ColorBgra.FromBgra(Int32Util.ClampToByte(innB), Int32Util.ClampToByte(innG), Int32Util.ClampToByte(innR), Int32Util.ClampToByte(innA));
                    dest[ix1p1, iy1] = tempa2;

                    // Bottom-left pixel, share XRx * DRy.
                    double tnnnB = nB * f + tB2 * x;
                    double tnnnB2 = tnnnB * XRx + tB2 * DRx;
                    double tnnnB3 = tnnnB2 * DRy + tB2 * XRy;
                    int innnB = (int)(tnnnB3);
                    double tnnnG = nG * f + tG2 * x;
                    double tnnnG2 = tnnnG * XRx + tG2 * DRx;
                    double tnnnG3 = tnnnG2 * DRy + tG2 * XRy;
                    int innnG = (int)(tnnnG3);
                    double tnnnR = nR * f + tR2 * x;
                    double tnnnR2 = tnnnR * XRx + tR2 * DRx;
                    double tnnnR3 = tnnnR2 * DRy + tR2 * XRy;
                    int innnR = (int)(tnnnR3);
                    double tnnnA = nA * f + tA2 * x;
                    double tnnnA2 = tnnnA * XRx + tA2 * DRx;
                    double tnnnA3 = tnnnA2 * DRy + tA2 * XRy;
                    int innnA = (int)(tnnnA3);

                    ColorBgra tempa3 = ColorBgra.FromBgra(Int32Util.ClampToByte(innnB), Int32Util.ClampToByte(innnG), Int32Util.ClampToByte(innnR), Int32Util.ClampToByte(innnA));
                    dest[ix1, iy1p1] = tempa3;

                    // Bottom-right pixel, share DRx * DRy.
                    double tnnnnB = nB * f + tB3 * x;
                    double tnnnnB2 = tnnnnB * DRx + tB3 * XRx;
                    double tnnnnB3 = tnnnnB2 * DRy + tB3 * XRy;
                    int innnnB = (int)(tnnnnB3);
                    double tnnnnG = nG * f + tG3 * x;
                    double tnnnnG2 = tnnnnG * DRx + tG3 * XRx;
                    double tnnnnG3 = tnnnnG2 * DRy + tG3 * XRy;
                    int innnnG = (int)(tnnnnG3);
                    double tnnnnR = nR * f + tR3 * x;
                    double tnnnnR2 = tnnnnR * DRx + tR3 * XRx;
                    double tnnnnR3 = tnnnnR2 * DRy + tR3 * XRy;
                    int innnnR = (int)(tnnnnR3);
                    double tnnnnA = nA * f + tA3 * x;
                    double tnnnnA2 = tnnnnA * DRx + tA3 * XRx;
                    double tnnnnA3 = tnnnnA2 * DRy + tA3 * XRy;
                    int innnnA = (int)(tnnnnA3);
                    ColorBgra tempa4 = ColorBgra.FromBgra(Int32Util.ClampToByte(innnnB), Int32Util.ClampToByte(innnnG), Int32Util.ClampToByte(innnnR), Int32Util.ClampToByte(innnnA));
                    dest[ix1p1, iy1p1] = tempa4;

                    // Advances one unit along the direction only after a drawn step.
                    iRx = x1;
                    iRy = y1;
                }
            }
        }
        /// <summary>
        /// Builds the effect inside rect of dest: fills the background, then seeds random points
        /// and draws their streaks in sequence, each reading the pixels left by earlier ones.
        /// </summary>
        void Render(Surface dest, Surface src, Rectangle rect)
        {
            // The seed mixes the instance seed, the Reseed counter in bits 16 and up, and the rect
            // position, so equal settings on the same instance and selection reproduce the same
            // pattern.
            RandomNumber = new Random(this.instanceSeed ^ ((int)this.randomSeed << 16) ^ (rect.X << 8) ^ (rect.Y));
            int sides = rect.Bottom - rect.Top;
            int width = rect.Right - rect.Left;
            // Point count, e.g. 2 reps over 200x100 gives 400 points; the product truncates toward
            // zero.
            int j = (int)(repCount * width * sides / 100);
            // Random.Next throws when its lower bound exceeds its upper bound, which a selection 1
            // pixel wide or tall would cause below; such selections get only the background.
            if (width < 2 || sides < 2)
            {
                j = 0;
            }
            double M_PI = 3.14159265358979323846;
            // Minimum alpha of the centre pixel for a point to draw.
            int jgra = 128;
            // Overwritten for every point by the foreground switch, which handles all Fore values.
            int nB = 0, nG = 0, nR = 0, nA = 255;
            int B;

            ColorBgra pixtemp, pixtemp1, pixtemp2, pixtemp3, pixtemp4, pixtemp5, pixtemp6, pixtemp7, pixtemp8;


            ColorBgra PrimarytCol = this.EnvironmentParameters.PrimaryColor;
            ColorBgra SecondarytCol = this.EnvironmentParameters.SecondaryColor;
            ColorBgra tblack = ColorBgra.Black;
            ColorBgra twhite = ColorBgra.White;
            ColorBgra tgray = ColorBgra.Gray;
            ColorBgra tLigray = ColorBgra.LightGray;
            
            // Only rect is filled; pixels of dest outside it are not touched here.
            switch (backtype)
            {
                case Back.BSource:
                    dest.CopySurface(src, rect.Location, rect);
                    break;
                case Back.BTrans:
                    ColorBgra tTrans = ColorBgra.Transparent;
                    dest.Clear(rect, tTrans);
                    break;
                case Back.BPrimCol:
                    dest.Clear(rect, PrimarytCol);
                    break;
                case Back.BSecoCol:
                    dest.Clear(rect, SecondarytCol);
                    break;
                case Back.BBlack:
                    dest.Clear(rect, tblack);
                    break;
                case Back.BGrey:
                    dest.Clear(rect, tgray);
                    break;
                case Back.BltGrey:
                    dest.Clear(rect, tLigray);
                    break;
                case Back.BWhite:
                    dest.Clear(rect, twhite);
                    break;


            }

            // Next excludes its upper bound, so each point lies in Left+1..Right-2 and
            // Top+1..Bottom-2, leaving a pixel each side for the 3x3 neighbourhood read next.
            for (int i = 0; i < j; ++i)
            {
                // random point
                double dRx = RandomNumber.Next(rect.Left + 1, rect.Right - 1);
                int Rx = (int)dRx;
                double dRy = RandomNumber.Next(rect.Top + 1, rect.Bottom - 1);
                int Ry = (int)dRy;

                // The nine pixels are read top-left to bottom-right; pixtemp4 is the centre. Each
                // tone is B+G+R scaled by alpha, so it ranges 0..765 and transparent pixels count
                // as dark.
                pixtemp = src.GetPointUnchecked(Rx - 1, Ry - 1);
                int tone = (int)((pixtemp.B + pixtemp.G + pixtemp.R) * (pixtemp.A / 255.0));
                pixtemp1 = src.GetPointUnchecked(Rx, Ry - 1);
                int tone1 = (int)((pixtemp1.B + pixtemp1.G + pixtemp1.R) * (pixtemp1.A / 255.0));
                pixtemp2 = src.GetPointUnchecked(Rx + 1, Ry - 1);
                int tone2 = (int)((pixtemp2.B + pixtemp2.G + pixtemp2.R) * (pixtemp2.A / 255.0));
                pixtemp3 = src.GetPointUnchecked(Rx - 1, Ry);
                int tone3 = (int)((pixtemp3.B + pixtemp3.G + pixtemp3.R) * (pixtemp3.A / 255.0));
                pixtemp4 = src.GetPointUnchecked(Rx, Ry);
                int tone4 = (int)((pixtemp4.B + pixtemp4.G + pixtemp4.R) * (pixtemp4.A / 255.0));
                pixtemp5 = src.GetPointUnchecked(Rx + 1, Ry);
                int tone5 = (int)((pixtemp5.B + pixtemp5.G + pixtemp5.R) * (pixtemp5.A / 255.0));
                pixtemp6 = src.GetPointUnchecked(Rx - 1, Ry + 1);
                int tone6 = (int)((pixtemp6.B + pixtemp6.G + pixtemp6.R) * (pixtemp6.A / 255.0));
                pixtemp7 = src.GetPointUnchecked(Rx, Ry + 1);
                int tone7 = (int)((pixtemp7.B + pixtemp7.G + pixtemp7.R) * (pixtemp7.A / 255.0));
                pixtemp8 = src.GetPointUnchecked(Rx + 1, Ry + 1);
                int tone8 = (int)((pixtemp8.B + pixtemp8.G + pixtemp8.R) * (pixtemp8.A / 255.0));
                int AV = pixtemp4.A;
                // Mean tone of the nine pixels, the length source in Lavelight mode.
                double LB = (tone + tone1 + tone2 + tone3 + tone4 + tone5 + tone6 + tone7 + tone8) / 9.0;
                // Deviations from the mean: Hd right, Gd top-right, Fd top, Dd top-left, Ed left,
                // Gdd bottom-left, Hdd bottom, Idd bottom-right.
                double Hd = tone5 - LB;
                double Gd = tone2 - LB;
                double Fd = tone1 - LB;
                double Dd = tone - LB;
                double Ed = tone3 - LB;
                double Gdd = tone6 - LB;
                double Hdd = tone7 - LB;
                double Idd = tone8 - LB;
                double tLtone = 1.0;
                // Horizontal gradient, positive when the right side is brighter. Both sides carry
                // a total weight of 2, so subtracting the mean cancels out and does not change the
                // result.
                double tZtone = Hd + 0.5 * (Gd + Idd) - Ed - 0.5 * (Dd + Gdd);
                // Vertical gradient, positive when the top is brighter, matching the
                // upward-positive angle used by MyLine2Dest.
                double tStone = Fd + 0.5 * (Gd + Dd) - Hdd - 0.5 * (Gdd + Idd);


                // Rotating the gradient direction by -90 degrees makes streaks run along edges
                // rather than across them. If only the right side is brighter, atan2 gives 0,
                // Angle is -pi/2, and MyLine2Dest steps straight down. A flat area also gives
                // -pi/2.
                double Angle = Math.Atan2(tStone, tZtone)-M_PI/2;
                
                double Ltemp = 0.0;
                double Ztemp;
                // Each mode pairs a raw length with its own scale tLtone, so the slider means
                // roughly similar lengths in every mode.
                switch (lengthType)
                {
                    // Gradient magnitude at half scale, e.g. magnitude 100 with multiplier 2 gives
                    // L = 100 before sharing among directions.
                    case Ltype.Ltonegrad:
                        tLtone = 0.5;
                        Ztemp = Math.Sqrt(tZtone * tZtone + tStone * tStone);
                        Ltemp = Ztemp;
                        if (dprior)
                        {
                            // Inverted mode measures from a fixed ceiling, so weak gradients give
                            // long streaks, at a much smaller scale.
                            Ltemp = 2163.0 - Ztemp;
                            tLtone = 0.01;
                        }
                        break;

                    case Ltype.Lavelight:
                        tLtone = 0.08;
                        Ztemp = LB;
                        Ltemp = Ztemp;
                        if (dprior)
                        {
                            tLtone = 0.08;
                            // 765 is the largest tone sum, so darker areas give longer streaks
                            // when inverted.
                            Ltemp = (255 + 255 + 255) - LB;
                        }
                        break;

                    case Ltype.Lfixed:
                        // Length depends only on the slider: 20 * lengthmult, e.g. 40 for
                        // multiplier 2, before sharing among directions.
                        tLtone = 20.0;
                        Ltemp = 1.0;
                        break;
                }

                // A negative raw length becomes 0, so the point draws nothing.
                if (Ltemp <= 0.0)
                {
                    Ltemp = 0.0;
                }

                // Truncates toward zero; Abs keeps L non-negative.
                int L = (int)Math.Abs(Ltemp * lengthmult * tLtone);
                double b;
                double c;
                switch (vandh) 
                {
                case VandH.Noright:
                    b = M_PI/2;
                    // C# % keeps the sign of the dividend, so Abs is needed. A value within 0.001
                    // rad of 0 or pi/2 means the angle is on a horizontal or vertical, and zeroing
                    // L drops the whole point. Flat areas, whose angle is -pi/2, are dropped this
                    // way too.
                    c = Math.Abs(Angle % (M_PI/2.0));
                    if ((c >= 0 && c < 0.001) || (c <= b && c > b - 0.001))
                    {
                        L = 0;
                    }
                    break;

                // Snaps to horizontal when the x component dominates, otherwise to vertical.
                case VandH.Justright:
                    if (Math.Abs(Math.Cos(Angle)) >= Math.Abs(Math.Sin(Angle)))
                    {
                        Angle = 0.0;
                    }
                    else
                    {
                        Angle = M_PI / 2.0;
                    }
                    break;
                }
                // Offset in degrees converted to radians, e.g. 90 adds pi/2.
                double bAngle = Angle + angoffset / 180.0 * M_PI;

                // Sets the stroke colour for this point; scaled values above 255 are clamped only
                // when written, in MyLine2Dest and below.
                switch (foretype)
                {
                    case Fore.Finvsrc:
                        nB = 255 - pixtemp4.B;
                        nG = 255 - pixtemp4.G;
                        nR = 255 - pixtemp4.R;
                        nA = pixtemp4.A;
                        break;
                    case Fore.Fltsrc:
                        nB = (int)(pixtemp4.B * 1.25);
                        nG = (int)(pixtemp4.G * 1.25);
                        nR = (int)(pixtemp4.R * 1.25);
                        nA = pixtemp4.A;
                        break;
                    case Fore.FVltsrc:
                        nB = (int)(pixtemp4.B * 1.75);
                        nG = (int)(pixtemp4.G * 1.75);
                        nR = (int)(pixtemp4.R * 1.75);
                        nA = pixtemp4.A;
                        break;
                    case Fore.Fdksrc:
                        nB = (int)(pixtemp4.B * 0.75);
                        nG = (int)(pixtemp4.G * 0.75);
                        nR = (int)(pixtemp4.R * 0.75);
                        nA = pixtemp4.A;
                        break;
                    case Fore.FVdksrc:
                        nB = (int)(pixtemp4.B * 0.25);
                        nG = (int)(pixtemp4.G * 0.25);
                        nR = (int)(pixtemp4.R * 0.25);
                        nA = pixtemp4.A;
                        break;
                    case Fore.FSource:
                        nB = pixtemp4.B;
                        nG = pixtemp4.G;
                        nR = pixtemp4.R;
                        nA = pixtemp4.A;
                        break;
                    // A white stroke with zero alpha, so streaks pull pixels toward transparency.
                    case Fore.FTrans:
                        nB = 255;
                        nG = 255;
                        nR = 255;
                        nA = 0;
                        break;
                    case Fore.FPrimCol:
                        nB = PrimarytCol.B;
                        nG = PrimarytCol.G;
                        nR = PrimarytCol.R;
                        nA = PrimarytCol.A;
                        break;
                    case Fore.FSecoCol:
                        nB = SecondarytCol.B;
                        nG = SecondarytCol.G;
                        nR = SecondarytCol.R;
                        nA = SecondarytCol.A;
                        break;
                    case Fore.FBlack:
                        nB = 0;
                        nG = 0;
                        nR = 0;
                        nA = pixtemp4.A;
                        break;
                    case Fore.FWhite:
                        nB = 255;
                        nG = 255;
                        nR = 255;
                        nA = pixtemp4.A;
                        break;
                    case Fore.FGrey:
                        nB = (127);
                        nG = (127);
                        nR = (127);
                        nA = pixtemp4.A;
                        break;
                    // Plain average of the centre pixel's channels, without alpha weighting.
                    case Fore.FsrcGreys:
                        B = (int)((pixtemp4.B + pixtemp4.G + pixtemp4.R) / 3.0);
                        nR = B;
                        nG = B;
                        nB = B;
                        nA = pixtemp4.A;
                        break;
                }
                // Tone tested against startbrightness; inverted mode tests 765 - tone, so start
                // 400 then keeps points whose tone is at most 365.
                int BAA = tone4;
                if (dprior)
                {
                    BAA = 765 - tone4;
                }

                if (AV >= jgra && BAA >= startbrightness)
                {
                    // Directions are spaced evenly round the full circle.
                    double dirsep = 2.0 * M_PI / dirNum;
                    // The point's length is shared between its directions; integer division, so L
                    // = 100 with 4 directions gives 25 each, and L below dirNum gives 0.
                    L /= dirNum;

                    // The centre pixel is set to the stroke colour only when at least one step
                    // will be drawn.
                    if (L > 0)
                    {
                        ColorBgra pix = ColorBgra.FromBgra(Int32Util.ClampToByte(nB), Int32Util.ClampToByte(nG), Int32Util.ClampToByte(nR), Int32Util.ClampToByte(nA));
                        dest[Rx, Ry] = pix;
                    }
                    // The angle is advanced before each streak, so the first one points at bAngle
                    // + dirsep. With 2 directions the streaks point at +pi and +2pi, opposite each
                    // other; with 1 the single streak keeps its original direction.
                    for (int k = 0; k < dirNum; ++k)
                    {
                        bAngle += dirsep;
                        MyLine2Dest(dest, src, rect, L, bAngle, Rx, Ry, nB, nG, nR, nA);
                    }
                }
            }
        }
    }
}

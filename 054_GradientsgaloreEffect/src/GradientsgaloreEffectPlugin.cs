/*
 * Paint.NET render effect that paints a two-colour gradient across the bounding box of the current
 * selection. The user sets its centre, angle, shape, blending method, dithering and alpha.
 * OnCreatePropertyCollection and OnCreateConfigUI define and label the dialog controls.
 * OnSetRenderInfo copies the chosen token values into instance fields, which OnRender reads later.
 * OnRender seeds a thread-static Random and calls Render for each rectangle. Render turns each
 * pixel's rotated offset from the centre into a 0..1 weight, reshapes that weight with the chosen
 * method, and blends or spectrum-shifts the two colours into the destination.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GradientsgaloreEffect {
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Gradientsgalore")]
    public class GradientsgaloreEffectPlugin : PropertyBasedEffect {
        public static string StaticName {
            get {
                return "Gradients galore";
            }
        }


        public static Bitmap StaticImage {
            get {
                return global::GradientsGalore.Properties.Resources.GradientsGalore;
            }
        }

        public GradientsgaloreEffectPlugin()
            : base(StaticName, StaticImage, SubmenuNames.Render, EffectFlags.Configurable) {
            // Clock ticks are truncated to 32 bits inside unchecked so overflow wraps instead of
            // throwing, which gives each effect instance its own base seed for dithering.
            instanceSeed = unchecked((int)DateTime.Now.Ticks);
        }

        #region User Interface
        /// <summary>
        /// The enum names are the keys that link each property in OnCreatePropertyCollection to its
        /// control in OnCreateConfigUI and its value in OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6,
            Amount7,
            Amount8,
            Amount9,
            Amount10,
            Amount11,
            Amount12,
            Amount13,
            Amount14
        }

        /// <summary>
        /// The 11 values become Amount8 indices 0..10: 0 to 2 blend RGB linearly after reshaping
        /// the weight, 3 and 4 interpolate through HSV, and 5 to 10 add a spectrum on top of the
        /// blend.
        /// </summary>
        public enum Amount8Options {
            Amount8Option1,
            Amount8Option2,
            Amount8Option3,
            Amount8Option4,
            Amount8Option5,
            Amount8Option6,
            Amount8Option7,
            Amount8Option8,
            Amount8Option9,
            Amount8Option10,
            Amount8Option11
        }


        /// <summary>
        /// The 12 values become Amount9 indices 0..11, which select a case of the shape switch in
        /// Render.
        /// </summary>
        public enum Amount9Options {
            Amount9Option1,
            Amount9Option2,
            Amount9Option3,
            Amount9Option4,
            Amount9Option5,
            Amount9Option6,
            Amount9Option7,
            Amount9Option8,
            Amount9Option9,
            Amount9Option10,
            Amount9Option11,
            Amount9Option12
        }

        /// <summary>
        /// Gradient centre as a fraction of half the selection size on each axis, from -1 to 1,
        /// with 0,0 at the selection's centre.
        /// </summary>
        private Pair<double, double> Amount1 = Pair.Create(0.0, 0.0);
        private bool Amount2;
        /// <summary>
        /// Only the RGB of this colour is set from the token, and its alpha comes separately from
        /// Amount4; the same holds for Amount5 and Amount6.
        /// </summary>
        private ColorBgra Amount3 = ColorBgra.FromBgr(0, 0, 0);
        private int Amount4 = 255;
        private ColorBgra Amount5 = ColorBgra.FromBgr(255, 255, 255);
        private int Amount6 = 255;
        private bool Amount7;
        /// <summary>
        /// Amount8 and Amount9 store the enum ordinal as a byte, so Render compares them with plain
        /// integers.
        /// </summary>
        private byte Amount8;
        private byte Amount9;
        private double Amount10;
        private double Amount11;
        private bool Amount12;
        private int Amount13;
        private byte Amount14;

        #endregion

        protected override PropertyCollection OnCreatePropertyCollection() {
            List<Property> props = new List<Property>();
            props.Add(new DoubleVectorProperty(PropertyNames.Amount1, Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0)));
            props.Add(new BooleanProperty(PropertyNames.Amount2, false));
            // The primary colour is forced opaque and packed into a 24-bit int, so the property
            // range stops at 16777215, the largest RGB value.
            props.Add(new Int32Property(PropertyNames.Amount3, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.PrimaryColor.B, EnvironmentParameters.PrimaryColor.G, EnvironmentParameters.PrimaryColor.R, 255)), 0, 16777215));
            props.Add(new Int32Property(PropertyNames.Amount4, 255, 0, 255));
            props.Add(new Int32Property(PropertyNames.Amount5, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.SecondaryColor.B, EnvironmentParameters.SecondaryColor.G, EnvironmentParameters.SecondaryColor.R, 255)), 0, 16777215));
            props.Add(new Int32Property(PropertyNames.Amount6, 255, 0, 255));
            props.Add(new BooleanProperty(PropertyNames.Amount7, false));
            props.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.Amount8, Amount8Options.Amount8Option1, false));
            props.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.Amount9, Amount9Options.Amount9Option1, false));
            props.Add(new DoubleProperty(PropertyNames.Amount10, 0, -1, 1));
            props.Add(new DoubleProperty(PropertyNames.Amount11, 0, -90, 90));
            props.Add(new BooleanProperty(PropertyNames.Amount12, false));
            props.Add(new Int32Property(PropertyNames.Amount13, 0, 0, 50));
            // The increment button configured below raises this counter on each click, and the
            // 0..255 range makes the byte cast in OnSetRenderInfo lossless.
            props.Add(new Int32Property(PropertyNames.Amount14, 0, 0, 255)); 
            return new PropertyCollection(props);
        } 

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props) {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "centre of gradient");
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            // An aliased bitmap of the source surface is set as the underlay of the centre picker,
            // so the user places the centre over the image itself.
            Surface srcA = this.EnvironmentParameters.SourceSurface;
            Bitmap imageA = srcA.CreateAliasedBitmap();
            ImageResource theImage = ImageResource.FromImage(imageA);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.StaticImageUnderlay, theImage);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.Description, "use source instead of primary color");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Primary color");
            configUI.SetPropertyControlType(PropertyNames.Amount3, PropertyControlType.ColorWheel);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "color 1 transparency");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Secondary color");
            configUI.SetPropertyControlType(PropertyNames.Amount5, PropertyControlType.ColorWheel);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "color 2 transparency");
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.Description, "swap colors");
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "method of graduation");
            PropertyControlInfo Amount8Control = configUI.FindControlForPropertyName(PropertyNames.Amount8);
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option1, "linear direct");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option2, "cosine direct");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option3, "sinh direct");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option4, "clockwise rainbow (HSV) - thanks 'Pixelwren'!");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option5, "anti-clockwise rainbow (HSV)");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option6, "BGR spectrum");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option7, "BRG spectrum");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option8, "GRB spectrum");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option9, "GBR spectrum");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option10, "RBG spectrum");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option11, "RGB spectrum");
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "shape of graduation");
            PropertyControlInfo Amount9Control = configUI.FindControlForPropertyName(PropertyNames.Amount9);
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option1, "1 into 2");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option2, "1 into 2 into 1");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option3, "small circle(secondary color middle)");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option4, "big circle");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option5, "ellipse");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option6, "'squirkle' (exp 2.5)");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option7, "round rect/diag cross - (squirkle exp 10)");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option8, "cross/constricted diamond - (squirkle exp 0.5)");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option9, "diamond - (squirkle exp 1)");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option10, "rectangle");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option11, "small square");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option12, "big square");
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, "expand / contract");
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, "angle");
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.Description, "on object only"); 
            configUI.SetPropertyControlValue(PropertyNames.Amount13, ControlInfoPropertyNames.DisplayName, "Dither amount");
            configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlType(PropertyNames.Amount14, PropertyControlType.IncrementButton);
            configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.ButtonText, "Dither reseed");
            return configUI;
        } 

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs) { 
            Amount1 = ((Property<Pair<double, double>>)newToken.GetProperty(PropertyNames.Amount1)).Value;
            Amount2 = ((Property<bool>)newToken.GetProperty(PropertyNames.Amount2)).Value;
            // FromOpaqueInt32 rebuilds the colour from the packed RGB, and transparency is applied
            // later from Amount4 and Amount6.
            Amount3 = ColorBgra.FromOpaqueInt32(((Property<int>)newToken.GetProperty(PropertyNames.Amount3)).Value);
            Amount4 = ((Property<int>)newToken.GetProperty(PropertyNames.Amount4)).Value;
            Amount5 = ColorBgra.FromOpaqueInt32(((Property<int>)newToken.GetProperty(PropertyNames.Amount5)).Value);
            Amount6 = ((Property<int>)newToken.GetProperty(PropertyNames.Amount6)).Value;
            Amount7 = ((Property<bool>)newToken.GetProperty(PropertyNames.Amount7)).Value;
            // The choice property stores a boxed enum, so it is unboxed to int before narrowing to
            // the byte ordinal.
            Amount8 = (byte)(int)((Property<object>)newToken.GetProperty(PropertyNames.Amount8)).Value;
            Amount9 = (byte)(int)((Property<object>)newToken.GetProperty(PropertyNames.Amount9)).Value;
            Amount10 = ((Property<double>)newToken.GetProperty(PropertyNames.Amount10)).Value;
            Amount11 = ((Property<double>)newToken.GetProperty(PropertyNames.Amount11)).Value;
            Amount12 = ((Property<bool>)newToken.GetProperty(PropertyNames.Amount12)).Value;
            Amount13 = ((Property<int>)newToken.GetProperty(PropertyNames.Amount13)).Value;
            Amount14 = (byte)((Property<int>)newToken.GetProperty(PropertyNames.Amount14)).Value;
            // Copying the reseed counter into randomSeed makes each button click change the dither
            // pattern on the next render.
            randomSeed = Amount14;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        } 

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props) {
            props[ControlInfoPropertyNames.WindowTitle].Value = ("Gradients Galore (moveable)       July 2014 Lin Harrow");
            base.OnCustomizeConfigUIWindowProperties(props);
        } 

        protected override void OnRender(Rectangle[] rois, int startIndex, int length) {
            // An empty batch returns before a generator is built, so no Random is created and
            // rois[startIndex] is never indexed.
            if (length == 0) return;
            // One generator per call is shared by every rectangle in the batch. It is seeded from
            // the batch's first rectangle, so the same batch with the same settings draws the same
            // sequence.
            RandomNumber = GetRandomNumberGenerator(rois, startIndex);
            //The provided region of interest(s) need to be rendered into DstArgs.Surface
            for (int i = startIndex; i < startIndex + length; ++i) {
                Render(this.DstArgs.Surface, this.SrcArgs.Surface, rois[i]);
            }
        }


        #region Algorithm Code
        /// <summary>
        /// Each render thread keeps its own generator, so concurrent OnRender calls never share one
        /// Random instance.
        /// </summary>
        [ThreadStatic]
        private static Random RandomNumber;
        private int randomSeed;
        private int instanceSeed;
        /// <summary>
        /// The seed mixes the instance seed, the reseed counter shifted 16 bits and the rectangle
        /// origin. For example, randomSeed 1 contributes 65536, and a tile at X 4, Y 3 adds 1024
        /// and 3 by XOR.
        /// </summary>
        private Random GetRandomNumberGenerator(Rectangle[] rois, int startIndex) {
            Rectangle rect = rois[startIndex];
            return new Random(instanceSeed ^ (randomSeed << 16) ^ (rect.X << 8) ^ (rect.Y));
        }

        private void Render(Surface dst, Surface src, Rectangle rect) {
            // The gradient geometry uses the selection's bounding box, not the rectangle being
            // rendered, so all tiles share one continuous gradient.
            Rectangle selection = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            int C1R = Amount3.R, C2R = Amount5.R, C1G = Amount3.G, C2G = Amount5.G, C1B = Amount3.B, C2B = Amount5.B, A1 = Amount4, A2 = Amount6;
            // Swapping exchanges both the RGB and the alpha of the two ends, so color 1
            // transparency moves with its colour.
            if (Amount7) {
                C1R = Amount5.R; C1G = Amount5.G; C1B = Amount5.B; A1 = Amount6; C2R = Amount3.R; C2G = Amount3.G; C2B = Amount3.B; A2 = Amount4;
            }

            double offsetadjust = Amount10;
            // The angle slider gives -90..90 degrees, which becomes -pi/2..pi/2 radians.
            double AngleRads = Amount11 / 180 * Math.PI;
            // GreyLevel is the weight of colour 1 and Rev the weight of colour 2. Both are
            // recomputed for every pixel.
            double GreyLevel = 1;
            double Rev = 1 - GreyLevel;
            double Pi0 = Math.PI;
            double Pi2 = 2 * Pi0;
            double absX, absY, absZ, absZNDC;
            int selectionHeight = selection.Bottom - selection.Top; int selectionWidth = selection.Right - selection.Left;
            double selectionaspectratio = ((double)selectionWidth / (double)selectionHeight);
            double halfpi = Pi0 * 0.5;
            double asin0 = Math.Sin(AngleRads), sinpAr = Math.Sin(halfpi - AngleRads), cos0 = Math.Cos(AngleRads), cospAr = Math.Cos(halfpi - AngleRads);
            // The halves use integer division before conversion, so an odd width of 201 gives 100,
            // not 100.5.
            double halfselectionWidth = (selectionWidth / 2), halfselectionHeight = (selectionHeight / 2);
            // With a width of 200 and Amount1.First 0.5, PositionX is 100 + 50 = 150 pixels from
            // the selection's left edge.
            double PositionX = halfselectionWidth + (halfselectionWidth * Amount1.First);
            double PositionY = halfselectionHeight + (halfselectionHeight * Amount1.Second);
            // Moving the centre along the gradient's axis gives this offset in normalized units,
            // which the linear and square shapes add to their weight.
            double halfDiagonalDist = Amount1.Second * cos0 - Amount1.First * asin0;
            int xZero = (int)(selection.Left + PositionX), yZero = (int)(selection.Top + PositionY);
            // This sets the reference radius for shapes 4 to 8. At angle 0 it equals PositionX, so
            // with a centred gradient it is half the selection width.
            double Radius_dist = Math.Sqrt((asin0 * PositionY) * (asin0 * PositionY) + (cos0 * PositionX) * (cos0 * PositionX));
            // Gradient length along the rotated axis. At angle 0 it is 2 × halfselectionHeight, so
            // a height of 100 gives 100.
            double diagRadius = 2 * Math.Sqrt((cos0 * halfselectionHeight) * (cos0 * halfselectionHeight) + (asin0 * halfselectionWidth) * (asin0 * halfselectionWidth));
            for (int yRec = rect.Top; yRec < rect.Bottom; yRec++) {
                for (int xRec = rect.Left; xRec < rect.Right; xRec++) {
                    // The row offset is negated so that positive yAbs points up, toward the top of
                    // the image.
                    int xAbs = xRec - xZero; int yAbs = -(yRec - yZero);
                    // Because cospAr equals sin and sinpAr equals cos, this rotates the offset by
                    // the angle: absX = x·cos − y·sin and absY = x·sin + y·cos.
                    absX = (double)(xAbs * cos0 + yAbs * (-cospAr)); absY = (double)(xAbs * asin0 + yAbs * sinpAr);
                    // With dithering on, each pixel's sample point jitters by a random offset,
                    // which breaks up visible banding between gradient steps.
                    if (Amount13 > 0) {
                        int dobbleRNG;
                        int dobbleRNG2;
                        int dobbleRNG3 = 0;
                        // Random.Next(20) is drawn again on every loop test, so a variable number
                        // of values is consumed before the offsets and successive pixels fall out
                        // of step in the sequence.
                        while (dobbleRNG3 < RandomNumber.Next(20)) { dobbleRNG3++; }
                        // Next(-Amount13, Amount13) excludes its upper bound, so an amount of 5
                        // gives offsets from -5 to 4.
                        dobbleRNG = RandomNumber.Next(-Amount13, Amount13);
                        absX = absX + dobbleRNG;
                        dobbleRNG2 = RandomNumber.Next(-Amount13, Amount13);
                        absY = absY + dobbleRNG2;
                        // The unrotated offsets get the same jitter, because shapes 2 and 3 read
                        // xAbs and yAbs instead of the rotated values.
                        xAbs = xAbs + dobbleRNG;
                        yAbs = yAbs + dobbleRNG2;
                    }
                    // absZ and absZNDC are the unsigned distances across and along the rotated
                    // axis, which gives the radial and square shapes their mirror symmetry.
                    absZ = Math.Abs(absX);
                    absZNDC = Math.Abs(absY);
                    ColorBgra C1 = src[xRec, yRec];
                    int SrcB = C1.B, SrcG = C1.G, SrcR = C1.R, SrcA = C1.A;
                    // With the source option on, the pixel's own colour and alpha replace colour
                    // 1, or colour 2 when swap is also on, and this is redone for every pixel.
                    if ((Amount2) && !Amount7) { C1R = SrcR; C1G = SrcG; C1B = SrcB; A1 = SrcA; }
                    if ((Amount2) && (Amount7)) { C2R = SrcR; C2G = SrcG; C2B = SrcB; A2 = SrcA; }
                    // Each case sets GreyLevel from the pixel position. It may fall outside 0..1
                    // here and is clamped after the method is applied.
                    switch (Amount9) {
                        // With diagRadius 100 and a centred gradient, the top row (absY 50) gives
                        // 1.0 and pure colour 1, the centre row gives 0.5, and the bottom row
                        // gives 0.
                        case 0: GreyLevel = offsetadjust + ((absY + diagRadius / 2) / diagRadius) + halfDiagonalDist; break;
                        // Mirrored linear gradient: the weight is 0 on the centre line and grows
                        // with the distance on either side, reaching 1 at half of diagRadius.
                        case 1: GreyLevel = offsetadjust + (absZNDC + halfDiagonalDist) * 2 / diagRadius; break;
                        case 2:
                            {
                                // The ratio is forced to 1 or more here, while case 3 forces it to
                                // 1 or less, so the two circles differ in size for the same
                                // selection.
                                if (selectionaspectratio < 1) { selectionaspectratio = 1 / selectionaspectratio; }
                                // The radius becomes half of the half-diagonal of the selection,
                                // computed with integer halves, and it replaces the earlier
                                // angle-based radius.
                                Radius_dist = Math.Sqrt(((selectionHeight / 2 * (selectionHeight / 2)) + ((selectionWidth / 2 * (selectionWidth / 2))))) * 0.5;
                                double ellipse = Math.Pow((Math.Pow(xAbs, 2) + Math.Pow(yAbs, 2)) * selectionaspectratio, 0.5);
                                GreyLevel = offsetadjust + ellipse / Radius_dist;
                                break;
                            }
                        case 3:
                            {
                                // A ratio of 1 or less scales the distance down, so the circle
                                // reaches weight 1 further out than in case 2.
                                if (selectionaspectratio > 1) { selectionaspectratio = 1 / selectionaspectratio; }
                                Radius_dist = Math.Sqrt(((selectionHeight / 2 * (selectionHeight / 2)) + ((selectionWidth / 2 * (selectionWidth / 2))))) * 0.5;
                                double ellipse = Math.Pow((Math.Pow(xAbs, 2) + Math.Pow(yAbs, 2)) * selectionaspectratio, 0.5);
                                GreyLevel = offsetadjust + ellipse / Radius_dist;
                                break;
                            }
                        case 4:
                            {
                                // With a centred gradient at angle 0, a pixel on the right edge
                                // has absZ equal to half the width and gives 1. A pixel on the top
                                // edge has absZNDC × (W/H), also half the width, and gives 1, so
                                // the ellipse fits the selection.
                                double ellipse = Math.Pow(Math.Pow(absZ, 2) + Math.Pow(absZNDC * selectionaspectratio, 2), 0.5);
                                GreyLevel = offsetadjust + ellipse / Radius_dist;
                                break;
                            }
                        case 5:
                            {
                                // Exponent 2.5 with root 0.4 gives a superellipse between the
                                // ellipse and a rectangle, while case 6 uses exponent 10 to come
                                // close to a rectangle.
                                double ellipse = Math.Pow(Math.Pow(absZ, 2.5) + Math.Pow(absZNDC * selectionaspectratio, 2.5), 0.4);
                                GreyLevel = offsetadjust + ellipse / Radius_dist;
                                break;
                            }
                        case 6:
                            {
                                double ellipse = Math.Pow(Math.Pow(absZ, 10) + Math.Pow(absZNDC * selectionaspectratio, 10), 0.1);
                                GreyLevel = offsetadjust + ellipse / Radius_dist;
                                break;
                            }
                        case 7:
                            {
                                // Exponents below 1 pinch the contour inward. Here the expand
                                // setting scales the weight by (1 + offsetadjust) instead of
                                // adding to it.
                                double ellipse = Math.Pow(Math.Pow(absZ, 0.5) + Math.Pow(absZNDC * selectionaspectratio, 0.5), 2);
                                GreyLevel = (1 + offsetadjust) * (ellipse / Radius_dist);
                                break;
                            }
                        case 8:
                            {
                                // The sum of the absolute distances has diamond-shaped contours,
                                // which is the exponent-1 form of the same family.
                                double ellipse = absZ + (absZNDC * selectionaspectratio);
                                GreyLevel = offsetadjust + ellipse / Radius_dist;
                                break;
                            }
                        case 9:
                            {
                                // A rectangle comes from the larger of the two normalized axis
                                // distances, with the vertical one scaled by the aspect ratio
                                // before both are divided by it.
                                double RevZNDC = offsetadjust + (absZNDC + halfDiagonalDist) * 2 * selectionaspectratio / diagRadius;
                                double Z = offsetadjust + (absZ + halfDiagonalDist) * 2 / diagRadius;
                                GreyLevel = Math.Max(RevZNDC, Z) / selectionaspectratio;
                                break;
                            }
                        case 10:
                            {
                                // Cases 10 and 11 force the ratio to 1 or more and differ only in
                                // which axis the ratio multiplies, which gives two square sizes.
                                if (selectionaspectratio < 1) { selectionaspectratio = 1 / selectionaspectratio; }
                                double RevZNDC = (absZNDC + halfDiagonalDist) * 2 * selectionaspectratio / diagRadius;
                                double Z = (absZ + halfDiagonalDist) * 2 / diagRadius;
                                GreyLevel = offsetadjust + Math.Max(RevZNDC, Z * selectionaspectratio) / selectionaspectratio * 2;
                                break;
                            }
                        case 11:
                            {
                                if (selectionaspectratio < 1) { selectionaspectratio = 1 / selectionaspectratio; }
                                double RevZNDC = (absZNDC + halfDiagonalDist) * 2 * selectionaspectratio / diagRadius;
                                double Z = (absZ + halfDiagonalDist) * 2 / diagRadius;
                                GreyLevel = offsetadjust + Math.Max(Z, RevZNDC / selectionaspectratio) / selectionaspectratio;
                                break;
                            }
                    }
                    // The cosine easing maps 0 to 0, 0.5 to 0.5 and 1 to 1, which flattens the
                    // ends of the ramp.
                    if (Amount8 == 1) { GreyLevel = (0.5 - Math.Cos(GreyLevel * Pi0) / 2); }
                    if (Amount8 == 2) {
                        // The weight is scaled by this constant before sinh, and the result is
                        // clamped to 0..1 just below.
                        double sinhmult = 0.881373587;
                        GreyLevel = Math.Sinh(GreyLevel * (sinhmult));
                    }

                    // Clamping here bounds every blend below by 0..1 weights, so colours never go
                    // beyond the two end colours.
                    if (GreyLevel > 1) { GreyLevel = 1; }
                    if (GreyLevel < 0) { GreyLevel = 0; }
                    Rev = 1 - GreyLevel;
                    // For methods 0 to 2, each channel and the alpha are interpolated as GreyLevel
                    // × colour 1 + Rev × colour 2, then truncated toward zero.
                    if (Amount8 < 3) { SrcB = (int)(C1B * GreyLevel + C2B * Rev); SrcG = (int)(C1G * GreyLevel + C2G * Rev); SrcR = (int)(C1R * GreyLevel + C2R * Rev); SrcA = (int)(A1 * GreyLevel + A2 * Rev); }
                    // Every method from 3 up runs the HSV block. Methods 5 to 10 then overwrite
                    // its RGB with the spectrum result but keep the alpha set here.
                    if (Amount8 >= 3) {
                        //rainbow Gradient
                        int h1 = 0, s1 = 100, v1 = 50;
                        Color color1 = Amount3.ToColor(); Color color2 = Amount5.ToColor();
                        if (Amount7) { color1 = Amount5.ToColor(); color2 = Amount3.ToColor(); }
                        // In HSV mode the source pixel takes the colour-1 slot, or the colour-2
                        // slot when swap is also on, which matches the RGB substitution above.
                        if (Amount2) { color1 = C1.ToColor(); color2 = Amount5.ToColor(); }
                        if ((Amount2) && (Amount7)) { color1 = Amount5.ToColor(); color2 = C1.ToColor(); }
                        HsvColor HSV1 = HsvColor.FromColor(color1); int h1R = HSV1.Hue; int s1R = HSV1.Saturation; int v1R = HSV1.Value;
                        HsvColor HSV2 = HsvColor.FromColor(color2); int h2R = HSV2.Hue; int s2R = HSV2.Saturation; int v2R = HSV2.Value;
                        int hdiff = h2R - h1R; int sdiff = s2R - s1R; int vdiff = v2R - v1R;
                        // Clockwise: if h2 is below h1 it is lifted by 360 so the hue only rises.
                        // For example, h1 300 and h2 60 give h2 420 and hdiff 120, and at Rev 0.5
                        // h1 becomes 360.
                        if (Amount8 == 3) {
                            if (h2R < h1R) { h2R += 360; }
                            hdiff = h2R - h1R;
                            h1 = h1R + (int)(Rev * hdiff);
                        }

                        // Anticlockwise: h1 is lifted by 360 when h2 is above it, so hdiff is
                        // negative. For example, h1 60 and h2 300 give h1R 420 and hdiff -120, and
                        // at Rev 0.5 the result is 360.
                        if (Amount8 == 4) {
                            if (h2R > h1R) { h1R += 360; }
                            hdiff = h2R - h1R;
                            h1 = h1R + (int)(Rev * hdiff);
                        }
                        // Hues beyond 360 wrap back down by 360, and the clamps below keep hue
                        // within 0..360 and saturation and value within 0..100 for HsvColor.
                        if (h1 > 360) { h1 = h1 - 360; }
                        if (h1 < 0) { h1 = 360 - h1; }
                        // Saturation and value are interpolated linearly with Rev, so GreyLevel 1
                        // returns colour 1's values.
                        s1 = s1R + (int)(Rev * sdiff);
                        v1 = v1R + (int)(Rev * vdiff);
                        if (h1 > 360) { h1 = 360; }
                        if (h1 < 0) { h1 = 0; }
                        if (s1 > 100) { s1 = 100; }
                        if (s1 < 0) { s1 = 0; }
                        if (v1 > 100) { v1 = 100; }
                        if (v1 < 0) { v1 = 0; }

                        HsvColor Combined = new HsvColor(h1, s1, v1);
                        C1 = ColorBgra.FromColor(Combined.ToColor());

                        SrcB = C1.B; SrcG = C1.G; SrcR = C1.R;
                        // Alpha still blends linearly between the two alpha settings, independent
                        // of the hue path.
                        SrcA = (int)(A1 * GreyLevel + A2 * Rev);
                    }

                    //bgr spectrum
                    if (Amount8 >= 5) {
                        // The spectrum starts from the plain linear RGB blend of the two colours.
                        double interbl = GreyLevel * C1B + Rev * C2B;
                        double interg = GreyLevel * C1G + Rev * C2G;
                        double interr = GreyLevel * C1R + Rev * C2R;
                        // sinB is sin(Rev·pi), which is 0 at both ends and 1 midway, so the
                        // spectrum leaves the end colours unchanged. The other three waves are
                        // phase-shifted 120 degrees apart and assigned to channels by method.
                        double sin0 = 0, sin2 = 0, sin3 = 0, sin4 = 0, sin5 = 0, sin6 = 0, sinB = Math.Sin(Rev * Pi0), sinG = Math.Sin(Rev * Pi2), sinR = Math.Sin(Rev * Pi2 + (2 * Pi2 / 3)), sinI = Math.Sin(Rev * Pi2 + (Pi2 / 3));

                        //bgr
                        if (Amount8 == 5) { sin4 = sinG; sin5 = sinR; sin6 = sinI; }

                        //brg
                        if (Amount8 == 6) { sin4 = sinG; sin6 = sinR; sin5 = sinI; }

                        //grb
                        if (Amount8 == 7) { sin5 = sinG; sin6 = sinR; sin4 = sinI; }

                        //gbr
                        if (Amount8 == 8) { sin5 = sinG; sin4 = sinR; sin6 = sinI; }

                        //rbg
                        if (Amount8 == 9) { sin6 = sinG; sin4 = sinR; sin5 = sinI; }

                        //rgb
                        if (Amount8 == 10) { sin6 = sinG; sin5 = sinR; sin4 = sinI; }


                        //add to spectrum
                        if (sin4 > 0) { sin2 = 255 - interbl; }
                        if (sin4 < 0) { sin2 = interbl; }
                        // A positive wave pushes the channel toward 255 by its distance to 255,
                        // and a negative wave pulls it toward 0 by its own value. For example,
                        // with inter 100, wave 0.5 and sinB 1, the result is 100 + 0.5 × 155 =
                        // 177.
                        SrcB = (int)((sin4) * (sin2) * sinB + interbl);

                        if (sin5 > 0) { sin3 = 255 - interg; }
                        if (sin5 < 0) { sin3 = interg; }
                        SrcG = (int)(sin5 * sin3 * sinB + interg);

                        if (sin6 > 0) { sin0 = 255 - interr; }
                        if (sin6 < 0) { sin0 = interr; }
                        SrcR = (int)(sin6 * sin0 * sinB + interr);
                    }
                    // Alpha is floored at the smaller of the two end alphas, which offsets the
                    // drop from truncating the blend.
                    int AA1 = Math.Min(A1, A2); if (SrcA < AA1) { SrcA = AA1; }
                    // The on-object option caps the alpha at the source pixel's alpha, so fully
                    // transparent pixels stay transparent.
                    if (Amount12) { SrcA = Math.Min(src[xRec, yRec].A, SrcA); }
                    // Every channel is clamped to 0..255, which guards against rounding and source
                    // values that could fall outside the byte range.
                    C1 = ColorBgra.FromBgra(Int32Util.ClampToByte(SrcB), Int32Util.ClampToByte(SrcG), Int32Util.ClampToByte(SrcR), Int32Util.ClampToByte(SrcA));
                    dst[xRec, yRec] = C1;
                }
            }
        }
        #endregion
    }
}

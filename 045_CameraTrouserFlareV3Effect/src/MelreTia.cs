/*
 * Draws a lens flare over the image as a Paint.NET render effect. It places coloured discs, rings
 * and flattened ellipses along a line through a chosen point and adds their colours to the source
 * pixels. OnCreatePropertyCollection and OnCreateConfigUI define five settings and their dialog
 * controls. OnSetRenderInfo copies the chosen values into private fields that Render later reads,
 * so it must run before OnRender. For each rectangle, Render picks one of two circle layouts by
 * the Type setting and rebuilds the circles from the selection bounds. It then sums the gradient
 * colour of every circle covering a pixel and clamps the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace CameraTrouserFlareV3Effect { 
    /// <summary>
    /// Gives the host the plugin's metadata; the attribute on the effect class points at this type.
    /// </summary>
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Jordan Example";
            }
        }

        /// <summary>
        /// Takes element 0 of the attribute array, so the assembly must carry an
        /// AssemblyCopyrightAttribute or the indexing fails.
        /// </summary>
        public string Copyright
        {
            get
            {
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                // The version is whatever the assembly itself declares.
                return this.GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.getpaint.net/redirect/plugins.html");
            }
        }
    }

    /// <summary>
    /// Builds on PropertyBasedEffect: the base class turns the property collection into a dialog
    /// and a config token, then hands the token to OnSetRenderInfo and calls OnRender.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="CameraTrouserFlareV3")]
    public class CameraTrouserFlareV3EffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Camera Trouser Flare";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // Loads an embedded resource found through this type's namespace, so the image
                // must be embedded under that name.
                return new Bitmap(typeof(CameraTrouserFlareV3EffectPlugin), "MelreTia.png");
            }
        }

        /// <summary>
        /// Keys that link each property to its UI control and to its lookup in OnSetRenderInfo; the
        /// names must match in all three places.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5
        }

        /// <summary>
        /// Declaration order sets the integer values: the first option is 0, which Render maps to
        /// SetUpForFlare1, and any other value goes to SetUpForFlareBlue.
        /// </summary>
        public enum Amount4Options
        {
            Amount4Option1,
            Amount4Option2
        }

        // config values
        private Pair<double, double> Amount1 = Pair.Create(0.2, 0.2);
        private double Amount2 = 45;       // [-180,180] Angle Unit (interpreted at degrees)
        private double Amount3 = 0.2;
        /// <summary>
        /// Holds the chosen option as a number; 0 picks the first layout.
        /// </summary>
        private byte Amount4;
        private double Amount5 = 0.5; 

        public CameraTrouserFlareV3EffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Render, EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            
            // Position with each axis from -1 to 1; the default (0, 0) lands on the middle of the
            // selection through the formula in SetUpForFlare1.
            props.Add(new DoubleVectorProperty(PropertyNames.Amount1, Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0)));
            // The angle is kept in degrees here and turned into radians in Render.
            props.Add(new DoubleProperty(PropertyNames.Amount2, 45.0, -180, 180));
            // Intensity from 0 to 1, used only to scale the circles that sit at the flare centre.
            props.Add(new DoubleProperty(PropertyNames.Amount3, 0.2, 0, 1));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount4Options>(PropertyNames.Amount4, 0, false));
            props.Add(new DoubleProperty(PropertyNames.Amount5, .5, 0, 4.0));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {

            // Starts from the default controls and then changes labels, steps and control types
            // one by one.
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Position of sun");
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            // Shows the source image behind the position picker, so the user picks the point on
            // the picture itself.
            Surface dst = EnvironmentParameters.SourceSurface;

            Bitmap bmp = dst.CreateAliasedBitmap();

            ImageResource mysticteimage = ImageResource.FromImage(bmp);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.StaticImageUnderlay, mysticteimage);

            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Angle of flare");
            // Turns the plain number slider into a dial, which matches the -180 to 180 range.
            configUI.SetPropertyControlType(PropertyNames.Amount2, PropertyControlType.AngleChooser);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Intensity");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.01);


            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Type");
            // Finds the control by property name so that each enum value can get a readable label.
            PropertyControlInfo amount4control = configUI.FindControlForPropertyName(PropertyNames.Amount4);
            amount4control.SetValueDisplayName(Amount4Options.Amount4Option1, "Standard");
            amount4control.SetValueDisplayName(Amount4Options.Amount4Option2, "Blue");

            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Lens Artefact Scale");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // These fields are the only channel from the dialog to Render; each new token
            // overwrites all five.
            Amount1 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount3).Value;
            // The choice value comes back as a boxed enum, so it is cast to int before it is
            // narrowed to byte, which gives 0 or 1.
            Amount4 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount5).Value;

            // always call the base method...
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            props[ControlInfoPropertyNames.WindowTitle].Value = "Camera Trouser Flare";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {

            // An empty slice needs no work.
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                // Each rectangle is handled on its own: Render reads only src and writes only the
                // dst pixels inside the given rectangle.
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);

            }
        }


        /// <summary>
        /// One flare element. Pixels within its radius get a colour that moves from colorStart at
        /// the centre to colorEnd at the rim; a nonzero sizeStop cuts out the middle to make a
        /// ring.
        /// </summary>
        public class LensCircle
        {
            public double distance;
            public double size;
            public double sizeStop;
            /// <summary>
            /// Cached so the test in Render can compare squared distance before it takes a square
            /// root.
            /// </summary>
            public double sizeSquared;
            public Vector position;
            public ColorBgra colorStart;
            public ColorBgra colorEnd;
            public double scaleX;
            public double scaleY;

            /// <summary>
            /// Turns fractions of screenSize into pixels. For example, with screenSize 400, a start
            /// of 0.07, a stop of 0.04 and a distance of 0.4 give an outer radius of 28, an inner
            /// radius of 16 and an offset of 160 pixels from the centre.
            /// </summary>
            public void setPositionAndSize(Vector centerOfFlare,
                double screenSize,
                double angleOfFlare,
                double sizeOfCircleStart,
                double sizeOfCircleStop,
                double distanceOfCircle)
            {



                distance = distanceOfCircle * screenSize;
                size = sizeOfCircleStart * screenSize;
                sizeStop = sizeOfCircleStop * screenSize;
                sizeSquared = size * size;

                position = new Vector();
                // X uses sine and Y uses cosine, so angle 0 puts positive distances straight below
                // the centre, since Y grows downward. At 45 degrees a 160-pixel distance moves
                // about 113 pixels right and 113 down; negative distances fall on the opposite
                // side.
                position.X = centerOfFlare.X + (Math.Sin(angleOfFlare) * distance);
                position.Y = (centerOfFlare.Y) + (Math.Cos(angleOfFlare) * distance);

                // This resets the scale, so callers must set scaleY after this call or the setting
                // is lost.
                scaleX = 1;
                scaleY = 1;
            }

            public LensCircle() { }

        }


        /// <summary>
        /// Builds the twelve circles of the standard layout. Only the three circles at distance 0
        /// scale with intensity; the others have fixed sizes and distances given as fractions of
        /// the size argument.
        /// </summary>
        public LensCircle[] SetUpForFlare1(double width, double height, double angleOfFlare, double size, double intensity)
        {
            LensCircle[] lensCircles = new LensCircle[12];
            // The centre is placed within the selection by Amount1. Amount1 ranges from -1 to 1,
            // so -1 is the left or top edge, 0 the middle and 1 the right or bottom edge.
            Rectangle selection = EnvironmentParameters.GetSelection(EnvironmentParameters.SourceSurface.Bounds).GetBoundsInt();
            // The centre maps -1..1 across the selection box. For example, with selection.Left
            // 100, width 400 and First 0, x is 100 + 1 * 400 / 2 = 300; First -1 gives 100 and
            // First 1 gives 500.
            Vector centerOfFlare = new Vector(selection.Left + (1 + Amount1.First) * width / 2, selection.Top + (1 + Amount1.Second) * height / 2);

            lensCircles[0] = new LensCircle();
            lensCircles[0].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.5 * intensity, 0f, 0f);
            lensCircles[0].colorStart = ColorBgra.FromBgra(96, 128, 255, 255);
            lensCircles[0].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

            // Index 8 is filled before 1. Render sums every contribution and clamps only at the
            // end, so the order of the array does not change the result.
            lensCircles[8] = new LensCircle();
            lensCircles[8].setPositionAndSize(centerOfFlare, size, angleOfFlare, 1.1 * intensity, 0f, 0f);
            lensCircles[8].colorStart = ColorBgra.FromBgra(126, 140, 168, 255);
            lensCircles[8].colorEnd = ColorBgra.FromBgra(0, 0, 0, 230);

            lensCircles[1] = new LensCircle();
            lensCircles[1].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.7 * intensity, 0f, 0f);
            lensCircles[1].colorStart = ColorBgra.FromBgra(64, 64, 0, 255);
            lensCircles[1].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

            lensCircles[2] = new LensCircle();
            lensCircles[2].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.04, 0f, 0.31);
            lensCircles[2].colorStart = ColorBgra.FromBgra(10, 0, 0, 255);
            lensCircles[2].colorEnd = ColorBgra.FromBgra(54, 12, 12, 220);

            lensCircles[3] = new LensCircle();
            lensCircles[3].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.04, 0f, -0.23);
            lensCircles[3].colorStart = ColorBgra.FromBgra(0, 0, 0, 255);
            lensCircles[3].colorEnd = ColorBgra.FromBgra(128, 0, 0, 220);

            lensCircles[4] = new LensCircle();
            // A nonzero stop size makes this a ring: pixels closer than sizeStop to its centre get
            // nothing from it.
            lensCircles[4].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.07, 0.04, 0.4);
            lensCircles[4].colorStart = ColorBgra.FromBgra(124, 26, 36, 255);
            lensCircles[4].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

            lensCircles[5] = new LensCircle();
            lensCircles[5].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.03, 0f, 0.61);
            lensCircles[5].colorStart = ColorBgra.FromBgra(10, 0, 0, 255);
            lensCircles[5].colorEnd = ColorBgra.FromBgra(20, 5, 0, 220);

            lensCircles[6] = new LensCircle();
            lensCircles[6].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.07, 0f, 0.7);
            lensCircles[6].colorStart = ColorBgra.FromBgra(0, 0, 0, 255);
            lensCircles[6].colorEnd = ColorBgra.FromBgra(10, 12, 20, 220);

            lensCircles[7] = new LensCircle();
            lensCircles[7].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.12, 0f, 0.92);
            lensCircles[7].colorStart = ColorBgra.FromBgra(10, 0, 0, 255);
            lensCircles[7].colorEnd = ColorBgra.FromBgra(64, 20, 0, 220);

            lensCircles[9] = new LensCircle();
            lensCircles[9].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.087, 0.07, -0.64);
            lensCircles[9].colorStart = ColorBgra.FromBgra(0, 0, 0, 255);
            lensCircles[9].colorEnd = ColorBgra.FromBgra(20, 0, 0, 220);

            lensCircles[10] = new LensCircle();
            lensCircles[10].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.1, 0f, -0.94);
            lensCircles[10].colorStart = ColorBgra.FromBgra(10, 0, 0, 155);
            lensCircles[10].colorEnd = ColorBgra.FromBgra(30, 22, 20, 220);

            lensCircles[11] = new LensCircle();
            lensCircles[11].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.2, 0f, -0.8);
            lensCircles[11].colorStart = ColorBgra.FromBgra(60, 0, 0, 255);
            lensCircles[11].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

            return lensCircles;

        }

        /// <summary>
        /// Builds the layout shown as "Blue" in the Type list. It has the same centre formula and
        /// also twelve circles, but three of them scale with intensity and two are stretched into
        /// streaks.
        /// </summary>
        public LensCircle[] SetUpForFlareBlue(double width, double height, double angleOfFlare, double size, double intensity)
        {
            LensCircle[] lensCircles = new LensCircle[12];
            Rectangle selection = EnvironmentParameters.GetSelection(EnvironmentParameters.SourceSurface.Bounds).GetBoundsInt();
            Vector centerOfFlare = new Vector(selection.Left + (1 + Amount1.First) * width / 2, selection.Top + (1 + Amount1.Second) * height / 2);

            lensCircles[0] = new LensCircle();
            lensCircles[0].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.3 * intensity, 0f, 0f);
            lensCircles[0].colorStart = ColorBgra.FromBgra(255, 255, 255, 255);
            lensCircles[0].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

            lensCircles[1] = new LensCircle();
            lensCircles[1].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.5 * intensity, 0f, 0f);
            lensCircles[1].colorStart = ColorBgra.FromBgra(128, 128, 128, 255);
            lensCircles[1].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

            lensCircles[2] = new LensCircle();
            lensCircles[2].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.97 * intensity, 0f, 0f);
            lensCircles[2].colorStart = ColorBgra.FromBgra(255, 0, 0, 255);
            lensCircles[2].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

            lensCircles[3] = new LensCircle();
            lensCircles[3].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.1, 0f, 0.5);
            lensCircles[3].colorStart = ColorBgra.FromBgra(12, 0, 0, 255);
            lensCircles[3].colorEnd = ColorBgra.FromBgra(34, 10, 0, 220);

            lensCircles[4] = new LensCircle();
            lensCircles[4].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.04, 0f, -0.43);
            lensCircles[4].colorStart = ColorBgra.FromBgra(64, 0, 0, 255);
            lensCircles[4].colorEnd = ColorBgra.FromBgra(128, 0, 0, 220);

            lensCircles[5] = new LensCircle();
            lensCircles[5].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.07, 0.04, 0.4);
            lensCircles[5].colorStart = ColorBgra.FromBgra(124, 26, 36, 255);
            lensCircles[5].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

            lensCircles[6] = new LensCircle();
            lensCircles[6].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.03, 0f, 0.59);
            lensCircles[6].colorStart = ColorBgra.FromBgra(24, 16, 36, 255);
            lensCircles[6].colorEnd = ColorBgra.FromBgra(0, 0, 20, 220);

            lensCircles[7] = new LensCircle();
            lensCircles[7].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.08, 0.04, 0.81);
            lensCircles[7].colorStart = ColorBgra.FromBgra(124, 26, 36, 255);
            lensCircles[7].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

            lensCircles[8] = new LensCircle();
            lensCircles[8].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.16, 0f, 0.93);
            lensCircles[8].colorStart = ColorBgra.FromBgra(0, 0, 0, 255);
            lensCircles[8].colorEnd = ColorBgra.FromBgra(32, 0, 0, 220);

            lensCircles[9] = new LensCircle();
            lensCircles[9].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.065, 0.04, -0.51);
            lensCircles[9].colorStart = ColorBgra.FromBgra(124, 26, 36, 255);
            lensCircles[9].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

            lensCircles[10] = new LensCircle();
            // With scaleY 30, vertical offsets count thirty times as much, so the disc flattens
            // into a horizontal streak. At width 400 the radius is 260 pixels across but only
            // about 8.7 pixels up and down.
            lensCircles[10].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.65, 0f, -0f);
            lensCircles[10].colorStart = ColorBgra.FromBgra(255, 26, 36, 255);
            lensCircles[10].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);
            // Must follow setPositionAndSize, which resets scaleY to 1.
            lensCircles[10].scaleY = 30;

            lensCircles[11] = new LensCircle();
            lensCircles[11].setPositionAndSize(centerOfFlare, size, angleOfFlare, 0.65, 0, -0);
            lensCircles[11].colorStart = ColorBgra.FromBgra(32, 32, 84, 255);
            lensCircles[11].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);
            lensCircles[11].scaleY = 70;

            return lensCircles;

        }

        /// <summary>
        /// Recomputes the flare for one rectangle and writes every pixel in it: the source colour
        /// plus every covering circle's colour, each channel clamped to 0..255.
        /// </summary>
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

            // Width and height of the selection. Width also serves as magnitude, so every circle's
            // size and distance scales with the selection's width, while height only places the
            // centre.
            double sizeOfFlare = selection.Right - selection.Left;
            double size = selection.Bottom - selection.Top;

            // Degrees to radians; for example, 45 becomes about 0.785.
            double angleOfFlareRadians = Amount2 * 3.1415926 / 180;
            double magnitude = sizeOfFlare;

            LensCircle[] circles;
            // Option 0 takes the standard layout and any other value takes the second one.
            if (Amount4 == 0)
            {
                circles = SetUpForFlare1(sizeOfFlare, size, angleOfFlareRadians, magnitude, Amount3);
            }
            else
            {
                circles = SetUpForFlareBlue(sizeOfFlare, size, angleOfFlareRadians, magnitude, Amount3);
            }

            // Reused for every pixel. vals keeps double sums so that totals above 255 can be
            // clamped before they are narrowed to bytes.
            Vector circleHelper = new Vector();
            double[] vals = new double[4];

            ColorBgra source;
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = (rect.Left); x < rect.Right; x++)
                {
                    source = src[x, y];

                    vals[0] = source.R;
                    vals[1] = source.G;
                    vals[2] = source.B;
                    vals[3] = source.A;

                    for (int a = 0; a < circles.Length; a++)
                    {
                        LensCircle circle = circles[a];
                        // The offset from the circle's centre is scaled per axis; a scaleY above 1
                        // squeezes the shape vertically.
                        circleHelper.X = (x - circle.position.X) * circle.scaleX;
                        circleHelper.Y = (y - circle.position.Y) * circle.scaleY;

                        // The pixel must be inside the outer radius and not inside the inner one.
                        // The cheap squared test runs first, so Length is only computed for
                        // candidates.
                        if (circleHelper.LengthSquared < circle.sizeSquared && circleHelper.Length >= circle.sizeStop)
                        {
                            // Runs from sizeStop / size up to just under 1, so a solid disc starts
                            // at colorStart at its centre and nears colorEnd at its rim.
                            double rat = circleHelper.Length / circle.size;

                            source = interpolateColour(circle.colorStart, circle.colorEnd, (float)rat);
                            // The blend is purely additive, alpha included, so overlapping circles
                            // brighten each other until the clamp.
                            vals[0] += source.R;
                            vals[1] += source.G;
                            vals[2] += source.B;
                            vals[3] += source.A;
                        }
                    }

                    // Clamping here means the byte casts below always get values within 0..255.
                    for (int c = 0; c < 4; c++)
                    {
                        if (vals[c] > 255) { vals[c] = 255; }
                        else if (vals[c] < 0) { vals[c] = 0; }
                    }

                    // source may still hold the last circle's colour, but all four channels are
                    // overwritten, so only the sums matter.
                    source.R = (byte)vals[0];
                    source.G = (byte)vals[1];
                    source.B = (byte)vals[2];
                    source.A = (byte)vals[3];

                    dst[x, y] = source;
                }
            }
        }

        /// <summary>
        /// Blends each channel separately with the same fraction.
        /// </summary>
        private ColorBgra interpolateColour(ColorBgra start, ColorBgra end, float alpha)
        {
            // Black is only a starting value; all four channels are replaced below.
            ColorBgra output = ColorBgra.Black;
            output.R = interpolateValueByteOutput(start.R, end.R, alpha);
            output.G = interpolateValueByteOutput(start.G, end.G, alpha);
            output.B = interpolateValueByteOutput(start.B, end.B, alpha);
            output.A = interpolateValueByteOutput(start.A, end.A, alpha);
            return output;
        }

        private byte interpolateValueByteOutput(float start, float end, float alpha)
        {
            // Linear blend, for example a start of 96, an end of 0 and alpha 0.5 give 48. The
            // clamp below keeps results in range if alpha leaves 0..1.
            float result = ((end - start) * alpha) + start;
            if (result > 255)
            {
                result = 255;
            }
            else if (result < 0)
            {
                result = 0;
            }

            // The cast truncates, so 47.9 becomes 47.
            byte help = (byte)result;
            return help;
        }
    }
}

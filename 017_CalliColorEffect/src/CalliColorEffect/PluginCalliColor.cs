/*
 * Defines a configurable Paint.NET effect that draws a fan of cubic Bezier curves across the
 * selection, plus the support-info class the host reads for the plugin's about details. The host
 * builds the property collection and dialog, then passes each confirmed token to OnSetRenderInfo,
 * which copies the values into private fields. OnRender then calls Render once per region of
 * interest, and Render reads only those fields and the environment. Render maps four user control
 * points from a -1..1 frame onto the selection bounds, spreads the two inner points along a
 * direction set by the angle and width settings, and strokes one curve per iteration in a colour
 * chosen by the colouring option. Each tile recomputes the same geometry from the selection alone
 * and clips drawing to its own rectangle, so the tiles join into one continuous image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using CalliColour.Properties;

namespace CalliColorEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Sample Author";
            }
        }

        public string Copyright
        {
            get
            {
                // Expects the assembly to carry an AssemblyCopyrightAttribute; indexing [0] of an
                // empty attribute array throws IndexOutOfRangeException rather than returning
                // null.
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
                // Reports the assembly's own version number, so it follows the build settings
                // rather than any string written here.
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

#region CalliColorEffectPlugin
    
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="CalliColour")]
    public class CalliColorEffectPlugin
        : PropertyBasedEffect
    {
        /// <summary>
        /// Keys that tie each property created in OnCreatePropertyCollection to its dialog control
        /// in OnCreateConfigUI and to its read in OnSetRenderInfo; the same member must be used in
        /// all three places.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6,
            Amount7,
            Amount8,
            Amount9,
            Amount10
        }

        /// <summary>
        /// Render compares these members as bytes, so their declared order decides which switch
        /// branch each dialog entry selects: options 1 to 3 are rainbows, 4 keeps the primary
        /// colour, 5 uses secondary, 6 blends the two, and 7 samples the source.
        /// </summary>
        public enum Amount9Options
        {
            Amount9Option1,
            Amount9Option2,
            Amount9Option3,
            Amount9Option4,
            Amount9Option5,
            Amount9Option6,
            Amount9Option7
        };


        #region private variables ////////////////////////////////////////////////////////

        /// <summary>
        /// These initial values only matter before the first OnSetRenderInfo call, which overwrites
        /// every field from the token. The pairs start at (0,0), the case Render replaces with a
        /// fixed layout when all four are zero.
        /// </summary>
        private int Amount1 = 10;
        private Pair<double, double> Amount2 = Pair.Create(0.0, 0.0);
        private Pair<double, double> Amount3 = Pair.Create(0.0, 0.0);
        private Pair<double, double> Amount4 = Pair.Create(0.0, 0.0);
        private Pair<double, double> Amount5 = Pair.Create(0.0, 0.0);
        private double Amount6 = 45.0;
        private double Amount7 = 200.0;
        private int Amount8 = 1;
        /// <summary>
        /// Holds the ordinal of the selected Amount9Options member.
        /// </summary>
        private byte Amount9;
        /// <summary>
        /// When set, Render draws the unspread guide curve and markers for the four control points
        /// on top of the result.
        /// </summary>
        private bool Amount10;

        #endregion


        public static string StaticName 
          { get { return "CalliColour"; }}

        public static System.Drawing.Image StaticIcon 
            { get { return CalliColour.Properties.Resources.CalliColour; } }

        /// <summary>
        /// Registers the name, icon and submenu with the host; the Configurable flag makes the host
        /// open the dialog built in OnCreateConfigUI.
        /// </summary>
        public CalliColorEffectPlugin()
            : base(StaticName,
            StaticIcon,
            "Iterative lines",
            EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// Iteration count has a minimum of 1, which keeps Render's divisions by it nonzero.
        /// Control points range -2..2, so a point can sit up to half a selection width or height
        /// beyond each edge. The angle is in degrees from -180 to 180.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            props.Add(new Int32Property(PropertyNames.Amount1, 10, 1, 500));
            props.Add(new DoubleVectorProperty(PropertyNames.Amount2, Pair.Create(-0.9, -0.9), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            props.Add(new DoubleVectorProperty(PropertyNames.Amount3, Pair.Create(-0.4, -0.9), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            props.Add(new DoubleVectorProperty(PropertyNames.Amount4, Pair.Create(0.4, 0.9), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            props.Add(new DoubleVectorProperty(PropertyNames.Amount5, Pair.Create(0.9, 0.9), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            props.Add(new DoubleProperty(PropertyNames.Amount6, 45.0, -180.0, 180.0));
            props.Add(new DoubleProperty(PropertyNames.Amount7, 200.0, 0.0, 1000.0));
            props.Add(new Int32Property(PropertyNames.Amount8, 1, 1, 100));
            // Default index 0 selects the first rainbow option.
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount9Options>(PropertyNames.Amount9, 0, false));
            props.Add(new BooleanProperty(PropertyNames.Amount10, false));
            return new PropertyCollection(props);
        }


        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            // Starts from the default controls, then adjusts labels, step sizes and control types
            // property by property.
            ControlInfo configUI = CreateDefaultConfigUI(props);

            //-----------------------------------------------------------------------------------------------

            configUI.SetPropertyControlValue(       PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName,   "Number of lines");
            // The four point blocks differ only in their label and up-down step: 0.01 here versus
            // 0.005 for the other three.
            configUI.SetPropertyControlValue(       PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName,   "ORANGE");
            configUI.SetPropertyControlValue(       PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChangeX,  0.05);
            configUI.SetPropertyControlValue(       PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChangeX,  0.25);
            configUI.SetPropertyControlValue(       PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrementX,    0.01);
            configUI.SetPropertyControlValue(       PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChangeY,  0.05);
            configUI.SetPropertyControlValue(       PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChangeY,  0.25);
            configUI.SetPropertyControlValue(       PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrementY,    0.01);
            // Places a snapshot of the source image under the point picker so control points can
            // be set over the picture; each of the four pickers gets its own ImageResource.
            ImageResource imageResource1 = ImageResource.FromImage(this.EnvironmentParameters.SourceSurface.CreateAliasedBitmap());
            configUI.SetPropertyControlValue(       PropertyNames.Amount2, ControlInfoPropertyNames.StaticImageUnderlay, imageResource1);

            //-----------------------------------------------------------------------------------------------

            configUI.SetPropertyControlValue(       PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName,   "RED");
            configUI.SetPropertyControlValue(       PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChangeX,  0.05);
            configUI.SetPropertyControlValue(       PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChangeX,  0.25);
            configUI.SetPropertyControlValue(       PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrementX,    0.005);
            configUI.SetPropertyControlValue(       PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChangeY,  0.05);
            configUI.SetPropertyControlValue(       PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChangeY,  0.25);
            configUI.SetPropertyControlValue(       PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrementY,    0.005);
            ImageResource imageResource2 = ImageResource.FromImage(this.EnvironmentParameters.SourceSurface.CreateAliasedBitmap());
            configUI.SetPropertyControlValue(       PropertyNames.Amount3, ControlInfoPropertyNames.StaticImageUnderlay, imageResource2);

            //-----------------------------------------------------------------------------------------------

            configUI.SetPropertyControlValue(       PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName,   "MAGENTA");
            configUI.SetPropertyControlValue(       PropertyNames.Amount4, ControlInfoPropertyNames.SliderSmallChangeX,  0.05);
            configUI.SetPropertyControlValue(       PropertyNames.Amount4, ControlInfoPropertyNames.SliderLargeChangeX,  0.25);
            configUI.SetPropertyControlValue(       PropertyNames.Amount4, ControlInfoPropertyNames.UpDownIncrementX,    0.005);
            configUI.SetPropertyControlValue(       PropertyNames.Amount4, ControlInfoPropertyNames.SliderSmallChangeY,  0.05);
            configUI.SetPropertyControlValue(       PropertyNames.Amount4, ControlInfoPropertyNames.SliderLargeChangeY,  0.25);
            configUI.SetPropertyControlValue(       PropertyNames.Amount4, ControlInfoPropertyNames.UpDownIncrementY,    0.005);
            ImageResource imageResource3 = ImageResource.FromImage(this.EnvironmentParameters.SourceSurface.CreateAliasedBitmap());
            configUI.SetPropertyControlValue(       PropertyNames.Amount4, ControlInfoPropertyNames.StaticImageUnderlay, imageResource3);

            //-----------------------------------------------------------------------------------------------

            configUI.SetPropertyControlValue(       PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName,   "BLUE");
            configUI.SetPropertyControlValue(       PropertyNames.Amount5, ControlInfoPropertyNames.SliderSmallChangeX,  0.05);
            configUI.SetPropertyControlValue(       PropertyNames.Amount5, ControlInfoPropertyNames.SliderLargeChangeX,  0.25);
            configUI.SetPropertyControlValue(       PropertyNames.Amount5, ControlInfoPropertyNames.UpDownIncrementX,    0.005);
            configUI.SetPropertyControlValue(       PropertyNames.Amount5, ControlInfoPropertyNames.SliderSmallChangeY,  0.05);
            configUI.SetPropertyControlValue(       PropertyNames.Amount5, ControlInfoPropertyNames.SliderLargeChangeY,  0.25);
            configUI.SetPropertyControlValue(       PropertyNames.Amount5, ControlInfoPropertyNames.UpDownIncrementY,    0.005);
            ImageResource imageResource4 = ImageResource.FromImage(this.EnvironmentParameters.SourceSurface.CreateAliasedBitmap());
            configUI.SetPropertyControlValue(       PropertyNames.Amount5, ControlInfoPropertyNames.StaticImageUnderlay, imageResource4);

            //-----------------------------------------------------------------------------------------------

            configUI.SetPropertyControlValue(       PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName,   "Offset angle");
            // Shows the value as a dial; it stays in degrees, and Render converts it to radians.
            configUI.SetPropertyControlType(        PropertyNames.Amount6, PropertyControlType.AngleChooser);

            //-----------------------------------------------------------------------------------------------

            configUI.SetPropertyControlValue(       PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName,          "Overall width");
            // Step sizes for the overall width, which Render uses as the pixel length of the
            // spread.
            configUI.SetPropertyControlValue(       PropertyNames.Amount7, ControlInfoPropertyNames.SliderLargeChange,   0.25);
            configUI.SetPropertyControlValue(       PropertyNames.Amount7, ControlInfoPropertyNames.SliderSmallChange,    0.05);
            configUI.SetPropertyControlValue(       PropertyNames.Amount7, ControlInfoPropertyNames.UpDownIncrement,      0.01);

            //-----------------------------------------------------------------------------------------------

            configUI.SetPropertyControlValue(       PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Individual line width");

            //-----------------------------------------------------------------------------------------------

            configUI.SetPropertyControlValue(       PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "Colouring");
            // Looks up the list control so each enum member can be relabelled; the labels describe
            // the colour order produced by the matching switch cases in Render.
            PropertyControlInfo Amount9Control = configUI.FindControlForPropertyName(PropertyNames.Amount9);
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option1, "YRMBCG Rainbow");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option2, "MBCGYR Rainbow");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option3, "CGYRMB Rainbow");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option4, "Primary");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option5, "Secondary");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option6, "Primary to Secondary");
            Amount9Control.SetValueDisplayName(Amount9Options.Amount9Option7, "From backgound (makes backgound clear)");

            //-----------------------------------------------------------------------------------------------

            configUI.SetPropertyControlValue(       PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, String.Empty);
            // The label is blanked so that only this description text accompanies the checkbox.
            configUI.SetPropertyControlValue(       PropertyNames.Amount10, ControlInfoPropertyNames.Description, "show control points (uncheck before 'OK')");

            //-----------------------------------------------------------------------------------------------

            return configUI;
        }

        /// <summary>
        /// Copies every token value into the private fields before rendering. Render reads only
        /// these fields, so a property left out here would render with its previous or initial
        /// value. The choice value is an enum boxed as object; it is unboxed to int, then narrowed
        /// to byte to match the switch cases.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount5).Value;
            Amount6 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount6).Value;
            Amount7 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount7).Value;
            Amount8 = newToken.GetProperty<Int32Property>(PropertyNames.Amount8).Value;
            Amount9 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount9).Value;
            Amount10 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount10).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
      props[ControlInfoPropertyNames.WindowTitle].Value = "CalliColour                 July 2014     Sample Author";
            base.OnCustomizeConfigUIWindowProperties(props);
        }


        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // Regions are rendered independently; the early return only skips the loop when the
            // host passes no regions.
            if (length == 0) return;
            for (int i = startIndex; i < (startIndex + length); ++i)
            {
                // Render is called once for each rectangle in this slice of rois.
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        // Renders the effect. Please see the Effects SDK for more information about tiled effect rendering.
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            // Geometry comes from the selection's integer bounding box, not from the tile, so
            // every tile computes identical control points and curves.
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            ColorBgra primaryColor = EnvironmentParameters.PrimaryColor;
            ColorBgra secondaryColor = EnvironmentParameters.SecondaryColor;

            // Each tile starts from the source pixels, so the curves are drawn over the original
            // image.
            dst.CopySurface(src, rect.Location, rect);

            // In source-colour mode the tile is made fully transparent first, leaving only the
            // curves, which take their colours from the source.
            if (Amount9 == (byte)Amount9Options.Amount9Option7)
            {
                ColorBgra trans = ColorBgra.Transparent;
                dst.Clear(rect, trans);
            }

            int lineWidth = Amount8;
            int top = selection.Top;
            int bottom = selection.Bottom;
            int left = selection.Left;
            int right = selection.Right;

            int height = bottom - top;
            int width = right - left;
            // The integer division happens before the cast, so an odd size loses its half pixel: a
            // width of 201 gives 100.0.
            double halfWidth = (double)(width / 2);
            double halfHeight = (double)(height / 2);

            double pi = Math.PI;
            int iterations = Amount1;
            double c1x = Amount2.First;
            double c1y = Amount2.Second;
            double c2x = Amount3.First;
            double c2y = Amount3.Second;
            double c3x = Amount4.First;
            double c3y = Amount4.Second;
            double c4x = Amount5.First;
            double c4y = Amount5.Second;

            // If all eight coordinates are zero, all four points would map to the selection centre
            // and the curve would collapse to a point, so a fixed layout is substituted.
            if ((c1x == 0.0) && (c1y == 0.0) && (c2x == 0.0) && (c2y == 0.0) && (c3x == 0.0) && (c3y == 0.0) && (c4x == 0.0) && (c4y == 0.0))
            {
                c1x = -0.75;
                c1y = -0.75;
                c2x = -0.5;
                c2y = -0.75;
                c3x = 0.0;
                c3y = 0.75;
                c4x = 0.25;
                c4y = 0.75;
            }

            // Maps a coordinate from the -1..1 frame to pixels: -1 is the left or top edge, 0 the
            // centre, and 1 the right or bottom edge. With left 0, width 200 and c1x -0.9: 0 + 0.1
            // * 100 = 10.
            int cp1x = (int)((double)left + ((c1x + 1) * halfWidth));
            int cp1y = (int)((double)top + ((c1y + 1) * halfHeight));
            int cp2x = (int)((double)left + ((c2x + 1) * halfWidth));
            int cp2y = (int)((double)top + ((c2y + 1) * halfHeight));
            int cp3x = (int)((double)left + ((c3x + 1) * halfWidth));
            int cp3y = (int)((double)top + ((c3y + 1) * halfHeight));
            int cp4x = (int)((double)left + ((c4x + 1) * halfWidth));
            int cp4y = (int)((double)top + ((c4y + 1) * halfHeight));

            // Vector from C4 to C1; its direction feeds the spread direction below.
            double DX = (double)(cp1x - cp4x);
            double DY = (double)(cp1y - cp4y);
            double angle0 = Math.Atan2(DY, DX);    // Angle of C1 to C4
            double angle = angle0 + pi / 2.0 + pi * (Amount6 / 180) - pi * 0.25; // angle offset by 90 degrees and then user input
            // The spread vector is (sin, cos) of the angle, scaled by Amount7, so its length is
            // always Amount7 pixels. Its direction turns with the C4-to-C1 angle and the user
            // offset; at the default 45 degrees, the -pi/4 term cancels the offset.
            double distinguishWidth = (double)(Math.Sin(angle) * Amount7);
            double distinguishHeight = (double)(Math.Cos(angle) * Amount7);

            // Wraps the destination surface so GDI+ can draw on it. The clip keeps this call's
            // strokes inside its own tile.
            RenderArgs fromRend = new RenderArgs(dst);

            Graphics g = fromRend.Graphics;
            g.SetClip(rect);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            Pen pen1 = new Pen(Color.Orange);  // Pens for control lines, not used in main drawing
            pen1.Width = 5;
            Pen pen2 = new Pen(Color.Red);
            pen2.Width = 5;
            Pen pen3 = new Pen(Color.Magenta);
            pen3.Width = 5;
            Pen pen4 = new Pen(Color.Black);
            pen4.Width = 5;
            Pen Wpen5 = new Pen(Color.White);
            Wpen5.Width = 2;
            Pen pen6 = new Pen(Color.Blue);
            pen6.Width = 5;

            // This pen is used unchanged only by the "Primary" option. Every other option recolours
            // it on each pass.
            Pen myPen = new Pen(Color.FromArgb(primaryColor.A, primaryColor.R, primaryColor.G, primaryColor.B));
            myPen.Width = (float)lineWidth;

            PointF p1 = new PointF((float)cp1x, (float)cp1y);    // Main points of line
            PointF p2 = new PointF((float)cp2x, (float)cp2y);
            PointF p3 = new PointF((float)cp3x, (float)cp3y);
            PointF p4 = new PointF((float)cp4x, (float)cp4y);

            // Half the spread, used to centre the fan of curves on the original inner control
            // points.
            double SpacrW = (double)distinguishWidth / 2.0;
            double SpacrH = (double)distinguishHeight / 2.0;
            double SpacrW2 = (double)distinguishWidth / 4.0;
            double SpacrH2 = (double)distinguishHeight / 4.0;
            // Per-curve step along the spread; Amount1 is at least 1 because of its property
            // range.
            double lineW = (double)distinguishWidth / (double)iterations;
            double lineH = (double)distinguishHeight / (double)iterations;

            for (int n = 0; n < iterations; n++)
            {
                // Curve n shifts its inner points by n*step - half spread + step/2, so the offsets
                // are symmetric: with 10 curves and 100 pixels of x spread, they run -45, -35,
                // ..., 45. Only the inner points move.
                double sumW = (double)n * lineW;
                double sumH = (double)n * lineH;
                // For main line
                int P2X = (int)((double)cp2x + sumW - SpacrW + (lineW / 2.0)); // Offset control points for distingish
                int P2Y = (int)((double)cp2y + sumH - SpacrH + (lineH / 2.0));
                PointF eq2 = new PointF((float)P2X, (float)P2Y);

                int P3X = (int)((double)cp3x + sumW - SpacrW + (lineW / 2.0));
                int P3Y = (int)((double)cp3y + sumH - SpacrH + (lineH / 2.0));
                PointF eq3 = new PointF((float)P3X, (float)P3Y);

                // Fraction runs from 1/N up to 1, so the last curve lands exactly at the end of
                // the colour cycle and of the blend.
                double fraction = (double)(n + 1) / iterations;
                // Maps sine to 0..256; the clamp is needed because sin = 1 gives 256. With N = 4
                // and n = 0, fraction 0.25 gives red 256, which is clamped to 255. Green and blue
                // use the same curve, offset by about a third and two thirds of a turn.
                int red = (int)(Math.Sin((fraction * pi * 2.0)) * 128 + 128);
                if (red > 255) red = 255;
                int green = (int)(Math.Sin((fraction * pi * 2.0 + pi * 0.666)) * 128 + 128);   // 3rd of a cirle diiference in angle
                if (green > 255) green = 255;
                int blue = (int)(Math.Sin((fraction * pi * 2.0 + pi * 1.333)) * 128 + 128);   // 3rd of a cirle diiference in angle
                if (blue > 255) blue = 255;

                // Each case sets colour and width on every pass; Amount9Option4 has no case and
                // falls through to default.
                switch (Amount9)
                {
                    case (byte)Amount9Options.Amount9Option1:
                        myPen.Color = Color.FromArgb(255, red, green, blue);
                        myPen.Width = (float)lineWidth;
                        break;
                    case (byte)Amount9Options.Amount9Option2:
                        // Rotating the same three channel values shifts where the cycle starts,
                        // which gives the other rainbow orders.
                        myPen.Color = Color.FromArgb(255, green, blue, red);
                        myPen.Width = (float)lineWidth;
                        break;
                    case (byte)Amount9Options.Amount9Option3:
                        myPen.Color = Color.FromArgb(255, blue, red, green);
                        myPen.Width = (float)lineWidth;
                        break;
                    case (byte)Amount9Options.Amount9Option5:
                        myPen.Color = Color.FromArgb(secondaryColor.A, secondaryColor.R, secondaryColor.G, secondaryColor.B);
                        myPen.Width = (float)lineWidth;
                        break;
                    case (byte)Amount9Options.Amount9Option6:
                        // Blends linearly from primary toward secondary: with N = 4 the curves use
                        // 75/25, 50/50 and 25/75, then pure secondary. Alpha is fixed at 255 here,
                        // while options 5 and 7 carry their colour's own alpha.
                        double alpha = 1.0 - fraction;
                        red   = (int)((alpha * (double)primaryColor.R) + (fraction * (double)secondaryColor.R));
                        green = (int)((alpha * (double)primaryColor.G) + (fraction * (double)secondaryColor.G));
                        blue  = (int)((alpha * (double)primaryColor.B) + (fraction * (double)secondaryColor.B));
                        myPen.Color = Color.FromArgb(255, red, green, blue);
                        myPen.Width = (float)lineWidth;
                        break;
                    case (byte)Amount9Options.Amount9Option7:
                        // Samples the source with bilinear filtering at this curve's shifted
                        // second control point; with wrapped sampling, coordinates outside the
                        // surface wrap around, and such points can occur because control points
                        // may lie beyond the selection.
                        ColorBgra qc = src.GetBilinearSampleWrapped((float)eq2.X, (float)eq2.Y);
                        myPen.Color = Color.FromArgb(qc.A, qc.R, qc.G, qc.B);
                        myPen.Width = (float)lineWidth;
                        break;

                    default:
                        break;
                }

                // Every curve starts at p1 and ends at p4, and only the two inner points differ,
                // so the lines fan out between shared end points.
                g.DrawBezier(myPen, p1, eq2, eq3, p4);
            }

            // The overlay is drawn into the output itself. The red curve uses the unshifted
            // points, and each control point is marked by a coloured ring with a white centre.
            if (Amount10)
            {
                g.DrawBezier(pen2, p1, p2, p3, p4);

                g.DrawEllipse(pen1, cp1x - 5, cp1y - 5, 10, 10);
                g.DrawEllipse(Wpen5, cp1x - 3, cp1y - 3, 6, 6);
                g.DrawEllipse(pen2, cp2x - 5, cp2y - 5, 10, 10);
                g.DrawEllipse(Wpen5, cp2x - 3, cp2y - 3, 6, 6);
                g.DrawEllipse(pen3, cp3x - 5, cp3y - 5, 10, 10);
                g.DrawEllipse(Wpen5, cp3x - 3, cp3y - 3, 6, 6);
                g.DrawEllipse(pen6, cp4x - 5, cp4y - 5, 10, 10);
                g.DrawEllipse(Wpen5, cp4x - 3, cp4y - 3, 6, 6);
            }

            // Pens, the Graphics and the RenderArgs are disposed at the end of each call because
            // Render creates them anew for every tile.
            pen1.Dispose();
            pen2.Dispose();
            pen3.Dispose();
            pen4.Dispose();
            Wpen5.Dispose();
            pen6.Dispose();
            myPen.Dispose();
            g.Dispose();
            fromRend.Dispose();
        }
    }
    #endregion
}

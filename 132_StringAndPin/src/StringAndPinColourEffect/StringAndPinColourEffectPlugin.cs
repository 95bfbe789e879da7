using StringAndPin.Properties; // Contains all the information about our plugin.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace StringAndPinColourEffect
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
                // Takes the first AssemblyCopyrightAttribute on the assembly; if none is declared
                // the array is empty and indexing [0] throws.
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
    /// The attribute ties this effect to the PluginSupportInfo class above for its metadata.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "StringAndPin")]
    public class StringAndPinColourEffectPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// Ordinal of the chosen colouring option, 0 to 6 in Amount5Options order, set in
        /// OnSetRenderInfo and switched on in Render.
        /// </summary>
        private byte Amount5;

        public static string StaticName
        {
            get
            {
                return "String and Pin";  //Return the name of the effect here
            }
        }
        public static Image StaticIcon
        {
            get
            {
                return Resources.StringAndPin;  //Return the plugins icon here
            }
        }

        /// <summary>
        /// Points 1, 2 and 3 as (x, y) pairs in -2..2, where -1 is the selection's left or top edge
        /// and 1 its right or bottom edge; the defaults match those in OnCreatePropertyCollection.
        /// </summary>
        private Pair<double, double> Amount1 = Pair.Create(-1.0, -1.0);
        private Pair<double, double> Amount2 = Pair.Create(0.0, 1.0);
        private Pair<double, double> Amount3 = Pair.Create(1.0, -1.0);
        /// <summary>
        /// Line count and pen width in pixels; like the points, these are overwritten by
        /// OnSetRenderInfo before rendering.
        /// </summary>
        private int Amount4 = 50;
        private int Amount6 = 1;

        //These are the effect setting names.
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6,
        };

        /// <summary>
        /// Render compares ordinals, so Option1 to Option7 stand for 0 to 6 and their order must
        /// match the switch cases.
        /// </summary>
        public enum Amount5Options
        {
            Amount5Option1,
            Amount5Option2,
            Amount5Option3,
            Amount5Option4,
            Amount5Option5,
            Amount5Option6,
            Amount5Option7
        }

        /// <summary>
        /// Registers the name, icon and the "Iterative lines" submenu; Configurable makes the host
        /// open the settings dialog.
        /// </summary>
        public StringAndPinColourEffectPlugin()
            : base(StaticName, StaticIcon, "Iterative lines", EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {

            //Initialize effect properties with default values
            List<Property> props = new List<Property>();

            // Each axis may range over -2..2, which lets a point sit up to half a selection width
            // or height beyond either edge.
            props.Add(new DoubleVectorProperty(PropertyNames.Amount1, Pair.Create(-1.0, -1.0), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            props.Add(new DoubleVectorProperty(PropertyNames.Amount2, Pair.Create(0.0, 1.0), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            props.Add(new DoubleVectorProperty(PropertyNames.Amount3, Pair.Create(1.0, -1.0), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            // The allowed range is 1 to 500 lines. The spacing in Render divides by one less than
            // this count, but by at least 1.
            props.Add(new Int32Property(PropertyNames.Amount4, 50, 1, 500));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount5Options>(PropertyNames.Amount5, Amount5Options.Amount5Option1, false));
            // Line width from 1 to 50 pixels.
            props.Add(new Int32Property(PropertyNames.Amount6, 1, 1, 50));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            //Amount1
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "End 1");
            // On this scale the full selection spans 2 units, so a small slider step of 0.05 moves
            // the point 2.5% of the width.
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementX, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            // Shows the source image under the point picker so the point can be placed over the
            // picture.
            ImageResource thumb_1 = ImageResource.FromImage(EnvironmentParameters.SourceSurface.CreateAliasedBitmap());
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.StaticImageUnderlay, thumb_1);

            //Amount2
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Middle");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrementX, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            ImageResource thumb_2 = ImageResource.FromImage(EnvironmentParameters.SourceSurface.CreateAliasedBitmap());
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.StaticImageUnderlay, thumb_2);

            //Amount3
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "End 2");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrementX, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            ImageResource thumb_3 = ImageResource.FromImage(EnvironmentParameters.SourceSurface.CreateAliasedBitmap());
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.StaticImageUnderlay, thumb_3);
            
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Number of lines");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Colouring");

            // Labels for the Amount5 choices, in the same order as Render's switch cases 0 to 6.
            PropertyControlInfo Amount3PropertyControl = configUI.FindControlForPropertyName(PropertyNames.Amount5);
            Amount3PropertyControl.SetValueDisplayName(Amount5Options.Amount5Option1, "YRMBCG Rainbow");
            Amount3PropertyControl.SetValueDisplayName(Amount5Options.Amount5Option2, "MBCGYR Rainbow");
            Amount3PropertyControl.SetValueDisplayName(Amount5Options.Amount5Option3, "CGYRMB Rainbow");
            Amount3PropertyControl.SetValueDisplayName(Amount5Options.Amount5Option4, "Primary");
            Amount3PropertyControl.SetValueDisplayName(Amount5Options.Amount5Option5, "Secondary");
            Amount3PropertyControl.SetValueDisplayName(Amount5Options.Amount5Option6, "Primary to Secondary");
            Amount3PropertyControl.SetValueDisplayName(Amount5Options.Amount5Option7, "Colour from source image (makes background clear)");

            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "Line width");

            return configUI;
        }

        /// <summary>
        /// Called before rendering; copies the token's values into fields so Render reads plain
        /// fields rather than the token.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {

            // Here we can take the new values they create for us and store them
            // locally so we can use them in our Render() method, which is called
            // after this method completes.
            Amount1 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount3).Value;

            Amount4 = newToken.GetProperty<Int32Property>(PropertyNames.Amount4).Value;
            // The choice value is the boxed enum; casting to int gives its ordinal, which is
            // stored as a byte.
            Amount5 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount5).Value;
            Amount6 = newToken.GetProperty<Int32Property>(PropertyNames.Amount6).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Sets only the dialog title, then lets the base class apply the rest.
        /// </summary>
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title.
            props[ControlInfoPropertyNames.WindowTitle].Value = "String and Pin           July 2014    Sample Author";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Render gets called once per tile and we need to copy over all
        /// pixels inside the specified rectangle (called "roi" for "region
        /// of interest").
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            // Renders rois[startIndex] through rois[startIndex + length - 1], each independently.
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Renders one tile. All geometry comes from the whole selection's bounds, not from rect,
        /// so every tile computes the same lines and only the clip differs; each tile redraws all
        /// lines.
        /// </summary>
        void Render(Surface dst, Surface src, Rectangle rect)
        {
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            ColorBgra PrimaryColor = EnvironmentParameters.PrimaryColor;
            ColorBgra SecondaryColor = EnvironmentParameters.SecondaryColor;
            // Starting from a copy of the source means the lines are drawn over the image.
            dst.CopySurface(src, rect.Location, rect);

            ColorBgra fill;
            // For "Colour from source image" (ordinal 6) the tile is cleared to transparent after
            // the copy, so only the lines remain; their colours are still sampled from src.
            if (Amount5 == 6)
            {
                fill = ColorBgra.Transparent;
                dst.Clear(rect, fill);
            }
            int lineWidth = Amount6;
            // Bottom and Right are one past the last pixel, so height and width are pixel counts.
            int top = selection.Top, bottom = selection.Bottom, left = selection.Left, right = selection.Right;
            int height = bottom - top;
            int width = right - left;
            // width / 2 is integer division before the conversion to double, so a width of 101
            // gives centerX 50.
            double centerX = width / 2;
            double centerY = height / 2;
            double TWO_PI = Math.PI * 2;
            int numberLines = Amount4;
            // One line has no spacing to divide: it runs from point 1 to point 2.
            double steps = Math.Max(1, numberLines - 1);
            double percentX1 = Amount1.First;
            double percentY1 = Amount1.Second;
            double percentX2 = Amount2.First;
            double percentY2 = Amount2.Second;
            double percentX3 = Amount3.First;
            double percentY3 = Amount3.Second;
            // Maps -1..1 onto the selection: with left 0 and width 200, -1 gives x 0, 0 gives 100,
            // 1 gives 200 and 2 gives 300, off the image; the int cast truncates.
            int x1 = (int)(left + (percentX1 + 1) * centerX);
            int y1 = (int)(top + (percentY1 + 1) * centerY);
            int x2 = (int)(left + (percentX2 + 1) * centerX);
            int y2 = (int)(top + (percentY2 + 1) * centerY);
            int x3 = (int)(left + (percentX3 + 1) * centerX);
            int y3 = (int)(top + (percentY3 + 1) * centerY);

            // RenderArgs wraps dst so drawing through its Graphics writes into the destination
            // surface.
            RenderArgs args = new RenderArgs(dst);

            // Clipping to the tile keeps this call from drawing into pixels of other tiles.
            Graphics graphics = args.Graphics; graphics.SetClip(rect);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // This primary-colour pen is what "Primary" (ordinal 3) draws with, since the switch
            // has no case 3 and leaves the pen unchanged.
            Pen pen = new Pen(Color.FromArgb(PrimaryColor.A, PrimaryColor.R, PrimaryColor.G, PrimaryColor.B));
            pen.Width = (float)lineWidth;

            for (int i = 0; i < numberLines; ++i)
            {
                // Line i starts i/steps of the way from point 1 to point 2. With 50
                // lines, i = 0 sits on point 1 and i = 49 on point 2.
                float p2X = (float)((x2 - x1) / steps * i) + x1;
                float p2Y = (float)((y2 - y1) / steps * i) + y1;
                PointF p1b = new PointF(p2X, p2Y);
                float p3X = (float)((x3 - x2) / steps * i) + x2;
                float p3Y = (float)((y3 - y2) / steps * i) + y2;
                PointF p3b = new PointF(p3X, p3Y);

                // distFract runs from 1/numberLines for the first line to exactly 1 for the last;
                // it drives both the rainbow phase and the primary-to-secondary blend.
                double distFract = (i + 1) / (double)numberLines;
                // Three sines about a third of a cycle apart form a hue wheel; a sine of 1 gives
                // 256, hence the clamp, while -1 gives 0. With 4 lines the first has distFract
                // 0.25, giving r 255, g about 64 and b about 63.
                int r = (int)(Math.Sin(distFract * TWO_PI) * 128 + 128);
                if (r > 255) r = 255;
                int g = (int)(Math.Sin(distFract * TWO_PI + TWO_PI * .333) * 128 + 128);
                if (g > 255) g = 255;
                int b = (int)(Math.Sin(distFract * TWO_PI + Math.PI * 1.333) * 128 + 128);
                if (b > 255) b = 255;
                // Cases 0 to 2 rotate the same r, g, b into different channels, and case 4 uses
                // the secondary colour.
                switch (Amount5)
                {
                    case 0:
                        pen = new Pen(Color.FromArgb(255, r, g, b));
                        break;
                    case 1:
                        pen = new Pen(Color.FromArgb(255, g, b, r));
                        break;
                    case 2:
                        pen = new Pen(Color.FromArgb(255, b, r, g));
                        break;
                    case 4:
                        pen = new Pen(Color.FromArgb(SecondaryColor.A, SecondaryColor.R, SecondaryColor.G, SecondaryColor.B));
                        break;
                    case 5:
                        // Linear blend by distFract: with 4 lines the first is 75% primary and 25%
                        // secondary and the last is pure secondary; alpha is always 255.
                        double rx = 1 - distFract;
                        r = (int)(rx * PrimaryColor.R + distFract * SecondaryColor.R);
                        g = (int)(rx * PrimaryColor.G + distFract * SecondaryColor.G);
                        b = (int)(rx * PrimaryColor.B + distFract * SecondaryColor.B);
                        pen = new Pen(Color.FromArgb(255, r, g, b));
                        break;
                    case 6:
                        // Samples the source at the line's start point; wrapped sampling still
                        // yields a colour when that point lies outside the image.
                        ColorBgra cBase = src.GetBilinearSampleWrapped(p1b.X, p1b.Y);
                        pen = new Pen(Color.FromArgb(cBase.A, cBase.R, cBase.G, cBase.B));
                        break;
                }

                // Pens created in the switch start at width 1, so the chosen width is set again
                // for every line.
                pen.Width = (float)lineWidth;
                graphics.DrawLine(pen, p1b, p3b);
            }

            // Release the pen, Graphics and RenderArgs once the tile's lines are drawn.
            pen.Dispose();
            graphics.Dispose();
            args.Dispose();
        }
    }
}

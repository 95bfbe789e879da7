/*
 * A Paint.NET effect that fills every pixel that is not fully opaque with a two-colour gradient
 * trail, running from a chosen center point out to the opaque shapes beyond it. The property
 * collection and config UI define two colours and a center point. OnSetRenderInfo copies the
 * chosen values into fields, and OnRender passes each region of interest to Render, which reads
 * only the source surface and writes the destination. For each such pixel, Render walks outward
 * from the center through that pixel until it meets a pixel with alpha above 127 or leaves the
 * selection bounds. It then blends the two colours by the ratio of the two distances.
 */
using PaintDotNet;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using PaintDotNet.Effects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace trail3dEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Sam Lee";
            }
        }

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
                return this.GetType().Assembly.GetName().Version;
            }
        }

        public System.Uri WebsiteUri
        {
            get
            {
                return new System.Uri("http://www.getpaint.net/redirect/plugins.html");
            }
        }
    }

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="trail3d")]
    public class trail3dEffectPlugin: PropertyBasedEffect
    {
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3
        }

        public static string StaticName
        {
            get
            {
                return "Trail 3d";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(trail3dEffectPlugin), "traico.png");
            }
        }

        /// <summary>
        /// Defaults only; OnSetRenderInfo overwrites all three fields from the token before any
        /// rendering.
        /// </summary>
        ColorBgra Amount1 = ColorBgra.FromBgr(255, 255, 255);
        ColorBgra Amount2 = ColorBgra.FromBgr(0, 0, 0);
        Pair<double, double> Amount3 = Pair.Create(-1.0, 0.0);

        public trail3dEffectPlugin()
            : base(StaticName, StaticIcon, "Object", EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            // Prepare ui props for render thread
            List<Property> props = new List<Property>();
            // Colours are stored as packed opaque RGB ints in the range 0 to 0xffffff; the default
            // is the primary colour with alpha forced to 255.
            props.Add(new Int32Property(PropertyNames.Amount1, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.PrimaryColor.B, EnvironmentParameters.PrimaryColor.G, EnvironmentParameters.PrimaryColor.R, 255)), 0, 0xffffff));
            props.Add(new Int32Property(PropertyNames.Amount2, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.SecondaryColor.B, EnvironmentParameters.SecondaryColor.G, EnvironmentParameters.SecondaryColor.R, 255)), 0, 0xffffff));
            // Each axis runs from -1 to +1 with default 0,0; Render maps -1 to the selection's
            // left or top edge, 0 to its middle and +1 to its right or bottom edge.
            props.Add(new DoubleVectorProperty(PropertyNames.Amount3, Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(+1.0, +1.0)));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Center colour");
            configUI.SetPropertyControlType(PropertyNames.Amount1, PropertyControlType.ColorWheel);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Edge colour");
            configUI.SetPropertyControlType(PropertyNames.Amount2, PropertyControlType.ColorWheel);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Center point");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChangeX, 0.050);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChangeX, 0.250);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrementX, 0.010);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChangeY, 0.050);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChangeY, 0.250);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrementY, 0.010);

            Surface surface = EnvironmentParameters.SourceSurface;
            Bitmap crop = surface.CreateAliasedBitmap();

            // Shows the source image behind the center-point picker so the point can be placed on
            // the picture.
            ImageResource preview = ImageResource.FromImage(crop);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.StaticImageUnderlay, preview);

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {    
            // Token values are copied into fields here so that Render, called per region, reads
            // plain fields instead of the token.
            Amount1 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount1)).Value);
            Amount2 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount2)).Value);
            Amount3 = ((DoubleVectorProperty)newToken.GetProperty(PropertyNames.Amount3)).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "Trail 3d";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // An empty batch of regions does nothing.
            if (length == 0) return;
            for (int i = startIndex; i < (startIndex + length); ++i)
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
        }

        private void Render(Surface dst, Surface src, Rectangle rect)
        {

            // The selection's bounding box sets both the center mapping and the walk's limits.
            Rectangle Ha = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            int width = (Ha.Right-Ha.Left) / 2 ; 
            int height = (Ha.Bottom-Ha.Top) / 2 ;

            // Example: selection left 0 and width 200 give width 100; First = 0 gives c = 100, and
            // First = -1 gives c = 0.
            double c = width  * (Amount3.First + 1) + Ha.Left;
            double d = height * (Amount3.Second + 1) + Ha.Top;

            int cc = (int)c;
            int dd = (int)d;

            //distance to center from corner = sqrt(a*a+b*b)
            //360 degree sweep -> distance to edge = dist to center from corner * 2

            double length = Math.Sqrt((width * width + height * height)) * 2;
            // With half-sizes 100 and 50, length = sqrt(12500) * 2 ≈ 223.6, so ce = 223; this is
            // the full diagonal of the selection box.
            int ce = (int)length;

            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    ColorBgra u = src[x, y];
                    // Only pixels that are not fully opaque are recoloured.
                    if (u.A < 255)
                    {
                        double a = (double)( x - cc );
                        double b = (double)( y - dd );
                        // Atan2 takes dx first, so sin(phi) = a/r and cos(phi) = b/r, a unit step
                        // pointing from the center through this pixel; at the center itself phi is
                        // 0 and the step points straight down.
                        double phi = Math.Atan2(a, b);

                        //dist to center from xy
                        double r = Math.Sqrt(a * a + b * b);

                        //Sweep
                        double i = Math.Sin(phi);
                        double j = Math.Cos(phi);
                        // Caps the walk so the distance from the center stays below ce; for pixels
                        // at least ce away, n is 1 or less and the loop does not run.
                        int n = ce - (int)r;
                        int found = -1;

                        for (int g = 1; g < n; g++)
                        {
                            double e = (double)( i * (double)g + x );
                            double f = (double)( j * (double)g + y );
                            // Leaving the selection box ends the walk without a hit; setting g to
                            // n exits the loop.
                            if (e < Ha.Left | e > Ha.Right - 1 | f < Ha.Top | f > Ha.Bottom - 1)
                            {
                                g = n;
                            }
                            else
                            {
                                // Sampling reads src rather than dst, so the result does not
                                // depend on which regions were already written; coordinates are
                                // truncated to ints.
                                ColorBgra v = src[(int)e, (int)f];
                                // A pixel counts as part of a shape once its alpha passes the
                                // midpoint; found keeps the step count to it.
                                if (v.A > 127)
                                {
                                    found = g;
                                    g = n;
                                }
                            }
                        }

                        if (found != -1)
                        {

                            // aa is the pixel's share of the center-to-shape distance: r = 30 and
                            // found = 10 give 30/40*255 = 191.25, so a2 = 191 and c2 = 64, mostly
                            // edge colour; r = 0 gives pure center colour.
                            double aa = r / ( r + found ) * 255;
                            int a2 = (int)aa;
                            int c2 = 255 - a2;

                            // Integer division floors each term and c2 + a2 = 255, so each sum
                            // stays within 0..255 and the byte casts cannot wrap.
                            int blue  = Amount1.R * c2/255 + Amount2.R * a2/255;
                            int green = Amount1.G * c2/255 + Amount2.G * a2/255;
                            int red   = Amount1.B * c2/255 + Amount2.B * a2/255;

                            // The value in red is passed as FromBgra's blue argument, so each
                            // output channel takes the matching channel of the two colours.
                            u = ColorBgra.FromBgra((byte)red, (byte)green, (byte)blue, 255);
                            dst[x,y] = u;
                        }
                        else
                        {
                            // With no shape in that direction, the source pixel is kept unchanged.
                            dst[x,y] = src[x,y];
                        }
                    }
                    else
                    {
                        // Fully opaque pixels pass through as they are.
                        dst[x,y] = u;
                    }
                }
            }
        }
    }
}

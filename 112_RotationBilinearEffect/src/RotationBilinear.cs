/*
 * Rotates the selected area of the image around a chosen centre by a chosen angle, sampling the
 * source with bilinear interpolation. The dialog offers a centre point, drawn over a picture of
 * the source image, and an angle in degrees. OnSetRenderInfo copies both settings into fields, and
 * OnRender reads them while it walks the rectangles it is given. For each destination pixel it
 * maps back to a source point and blends the four pixels around that point, or writes the
 * secondary colour when they do not all fall inside the selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet.Effects;
using PaintDotNet;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace RotationBilinearEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get { return "Plugin Author"; }
        }

        public string Copyright
        {
            get { return ((System.Reflection.AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false)[0]).Copyright; }
        }

        public string DisplayName
        {
            get { return ((System.Reflection.AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false)[0]).Product; }
        }

        public Version Version
        {
            get { return GetType().Assembly.GetName().Version; }
        }

        public Uri WebsiteUri
        {
            get { return new Uri("http://www.plugins.example"); }
        }
    }

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "RotationBilinear")]
    public class RotationBilinearEffectPlugin: PropertyBasedEffect
    {
       public static string StaticName
        {
            get
            {
                return "Rotation Bilinear";
            }
        }

        public static System.Drawing.Image StaticIcon
        {
            get
            {
                // Loads the icon from a resource embedded in the assembly, found by this type's
                // namespace plus the file name.
                return new System.Drawing.Bitmap(typeof(RotationBilinearEffectPlugin), "bullet_ball_glass_blue.png");
            }
        }

        public enum PropertyNames
        {
            Amount1,
            Amount2
        }

        /// <summary>
        /// Copied from the config token in OnSetRenderInfo: the centre as two values in -1..1 and
        /// the angle in degrees.
        /// </summary>
        Pair<double, double> Amount1 = Pair.Create<double, double>(0.0, 0.0);
        double Amount2;

        public RotationBilinearEffectPlugin() : base(StaticName, StaticIcon, null, EffectFlags.Configurable)
        {
            
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            // Each axis runs from -1 to 1, and Render maps that range onto the selection's width
            // and height, so the default (0,0) is the selection's middle.
            props.Add(new DoubleVectorProperty(PropertyNames.Amount1, Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0)));
            props.Add(new DoubleProperty(PropertyNames.Amount2, 0.0, -180, 180));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            //Точка центра
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Center Position");
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            // An aliased bitmap of the source surface is wrapped as an image resource and set as
            // the pan control's underlay, so the centre is picked on the picture itself.
            Surface surface = this.EnvironmentParameters.SourceSurface;
            System.Drawing.Bitmap src = surface.CreateAliasedBitmap();
            PaintDotNet.ImageResource image = PaintDotNet.ImageResource.FromImage(src);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.StaticImageUnderlay, image);

            //Угол поворота
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Rotation Angle");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount2).Value;
            // The base call is still made after the fields are filled, so the base class also
            // receives the new token.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // Returns early when there are no rectangles to render.
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                // Each rectangle is rendered on its own with the same surfaces and settings, so
                // the order of rectangles does not change the output.
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            // The selection bounds set both the centre position and the area that may be sampled.
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            // The 90-degree shift makes sin_a equal -cos(angle) and cos_a equal sin(angle), which
            // turns the two formulas below into an inverse rotation. The degrees are turned into
            // radians with a rounded value of pi.
            double angle = ((double)Amount2 - 90) / 180 * 3.1415926;
            float sin_a = (float)Math.Sin(angle); 
            float cos_a = (float)Math.Cos(angle);
            int width = selection.Right - selection.Left;
            int height = selection.Bottom - selection.Top;
            // This maps -1..1 to 0..1. For example, with Amount1 at (0,0) and a 200x100 selection
            // at (10,20), cx = 10+100 = 110 and cy = 20+50 = 70.
            double dx = (Amount1.First + 1.0) / 2.0;
            double dy = (Amount1.Second + 1.0) / 2.0;
            int cx = selection.Left + (int)Math.Round(dx * width);
            int cy = selection.Top + (int)Math.Round(dy * height);
            ColorBgra SecondaryColor = EnvironmentParameters.SecondaryColor;
            // All four channels of this colour are overwritten before each write, so its starting
            // value never reaches the output.
            ColorBgra copy = EnvironmentParameters.PrimaryColor;
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    // This maps each destination pixel back to the source point that lands on it.
                    // At angle 0, sin_a is -1 and cos_a is about 0, so u is about x and v is about
                    // y, and the image stays almost unchanged.
                    double u = (cx - x) * sin_a + (y - cy) * cos_a + cx;
                    double v = (cx - x) * cos_a - (y - cy) * sin_a + cy;
                    // Truncation gives the top-left sample, and the +1 neighbours complete the 2x2
                    // block of source pixels that gets blended.
                    int u1 = (int)u;
                    int u2 = u1 + 1;
                    int v1 = (int)v;
                    int v2 = v1 + 1;
                    // All four samples must lie inside the selection for the four-sample blend. A
                    // source point outside it, or too close to its right or bottom edge, counts as
                    // uncovered and gets the secondary colour.
                    if (u1 < selection.Left || u2 > selection.Right - 1 || v1 < selection.Top || v2 > selection.Bottom - 1)
                    {
                        dst[x, y] = SecondaryColor;
                        continue;
                    }
                    // These are the fractional positions inside the 2x2 block, used as the blend
                    // weights along x and along y.
                    double t = u - u1;
                    double s = v - v1;
                    ColorBgra A = src[u1, v1];
                    ColorBgra B = src[u2, v1];
                    ColorBgra C = src[u1, v2];
                    ColorBgra D = src[u2, v2];
                    // Blends each channel along x, first across the top row (A,B) and then across
                    // the bottom row (C,D).
                    double Ap = (1.0 - t) * A.A + t * B.A;
                    double Bp = (1.0 - t) * C.A + t * D.A;
                    double Ac= (1.0 - t) * A.R + t * B.R;
                    double Bc = (1.0 - t) * C.R + t * D.R;
                    double Ag = (1.0 - t) * A.G + t * B.G;
                    double Bg = (1.0 - t) * C.G + t * D.G;
                    double Ab = (1.0 - t) * A.B + t * B.B;
                    double Bb = (1.0 - t) * C.B + t * D.B;
                    // Blends the two row results along y to get the final channel values.
                    double p= (1.0 - s) * Ap + s * Bp;
                    double Cr= (1.0 - s) * Ac + s * Bc;
                    double g = (1.0 - s) * Ag + s * Bg;
                    double b = (1.0 - s) * Ab + s * Bb;
                    // The value is truncated, then raised by one only when the remainder is above
                    // 0.5. So 127.7 becomes 128, while 127.5 stays 127. A blend of byte values
                    // never goes above 255, so adding one cannot overflow.
                    copy.A = (byte)p;
                    if (p - copy.A>0.5)
                        copy.A = (byte)(copy.A + 1);
                    copy.R = (byte)Cr;
                    if (Cr - copy.R > 0.5)
                        copy.R = (byte)(copy.R + 1);
                    copy.G = (byte)g;
                    if (g - copy.G > 0.5)
                        copy.G = (byte)(copy.G + 1);
                    copy.B = (byte)b;
                    if (b - copy.B > 0.5)
                        copy.B = (byte)(copy.B + 1);
                    dst[x, y] = copy;
                }
            }
        }
    }
}

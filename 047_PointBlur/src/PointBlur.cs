/*
 * A Paint.NET blur effect that smears each pixel along the line running from a user-chosen point
 * through that pixel. OnCreatePropertyCollection and OnCreateConfigUI set up the settings dialog.
 * OnSetRenderInfo turns the chosen settings into the fields point, length, quality,
 * alphaMultiplier and old. It must run before OnRender, which reads those fields. OnRender passes
 * each rectangle to RenderOld (plain average) or RenderNew (weighted average with alpha scaling).
 */
using System;
using PaintDotNet;
using PaintDotNet.Effects;
using System.Drawing;
using System.Collections.Generic;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
namespace PointBlur 
{

    public class PointBlur : PropertyBasedEffect
    {
        public static string StaticName
        {
           
            get { return "Point Blur"; }

        }

        /// <summary>
        /// Builds a new blank 16×16 bitmap on every call, so the menu icon is empty.
        /// </summary>
        public static Bitmap StaticImage
        {
            get 
            {
                Bitmap bitmap = new Bitmap(16, 16);
          
                return bitmap; 
            }
        }

        public static string StaticSubmenuName
        {
            
            get { return SubmenuNames.Blurs; }

        }
      



        public PointBlur() : base(StaticName, StaticImage, StaticSubmenuName, EffectFlags.Configurable)
        {
        }
        public enum PropertyNames
        {
            Point,
            Length,
            AlphaMultiplier,
            Quality,
            Old
        }

        /// <summary>
        /// Blur centre in surface pixel coordinates, computed from the normalized Point property in
        /// OnSetRenderInfo.
        /// </summary>
        Point point;
        int length;
        /// <summary>
        /// Step between samples along the blur line: the reciprocal of the Quality setting, so a
        /// higher setting gives more samples.
        /// </summary>
        double quality;
        bool old;
        double alphaMultiplier;

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> properties = new List<Property>();



            // The point is stored normalized, each axis in [-1, 1], and is mapped onto the
            // selection bounds only at render time.
            properties.Add(new DoubleVectorProperty(PropertyNames.Point, new Pair<double, double>(0, 0), new Pair<double, double>(-1, -1), new Pair<double, double>(1, 1)));
            properties.Add(new Int32Property(PropertyNames.Length, 10, 0, 300));
            properties.Add(new Int32Property(PropertyNames.Quality, 3, 1, 5));
            properties.Add(new BooleanProperty(PropertyNames.Old, false));
            properties.Add(new DoubleProperty(PropertyNames.AlphaMultiplier, 1, 1, 3));

            return new PropertyCollection(properties);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo info = CreateDefaultConfigUI(props);
            // Shows the source image under the point picker so the user can place the centre on
            // the picture.
            ImageResource ir = ImageResource.FromImage(EnvironmentParameters.SourceSurface.CreateAliasedBitmap());
            info.SetPropertyControlValue(PropertyNames.Point, ControlInfoPropertyNames.DisplayName, "Set convention point");
            info.SetPropertyControlValue(PropertyNames.Point, ControlInfoPropertyNames.StaticImageUnderlay, ir);
            info.SetPropertyControlValue(PropertyNames.Length, ControlInfoPropertyNames.DisplayName, "Blur length");
            info.SetPropertyControlValue(PropertyNames.Quality, ControlInfoPropertyNames.DisplayName, "Quality");
            info.SetPropertyControlValue(PropertyNames.AlphaMultiplier, ControlInfoPropertyNames.DisplayName, "Alpha Multiplier");
            info.SetPropertyControlValue(PropertyNames.Old, ControlInfoPropertyNames.DisplayName, "Old");
            info.SetPropertyControlValue(PropertyNames.Old, ControlInfoPropertyNames.Description, "Render method selection, new one has higher quality (Old ignores Alpha Multiplier).");
            return info;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {

         
            var p = (Pair<double, double>)newToken.GetProperty(PropertyNames.Point).Value;
            Rectangle bounds = EnvironmentParameters.GetSelection(EnvironmentParameters.SourceSurface.Bounds).GetBoundsInt();
            // Maps [-1, 1] onto the selection's bounding box. For example, p.First = 0, Width =
            // 200 and Left = 50 give (1 × 200 / 2) + 50 = 150, the horizontal centre.
            double x = ((p.First + 1) * bounds.Width / 2) + bounds.Left;
            double y = ((p.Second + 1) * bounds.Height / 2) + bounds.Top;
 
            // The int cast truncates, so the centre snaps to a whole pixel.
            point = new Point((int)x, (int)y);
            length = (int)newToken.GetProperty(PropertyNames.Length).Value;
            // Quality 3 gives a step of 1/3. With Length 10, samples at i = 1, 1.33, … below 10
            // give about 27 taps per pixel.
            quality = 1.0 / (int)newToken.GetProperty(PropertyNames.Quality).Value;
            alphaMultiplier = (double)newToken.GetProperty(PropertyNames.AlphaMultiplier).Value;
            old = (bool)newToken.GetProperty(PropertyNames.Old).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);

        }


        /// <summary>
        /// Inside this method, length is the count parameter and hides the field of the same name.
        /// The field is read only in the Render methods.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Rectangle rect = rois[i];
                if (old) {
                    RenderOld(DstArgs.Surface, SrcArgs.Surface, rect);
                }
                else {
                    RenderNew(DstArgs.Surface, SrcArgs.Surface, rect);
                }
                
            }
        }

        void RenderOld(Surface dst, Surface src, Rectangle rect)
        {

            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();



            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {

                    // Atan2 gives the direction from the pixel toward the blur centre. The next
                    // line turns it into a sampling direction where sin gives −cos and cos gives
                    // −sin of the original angle, so samples are taken moving away from the
                    // centre.
                    double angle = System.Math.Atan2(point.Y - y, point.X - x);
                    angle = System.Math.PI * 1.5 - angle;

                    double[] tot = new double[4];
                    double num = 0;
                    double i = 1;


                    while (i < length)
                    {
                        // Sample coordinates are clamped to the surface, so taps past an edge
                        // repeat the edge pixel instead of reading out of range.
                        int xl = (int)DoubleExtensions.Clamp(System.Math.Sin(angle) * i + x, src.Bounds.Left, src.Bounds.Right - 1);
                        int yl = (int)DoubleExtensions.Clamp(System.Math.Cos(angle) * i + y, src.Bounds.Top, src.Bounds.Bottom - 1);

                        // The running totals are kept in A, R, B, G order, and the write-back
                        // below reads them in the same order.
                        tot[0] += src[xl, yl].A;
                        tot[1] += src[xl, yl].R;
                        tot[2] += src[xl, yl].B;
                        tot[3] += src[xl, yl].G;

                        num += 1;
                        i += quality;
                    }

                    // When length is 0 or 1 the loop never runs, so the pixel is copied unchanged
                    // instead of dividing by zero.
                    if (num == 0)
                    {
                        dst[x, y] = src[x, y];
                        continue;
                    }

                    ColorBgra color = new ColorBgra();
                    color.A = (byte)(tot[0] / num);
                    color.R = (byte)(tot[1] / num);
                    color.B = (byte)(tot[2] / num);
                    color.G = (byte)(tot[3] / num);

                    dst[x, y] = color;

                }

            }


        }

        void RenderNew(Surface dst, Surface src, Rectangle rect)
        {

            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();



            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {

                    double angle = System.Math.Atan2(point.Y - y, point.X - x);
                    angle = System.Math.PI * 1.5 - angle;

                    double[] tot = new double[4];
                    double num = 0;
                    double i = 1;

                    while (i < length)
                    {
                        int xl = (int)DoubleExtensions.Clamp(System.Math.Sin(angle) * i + x, src.Bounds.Left, src.Bounds.Right - 1);
                        int yl = (int)DoubleExtensions.Clamp(System.Math.Cos(angle) * i + y, src.Bounds.Top, src.Bounds.Bottom - 1);

                        // Weights fall off linearly with distance. With length 10, the tap at i =
                        // 1 weighs 9 and the tap at i = 9.67 weighs about 0.33, so nearby pixels
                        // dominate. Every weight is positive because i < length.
                        double multiplier = length - i;
                        tot[0] += src[xl, yl].A * multiplier;
                        tot[1] += src[xl, yl].R * multiplier;
                        tot[2] += src[xl, yl].B * multiplier;
                        tot[3] += src[xl, yl].G * multiplier;

                        num += multiplier;

                        i += quality;
                    }

                    if (num == 0)
                    {
                        dst[x, y] = src[x, y];
                        continue;
                    }

                    ColorBgra color = new ColorBgra();
                    // Only alpha is scaled. The multiplier (1 to 3) can push it past 255, so it is
                    // clamped before the byte cast. The colour channels are weighted averages of
                    // byte values and stay within range.
                    color.A = (byte)(tot[0] * alphaMultiplier / num).Clamp(0, 255);
                    color.R = (byte)(tot[1] / num);
                    color.B = (byte)(tot[2] / num);
                    color.G = (byte)(tot[3] / num);

                    dst[x, y] = color;

                }

            }


        }


    }
}

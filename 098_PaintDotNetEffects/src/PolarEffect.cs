/*
 * Distorts an image between polar and rectangular layouts as a Paint.NET effect. The property
 * collection and config UI define the mode, the centre offset, an angle in degrees, a scale and a
 * supersampling quality. Labels switch between French and English by the UI culture name.
 * OnSetRenderInfo caches the token values in fields, and OnRender then sends each region of
 * interest to P2R or R2P by the chosen mode. Both mappings work backwards: each destination pixel
 * takes several sub-pixel samples, finds where each falls in the source and combines the bilinear
 * samples.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using Polar;
namespace PaintDotNet.Effects
{
    public sealed class PolarEffect
        : PropertyBasedEffect
    {
        /// <summary>
        /// 2π and π/2 in radians, written as degree values converted with π/180; the render paths
        /// use them for full and quarter turns.
        /// </summary>
        private double PIx2 = (360d) * (Math.PI / 180.0) ;
        private double PId2 = (90d) * (Math.PI / 180.0) ;
        #region UICode         
        public static string StaticName
        {
		 get
		 {
            // Exact comparison against the English name of the current UI culture, which CICC
            // reads once; any other name takes the English label.
            if (CICC == "French")
            {
                return "Transformation polaire";
            }
            else
            {
                return "Polar transformation";
            }
		 }
        }

		public static Bitmap StaticImage
		{
			get
			{
				return global::Polar.Resource.Polar;
			}
		}

        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Distort;
            }
        }

        /// <summary>
        /// OnRender treats the stored value 0 (P2R) as polar-to-rectangular and any other value as
        /// rectangular-to-polar, so this order matters.
        /// </summary>
        public enum ChoiceList
        {
            P2R,   // 0
            R2P    // 1
        }

        public enum PropertyNames
        {
            Choice,// 0
            Angle,  // 1
            Offset,      // 2
            Scale,// 3
            Quality
        }

        public PolarEffect()
        : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Offset is a fraction of the centre coordinate on each axis (-1..1), the angle is in
            // degrees (-180..180), scale is a percentage (0.1..200) and quality (1..5) is the side
            // of the supersampling grid.
            props.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.Choice, ChoiceList.P2R, false));
            props.Add(new DoubleVectorProperty(PropertyNames.Offset, Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0)));
            props.Add(new DoubleProperty(PropertyNames.Angle, 0, -180, 180));
            props.Add(new DoubleProperty(PropertyNames.Scale, 100, 0.1, 200.0));
            props.Add(new Int32Property(PropertyNames.Quality, 2, 1, 5));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            if (CICC == "French")
            {
                configUI.SetPropertyControlValue(PropertyNames.Choice, ControlInfoPropertyNames.DisplayName, "Choisir le type d'effect");
                PropertyControlInfo what = configUI.FindControlForPropertyName(PropertyNames.Choice);
                what.SetValueDisplayName(ChoiceList.P2R, "Transformer de polaire vers rectangulaire");
                what.SetValueDisplayName(ChoiceList.R2P, "Transformer de rectangulaire vers polaire");
                configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.DisplayName, "Déplacement du centre X,Y");
                configUI.SetPropertyControlValue(PropertyNames.Angle, ControlInfoPropertyNames.DisplayName, "Angle");
                configUI.SetPropertyControlValue(PropertyNames.Scale, ControlInfoPropertyNames.DisplayName, "Echelle");
                configUI.SetPropertyControlValue(PropertyNames.Quality, ControlInfoPropertyNames.DisplayName, "Qualité");

            }
            else
            {
                configUI.SetPropertyControlValue(PropertyNames.Choice, ControlInfoPropertyNames.DisplayName, "Choose the effect");
                PropertyControlInfo what = configUI.FindControlForPropertyName(PropertyNames.Choice);
                what.SetValueDisplayName(ChoiceList.P2R, "Transform polar to rectangular");
                what.SetValueDisplayName(ChoiceList.R2P, "Transform rectangular to polar");
                configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.DisplayName, "X,Y Offset of the center");
                configUI.SetPropertyControlValue(PropertyNames.Angle, ControlInfoPropertyNames.DisplayName, "Angle");
                configUI.SetPropertyControlValue(PropertyNames.Scale, ControlInfoPropertyNames.DisplayName, "Scale");
                configUI.SetPropertyControlValue(PropertyNames.Quality, ControlInfoPropertyNames.DisplayName, "Quality");
            }

            // The source image is aliased as a bitmap and shown under the offset vector control,
            // so the centre can be picked over the picture.
            Surface sfc = this.EnvironmentParameters.SourceSurface;
            Bitmap srcClone = sfc.CreateAliasedBitmap();
            ImageResource imgRes = ImageResource.FromImage(srcClone);

            configUI.SetPropertyControlType(PropertyNames.Choice, PropertyControlType.RadioButton);

            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.SliderLargeChangeX, 0.20);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.SliderLargeChangeY, 0.20);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.StaticImageUnderlay, imgRes);

            configUI.SetPropertyControlType(PropertyNames.Angle, PropertyControlType.AngleChooser);

            return configUI;
        }
        #endregion

        /// <summary>
        /// Read once when the class is initialised; StaticName and OnCreateConfigUI both compare
        /// against it.
        /// </summary>
        public static string CICC = System.Globalization.CultureInfo.CurrentUICulture.EnglishName;

        private int choice;
        private Pair<double, double> offset;
        private double angle;
        private double scale;		         
        private int quality;
        private int aaSampleCount;

        /// <summary>
        /// Caches the token values in the fields that OnRender, P2R and R2P read. The angle goes
        /// from degrees to radians (the constant is π/180). The sample count is quality squared, so
        /// quality 2 gives 4 samples per pixel and 5 gives 25.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            choice = (int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Choice)).Value;
            offset = ((DoubleVectorProperty)newToken.GetProperty(PropertyNames.Offset)).Value;
            angle = (0.017453292519943295474 * ((DoubleProperty)newToken.GetProperty(PropertyNames.Angle)).Value); 
            scale = ((DoubleProperty)newToken.GetProperty(PropertyNames.Scale)).Value;
            quality = (int)((Int32Property)newToken.GetProperty(PropertyNames.Quality)).Value;    
            aaSampleCount = quality * quality;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Polar to rectangular: each destination column is an angle over one full turn and each
        /// row is a distance from the centre, so a circle around (xcc, ycc) is unrolled into a
        /// strip.
        /// </summary>
        unsafe void P2R(Surface dst, Surface src, Rectangle rect)
        {
            PointF* offsets = stackalloc PointF[aaSampleCount];
			Utility.GetRgssOffsets(offsets, aaSampleCount, quality);

            ColorBgra* taps = stackalloc ColorBgra[aaSampleCount];
            Rectangle selection = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();            

            float width = (float)(dst.Bounds.Right - dst.Bounds.Left);
            double xc = ((dst.Bounds.Left + dst.Bounds.Right) / 2.0);
            double yc = ((dst.Bounds.Top + dst.Bounds.Bottom) / 2.0);

            // The centre moves by the offset as a fraction of itself: with bounds 0..800 and
            // offset 0.5 the x centre is 400 × 1.5 = 600, and offset -1 puts it at 0.
            double xcc = xc * (1.0 + offset.First);
            double ycc = yc * (1.0 + offset.Second);

            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    // Scale 100 gives iscale 0 and a radius of half the row index. Scale 200 gives
                    // iscale 1 and a radius equal to the row. Scale 0.1 divides by almost 3, so a
                    // higher scale samples farther from the centre for the same row.
                    float iscale = ((float)scale - 100f) / 100f;                    

                    for (int i = 0; i < aaSampleCount; ++i)
                    {
                        PointF of = offsets[i];

                        float sx = x + of.X;
                        float sy = y - of.Y;

                        float rr = sy / (2 - iscale);

                        // The column maps linearly onto 0..2π across the width, then the user
                        // angle rotates the start; at x = width/2 with angle 0 the sample lies at
                        // π, straight left of the centre.
                        float ta = (float)(PIx2 * (sx / width));
                        ta += (float)angle;
                        
                        float dx = (float)(rr * Math.Cos(ta));
                        float dy = (float)(rr * Math.Sin(ta));

                        float csx = (float)(xcc + dx);
                        // Subtracting dy turns the upward mathematical y axis into downward image
                        // rows.
                        float csy = (float)(ycc - dy);
                        taps[i] = src.GetBilinearSample(csx, csy);
                    }

                    dst[x, y] = ColorBgra.Blend(taps, aaSampleCount);
                }
            }
        }

                   
        /// <summary>
        /// Rectangular to polar: each destination pixel's angle around the centre picks a source
        /// column, and its distance from the centre picks a source row, so the top of the source
        /// wraps into a disc around (xcc, ycc).
        /// </summary>
        unsafe void R2P(Surface dst, Surface src, Rectangle rect)
        {
            PointF* offsets = stackalloc PointF[aaSampleCount];
            Utility.GetRgssOffsets(offsets, aaSampleCount, quality);

            ColorBgra* taps = stackalloc ColorBgra[aaSampleCount];
            Rectangle selectionBounds = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            
            // The centre coordinates, computed with integer division before the conversion to
            // double.
            double centerX = ((dst.Bounds.Left + dst.Bounds.Right) / 2);
            double centerY = ((dst.Bounds.Top + dst.Bounds.Bottom) / 2);

            double xcc = centerX * (1.0 + offset.First);
            double ycc = centerY * (1.0 + offset.Second);

            double ratio;

            // ratio is the larger centre coordinate times the scale percentage; dividing by it
            // below stretches the two axes by different factors.
            if (xcc > ycc)
            {
                ratio = xcc * (scale / 100);
            }
            else
            {
                ratio = ycc * (scale / 100);
            }
            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    dst[x, y] = src[x, y];
                }
            }

            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
               for (int x = rect.Left; x < rect.Right; ++x)
                {
                    for (int i = 0; i < aaSampleCount; ++i)
                    {
                        PointF of = offsets[i];

                        float sx = x + of.X;
                        float sy = y - of.Y;

                        // Worked case with bounds 800×600, offset 0 and scale 100: xcc 400, ycc
                        // 300, ratio 400, so px = (sx − 400) × 1.5 and py = (300 − sy) × 2, with
                        // positive py pointing up.
                        double px = sx - xcc;
                        px *= ((ycc / ratio) * 2);                        

                        double py = ycc - sy;
                        py *= ((xcc / ratio) * 2);

                        double radius = Math.Sqrt((px * px) + (py * py));

                        // Atan covers only −π/2..π/2, so the quadrant is fixed afterwards: px < 0
                        // adds π, and px > 0 with py < 0 adds 2π. When px = 0 there is no
                        // division; the angle is π/2 above the centre or 3π/2 below it. The user
                        // angle is added in both branches.
                        double ta;
                        if (px == 0)
                        {
                            ta = PId2 + angle;
                            if (py < 0)
                            {
                                ta += Math.PI;
                            }
                        }
                        else
                        {
                            ta = Math.Atan(py / px) + angle;
                        }
                        if (px < 0)
                        {
                            ta += Math.PI;
                        }
                        if (px > 0 && py < 0)
                        {
                            ta += PIx2;
                        }                        
                        // The quarter turn is removed, then one wrap brings the angle back into
                        // 0..2π. This holds because the input angle is limited to -π..π.
                        ta -= PId2;
                        if (ta < 0)
                        {
                            ta += PIx2;
                        }
                        else if (ta >= PIx2)
                        {
                            ta -= PIx2;
                        }

                        // Angles 0..2π map to columns 0..2·xcc, which spans the width when there
                        // is no offset and the bounds start at 0. An angle just under 2π can round
                        // to Right, which the next check pulls back to the last column.
                        ta = (ta * xcc) / Math.PI;
 
                        int csx = (int)(ta + 0.5);
                        if (csx == dst.Bounds.Right)
                        {
                            csx--;
                        }

                        // The rounded distance from the centre picks the source row. The centre
                        // pixel (400, 300) in the worked case has radius 0 and reads row 0. The
                        // pixel straight above it, (400, 0), has px 0 and py 600, so ta ends at 0
                        // and the row is 600, equal to Bottom.
                        int csy = (int)(radius + 0.5);

                        // Inside the bounds the integer position is sampled directly. Past the
                        // bottom in a valid column the last row is repeated, as in the (400, 0)
                        // case, which samples row 599. Any other position falls back to the
                        // clamped sample.
                        if (((csx >= dst.Bounds.Left) && (csx < dst.Bounds.Right)) && ((csy >= dst.Bounds.Top) && (csy < dst.Bounds.Bottom)))
                        {
                            taps[i] = src.GetBilinearSample((float)csx, (float)csy);
                        }
                        else if (((csx >= dst.Bounds.Left) && (csx < dst.Bounds.Right)) && (csy >= dst.Bounds.Bottom))
                        {
                            taps[i] = src.GetBilinearSample((float)csx, ((float)(dst.Bounds.Bottom - 1)));
                        }
                        else
                        {
                            taps[i] = src.GetBilinearSampleClamped((float)csx, (float)csy);
                        }
                    
                    }

                    dst[x, y] = ColorBgra.Blend(taps, aaSampleCount);
                }
            }
        }

        /// <summary>
        /// Renders each region from startIndex up to startIndex + length with the mode cached in
        /// choice; the value 0 selects P2R.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            Surface dst = DstArgs.Surface;
            Surface src = SrcArgs.Surface;

            for (int i = startIndex; i < (startIndex + length); ++i)
            {
                Rectangle rect = rois[i];
                                
                if (choice == 0)
                {
                    P2R(dst, src, rect);
                }
                else
                {
                    R2P(dst, src, rect);
                }
            }
        }             
    }
}

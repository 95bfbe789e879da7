/*
 * A Paint.NET motion effect that rebuilds each pixel from colours sampled along a short line
 * through it, set by an angle and a distance, and blends the samples it keeps. OnSetRenderInfo
 * reads the dialog values into fields and precomputes the line as an array of offsets. OnRender,
 * which depends on that array, walks every pixel of each region. It samples the source at each
 * offset, filters the samples by blend mode and writes their blend. CICC chooses between French
 * and English strings for the name and the dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using MotionSharpen;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;


namespace MotionSharpenEffect
{
    public sealed class MotionSharpenFx
        : PropertyBasedEffect
    {
        /// <summary>
        /// Angle in degrees, in -180..180, as last read from the token.
        /// </summary>
        private double angle;
        private int distance;
        /// <summary>
        /// Holds the ordinal of the chosen ModeList entry: 0 Normal, 1 Darken, 2 Lighten, 3
        /// Sharpen.
        /// </summary>
        private int blur;
        private bool centered;
        /// <summary>
        /// Sample offsets relative to the current pixel, rebuilt on every OnSetRenderInfo and read
        /// by OnRender.
        /// </summary>
        private PointF[] points;

        public static string CICC = CultureInfo.CurrentUICulture.EnglishName;

        public static string StaticName
        {
            get
            {
                string r = "Motion Sharpen";
                // The comparison is exact string equality, so it matches only a UI culture whose
                // English name is exactly "French".
                if (CICC == "French")
                {
                    r = "Déplacement net";
                }
                return r;
            }
        }

        public static Bitmap StaticImage
        {
            get
            {
                return Resource.MotionSharpen;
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
        /// The order of these entries matters because OnSetRenderInfo casts the chosen value to an
        /// int and OnRender branches on 0 to 3.
        /// </summary>
        public enum ModeList
        {    
            Normal,
            Darken,
            Lighten,
            Sharpen
        }

        public enum PropertyNames
        {
            Angle,
            Distance,
            Centered,
            Mode
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {

         List<Property> angleProps = new List<Property>();

         angleProps.Add(new DoubleProperty(PropertyNames.Angle, 25, -180, 180));
         angleProps.Add(new BooleanProperty(PropertyNames.Centered, true));
         angleProps.Add(StaticListChoiceProperty.CreateForEnum<ModeList>(PropertyNames.Mode, ModeList.Normal, false));
         // The lower bound of 1 keeps the offset array at three entries or more.
         angleProps.Add(new Int32Property(PropertyNames.Distance, 10, 1, 200));
         return new PropertyCollection(angleProps);
        }

        public MotionSharpenFx()
            : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
         ControlInfo configUI = CreateDefaultConfigUI(props);

         if (CICC == "French")
         {
          configUI.SetPropertyControlValue(PropertyNames.Angle, ControlInfoPropertyNames.DisplayName, "Angle");
          configUI.SetPropertyControlType(PropertyNames.Angle, PropertyControlType.AngleChooser);

          // Leaves the display name blank so that the Description text serves as the checkbox
          // label.
          configUI.SetPropertyControlValue(PropertyNames.Centered, ControlInfoPropertyNames.DisplayName, string.Empty);
          configUI.SetPropertyControlValue(PropertyNames.Centered, ControlInfoPropertyNames.Description, "Centré");
          configUI.SetPropertyControlValue(PropertyNames.Mode, ControlInfoPropertyNames.DisplayName, "Mode fusion");
          configUI.SetPropertyControlType(PropertyNames.Mode, PropertyControlType.ListBox);
          configUI.SetPropertyControlValue(PropertyNames.Distance, ControlInfoPropertyNames.DisplayName, "Distance");
         }

         else
         {
          configUI.SetPropertyControlValue(PropertyNames.Angle, ControlInfoPropertyNames.DisplayName, "Angle");
          configUI.SetPropertyControlType(PropertyNames.Angle, PropertyControlType.AngleChooser);
          configUI.SetPropertyControlValue(PropertyNames.Centered, ControlInfoPropertyNames.DisplayName, string.Empty);
          configUI.SetPropertyControlValue(PropertyNames.Centered, ControlInfoPropertyNames.Description, "Centered");
          configUI.SetPropertyControlValue(PropertyNames.Mode, ControlInfoPropertyNames.DisplayName, "Blend mode");
          configUI.SetPropertyControlType(PropertyNames.Mode, PropertyControlType.ListBox);
          configUI.SetPropertyControlValue(PropertyNames.Distance, ControlInfoPropertyNames.DisplayName, "Distance");
         }

         return configUI;

        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            angle = newToken.GetProperty<DoubleProperty>(PropertyNames.Angle).Value;
            distance = newToken.GetProperty<Int32Property>(PropertyNames.Distance).Value;
            centered = newToken.GetProperty<BooleanProperty>(PropertyNames.Centered).Value;
            // Casting the enum value gives its ordinal, so Darken becomes 1.
            blur = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Mode).Value;

            PointF start = new PointF(0, 0);

            // Converts angle + 180 degrees to radians, so the line runs opposite the chosen
            // direction. For angle 0 and distance 10, a is π and end is about (-10, 0).
            double a = ((double)(angle + 180.0) / 360.0) * (2.0 * Math.PI);
            double d = (double)distance;
            double dx = d * Math.Cos(a);
            double dy = d * Math.Sin(a);
            // Y is negated because image rows grow downward while the angle is measured
            // counterclockwise.
            PointF end = new PointF((float)dx, -(float)dy);

            // Moves the segment so that the pixel sits at its midpoint. With end (-10, 0), start
            // becomes (5, 0) and end becomes (-5, 0).
            if (centered)
            {
                start.X = -end.X / 2.0f;
                start.Y = -end.Y / 2.0f;
                end.X = end.X / 2.0f;
                end.Y = end.Y / 2.0f;
            }

            // Gives about 1.5 samples per pixel of distance, using integer division: distance 1
            // gives 3 points, 10 gives 16 and 200 gives 301.
            points = new PointF[(1 + distance) * 3 / 2];

            // Guards the division by points.Length - 1 below.
            if (points.Length == 1)
            {
                points[0] = new PointF(0, 0);
            }
            else
            {
                for (int i = 0; i < points.Length; ++i)
                {
                    // f runs from 0 to 1 inclusive, so the first point equals start and the last
                    // equals end.
                    float f = (float)i / (points.Length - 1);
                    points[i] = this.LerpP(start, end, f);
                }
            }
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Linear interpolation: frac 0 returns from and frac 1 returns to.
        /// </summary>
        private float Lerp(float from, float to, float frac)
        {
            return from + (frac * (to - from));
        }

        private PointF LerpP(PointF from, PointF to, float frac)
        {
            return new PointF(Lerp(from.X, to.X, frac), Lerp(from.Y, to.Y, frac));
        }


        protected unsafe override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            Surface dst = this.DstArgs.Surface;
            Surface src = this.SrcArgs.Surface;
            // One slot per offset is enough because each offset adds at most one colour per pixel.
            // The buffer is reused for every pixel.
            ColorBgra* arr2d = stackalloc ColorBgra[points.Length];

            for (int ri = startIndex; ri < startIndex + length; ++ri)
            {
                Rectangle roi = rois[ri];

                for (int y = roi.Top; y < roi.Bottom; ++y)
                {
                    // Takes the row's first address once and then advances it by one ColorBgra per
                    // x.
                    ColorBgra* dstPtr = dst.GetPointAddressUnchecked(roi.Left, y);

                    for (int x = roi.Left; x < roi.Right; ++x)
                    {
                        // p counts the colours stored in arr2d for this pixel, and only those p
                        // colours are blended.
                        int p = 0;
                        // Darken tracks a running minimum of the score (255 - A + R + G + B) / 4.
                        // It is seeded with transparent white, which scores 255, the highest
                        // possible score, so the first sample is always accepted.
                        ColorBgra lastCl1 = ColorBgra.FromBgra(255, 255, 255, 0);
                        // Lighten tracks a running maximum of the same score. It starts from
                        // opaque black, which scores (255 - 255 + 0) / 4 = 0, the lowest possible,
                        // so the first sample is always accepted.
                        ColorBgra lastCl2 = ColorBgra.FromBgra(0, 0, 0, 255);

                        for (int i = 0; i < points.Length; ++i)
                        {
                            PointF sample = new PointF(points[i].X + x, points[i].Y + y);
                            ColorBgra newCl;
                            // Offsets that land outside the source are dropped rather than
                            // clamped. Fractional positions up to Width - 1 and Height - 1 are
                            // kept for bilinear sampling.
                            if ((sample.X < 0.0f) || (sample.Y < 0.0f) || (sample.X > (src.Width - 1)) || (sample.Y > (src.Height - 1)))
                            {
                                // Do nothing
                            }
                            else
                            {
                                newCl = src.GetBilinearSample(sample.X, sample.Y);
                                // Normal keeps every sample that falls inside the source.
                                if (blur == 0)
                                {
                                    arr2d[p] = newCl;
                                    p++;
                                }
                                else if (blur == 1)
                                {
                                    // Darken keeps a sample only if it scores no higher than every
                                    // sample kept so far. Opaque white scores (0 + 765) / 4 = 191,
                                    // so it is kept while the running minimum is still 255.
                                    if (((255 - newCl.A + newCl.R + newCl.G + newCl.B) / 4) <= ((255 - lastCl1.A + lastCl1.R + lastCl1.G + lastCl1.B) / 4))
                                    {
                                        lastCl1 = newCl;
                                        arr2d[p] = lastCl1;
                                        p++;
                                    }
                                }
                                else if (blur == 2)
                                {
                                    // Lighten keeps only samples that score at least as high as
                                    // the running maximum.
                                    if (((255 - newCl.A + newCl.R + newCl.G + newCl.B) / 4) >= ((255 - lastCl2.A + lastCl2.R + lastCl2.G + lastCl2.B) / 4))
                                    {
                                        lastCl2 = newCl;
                                        arr2d[p] = lastCl2;
                                        p++;
                                    }
                                }
                                else if (blur == 3)
                                {
                                    // Sharpen first tests the sample against the minimum and tests
                                    // the maximum only if that fails. A sample accepted as a new
                                    // minimum therefore never updates lastCl2.
                                    if (((255 - newCl.A + newCl.R + newCl.G + newCl.B) / 4) <= ((255 - lastCl1.A + lastCl1.R + lastCl1.G + lastCl1.B) / 4))
                                    {
                                        lastCl1 = newCl;
                                        arr2d[p] = lastCl1;
                                        p++;
                                    }
                                    else if (((255 - newCl.A + newCl.R + newCl.G + newCl.B) / 4) >= ((255 - lastCl2.A + lastCl2.R + lastCl2.G + lastCl2.B) / 4))
                                    {
                                        lastCl2 = newCl;
                                        arr2d[p] = lastCl2;
                                        p++;
                                    }
                                }
                            }

                        }
                        *dstPtr = ColorBgra.Blend(arr2d, p);
                        // Advances to the destination pixel for x + 1, matching the next loop
                        // pass.
                        dstPtr++;
                    }
                }
            }
        }
    }
}

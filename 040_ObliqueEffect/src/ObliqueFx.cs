/*
 * Implements a Paint.NET distortion effect that shears the image: each destination pixel is read
 * from a source position shifted along X in proportion to its row's distance from the image
 * centre, and along Y in proportion to its column's distance, wrapping around the edges.
 * OnCreatePropertyCollection defines an offset direction, a step multiplier and a detail level,
 * and OnCreateConfigUI labels them in French or English by UI culture. OnSetRenderInfo copies the
 * chosen values into fields that OnRender reads, so it must run before any rendering. OnRender
 * copies one source pixel, or averages several bilinear samples at sub-pixel offsets.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;


namespace ObliqueEffect
{
    public class ObliqueFx : PropertyBasedEffect
    {
        /// <summary>
        /// Chooses the menu name by the UI culture's English name, so "French (France)" or "French
        /// (Canada)" both give the French name.
        /// </summary>
        public static string StaticName
        {
            get
            {
                if (CICC.StartsWith("French", System.StringComparison.Ordinal))
                { return "Pencher"; }
                else 
                { return "Oblique"; }
            }
        }

        public static Bitmap StaticImage
        {
            get
            {
                return Oblique.Resource.Icon;
            }
        }
        public static Bitmap OffSetImage
        {
            get
            {
                return Oblique.Resource.Offset;
            }
        }
        
        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Distort;
            }
        }

        public ObliqueFx()
            : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        public enum PropertyNames
        {
            Step,
            Offset,
            AALevel,
        }
        /// <summary>
        /// Read once when the type is first used, so a culture change while the program runs is not
        /// picked up.
        /// </summary>
        public static string CICC= System.Globalization.CultureInfo.CurrentUICulture.EnglishName;


        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Each offset axis ranges from -1 to 1 and defaults to 0, giving no shear until moved.
            props.Add(new DoubleVectorProperty(PropertyNames.Offset, Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0)));
            props.Add(new DoubleProperty(PropertyNames.Step, 1.0, 0.01, 10.0));
            // Level 0 takes one plain sample per pixel; level q takes q*q+1 averaged samples, so
            // the maximum 5 gives 26.
            props.Add(new Int32Property(PropertyNames.AALevel, 0, 0, 5));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            // Same culture test as StaticName, so the labels match the menu language.
            if (CICC.StartsWith("French", System.StringComparison.Ordinal))
            { 
                configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.DisplayName, "Direction (décallage X,Y)");
                configUI.SetPropertyControlValue(PropertyNames.Step, ControlInfoPropertyNames.DisplayName, "Multiplicateur de pas");
                configUI.SetPropertyControlValue(PropertyNames.AALevel, ControlInfoPropertyNames.DisplayName, "Qualité (anti-aliasing)");

            }
            else
            {
                configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.DisplayName, "X,Y Offset (direction)");
                configUI.SetPropertyControlValue(PropertyNames.Step, ControlInfoPropertyNames.DisplayName, "Steps factor");
                configUI.SetPropertyControlValue(PropertyNames.AALevel, ControlInfoPropertyNames.DisplayName, "Detail level (anti-aliasing)");
            }


            ImageResource imageResource = ImageResource.FromImage(OffSetImage);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.StaticImageUnderlay, imageResource);
            // X and Y get equal slider and up-down steps, so both axes move alike.
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Step, ControlInfoPropertyNames.SliderLargeChange, 1.0);
            configUI.SetPropertyControlValue(PropertyNames.Step, ControlInfoPropertyNames.SliderSmallChange, 0.5);
            configUI.SetPropertyControlValue(PropertyNames.Step, ControlInfoPropertyNames.UpDownIncrement, 1.0);

 
            return configUI;
        }
        /// <summary>
        /// Cached by OnSetRenderInfo and only read by OnRender.
        /// </summary>
        private double step;
        private int aalvl;
        private Pair<double, double> offset;

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken,RenderArgs dstArgs, RenderArgs srcArgs)
        {

            this.step = ((DoubleProperty)newToken.GetProperty(PropertyNames.Step)).Value;
            this.aalvl = ((Int32Property)newToken.GetProperty(PropertyNames.AALevel)).Value;
            this.offset = ((DoubleVectorProperty)newToken.GetProperty(PropertyNames.Offset)).Value;
            // Base call keeps the effect's own stored token and render arguments up to date.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override unsafe void OnRender(Rectangle[] rois, int startIndex, int length)
        {

            Rectangle selectionRectInt = EnvironmentParameters.GetSelection(SrcArgs.Bounds).GetBoundsInt();



            // Shift per pixel of distance from the centre; e.g. step 1, offset (0.5, 0) moves a
            // row 100 pixels below centre 50 pixels along X and leaves columns unshifted.
            double ipasx = step * offset.First;
            // Y is negated, so the sign of offset.Second is reversed before it shifts columns.
            double ipasy = step * -offset.Second;


                int aaquality = (this.aalvl ); //qualité
                // Sample count; with detail level 0 this is 1 and the table holds the single point
                // (0, 0).
                int aanb = aaquality*aaquality +1; //nb de pass 
                PointF[] aaxy = new PointF[aanb]; //tableau de pass
            
            //calcul du decalage
                
                for (int i = 0; i < aanb; i++)
                {
                    // X is the fractional part of i*q/n and Y is i/n, spreading samples over the
                    // unit square; for q=2, n=5 the points are (0,0), (0.4,0.2), (0.8,0.4),
                    // (0.2,0.6), (0.6,0.8).
                    double aax = (i * aaquality) / (double)aanb;
                    double aay = (double)(i) / aanb;
                    aax -= (int)aax;
                    aaxy[i] =new PointF((float)aax, (float) aay); ;
                }
            
                for (int i = startIndex; i < startIndex + length; ++i)
            {
                Rectangle rect = rois[i];
                Surface dst = base.DstArgs.Surface;
                Surface src = base.SrcArgs.Surface;

                double dstW = dst.Width;
                double dstH = dst.Height;

                // Centre coordinates, so the shift is zero on the middle row and column and grows
                // in opposite directions on either side.
                double dstWH = dst.Width / 2.0;
                double dstHH = dst.Height / 2.0;

                for (int y = rect.Top; y < rect.Bottom; ++y)
                {
                    // Each row's pointer starts at the rectangle's left edge and is advanced once
                    // per x.
                    ColorBgra* dstPtr = dst.GetPointAddressUnchecked(rect.Left, y);


                    for (int x = rect.Left; x < rect.Right; ++x)
                    {
                        int aar = 0, aag = 0, aab = 0, aaa = 0;
  

                        if (aaquality > 0)//antialias
                        {
                            //calcul de l'alias multiple
                            foreach (PointF value in aaxy)
                            {
                                // The double % keeps the dividend's sign, so the shear term lies
                                // strictly between -H and H; y plus it stays within (-H, 2H),
                                // which one correction on each side brings back into range.
                                double aay = value.Y + (y - dstHH + (x - dstWH) * ipasy % dstH) + dstHH;


                                if (aay < 0) { aay += (int)dst.Height; };
                                if (aay >= dst.Height) { aay -= (int)dst.Height; };


                                double aax = value.X + (x - dstWH + (y - dstHH) * ipasx % dstW) + dstWH;


                                if (aax < 0) { aax += (int)dst.Width; };
                                if (aax >= dst.Width) { aax -= (int)dst.Width; };

                                // Wrapped bilinear sampling blends neighbouring pixels across the
                                // edges as well.
                                ColorBgra ColInterpol = src.GetBilinearSampleWrapped((float)aax, (float)aay);
                                aab += ColInterpol.B;
                                aag += ColInterpol.G;
                                aar += ColInterpol.R;
                                aaa += ColInterpol.A;
                            };
                            //moyenne des niveau alias

                            *dstPtr = ColorBgra.FromBgra((byte)((aab / aanb)), (byte)(aag / aanb), (byte)((aar) / aanb), (byte)((aaa / aanb)));
                        }
                        else //pixel sans antialias
                        {
                            
                            // Adding 0.5 before the int cast rounds non-negative positions to the
                            // nearest pixel.
                            int aay = (int)(0.5 + (y - dstHH + (x - dstWH) * ipasy % dstH) + dstHH);


                            if (aay < 0) { aay += (int)dst.Height; };
                            if (aay >= dst.Height) { aay -= (int)dst.Height; };


                            // Rows shift horizontally by their distance from the centre row times
                            // ipasx, taken modulo the width.
                            int aax = (int)(0.5 + (x - dstWH + (y - dstHH) * ipasx % dstW) + dstWH);


                            if (aax < 0) { aax += (int)dst.Width; };
                            if (aax >= dst.Width) { aax -= (int)dst.Width; };
                            *dstPtr = src[aax, aay];
                        }
                        // Moves to the next destination pixel in the same row, in step with x.
                        dstPtr++;
                    }
                }
            }
        }
    }

}

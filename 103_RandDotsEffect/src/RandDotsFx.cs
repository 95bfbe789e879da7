/*
 * Renders a chosen number of randomly placed and sized circles over a copy of the source image, as
 * a configurable Paint.NET render effect. The property collection defines the settings, and the
 * config UI labels them. OnSetRenderInfo copies the token's values into fields and builds a seed
 * from them. OnRender then calls RenderRI once for each rectangle it is given. Each call copies
 * its rectangle from source to destination and replays the same seeded sequence of dots, clipped
 * to that rectangle, so dots stay whole across rectangle boundaries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;

namespace RandDotsEffect
{
    /// <summary>
    /// The static members supply the image, name and submenu passed to the base constructor. The
    /// private fields are set in OnSetRenderInfo and only read while rendering.
    /// </summary>
    public sealed class RandDotsFx : PropertyBasedEffect
    {
//--
        public static System.Drawing.Bitmap StaticImage
        {
            get
            {
                return RandDots.Resource.RandDots;
            }
        }

        public static string StaticName
        {
            get
            {
                return "Random Dots";
            }
        }

        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Render;
            }

        }

//--
        [ThreadStatic]
        public static Random Rand = new Random();
        const double HSV_UNDEFINED = -999;

        private int Qt;
        private int CM;
			
		private int Min;
		private int Max;
		private bool Bo;
		private bool Fi;
		private bool RA;
        private bool Ce;
        /// <summary>
        /// seed is the 0–255 value from the Reseed control. Seed is that value XOR instanceSeed,
        /// and it seeds every Random made in RenderRI.
        /// </summary>
        private Byte seed;
        private int Seed;
        /// <summary>
        /// Only the low byte of the tick count at construction survives the cast, so each effect
        /// instance gets its own fixed offset for the seed.
        /// </summary>
        private Byte instanceSeed = (Byte)DateTime.Now.Ticks;

        /// <summary>
        /// The declaration order gives the values 0–4 that the colour switches in RenderRI test
        /// against after the cast in OnSetRenderInfo.
        /// </summary>
        public enum ChoiceList
        {


            Primary,
            Secondary,
            Gray,
            Colors,
            UniColor
        }

        public RandDotsFx()
            : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        public enum PropertyNames
        {
			Quantity,
			MinSize,
			MaxSize,
            ColorMode,
			Alpha,
			Center,
			Border,
			Filled,
            Seed


        }

        /// <summary>
        /// Quantity runs 1–1000 with a default of 250. MinSize runs 0–1000 and MaxSize 1–1000, so
        /// MinSize may be larger than MaxSize; OnSetRenderInfo swaps them in that case.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {

			List<Property> props = new List<Property> ();

			props.Add (new Int32Property(PropertyNames.Quantity, 250, 1, 1000));
			props.Add (new Int32Property(PropertyNames.MinSize,25, 0, 1000));
			props.Add (new Int32Property(PropertyNames.MaxSize, 50, 1, 1000));
            props.Add(StaticListChoiceProperty.CreateForEnum<ChoiceList>(PropertyNames.ColorMode, ChoiceList.Colors, false));
			props.Add (new BooleanProperty(PropertyNames.Alpha, false));
			props.Add (new BooleanProperty(PropertyNames.Center,false));
			props.Add (new BooleanProperty(PropertyNames.Border, false));
			props.Add (new BooleanProperty(PropertyNames.Filled, true));
            // Seed is limited to 0–255 so it fits the byte cast in OnSetRenderInfo.
            props.Add(new Int32Property(PropertyNames.Seed, 0, 0, 255));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
		 
            ControlInfo configUI = CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Quantity,        ControlInfoPropertyNames.DisplayName, "Quantity of dots");
            configUI.SetPropertyControlValue(PropertyNames.Quantity,        ControlInfoPropertyNames.SliderLargeChange,10d);
            configUI.SetPropertyControlValue(PropertyNames.Quantity,        ControlInfoPropertyNames.SliderSmallChange,3d);
            configUI.SetPropertyControlValue(PropertyNames.Quantity,        ControlInfoPropertyNames.UpDownIncrement,1d);
           
			configUI.SetPropertyControlValue(PropertyNames.MinSize, 		ControlInfoPropertyNames.DisplayName, "Minimum size");
			configUI.SetPropertyControlValue(PropertyNames.MinSize,			ControlInfoPropertyNames.SliderLargeChange,10d);
			configUI.SetPropertyControlValue(PropertyNames.MinSize,			ControlInfoPropertyNames.SliderSmallChange,3d);
			configUI.SetPropertyControlValue(PropertyNames.MinSize,			ControlInfoPropertyNames.UpDownIncrement,1d);
			
			configUI.SetPropertyControlValue(PropertyNames.MaxSize, 		ControlInfoPropertyNames.DisplayName, "Maximum size");
			configUI.SetPropertyControlValue(PropertyNames.MaxSize, 		ControlInfoPropertyNames.SliderLargeChange,10d);
			configUI.SetPropertyControlValue(PropertyNames.MaxSize, 		ControlInfoPropertyNames.SliderSmallChange,3d);
			configUI.SetPropertyControlValue(PropertyNames.MaxSize, 		ControlInfoPropertyNames.UpDownIncrement,1d);

			#region ColorMode

            configUI.SetPropertyControlValue(PropertyNames.ColorMode, ControlInfoPropertyNames.DisplayName, "Color mode:");
            PropertyControlInfo chalfmod = configUI.FindControlForPropertyName(PropertyNames.ColorMode);
            chalfmod.SetValueDisplayName(ChoiceList.Primary, "Primary color");
            chalfmod.SetValueDisplayName(ChoiceList.Secondary, "Secondary color");
            chalfmod.SetValueDisplayName(ChoiceList.Gray, "Random Greys");
            chalfmod.SetValueDisplayName(ChoiceList.Colors, "Random Colors");
            chalfmod.SetValueDisplayName(ChoiceList.UniColor, "Random Uni-color");
            

			#endregion		
			// The four option checkboxes have empty display names below this one, so they appear
			// grouped under the single "Options:" heading with their descriptions as labels.
			configUI.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.DisplayName, "Options:");
			configUI.SetPropertyControlValue(PropertyNames.Alpha,        ControlInfoPropertyNames.Description,"Random Alpha chanel");
			
			configUI.SetPropertyControlValue(PropertyNames.Center, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Center,        ControlInfoPropertyNames.Description,"Don't draw dots outside");
			
			configUI.SetPropertyControlValue(PropertyNames.Border, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Border,        ControlInfoPropertyNames.Description,"Draw the borders");
			
			configUI.SetPropertyControlValue(PropertyNames.Filled, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(PropertyNames.Filled,        ControlInfoPropertyNames.Description,"Fill the dots");
            // An increment button changes the Seed value each time it is pressed, which changes
            // Seed and so the whole dot layout.
            configUI.SetPropertyControlType(PropertyNames.Seed, PropertyControlType.IncrementButton);
            configUI.SetPropertyControlValue(PropertyNames.Seed, ControlInfoPropertyNames.DisplayName, "'");
            configUI.SetPropertyControlValue(PropertyNames.Seed, ControlInfoPropertyNames.ButtonText, "Reseed");
			return configUI;
        }

        /// <summary>
        /// Reads every setting into fields before rendering starts, because RenderRI uses only the
        /// fields and never the token.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Qt = newToken.GetProperty<Int32Property>(PropertyNames.Quantity).Value;
			Min = newToken.GetProperty<Int32Property>(PropertyNames.MinSize).Value;
			Max = newToken.GetProperty<Int32Property>(PropertyNames.MaxSize).Value;
			
            CM = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.ColorMode).Value;

			Bo = newToken.GetProperty<BooleanProperty>(PropertyNames.Border).Value;
			Ce = newToken.GetProperty<BooleanProperty>(PropertyNames.Center).Value;
			Fi = newToken.GetProperty<BooleanProperty>(PropertyNames.Filled).Value;	
			RA = newToken.GetProperty<BooleanProperty>(PropertyNames.Alpha).Value;
            // Seed differs from seed because of the XOR. For example, a seed of 3 and an
            // instanceSeed of 5 give Seed = 6.
            seed = (Byte)newToken.GetProperty<Int32Property>(PropertyNames.Seed).Value;
            Seed = seed ^ instanceSeed;
			// Min is kept no larger than Max by re-reading the two values in swapped order. For
			// example, MinSize 80 and MaxSize 20 become Min 20 and Max 80.
			if (Min>Max)
			{
				Max = newToken.GetProperty<Int32Property>(PropertyNames.MinSize).Value;
				Min = newToken.GetProperty<Int32Property>(PropertyNames.MaxSize).Value;
			}
			
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Each rectangle is rendered on its own by RenderRI; the results do not depend on which
        /// thread or order handles them.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Rectangle rect = rois[i];
		         	RenderRI(DstArgs.Surface, SrcArgs.Surface, rect);
            }

        }
		
		/// <summary>
		/// Draws with GDI+ onto a bitmap aliased over dst's pixels, so the ellipses land directly
		/// in the destination surface.
		/// </summary>
		private unsafe void RenderRI(Surface dst, Surface src,Rectangle rect)
        {
			// A fresh Random with the same seed in every call makes each rectangle compute the
			// identical list of dots. Each rectangle then draws the parts that fall inside it.
			Random rnd = new Random(Seed);
            Bitmap aliasedBmp = dst.CreateAliasedBitmap();
            Graphics FG = Graphics.FromImage(aliasedBmp);

            FG.SmoothingMode = SmoothingMode.AntiAlias;
            // The clip stops this call from painting outside its own rectangle, which another call
            // may be rendering.
            FG.SetClip(rect);

            ColorBgra PCol = EnvironmentParameters.PrimaryColor;
            ColorBgra SCol = EnvironmentParameters.SecondaryColor;

            float Bw = (float)EnvironmentParameters.BrushWidth;

            Byte r = 0;
            Byte g = 0;
            Byte b = 0;
            Byte a = 0;
            Byte r2 = 0;
            Byte g2 = 0;
            Byte b2 = 0;
            Byte a2 = 0;
			
                   // The source is copied first because ellipses drawn before the copy would be
                   // overwritten. The unchecked pointer reads rely on rect lying inside both
                   // surfaces.
                   for (int y = rect.Top; y < rect.Bottom; y++)
                    {
                        ColorBgra* srcPixel = src.GetPointAddressUnchecked(rect.Left, y);
                        ColorBgra* dstPixel = dst.GetPointAddressUnchecked(rect.Left, y);
						

                        for (int x = rect.Left; x < rect.Right; x++)
                        {
                           dstPixel->Bgra = srcPixel->Bgra;
						
                            ++srcPixel;
                            ++dstPixel;
                        }
                    }
			
			
            // Each dot consumes random values in a fixed order: size, X, Y, fill colour, then
            // border colour. These are drawn whether or not Filled or Border is on, so turning
            // them on or off does not move the dots.
            for (int i = 0; i < Qt; i++)
            {
                int Sz = 0;
                int X = 0;
                int Y = 0;
                try
                {
					// The upper bound is exclusive, so Sz falls in Min to Max−1. When Min equals
					// Max, Sz is Min.
					Sz = (rnd.Next(Min,Max));
                
                }
                catch{}
                if(Ce)
                {
					// X is the left edge of the ellipse, so the ellipse ends before the image edge
					// while Sz is at most the width. For example, width 800 and Sz 50 give X in
					// 0–749. When the difference is 0, Next returns 0.
					X = rnd.Next((Math.Abs(src.Width-Sz)));
					Y = rnd.Next((Math.Abs(src.Height-Sz)));
				}
				else
				{
					// The range is widened by Sz on both sides so dots can hang over any edge. For
					// example, width 800 and Sz 50 give Next(900) − 50, which is −50 to 849.
					X = (rnd.Next((src.Width+(Sz*2))))-Sz;
					Y = (rnd.Next((src.Height+(Sz*2))))-Sz;
				}
                // The Rectangle calls below use this point as the top-left corner of a Sz by Sz
                // square.
                Point Cen = new Point(X, Y);

                Brush Br;
                Pen Pn;
                int opt = CM;
                switch (opt)
                {
                    case 0:
                        r = PCol.R;
                        g = PCol.G;
                        b = PCol.B;
                        a = PCol.A;
                        break;

                    case 1:
                        r = SCol.R;
                        g = SCol.G;
                        b = SCol.B;
                        a = SCol.A;
                        break;

                    case 2:
                        r = (byte)rnd.Next(256);
                        b = r;
                        g = r;
						a = 255;
                        if(RA)
                        {
							a = (byte)rnd.Next(256);
						}
                        break;

                    case 3:

                        r = (byte)rnd.Next(256);
                        g = (byte)rnd.Next(256);
                        b = (byte)rnd.Next(256);
						a = 255;
                        if(RA)
                        {
							a = (byte)rnd.Next(256);
						}
                        break;
                    case 4:

                        // r, g, b and a are declared outside the loop, so the colour picked for
                        // the first dot is reused by every later dot in UniColor mode.
                        if(i==0)
                        {
								r = (byte)rnd.Next(256);
								g = (byte)rnd.Next(256);
								b = (byte)rnd.Next(256);
								a = 255;
								if(RA)
								{
									a = (byte)rnd.Next(256);
								}
							}
                        break;
                }
                Br = new SolidBrush(Color.FromArgb(a,r,g,b));
				#region TwoUniColorMode
				// The border colour is chosen separately. In the primary and secondary modes it
				// takes the other palette colour, and in the grey and colour modes it is an
				// independent random pick.
				switch (opt)
				{
					case 0:
						r2 = SCol.R;
						g2 = SCol.G;
						b2 = SCol.B;
						a2 = SCol.A;
						break;

					case 1:
						r2 = PCol.R;
						g2 = PCol.G;
						b2 = PCol.B;
						a2 = PCol.A;
						break;

					case 2:
						r2 = (byte)rnd.Next(256);
						b2 = r2;
						g2 = r2;
						a2 = 255;
						if(RA)
						{
							a2 = (byte)rnd.Next(256);
						}
						break;

					case 3:

						r2 = (byte)rnd.Next(256);
						g2 = (byte)rnd.Next(256);
						b2 = (byte)rnd.Next(256);
						a2 = 255;
						if(RA)
						{
							a2 = (byte)rnd.Next(256);
						}
						break;
					case 4:
						if(i==0)
						{
							r2 = (byte)rnd.Next(256);
							g2 = (byte)rnd.Next(256);
							b2 = (byte)rnd.Next(256);
							a2 = 255;
							if(RA)
							{
							a2 = (byte)rnd.Next(256);
							}
						}
						break;
				}
				#endregion
                // The pen width comes from Paint.NET's current brush width.
                Pn = new Pen(Color.FromArgb(a2,r2,g2,b2), Bw);
                if(Fi)
                {
                FG.FillEllipse(Br, new Rectangle(Cen.X, Cen.Y, Sz, Sz));
				}
				if(Bo)
				{
                FG.DrawEllipse(Pn, new Rectangle(Cen.X, Cen.Y, Sz, Sz));
				}
                // A new brush and pen are made for each dot, so both are disposed inside the loop.
                Br.Dispose();
                Pn.Dispose();
            }
            // The Graphics is disposed before the aliased bitmap it draws on.
            FG.Dispose();
            aliasedBmp.Dispose();
        }
    }
}

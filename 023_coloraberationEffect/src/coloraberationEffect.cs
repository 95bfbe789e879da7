//////////////////////////////////////////////////////////////////////////////////////////
//Desc: offset the chanel of an image creating a liquide type of effect you can do teeth//
//      cyclope and more with it                                                        //
//Setting for chanel offset amount                                                      //
//Setting for boder display                                                             //
//   Warp : the pixel exite and by one side of the image and go modifying the pixel     //
//          exiting the image , making big lines on the sides of the image              //
//   Bounce: take the reference to use the other side same as wrap but reverse          //
//   Clamp : colors depassing the edges are all the same in a straight line             //
//////////////////////////////////////////////////////////////////////////////////////////
using System;
using System.Reflection;
using System.Drawing;
using System.Collections.Generic;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace coloraberationEffect
{
    public class PluginSupportInfo
        : IPluginSupportInfo
    {
        public string Author
        {
            get { return "2010 MelraRio"; }
        }

        public string Copyright
        {
            get { return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright; }
        }

        public string DisplayName
        {
            get { return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product; }
        }

        public Version Version
        {
            get { return this.GetType().Assembly.GetName().Version; }
        }

        public Uri WebsiteUri
        {
            get { return new Uri("http://www.getpaint.net/redirect/plugins.html"); }
        }
    }
	
	[PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "coloraberation")]
    public class coloraberationEffectPlugin : PropertyBasedEffect
    {
		public static string StaticName
		{
			get
			{
				return "Color Aberation";
			}
		}
		
		/// <summary>
		/// A new Bitmap is built on each access. It comes from a manifest resource named
		/// coloraberation.png, looked up in the namespace of the effect type, so the image must be
		/// embedded under that namespace.
		/// </summary>
		public static Image StaticIcon
		{
			get
			{
				return new Bitmap(typeof(coloraberationEffectPlugin), "coloraberation.png");
			}
		}
		
		/// <summary>
		/// These names key every property in the token. They go in this order: red offset, green
		/// offset, blue offset, border mode, offset unit, channel link and mix percentage.
		/// </summary>
		public enum PropertyNames
		{
			Amount1,
			Amount2,
			Amount3,
			Amount4,
			Amount5,
            Amount6,
			Amount7
		}

        /// <summary>
        /// The position of each value is the border mode number that Transforme switches on. 0 is
        /// Clamp, 1 Warp, 2 Bounce, 3 Original, 4 primary color and 5 secondary color, as labelled
        /// in OnCreateConfigUI. Reordering these values changes which mode each entry runs.
        /// </summary>
        public enum Amount4Options
        {
            Amount4Option1,
            Amount4Option2,
            Amount4Option3,
            Amount4Option4,
            Amount4Option5,
            Amount4Option6
        }
            /// <summary>
            /// Position 0 means percentage of the selection size and 1 means pixels. Render tests
            /// only for 0.
            /// </summary>
            public enum Amount5Options
        {
            Amount5Option1,
            Amount5Option2
        }
      
		
		/// <summary>
		/// Per-channel offsets for red, green and blue, with X in First and Y in Second. Each axis
		/// ranges from -1 to 1 and is copied from the token in OnSetRenderInfo.
		/// </summary>
		private Pair<double,double> Amount1 = Pair.Create(0.0,0.0);
		private Pair<double,double> Amount2 = Pair.Create(0.0,0.0);
		private Pair<double,double> Amount3 = Pair.Create(0.0,0.0);
        /// <summary>
        /// Border mode index and offset unit index, stored as bytes cast from the chosen enum
        /// positions.
        /// </summary>
        private Byte Amount4 = 2;
        private Byte Amount5 = 0;
        private bool Amount6 = false;
        /// <summary>
        /// Amount6 links green and blue to the red offset. Amount7 is the effect mix as a
        /// percentage from 0 to 100.
        /// </summary>
        private double Amount7 = 100.0;

        /// <summary>
        /// Captured from the environment at the start of each Render call and returned by border
        /// modes 4 and 5.
        /// </summary>
        ColorBgra PrimaryColor;
        ColorBgra SecondaryColor;

        /// <summary>
        /// Selection bounds and size, shared state written by Render before it calls Transforme.
        /// Every border mode measures against these values, so they must be set before any sampling
        /// happens.
        /// </summary>
        int minx, miny, maxx, maxy, sh, sw;


        //result for color get
        ColorBgra tmpPix;


        public coloraberationEffectPlugin()
            : base(StaticName, StaticIcon, "Color", EffectFlags.Configurable)
        {
        }
		
		/// <summary>
		/// Builds the seven properties the dialog edits. Each offset is a 2D vector limited to [-1,
		/// 1] on both axes, the two choices come from the enums above, and the mix is a double from
		/// 0 to 100 that starts at 100.
		/// </summary>
		protected override PropertyCollection OnCreatePropertyCollection()
		{
			List<Property> props = new List<Property>();
			
			props.Add(new DoubleVectorProperty(PropertyNames.Amount1,
			                                   Pair.Create(0.0,0.0),
			                                   Pair.Create(-1.0,-1.0),
			                                   Pair.Create(1.0,1.0)
			                                  ));            
        	props.Add(new DoubleVectorProperty(PropertyNames.Amount2,
			                                   Pair.Create(0.0,0.0),
			                                   Pair.Create(-1.0,-1.0),
			                                   Pair.Create(1.0,1.0)
			                                  ));
        	props.Add(new DoubleVectorProperty(PropertyNames.Amount3,
			                                   Pair.Create(0.0,0.0),
			                                   Pair.Create(-1.0,-1.0),
			                                   Pair.Create(1.0,1.0)
			                                  )); 
            // The border mode starts at the first option, Clamp, which is index 0.
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount4Options>(PropertyNames.Amount4,Amount4Options.Amount4Option1,false));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount5Options>(PropertyNames.Amount5, Amount5Options.Amount5Option1, false));
            props.Add(new BooleanProperty(PropertyNames.Amount6, false)); 
			props.Add(new DoubleProperty(PropertyNames.Amount7,100,0,100));
			
			return new PropertyCollection(props);
		}
		
		/// <summary>
		/// Labels the generated controls and sets their slider and spinner steps. Each offset
		/// control gets the source image as a static underlay, so the 2D picker is drawn over the
		/// picture being edited.
		/// </summary>
		protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
		{
			ControlInfo configUI = CreateDefaultConfigUI(props);

			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Offset Red");
			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
			configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            // The same source surface is wrapped into a separate image resource for each of the
            // three offset controls.
            Surface sr1 = this.EnvironmentParameters.SourceSurface;
            System.Drawing.Bitmap bmpr1 = sr1.CreateAliasedBitmap();
            ImageResource imgr1 = ImageResource.FromImage(bmpr1);
            
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.StaticImageUnderlay, imgr1);

			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Offset Green");
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
			configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            Surface sr2 = this.EnvironmentParameters.SourceSurface;
            System.Drawing.Bitmap bmpr2 = sr2.CreateAliasedBitmap();
            ImageResource imgr2 = ImageResource.FromImage(bmpr2);
            
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.StaticImageUnderlay, imgr2);

			configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Offset Blue");
			configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
			configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
			configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
			configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
			configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
			configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            Surface sr3 = this.EnvironmentParameters.SourceSurface;
            System.Drawing.Bitmap bmpr3 = sr3.CreateAliasedBitmap();
            ImageResource imgr3 = ImageResource.FromImage(bmpr3);
            
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.StaticImageUnderlay, imgr3);

			// The display names are attached to enum values here. The enum order, not these
			// labels, decides the mode number that reaches Transforme.
			configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Border behave");
			PropertyControlInfo Amount4Control = configUI.FindControlForPropertyName(PropertyNames.Amount4);
			Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option1, "Clamp");
			Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option2, "Warp");
			Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option3, "Bounce");
			Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option4, "Original");
			Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option5, "Primary color");
			Amount4Control.SetValueDisplayName(Amount4Options.Amount4Option6, "Secondary color");

            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Offset unit");
            PropertyControlInfo Amount5Control = configUI.FindControlForPropertyName(PropertyNames.Amount5);
            Amount5Control.SetValueDisplayName(Amount5Options.Amount5Option1, "Purcentage");
            Amount5Control.SetValueDisplayName(Amount5Options.Amount5Option2, "Pixel");


            // The check box is left with an empty display name, and its visible text comes from
            // the description instead.
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.Description, "Link Chanels");
			
			//slider for the alpha so one can make the thing appear more a less.
			configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "Effect mix");
			configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.SliderLargeChange, 0.25);
			configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.SliderSmallChange, 0.05);
			configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.UpDownIncrement, 0.01);
			
			return configUI;
		}

    	/// <summary>
    	/// Copies each property value from the token into the fields that Render reads. The two
    	/// choice properties are unboxed to int, then narrowed to byte.
    	/// </summary>
    	protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
    	{
            //properties set get here
			Amount1 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount3).Value;
			Amount4 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount4).Value;
			Amount5 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount5).Value;
            Amount6 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount6).Value;
            Amount7 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount7).Value;
			
			// The base call follows the field copies, so the render pass sees the current
			// settings.
			base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
		}

		protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
		{
			// so the UI does not use generic wording
			props[ControlInfoPropertyNames.WindowTitle].Value = "Color Aberation";
			

			base.OnCustomizeConfigUIWindowProperties(props);
		}

        /// <summary>
        /// Renders each rectangle in the slice that runs from startIndex for length entries. An
        /// empty slice returns at once.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;

            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Shifts each color channel by its own offset and writes the result into dst for one
        /// rectangle. Each changed channel is sampled from a displaced source pixel through
        /// Transforme, which applies the chosen border mode, and the shifted colour is then blended
        /// back toward the source by the mix value. Alpha is always taken from the source pixel at
        /// the same position.
        /// </summary>
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
			
            // get the selections so when user has made one it takes it into account but this is not needed.
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            // All border handling and percentage scaling use the selection's bounding rectangle,
            // not the whole image.
            minx = selection.Left;  //offset to the side of the original cnavase
            maxx = selection.Right;
            miny = selection.Top;
            maxy = selection.Bottom;
            sw = selection.Width;  //the size of the image header data width
            sh = selection.Height;   //height
			
			// Border mode number from 0 to 5, passed on to Transforme.
			int Modex = (int)Amount4;
			// The mix runs from 0 to 1. For example, Amount7 = 25 gives 0.25.
			double mixValue = Amount7 / 100.0;
			
			// take curret colors for border fill.
			PrimaryColor = EnvironmentParameters.PrimaryColor;
			SecondaryColor = EnvironmentParameters.SecondaryColor;

            int objdrawXr = 0 ;
            int objdrawYr = 0 ;
            int objdrawXg = 0 ;
            int objdrawYg = 0 ;
            int objdrawXb = 0 ;
            int objdrawYb = 0 ;

            bool Vr = false;
            bool Vg = false;
            bool Vb = false;

            // In pixel mode a full slider swing is 100 pixels. X is negated because the offset
            // gets added to the sampling coordinate: to move a channel right, the code must read
            // from the left.
            float OffSetSize = -100;
            float OffSetSizeY = 100;

            // if option offset is set to purcentage, x and y range is changed
            // according the the image size.
            if (Amount5 == 0)
            {
                // In percentage mode the scale becomes the selection size. For example, with sw =
                // 400 and Amount1.First = 0.5, objdrawXr = (int)(-400 * 0.5) = -200, so red is
                // read 200 pixels to the left.
                OffSetSize = -sw;
                OffSetSizeY = sh;
            }

            // A zero vector leaves the channel flag false, and that channel keeps its source value
            // without calling Transforme.
            if(Amount1.First != 0 || Amount1.Second != 0)
            {
                Vr = true;
                // The cast to int truncates toward zero. For example, -100 * 0.333 = -33.3 becomes
                // -33.
                objdrawXr =(int)( OffSetSize * Amount1.First);
                objdrawYr =(int)( OffSetSizeY * Amount1.Second);
            }
            // When the channels are linked, green and blue copy red's offset and flag, and the
            // green and blue vectors are ignored.
            if (Amount6)
            {
                        objdrawXg =objdrawXr ; 
                        objdrawYg =objdrawYr ; 
                        objdrawXb =objdrawXr ; 
                        objdrawYb =objdrawYr ; 
                        Vg = Vr;
                        Vb = Vr;
            }
            else
            {

            // When the channels are not linked, green and blue are scaled independently, just as
            // red is above.
            if (Amount2.First != 0 || Amount2.Second != 0)
            {
                Vg = true;
                objdrawXg = (int)(OffSetSize * Amount2.First);
                objdrawYg =(int) (OffSetSizeY * Amount2.Second);
            }
            if (Amount3.First != 0 || Amount3.Second != 0)
            {
                Vb = true;
                objdrawXb = (int)(OffSetSize * Amount3.First);
                objdrawYb = (int)(OffSetSizeY * Amount3.Second);
            }
            }

            byte val;
            ColorBgra oriPix;
            ColorBgra tmpPix;
            // enables to toggle effect power on.
            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    // At a mix of 0 the source pixel is copied unchanged, and no sampling is done.
                    if (mixValue <= 0)
                    {
                        oriPix = src[x, y];
                    }
                    else
                    {
                        //we take the of the pixel for the original color
                        oriPix = src[x, y];

                        // Each call to Transforme returns a full pixel, but only the matching
                        // channel is kept. With two or three enabled channels, the same pixel can
                        // be sampled up to three times at different offsets.
                        if(Vr)
                        {
                            val = Transforme(src, x, y, objdrawXr, objdrawYr, Modex).R;
                            oriPix.R = val;
                        }
                        if(Vg)
                        {
                            val = Transforme(src, x, y, objdrawXg, objdrawYg, Modex).G;
                            oriPix.G = val;
                        }
                        if (Vb)
                        {
                            val = Transforme(src, x, y, objdrawXb, objdrawYb, Modex).B;
                            oriPix.B = val;
                        }
                        // Blending is needed only for a partial mix. At exactly 1 the shifted
                        // channels are written as they are.
                        if ( mixValue < 1)
                        {
                            tmpPix = src[x, y];
                            // This is a linear blend between the shifted and the original value,
                            // truncated by the byte cast. With mix 0.25, a shifted R of 200 and a
                            // source R of 100, the result is 200*0.25 + 0.75*100 = 125. All three
                            // channels are blended, but a channel that was not shifted blends with
                            // itself and keeps its value.
                            oriPix.R = (byte)(oriPix.R * mixValue + (1.0 - mixValue) * tmpPix.R);
                            oriPix.G = (byte)(oriPix.G * mixValue + (1.0 - mixValue) * tmpPix.G);
                            oriPix.B = (byte)(oriPix.B * mixValue + (1.0 - mixValue) * tmpPix.B);
                        }
                    }
                    //we affect the pixel to the apropriate place on the canvas
                    dst[x, y] = oriPix;
                }
            }
        }
        /// <summary>
        /// Returns the source pixel at (x + drx, y + dry), resolving coordinates that fall outside
        /// the selection bounds by the mode number. The axes are handled separately, and a zero
        /// offset leaves that axis at its own coordinate. A mode outside 0 to 5 falls through to
        /// the plain read at the end.
        /// </summary>
        ColorBgra Transforme(Surface src, int x, int y, int drx, int dry,int mode)
        {
            bool  error = false;
            int temp;
            switch (mode)
            {
                // Clamp pins a coordinate that overshoots to the nearest edge pixel, so every
                // outside read repeats the edge colour. For example, minx = 0 with x = 5 and drx =
                // -20 gives -15, which becomes 0.
                case 0: //"clamp
                 if (drx != 0)
                    {
                        x += drx;
                        // maxx is exclusive, being selection.Right, so the last valid column is
                        // maxx - 1.
                        if (x < minx)
                        {
                            x = minx;
                        }
                        else if (x >= maxx)
                        {
                            x = maxx - 1;
                        }
                    }
                    if (dry != 0)
                    {
                        y += dry;
                        if (y < miny)
                        {
                             y = miny ;
                        }
                        else if (y >= maxy)
                        {
                             y = maxy - 1;
                        }
                    }
                    return src[x, y];

                // Wrap moves an outside coordinate by whole selection widths or heights until it
                // lands inside. For example, minx = 0, sw = 100, x = 10 and drx = -30 give -20,
                // which wraps to 80. The while loops also handle offsets larger than one full
                // size.
                case 1:// "wrap";
                   if (drx != 0)
                    {
                        x += drx;
                        // The loops leave x inside [minx, maxx) whenever sw equals maxx - minx, as
                        // it does for the selection bounds set in Render.
                        while (x < minx)
                        {
                            x += sw;
                        }
                        while (x >= maxx)
                        {
                            x -= sw;
                        }
                    }
                    if (dry != 0)
                    {
                        y += dry;
                        while (y  < miny)
                        {
                            y  += sh;
                        }
                        while (y  >= maxy)
                        {
                            y  -= sh;
                        }
                    }
                    return src[x,y];
                // Bounce mirrors an overshooting coordinate back across the edge pixel. For
                // example, maxx = 100, x = 95 and drx = 10 give 105, which reflects to 2*99 - 105
                // = 93. On the low side, minx = 0 and -7 reflect to 7.
                case 2://       // "Bounds"
                    if (drx != 0)
                    {
                        x += drx;
                        if (x < minx)
                        {
                            x = 2 * minx - x;
                        }
                        else if (x >= maxx)
                        {
                            x = (2 * (maxx - 1) - x);
                        }
                        // A single reflection can still land outside when the overshoot is larger
                        // than the selection. In that case the coordinate is clamped to the edge,
                        // just as in mode 0.
                        if (x < minx)
                        {
                            x = minx;
                        }
                        else if (x >= maxx)
                        {
                            x = maxx - 1;
                        }
                    }
                    if (dry != 0)
                    {
                        y += dry;
                        if (y < miny)
                        {
                             y  = 2 * miny - y;
                        }
                        else if (y >= maxy)
                        {
                             y  = 2 * (maxy - 1) - y ;
                        }
                        if (y < miny)
                        {
                             y  = miny;
                        }
                        else if (y >= maxy)
                        {
                             y =  maxy - 1;
                        }
                    }
                    return src[x, y];
                    
                // For Original, an axis whose shifted coordinate leaves the selection keeps its
                // unshifted value. An in-range axis still moves, so with x out of range and y in
                // range the read is src[x, y + dry].
                case 3:
                    if (drx != 0)
                    {
                        // The candidate is held in temp so that x is changed only when the shifted
                        // position is inside [minx, maxx).
                        temp = x + drx;
                        if (temp < minx)
                        {
                            error = true;
                        }
                        else if (temp >= maxx)
                        {
                            error = true;
                        }
                        else
                        {
                            x = temp;
                        }
                    }
                    if (dry != 0)
                    {
                        temp = y + dry;
                        if (temp < miny)
                        {
                            error = true;
                        }
                        else if (temp >= maxy)
                        {
                            error = true;
                        }
                        else
                        {
                            y = temp;
                        }
                    }
					return src[x, y];
                // Same per-axis range test as Original. If either axis leaves the selection, the
                // whole sample becomes the primary colour, and Render keeps only one channel of
                // it.
                case 4:
                    if (drx != 0)
                    {
                        temp = x + drx;
                        if (temp < minx)
                        {
                            error = true;
                        }
                        else if (temp >= maxx)
                        {
                            error = true;
                        }
                        else
                        {
                            x = temp;
                        }
                    }
                    if (dry != 0)
                    {
                        temp = y + dry;
                        if (temp < miny)
                        {
                            error = true;
                        }
                        else if (temp >= maxy)
                        {
                            error = true;
                        }
                        else
                        {
                            y = temp;
                        }
                    }

                    // Only when both shifted axes stay in range is the displaced source pixel
                    // returned.
                    if (error== true)
                    {
                        return PrimaryColor;
                    }
                    return src[x, y];

                // Identical to the primary colour mode, except that an out-of-range sample returns
                // the secondary colour captured in Render.
                case 5:
                    if (drx != 0)
                    {
                        temp = x + drx;
                        if (temp < minx)
                        {
                            error = true;
                        }
                        else if (temp >= maxx)
                        {
                            error = true;
                        }
                        else
                        {
                            x = temp;
                        }
                    }
                    if (dry != 0)
                    {
                        temp = y + dry;
                        if (temp < miny)
                        {
                            error = true;
                        }
                        else if (temp >= maxy)
                        {
                            error = true;
                        }
                        else
                        {
                            y = temp;
                        }
                    }

                    if (error == true)
                    {
                        return SecondaryColor;
                    }
                    return src[x, y];
            }
            // A mode number that no case handles reads the source at the unshifted position, so
            // the channel keeps its own value.
            return src[x, y];
        }
    }
}

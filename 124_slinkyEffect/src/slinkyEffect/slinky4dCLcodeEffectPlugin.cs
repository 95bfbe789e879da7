/*
 * Paint.NET effect that draws a chain of ellipses, with colours chosen per ellipse, across the
 * current selection. The user sets the count, start and end positions, sizes and shapes, a curve
 * that bows the chain sideways, line width, a colour scheme and centre markers.
 * OnCreatePropertyCollection defines the controls and their ranges, and OnCreateConfigUI labels
 * them. OnSetRenderInfo copies the chosen values into the private fields before any rendering.
 * OnRender then calls Render once per region of interest, and each call redraws the whole chain
 * clipped to that region.
 */
namespace slinkyEffect
{ 
    using System; 
    using System.Collections.Generic; 
    using System.Drawing; 
    using System.Drawing.Drawing2D; 
 
    using PaintDotNet; 
    using PaintDotNet.Effects; 
    using PaintDotNet.IndirectUI; 
    using PaintDotNet.PropertySystem; 
 
    /// <summary>
    /// Links the support-info class so the host can show its author, version and link details.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "slinky")]
    public class slinky4dCLcodeEffectPlugin : PropertyBasedEffect 
    { 
        /// <summary>
        /// Keys that tie each property in the collection to its UI control and to the field that
        /// OnSetRenderInfo fills.
        /// </summary>
        public enum PropertyNames 
        { 
            Amount1 = 0, 
            Amount2 = 1, 
            Amount3 = 2, 
            Amount4= 3, 
            Amount5 = 4, 
            Amount6 = 5, 
            Amount7 = 6, 
            Amount8 = 7, 
            Amount9= 8, 
            Amount10 = 9,
            Amount11 = 10,
            Amount12 = 11
        } 
 
        /// <summary>
        /// The three curve shapes. Their integer values 0 to 2 are the cases of the curve switch in
        /// Render.
        /// </summary>
        public enum Amount8Options 
        { 
            Amount8Option1 = 0, 
            Amount8Option2 = 1, 
            Amount8Option3 = 2, 
        } 
        /// <summary>
        /// The seven colour schemes. Their integer values 0 to 6 are the cases of the colour switch
        /// in Render.
        /// </summary>
        public enum Amount11Options 
        { 
            Amount11Option1 = 0, 
            Amount11Option2 = 1, 
            Amount11Option3 = 2, 
            Amount11Option4 = 3, 
            Amount11Option5 = 4, 
            Amount11Option6 = 5,
            Amount11Option7= 6

 
        } 

        /// <summary>
        /// These fields hold the last values copied from the config token. The initial values here
        /// are replaced in OnSetRenderInfo before Render reads them.
        /// </summary>
        private int Amount1 = 25;
        private Pair<double, double> Amount2 = Pair.Create(0.0, 0.0);
        private int Amount3 = 100;
        private double Amount4;
        private Pair<double, double> Amount5 = Pair.Create(0.0, 0.0);
        private int Amount6 = 100;
        private double Amount7;
        private byte Amount8;
        private double Amount9;
        private int Amount10 = 2;
        private byte Amount11;
        private bool Amount12;

        public static string StaticName 
        { 
            get 
            { 
                return "slinky"; 
            } 
        } 
 
        public static System.Drawing.Image StaticIcon 
        { 
            get 
            { 
                return Slinky.Properties.Resources.slinky; 
            } 
        } 
        /// <summary>
        /// Registers the effect under the static name and icon, with the flag that gives it a
        /// configuration dialog.
        /// </summary>
        public slinky4dCLcodeEffectPlugin() 
            : base(StaticName, StaticIcon, "Iterative lines", EffectFlags.Configurable) 
        { 
        }


        
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            // Positions range from -2 to 2 on each axis, where -1 and 1 are the selection edges,
            // so centres can lie outside the selection. Shape sliders run from -10 to 10, and
            // Render divides them by 10.
            List<Property> props = new List<Property> 
            {
                
                new Int32Property(PropertyNames.Amount1, 25, 1, 500), 
                new DoubleVectorProperty(PropertyNames.Amount2, Pair.Create(-0.5, -0.5), Pair.Create(-2.0,-2.0), Pair.Create(2.0,2.0)),
		new Int32Property(PropertyNames.Amount3, 100, 0, 1000), 
                new DoubleProperty(PropertyNames.Amount4, 0, -10, 10), 		
		new DoubleVectorProperty(PropertyNames.Amount5, Pair.Create(0.5, 0.5), Pair.Create(-2.0,-2.0), Pair.Create(2.0,2.0)),
		new Int32Property(PropertyNames.Amount6, 100, 0, 1000), 
                new DoubleProperty(PropertyNames.Amount7, 0, -10, 10), 		
		StaticListChoiceProperty.CreateForEnum<Amount8Options>(PropertyNames.Amount8, Amount8Options.Amount8Option1, false), 
                new DoubleProperty(PropertyNames.Amount9, 0, -200, 200), 		
		new Int32Property(PropertyNames.Amount10, 2, 1, 100),               
		StaticListChoiceProperty.CreateForEnum<Amount11Options>(PropertyNames.Amount11, Amount11Options.Amount11Option1, false), 
                new BooleanProperty(PropertyNames.Amount12, false),
            };
            // Defaults given here, not the field initialisers, are what the dialog starts with.
            return new PropertyCollection(props);
        }
 
        /// <summary>
        /// Sets labels, step sizes and value names for the default controls, and lays the source
        /// image under both position pickers.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI( 
            PropertyCollection props) 
        { 
            ControlInfo configUI = CreateDefaultConfigUI(props);
 
            configUI.SetPropertyControlValue(PropertyNames.Amount1, 
                ControlInfoPropertyNames.DisplayName, 
                "Number of ellipses");
            
	    configUI.SetPropertyControlValue(PropertyNames.Amount2, 
                ControlInfoPropertyNames.DisplayName, 
                "Start position"); 
	    // The fine steps suit the -2..2 range, where 0.05 is one fortieth of the span from edge to
	    // edge.
	    configUI.SetPropertyControlValue(PropertyNames.Amount2, 
		ControlInfoPropertyNames.SliderSmallChangeX, 
		(double)0.05);                
		configUI.SetPropertyControlValue(PropertyNames.Amount2, 
		ControlInfoPropertyNames.SliderLargeChangeX, 
		(double)0.25); 
		configUI.SetPropertyControlValue(PropertyNames.Amount2, 
		ControlInfoPropertyNames.UpDownIncrementX, 
		(double)0.005); 
		configUI.SetPropertyControlValue(PropertyNames.Amount2, 
		ControlInfoPropertyNames.SliderSmallChangeY, 
		(double)0.05); 
                configUI.SetPropertyControlValue(PropertyNames.Amount2, 
		ControlInfoPropertyNames.SliderLargeChangeY, 
		(double)0.25); 
		configUI.SetPropertyControlValue(PropertyNames.Amount2, 
		ControlInfoPropertyNames.UpDownIncrementY, 
		(double)0.005); 
 
                   
                // An aliased bitmap shares the source surface pixels, so the underlay shows the
                // image as it currently is.
                Surface sourceRef = EnvironmentParameters.SourceSurface; 
		Bitmap sourceBitmap = sourceRef.CreateAliasedBitmap(); 
		
		ImageResource thumbnailResource =  
			ImageResource.FromImage(sourceBitmap); 
		// Shows the image behind the start-position picker so the user can place the start point
		// on it.
		configUI.SetPropertyControlValue(PropertyNames.Amount2,  
			ControlInfoPropertyNames.StaticImageUnderlay, 
			thumbnailResource);			                
 
            configUI.SetPropertyControlValue(PropertyNames.Amount3, 
                ControlInfoPropertyNames.DisplayName, "Start size"); 
                      
		configUI.SetPropertyControlValue(PropertyNames.Amount4, 
		ControlInfoPropertyNames.DisplayName, 
		"Wide....................Start shape......................Tall"); 
		configUI.SetPropertyControlValue(PropertyNames.Amount4, 
		ControlInfoPropertyNames.SliderLargeChange, 
		(double)0.25);                
		configUI.SetPropertyControlValue(PropertyNames.Amount4, 
		ControlInfoPropertyNames.SliderSmallChange, 
		(double)0.05); 
		configUI.SetPropertyControlValue(PropertyNames.Amount4, 
		ControlInfoPropertyNames.UpDownIncrement, 
		(double)0.01); 
              
 
                   
                // A second bitmap and image resource are built in the same way for the
                // end-position picker.
                Surface sourceRef2 = EnvironmentParameters.SourceSurface; 
		Bitmap sourceBitmap2 = sourceRef2.CreateAliasedBitmap(); 
		
		ImageResource thumbnailResource2 =  
			ImageResource.FromImage(sourceBitmap2); 
 
		configUI.SetPropertyControlValue(PropertyNames.Amount5, 
			ControlInfoPropertyNames.DisplayName, 
			"End position"); 
		configUI.SetPropertyControlValue(PropertyNames.Amount5, 
                    ControlInfoPropertyNames.SliderSmallChangeX, 
                    (double)0.05);  
                configUI.SetPropertyControlValue(PropertyNames.Amount5, 
                    ControlInfoPropertyNames.SliderLargeChangeX, 
                    (double)0.25); 
                configUI.SetPropertyControlValue(PropertyNames.Amount5, 
                    ControlInfoPropertyNames.UpDownIncrementX, 
                    (double)0.005); 
                configUI.SetPropertyControlValue(PropertyNames.Amount5, 
                    ControlInfoPropertyNames.SliderSmallChangeY, 
                    (double)0.05); 
                configUI.SetPropertyControlValue(PropertyNames.Amount5, 
                    ControlInfoPropertyNames.SliderLargeChangeY, 
                    (double)0.25); 
                configUI.SetPropertyControlValue(PropertyNames.Amount5, 
                    ControlInfoPropertyNames.UpDownIncrementY, 
                    (double)0.005); 
 		configUI.SetPropertyControlValue(PropertyNames.Amount5, 
                    ControlInfoPropertyNames.StaticImageUnderlay, 
                    thumbnailResource2);

            configUI.SetPropertyControlValue(PropertyNames.Amount6, 
                ControlInfoPropertyNames.DisplayName, "End size"); 
 
		configUI.SetPropertyControlValue(PropertyNames.Amount7, 
                    ControlInfoPropertyNames.DisplayName, 
                    "Wide......................End shape......................Tall"); 
                configUI.SetPropertyControlValue(PropertyNames.Amount7, 
                    ControlInfoPropertyNames.SliderLargeChange, 
                    (double)0.25);                
                configUI.SetPropertyControlValue(PropertyNames.Amount7, 
                    ControlInfoPropertyNames.SliderSmallChange, 
                    (double)0.05); 
                configUI.SetPropertyControlValue(PropertyNames.Amount7, 
                    ControlInfoPropertyNames.UpDownIncrement, 
                    (double)0.01); 
 
            configUI.SetPropertyControlValue(PropertyNames.Amount8, 
                ControlInfoPropertyNames.DisplayName, "Curve type"); 
            // The value display names must use the same enum members that CreateForEnum registered
            // for this property.
            PropertyControlInfo Amount8Control = configUI.FindControlForPropertyName( 
                PropertyNames.Amount8); 
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option1, "semi-sinusoidal");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option2, "sinusoidal");
            Amount8Control.SetValueDisplayName(Amount8Options.Amount8Option3, "semi-circular");
            
            configUI.SetPropertyControlValue(PropertyNames.Amount9, 
                ControlInfoPropertyNames.DisplayName, "Curvature %"); 
            configUI.SetPropertyControlValue(PropertyNames.Amount9, 
                ControlInfoPropertyNames.SliderLargeChange, 
                (double)0.25);                
            configUI.SetPropertyControlValue(PropertyNames.Amount9, 
                ControlInfoPropertyNames.SliderSmallChange, 
                (double)0.05); 
            configUI.SetPropertyControlValue(PropertyNames.Amount9, 
                ControlInfoPropertyNames.UpDownIncrement, 
                (double)0.01); 

		configUI.SetPropertyControlValue(PropertyNames.Amount10, 
                    ControlInfoPropertyNames.DisplayName, 
                    "Line width");
                        
            configUI.SetPropertyControlValue(PropertyNames.Amount11, 
                ControlInfoPropertyNames.DisplayName, 
                "Colour options");
 
            PropertyControlInfo Amount11Control = configUI.FindControlForPropertyName( 
                PropertyNames.Amount11); 
            Amount11Control.SetValueDisplayName(Amount11Options.Amount11Option1, "YRMBCG Rainbow");
            Amount11Control.SetValueDisplayName(Amount11Options.Amount11Option2, "MBCGYR Rainbow");
            Amount11Control.SetValueDisplayName(Amount11Options.Amount11Option3, "CGYRMB Rainbow");
            Amount11Control.SetValueDisplayName(Amount11Options.Amount11Option4, "Primary");
            Amount11Control.SetValueDisplayName(Amount11Options.Amount11Option5, "Secondary");
            Amount11Control.SetValueDisplayName(Amount11Options.Amount11Option6, "Primary to Secondary");
            Amount11Control.SetValueDisplayName(Amount11Options.Amount11Option7, "Colours from source image (makes background clear)");

            // An empty display name with a description makes the checkbox text read "show
            // centres".
            configUI.SetPropertyControlValue(PropertyNames.Amount12, 
                ControlInfoPropertyNames.DisplayName, 
                string.Empty);                
 
            configUI.SetPropertyControlValue(PropertyNames.Amount12, 
                ControlInfoPropertyNames.Description, 
                "show centres");
            
                  
            return configUI; 
        } 


	
        /// <summary>
        /// Runs before rendering with the dialog's current token. Each property is cast to the type
        /// it was created with in OnCreatePropertyCollection.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, 
            RenderArgs dstArgs, RenderArgs srcArgs) 
        {
            Amount1 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount1)).Value; 
            Amount2 = ((DoubleVectorProperty)newToken.GetProperty(PropertyNames.Amount2)).Value; 
            Amount3 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount3)).Value; 
   	    Amount4 = ((DoubleProperty)newToken.GetProperty(PropertyNames.Amount4)).Value; 
   	    Amount5 = ((DoubleVectorProperty)newToken.GetProperty(PropertyNames.Amount5)).Value; 
	    Amount6 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount6)).Value; 
            Amount7 = ((DoubleProperty)newToken.GetProperty(PropertyNames.Amount7)).Value; 
            // The choice value is boxed as its enum, so it is unboxed to int before narrowing to
            // byte for the switch in Render.
            Amount8 = (byte)(int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount8)).Value; 
            Amount9 = ((DoubleProperty)newToken.GetProperty(PropertyNames.Amount9)).Value; 
 	    Amount10 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount10)).Value; 
            Amount11 = (byte)(int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount11)).Value; 
            Amount12 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount12)).Value;            
	    // The base call is made after the fields are set.
	    base.OnSetRenderInfo(newToken, dstArgs, srcArgs); 
        } 

        /// <summary>
        /// Puts fixed text into the dialog's help content.
        /// </summary>
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props) 
        { 
            // Add help button to effect UI 
            props[ControlInfoPropertyNames.WindowHelpContent].Value = 
                "Slinky" + "                         " + "July 2014" + "      " + "Blue Slate"; 
            base.OnCustomizeConfigUIWindowProperties(props); 
        } 

        /// <summary>
        /// The host may call this on several threads with different slices of rois. Each call only
        /// reads the fields set in OnSetRenderInfo.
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
        /// Draws the full chain in each call, but the Graphics clip limits drawing to rect, so
        /// pixels outside it are left to other calls. Geometry comes from the selection bounds, not
        /// from rect.
        /// </summary>
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
	    // Positions map to the selection's bounding box, so a non-rectangular selection still uses
	    // its rectangle.
	    Rectangle selection = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
	    ColorBgra primaryColor = this.EnvironmentParameters.PrimaryColor;
	    ColorBgra secondaryColor = this.EnvironmentParameters.SecondaryColor; 
	    // Copies the source first so the ellipses are drawn on top of the original pixels.
	    dst.CopySurface(src, rect.Location, rect);
	    // Option 6 takes colours from the source, so the region is cleared to transparent and only
	    // the ellipses remain.
	    if (this.Amount11 == 6)
	    {ColorBgra transparentWhite = ColorBgra.Transparent;
    	    	dst.Clear(rect, transparentWhite);
	    }  

            int lineWidth = Amount10;
	    int selectionTop = selection.Top;
	    int selectionBottom = selection.Bottom;
	    int selectionLeft = selection.Left;
	    int selectionRight = selection.Right;
	    int selectionHeight = selectionBottom - selectionTop;
	    int selectionWidth = selectionRight - selectionLeft;
	    // Integer division happens before the conversion to double, so an odd width of 801 gives
	    // 400.
	    double halfWidth = selectionWidth / 2;
	    double halfHeight = selectionHeight / 2;
	    double pi = Math.PI;
	    int numberOfEllipses = Amount1;
	    double startXy =  Amount2.Second;
 	    double startXx = Amount2.First;
	    float startWidth = Amount3;
	    // Maps the -10..10 slider to -1..1. Positive values narrow the width and negative values
	    // shorten the height. For example, size 100 with slider 5 gives 0.5, so the width is 50
	    // and the height stays 100.
	    double startSlinkyness = Amount4 / 10;
	    float startSlinkyXinitial = startWidth;
	    float startSlinkyYinitial = startWidth;
	    if (startSlinkyness > 0){startSlinkyXinitial = (float)((float)startWidth * (1.0 - startSlinkyness));}
	    if (startSlinkyness < 0){startSlinkyYinitial = (float)((float)startWidth * (1.0 + startSlinkyness));}

	    double endXy =  Amount5.Second;
 	    double endXx = Amount5.First;
	    float endWidth = Amount6;
	    double endSlinkyness = Amount7 /10;
	    float endSlinkyXinitial = endWidth;
	    float endSlinkyYinitial = endWidth;
	    if (endSlinkyness > 0){endSlinkyXinitial = (float)((float)endWidth * (1.0 - endSlinkyness));}
	    if (endSlinkyness < 0){endSlinkyYinitial = (float)((float)endWidth * (1.0 + endSlinkyness));}

	    float slinkyDifferenceX = endSlinkyXinitial -  startSlinkyXinitial;
	    float slinkyDifferenceY = endSlinkyYinitial - startSlinkyYinitial ;
	    double sinosoisticity = Amount9 / 100;
	    // A position of -1 maps to the left edge and 1 to the right. With left 0, width 800 and x
	    // -0.5, this gives 0 + 0.5 * 400 = 200.
	    float startCentreX = (float)(selectionLeft + ((startXx + 1) * halfWidth));
	    float startCentreY = (float)(selectionTop + ((startXy + 1) * halfHeight));
  	    float endCentreX = (float)(selectionLeft + ((endXx + 1) * halfWidth));
	    float endCentreY = (float)(selectionTop + ((endXy + 1) * halfHeight));
	  
	    RenderArgs ra = new RenderArgs(dst);
	    Graphics g  = ra.Graphics;
	    // The clip keeps each call's drawing inside its own region.
	    g.SetClip(rect);
    	    g.SmoothingMode = SmoothingMode.AntiAlias; 
	    // This primary-colour pen is the one used when the colour option has no case in the switch
	    // below, as for option 3.
	    Pen pen = new Pen(Color.FromArgb(primaryColor.A, primaryColor.R, primaryColor.G, primaryColor.B));
	    pen.Width = lineWidth;
            Pen pen3 = new Pen(Color.IndianRed);
            pen3.Width = 5;
 
	    float centresX = endCentreX - startCentreX;
	    float centresY = endCentreY - startCentreY;
	    // The count minus one is the number of gaps between ellipses, so the last ellipse lands on
	    // the end point.
	    float lessOne = numberOfEllipses - 1;
	    float strideX = centresX / lessOne;
	    float strideY = centresY / lessOne;


	    float slinkyStrideX = slinkyDifferenceX / lessOne;
	    float slinkyStrideY = slinkyDifferenceY / lessOne;

	    double lineLength = Math.Sqrt(centresX * centresX + centresY * centresY);

	    // With a single ellipse the strides above are divisions by zero. They are set to 1, and
	    // since ic is only 0 they do not move anything.
	    if (lessOne == 0)
	    {
		float one = 1;
	    	strideX = one;
	    	strideY = one;
	    	slinkyStrideX = one;
	    	slinkyStrideY = one;
	    }



	    // The perpendicular to the line from start to end is the direction in which the curve
	    // offsets the ellipses.
	    double centreAbsoluteAngle = Math.Atan2(centresY, centresX);
	    double ellipseAngle = centreAbsoluteAngle + pi/2;
	    
            for (int ic = 0; ic < numberOfEllipses; ++ic)
            {
		double sinusoidOffset = 0;
		// Divides by the count, not the count minus one, so the fraction reaches (n-1)/n and never
		// 1. With 25 ellipses, ic 12 gives 0.48.
		double icFract = (double)ic / (double)numberOfEllipses;
		// At full curvature the largest offset is half the distance between the start and end
		// centres.
		double sinAmplitude = lineLength/2;
		// Case 0 is one half sine hump. Case 1 is a full sine wave that bows one way and then the
		// other. Case 2 takes the square root of the half sine, which gives a rounder bulge. The
		// curvature fraction scales the result and may be negative, which flips the side.
		switch (Amount8)
		{
			case 0:  //semi-sinusoidal
				sinusoidOffset = (double)(sinAmplitude * Math.Sin(icFract * pi) * sinosoisticity);
				break;
			case 1:   //sinusoidal
				sinusoidOffset = (double)(sinAmplitude * Math.Sin(icFract * pi * 2) * sinosoisticity);
				break;
			case 2:   //semi-circular
				sinusoidOffset = (double)(sinAmplitude * Math.Sqrt(Math.Sin(icFract * pi)) * sinosoisticity);
				break;
		}

		// Splits the offset along the perpendicular angle into x and y steps that are added to
		// each centre.
		float ellipseStepX = (float)(sinusoidOffset * Math.Cos(ellipseAngle));	    	    
		float ellipseStepY  = (float)(sinusoidOffset * Math.Sin(ellipseAngle));
       	    
		// Width and height change linearly from the start shape to the end shape across the
		// ellipses.
		float offsetWidth = (float)(startSlinkyXinitial + ic * slinkyStrideX);
		float offsetHeight = (float)(startSlinkyYinitial + ic * slinkyStrideY);

	           
		// DrawEllipse takes the top-left corner, so half the size is subtracted from the
		// interpolated centre.
		float centreObjX = (float)(startCentreX + ic * strideX) -offsetWidth/2 + ellipseStepX;
		float centreObjY = (float)(startCentreY + ic * strideY) - offsetHeight/2 + ellipseStepY;

		// Runs over (1/n .. 1], so the rainbow completes one full cycle across the chain.
		double thefactor = (double)(ic+1)/(double)numberOfEllipses;
		int rr = (int)((Math.Sin(thefactor * pi * 2) * 128) + 128);		    
		// Sine times 128 plus 128 can reach 256, so the channel is capped at 255. The phase
		// offsets of 0.666 and 1.333 times pi place the three channels about a third of a cycle
		// apart.
		if (rr > 255) {rr = 255;}
		int gg = (int)((Math.Sin(thefactor * pi * 2 + pi*0.666) * 128) + 128);
		if (gg > 255) {gg = 255;}
		int bb = (int)((Math.Sin(thefactor * pi * 2 + pi*1.333) * 128) + 128);
		if (bb > 255) {bb = 255;}
		// Options 0 to 2 use the same rainbow values with the channels rotated.
		switch (Amount11)
                {
                    case 0: //  Amount11Option1
                        pen = new Pen(Color.FromArgb(255, rr , gg , bb)); 
                        break;
                    case 1:   // Amount11Option2
                        pen = new Pen(Color.FromArgb(255, gg , bb , rr)); 
                        break;
                    case 2:   // Amount11Option3
                        pen = new Pen(Color.FromArgb(255, bb , rr , gg)); 
                        break;
                    case 4:   // Amount11Option5
                        pen = new Pen(Color.FromArgb(secondaryColor.A, secondaryColor.R, secondaryColor.G, secondaryColor.B));
                        break;
                    case 5:   // Amount11Option6
                        // Blends linearly from the primary colour at the start to the secondary
                        // colour at the end, with full alpha.
                        double thefactorinv = 1 - thefactor;
  			rr = (int)(thefactorinv * primaryColor.R + thefactor * secondaryColor.R);
		        gg = (int)(thefactorinv * primaryColor.G + thefactor * secondaryColor.G);
		        bb = (int)(thefactorinv * primaryColor.B + thefactor * secondaryColor.B);

                        pen = new Pen(Color.FromArgb(255, rr, gg, bb));
                        break;
                    case 6:   // Amount11Option7
			// Samples the source near the ellipse's offset centre. The 3-pixel shift matches the
			// corner of the centre marker. Wrapped sampling keeps centres outside the image from
			// failing.
			ColorBgra thecolor = src.GetBilinearSampleWrapped(startCentreX  + ic * strideX - 3 + ellipseStepX, startCentreY  + ic * strideY - 3 + ellipseStepY);
                        pen = new Pen(Color.FromArgb(thecolor.A, thecolor.R, thecolor.G, thecolor.B));
                        break;
                }
		// Each pen made in the switch has the default width, so the chosen width is applied again
		// before drawing.
		pen.Width = lineWidth;
		g.DrawEllipse(pen, centreObjX, centreObjY, offsetWidth, offsetHeight);

		// The centre marker is a 6-pixel circle whose corner sits 3 pixels up and left of the
		// offset centre, so it is centred there, and it is drawn with the thick red pen.
		if (Amount12)
			g.DrawEllipse(pen3, (startCentreX  + ic * strideX)-3 + ellipseStepX, (startCentreY  + ic * strideY)-3 + ellipseStepY, 6, 6);
	    }
	    // Only the pen still referenced after the loop is disposed here, along with the marker pen
	    // and the RenderArgs that owns the Graphics.
	    pen.Dispose();     
	    pen3.Dispose();
	    ra.Dispose();
        } 

    } 
}

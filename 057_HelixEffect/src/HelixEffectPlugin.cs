using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace HelixEffect
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Helix")]
    public class HelixEffectPlugin : PropertyBasedEffect
       
	{
        private double Amount3;
        private double Amount4;
        private double Amount6;
        private double Amount7;
        private byte Amount11;
        private byte Amount12;
        private byte Amount14;
        private int Amount15;

        public static string StaticName
		{
			get
			{
				return "Helix";
			}
		}

		public static Image StaticIcon
		{
			get
			{
                return Helix.Properties.Resources.Helix;
			}
		}

        private Pair<double, double> Amount1 = Pair.Create(0.0, 0.0);
        private int Amount2 = 150;
        private int Amount5 = 100;
        private Pair<double, double> Amount8 = Pair.Create(0.0, 0.0);
        private double Amount9 = 10.0;
        private int Amount10 = 250;
        private int Amount13 = 1;



		public enum PropertyNames
		{
			Amount1,
			Amount2,
			Amount3,
			Amount4,
			Amount5,
			Amount6,
			Amount7,
			Amount8,
			Amount9,
			Amount10,
			Amount11,
            Amount12,
            Amount13,
            Amount14,
            Amount15,
		}


		/// <summary>
		/// Member order is the shape number tested in Render, from 0 for cylinder to 6 for
		/// half-sine, so members must not be reordered.
		/// </summary>
		public enum Amount11Options
		{
			Amount11Option1,
			Amount11Option2,
			Amount11Option3,
			Amount11Option4,
			Amount11Option5,
			Amount11Option6,
			Amount11Option7,
		}


        /// <summary>
        /// Member order is the lineStyle number (0..7) tested in Render; the labels are set in
        /// OnCreateConfigUI.
        /// </summary>
        public enum Amount12Options
		{
			Amount12Option1,
			Amount12Option2,
            Amount12Option3,
            Amount12Option4,
			Amount12Option5,
			Amount12Option6,
			Amount12Option7,
			Amount12Option8,
		}


		/// <summary>
		/// Member order is the drawing mode number (0..15) tested in Render.
		/// </summary>
		public enum Amount14Options
		{
			Amount14Option1,
			Amount14Option2,
			Amount14Option3,
			Amount14Option4,
			Amount14Option5,
			Amount14Option6,
			Amount14Option7,
            Amount14Option8,
            Amount14Option9,
			Amount14Option10,
            Amount14Option11,
            Amount14Option12,
            Amount14Option13,
            Amount14Option14,
            Amount14Option15,
            Amount14Option16,
        }


		/// <summary>
		/// Configurable makes the host show the dialog; the third argument names the submenu.
		/// </summary>
		public HelixEffectPlugin()
			: base(HelixEffectPlugin.StaticName, HelixEffectPlugin.StaticIcon, "Iterative lines", EffectFlags.Configurable)
		{
		}





		/// <summary>
		/// List order sets the dialog order, and these ranges bound what Render receives: at least
		/// 1 spoke, and radii and line width never below 0 and 1.
		/// </summary>
		protected override PropertyCollection OnCreatePropertyCollection()
		{
            Pair<double, double> vecDefaultAmount1 = Pair.Create(0.0, -1.0);
            Pair<double, double> vecDefaultAmount8 = Pair.Create(0.0, 1.0);
            Pair<double, double> vecMin = Pair.Create(-2.0, -2.0);
            Pair<double, double> vecMax = Pair.Create(+2.0, +2.0);

			List<Property> props = new List<Property>();
			props.Add(new DoubleVectorProperty(PropertyNames.Amount1, vecDefaultAmount1, vecMin, vecMax));
			props.Add(new Int32Property(PropertyNames.Amount2, 150, 0, 1000));
			props.Add(new DoubleProperty(PropertyNames.Amount3, 0, 0, 360));
			props.Add(new DoubleProperty(PropertyNames.Amount4, 0, -90, 90));
			props.Add(new Int32Property(PropertyNames.Amount5, 100, 0, 1000));
			props.Add(new DoubleProperty(PropertyNames.Amount6, 0, 0, 360));
			props.Add(new DoubleProperty(PropertyNames.Amount7, 0, -90, 90));
			props.Add(new DoubleVectorProperty(PropertyNames.Amount8, vecDefaultAmount8, vecMin, vecMax));
			props.Add(new DoubleProperty(PropertyNames.Amount9, 5, 0, 50));
			props.Add(new Int32Property(PropertyNames.Amount10, 100, 1, 5000));
			props.Add(StaticListChoiceProperty.CreateForEnum<Amount11Options>(PropertyNames.Amount11, Amount11Options.Amount11Option1, false));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount12Options>(PropertyNames.Amount12, Amount12Options.Amount12Option1, false));
            props.Add(new Int32Property(PropertyNames.Amount13, 1, 1, 200));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount14Options>(PropertyNames.Amount14, Amount14Options.Amount14Option1, false));
            // 0 turns the primary-colour paths off.
            props.Add(new Int32Property(PropertyNames.Amount15, 0, 0, 200));

			return new PropertyCollection(props);
		}



		protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
		{
			ControlInfo configUI = CreateDefaultConfigUI(props);
            // An empty name hides the label above the point picker.
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, string.Empty);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            Surface src0 = this.EnvironmentParameters.SourceSurface;
            Bitmap bmp0 = src0.CreateAliasedBitmap();
            ImageResource imageResource0 = ImageResource.FromImage(bmp0);

            // Shows the source image under the point picker so the start point can be placed on
            // the picture.
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.StaticImageUnderlay, imageResource0);

            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Start radius A");

            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Start angle A");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Loops for A");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Start radius B");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "Start angle B");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "Loops for B");
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.UpDownIncrement, 0.01);




            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, string.Empty);

            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.UpDownIncrementY, 0.01);

            Surface src1 = this.EnvironmentParameters.SourceSurface;
            Bitmap bmp1 = src1.CreateAliasedBitmap();
            ImageResource imageResource1 = ImageResource.FromImage(bmp1);

            // The same underlay for the end point picker.
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.StaticImageUnderlay, imageResource1);






            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "Number of coils");
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, "Number of spokes");

            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, string.Empty);
			PropertyControlInfo Amount11Control = configUI.FindControlForPropertyName(PropertyNames.Amount11);
			Amount11Control.SetValueDisplayName(Amount11Options.Amount11Option1, "shape: Cylinder");
			Amount11Control.SetValueDisplayName(Amount11Options.Amount11Option2, "shape: Cone (base down)");
            Amount11Control.SetValueDisplayName(Amount11Options.Amount11Option3, "shape: Cone (base up)");
            Amount11Control.SetValueDisplayName(Amount11Options.Amount11Option4, "shape: Double cone");
			Amount11Control.SetValueDisplayName(Amount11Options.Amount11Option5, "shape: Diabolo");
			Amount11Control.SetValueDisplayName(Amount11Options.Amount11Option6, "shape: Ellipsoid");
			Amount11Control.SetValueDisplayName(Amount11Options.Amount11Option7, "shape: Half-sine wave shape");

            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.DisplayName, string.Empty);
            PropertyControlInfo Amount12Control = configUI.FindControlForPropertyName(PropertyNames.Amount12);
            Amount12Control.SetValueDisplayName(Amount12Options.Amount12Option1, "colour: YRMBCG Rainbow");
            Amount12Control.SetValueDisplayName(Amount12Options.Amount12Option2, "colour: MBCGYR Rainbow");
            Amount12Control.SetValueDisplayName(Amount12Options.Amount12Option3, "colour: CGYRMB Rainbow");
            Amount12Control.SetValueDisplayName(Amount12Options.Amount12Option4, "colour: Primary color");
            Amount12Control.SetValueDisplayName(Amount12Options.Amount12Option5, "colour: Secondary color");
            Amount12Control.SetValueDisplayName(Amount12Options.Amount12Option6, "colour: Primary to Secondary");
            Amount12Control.SetValueDisplayName(Amount12Options.Amount12Option7, "colour: From source image");
            Amount12Control.SetValueDisplayName(Amount12Options.Amount12Option8, "colour: Inverted colours from source");

            configUI.SetPropertyControlValue(PropertyNames.Amount13, ControlInfoPropertyNames.DisplayName, "Line width");
            configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.DisplayName, string.Empty);

            PropertyControlInfo Amount14Control = configUI.FindControlForPropertyName(PropertyNames.Amount14);
			Amount14Control.SetValueDisplayName(Amount14Options.Amount14Option1, "draw: Spokes & edge curves");
			Amount14Control.SetValueDisplayName(Amount14Options.Amount14Option2, "draw: Spokes only (A to B)");
			Amount14Control.SetValueDisplayName(Amount14Options.Amount14Option3, "draw: Edge curves only");
			Amount14Control.SetValueDisplayName(Amount14Options.Amount14Option4, "draw: 'Stairs'only");
			Amount14Control.SetValueDisplayName(Amount14Options.Amount14Option5, "draw: Start to curve lines only");
			Amount14Control.SetValueDisplayName(Amount14Options.Amount14Option6, "draw: End to curve lines only");
			Amount14Control.SetValueDisplayName(Amount14Options.Amount14Option7, "draw: Start & end lines to curve only");
			Amount14Control.SetValueDisplayName(Amount14Options.Amount14Option8, "draw: Start to curve Bezier only");
            Amount14Control.SetValueDisplayName(Amount14Options.Amount14Option9, "draw: End to curve Beziers only");
            Amount14Control.SetValueDisplayName(Amount14Options.Amount14Option10, "draw: Start & end to curve Bezier only");
			Amount14Control.SetValueDisplayName(Amount14Options.Amount14Option11, "draw: Middle to curve Bezier only");
			Amount14Control.SetValueDisplayName(Amount14Options.Amount14Option12, "draw: twisty spokes to centre only");
			Amount14Control.SetValueDisplayName(Amount14Options.Amount14Option13, "draw: Bezier curved spoke only (A to B)");
			Amount14Control.SetValueDisplayName(Amount14Options.Amount14Option14, "draw: Bezier S shape spoke only (A to B)");
			Amount14Control.SetValueDisplayName(Amount14Options.Amount14Option15, "draw: parallels only (curve to end-line)");
			Amount14Control.SetValueDisplayName(Amount14Options.Amount14Option16, "draw: parallels and stairs");

			configUI.SetPropertyControlValue(PropertyNames.Amount15, ControlInfoPropertyNames.DisplayName, "Primary color paths for curves (smoother for large line widths)");
			

			return configUI;
		}




		/// <summary>
		/// Copies the token into fields, so Render reads the same values for every ROI.
		/// </summary>
		protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
		{
            Amount1 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount1).Value;
			Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
			Amount3 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount3).Value;
			Amount4 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount4).Value;
			Amount5 = newToken.GetProperty<Int32Property>(PropertyNames.Amount5).Value;
			Amount6 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount6).Value;
			Amount7 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount7).Value;
            Amount8 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount8).Value;
			Amount9 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount9).Value;
			Amount10 = newToken.GetProperty<Int32Property>(PropertyNames.Amount10).Value;
			// Choice values arrive as enum members; their position in the enum is the number the
			// switches in Render test.
			Amount11 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount11).Value;
			Amount12 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount12).Value;
			Amount13 = newToken.GetProperty<Int32Property>(PropertyNames.Amount13).Value;
			Amount14 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount14).Value;
            Amount15 = newToken.GetProperty<Int32Property>(PropertyNames.Amount15).Value;
			
			base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
		}



        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
		{
            // Change the effect's window title
		
            props[ControlInfoPropertyNames.WindowTitle].Value = "Helix                          July 2014       Blue slate";

            props[ControlInfoPropertyNames.WindowIsSizable].Value = true;

		

			base.OnCustomizeConfigUIWindowProperties(props);
            }

		protected override void OnRender(Rectangle[] rois, int startIndex, int length)
		{
			if (length == 0) return;
			for (int i = startIndex; i < startIndex + length; ++i)
			{
				Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
			}
		}

		private void Render(Surface dst, Surface src, Rectangle rect)
		{
		

            // All point coordinates are relative to the bounding box of the selection.
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

            ColorBgra primaryColor = EnvironmentParameters.PrimaryColor;
            ColorBgra secondaryColor = EnvironmentParameters.SecondaryColor;
            ColorBgra transparent = ColorBgra.Transparent;

            // The ROI is cleared to transparent and the source is never copied, so the result is
            // only the drawn lines on an empty layer.
            dst.Clear(rect, transparent);
            
           
            int y0 = selection.Top;
            int y1 = selection.Bottom;
            int x0 = selection.Left;
            int x1 = selection.Right;
             // Layer width and height:
            int height = y1 - y0;
            int width = x1 - x0;
            // Half of the layer width and height
		    double halfWidth = (width / 2);
            double halfHeight = (height / 2);

            double PI = 3.1415926535897932384626433832795;

//=======Start of text entry========
                      
            int N = Amount10;                                   // Number of iterations
                                                                // in A location
            double xOrigin = Amount1.First;                     // point one.x (roughly -1... 1)
            double yOrigin = Amount1.Second;                    // point one.y (roughly -1... 1)
            float iRadiusStart = (float)(Amount2);              // Start radius A
            float oRadiusStart = (float)(Amount5);              // Start radius B
            double startAngle = Amount3 * PI / 180;             // Start angle A  
            double startAngleB = Amount6 * PI / 180;            // Start angle B    

            double xEnd = Amount8.First;                        // point two.x (roughly -1... 1)
            double yEnd = Amount8.Second;                       // point two.y (roughly -1... 1)

            double Nrepeats = Amount9;                          // Number of coils

            int lineStyle = Amount12;                           // Line colour scheme 
            int lineWidth = Amount13;                           // Line width for all cases
            byte shape = Amount11;                              // Changes the radius along the helix

            bool DrawSpokes = false;                            // Draws spokes from curve A to curve B
            bool DrawEdges = false;                             // Draws the edge curves by connecting successive points
            bool Drawparallels_cross = false;                   // Draws short parallels from the edge points joined by a cross line ('stairs')
            bool Draw_chords = false;                           // Draws from x st, y st to all curve points 
            bool Draw_chords_x = false;                         // Draws from x e, y e to all curve points
            bool Draw_bezier = false;                           // Draws bezier curves from x st, y st via the core to all curve points
            bool Draw_bezier_chords = false;                    // Draws bezier curves from x e, y e via the core to all curve points
            bool Draw_bezier_parallels_cross = false;           // Draws bezier curves from the mid point via the core to all curve points
            bool Draw_theta = false;                            // Twisty spokes from the core to the curves
            bool Draw_bezier_bezier = false;                    // Bezier curved spoke from A to B
            bool Draw_bezier_bezier_x = false;                  // Bezier S shaped spoke from A to B
            bool Drawparallels = false;                         // Draws parallels from the curves towards the end line

            switch (Amount14)                                   // Selects the mode of constructing - line style
            {
                case 0:                                         // default Spokes plus Edges
				    DrawSpokes = true;
				    DrawEdges = true;
				 break;
				
                 case 1:                                        // Spokes
				    DrawSpokes = true;
				 break;
				
                 case 2:                                        // Edges  
				    DrawEdges = true;
				 break;
				 
                case 3:                                         // Stairs with spokes
				    Drawparallels_cross = true;
				    DrawSpokes = true;
				 break;
				
                 case 4:                                        // Start to curve lines
                    Draw_chords = true;
				 break;
				 
                case 5:                                         // End to curve lines
                    Draw_chords_x = true;
				 break;
				 
				case 6:                                         // Start and end to curve lines
                    Draw_chords = true;
                    Draw_chords_x = true;
				 break;
				 
                case 7:                                         // Bezier from start (x,y) via the core to the curves
				    Draw_bezier = true;
				 break;

                case 8:                                         // Bezier from end (x,y) via the core to the curves
                     Draw_bezier_chords = true;
                 break;
				 
                case 9:                                         // Bezier from start (x,y) & end (x,y) via the core to the curves
                     Draw_bezier = true;
                     Draw_bezier_chords = true;
                 break;

                case 10:                                        // Bezier from middle (x,y) via the core to the curves
                     Draw_bezier_parallels_cross = true;
                 break;

                case 11:                                        // Twisty spokes to centre
                     Draw_theta = true;                      
                 break;

               case 12:                                         // Bezier curved spoke from A to B
                     Draw_bezier_bezier = true;
				 break;
				 
                case 13:                                        // Bezier S shaped spoke from A to B
                     Draw_bezier_bezier_x = true;
				 break;
				 
                 case 14:                                       // Parallels from the curves to the end line
                     Drawparallels = true;
				 break;

                case 15:                                        // Parallels and stairs
                     Drawparallels = true;
                     DrawSpokes = true;
                     Drawparallels_cross = true;
                 break;
            }


			int n2e_rad = Amount15;                            // Line width of the primary colour paths along the curves
	        bool n2e_rad_draw = false;
	        if (Amount15 > 0)
            {
                n2e_rad_draw = true;
			}

//=======End of text entry========

            // Convert to elliptical ratio proportions
            double y_xRad_ratio = Amount4 / 90;
            double y_oRad_ratio = Amount7 / 90;
        
            // Default values so lines can be seen

            if (xOrigin == 0 && yOrigin == 0 && xEnd == 0 && yEnd == 0)
            {
                xOrigin = -0.5;
                yOrigin = -1;
                xEnd = -0.5;
                yEnd = 1;
            }

            // Convert Amounts to working pixel equivalent values - Start and Stop positions
            float xm0 = (float)(x0 + ((xOrigin + 1) * halfWidth));
            float ym0 = (float)(y0 + ((yOrigin + 1) * halfHeight));
            float xm1 = (float)(x0 + ((xEnd + 1) * halfWidth));
            float ym1 = (float)(y0 + ((yEnd + 1) * halfHeight));

//==============================================
		    RenderArgs ra = new RenderArgs(dst);
		    Graphics gphx = ra.Graphics;

            // The Graphics covers the whole destination and each ROI recomputes the complete
            // helix, so the clip confines this call to its own rectangle.
            gphx.SetClip(rect);
            
            gphx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;  

			Pen pen = new Pen(Color.FromArgb(primaryColor.A, primaryColor.R, primaryColor.G, primaryColor.B));
            pen.Width = lineWidth;

            // Start / end points in System.Drawing .PointF structure using the above values	   
            PointF p0 = new PointF(xm0, ym0);
            PointF p1 = new PointF(xm1, ym1);
            PointF pm = new PointF((xm0 + xm1) / 2, (ym0 + ym1) / 2); // Mid point


            PointF pc0 = p0;
            PointF prc0 = p0;

            // difference between xStart and Xend
            float xDif = xm1 - xm0;
            float yDif = ym1 - ym0;

            float max = (float)(N-1);
            // Dividing by N-1 rather than N lands the last spoke, j = N-1, exactly on p1. With N =
            // 100 and a 300 px run, stepx is about 3.03.
            float stepx = xDif / max;
            float stepy = yDif / max;
           
            double dir = Math.Sqrt(xDif * xDif + yDif * yDif);
            float endstep = (float)(dir / max );

            // Float division by N-1 = 0 gives infinity or NaN instead of throwing, so these
            // overrides have to come after it. With one spoke only j = 0 runs, and 0 * infinity
            // would turn every point into NaN; 1 keeps them finite.
            if (max == 0) // radii
            {
                endstep = 1;
                stepy = 1;
                stepx = 1;
            }

            // Sin and Cos iterated for coordinates
             

                 double Theta = Math.Atan2(yDif, xDif);                // angle between line p0 <> p1 and X axis in sin / cos
           
                 // A quarter turn from the axis direction.
                 double Theta_180 = Theta + (PI / 2) ;

            // This is the radius change per spoke; N of them add up to the start radius, e.g. 150
            // / 100 = 1.5 px.
            float ostep2 = oRadiusStart / N;
                if (max == 0)
                {
                    ostep2 = 1;
                }
            float iStep = iRadiusStart / N;
                if (max == 0)
                {
                    iStep = 1;
                }

            // Set up path 
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            System.Drawing.Drawing2D.GraphicsPath path2 = new System.Drawing.Drawing2D.GraphicsPath();

//==============================================
            // === The main loop ===========================
            for (int j = 0; j < N; ++j)
            {              
                // k runs from 0 to (N-1)/N and never reaches 1.
                double k = (double)j / (N);        // Radial position indicator: 

                double iRadius = iRadiusStart;
                double oRadius = oRadiusStart;

                // The sine covers Nrepeats half turns, each one crossing the axis. With N = 100
                // and 10 coils the phase advances 0.1 * PI per spoke. With zero coils and a zero
                // start angle the phase is 0 and every point lies on the axis.
                double Phase = Math.Sin((k * Nrepeats * PI) + startAngle);
                double Phase2 = Math.Sin((k * Nrepeats * PI) + startAngleB);
               
                
                switch (shape)
                {                   
                    case 0:                          //  semi-fixed radii (cone)
                        iRadius = iRadiusStart * Phase;
                        oRadius = oRadiusStart * Phase2;
                        break;
                        
                    case 1:                          // variable angle (fan)
                        // iStep * j is R * j / N, so the radius grows from 0 at the start to R *
                        // (N-1) / N at the last spoke.
                        iRadius = iStep * j * Phase;
                        oRadius = ostep2 * j * Phase2;
                        break;
                        
                    case 2:                          // variable angle (fan) - with Spokes ON it forms iso - triangle truncated
                        // This mirrors case 1: the radius runs from R at the start down to one
                        // step (R / N) at the last spoke.
                        iRadius = (iRadiusStart - iStep * j) * Phase;
                        oRadius = (oRadiusStart - ostep2 * j) * Phase2;
                        break;
                        
                    case 3:                         // Triangle then truncated seesaw height halfway
                        // The doubled slope makes the radius reach the start radius at j = N/2
                        // (integer half), after which it mirrors back down. For N = 100 and R =
                        // 150: j = 50 gives 150 and j = 51 gives 147.
                        iRadius = iStep * j * 2 * Phase;
                        oRadius = ostep2 * j * 2 * Phase2;
                        if (j > (N / 2))
                        {
                            iRadius = iStep * (N - j) * 2 * Phase;
                            oRadius = ostep2 * (N - j) * 2 * Phase2;
                        } // End if
                        break;
                        
                    case 4:                         // Get double isosceles height at halfway point
                        // N - 2j runs from N down through zero at the midpoint to -(N-2), so the
                        // radius shrinks to nothing and grows again with the sine flipped. For N =
                        // 100: j = 0 gives 100, j = 50 gives 0 and j = 99 gives -98.
                        double iPeekj = N - (j * 2);
                        iRadius = iStep * iPeekj * Phase;
                        oRadius = ostep2 * iPeekj * Phase2;
                        break;
                        
                    case 5:                        // Draw each end around the inside of the helix (keeps bitmap unchanged sizewise), diabolo
                        // (2k - 1) * R runs from -R to just under R, so R² minus its square is
                        // never negative, and the radius follows a half circle: 0 at k = 0 and R
                        // at k = 0.5.
                        double henx = ((2 * k * iRadiusStart) - iRadiusStart);
                        double heny = ((2 * k * oRadiusStart) - oRadiusStart);
                           henx = henx * henx;
                           heny = heny * heny;
                        iRadius = Math.Sqrt(iRadiusStart * iRadiusStart - henx) * Phase;
                        oRadius = Math.Sqrt(oRadiusStart * oRadiusStart - heny) * Phase2;
                        break;
                        
                    case 6:                         // oval of osclillation
                        // 2j / N equals 2k, so the first sine is sin(k * PI). It is zero at the
                        // start, full radius at the midpoint and falls back towards zero at the
                        // end.
                        double thet = ((double)(2 * j) / (N));
                        iRadius = iRadiusStart * Math.Sin(thet * PI * 0.5) * Math.Sin((k * Nrepeats * PI) + startAngle);
                        oRadius = oRadiusStart * Math.Sin(thet * PI * 0.5) * Math.Sin((k * Nrepeats * PI) + startAngleB);
                        break;
		       }  // 


                // Cos / Sin of the direction perpendicular to the line p0 <> p1
                double ct = Math.Cos(Theta_180);
                double st = Math.Sin(Theta_180);
                  
                float xc = (float)(iRadius * ct);                      // x circular motion increment
                float yc = (float)(iRadius * st);                      // y circular motion increment
                float xv = (float)(oRadius * ct);                      // x circular motion increment
                float yv = (float)(oRadius * st);                      // y circular motion increment
                float xm = xm0 + (j * stepx);
                float ym = ym0 + (j * stepy);
                float xc2 = xm + xc;
                float yc2 = ym + yc;
                float xv2 = xm + xv;
                float yv2 = ym + yv;



                // Add asymmetry along the line p0 <> p1 from the loops settings

                double yrc = (Math.Cos((k * Nrepeats * PI) + startAngle)) * y_xRad_ratio *dir;
                yc2 = yc2 + (float)(yrc * Math.Sin(Theta));                 //  YY1
                xc2 = xc2 + (float)(yrc * Math.Cos(Theta));                 //  XX1

                double yrv = (Math.Cos((k * Nrepeats * PI) + startAngleB)) * y_oRad_ratio * dir;
                yv2 = yv2 + (float)(yrv * Math.Sin(Theta));                 //  YY2
                xv2 = xv2 + (float)(yrv * Math.Cos(Theta));                 //  XX2

               
                PointF pc = new PointF(xm, ym);
                PointF pc2 = new PointF(xc2, yc2);
                PointF pv2 = new PointF(xv2, yv2);

                // (j+1) / N runs from 1/N to exactly 1, so the last spoke completes the full
                // colour cycle and the blend ends on the secondary colour.
                double nc = (double)(j + 1) / N;     // Colour factor 0..1 that will modulate the [0..2PI] rainbow phase

                // sin * 127 + 128 keeps each channel within 1..255, and the three channels are
                // offset by about a third and two thirds of a turn. At nc = 0.25 red is 255.
                int r = (int)(Math.Sin(nc * PI * 2) * 127 + 128);
                if (r > 255) r = 255;

                int g = (int)(Math.Sin((nc * PI * 2) + (PI * 0.666)) * 127 + 128);
                if (g > 255) g = 255;

                int b = (int)(Math.Sin((nc * PI * 2) + (PI * 1.333)) * 127 + 128);
                if (b > 255) b = 255;

                // Colour range:
                switch (lineStyle)
                {
                    case 0:                    // R-Y-M-B-C-G R-... Primary color bent Blue/purple to red, yellow to green and cyan centre
                        pen = new Pen(Color.FromArgb(255, r, g, b));
                        break;

                    case 1:                   // Reverse of R-Y-M-B-C-G cyan to blue/purple, reds to yellow and green centre
                        // The same waves with the channels rotated.
                        pen = new Pen(Color.FromArgb(255, g, b, r));
                        break;

                    case 2:                   // 3rd rotation of R-Y-M-B-C-G cyan to blue/purple, reds to yellow and green centre
                        pen = new Pen(Color.FromArgb(255, b, r, g));
                        break;

                    case 3:                   // Primary color
                        pen = new Pen(Color.FromArgb(primaryColor.A, primaryColor.R, primaryColor.G, primaryColor.B));
                        break;

                    case 4:                   // Secondary color
                        pen = new Pen(Color.FromArgb(secondaryColor.A, secondaryColor.R, secondaryColor.G, secondaryColor.B));
                        break;

                    case 5:                  // Colour from primary to secondary colour
                        // A linear blend that ignores the alpha of both colours, so the output is
                        // always opaque.
                        double nc2 = 1 - nc;
                        r = (int)((nc2 * primaryColor.R) + (nc * secondaryColor.R));
                        g = (int)((nc2 * primaryColor.G) + (nc * secondaryColor.G));
                        b = (int)((nc2 * primaryColor.B) + (nc * secondaryColor.B));

                        pen = new Pen(Color.FromArgb(255, r, g, b));
                        break;


                    case 6:                 // Sample from the source image
                        // The sample is taken at the curve A point and used for both curves;
                        // wrapped sampling takes points outside the surface from the opposite
                        // side.
                        ColorBgra c = src.GetBilinearSampleWrapped(xc2, yc2);
                        pen = new Pen(Color.FromArgb(c.A, c.R, c.G, c.B));
                        break;

                    case 7:                 // Inverted sample from the source image
                        ColorBgra c2 = src.GetBilinearSampleWrapped(xc2, yc2);
                        // Only RGB is inverted; alpha is forced to opaque.
                        pen = new Pen(Color.FromArgb(255, (255 - c2.R), (255 - c2.G), (255 - c2.B)));
                        break;
                }


                // Every case creates a new Pen at the default width of 1, so the width has to be
                // reapplied after the switch.
                pen.Width = lineWidth;


                // On the first step the previous points are moved onto the current ones. Edges,
                // paths, stairs and the twisty and Bezier spokes then start on the curve rather
                // than at p0, and the first edge segment has zero length.
                if (j == 0)
                {
                    pc0 = pc2;
                    prc0 = pv2;
                }
		
                // Draw methods & styles
				
                if (DrawEdges)                                      // Draw edge curves by connecting the iterated points
                {
                   
                    // A start radius of 0, the range minimum, would put curve A on the axis, so
                    // lines to it are skipped; spokes and stairs have no such check.
                    if (iRadiusStart > 0)
                    {
                         gphx.DrawLine(pen, pc0, pc2);              // Edge curve A 
                    }
                    if (oRadiusStart > 0)
                    {
                         gphx.DrawLine(pen, prc0, pv2);             // Edge curve B 
                    }
                } // End Draw edge curves
				
                if (n2e_rad_draw)
				{
				    // The segments are collected into one path so that the stroke after the loop
				    // joins them, which the separate DrawLine calls for the edges do not.
				    path.AddLine(pc0, pc2);                               //  path along curve A 
                    path2.AddLine(prc0, pv2);                            //  path along curve B 
				}
				
                if (DrawSpokes)                                 // Draw spokes from curve A to curve B
                {
                    gphx.DrawLine(pen, pc2, pv2);                // Spoke line
                } // End Draw spokes
				
                if (Drawparallels_cross)                        // Draws parallel lines from the previous points joined by a cross line
                {
                    // (-st, ct) is (-cos Theta, -sin Theta), so each stair runs one spoke spacing
                    // from the previous points back towards p0. With p1 to the right of p0 the
                    // offset is (-endstep, 0).
                    float rc0_x = (float)(pc0.X - endstep * st);
					float rc0_y = (float)(pc0.Y + endstep * ct);
					PointF prc0_2 = new PointF(rc0_x, rc0_y);   
					float rv0_x = (float)(prc0.X - endstep * st);
					float rv0_y = (float)(prc0.Y + endstep * ct);
					PointF prv0_2 = new PointF(rv0_x, rv0_y);

					gphx.DrawLine(pen, pc0, prc0_2);
					gphx.DrawLine(pen, prc0, prv0_2);
					gphx.DrawLine(pen, prc0_2, prv0_2);
                } // End cross lines     

                 if (Draw_chords)                                  // Connect lines from the start point to the curves
                {
                     if (iRadiusStart > 0)
                     {
                        gphx.DrawLine(pen, p0, pc2);                // line bundle to curve A
                     }
                     if (oRadiusStart > 0)
                     {
                        gphx.DrawLine(pen, p0, pv2);                // line bundle to curve B
                     }
                } // End Draw chords
				
				if (Draw_chords_x)                                     // Draws connecting lines from end to the curves
				{
				    if (iRadiusStart > 0)
					{
					    gphx.DrawLine(pen, p1, pc2);                // line bundle to curve A
					}
                    if (oRadiusStart > 0)
					{
					    gphx.DrawLine(pen, p1, pv2);                // line bundle to curve B
					}
				} // End Draw chords from end

                if (Draw_bezier)                                    // Draw from start via the core to the curves
                 {
                    if (iRadiusStart > 0)
                    {
                        // With both control points at the axis point pc, the curve from p0 is
                        // pulled towards the core before it reaches the curve point.
                        gphx.DrawBezier(pen, p0, pc, pc, pc2);      // from start
                    }
                    if (oRadiusStart > 0)
                    {
                        gphx.DrawBezier(pen, p0, pc, pc, pv2);   
                    }
                } // End draw bezier from start
               
                if (Draw_bezier_chords)                                   // Draw from end via the core to the curves 
                {
                    if (iRadiusStart > 0)
                    {
                        gphx.DrawBezier(pen, p1, pc, pc, pc2);              
                    }
                    if (oRadiusStart > 0)
                    {
                        gphx.DrawBezier(pen, p1, pc, pc, pv2);              
                    }
                } // End Draw bezier from end
                
                if (Draw_bezier_parallels_cross)                             // Draw from mid point via the core to the curves   
                {
                     if (iRadiusStart > 0)
                     {
                        gphx.DrawBezier(pen, pm, pc, pc, pc2);              
                     }
                     if (oRadiusStart > 0)
                     {
                        gphx.DrawBezier(pen, pm, pc, pc, pv2);              
                     }
                } // End Draw bezier from mid point

                if (Draw_theta)                                   // Twisty spokes from the core to the curves
                {
                    if (iRadiusStart > 0)
                    {
                        // The curve starts at the axis point and bends through the previous curve
                        // point to the current one.
                        gphx.DrawBezier(pen, pc, pc0, pc0, pc2);
                    }
                    if (oRadiusStart > 0)
                    {
                        gphx.DrawBezier(pen, pc, prc0, prc0, pv2);
                    }
                } // End draw twisty spokes
                              
                if (Draw_bezier_bezier)                                 // Bezier curved spoke from A to B
                {
                    // Runs from the previous A point to the previous B point, bowing through the
                    // current A and B points.
                    gphx.DrawBezier(pen, pc0, pc2, pv2, prc0);            
                } // End Draw bezier bezier 
                
               if (Draw_bezier_bezier_x)                                // Bezier S shaped spoke from A to B
                {
                    // Starting at the current A point, with the previous A and current B as
                    // crossed controls, and ending at the previous B point gives the S shape.
                    gphx.DrawBezier(pen, pc2, pc0, pv2, prc0);           
                } // End Draw bezier bezier 
				
				
				// Additional draw features to modulate the results further
                
                if (Drawparallels)                                   // Parallels from the curves towards the end line
                {
                    // Each parallel points along the axis and is N - j spacings long, so its axis
                    // position always ends at xm0 + N * stepx, one spacing past p1. For N = 100
                    // and j = 99 it is a single spacing.
                    double eX = (N - j) * stepx;
                    double eY = (N - j) * stepy;

                    float pcTheta_xc = pc2.X + (float)eX;
                    float pcTheta_yc = pc2.Y + (float)eY;
                    PointF pcTheta_c = new PointF(pcTheta_xc, pcTheta_yc);

                    float pvTheta_xc = pv2.X + (float)eX;
                    float pvTheta_yc = pv2.Y + (float)eY;
                    PointF pvTheta_c = new PointF(pvTheta_xc, pvTheta_yc);

                    if (iRadiusStart > 0)
                    {
                        gphx.DrawLine(pen, pc2, pcTheta_c);                  // parallel from curve A
                    }
                    if (oRadiusStart > 0)
                    {
                        gphx.DrawLine(pen, pv2, pvTheta_c);                  // parallel from curve B
                    }

                } // End draw parallels

                // Every draw mode above reads pc0 and prc0 as the previous step's curve points, so
                // this update has to stay after all of them.
                pc0 = pc2;
                prc0 = pv2;
				               
            } // End of main iteration loop

            // Draw the curve paths with their own width and primary colour
		    
			if (n2e_rad_draw)
			{
				// This is drawn after the loop in the primary colour and at its own width,
				// whatever colour scheme is chosen.
				pen.Color = (Color)primaryColor;
            	pen.Width = n2e_rad;
            	
            	if (iRadiusStart > 0)
                    {
                        gphx.DrawPath(pen, path);
                    }
                if (oRadiusStart > 0)
                    {
                         gphx.DrawPath(pen, path2);
                    }
			}
			
          
		        pen.Dispose();
                path.Dispose();
                path2.Dispose();
                ra.Dispose();
        } // End of render
    } // End of HelixEffectPlugin
} // End of namespace

/*
 * Draws a net of spline curves over the selection as a Paint.NET effect. OnSetRenderInfo copies
 * the dialog settings into fields and calls Render once. Render paints the background, builds a
 * grid of points and moves each point by a random offset, by the brightness of the source image,
 * or by a mix of the two. It then draws horizontal and/or vertical curves through the grid into a
 * private surface. OnRender only copies tiles of that finished surface to the destination, so
 * Render must have run before any tile is copied.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using PaintDotNet;
using PaintDotNet.IndirectUI;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using MultiSpline.Properties;


namespace MultiSpline
{
	/// <summary>
	/// Links the effect to the PluginSupportInfo type, which supplies the plugin details the host
	/// shows, and sets the display name.
	/// </summary>
	[PluginSupportInfo(typeof (PluginSupportInfo), DisplayName="MultiSpline")]
	public class MultiSplinePlugin : PropertyBasedEffect
	{
		/// <summary>
		/// Keys for the dialog properties. The rules in OnCreatePropertyCollection refer to Vpoints
		/// and LinkVH by string, so renaming those members means changing those strings too.
		/// </summary>
		public enum PropertyNames
		{
			LinkVH,
			Hpoints,
			Vpoints,
			Hdisp,
			Vdisp,
			CumrandMix,
			SrcMix,
			Distrand,
			Tension,
			LineW,
			Opacity,
			SCol,
			BackCol,
			ShowVH,
			Indent,
			ReSeed,
		}

		/// <summary>
		/// Render switches on the numeric position of the chosen value (0 to 9), so reordering
		/// these members changes which colour each option draws.
		/// </summary>
		public enum SplineColourOptions
		{
			YRMBCG,
			MBCGYR,
			CGYRMB,
			Black,
			Grey,
			White,
			Primary,
			Secondary,
			Prim2Second,
			FromSrc
		}

		/// <summary>
		/// Render switches on positions 0 to 6 in this order, so the members must keep it.
		/// </summary>
		public enum BackColourOptions
		{
			SrcImage,
			White,
			Grey,
			Black,
			Secondary,
			Primary,
			Transparent
		}

		/// <summary>
		/// Render tests 0 for both directions, 1 for horizontal and 2 for vertical, so the order
		/// matters.
		/// </summary>
		public enum ShowVHOptions
		{
			BothHV,
			Honly,
			Vonly
		}

		/// <summary>
		/// A full-size drawing surface owned by this effect. It is allocated on the first
		/// OnSetRenderInfo, filled by Render, read by OnRender, and freed in OnDispose.
		/// </summary>
		PaintDotNet.Surface destSurface;


		/// <summary>
		/// Each thread gets its own generator. Render seeds it afresh on every call, so the same
		/// settings and Reseed value give the same sequence.
		/// </summary>
		[ThreadStatic]
		static Random RandomNumber;

		/// <summary>
		/// Taken from the clock when the instance is built. It is mixed into every seed so each run
		/// of the effect gets a different pattern while repeated renders in one run match.
		/// </summary>
		int instanceSeed;

  		/// <summary>
  		/// Frees the private drawing surface and clears the field, so a second dispose does not
  		/// touch it again.
  		/// </summary>
  		protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                if (destSurface != null)
                {
                    destSurface.Dispose();
                    destSurface = null;
                }
            }

            base.OnDispose(disposing);
        }

		public static string StaticName
		{
			get
			{
				return "MultiSpline";
			}
		}

		
		public static System.Drawing.Image StaticIcon
		{
			get
			{
				// The icon comes from the project's embedded resources.
				return Resources.EffectIcon;
			}
		}

		/// <summary>
		/// The initial values of these settings fields are always replaced by token values in
		/// OnSetRenderInfo before Render reads them.
		/// </summary>
		int vpoints = 30;
		
		int hpoints = 30;
		
		double vmaxdisp = 10;
		
		double hmaxdisp = 10;
		
		double tension = 2;
		
		double cumrandmix = 0;

		double distmix = 0;
		
		double srcmix = 0;

		int lineW = 1;

		int opacity = 255;

		bool linkVH;

		byte splinecol;

		byte backcol;

		byte showVH;

		double indent = 0;

		byte randomSeed = 0;

		/// <summary>
		/// Registers the effect under the "Iterative lines" submenu. The Configurable flag makes
		/// the host show the dialog built below.
		/// </summary>
		public MultiSplinePlugin()
			: base(StaticName, StaticIcon, "Iterative lines", EffectFlags.Configurable)
		{
			instanceSeed = (int)System.DateTime.Now.Ticks;
		}

		protected override PropertyCollection OnCreatePropertyCollection()
		{
			List<Property> props = new List<Property>();

			props.Add(new BooleanProperty(PropertyNames.LinkVH, false));
			// A minimum of 3 points keeps the (points - 1) divisor in Render at 2 or more, so grid
			// spacing never divides by zero.
			props.Add(new Int32Property(PropertyNames.Hpoints, 100, 3, 1000));
			props.Add(new Int32Property(PropertyNames.Vpoints, 100, 3, 1000));
			props.Add(new DoubleProperty(PropertyNames.Hdisp, 25, -500, 500));
			props.Add(new DoubleProperty(PropertyNames.Vdisp, 25, -500, 500));
			props.Add(new DoubleProperty(PropertyNames.Distrand, 0, 0, 300));
			props.Add(new DoubleProperty(PropertyNames.CumrandMix, 0, 0, 1));
			props.Add(new DoubleProperty(PropertyNames.SrcMix, 0, 0, 1));
			props.Add(new DoubleProperty(PropertyNames.Tension, 1, 0, 3));
			props.Add(new Int32Property(PropertyNames.LineW, 1, 1, 100));
			props.Add(new Int32Property(PropertyNames.Opacity, 255, 1, 255));
			props.Add(StaticListChoiceProperty.CreateForEnum<SplineColourOptions>(PropertyNames.SCol, SplineColourOptions.YRMBCG, false));
			props.Add(StaticListChoiceProperty.CreateForEnum<BackColourOptions>(PropertyNames.BackCol, BackColourOptions.SrcImage, false));
			props.Add(StaticListChoiceProperty.CreateForEnum<ShowVHOptions>(PropertyNames.ShowVH, ShowVHOptions.BothHV, false));
			// Indent is a percentage: negative values make the net larger than the selection, and
			// positive values shrink it.
			props.Add(new DoubleProperty(PropertyNames.Indent, 0, -25, 75));
			// The 0 to 255 range fits the byte cast in OnSetRenderInfo without wrapping.
			props.Add(new Int32Property(PropertyNames.ReSeed, 0, 0, 255));

			List<PropertyCollectionRule> propRules = new List<PropertyCollectionRule>();

			// With inverse set to false, Vpoints and Vdisp become read-only while LinkVH is
			// checked, because Render then takes the horizontal values for both.
			propRules.Add(new ReadOnlyBoundToBooleanRule("Vpoints", "LinkVH", false));
			propRules.Add(new ReadOnlyBoundToBooleanRule("Vdisp", "LinkVH", false));
			return new PropertyCollection(props, propRules);
		}

		/// <summary>
		/// Builds the default controls from the properties, then sets labels and slider steps.
		/// Three controls get an empty display name so only their description or option text is
		/// shown.
		/// </summary>
		protected override ControlInfo OnCreateConfigUI(PropertyCollection props)

		{

			ControlInfo configUI = CreateDefaultConfigUI(props);

			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.LinkVH, ControlInfoPropertyNames.DisplayName, string.Empty);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.LinkVH, ControlInfoPropertyNames.Description, "Link Horizontal and Vertical controls");

			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Hpoints, ControlInfoPropertyNames.DisplayName, "Horizontal points");
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Vpoints, ControlInfoPropertyNames.DisplayName, "Vertical points");
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Hdisp, ControlInfoPropertyNames.DisplayName, "Horizontal maximum displacement");
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Hdisp, ControlInfoPropertyNames.UpDownIncrement, 0.25);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Hdisp, ControlInfoPropertyNames.SliderSmallChange, 0.05);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Hdisp, ControlInfoPropertyNames.SliderLargeChange, 0.01);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Vdisp, ControlInfoPropertyNames.DisplayName, "Vertical maximum displacement");
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Vdisp, ControlInfoPropertyNames.UpDownIncrement, 0.25);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Vdisp, ControlInfoPropertyNames.SliderSmallChange, 0.05);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Vdisp, ControlInfoPropertyNames.SliderLargeChange, 0.01);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.CumrandMix, ControlInfoPropertyNames.DisplayName, "independant...........type of random............Cumulative");
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.CumrandMix, ControlInfoPropertyNames.UpDownIncrement, 0.25);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.CumrandMix, ControlInfoPropertyNames.SliderSmallChange, 0.05);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.CumrandMix, ControlInfoPropertyNames.SliderLargeChange, 0.01);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.SrcMix, ControlInfoPropertyNames.DisplayName, "from controls...........Displacement............From image");
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.SrcMix, ControlInfoPropertyNames.UpDownIncrement, 0.25);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.SrcMix, ControlInfoPropertyNames.SliderSmallChange, 0.05);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.SrcMix, ControlInfoPropertyNames.SliderLargeChange, 0.01);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Distrand, ControlInfoPropertyNames.DisplayName, "Distribution randomness (vertical ONLY)");
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Distrand, ControlInfoPropertyNames.UpDownIncrement, 0.25);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Distrand, ControlInfoPropertyNames.SliderSmallChange, 0.05);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Distrand, ControlInfoPropertyNames.SliderLargeChange, 0.01);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Tension, ControlInfoPropertyNames.DisplayName, "Tension");
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Tension, ControlInfoPropertyNames.UpDownIncrement, 0.25);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Tension, ControlInfoPropertyNames.SliderSmallChange, 0.05);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Tension, ControlInfoPropertyNames.SliderLargeChange, 0.01);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.LineW, ControlInfoPropertyNames.DisplayName, "Line width");
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Opacity, ControlInfoPropertyNames.DisplayName, "Opacity");
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.SCol, ControlInfoPropertyNames.DisplayName, string.Empty);
			// Each colour option gets its own dropdown label, and the label carries the "Spline
			// colour" prefix because the control's own name is blank.
			PropertyControlInfo splineColorControl = configUI.FindControlForPropertyName(MultiSplinePlugin.PropertyNames.SCol);
			splineColorControl.SetValueDisplayName(SplineColourOptions.YRMBCG, "Spline colour - YRMBCG spectrum");
			splineColorControl.SetValueDisplayName(SplineColourOptions.MBCGYR, "Spline colour - MBCGYR spectrum");
			splineColorControl.SetValueDisplayName(SplineColourOptions.CGYRMB, "Spline colour - CGYRMB spectrum");
			splineColorControl.SetValueDisplayName(SplineColourOptions.Black, "Spline colour - Black");
			splineColorControl.SetValueDisplayName(SplineColourOptions.Grey, "Spline colour - Grey");
			splineColorControl.SetValueDisplayName(SplineColourOptions.White, "Spline colour - White");
			splineColorControl.SetValueDisplayName(SplineColourOptions.Primary, "Spline colour - Primary color");
			splineColorControl.SetValueDisplayName(SplineColourOptions.Secondary, "Spline colour - Secondary color");
			splineColorControl.SetValueDisplayName(SplineColourOptions.Prim2Second, "Spline colour - Primary to Secondary");
			splineColorControl.SetValueDisplayName(SplineColourOptions.FromSrc, "Spline colour - From image");
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.BackCol, ControlInfoPropertyNames.DisplayName, string.Empty);
			PropertyControlInfo backColorControl = configUI.FindControlForPropertyName(MultiSplinePlugin.PropertyNames.BackCol);
			backColorControl.SetValueDisplayName(BackColourOptions.SrcImage, "Background - From image");
			backColorControl.SetValueDisplayName(BackColourOptions.White, "Background - White");
			backColorControl.SetValueDisplayName(BackColourOptions.Grey, "Background - Grey");
			backColorControl.SetValueDisplayName(BackColourOptions.Black, "Background - Black");
			backColorControl.SetValueDisplayName(BackColourOptions.Secondary, "Background - Secondary color");
			backColorControl.SetValueDisplayName(BackColourOptions.Primary, "Background - Primary color");
			backColorControl.SetValueDisplayName(BackColourOptions.Transparent, "Background - Transparent");

			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.ShowVH, ControlInfoPropertyNames.DisplayName, string.Empty);
			PropertyControlInfo showVHControl = configUI.FindControlForPropertyName(MultiSplinePlugin.PropertyNames.ShowVH);
			showVHControl.SetValueDisplayName(ShowVHOptions.BothHV, "Horizontal AND Vertical splines");
			showVHControl.SetValueDisplayName(ShowVHOptions.Honly, "Horizontal splines ONLY");
			showVHControl.SetValueDisplayName(ShowVHOptions.Vonly, "Vertical splines ONLY");

			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Indent, ControlInfoPropertyNames.DisplayName, "Indent % (make 'net' smaller/larger than selection)");
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Indent, ControlInfoPropertyNames.UpDownIncrement, 0.25);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Indent, ControlInfoPropertyNames.SliderSmallChange, 0.05);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.Indent, ControlInfoPropertyNames.SliderLargeChange, 0.01);

			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.ReSeed, ControlInfoPropertyNames.DisplayName, string.Empty);
			// The IncrementButton control raises ReSeed by one on each click, which changes the
			// random seed in Render.
			configUI.SetPropertyControlType(MultiSplinePlugin.PropertyNames.ReSeed, PropertyControlType.IncrementButton);
			configUI.SetPropertyControlValue(MultiSplinePlugin.PropertyNames.ReSeed, ControlInfoPropertyNames.ButtonText, "Reseed");


			return configUI;

		}

		/// <summary>
		/// Reads every setting into the fields and then draws the whole image once, so each tile
		/// OnRender copies comes from a single finished drawing.
		/// </summary>
		protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
		{
			linkVH = newToken.GetProperty<BooleanProperty>(PropertyNames.LinkVH).Value;
			hpoints = newToken.GetProperty<Int32Property>(PropertyNames.Hpoints).Value;
			vpoints = newToken.GetProperty<Int32Property>(PropertyNames.Vpoints).Value;
			vmaxdisp = newToken.GetProperty<DoubleProperty>(PropertyNames.Vdisp).Value;
			hmaxdisp = newToken.GetProperty<DoubleProperty>(PropertyNames.Hdisp).Value;
			distmix = newToken.GetProperty<DoubleProperty>(PropertyNames.Distrand).Value;
			cumrandmix = newToken.GetProperty<DoubleProperty>(PropertyNames.CumrandMix).Value;
			srcmix = newToken.GetProperty<DoubleProperty>(PropertyNames.SrcMix).Value;
			tension = newToken.GetProperty<DoubleProperty>(PropertyNames.Tension).Value;
			lineW = newToken.GetProperty<Int32Property>(PropertyNames.LineW).Value;
			opacity = newToken.GetProperty<Int32Property>(PropertyNames.Opacity).Value;
			// A choice property holds the enum value, so it is cast through int to the byte that
			// Render's switches compare.
			splinecol = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.SCol).Value;
			backcol = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.BackCol).Value;
			showVH = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.ShowVH).Value;
			indent = newToken.GetProperty<DoubleProperty>(PropertyNames.Indent).Value;
			randomSeed = (byte)newToken.GetProperty<Int32Property>(PropertyNames.ReSeed).Value;

			// The surface is created only once, sized to the destination, and reused on later
			// setting changes.
			if (this.destSurface == null)
			{
				this.destSurface = new Surface(dstArgs.Surface.Width, dstArgs.Surface.Height);
			}

			// Render clips drawing to the bounding rectangle of the selection, not to its exact
			// shape.
			Rectangle rect = this.EnvironmentParameters.GetSelection(srcArgs.Surface.Bounds).GetBoundsInt();
			Render(this.destSurface, srcArgs.Surface, rect);
			base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
		}

		/// <summary>
		/// Puts the effect name followed by a fixed caption in the dialog's title bar.
		/// </summary>
		protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
		{
			// Change the effect's window title
			props[ControlInfoPropertyNames.WindowTitle].Value = this.Name + "                      Pat Example    July 2015";

			base.OnCustomizeConfigUIWindowProperties(props);
		}

		/// <summary>
		/// Does no drawing; it copies the listed rectangles from the surface Render has already
		/// filled.
		/// </summary>
		protected override void OnRender(Rectangle[] rois, int startIndex, int length)
		{
			if (length == 0) return;
			DstArgs.Surface.CopySurface(this.destSurface, rois, startIndex, length);
			
		}

		private void Render(Surface dest, Surface src, Rectangle rect)
		{
			ColorBgra pc = this.EnvironmentParameters.PrimaryColor;
			ColorBgra sc = this.EnvironmentParameters.SecondaryColor;
			// Option 0 copies the whole source surface. The other options clear only the selection
			// rectangle, and drawing is later clipped to that same rectangle.
			switch (backcol)
			{
				case 0: // Source image
					dest.CopySurface(src);
					break;
				case 1: // white
					dest.Clear(rect, ColorBgra.White);
					break;
				case 2: // grey
					dest.Clear(rect, ColorBgra.FromBgr(127, 127, 127));
					break;
				case 3: // Black
					dest.Clear(rect, ColorBgra.Black);
					break;
				case 4: // Secondary
					dest.Clear(rect, sc);
					break;
				case 5: // Primary
					dest.Clear(rect, pc);
					break;
				case 6: // Transparent
					dest.Clear(rect, ColorBgra.Transparent);
					break;
			}

			//restablish random seed on every render, so the same settings give the same pattern
			//make the seed different each time the effect is run
			RandomNumber = new System.Random(instanceSeed ^ (randomSeed << 16) ^ (rect.X << 8) ^ rect.Y);

			// Linking overwrites the vertical fields with the horizontal ones. Both are read back
			// from the token on the next OnSetRenderInfo.
			if (linkVH == true)
			{
				vpoints = hpoints;
				vmaxdisp = hmaxdisp;
			}

			// Only selTL is read below, as the starting value of pixxy.
			Rectangle sel = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
			PointF selTL = new PointF((float)sel.Left, (float)sel.Top); // selection top left
			PointF selTR = new PointF((float)sel.Right, (float)sel.Top); // selection top right
			PointF selBL = new PointF((float)sel.Left, (float)sel.Bottom); // selection bottom left
			PointF selBR = new PointF((float)sel.Right, (float)sel.Bottom); // selection bottom right

			// With a 400-pixel-wide selection and indent 10, indentScale is 0.1, iw is 360 and
			// offsetx is 20, so the net is centred with 20 pixels spare on each side. A negative
			// indent makes offsetx negative and the net spills past the clip.
			float indentScale = (float)(indent / 100);
			float w = sel.Right - sel.Left;
			float h = sel.Bottom - sel.Top;
			float iw = w * (1 - indentScale);
			float ih = h * (1 - indentScale);
			float offsetx = (w - iw) / 2;
			float offsety = (h - ih) / 2;
			// Horizontal spacing between columns. With iw 360 and 5 vpoints, vdivsn is 90; a
			// displacement setting of 25 then gives maxdispx = 22.5 pixels.
			float vdivsn = iw / (vpoints - 1);
			float maxdispx = (float)(vdivsn * (hmaxdisp / 100));
			float hdivsn = ih / (hpoints - 1);
			float maxdispy = (float)(hdivsn * (vmaxdisp / 100));

			//the (full-range random) cumulative effect diminishes movement in each direction by the cumrandmix ratio
			double remainder = 1 - cumrandmix;
			// At 0 every point is an independent offset from its grid position. At 1 each point is
			// built only from the point in the previous row, so offsets pile up down the net.
			double cumulative = cumrandmix;

			//mix the source image in with the control effects
			double controlmix = 1 - srcmix;
			double fromsource = srcmix;

			// Make a 2d array to hold 'hpoints' x 'vpoints' values
			PointF[,] displaced = new PointF[vpoints, hpoints];
			// PointF is a struct, so storing pixxy in the array copies it and reusing this
			// variable does not change earlier entries.
			PointF pixxy = new PointF(selTL.X, selTL.Y);

			// cycle through horizontal planes first
			for (int h_ititerator = 0; h_ititerator < hpoints; h_ititerator++)
			{
				// this following is used for all vpoint calculations but needs calculating just once per horizontal plane
				// (normalized random between -1 and 1) 
				float offsetY = (float)(RandomNumber.Next(-1000, 1000)) / 1000;
				// Columns run inside rows, so every point of a row is filled before the next row
				// reads the row above it.
				for (int v_ititerator = 0; v_ititerator < vpoints; v_ititerator++)
				{
					// (normalized random numbers between -1 and 1)
					float offsetX = (float)(RandomNumber.Next(-1000, 1000)) / 1000;
					// (normalized random numbers between -1 and 1)
					float offsetY2 = (float)(RandomNumber.Next(-1000, 1000)) / 1000;

					// grid position plus random offset; the cumulative variant builds on the point above
					float rawdisplaceX1 = sel.Left + offsetx + (v_ititerator) * vdivsn + (float)(offsetX * maxdispx);
					// The first row and the first column have no earlier point to build on, so
					// their cumulative value equals the raw value.
					float displaceX1 = rawdisplaceX1;
					if (v_ititerator > 0 && h_ititerator > 0)
					{
						// The cumulative X is taken from the same column in the previous row, not
						// from the point to the left.
						displaceX1 = displaced[v_ititerator, h_ititerator - 1].X + (float)(offsetX * maxdispx);
					}
					// mix these two and you have your new 'X base location' for each point
					float displaceX = (float)(rawdisplaceX1 * remainder + displaceX1 * cumulative);

					// vertical displacement 
					float distribute_by_this = (float)(offsetY * hdivsn * (distmix / 100));
					float rawdisplaceY1 = sel.Top + offsety + (h_ititerator) * hdivsn + (float)(offsetY2 * maxdispy) + distribute_by_this;
					float displaceY1 = rawdisplaceY1;
					// Each later row adds one row spacing to the point above it, so the rows stay
					// in order while the random parts add up.
					if (h_ititerator > 0)
					{
						// the point immediately above
						displaceY1 = displaced[v_ititerator, h_ititerator - 1].Y + hdivsn + (float)(offsetY2 * maxdispy) + distribute_by_this;
					}
					// mix these two and you have your new 'Y base location' for each point
					float displaceY = (float)(rawdisplaceY1 * remainder + displaceY1 * cumulative);

					// our starting basis is a grid - each horizontal plane is full (selection) width - the vertical points are distributed between top and bottom of the selection
					// each point in the grid lies on the src image
					PointF basePointFirst = new PointF(sel.Left + offsetx + (v_ititerator) * vdivsn, sel.Top + offsety + (h_ititerator) * hdivsn);

					// sample the src image at the undisplaced grid point
					ColorBgra nullSrcTest = src.GetBilinearSampleClamped(basePointFirst.X, basePointFirst.Y);

					// turn it into a value - sum the colour bytes and scale by 255
					float alphaMix = (float)(((nullSrcTest.B) + (nullSrcTest.G) + (nullSrcTest.R)) / 255.0);

					// displace the points in proportion to the sampled value
					float displaceX2 = sel.Left + offsetx + (v_ititerator) * vdivsn + (float)(maxdispx * (alphaMix));
					float displaceY2 = sel.Top + offsety + (h_ititerator) * hdivsn + (float)(maxdispy * (alphaMix)) + distribute_by_this;

					// mix these two and you have your new locations for each point
					pixxy.X = (float)(displaceX * controlmix + displaceX2 * fromsource);
					pixxy.Y = (float)(displaceY * controlmix + displaceY2 * fromsource);

					displaced[v_ititerator, h_ititerator] = pixxy;
				}
			}

			// Every colour option from 0 to 9 replaces this value before a pen is made; it only
			// needs to be assigned here.
			Color gridClr = Color.FromArgb(opacity, 0, 0, 0);
			double remmult = Math.PI;

			// Reused for each horizontal curve. Every one of its vpoints slots is rewritten before
			// each DrawCurve.
			PointF[] thesepoints = new PointF[vpoints];

			// The Graphics wraps the private surface, so everything drawn here stays off-screen
			// until OnRender copies it.
			using (RenderArgs ra = new RenderArgs(dest))
			using (Graphics ga = ra.Graphics)
			{
				// Clipping to the selection rectangle keeps curves from an enlarged net or heavy
				// displacement off the rest of the image.
				ga.SetClip(rect);
				ga.SmoothingMode = SmoothingMode.AntiAlias;

				// lines in the H direction are spline-joined across horizontal sweeps
				if (showVH == 0 || showVH == 1)
				{
					// Draws one curve per row, through every column point of that row.
					for (int h_iter = 0; h_iter < hpoints; h_iter++)
					{
						// color spectrums used later will 'sweep' through the stages
						double sweepp = (double)(h_iter + 1) / hpoints;
						// The three channels are sine waves a third of a cycle apart, each scaled
						// to 0 to 256 and capped at 255. At sweepp 0.25 red is 256 capped to 255,
						// and green and blue are each about 64.
						int R1 = (int)(Math.Sin(sweepp * remmult * 2) * 128 + 128);
						if (R1 > 255) { R1 = 255; }
						int G1 = (int)(Math.Sin(sweepp * remmult * 2 + remmult * 0.666) * 128 + 128);
						if (G1 > 255) { G1 = 255; }
						int B1 = (int)(Math.Sin(sweepp * remmult * 2 + remmult * 1.333) * 128 + 128);
						if (B1 > 255) { B1 = 255; }

						switch (splinecol)
						{
							case 0: // YRMBCG
								gridClr = Color.FromArgb(opacity, R1, G1, B1);
								break;
							case 1: // MBCGYR
								// The MBCGYR and CGYRMB options pass the same three values in a
								// rotated channel order rather than computing new ones.
								gridClr = Color.FromArgb(opacity, G1, B1, R1);
								break;
							case 2: // CGYRMB:
								gridClr = Color.FromArgb(opacity, B1, R1, G1);
								break;
							case 3: // Black
								gridClr = Color.FromArgb(opacity, 0, 0, 0);
								break;
							case 4: // grey
								gridClr = Color.FromArgb(opacity, 127, 127, 127);
								break;
							case 5: // white
								gridClr = Color.FromArgb(opacity, 255, 255, 255);
								break;
							case 6: // primary
								gridClr = Color.FromArgb(opacity, (int)pc.R, (int)pc.G, (int)pc.B);
								break;
							case 7: // secondary
								gridClr = Color.FromArgb(opacity, (int)sc.R, (int)sc.G, (int)sc.B);
								break;
							case 8: // primary to secondary spectrum - mix it up amongst the stages
								double proportion2 = 1 - sweepp;
								// A straight blend from primary to secondary by row. On the last
								// row sweepp is 1, giving the pure secondary colour; the first row
								// is close to primary.
								R1 = (int)(proportion2 * pc.R + sweepp * sc.R);
								G1 = (int)(proportion2 * pc.G + sweepp * sc.G);
								B1 = (int)(proportion2 * pc.B + sweepp * sc.B);
								gridClr = Color.FromArgb(opacity, R1, G1, B1);
								break;
							case 9: // from source at the first grid position of the line
								// The colour is read where the row's first point ended up. Wrapped
								// sampling means a point outside the image takes its colour from
								// the opposite edge.
								pixxy = displaced[0, h_iter];
								ColorBgra testing = src.GetBilinearSampleWrapped(pixxy.X, pixxy.Y);
								gridClr = Color.FromArgb(opacity, (int)testing.R, (int)testing.G, (int)testing.B);
								break;
						}

						// this pen covers one full horizontal trip across the grid
						using (Pen gp = new Pen(gridClr, lineW))
						{
							for (int temp_iter = 0; temp_iter < vpoints; temp_iter++)
							{
								thesepoints[temp_iter] = displaced[temp_iter, h_iter];
							}

							// GDI+ draws a cardinal spline through the points; tension 0 gives
							// straight segments and higher values bend the curve more between
							// points.
							ga.DrawCurve(gp, thesepoints, (float)tension);
						}
					}
				}

				// lines in the V direction are spline-joined at each gridline
				if (showVH == 0 || showVH == 2)
				{
					// Holds one column's hpoints points and is refilled for every vertical curve.
					PointF[] theserows = new PointF[hpoints];

					// Mirrors the horizontal pass, with the colour sweep running over columns
					// instead of rows.
					for (int v_iter = 0; v_iter < vpoints; v_iter++)
					{
						double sweepp = (double)(v_iter + 1) / vpoints;

						int R1 = (int)(Math.Sin(sweepp * remmult * 2) * 128 + 128);
						if (R1 > 255) { R1 = 255; }
						int G1 = (int)(Math.Sin(sweepp * remmult * 2 + remmult * 0.666) * 128 + 128);
						if (G1 > 255) { G1 = 255; }
						int B1 = (int)(Math.Sin(sweepp * remmult * 2 + remmult * 1.333) * 128 + 128);
						if (B1 > 255) { B1 = 255; }

						switch (splinecol)
						{
							case 0: // YRMBCG
								gridClr = Color.FromArgb(opacity, R1, G1, B1);
								break;
							case 1: // MBCGYR
								gridClr = Color.FromArgb(opacity, G1, B1, R1);
								break;
							case 2: // CGYRMB:
								gridClr = Color.FromArgb(opacity, B1, R1, G1);
								break;
							case 3: // Black
								gridClr = Color.FromArgb(opacity, 0, 0, 0);
								break;
							case 4: // grey
								gridClr = Color.FromArgb(opacity, 127, 127, 127);
								break;
							case 5: // white
								gridClr = Color.FromArgb(opacity, 255, 255, 255);
								break;
							case 6: // primary
								gridClr = Color.FromArgb(opacity, (int)pc.R, (int)pc.G, (int)pc.B);
								break;
							case 7: // secondary
								gridClr = Color.FromArgb(opacity, (int)sc.R, (int)sc.G, (int)sc.B);
								break;
							case 8: // primary to secondary spectrum - mix it up amongst the stages
								double proportion2 = 1 - sweepp;
								R1 = (int)(proportion2 * pc.R + sweepp * sc.R);
								G1 = (int)(proportion2 * pc.G + sweepp * sc.G);
								B1 = (int)(proportion2 * pc.B + sweepp * sc.B);
								gridClr = Color.FromArgb(opacity, R1, G1, B1);
								break;
							case 9: // from source at the first grid position of the line
								// Column colour comes from the source at the column's point in the
								// first row.
								pixxy = displaced[v_iter, 0];
								ColorBgra testing = src.GetBilinearSampleWrapped(pixxy.X, pixxy.Y);
								gridClr = Color.FromArgb(opacity, (int)testing.R, (int)testing.G, (int)testing.B);
								break;
						}

						// this pen covers one full vertical trip across the grid
						using (Pen gp = new Pen(gridClr, lineW))
						{
							for (int temp_iter = 0; temp_iter < hpoints; temp_iter++)
							{
								theserows[temp_iter] = displaced[v_iter, temp_iter];
							}

							// Each vertical curve joins the same displaced points as the
							// horizontal ones, so both sets cross at the grid points.
							ga.DrawCurve(gp, theserows, (float)tension);
						}
					}
				}
			}
		}
	}
}

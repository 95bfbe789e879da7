/*
 * Implements a Paint.NET artistic effect that blurs the image, splits each blurred pixel's channel
 * sum into repeating bands between two thresholds, and recolours each band as either a gap or a
 * contour line. PluginSupportInfo supplies the about-box details. contourEffectPlugin declares
 * nine properties and builds their controls, then copies the chosen values into fields in
 * OnSetRenderInfo. OnRender then calls Render once per rectangle. Render first draws a Gaussian
 * blur of the source into the destination, then reads that blur back from the destination while
 * rewriting it in place, so the blur must finish before the pixel loop starts.
 */
using System;
using System.Collections.Generic;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;


namespace contourEffect
{
    /// <summary>
    /// About-box details for the plugin; two of its values are read from assembly attributes rather
    /// than written here.
    /// </summary>
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author { get { return "Sample Author (Alex Sample)"; } }
        /// <summary>
        /// Indexes [0] of the attribute array, so the assembly must carry an
        /// AssemblyCopyrightAttribute or this getter throws; DisplayName below has the same need
        /// for AssemblyProductAttribute.
        /// </summary>
        public string Copyright { get { return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright; } }
        public string DisplayName { get { return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product; } }
        /// <summary>
        /// Reports the assembly's own version, so it changes with the build and not with anything
        /// in this file.
        /// </summary>
        public Version Version { get { return GetType().Assembly.GetName().Version; } }
        public Uri WebsiteUri { get { return new Uri("http://www.getpaint.net/redirect/plugins.html"); } }
    }

    /// <summary>
    /// Links the effect to the support-info class above, which supplies its about-box data.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="contour")]
    public class contourEffectPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// Used by the constructor as the menu text, together with the icon below.
        /// </summary>
        public static string StaticName { get { return "Contour"; } }
        /// <summary>
        /// Icon comes from the project's embedded resources.
        /// </summary>
        public static System.Drawing.Bitmap StaticImage { get { return Contour.Properties.Resources.Contour; } }
        
        
        /// <summary>
        /// Keys for the nine properties, used in property creation, UI setup and OnSetRenderInfo.
        /// Amount1 is blur radius, Amount2 the line count, Amount3 the band width ratio, Amount4
        /// and Amount5 the upper and lower thresholds, Amount6 and Amount8 the two colours, and
        /// Amount7 and Amount9 the two styles.
        /// </summary>
        public enum PropertyNames
        {
            Amount1 = 0,
            Amount2 = 1,
            Amount3 = 2,
            Amount4 = 3,
            Amount5 = 4,
            Amount6 = 5,
            Amount7 = 6,
            Amount8 = 7,
            Amount9 = 8,

        }
		/// <summary>
		/// Sixteen gap styles; the ordinal of each value (0 to 15) is the case number it selects in
		/// Render's gap switch, so order matters.
		/// </summary>
		public enum Amount7Options {
		Amount7Option1,
		Amount7Option2,
		Amount7Option3,
		Amount7Option4,
		Amount7Option5,
		Amount7Option6,
		Amount7Option7,
		Amount7Option8,
		Amount7Option9,
		Amount7Option10,
		Amount7Option11,
		Amount7Option12,
		Amount7Option13,
		Amount7Option14,
		Amount7Option15,
		Amount7Option16,
	}

		/// <summary>
		/// Sixteen contour styles; as with the gap list, the ordinal is the case number in the
		/// contour switch, and the order differs from the gap list (rainbow worms is 0 here).
		/// </summary>
		public enum Amount9Options {
		Amount9Option1,
		Amount9Option2,
		Amount9Option3,
		Amount9Option4,
		Amount9Option5,
		Amount9Option6,
		Amount9Option7,
		Amount9Option8,
		Amount9Option9,
		Amount9Option10,
		Amount9Option11,
		Amount9Option12,
		Amount9Option13,
		Amount9Option14,
		Amount9Option15,
		Amount9Option16,
	}

    /// <summary>
    /// Working copies of the property values; these initial values are replaced by OnSetRenderInfo
    /// before any render.
    /// </summary>
    int Amount1 = 10;
    int Amount2 = 10;
    double Amount3 = 0.5;
    int Amount4 = 1020;
    int Amount5 = 255;
    ColorBgra Amount6 = ColorBgra.FromBgr(0, 0, 0);
    byte Amount7;
    ColorBgra Amount8 = ColorBgra.FromBgr(255, 255, 255);
    byte Amount9;

	/// <summary>
	/// Registers under the Artistic submenu and marks the effect as configurable so a dialog is
	/// shown.
	/// </summary>
	public contourEffectPlugin()
		: base(contourEffectPlugin.StaticName, contourEffectPlugin.StaticImage, SubmenuNames.Artistic, EffectFlags.Configurable)
	{
	}

	/// <summary>
	/// Ranges set here limit what Render can receive: Amount2 is at least 1, so the Range / Number
	/// division never divides by zero.
	/// </summary>
	protected override PropertyCollection OnCreatePropertyCollection()
	{
        List<Property> props = new List<Property>();
        
        
        
       // Blur radius 0..100, passed unchanged to the Gaussian blur.
       props.Add (new Int32Property(contourEffectPlugin.PropertyNames.Amount1, 10, 0, 100));
       props.Add (new Int32Property(contourEffectPlugin.PropertyNames.Amount2, 10, 1, 50));
       // Fraction of each wavelength used for the gap band, 0.01..1.
       props.Add (new DoubleProperty(contourEffectPlugin.PropertyNames.Amount3, 0.5, 0.01, 1));
       // Both thresholds accept 0..1024, while a pixel's four-channel sum reaches only 1020.
       props.Add (new Int32Property(contourEffectPlugin.PropertyNames.Amount4, 1020, 0, 1024));
       props.Add (new Int32Property(contourEffectPlugin.PropertyNames.Amount5, 255, 0, 1024));
       // The default gap colour is the current primary colour, repacked as an opaque 24-bit
       // integer so it fits the 0..0xffffff range; Amount8 does the same with the secondary
       // colour.
       props.Add (new Int32Property(contourEffectPlugin.PropertyNames.Amount6, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.PrimaryColor.B, EnvironmentParameters.PrimaryColor.G, EnvironmentParameters.PrimaryColor.R, 255)), 0, 0xffffff));
       props.Add (StaticListChoiceProperty.CreateForEnum<contourEffectPlugin.Amount7Options>(contourEffectPlugin.PropertyNames.Amount7, contourEffectPlugin.Amount7Options.Amount7Option1, false));
       props.Add (new Int32Property(contourEffectPlugin.PropertyNames.Amount8, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.SecondaryColor.B, EnvironmentParameters.SecondaryColor.G, EnvironmentParameters.SecondaryColor.R, 255)), 0, 0xffffff));
       props.Add (StaticListChoiceProperty.CreateForEnum<contourEffectPlugin.Amount9Options>(contourEffectPlugin.PropertyNames.Amount9, contourEffectPlugin.Amount9Options.Amount9Option1, false));
       
        
		return new PropertyCollection(props);
	}

	/// <summary>
	/// Only labels and control types change here; ranges and defaults come from
	/// OnCreatePropertyCollection.
	/// </summary>
	protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
	{
		ControlInfo configUI = CreateDefaultConfigUI(props);
		
		configUI.SetPropertyControlValue(contourEffectPlugin.PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "smoothness (blur radius)");
configUI.SetPropertyControlValue(contourEffectPlugin.PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "number of contours n");
configUI.SetPropertyControlValue(contourEffectPlugin.PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "contour/gap ratio");
// Sets the step sizes for the ratio property, whose range is fractional.
configUI.SetPropertyControlValue(contourEffectPlugin.PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.25);
configUI.SetPropertyControlValue(contourEffectPlugin.PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05);
configUI.SetPropertyControlValue(contourEffectPlugin.PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.01);
configUI.SetPropertyControlValue(contourEffectPlugin.PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "light threshold (gap above)");
configUI.SetPropertyControlValue(contourEffectPlugin.PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "dark threshold (gap below)");
configUI.SetPropertyControlValue(contourEffectPlugin.PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "gap colour");
configUI.SetPropertyControlType(contourEffectPlugin.PropertyNames.Amount6, PropertyControlType.ColorWheel);
configUI.SetPropertyControlValue(contourEffectPlugin.PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "gap properties");
		PropertyControlInfo Amount7Control = configUI.FindControlForPropertyName(contourEffectPlugin.PropertyNames.Amount7);
		// The number at the start of each label matches the case number in the gap switch.
		Amount7Control.SetValueDisplayName(contourEffectPlugin.Amount7Options.Amount7Option1, "0.background");
Amount7Control.SetValueDisplayName(contourEffectPlugin.Amount7Options.Amount7Option2, "1.transparent");
Amount7Control.SetValueDisplayName(contourEffectPlugin.Amount7Options.Amount7Option3, "2.solid colour");
Amount7Control.SetValueDisplayName(contourEffectPlugin.Amount7Options.Amount7Option4, "3.shaded across gap");
Amount7Control.SetValueDisplayName(contourEffectPlugin.Amount7Options.Amount7Option5, "4.shaded along gap");
Amount7Control.SetValueDisplayName(contourEffectPlugin.Amount7Options.Amount7Option6, "5.shade both ways");
Amount7Control.SetValueDisplayName(contourEffectPlugin.Amount7Options.Amount7Option7, "6.both ways from source(speckled)");
Amount7Control.SetValueDisplayName(contourEffectPlugin.Amount7Options.Amount7Option8, "7.blur");
Amount7Control.SetValueDisplayName(contourEffectPlugin.Amount7Options.Amount7Option9, "8.inverted source");
Amount7Control.SetValueDisplayName(contourEffectPlugin.Amount7Options.Amount7Option10, "9.inverted blur");
Amount7Control.SetValueDisplayName(contourEffectPlugin.Amount7Options.Amount7Option11, "10.two colour");
Amount7Control.SetValueDisplayName(contourEffectPlugin.Amount7Options.Amount7Option12, "11.colour/src");
Amount7Control.SetValueDisplayName(contourEffectPlugin.Amount7Options.Amount7Option13, "12.rainbow");
Amount7Control.SetValueDisplayName(contourEffectPlugin.Amount7Options.Amount7Option14, "13.rainbow bands");
Amount7Control.SetValueDisplayName(contourEffectPlugin.Amount7Options.Amount7Option15, "14.rainbow worms");
Amount7Control.SetValueDisplayName(contourEffectPlugin.Amount7Options.Amount7Option16, "15.colour/opposite");
configUI.SetPropertyControlValue(contourEffectPlugin.PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "contour colour");
configUI.SetPropertyControlType(contourEffectPlugin.PropertyNames.Amount8, PropertyControlType.ColorWheel);
configUI.SetPropertyControlValue(contourEffectPlugin.PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "contour properties");
		PropertyControlInfo Amount9Control = configUI.FindControlForPropertyName(contourEffectPlugin.PropertyNames.Amount9);
		// The number at the start of each label matches the case number in the contour switch.
		Amount9Control.SetValueDisplayName(contourEffectPlugin.Amount9Options.Amount9Option1, "0.rainbow worms");
Amount9Control.SetValueDisplayName(contourEffectPlugin.Amount9Options.Amount9Option2, "1.background");
Amount9Control.SetValueDisplayName(contourEffectPlugin.Amount9Options.Amount9Option3, "2.transparent");
Amount9Control.SetValueDisplayName(contourEffectPlugin.Amount9Options.Amount9Option4, "3.solid colour");
Amount9Control.SetValueDisplayName(contourEffectPlugin.Amount9Options.Amount9Option5, "4.shaded across contour");
Amount9Control.SetValueDisplayName(contourEffectPlugin.Amount9Options.Amount9Option6, "5.shaded along contour");
Amount9Control.SetValueDisplayName(contourEffectPlugin.Amount9Options.Amount9Option7, "6.shade both ways");
Amount9Control.SetValueDisplayName(contourEffectPlugin.Amount9Options.Amount9Option8, "7.both ways from source(speckled)");
Amount9Control.SetValueDisplayName(contourEffectPlugin.Amount9Options.Amount9Option9, "8.blur");
Amount9Control.SetValueDisplayName(contourEffectPlugin.Amount9Options.Amount9Option10, "9.inverted source");
Amount9Control.SetValueDisplayName(contourEffectPlugin.Amount9Options.Amount9Option11, "10.inverted blur");
Amount9Control.SetValueDisplayName(contourEffectPlugin.Amount9Options.Amount9Option12, "11.two colour");
Amount9Control.SetValueDisplayName(contourEffectPlugin.Amount9Options.Amount9Option13, "12.colour/src");
Amount9Control.SetValueDisplayName(contourEffectPlugin.Amount9Options.Amount9Option14, "13.rainbow");
Amount9Control.SetValueDisplayName(contourEffectPlugin.Amount9Options.Amount9Option15, "14.rainbow bands");
Amount9Control.SetValueDisplayName(contourEffectPlugin.Amount9Options.Amount9Option16, "15.colour/opposite");
		return configUI;
	}

	/// <summary>
	/// Runs before rendering, so Render reads these fields rather than the token.
	/// </summary>
	protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
	{
       Amount1 = newToken.GetProperty<Int32Property>(contourEffectPlugin.PropertyNames.Amount1).Value;
       Amount2 = newToken.GetProperty<Int32Property>(contourEffectPlugin.PropertyNames.Amount2).Value;
       Amount3 = newToken.GetProperty<DoubleProperty>(contourEffectPlugin.PropertyNames.Amount3).Value;
       Amount4 = newToken.GetProperty<Int32Property>(contourEffectPlugin.PropertyNames.Amount4).Value;
       Amount5 = newToken.GetProperty<Int32Property>(contourEffectPlugin.PropertyNames.Amount5).Value;
       // The integer colour is decoded as opaque, so GapA and LineA come out as full alpha.
       Amount6 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(contourEffectPlugin.PropertyNames.Amount6).Value);
       // The choice is an enum value; casting through int gives its ordinal, 0..15, which Render
       // switches on.
       Amount7 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(contourEffectPlugin.PropertyNames.Amount7).Value;
       Amount8 = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(contourEffectPlugin.PropertyNames.Amount8).Value);
       Amount9 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(contourEffectPlugin.PropertyNames.Amount9).Value;
       
        // Base call comes after the fields are set, so they hold the new values by the time
        // rendering proceeds.
        base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
	}

	/// <summary>
	/// Sets the dialog's caption text before the base class builds the window.
	/// </summary>
	protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
	{
    // Change the effect's window title.
    props[ControlInfoPropertyNames.WindowTitle].Value = "Contour                           July 2014       Sample Author";
    base.OnCustomizeConfigUIWindowProperties(props);
	}

	/// <summary>
	/// Renders each rectangle in the slice from startIndex through startIndex + length - 1
	/// independently.
	/// </summary>
	protected override void OnRender(Rectangle[] rois, int startIndex, int length)
	{
		// An empty slice returns without touching the surfaces.
		if (length == 0) return;
		for (int i = startIndex; i < startIndex + length; ++i)
		{
			Render(this.DstArgs.Surface, this.SrcArgs.Surface, rois[i]);
		}
	}

/// <summary>
/// Blurs src into dst for this rectangle, then recolours every pixel of dst in place from its
/// blurred channel sum.
/// </summary>
void Render(Surface dst, Surface src, Rectangle rect)
{
	// A fresh blur effect and token are built for each rectangle, with the radius taken from
	// Amount1.
	GaussianBlurEffect blur = new GaussianBlurEffect();
	PropertyCollection blurComposite = blur.CreatePropertyCollection();
	PropertyBasedEffectConfigToken blurToken = new PropertyBasedEffectConfigToken(blurComposite);

	
	blurToken.SetPropertyValue(GaussianBlurEffect.PropertyNames.Radius, Amount1); 

	// The blur writes into dst, which the loop below then reads back as the blurred pixel.
	blur.SetRenderInfo(blurToken, new RenderArgs(dst), new RenderArgs(src));
	blur.Render(new Rectangle[1] { rect }, 0, 1);

    ColorBgra CurrentPixel;
    int r, g, b, a, d;
    double pi = 3.141592653589793;

    // Defaults trace: Range = 1020 - 255 = 765, Wavelength = 765 / 10 = 76 (integer division drops
    // the 0.5), and LineWidth = (int)(76 * 0.5) = 38.
    int Number = Amount2;
    int UpperThreshold = Amount4;
    int LowerThreshold = Amount5;
    int Range = UpperThreshold - LowerThreshold;
    // If Range is smaller than Number this truncates to 0, which makes LineWidth 0 and leaves the
    // contour test below with an empty interval.
    int Wavelength = Range / Number;  
    int LineWidth = (int)(Wavelength * Amount3);

    for (int y = rect.Top; y < rect.Bottom; ++y)
    for (int x = rect.Left; x < rect.Right; ++x)
    {
        // Reads the blurred pixel written by the blur above.
        CurrentPixel = dst[x, y];
        ColorBgra BlurPixel = CurrentPixel;

	    // r, g and b take the B, G and R channels and are written back to B, G and R in FromBgra,
	    // so each value returns to the channel it came from.
	    r = CurrentPixel.B;
	    g = CurrentPixel.G;
	    b = CurrentPixel.R;
        a = CurrentPixel.A;
        // d is the blurred sum of all four channels, 0..1020; s is the same sum taken from the
        // unblurred source.
        d = r + g + b + a ;  
        int s = src[x,y].B + src[x,y].G + src[x,y].R + src[x,y].A;
        
        // Every pass writes dst, and r, g, b and a keep their values between passes, so a pixel
        // ends with the colour from the last pass whose band it fell in.
        for (int n = 0; n < Number+1; ++n)   //draw n+1 lines
        {
            
            
            // With the defaults, pass n = 0 gives a gap band of d in [255, 293] and a contour band
            // of [293, 331); pass n = 1 starts at 331. The last pass, n = 10, starts at 1015.
            int LinePos = (Wavelength * n) + LowerThreshold;
            int BandHigh = LinePos + LineWidth; 
            int BandLow = LinePos + Wavelength; 

            // v is d's position between the thresholds, for example d = 640 gives (640 - 255) /
            // 765 ≈ 0.503; w is a similar position built from the source sum s.
            double v = (double)(d-LowerThreshold) / (double)(UpperThreshold - LowerThreshold);
            double w = (double)(s-255)/(double)(255*3) ;



            // Both colours are split with the same channel swap as r, g and b, so they pair with
            // them consistently.
            int GapR = Amount6.B;    //gap colour
            int GapG = Amount6.G;    //gap colour
            int GapB = Amount6.R;    //gap colour
            int GapA = Amount6.A;    //gap colour

            int LineR = Amount8.B;    //contour line colour
            int LineG = Amount8.G;    //contour line colour
            int LineB = Amount8.R;    //contour line colour
            int LineA = Amount8.A;    //contour line colour

            // Below the lower threshold the gap band becomes 0..LowerThreshold, so every pass
            // matches and these pixels take the gap style.
            if (d <= LowerThreshold)
            {
                LinePos = 0;
                BandHigh = LowerThreshold;
            }

            // At or above the upper threshold the gap band becomes UpperThreshold..1024, so such
            // pixels also take the gap style on every pass.
            if (d >= UpperThreshold)
            {
                LinePos = UpperThreshold;
                BandHigh = 1024;
            }

            // Fraction of the way across the gap band, 0 to 1; its sine is 0 at the edges and 1 in
            // the middle. With the defaults, d = 274 gives 19 / 38 = 0.5 and a sine of 1.
            double bandLowFraction = (double)(d - LinePos) / (double)(BandHigh - LinePos);
            double bandLowSin0Pos = Math.Sin(bandLowFraction * pi);
            double bandLowSin0Neg = 1 - bandLowSin0Pos;
            // Same fraction but measured with the unblurred sum s, which is why styles built on it
            // look speckled.
            double Xvalue = (double)(s - LinePos) / (double)(BandHigh - LinePos) ; 
            double sinXvalue = Math.Sin(Xvalue * pi);
            // Fraction across the contour band from BandHigh to BandLow, with sines built the same
            // way as for the gap band.
            double bandHighFraction = (double)(d - BandHigh) / (double)(BandLow - BandHigh) ;
            double bandHighSin0Pos = Math.Sin(bandHighFraction * pi);
            double bandHighSin0Neg = 1 - bandHighSin0Pos;
            double Yvalue = (double)(s - BandHigh) / (double)(BandLow - BandHigh);
            double sinYvalue = Math.Sin(Yvalue * pi);

            
            // r, g, b, a and dst[x, y] persist across passes of n. Styles that read them (case 7
            // here, 8 below) see what the previous pass left. This matters most for
            // pixels outside the thresholds, which match on every pass.
            if (d >= LinePos && d <= BandHigh) switch (Amount7)
                {
                    // The gap test includes BandHigh while the contour test below starts at it, so
                    // at d == BandHigh both run and the contour style, applied second, wins.
                    case 0: r = src[x, y].B; g = src[x, y].G; b = src[x, y].R; a = src[x, y].A; break;                  //background
                    case 1: a = 0; break;                                                  //transparent
                    case 2: r = GapR; g = GapG; b = GapB; a = GapA; break;                  //gap colour
                    // Scales the gap colour by the sine profile: black at both band edges and full
                    // colour in the middle.
                    case 3: r = (int)(GapR * bandLowSin0Pos) ; g = (int)(GapG * bandLowSin0Pos); b = (int)(GapB * bandLowSin0Pos); a = GapA; break; 
                    // Darkens toward the lower threshold across the whole range rather than within
                    // one band.
                    case 4: r = (int)(GapR * v); g = (int)(GapG * v); b = (int)(GapB * v); a = GapA; break;
                    case 5: r = (int)(GapR * v * bandLowSin0Pos * 1.5); g = (int)(GapG * v * bandLowSin0Pos * 1.5); b = (int)(GapB * v * bandLowSin0Pos * 1.5); a = GapA; break;
                    case 6: r = (int)(GapR * w * sinXvalue * 1.5); g = (int)(GapG * w * sinXvalue * 1.5); b = (int)(GapB * w * sinXvalue * 1.5); a = GapA; break;
                    case 7: r = dst[x, y].B; g = dst[x, y].G; b = dst[x, y].R; a = dst[x, y].A; break;                                //blur  
                    case 8: r = src[x, y].B; g = src[x, y].G; b = src[x, y].R; a = src[x, y].A; r = 255 - r; g = 255 - g; b = 255 - b; break;    //inverted source
                    // Leaves a unchanged, so alpha stays at the blurred value or whatever a
                    // previous pass set; styles 12 to 14 below do the same.
                    case 9: r = 255 - BlurPixel.B; g = 255 - BlurPixel.G; b = 255 - BlurPixel.R; break;    //inverted blur
                    // Blends from contour colour at the band edges to gap colour in the middle.
                    case 10: r = (int)(GapR * bandLowSin0Pos + LineR * bandLowSin0Neg); g = (int)(GapG * bandLowSin0Pos + LineG * bandLowSin0Neg); b = (int)(GapB * bandLowSin0Pos + LineB * bandLowSin0Neg); a = GapA;break;
                    case 11: r = (int)(GapR * bandLowSin0Pos + src[x, y].B * bandLowSin0Neg); g = (int)(GapG * bandLowSin0Pos + src[x, y].G * bandLowSin0Neg); b = (int)(GapB * bandLowSin0Pos + src[x, y].R * bandLowSin0Neg); a = GapA; break;
                    case 12:
                        {
                            // Numerator counts from LowerThreshold while the divisor is one gap
                            // width (38 by default), so the hue cycles about once per 38 units of
                            // d across the whole range.
                            double Theta = (double)(d - LowerThreshold) / (double)(BandHigh - LinePos) ;
                            double Phi1 = (double)(2 * pi * Theta + pi / 2);
                            double Phi2 = (double)(Phi1 + 2 * pi * 2 / 3);
                            double Phi3 = (double)(Phi1 + 2 * pi * 1 / 3);

                            // Each channel swings from 0 to twice the gap channel, with the three
                            // channels a third of a turn apart; values above 255 are clamped at
                            // the end.
                            r = (int)(GapR * Math.Sin(Phi1)) + GapR; g = (int)(GapG * Math.Sin(Phi2)) + GapG; b = (int)(GapB * Math.Sin(Phi3)) + GapB;
                        }
                        break;

                    case 13:
                        {


                            // One full hue cycle spans the whole range between the thresholds.
                            double Theta = 2 * pi * v;
                            double Phi1 = (double)Theta;
                            double Phi2 = (double)(Phi1 + 2 * pi * 2 / 3);
                            double Phi3 = (double)(Phi1 + 2 * pi * 1 / 3);

                            r = (int)(GapR * Math.Sin(Phi1)) + GapR; g = (int)(GapG * Math.Sin(Phi2)) + GapG; b = (int)(GapB * Math.Sin(Phi3)) + GapB;
                        }
                        break;
                    case 14:
                        {
                            // Same hue cycle with the channel phases rotated, then faded to black
                            // at the band edges by the sine profile.
                            double Theta = 2 * pi * v;
                            double Phi3 = (double)Theta;
                            double Phi1 = (double)(Theta + 2 * pi * 2 / 3);
                            double Phi2 = (double)(Theta + 2 * pi * 1 / 3);

                            r = (int)((GapR * Math.Sin(Phi1) + GapR) * bandLowSin0Pos); g = (int)((GapG * Math.Sin(Phi2) + GapG) * bandLowSin0Pos); b = (int)((GapB * Math.Sin(Phi3) + GapB) * bandLowSin0Pos);
                        }
                        break;

                    // Blends from the colour's inverse (255 minus each channel) at the edges to
                    // the colour itself in the middle.
                    case 15: r = (int)(GapR * bandLowSin0Pos + (255 - GapR) * bandLowSin0Neg); g = (int)(GapG * bandLowSin0Pos + (255 - GapG) * bandLowSin0Neg); b = (int)(GapB * bandLowSin0Pos + (255 - GapB) * bandLowSin0Neg); a = GapA; break;
                }

            // The upper bound is exclusive, so d == BandLow falls to the next pass's gap band,
            // whose LinePos equals this BandLow.
            if (d >= BandHigh && d < BandLow) switch (Amount9)
                {
                    case 0:
                        {
                            double Theta = 2 * pi * v;
                            double Phi1 = (double)Theta;
                            double Phi2 = (double)(Phi1 + 2 * pi * 2 / 3);
                            double Phi3 = (double)(Phi1 + 2 * pi * 1 / 3);

                            // Hue follows v across the whole range and fades to black at the
                            // contour band's edges.
                            r = (int)((LineR * Math.Sin(Phi1) + LineR) * bandHighSin0Pos); g = (int)((LineG * Math.Sin(Phi2) + LineG) * bandHighSin0Pos); b = (int)((LineB * Math.Sin(Phi3) + LineB) * bandHighSin0Pos);
                        }
                        break;
                    case 1: r = src[x, y].B; g = src[x, y].G; b = src[x, y].R; a = src[x, y].A; break;                  //background
                    case 2: a = 0; break;                                                  //transparent
                    case 3: r = LineR; g = LineG; b = LineB; a = LineA; break;                  //contour colour
                    case 4: r = (int)(LineR * bandHighSin0Pos); g = (int)(LineG * bandHighSin0Pos); b = (int)(LineB * bandHighSin0Pos); a = LineA; break;
                    case 5: r = (int)(LineR * v); g = (int)(LineG * v); b = (int)(LineB * v); a = LineA; break;
                    case 6: r = (int)(LineR * v * bandHighSin0Pos * 1.5); g = (int)(LineG * v * bandHighSin0Pos * 1.5); b = (int)(LineB * v * bandHighSin0Pos * 1.5); a = LineA; break;
                    case 7: r = (int)(LineR * w * sinYvalue * 1.5); g = (int)(LineG * w * sinYvalue * 1.5); b = (int)(LineB * w * sinYvalue * 1.5); a = LineA; break;
                    // Reads dst, which holds the blur on the first pass and the previous pass's
                    // output afterward.
                    case 8: r = dst[x, y].B; g = dst[x, y].G; b = dst[x, y].R; a = dst[x, y].A; break;                                //blur  
                    case 9: r = 255 - src[x, y].B; g = 255 - src[x, y].G; b = 255 - src[x, y].R; a = src[x, y].A; break;    //inverted source
                    case 10: r = 255 - BlurPixel.B; g = 255 - BlurPixel.G; b = 255 - BlurPixel.R; a = BlurPixel.A; break;    //inverted blur
                    case 11: r = (int)(LineR * bandHighSin0Pos + GapR * bandHighSin0Neg); g = (int)(LineG * bandHighSin0Pos + GapG * bandHighSin0Neg); b = (int)(LineB * bandHighSin0Pos + GapB * bandHighSin0Neg); a = LineA; break;
                    case 12: r = (int)(LineR * bandHighSin0Pos + src[x, y].B * bandHighSin0Neg); g = (int)(LineG * bandHighSin0Pos + src[x, y].G * bandHighSin0Neg); b = (int)(LineB * bandHighSin0Pos + src[x, y].R * bandHighSin0Neg); a = LineA; break;
                    case 13:
                        {
                            // As in the gap rainbow, counts from LowerThreshold over one contour
                            // width, so hue cycles about once per 38 units of d by default.
                            double Theta = (double)(d - LowerThreshold) / (double)(BandLow - BandHigh) ;
                            double Phi1 = (double)(2 * pi * Theta + pi / 2);
                            double Phi2 = (double)(Phi1 + 2 * pi * 2 / 3);
                            double Phi3 = (double)(Phi1 + 2 * pi * 1 / 3);

                            r = (int)(LineR * Math.Sin(Phi1)) + LineR; g = (int)(LineG * Math.Sin(Phi2)) + LineG; b = (int)(LineB * Math.Sin(Phi3)) + LineB;
                        }
                        break;
                
                    case 14: 
                        {
                            // Depends only on n, so each contour band gets one flat colour. With
                            // the defaults, n = 0 gives Theta = 2π and the channels equal the
                            // contour colour, and each later n shifts Theta by about 4π · 76 / 765
                            // ≈ 1.25 radians.
                            double Theta = (double)(4*pi*(n * (double)Wavelength/(double)Range +0.5)) ;
                            double Phi1 = (double)(Theta );
                            double Phi2 = (double)(Phi1 + 2 * pi * 2 / 3);
                            double Phi3 = (double)(Phi1 + 2 * pi * 1 / 3);
                        r = (int)(LineR * Math.Sin(Phi1)) + LineR; g = (int)(LineG * Math.Sin(Phi2)) + LineG; b = (int)(LineB * Math.Sin(Phi3)) + LineB;
                        }
                        
                        break;
	

                    // Blends from the inverse contour colour at the edges to the contour colour in
                    // the middle.
                    case 15: r = (int)(LineR * bandHighSin0Pos + (255-LineR) * bandHighSin0Neg); g = (int)(LineG * bandHighSin0Pos + (255-LineG) * bandHighSin0Neg); b = (int)(LineB * bandHighSin0Pos + (255-LineB) * bandHighSin0Neg); a = LineA; break;
                }

            // Clamping keeps results in 0..255, since rainbow styles can reach twice a channel and
            // the 1.5 factors can exceed 255.
            CurrentPixel = ColorBgra.FromBgra((byte)Int32Util.ClampToByte(r),
            (byte)Int32Util.ClampToByte(g), (byte)Int32Util.ClampToByte(b), (byte)Int32Util.ClampToByte(a));
            // Written on every pass; unmatched passes rewrite the values left by the last match.
            dst[x, y] = CurrentPixel;
        }

        
    }

   }


	}
}

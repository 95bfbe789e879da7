/*
 * Removes a chosen color from each pixel, turning it into transparency and recovering the color
 * that would show through. OnSetRenderInfo copies the five configured values into fields, then
 * OnRender calls Render for each rectangle. Render takes the lowest alpha that explains the pixel
 * as a blend over the target color. CheckTolerance narrows that alpha by color distance, the alpha
 * intensity can raise it, and ValueWithAlpha un-blends RGB. Two other modes show the alpha as gray
 * or copy the source.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace SubtractColorEffect
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "SubtractColor")]
    public class SubtractColorEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Subtract Color";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // Loads the icon from a manifest resource scoped by this type's namespace and
                // builds a new Bitmap on every read.
                return new Bitmap(typeof(SubtractColorEffectPlugin), "subtract color icon.png");
            }
        }

        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
			Amount4,
			Amount5
        }

        /// <summary>
        /// Render reads the choice as a byte index: 0 subtracts, 1 shows alpha as grayscale, 2
        /// copies the original.
        /// </summary>
        public enum Amount2Options
        {
            Amount2Option1,
            Amount2Option2,
			Amount2Option3
        }

        public SubtractColorEffectPlugin()
            : base(StaticName, StaticIcon, "Color", EffectFlags.Configurable)
		{
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
			
            // Defaults to the current primary color, forced opaque and packed as 24-bit RGB, hence
            // the range 0 to 0xffffff.
            props.Add(new Int32Property(PropertyNames.Amount1, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.PrimaryColor.B, EnvironmentParameters.PrimaryColor.G, EnvironmentParameters.PrimaryColor.R, 255)), 0x000000, 0xffffff));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount2Options>(PropertyNames.Amount2, 0, false));
            props.Add(new DoubleProperty(PropertyNames.Amount3, 100, 0, 100));
			props.Add(new DoubleProperty(PropertyNames.Amount4, 0, 0, 100));
			props.Add(new DoubleProperty(PropertyNames.Amount5, 100, 0, 100));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = PropertyBasedEffect.CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Color");
            configUI.SetPropertyControlType(PropertyNames.Amount1, PropertyControlType.ColorWheel);
			
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "");
            configUI.SetPropertyControlType(PropertyNames.Amount2, PropertyControlType.RadioButton);
            PropertyControlInfo Amount2Control = configUI.FindControlForPropertyName(PropertyNames.Amount2);
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option1, "Subtract color");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option2, "Show alpha as grayscale");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option3, "Show original image");
			
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Tolerance");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.01);
			
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Tolerance sharpness");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.UpDownIncrement, 0.01);
			
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Alpha intensity");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            return configUI;
        }

		
		/// <summary>
		/// Render reads only these fields; OnSetRenderInfo overwrites all five from each new token.
		/// </summary>
		private ColorBgra Amount1 = ColorBgra.FromBgr(255, 255, 255);
		byte Amount2;
		double Amount3 = 100;
		double Amount4 = 0; //Transition sharpness
		double Amount5 = 100;
		
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // FromOpaqueInt32 restores the packed RGB with full alpha, so the target color passed
            // to ColourDiff is opaque.
            Amount1 = ColorBgra. FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value);
            // The enum choice is unboxed to int and narrowed to the byte compared against 1 and 2
            // in Render.
            Amount2 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount2).Value;
			Amount3 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount3).Value;
			Amount4 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount4).Value;
			Amount5 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount5).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "Subtract Color v1.0";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois [i]);
            }
        }

		

		void Render (Surface dst, Surface src, Rectangle rect)
		{
			ColorBgra amountColour = Amount1;
			bool bAlphaGrayscale = (Amount2 == 1);
			bool bAlphaOnly = (Amount2 == 2);
			// Cubing keeps low settings narrow: 50 gives 0.125 and 80 gives 0.512. 100 maps to
			// exactly 1, which skips CheckTolerance entirely.
			double tolerance = (Amount3==100 ? 1 : Cube (Amount3 * 0.01));
			// Half-width of the soft edge around the tolerance: sharpness 0 gives 0.13 and
			// sharpness 100 gives 0, a hard cutoff.
			double tolTransition = (100 - Amount4) * 0.01 * 0.13;
			double alphaScale = (Amount5 == 100 ? 1 : Amount5 * 0.01);
			
			for (int y = rect.Top; y < rect.Bottom; y++) {
				for (int x = rect.Left; x < rect.Right; x++) {
					ColorBgra col = src [x, y];
					
					if (!bAlphaOnly) {
						byte alpha = 0;
						// A pixel whose RGB exactly matches the target keeps alpha 0 and, at full
						// intensity, becomes fully transparent.
						if (col.R != amountColour.R || col.G != amountColour.G || col.B != amountColour.B) {
							// Each channel needs at least this opacity to be reproduced over the
							// target; the largest of the three is kept.
							alpha = (byte)(MinAlpha (col.R, amountColour.R));
							byte a = MinAlpha (col.G, amountColour.G);
							if (a > alpha) alpha = a;
							a = MinAlpha (col.B, amountColour.B);
							if (a > alpha) alpha = a;
							if (alpha != 255 && tolerance != 1) {
								CheckTolerance (col, amountColour, tolerance, tolTransition, ref alpha);
							}
						}
						
						if (alphaScale != 1) {
							// Remaps alpha from 0..255 into extraMinAlpha..255. At intensity 50,
							// extraMinAlpha is 127, so 0 becomes 127 and 255 stays 255.
							byte extraMinAlpha = (byte) (255.0 * (1.0 - alphaScale));
							alpha = (byte) (extraMinAlpha + (255 - extraMinAlpha) * (alpha / 255.0));
						}
						
						// Never raises the pixel's existing alpha, and stores the result in col.A.
						alpha = (byte) (col.A = Min (col.A, alpha));
				
				
						if (alpha != 255) {
							byte r = ValueWithAlpha (col.R, amountColour.R, alpha);
							byte g = ValueWithAlpha (col.G, amountColour.G, alpha);
							byte b = ValueWithAlpha (col.B, amountColour.B, alpha);
				
							col.R = r;
							col.G = g;
							col.B = b;
							col.A = alpha;
						}
						
						if (bAlphaGrayscale) {
							// Writes the computed alpha into RGB and shows the pixel opaque.
							col.R = col.G = col.B = col.A;
							col.A = 255;						
						}
					}
					dst [x, y] = col;
				}
			}
		}
		
		byte Min (byte a, byte b)
		{
			if (a<b) return a;
			return b;
		}
		
		double Square (double x)
		{
			return x*x;
		}
		
		double Cube (double x)
		{
			return x * x * x;
		}
		
		/// <summary>
		/// Smallest alpha, as a byte, that lets screenVal be a blend of the target and some value
		/// in 0..255. Above the target it solves toward 255, below it toward 0. Target 0 and screen
		/// 128 give (127.1/255)*255.1, cast to 127. Each branch is entered only when its divisor is
		/// non-zero.
		/// </summary>
		byte MinAlpha (byte screenVal, byte targetVal)
		{
			double alpha = 0;
			if (screenVal > targetVal) {
				alpha = (screenVal - targetVal - 0.9) / (255 - targetVal);
			}
			else if (screenVal < targetVal) {
				alpha = 1 - (screenVal + 0.9)/ targetVal;
			}
			else {
				alpha = 0;
			}
			return (byte) (alpha * 255.1);
		}
		
		byte ValueWithAlpha (byte screenVal, byte targetVal, byte alpha)
		{
			// Alpha 0 would divide by zero, so the channel is returned unchanged.
			if (alpha == 0) return screenVal;
			double alphaScale = alpha / 255.0;
			// Inverts screen = target + alpha*(result - target), then rounds and clamps to 0..255.
			// Screen 128, target 255 and alpha 126 give about -1.5, which clamps to 0.
			double result = (screenVal - targetVal) / alphaScale + targetVal + 0.5;
			if (result < 0) result = 0;
			if (result > 255) result = 255;
			return (byte) (result);
		}

		bool IdenticalColour (ColorBgra c1, ColorBgra c2)
		{
			return (c1.R == c2.R && c1.G == c2.G && c1.B == c2.B);
		}

		/// <summary>
		/// Scales alpha by color distance. A removeFactor of 1 keeps alpha, 0 makes the pixel
		/// opaque, and values between interpolate, as in the formula at the end. Where the
		/// tolerance sits relative to the transition width picks one of three regimes.
		/// </summary>
		void CheckTolerance (ColorBgra c1, ColorBgra c2, double tolerance, double transitionRange, ref byte alpha)
		{
			double transition = transitionRange;
			
			double cdiff = ColourDiff (c1, c2);
			
			double removeFactor = 0;
			// Tolerance narrower than the transition: the fade runs linearly from distance 0 to
			// the tolerance, and anything beyond it turns opaque.
			if (tolerance < transition) {
				if (tolerance == 0) {
					if (!IdenticalColour (c1, c2)) alpha = 255;
					return;
				}
				else if (cdiff > tolerance) {
					alpha = 255;
					return;
				}
				else {
					removeFactor = 1 - cdiff / tolerance;
				}
			}
			else {
				// Tolerance near 1: colors within it keep their alpha, and the fade runs from the
				// tolerance out to distance 1.
				if (tolerance > (1 - transition)) {
					if (cdiff <= tolerance) {
						return;
					}
					else {						
						removeFactor = 1 - ((cdiff - tolerance) / (1 - tolerance));
					}
				}
				else {
					// Alpha is kept below tolerance-transition, made opaque above
					// tolerance+transition, and ramped linearly between. With tolerance 0.512 and
					// transition 0.13, distance 0.512 gives removeFactor 0.5, so alpha 100 becomes
					// 177.
					if (cdiff < (tolerance - transition)) {
						return;
					}
					else if (cdiff > (tolerance + transition)) {
						alpha = 255;
						return;
					}
					else {
						removeFactor = 1 - (cdiff - tolerance + transition) / (transition+transition);					
					}
				}
			}
			alpha = (byte) ((1 - removeFactor * (1 - alpha / 255.0)) * 255.1);
		}
		
		/// <summary>
		/// Weighted RGB distance where red and blue weights depend on the mean red level. Identical
		/// colors give 0 and black against white comes to about 1. A fully transparent color
		/// returns 1.
		/// </summary>
		double ColourDiff (ColorBgra c1, ColorBgra c2)
		{
			if (c1.A == 0 || c2.A == 0) return 1;
			
			//From http://www.compuphase.com/cmetric.htm
			long rmean = ((long)c1.R + (long)c2.R) / 2;
			long r = (long)c1.R - (long)c2.R;
			long g = (long)c1.G - (long)c2.G;
			long b = (long)c1.B - (long)c2.B;
			return Math.Sqrt((((512 + rmean)*r*r)>> 8) + 4*g*g + (((767-rmean)*b*b)>>8)) / 764.84;
		}
    }
}

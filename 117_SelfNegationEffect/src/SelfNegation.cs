/*
 * Implements a Paint.NET color effect that repeatedly multiplies each pixel's red, green and blue
 * by a chosen factor and folds any result above 255 back by subtracting it from a per-channel
 * amount. The result is clamped to a byte, and alpha is kept. Nine properties are declared and
 * labeled in the dialog. OnSetRenderInfo copies the chosen values into fields, then OnRender
 * passes each rectangle to Render, which reads the source surface and writes the destination.
 * PluginSupportInfo supplies the plugin's metadata, mostly from assembly attributes.
 */
#region UICode
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
#endregion

namespace SelfNegationEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Fenletec";
            }
        }

        public string Copyright
        {
            get
            {
                // Indexing [0] needs the assembly to carry an AssemblyCopyrightAttribute; an empty
                // attribute array would throw here.
                return ((System.Reflection.AssemblyCopyrightAttribute)base.GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((System.Reflection.AssemblyProductAttribute)base.GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                // Uses the assembly's own version number, so it follows the build settings rather
                // than any constant.
                return base.GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.gallalio.example");
            }
        }
    }

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="Self-Negation")]
    public class SelfNegationEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Self-Negation";
            }
        }
        
        public static Image StaticIcon
        {
            get 
            { 
            	// Loads an embedded resource named relative to this type's namespace, creating a
            	// new Bitmap on each access.
            	Bitmap bmp = new Bitmap(typeof(SelfNegationEffectPlugin), "self-neg.png");	
            	return bmp;
            }
        }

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
            Amount9
       }
        
        /// <summary>
        /// These defaults match the property defaults below, but OnSetRenderInfo overwrites them
        /// before any rendering.
        /// </summary>
        int Amount1 = 1;
        bool Amount2;
        int Amount3 = 255*2;
        int Amount4 = 255*2;
        int Amount5 = 255*2;
        bool Amount6;
        int Amount7 = 1;
        int Amount8 = 1;
        int Amount9 = 1;
        
        /// <summary>
        /// "Color" names the effects submenu, and Configurable makes the host show the dialog built
        /// below.
        /// </summary>
        public SelfNegationEffectPlugin() : base(StaticName, StaticIcon, "Color", EffectFlags.Configurable)
        {
        }
        
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            
            // Amount1 is the repetition count from 0 to 8; with 0 the multiply-and-fold loop never
            // runs and only the clamp applies.
            props.Add(new Int32Property(PropertyNames.Amount1, 1, 0, 8));
            props.Add(new BooleanProperty(PropertyNames.Amount2, false));
            // The fold amounts range from 0 to 1020, with 510 as the default.
            props.Add(new Int32Property(PropertyNames.Amount3, 255*2, 0, 255*4));
            props.Add(new Int32Property(PropertyNames.Amount4, 255*2, 0, 255*4));
            props.Add(new Int32Property(PropertyNames.Amount5, 255*2, 0, 255*4));
            props.Add(new BooleanProperty(PropertyNames.Amount6, false));
            // The channel factor is this value plus one, so 0 leaves a channel unchanged because a
            // value of 255 or below never exceeds 255.
            props.Add(new Int32Property(PropertyNames.Amount7, 1, 0, 20));
            props.Add(new Int32Property(PropertyNames.Amount8, 1, 0, 20));
            props.Add(new Int32Property(PropertyNames.Amount9, 1, 0, 20));
            
            return new PropertyCollection(props);
        }
        
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
        	ControlInfo configUI = CreateDefaultConfigUI(props);
            
        	configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Repetitions");
        	// Checkboxes get an empty display name, so their Description text serves as the
        	// visible label.
        	configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, string.Empty);
        	configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.Description, "Link Amounts (use red amount)");
        	configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Red Amount");
        	configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Green Amount");
        	configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Blue Amount");
        	configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, string.Empty);
        	configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.Description, "Link Negations (use red negation)");
        	configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "Red Negation");
        	configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Green Negation");
        	configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "Blue Negation");

            return configUI;
        }
        
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            props[ControlInfoPropertyNames.WindowTitle].Value = "Self-Negation v1.1";
        	base.OnCustomizeConfigUIWindowProperties(props);
        }
        
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
        	// Render reads these fields, so every value must be copied here before the base call
        	// starts rendering.
        	Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
        	Amount2 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount2).Value;
        	Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
        	Amount4 = newToken.GetProperty<Int32Property>(PropertyNames.Amount4).Value;
        	Amount5 = newToken.GetProperty<Int32Property>(PropertyNames.Amount5).Value;
        	Amount6 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount6).Value;
        	Amount7 = newToken.GetProperty<Int32Property>(PropertyNames.Amount7).Value;
        	Amount8 = newToken.GetProperty<Int32Property>(PropertyNames.Amount8).Value;
        	Amount9 = newToken.GetProperty<Int32Property>(PropertyNames.Amount9).Value;
			
        	base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }
        
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
        	// A zero-length batch does no work.
        	if (length == 0) return;
        	for (int i = startIndex; i < startIndex + length; ++i)
        	{
        		// Each rectangle is rendered on its own, and each pixel depends only on its own
        		// source value.
        		Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
        	}
        }
        
        private byte Clamp2Byte(int iValue)
        {
        	// For example, -5 gives 0, 300 gives 255 and 128 stays 128.
        	return iValue < 0 ? (byte)0 : (iValue > 255 ? (byte)255 : (byte)iValue);
        }
        
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
        	// When linking is on, the red settings overwrite the green and blue fields before the
        	// pixel loop, so those channels use the red values.
        	if(Amount2) {Amount4 = Amount3; Amount5 = Amount3;}
        	if(Amount6) {Amount8 = Amount7; Amount9 = Amount7;}
        	
			for (int y = rect.Top; y < rect.Bottom; y++)
			{
				for (int x = rect.Left; x < rect.Right; x++)
				{
					ColorBgra color = src[x, y];
					int r = color.R, g = color.G, b = color.B;
					// Example with red 200, negation 1 and amount 510: 200×2=400 is above 255, so
					// r becomes 510−400=110; a second repetition gives 220, which is kept.
					for(int i = 0; i < Amount1; i++)
					{
						r *= (Amount7 + 1);
						if (r > 255)
						{
							// If the amount is smaller than r, the result goes negative. Once
							// negative, a channel can never exceed 255 again, so it ends at 0
							// after clamping.
							r = (Amount3 - r);
						}
						g *= (Amount8 + 1);
						if (g > 255)
						{
							g = (Amount4 - g);
						}
						b *= (Amount9 + 1);
						if (b > 255)
						{
							b = (Amount5 - b);
						}
					}
					// FromBgra takes blue first, so the channels are passed in reverse order, and
					// the source alpha is kept as is.
					color = ColorBgra.FromBgra(
					    Clamp2Byte(b),
					    Clamp2Byte(g),
					    Clamp2Byte(r),
					    color.A
					                           );
					dst[x, y] = color;
				}
			}
        }
    
    }
}

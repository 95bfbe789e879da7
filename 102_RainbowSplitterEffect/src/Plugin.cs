/*
 * Defines a Paint.NET color effect that copies one color channel over another in each pixel, then
 * repaints the pixel's hue from one of two position-based bands. PluginSupportInfo gives the host
 * metadata, most of it read from assembly attributes. The effect class declares nine properties
 * and labels their controls. OnSetRenderInfo copies the chosen values into fields, and the host
 * must call it before OnRender, which hands each rectangle to Render. Render reads only those
 * fields and the source surface, so each output pixel depends only on its own source pixel and
 * coordinates.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace RainbowSplitterEffect
{
	public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Jordan Vale";
            }
        }

        public string Copyright
        {
            get
            {
                // Reads the first AssemblyCopyrightAttribute on this assembly; indexing [0] throws
                // if the assembly declares none, so the attribute must stay in the assembly info.
                return ((AssemblyCopyrightAttribute)(GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0])).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                // Same lookup for AssemblyProductAttribute, which must also be present or the
                // indexer throws.
                return ((AssemblyProductAttribute)(GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0])).Product;
            }
        }

        public Version Version
        {
            get
            {
                // The reported version follows the assembly's own version number.
                return GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.plugin-author.example");
            }
        }
    }

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Rainbow-Splitter")]
	public class RainbowSplitterEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Rainbow-Splitter";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // Loads the embedded resource rs.png, looked up relative to this type's namespace
                // in its assembly; a new Bitmap is built on every access, and the constructor
                // throws if the resource is not embedded.
                return new Bitmap(typeof(RainbowSplitterEffectPlugin), "rs.png");
            }
        }

        /// <summary>
        /// Property identifiers, in the same order as the controls built in
        /// OnCreatePropertyCollection; the labels set in OnCreateConfigUI give their meaning.
        /// </summary>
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
        /// Working copies of the properties, refreshed in OnSetRenderInfo before rendering; the 250
        /// and 50 initializers match the property defaults for the two hue values.
        /// </summary>
        int Amount1;
        int Amount2;
        int Amount3;
        int Amount4 = 250;
        bool Amount5;
        int Amount6;
        int Amount7;
        int Amount8 = 50;
        bool Amount9;

        public RainbowSplitterEffectPlugin()
            : base(StaticName, StaticIcon, "Color", EffectFlags.Configurable)
        {

        }

        /// <summary>
        /// Amount1 picks one of six channel-copy modes (0 to 5). The pan, size and hue values each
        /// range from 0 to 360, and the two booleans choose whether each band runs along x or y.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(new Int32Property(PropertyNames.Amount1, 0, 0, 5));
            props.Add(new Int32Property(PropertyNames.Amount2, 0, 0, 360));
            props.Add(new Int32Property(PropertyNames.Amount3, 0, 0, 360));
            props.Add(new Int32Property(PropertyNames.Amount4, 250, 0, 360));
            props.Add(new BooleanProperty(PropertyNames.Amount5, false));
            props.Add(new Int32Property(PropertyNames.Amount6, 0, 0, 360));
            props.Add(new Int32Property(PropertyNames.Amount7, 0, 0, 360));
            props.Add(new Int32Property(PropertyNames.Amount8, 50, 0, 360));
            props.Add(new BooleanProperty(PropertyNames.Amount9, false));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            // Starts from the default controls and only renames them; for the two checkboxes the
            // display name is blanked and the text goes in Description, which becomes the checkbox
            // caption.
            ControlInfo configUI = PropertyBasedEffect.CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Shift Type");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Dominant Pan");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Dominant Size");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Dominant Hue");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "");    
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.Description, "Dominant is Horizontal");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "Secondary Pan");
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, "Secondary Size");
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Secondary Hue");
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "");    
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.Description, "Secondary is Horizontal");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Values are read by type, so each GetProperty type must match the one created in
            // OnCreatePropertyCollection.
            Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<Int32Property>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount5).Value;
            Amount6 = newToken.GetProperty<Int32Property>(PropertyNames.Amount6).Value;
            Amount7 = newToken.GetProperty<Int32Property>(PropertyNames.Amount7).Value;
            Amount8 = newToken.GetProperty<Int32Property>(PropertyNames.Amount8).Value;
            Amount9 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount9).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "Rainbow-Splitter v1.0";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // An empty slice needs no work; otherwise each rectangle in rois from startIndex for
            // length entries is rendered in turn.
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        void Render(Surface dst, Surface src, Rectangle rect)
        {
            int xpos;
            int ypos;
            int oldx;
            int oldy;

            // Set to zero only to satisfy definite assignment; because Amount1 is limited to 0 to
            // 5, one of the branches below sets both values for every pixel.
            int oldValue0 = 0;
            int oldValue1 = 0;

            ColorBgra pixx;
            
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    pixx = src[x, y];

                    // Each mode overwrites one channel with another, making the two equal;
                    // oldValue0 keeps that shared value and oldValue1 keeps the untouched third
                    // channel. In mode 0, source R=10, G=80, B=200 becomes R=G=80, with
                    // oldValue0=80 and oldValue1=200.
                    if (Amount1 == 0) { pixx.R = src[x, y].G; oldValue0 = pixx.R; oldValue1 = pixx.B; }       
                    if (Amount1 == 1) { pixx.R = src[x, y].B; oldValue0 = pixx.R; oldValue1 = pixx.G; }        
                    if (Amount1 == 2) { pixx.G = src[x, y].R; oldValue0 = pixx.G; oldValue1 = pixx.B; }      
                    if (Amount1 == 3) { pixx.G = src[x, y].B; oldValue0 = pixx.G; oldValue1 = pixx.R; }       
                    if (Amount1 == 4) { pixx.B = src[x, y].R; oldValue0 = pixx.B; oldValue1 = pixx.G; }       
                    if (Amount1 == 5) { pixx.B = src[x, y].G; oldValue0 = pixx.B; oldValue1 = pixx.R; }

                    // The dominant band's coordinate is x when Amount5 is set, otherwise y; the
                    // secondary band uses Amount9 the same way.
                    if (Amount5)
                    {
                        oldx = x;
                    }
                    else  // Amount5 == false
                    {
                        oldx = y;
                    }

                    if (Amount9)
                    {
                        oldy = x;
                    }
                    else // Amount9 == false
                    {
                        oldy = y;
                    }

                    // Pan shifts each band along its chosen axis before folding.
                    xpos = Amount2 + oldx;
                    ypos = Amount6 + oldy;
                              
                    // Folds the position into a triangle wave between 0 and the size, then offsets
                    // it by the dominant hue. With size 100 and hue 250, position 250 gives 250 %
                    // 200 = 50, so hue 300; position 170 stays 170, folds to 200 - 170 = 30, so
                    // hue 280. A size of 0 disables the band and paints the fixed hue.
                    if (Amount3 > 0)
                    {
                        if (xpos > Amount3)
                        {
                            xpos %= (Amount3 * 2);
                            if (xpos > Amount3)
                            {
                                xpos = (Amount3 * 2) - xpos;
                            }
                        }

                        xpos = xpos + Amount4;  
                    }

                    else
                    {
                        xpos = Amount4;
                    }

                    // Same fold for the secondary band, using Amount7 as the size and Amount8 as
                    // the base hue.
                    if (Amount7 > 0)
                    {
                        if (ypos > Amount7)
                        {
                            ypos %= (Amount7 * 2);
                            if (ypos > Amount7)
                            {
                                ypos = (Amount7 * 2) - ypos;
                            }
                        }

                        ypos = ypos + Amount8;  
                    }

                    else
                    {
                        ypos = Amount8;
                    }
                    
                    #region mainx
                    // Pixels whose untouched channel exceeds the copied one take the dominant hue;
                    // in the mode 0 example, 200 > 80 selects this branch. Saturation, value and
                    // the original alpha are kept.
                    if (oldValue1 > oldValue0)
                    {
                        Color c1;
                        c1 = pixx.ToColor();
                        HsvColor hsvc1;
                        hsvc1 = HsvColor.FromColor(c1);
                        int hr;
                        hr = hsvc1.Hue;

                        hr = xpos; // Set hr 

                        // The hue can reach 720 (size 360 plus hue 360), so values above 360 wrap;
                        // for example, 610 becomes 250.
                        if (hr > 360)
                        {
                            hr %= 360;  // Set hr
                        }
                               
                        hsvc1 = new HsvColor(hr, hsvc1.Saturation, hsvc1.Value);

                        pixx = ColorBgra.FromColor(hsvc1.ToColor()).NewAlpha(pixx.A);

                    }  //0<1
                       
                    // Pixels whose untouched channel is lower take the secondary hue instead; when
                    // the two are equal, neither branch runs and the pixel keeps only the channel
                    // copy.
                    if (oldValue1 < oldValue0)
                    {
                        Color c3;
                        c3 = pixx.ToColor();
                        HsvColor hsvc3;
                        hsvc3 = HsvColor.FromColor(c3);
                        int hr;
                        hr = hsvc3.Hue;

                        hr = ypos; // Set hr

                        if (hr > 360)
                        {
                            hr %= 360;  // Set hr
                        }
                               
                        hsvc3 = new HsvColor(hr, hsvc3.Saturation, hsvc3.Value);
                        pixx = ColorBgra.FromColor(hsvc3.ToColor()).NewAlpha(pixx.A);

                    }  //0>1

                    #endregion

                    // Written to the same coordinates in the destination, so the output keeps the
                    // source's geometry.
                    dst[x, y] = pixx;
                }
            }
        }
	}
}

/*
 * Provides a Paint.NET effect that sets chosen color channels of each pixel to zero when the
 * channel is at or below a threshold, or at or above it. OnCreatePropertyCollection defines three
 * settings: which channels, which comparison, and a 0–255 threshold. OnCreateConfigUI puts labels
 * on them. OnSetRenderInfo copies the chosen values into three fields. OnRender then reads those
 * fields for each batch of rectangles, so they must be set before rendering starts. Render reads
 * every source pixel, applies the rule and writes the result to the destination. PluginSupportInfo
 * supplies the plugin's metadata, mostly from assembly attributes.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Drawing = System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using System.Reflection;
using System.ComponentModel;

namespace ColorTrimmingEffect
{
    /// <summary>
    /// Metadata object named in the attribute on the effect class. Its values come from constants
    /// and from attributes of the assembly that contains it.
    /// </summary>
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "SoldeDor";
            }
        }

        public string Copyright
        {
            get
            {
                // Reads the first AssemblyCopyrightAttribute declared on this assembly. The
                // indexing assumes at least one is present.
                return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }
        public string DisplayName
        {
            get
            {
                // The product name comes from the first AssemblyProductAttribute in the same way.
                // Changing the assembly attributes changes this value.
                return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }
        public Version Version
        {
            get
            {
                // Reports the assembly's own version number, so it follows the build settings
                // rather than a constant.
                return GetType().Assembly.GetName().Version;
            }
        }

        /// <summary>
        /// A new Uri is built from a fixed address on every read.
        /// </summary>
        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.getpaint.net/redirect/plugins.html");
            }
        }
    }

    /// <summary>
    /// Links the effect to the metadata class above and gives the display name shown for the
    /// plugin's support information.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "ColorTrimming")]
    public class ColorTrimmingEffectPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// The menu text of the effect, passed to the base constructor.
        /// </summary>
        public static string StaticName
        {
            get
            {
                return "Color Timming";
            }
        }
        
        public static Image StaticIcon
        {
            get
            {
                // Loads an embedded image resource. The name is resolved relative to this type's
                // namespace, and a new Bitmap is created on each read.
                return new Bitmap(typeof(ColorTrimmingEffectPlugin), "colourtrimmerek0.png");
            }
        }

        /// <summary>
        /// Keys for the three settings. The property collection, the UI setup and OnSetRenderInfo
        /// all use these same keys, so renaming one member requires changing all three places.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3
        }

        /// <summary>
        /// Registers the effect under the "Color" submenu. EffectFlags.Configurable makes the host
        /// show a dialog built from the property collection before it renders.
        /// </summary>
        public ColorTrimmingEffectPlugin()
            : base(StaticName, StaticIcon, "Color", EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// Choice list for which channels to trim. The position of each member (0–6) is the number
        /// that Render switches on, so reordering members changes which channels are affected.
        /// </summary>
        public enum Amount1Options
        {
            Amount1Option1,
            Amount1Option2,
            Amount1Option3,
            Amount1Option4,
            Amount1Option5,
            Amount1Option6,
            Amount1Option7
        }

        /// <summary>
        /// Comparison choice. Position 0 means at-or-below and position 1 means at-or-above, as
        /// tested in Render.
        /// </summary>
        public enum Amount2Options
        {
            Amount2Option1,
            Amount2Option2
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount1Options>(PropertyNames.Amount1, Amount1Options.Amount1Option1, false));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount2Options>(PropertyNames.Amount2, Amount2Options.Amount2Option1, false));
            // Threshold with default 0 and range 0–255, the same range as a byte channel. With the
            // default, the first comparison only zeroes channels that are already 0, while the
            // second zeroes every selected channel.
            props.Add(new Int32Property(PropertyNames.Amount3, 0, 0, 255));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            // Replaces the default label with readable text. The enum member names would otherwise
            // be shown.
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Channels to Trim");
            PropertyControlInfo Amount1Control = configUI.FindControlForPropertyName(PropertyNames.Amount1);
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option1, "Red");
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option2, "Green");
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option3, "Blue");
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option4, "Alpha");
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option5, "RGB");
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option6, "RGBA");
            // The seventh choice gets an empty label. Render has no case for its value 6, so
            // selecting it copies every pixel unchanged.
            Amount1Control.SetValueDisplayName(Amount1Options.Amount1Option7, "");

            // Labels the comparison choice and its two entries. The entries follow the order of
            // Amount2Options.
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "LessGreater");
            PropertyControlInfo Amount2Control = configUI.FindControlForPropertyName(PropertyNames.Amount2);
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option1, "All Values Less");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option2, "All Values Greater");

            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Amount");
            return configUI;
        }

        /// <summary>
        /// Render state filled by OnSetRenderInfo: the channel selection index, the comparison
        /// index and the threshold.
        /// </summary>
        byte Amount1;
        byte Amount2; 
        int Amount3;
        
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Converts the enum choice to its position. The clamp keeps the value in byte range,
            // and the positions 0–6 and 0–1 already fit in that range.
            Amount1 = Utility.ClampToByte((int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount1).Value);
            Amount2 = Utility.ClampToByte((int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount2).Value);
            // The threshold needs no conversion because the property already limits it to 0–255.
            Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
            // Lets the base class finish its own setup with the new token after the fields are
            // set.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// The host may call this several times, each with a slice of the rectangle array given by
        /// startIndex and length.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // An empty slice returns at once. The loop below would also do nothing in that case.
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                // Reads the source surface and writes the destination surface, so every comparison
                // uses original pixel values and never results from an earlier pass.
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        void Render(Surface dst, Surface src, Rectangle rect)
        {
            {
                ColorBgra c;

                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    for (int x = rect.Left; x < rect.Right; x++)
                    {
                        // c takes the source pixel. Changes to c reach the output only through the
                        // write to dst at the end of the loop.
                        c = src[x, y];
                        
                        // Amount1 selects the channels. Values 0–3 select red, green, blue and
                        // alpha. Value 4 selects red, green and blue, and value 5 selects all four
                        // channels.
                        switch (Amount1)
                        {
                            case 0:
                                // Amount2 selects the comparison. Both comparisons include the
                                // threshold itself. For example, with a threshold of 128, a red
                                // value of 128 is set to 0 under either choice.
                                switch (Amount2)
                                {
                                    case 0:
                                        // Example: R=100 and threshold 128 gives 100 <= 128, so R
                                        // becomes 0, while R=200 is kept.
                                        if (c.R <= Amount3)
                                            c.R = 0;
                                        break;
                                    
                                    case 1:
                                        if (c.R >= Amount3)
                                            c.R = 0;
                                        break;
                                    }
                                break;

                           case 1:
                                switch (Amount2)
                                {
                                    case 0:
                                        if (c.G <= Amount3)
                                            c.G = 0;
                                        break;
                                    
                                    case 1:
                                        if (c.G >= Amount3)
                                            c.G = 0;
                                        break;
                                    }
                                break;


                            case 2:
                                switch (Amount2)
                                {
                                    case 0:
                                        if (c.B <= Amount3)
                                            c.B = 0;
                                        break;
                                    
                                    case 1:
                                        if (c.B >= Amount3)
                                            c.B = 0;
                                        break;
                                    }
                                break;

                            case 3:
                                switch (Amount2)
                                {
                                    case 0:
                                        // Setting alpha to 0 makes the pixel fully transparent
                                        // while its color channels keep their values.
                                        if (c.A <= Amount3)
                                            c.A = 0;
                                        break;
                                    
                                    case 1:
                                        if (c.A >= Amount3)
                                            c.A = 0;
                                        break;
                                    }
                                break;


                            // The three channels are tested one after another, each against the
                            // same threshold. One pixel can therefore lose some channels and keep
                            // others. For example, with threshold 100 and at-or-below,
                            // (R,G,B)=(50,150,80) becomes (0,150,0).
                            case 4:
                                switch (Amount2)
                                {
                                    case 0:
                                        if (c.R <= Amount3)
                                            c.R = 0;
                                        break;
                                    
                                    case 1:
                                        if (c.R >= Amount3)
                                            c.R = 0;
                                        break;
                                    }
                                
                                // The same test, applied to green after red.
                                switch (Amount2)
                                {
                                    case 0:
                                        if (c.G <= Amount3)
                                            c.G = 0;
                                        break;
                                    
                                    case 1:
                                        if (c.G >= Amount3)
                                            c.G = 0;
                                        break;
                                    }

                                switch (Amount2)
                                {
                                    case 0:
                                        if (c.B <= Amount3)
                                            c.B = 0;
                                        break;
                                    
                                    case 1:
                                        if (c.B >= Amount3)
                                            c.B = 0;
                                        break;
                                    }
                                break;

                            // Like case 4, but alpha is also tested at the end.
                            case 5:
                                switch (Amount2)
                                {
                                    case 0:
                                        if (c.R <= Amount3)
                                            c.R = 0;
                                        break;
                                    
                                    case 1:
                                        if (c.R >= Amount3)
                                            c.R = 0;
                                        break;
                                    }
                                
                                switch (Amount2)
                                {
                                    case 0:
                                        if (c.G <= Amount3)
                                            c.G = 0;
                                        break;
                                    
                                    case 1:
                                        if (c.G >= Amount3)
                                            c.G = 0;
                                        break;
                                    }

                                switch (Amount2)
                                {
                                    case 0:
                                        if (c.B <= Amount3)
                                            c.B = 0;
                                        break;
                                    
                                    case 1:
                                        if (c.B >= Amount3)
                                            c.B = 0;
                                        break;
                                    }

                                // Alpha is compared against the same threshold as the color
                                // channels.
                                switch (Amount2)
                                {
                                    case 0:
                                        if (c.A <= Amount3)
                                            c.A = 0;
                                        break;
                                    
                                    case 1:
                                        if (c.A >= Amount3)
                                            c.A = 0;
                                        break;
                                    }
                                break;
                    }
                        // Every pixel in the rectangle is written, including pixels where no
                        // channel changed, so the destination fully covers the region.
                        dst[x,y] = c;
                    }
                }
            }
        }
    }
}

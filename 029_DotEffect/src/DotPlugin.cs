/*
 * Implements a Paint.NET "Dot" effect that redraws each pixel as either a dark or a light color,
 * choosing at random with odds set by the pixel's brightness, so that tone turns into a stippled
 * dot pattern. The property collection holds two colors, a mode, a bias, a jitter and a seed.
 * OnSetRenderInfo copies them into fields before rendering. OnRender then seeds a per-thread
 * Random from those fields and the first rectangle, and Render walks each pixel of every rectangle
 * it is handed. The Random is shared through a ThreadStatic field, so it must be set in OnRender
 * before Render reads it on the same thread.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;

namespace DotEffect
{
    #region Plugin Support Info

    public class PluginSupportInfo
        : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Alex Morgan";
            }
        }

        public string Copyright
        {
            get
            {
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                // Display name comes from the assembly's product attribute, with the same need for
                // that attribute to be present.
                return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                return this.GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.getpaint.net/redirect/plugins.html");
            }
        }
    }

    #endregion
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Dot")]
    public class DotEffectPlugin : PropertyBasedEffect
    {
        #region Static Properties

        public static string StaticName
        {
            get { return "Dot"; }
        }

        public static Image StaticIcon
        {
            get
            {
                // Loads the icon from a resource embedded in the assembly and scoped to this
                // class's namespace, creating a new Bitmap on each call.
                return new Bitmap(typeof(DotEffectPlugin), "dot icon.png");
            }
        }

        public DotEffectPlugin()
            :base(StaticName, 
            StaticIcon,
            SubmenuNames.Artistic, 
            EffectFlags.Configurable)
        {
            // The tick count is cut to its low 32 bits. Each effect instance therefore gets a
            // different base seed, so the same settings give a different dot pattern in a new
            // instance.
            instanceSeed = (int)(DateTime.Now.Ticks);
        }
        #endregion
        #region UI

        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6,
        }

        public enum Amount3Options
        {
            Amount3Option1,
            Amount3Option2,
            Amount3Option3,
        }

        protected override PaintDotNet.IndirectUI.ControlInfo OnCreateConfigUI(PaintDotNet.PropertySystem.PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            //Color amount 1
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Dark Color");
            configUI.SetPropertyControlType(PropertyNames.Amount1, PaintDotNet.IndirectUI.PropertyControlType.ColorWheel);
            
            //Color amount 2
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Light Color");
            configUI.SetPropertyControlType(PropertyNames.Amount2, PaintDotNet.IndirectUI.PropertyControlType.ColorWheel);
            
            //RenderChoice amount 3
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "");
            // The mode choice is labelled value by value here, because the enum member names would
            // otherwise appear in the list.
            PropertyControlInfo Amount3Control = configUI.FindControlForPropertyName(PropertyNames.Amount3);
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option1, "Use both colors");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option2, "Lighten only");
            Amount3Control.SetValueDisplayName(Amount3Options.Amount3Option3, "Darken only");
            
            //Bias amount 4
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Bias");

            //Jitter amount 5
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Jitter");

            //Seed amount 6 (RandomSeed)
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, String.Empty);
            // An increment button raises the seed by one on each click, which changes randomSeed
            // and so gives a fresh pattern.
            configUI.SetPropertyControlType(PropertyNames.Amount6, PropertyControlType.IncrementButton);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.ButtonText, "Reseed");

            return configUI;
        }

        #endregion

        /// <summary>
        /// randomSeed follows the Reseed property, and instanceSeed is fixed at construction. Both
        /// feed the generator seed in GetRandomNumberGenerator.
        /// </summary>
        int randomSeed, instanceSeed;
    
        #region Properties

        protected override PropertyCollection OnCreatePropertyCollection() 
        {
            System.Collections.Generic.List<Property> props = new System.Collections.Generic.List<Property>();

            //Colors
            props.Add(new Int32Property(PropertyNames.Amount1, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.PrimaryColor.B, EnvironmentParameters.PrimaryColor.G, EnvironmentParameters.PrimaryColor.R, 255)), 0, 0xffffff));
            props.Add(new Int32Property(PropertyNames.Amount2, ColorBgra.ToOpaqueInt32(ColorBgra.FromBgra(EnvironmentParameters.SecondaryColor.B, EnvironmentParameters.SecondaryColor.G, EnvironmentParameters.SecondaryColor.R, 255)), 0, 0xffffff));

            //RenderChoice
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount3Options>(PropertyNames.Amount3, Amount3Options.Amount3Option1, false));
            
            //Bias slider
            props.Add(new Int32Property(PropertyNames.Amount4, 0, -100, 100));

            //Jitter slider
            props.Add(new Int32Property(PropertyNames.Amount5, 0, 0, 100));

            //Seed remains constant during random event sequence. Can be incremented!
            props.Add(new Int32Property(PropertyNames.Amount6, 0, 0, 255));

            return new PropertyCollection(props);
        }

        #endregion

        #region Render variables
        /// <summary>
        /// ThreadStatic gives each render thread its own generator, so threads rendering at the
        /// same time never share one Random.
        /// </summary>
        [ThreadStatic] private static Random RandomNumber;
        private ColorBgra Amount1 = ColorBgra.FromBgr(0,0,0);
        private ColorBgra Amount2 = ColorBgra.FromBgr(255,255,255);
        private byte Amount3 = 0;
        private int Amount4 = 0;
        private int Amount5 = 0;
        private byte Amount6 = 0;
        #endregion

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = ColorBgra.FromOpaqueInt32( ((Int32Property)newToken.GetProperty(PropertyNames.Amount1)).Value);
            Amount2 = ColorBgra.FromOpaqueInt32(((Int32Property)newToken.GetProperty(PropertyNames.Amount2)).Value);
            // The chosen enum is cast to its index: 0 is both colors, 1 is lighten only, 2 is
            // darken only.
            Amount3 = (byte)(int)(((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount3)).Value);
            Amount4 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount4)).Value;
            Amount5 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount5)).Value;
            // The seed property runs from 0 to 255, so the byte cast keeps its value.
            Amount6 = (byte)((Int32Property)newToken.GetProperty(PropertyNames.Amount6)).Value;
            
            randomSeed = Amount6;
            
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(
            PaintDotNet.PropertySystem.PropertyCollection props)
        {
            props[PaintDotNet.IndirectUI.ControlInfoPropertyNames.WindowTitle].Value = "Dot v1.0";
            
            base.OnCustomizeConfigUIWindowProperties(props);
        }


    
    #region Rendering

        protected override void OnRender(Rectangle[] rois, int startIndex, int length) 
        {
           
            // Returning early avoids reading rois[startIndex] in GetRandomNumberGenerator when the
            // batch is empty.
            if (length == 0)
            {
                return;
            }
            
            // One generator is seeded per call and reused across every rectangle in the batch, in
            // order.
            RandomNumber = GetRandomNumberGenerator(rois, startIndex);
            
            for (int section_index = startIndex; section_index < startIndex + length; ++section_index)
            {
                Render(this.DstArgs.Surface, this.SrcArgs.Surface, rois[section_index]);
            }



        }//OnRender()
    
        private Random GetRandomNumberGenerator(Rectangle[] rois, int startIndex)
        {
            //Enable thread safe random number generation
            Rectangle roi = rois[startIndex];
            // Seed mixes the instance seed, the Reseed value shifted into the high bits, and the
            // first rectangle's position. Within one instance, the same settings and the same
            // rectangle batch reproduce the same dots.
            return new Random((instanceSeed ^ (randomSeed<<16)) ^ (roi.X << 8) ^ roi.Y);
        }

        #region Create a thread safe Random() object
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            Random random = RandomNumber; //random number generator, seeded in OnRender
            
            int amount4 = Amount4; 
            int amount5 = Amount5;
            // Random.Next(n) returns 0..n-1, so subtracting amount5 gives an offset from -amount5
            // to +amount5. For example, jitter 3 gives Next(7) minus 3, which is -3 to 3.
            int triangleAmount5 = amount5 * 2 + 1;
            ColorBgra amount1 = Amount1;
            ColorBgra amount2 = Amount2;
            // Lighten only (1) paints only the light color and leaves dark picks as the source
            // pixel. Darken only (2) does the reverse.
            bool drawAmount2 = (Amount3 == 0 || Amount3 == 1);
            bool drawAmount1 = (Amount3 == 0 || Amount3 == 2);

            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    int xx = x;
                    int yy = y;

                    //Apply Jitter
                    if (amount5 > 0)
                    {
                        xx += random.Next(triangleAmount5) - amount5;
                        yy += random.Next(triangleAmount5) - amount5;

                        // The jittered sample point is clamped to the source surface, so edge
                        // pixels reuse the nearest edge sample instead of reading out of range.
                        if (xx < 0)
                        {
                            xx = 0;
                        }
                        else if (xx >= src.Bounds.Width)
                        {
                            xx = src.Bounds.Width - 1;
                        }

                        if (yy < 0)
                        {
                            yy = 0;
                        }
                        else if (yy >= src.Bounds.Height)
                        {
                            yy = src.Bounds.Height - 1;

                        }
                    }

                    //Fake contrast
                    ColorBgra color = src[xx, yy];
                    
                    // r is brightness from 0 to 1. Raising it to a power above 1 lowers it, and a
                    // power below 1 raises it.
                    double r = GetPALGreyLevel(color);

                    // If Bias is negative (-100 < Bias < 0) then we will darken the pixel
                    if (amount4 < 0)
                    {
                        // At bias -100 the exponent is 11. At -10 the exponent is 2, so r = 0.5
                        // becomes 0.25 and the pixel is more likely to get the dark color.
                        r = Math.Pow(r, (1 - amount4 * 0.1));
                    }
                    // If Bias is positive (0 < Bias < 100) then we will brighten the pixel
                    else if (amount4 > 0)
                    {
                        // At bias 50 the exponent is 0.505, so r = 0.5 becomes about 0.705. At
                        // bias 100 the exponent is 0.01, which pushes nearly all r toward 1.
                        r = Math.Pow(r, (1 - amount4 * 0.0099));
                    }
                    
                    //3. Draw a dot
                    if (r < random.NextDouble())
                    {
                        // NextDouble is uniform on 0 to 1, so this branch is taken with
                        // probability 1 - r: dark pixels mostly get the dark color and light
                        // pixels mostly get the light color.
                        dst[x, y] = drawAmount1 ? amount1 : src[xx, yy];
                    }
                    else
                    {
                        dst[x, y] = drawAmount2 ? amount2 : src[xx, yy];
                    }
                }
            }
        }//Render()

        //Calculate a value from 0.0 dark to 1.0 light
        private double GetPALGreyLevel(ColorBgra c)
        {
            // The weights sum to 1, so the result stays within 0 to 1. Pure red gives 0.299 and
            // white gives 1.0. Alpha is ignored.
            return 				    (double)c.R / 255.0 * 0.299 + 
                                    (double)c.G / 255.0 * 0.587 + 
                                    (double)c.B / 255.0 * 0.114;
        }
        private Random GetRandom(Rectangle rect)
        {
            if (threadRandom == null)
            {
                int seed = rect.Left ^ (rect.Top * 2797) ^ (int)DateTime.Now.Ticks; 
                
                threadRandom = new Random(seed);
            }

            return threadRandom;
        }





        [ThreadStatic] private static Random threadRandom;
        #endregion
    }
}
#endregion

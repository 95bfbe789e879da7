/*
 * Paint.NET distort effect that shifts the whole image with wrap-around, so pixels pushed past one
 * edge reappear at the opposite edge. The dialog offers a two-axis position pad, drawn over a copy
 * of the source image, plus two integer fine-tune offsets. OnSetRenderInfo copies these three
 * values into fields, and OnRender hands each assigned rectangle to Render, which turns them into
 * one offset per axis. Each destination pixel is then filled from the source pixel at its own
 * coordinates plus that offset, taken modulo the image size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace SeamlessMoveEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Alex Sample";
            }
        }

        public string Copyright
        {
            get
            {
                return ((System.Reflection.AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((System.Reflection.AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(
                    typeof(System.Reflection.AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                return GetType().Assembly.GetName().Version;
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



    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "SeamlessMove")]
    public  class SeamlessMoveEffectPlugin 
        : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Seamless Move";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(SeamlessMoveEffectPlugin), "seamless move icon.png");
            }
        }

        public SeamlessMoveEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Distort,  EffectFlags.Configurable)
        {
        
        }

        /// <summary>
        /// Amount1 is the position pad, while Amount2 and Amount3 are the X and Y fine-tune values,
        /// matching the labels set in OnCreateConfigUI.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3
        }
       
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Each axis runs from -1 to 1, and Render scales it by half the image size, so a value
            // of 1 shifts the image by half its width or height.
            props.Add(new DoubleVectorProperty(PropertyNames.Amount1,  // name
                                         Pair.Create(0.0, 0.0),  // default
                                         Pair.Create(-1.0, -1.0),  // min
                                         Pair.Create(1.0, 1.0)));   // max
           
            // The fine-tune values are whole pixels from -100 to 100, added on top of the pad's
            // scaled offset.
            props.Add(new Int32Property(PropertyNames.Amount2, 0, -100, 100));

            props.Add(new Int32Property(PropertyNames.Amount3, 0, -100, 100));

          
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            
               
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Position");
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            // The source surface is wrapped as a bitmap and set as the pad's underlay, so the
            // position is picked over the picture itself.
            Surface sur = EnvironmentParameters.SourceSurface;
            
            Bitmap bmp = sur.CreateAliasedBitmap();

            ImageResource ir = ImageResource.FromImage(bmp);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.StaticImageUnderlay, ir);
           
                              
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Fine tune X");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Fine tune Y");
            return configUI;
        }

        /// <summary>
        /// These fields hold render-time copies of the settings; they are written only in
        /// OnSetRenderInfo and read by Render.
        /// </summary>
        Pair<double, double> Amount1 = Pair.Create(0.0,0.0);

        int Amount2 = 0;
        int Amount3 = 0;

        /// <summary>
        /// Copies the token's three values into the fields that Render reads, then lets the base
        /// class do its own setup.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = ((DoubleVectorProperty)newToken.GetProperty(PropertyNames.Amount1)).Value;
            Amount2 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount2)).Value;
            Amount3 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount3)).Value;
            
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {   
            // Set the title of the dialog with this property
            props[ControlInfoPropertyNames.WindowTitle].Value = "Seamless Move v1.0";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Renders the slice of rois from startIndex through startIndex + length - 1, one rectangle
        /// at a time.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {   
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        void Render(Surface dst, Surface src, Rectangle rect)
        {
            int w;
            int h;

           
            int tx;
            int ty;

            int sx;
            int sy;

            int u;
            int v;
            

                  
            Rectangle his = src.Bounds;
            w = his.Width;
            h = src.Bounds.Height;

            // The shift is negated so content moves in the direction of positive settings. For
            // example, with w = 200, First = 0.5 and Amount2 = 0, tx is -50, so destination x = 10
            // reads source x = 160 and the image moves 50 pixels right.
            tx = -(int)(Amount1.First * 0.5 * w) - Amount2;
          
            ty = -(int)(Amount1.Second *   0.5 * h) - Amount3;

            for ( v = rect.Top; v < rect.Bottom; v++)
            {
                for (u = rect.Left; u < rect.Right; u++)
                {

                    unchecked
                    {
                        // C# % keeps the sign of the dividend, so the result lies strictly between
                        // -w and w, and a single addition of w brings a negative remainder into
                        // 0..w-1. For example, (10 - 50) % 200 is -40, which becomes 160.
                        sx = (u + tx) % w;
                        if (sx<0) { sx = sx + w; };

                        sy = (v + ty) % h;
                        if (sy<0) { sy = sy + h; };
                    }
                    // Every pixel in rect is written from a wrapped source position, so the edges
                    // are filled with pixels from the opposite side rather than left empty.
                    dst[u, v] = src[sx, sy];
                }
            }
        }
    }
}

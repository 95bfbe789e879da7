/*
 * Implements a Paint.NET render effect that shifts image content a set distance in a chosen
 * direction and fills the uncovered area with transparent white. Settings go from the property
 * collection into the Amount fields in OnSetRenderInfo; OnRender then passes each region of
 * interest to Render. Render stores the selection bounds in shared min/max fields that
 * GetTransPixel reads for every pixel, so Render must set them before any sampling. When the third
 * setting is on, each sample blends four neighbouring pixels instead of taking the nearest one.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;

namespace OffsetShadowEffect
{
    //common plugin config
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get { return "Alex Example"; }
        }

        public string Copyright
        {
            // Takes the first AssemblyCopyrightAttribute on this assembly; the [0] index throws if
            // the assembly declares none, and DisplayName below depends on
            // AssemblyProductAttribute in the same way.
            get { return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright; }
        }

        public string DisplayName
        {
            get { return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product; }
        }

        public Version Version
        {
            get { return GetType().Assembly.GetName().Version; }
        }

        public Uri WebsiteUri
        {
            get { return new Uri("http://www.getpaint.net/redirect/plugins.html"); }
        }
    }

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="Offset Shadow")]
    public class OffsetShadowEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Offset Shadow";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // Loads an embedded resource whose name is resolved against the namespace of the
                // given type, and builds a new Bitmap on every access.
                return new Bitmap(typeof(OffsetShadowEffectPlugin), "offset shadow icon.png");
            }
        }



        public OffsetShadowEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Render, EffectFlags.Configurable)
        {
        }
        /// <summary>
        /// Amount1 is the shift distance in pixels, Amount2 the angle in degrees and Amount3 the
        /// blend switch; OnSetRenderInfo overwrites all three before rendering.
        /// </summary>
        private int Amount1 = 10;
        private double Amount2 = 45.0;
        private bool Amount3;

        #region UICode
        /// <summary>
        /// These enum members serve as the property keys shared by the collection, the config UI
        /// and the token reads, so a rename must reach all three.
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

            // Depth is limited to 1..100 and angle to -180..180 degrees, which keeps the shift
            // within 100 pixels.
            props.Add(new Int32Property(PropertyNames.Amount1, 10, 1, 100));
            props.Add(new DoubleProperty(PropertyNames.Amount2, 45.0, -180, 180));
            props.Add(new BooleanProperty(PropertyNames.Amount3, false));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Depth");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Angle");
            configUI.SetPropertyControlType(PropertyNames.Amount2, PropertyControlType.AngleChooser);
            // The display name is left empty, so the checkbox shows only its description.
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName,string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.Description, "High Quality Mode");
            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Each cast must match the property type created in OnCreatePropertyCollection, or it
            // throws.
            Amount1 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount1)).Value;
            Amount2 = ((DoubleProperty)newToken.GetProperty(PropertyNames.Amount2)).Value;
            Amount3 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount3)).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        //custom render window
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "Offset Shadow";

            base.OnCustomizeConfigUIWindowProperties(props);
        }
        #endregion

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // An empty batch returns at once; otherwise rois[startIndex] to
            // rois[startIndex+length-1] are rendered in order.
            if (length == 0) return;
            for (int i = startIndex; i < (startIndex + length); ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Selection bounds written by Render and read by GetTransPixel; maxX and maxY come from
        /// Right and Bottom, so they lie one past the last pixel.
        /// </summary>
        private int minX;
        private int maxX;
        private int minY;
        private int maxY;

        private byte Clamp2Byte(int iValue)
        {
            if (iValue < 0) return 0;
            if (iValue > 255) return 255;
            return (byte)iValue;
        }
        /// <summary>
        /// Math.Round rounds halves to the even value, so 127.5 gives 128 and 128.5 also gives 128.
        /// </summary>
        private byte Clamp2Byte(double dValue)
        {
            if (dValue < 0) return 0;
            if (dValue > 255) return 255;
            return (byte)Math.Round(dValue);
        }

        private ColorBgra GetTransPixel(Surface src, int x, int y, int depth, double angle)
        {
            // For depth 10 and 45 degrees, dX is about -7.07 and dY about +7.07, so each output
            // pixel reads from down-left and the content appears to move up and right.
            double dX = -depth*Math.Cos(angle);
            double dY = depth*Math.Sin(angle);
            // The one-pixel margin inside the selection bounds keeps the ±1 neighbour reads below
            // inside that rectangle; samples that fall outside it become transparent white.
            if ((x+dX > maxX-1) || (x+dX < minX+1) || (y+dY > maxY-1) || (y+dY < minY+1))
                return ColorBgra.FromBgra(255, 255, 255, 0);
            // Rounds to the nearest pixel with halves going up: -7.07 gives -7 and 7.07 gives 7.
            int iX = (int)Math.Floor(dX+0.5);
            int iY = (int)Math.Floor(dY+0.5);
            
            ColorBgra cPixel = src[x+iX, y+iY];
            if (!Amount3)
            {
                return cPixel;
            }
            else
            {
                ColorBgra cP00=cPixel, cP01, cP10, cP11; 
                double dFractZ00=0, dFractZ01; 
                // The neighbour column lies on the side the fraction points to, and dFractZ00 is
                // the nearest column's weight; for dX-iX = -0.07 the neighbour is iX-1 and the
                // weight is 0.93.
                if ((dX-iX)>0)
                {
                    cP01 = src[x+iX+1, y+iY];
                    dFractZ00 = (1 - (dX-iX)); 
                    if ((dY-iY)>0)
                    {
                        cP10 = src[x+iX, y+iY+1];
                        dFractZ01 = (1 - (dY-iY));
                        cP11 = src[x+iX+1, y+iY+1];
                    }
                    else
                    {
                        cP10 = src[x+iX, y+iY-1];
                        dFractZ01 = (1 + (dY-iY));
                        cP11 = src[x+iX+1, y+iY-1];
                    }
                }
                else
                {
                    cP01 = src[x+iX-1, y+iY];
                    dFractZ00 = (1 + (dX-iX));
                    if ((dY-iY)>0)
                    {
                        cP10 = src[x+iX, y+iY+1];
                        dFractZ01 = (1 - (dY-iY));
                        cP11 = src[x+iX-1, y+iY+1];
                    }
                    else
                    {
                        cP10 = src[x+iX, y+iY-1];
                        dFractZ01 = (1 + (dY-iY));
                        cP11 = src[x+iX-1, y+iY-1];
                    }
                }
                // The four weights add up to 1; with 0.93 for both axes they are about 0.865,
                // 0.065, 0.065 and 0.005 for the nearest, column, row and diagonal pixels.
                byte iB = Clamp2Byte(
                    (dFractZ00*dFractZ01*cP00.B) +
                    ((1-dFractZ00)*dFractZ01*cP01.B) +
                    (dFractZ00*(1-dFractZ01)*cP10.B) +
                    ((1-dFractZ00)*(1-dFractZ01)*cP11.B));
                byte iG = Clamp2Byte(
                    (dFractZ00*dFractZ01*cP00.G) +
                    ((1-dFractZ00)*dFractZ01*cP01.G) +
                    (dFractZ00*(1-dFractZ01)*cP10.G) +
                    ((1-dFractZ00)*(1-dFractZ01)*cP11.G));
                byte iR = Clamp2Byte(
                    (dFractZ00*dFractZ01*cP00.R) +
                    ((1-dFractZ00)*dFractZ01*cP01.R) +
                    (dFractZ00*(1-dFractZ01)*cP10.R) +
                    ((1-dFractZ00)*(1-dFractZ01)*cP11.R));
                byte iA = Clamp2Byte(
                    (dFractZ00*dFractZ01*cP00.A) +
                    ((1-dFractZ00)*dFractZ01*cP01.A) +
                    (dFractZ00*(1-dFractZ01)*cP10.A) +
                    ((1-dFractZ00)*(1-dFractZ01)*cP11.A));
                return ColorBgra.FromBgra(iB, iG, iR, iA);
            }
        }
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            //get the selection bounds
            Rectangle rAOI = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            // The bounds are read again for every rectangle, and each call writes the same values
            // into the shared fields.
            minX = rAOI.Left;
            maxX = rAOI.Right;
            minY = rAOI.Top;
            maxY = rAOI.Bottom;

            // Converts degrees to radians, so 45 becomes about 0.785 and -180 becomes -π.
            double dAngle = (2*Math.PI)*(Amount2/360);

            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    // Every destination pixel is taken only from src, so results do not depend on
                    // the order in which rectangles are rendered.
                    dst[x,y] = GetTransPixel(src, x, y, Amount1, dAngle);
                }
            }
        }        
    }
}

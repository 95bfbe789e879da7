using System;
using System.Drawing;
using System.Collections.Generic;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;

namespace AverageSelectionColorEffect
{   
    // support information
    // used by the PluginSupportInfo attribute of AverageSelectionColorEffectPlugin
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "VALTAZO";
            }
        }

        public string Copyright
        {
            get
            {
                // Takes the first entry of the attribute array, so the assembly must carry an
                // AssemblyCopyrightAttribute.
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                // Likewise requires an AssemblyProductAttribute on the assembly.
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


    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "AverageSelectionColor")]
    public class AverageSelectionColorEffectPlugin
        : PropertyBasedEffect
    {
        // unique name for plugin
        public static string StaticName
        {
            get
            {
                return "Average Color of Selection";
            }
        }


        // icon for plugin
        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(AverageSelectionColorEffectPlugin), "ACofS.png");
            }
        }


        /// <summary>
        /// Guards the one-time averaging; it is only read and cleared under averageLock.
        /// </summary>
        private bool firstTime = true;
        /// <summary>
        /// Keeps its initial value if the selection turns out to contain no pixels.
        /// </summary>
        private ColorBgra averageColor = new ColorBgra();
        /// <summary>
        /// Serializes the first-call averaging so no render call proceeds before averageColor is
        /// set.
        /// </summary>
        private readonly object averageLock = new object();


        public AverageSelectionColorEffectPlugin()
            : base(AverageSelectionColorEffectPlugin.StaticName, AverageSelectionColorEffectPlugin.StaticIcon, null, EffectFlags.None)
        {
        }



        /// <summary>
        /// An empty property list means the effect has no user settings.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> pgs = new List<Property>();

            return new PropertyCollection(pgs);
        }



        // take rois and render to dest. surface
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;

            for (int ri = startIndex; ri < startIndex + length; ++ri)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[ri]);
            }
        }




        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            PdnRegion selectedRegion = EnvironmentParameters.GetSelection(src.Bounds);
            Rectangle regionBoundsInclusive = selectedRegion.GetBoundsInt();

            // The first caller to enter computes the sums; any caller waiting here sees firstTime
            // already false and skips straight to filling its rectangle.
            lock (averageLock)
            if (firstTime)
            {
                firstTime = false; // only done once


                ulong rsum = 0;
                ulong gsum = 0;

                ulong bsum = 0;

                uint numOfPxlsSelected = 0;

                ColorBgra colPxl;
                
                // Scans the selection's bounding box with Bottom and Right exclusive, counting
                // only the pixels the region actually contains.
                for (int i1 = regionBoundsInclusive.Top; i1 < regionBoundsInclusive.Bottom; ++i1)
                {
                    for (int i2 = regionBoundsInclusive.Left; i2 < regionBoundsInclusive.Right; ++i2)
                    {
                        if (selectedRegion.IsVisible(i2, i1))
                        {
                            colPxl = src[i2, i1];

                            bsum += colPxl.B;
                            gsum += colPxl.G;
                            rsum += colPxl.R;

                            ++numOfPxlsSelected;                            
                        }
                    }
                }


                // With zero selected pixels the division is skipped, avoiding a divide by zero.
                if (numOfPxlsSelected > 0)
                {
                    // Adding 0.5 before the byte cast rounds to the nearest value: B values 10, 20
                    // and 31 give bsum 61, and 61/3 + 0.5 = 20.83, which becomes 20.
                    double recipNumOfPxlsSelected = (1.0 / numOfPxlsSelected);
                    averageColor = ColorBgra.FromBgr(
                        (byte)(recipNumOfPxlsSelected * bsum + 0.5), // (a + b + c + d) / n = (1.0 / n) * (a + b + c + d)

                        (byte)(recipNumOfPxlsSelected * gsum + 0.5),

                        (byte)(recipNumOfPxlsSelected * rsum + 0.5));
                }
            }

            // Writes only inside rect, so each call covers just its own part of the destination.
            for (int yi = rect.Top; yi < rect.Bottom; ++yi)
            {
                for (int xi = rect.Left; xi < rect.Right; ++xi)
                {
                    // A local copy of averageColor takes each pixel's alpha, so each pixel keeps
                    // its own transparency from src.
                    ColorBgra pixelColor = averageColor;
                    pixelColor.A = src[xi, yi].A;
                    dst[xi, yi] = pixelColor;
                }
            }
        }
    }
}

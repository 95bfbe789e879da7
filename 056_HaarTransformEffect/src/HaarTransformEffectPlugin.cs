/*
 * Computes one level of a 2D Haar transform as a Paint.NET effect. Each 2x2 source block becomes
 * an average pixel in the top-left quadrant and three difference pixels in the other quadrants.
 * The difference pixels are shifted so that zero maps near mid-gray. OnRender passes each
 * requested rectangle to Render, which rebuilds every block whose output rows touch that
 * rectangle.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace HaarTransformEffect
{
	public class PluginSupportInfo : IPluginSupportInfo
	{
		public string Author
		{
			get
			{
				return "Plugin Author <author@example.com>";
			}
		}

		public string Copyright 
		{
			get 
			{
				return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
			}
		}

		public string DisplayName
		{
			get
			{
				return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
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

	[PluginSupportInfo(typeof(PluginSupportInfo), DisplayName="HaarTransform")]
	public class HaarTransformEffectPlugin
    : PropertyBasedEffect
	{
		public static string StaticName
		{
			get
			{
				return "Haar Transform";
			}
		}

		public static Image StaticIcon
		{
			get
			{
                return null;
			}
		}

        public HaarTransformEffectPlugin()
            : base(StaticName, StaticIcon, "Fun", EffectFlags.None)
		{
		}

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            // The list stays empty, so the effect has no user-adjustable settings.
            List<Property> props = new List<Property>();

            return new PropertyCollection(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
		{
			if (length == 0)
				return;

			// Handles only the slice rois[startIndex .. startIndex+length-1] given to this call.
			for(int i = startIndex; i < startIndex + length; ++i)
			{
				Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
			}
		}
		void Render(Surface dst, Surface src, Rectangle rect)
		{
			Rectangle bBox = src.Bounds;
			int width = bBox.Right - bBox.Left;
			int height = bBox.Bottom - bBox.Top;
			ColorBgra A = new ColorBgra(), B = new ColorBgra(), C = new ColorBgra(), D = new ColorBgra(),
				avg = new ColorBgra(), bcpx = new ColorBgra(), bcpy = new ColorBgra(), bcpd = new ColorBgra();
			// Only rows in the top half are output rows, because each one reads source rows 2y and
			// 2y+1. A row is processed when it or its lower-half partner lies in rect.
			for (int y = bBox.Top; y < (bBox.Top + bBox.Bottom) / 2; ++y)
			{
				// The partner row is y plus half the height. For example, with height 10, row 2 is
				// paired with row 7.
				if (!(y >= rect.Top && y < rect.Bottom) && !(y + height / 2 >= rect.Top && y + height / 2 < rect.Bottom))
					continue;
				for (int x = bBox.Left; x < (bBox.Left + bBox.Right) / 2; ++x)
				{
					// A and B are the top pair of the block and C and D are the bottom pair.
					A = src[2 * x, 2 * y];
					B = src[2 * x + 1, 2 * y];
					C = src[2 * x, 2 * y + 1];
					D = src[2 * x + 1, 2 * y + 1];
					// The sum is at most 1020, so dividing by 4 keeps each channel within 0..255.
					avg.B = unchecked((byte)((A.B + B.B + C.B + D.B) / 4));
					avg.G = unchecked((byte)((A.G + B.G + C.G + D.G) / 4));
					avg.R = unchecked((byte)((A.R + B.R + C.R + D.R) / 4));
					avg.A = 0xff;
					// Left minus right gives -510..510. Adding 510.5 and dividing by 4 gives
					// 0.125..255.125, which truncates to 0..255. Equal pixels give 127.
					bcpx.B = unchecked((byte)((A.B - B.B + C.B - D.B + 0xff * 2 + 0.5) / 4d));
					bcpx.G = unchecked((byte)((A.G - B.G + C.G - D.G + 0xff * 2 + 0.5) / 4d));
					bcpx.R = unchecked((byte)((A.R - B.R + C.R - D.R + 0xff * 2 + 0.5) / 4d));
					bcpx.A = 0xff;
					// Top row minus bottom row, with the same offset.
					bcpy.B = unchecked((byte)((A.B + B.B - C.B - D.B + 0xff * 2 + 0.5) / 4d));
					bcpy.G = unchecked((byte)((A.G + B.G - C.G - D.G + 0xff * 2 + 0.5) / 4d));
					bcpy.R = unchecked((byte)((A.R + B.R - C.R - D.R + 0xff * 2 + 0.5) / 4d));
					bcpy.A = 0xff;
					// Diagonal difference, with the same offset.
					bcpd.B = unchecked((byte)((A.B - B.B - C.B + D.B + 0xff * 2 + 0.5) / 4d));
					bcpd.G = unchecked((byte)((A.G - B.G - C.G + D.G + 0xff * 2 + 0.5) / 4d));
					bcpd.R = unchecked((byte)((A.R - B.R - C.R + D.R + 0xff * 2 + 0.5) / 4d));
					bcpd.A = 0xff;
					// Quadrants hold the average, then the horizontal, vertical and diagonal
					// details, all with opaque alpha.
					dst[x, y] = avg;
					dst[x + width / 2, y] = bcpx;
					dst[x, y + height / 2] = bcpy;
					dst[x + width / 2, y + height / 2] = bcpd;
				}
			}
		}
	}
}

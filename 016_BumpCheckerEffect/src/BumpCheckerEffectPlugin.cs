/*
 * Marks sharp blue-channel edges as a Paint.NET effect. Each pixel's blue value is compared with
 * its right and lower neighbours, and where either difference exceeds 127 the pixel is written to
 * the destination with red set to 255 and green to 0. OnRender hands each region of interest to
 * Render. Render walks the rows with four source and four destination pointers covering a 2×2
 * block, and treats the selection's last column and last row as special cases.
 */
using System;
using System.Collections.Generic;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using System.Drawing;

namespace BumpCheckerEffect
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "BumpChecker")]
    public class BumpCheckerEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName {
            get {
                return "BumpChecker";
            }
		}

        public static Image StaticIcon {
            get {
                return new Bitmap(typeof(BumpCheckerEffectPlugin), "BChkr.png");
            }
		}

        public BumpCheckerEffectPlugin()
            : base(BumpCheckerEffectPlugin.StaticName, BumpCheckerEffectPlugin.StaticIcon,"`The Normal Tools", EffectFlags.None)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            // Empty collection, so the effect has no user-set parameters.
            List<Property> props = new List<Property>();

            return new PropertyCollection(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0) return;
            // Renders only the slice of rois from startIndex through startIndex+length-1 given to
            // this call.
            for (int i = startIndex; i < (startIndex + length); ++i)
            {
                this.Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

		private unsafe void Render(Surface dst, Surface src, Rectangle rect)
		{
			// The selection bounds limit the scan so that neighbour reads at x+1 and y+1 stay
			// inside it.
			Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
			// Stops one row short of the selection bottom because each row also reads row y+1.
			for (int y = rect.Top; y < Math.Min(rect.Bottom, selection.Bottom - 1); y++) {
				// Pointers suffixed 1, 2 and 3 address the right (x+1,y), lower (x,y+1) and
				// lower-right (x+1,y+1) neighbours; the increments below move the 1 and 3 pointers
				// one column right.
				ColorBgra* srcPtr = src.GetPointAddressUnchecked(rect.Left, y);
				ColorBgra* srcPtr1 = src.GetPointAddressUnchecked(rect.Left, y);
				ColorBgra* srcPtr2 = src.GetPointAddressUnchecked(rect.Left, y+1);
				ColorBgra* srcPtr3 = src.GetPointAddressUnchecked(rect.Left, y+1);
				ColorBgra* dstPtr  = dst.GetPointAddressUnchecked(rect.Left, y);
				ColorBgra* dstPtr1 = dst.GetPointAddressUnchecked(rect.Left, y);
				ColorBgra* dstPtr2 = dst.GetPointAddressUnchecked(rect.Left, y + 1);
				ColorBgra* dstPtr3 = dst.GetPointAddressUnchecked(rect.Left, y + 1);
				srcPtr1++;
				srcPtr3++;
				dstPtr1++;
				dstPtr3++;
				for (int x = rect.Left; x < Math.Min(rect.Right, selection.Right); x++) {
					double diff;
					byte left, bottm;
					// On the second-to-last selection column, setting x to rect.Right ends the
					// loop after this pass, so the last column is handled through RightPxl
					// instead. Example: with selection.Right 100, x 98 sets left and x 99 is never
					// visited.
					if (x == (selection.Right -2)) {left = 1;x = rect.Right;} else{left=0;}
					if(y == (selection.Bottom -2)){bottm=1;}else {bottm=0;}

					ColorBgra thisPxl = *srcPtr;
					ColorBgra RightPxl = *srcPtr1;
					ColorBgra BottmPxl = *srcPtr2;
					ColorBgra lstRightPxl = *srcPtr3;

					diff = thisPxl.B - RightPxl.B;
					double diff1 = thisPxl.B-BottmPxl.B;
					byte change;
					// Example: blue 200 beside 50 gives 150, above 127, so the pixel is marked;
					// 200 beside 100 gives 100 and it is not.
					if (Math.Abs(diff) > 127){change = 1;}
					else if(Math.Abs(diff1)>127) {change =1;}
					else {change =0;}
					// This step writes only marked pixels; unmarked ones leave the destination as
					// it was.
					if(change==1){
						thisPxl.R = 255; thisPxl.G=0;
						*dstPtr=thisPxl;
					}
					// On the second-to-last row, the last row is written here through the
					// lower-right pixel, since that row is never scanned itself.
					if (bottm==1){
						if(left ==1){
							diff = lstRightPxl.B-BottmPxl.B;
							diff1 = lstRightPxl.B-RightPxl.B;
							if (Math.Abs(diff) > 127){change = 1;}
							else if(Math.Abs(diff1)>127) {change =1;}
							else {change =0;}
							if(change==1){
								lstRightPxl.R = 255; lstRightPxl.G=0;
							}
						}
						*dstPtr3 = lstRightPxl;
					}
					else if (left==1){
						// Last column: the right pixel is checked against its left and lower
						// neighbours.
						diff = RightPxl.B-thisPxl.B;
						diff1 = RightPxl.B-lstRightPxl.B;
						if (Math.Abs(diff) > 127){change = 1;}
						else if(Math.Abs(diff1)>127) {change =1;}
						else {change =0;}
						if(change==1){
							RightPxl.R = 255; RightPxl.G=0;
						}
						*dstPtr1=RightPxl;
					}
					else if (bottm==1){
						diff = BottmPxl.B -lstRightPxl.B;
						diff1 = BottmPxl.B-thisPxl.B;
						if (Math.Abs(diff) > 127){change = 1;}
						else if(Math.Abs(diff1)>127) {change =1;}
						else {change =0;}
						if(change==1){
							BottmPxl.R = 255; BottmPxl.G=0;
						}
						*dstPtr2 = BottmPxl;
					}
					// All eight pointers advance together to keep the 2×2 block aligned with x.
					srcPtr++;
					srcPtr1++;
					srcPtr2++;
					srcPtr3++;
					dstPtr++;
					dstPtr1++;
					dstPtr2++;
					dstPtr3++;
				}
			}
        }
    }
}

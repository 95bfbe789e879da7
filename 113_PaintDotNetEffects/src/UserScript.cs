/*
 * Turns the image into a grid of square cells, each painted as three vertical stripes showing only
 * the red, green and blue of one sampled source pixel, like a magnified screen. The host calls the
 * public Render with the slider value and a slice of rectangles. That value sets a field read by
 * the private Render, which draws each rectangle cell by cell from src into dst. The dialog
 * supplies the slider whose value becomes the cell size.
 */
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;

namespace PaintDotNet.Effects
{
    public partial class UserScript : Effect
    {
        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            AmountEffectConfigToken amt = (AmountEffectConfigToken)parameters;
            // Must be set before drawing, since the private Render reads Amount1 to get the cell
            // size.
            Amount1 = amt.Amount;
            // Only the rectangles from startIndex through startIndex + length - 1 are drawn in
            // this call.
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(dstArgs.Surface, srcArgs.Surface, rois[i]);
            }
        }

        public override EffectConfigDialog CreateConfigDialog()
        {
            AmountEffectConfigDialog dialog = new AmountEffectConfigDialog();           
            dialog.Text = "ScreenPixel";
            // A slider range of 1 to 33 gives cells of 3 to 99 pixels, always a multiple of three,
            // so the three stripes have equal widths and fill the cell.
            dialog.SliderMinimum = 1;
            dialog.SliderMaximum = 33;
            dialog.SliderInitialValue = 1;
            dialog.SliderLabel = "Size: use with Pixelate x3";

            return dialog;
        }

        void Render(Surface dst, Surface src, Rectangle rect)
        {
            // For example, Amount1 = 2 gives size 6: columns 0–1 are red, 2–3 green and 4–5 blue,
            // each 6 rows tall.
            int size = Amount1 * 3;
            int i, j, di, dj;
            ColorBgra color;

            // Blocks start at multiples of size from the image origin, so the grid lines up with
            // the pixelate blocks whatever the rectangle's position.
            for (int y = rect.Top - rect.Top % size; y < rect.Bottom; y += size) {
                for (int x = rect.Left - rect.Left % size; x < rect.Right; x += size) {
                    // The whole cell uses its top-left source pixel, which may lie above or left
                    // of rect when the grid start comes before it. Alpha is kept in all three
                    // stripes.
                    color = src[x, y];
                    color.G = 0; // mask green
                    color.B = 0; // mask blue
                    for (i = 0; i < size; ++i) {
                        for (j = 0; j < size/3; ++j) {
                            di = x + j;
                            dj = y + i;
                            // Clips blocks that overrun any edge of the rectangle.
                            if ((di >= rect.Left) && (di < rect.Right) && (dj >= rect.Top) && (dj < rect.Bottom)) {
                                dst[di,dj] = color;
                            }
                        }
                    }
                    color.G = src[x, y].G; // copying green
                    color.R = 0; // mask red
                    for (i = 0; i < size; ++i) {
                        for (j = size/3; j < 2*(size/3); ++j) {
                            di = x + j;
                            dj = y + i;
                            if ((di >= rect.Left) && (di < rect.Right) && (dj >= rect.Top) && (dj < rect.Bottom)) {
                                dst[di,dj] = color;
                            }
                        }
                    }
                    color.B = src[x, y].B; // copying blue
                    color.G = 0; // mask green
                    for (i = 0; i < size; ++i) {
                        for (j = 2*(size/3); j < size; ++j) {
                            di = x + j;
                            dj = y + i;
                            if ((di >= rect.Left) && (di < rect.Right) && (dj >= rect.Top) && (dj < rect.Bottom)) {
                                dst[di,dj] = color;
                            }
                        }
                    }
                }
            }
        }
    }
}

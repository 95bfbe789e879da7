/*
 * Implements a configurable Paint.NET photo effect that sharpens each requested rectangle. The
 * host gets a dialog from CreateConfigDialog and then calls Render with a token holding Strength.
 * Render copies each of the first three colour channels of a rectangle, plus a border, into a
 * float plane and passes it to Sharp. It then writes back rounded, clamped results over a copy of
 * the source colour. Sharp pushes each pixel away from the mean of each opposite neighbour pair,
 * damps pairs whose two sides differ unevenly, and limits the result to a widened range of its
 * plus-shaped neighbourhood.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using PaintDotNet;
using System.Windows.Forms;
using PaintDotNet.Effects;

namespace SmartSharpen {
	public class SmartSharpen : Effect {
		#region Static members

		public static string StaticName {
			get {
				return "Smart Sharpen";
			}
		}

		public static System.Drawing.Bitmap StaticIcon {
			get {
				return null;
			}
		}

		public static string StaticSubMenuName {
			get {
				return SubmenuNames.Photo;
			}
		}
		#endregion

		public SmartSharpen()
			: base(StaticName, StaticIcon, StaticSubMenuName, EffectFlags.Configurable) {
		}

		public override EffectConfigDialog CreateConfigDialog() {
			return new SmartSharpenConfigDialog();
		}

		/// <summary>
		/// Sharpens blue, green and red of each rectangle as planes of 0..255 levels through Sharp;
		/// alpha is kept.
		/// </summary>
		public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length) {
			// The token must be an EffectPluginConfigToken, or this cast throws.
			float strength = ((EffectPluginConfigToken)parameters).Strength;
			Surface src = srcArgs.Surface;
			Surface dst = dstArgs.Surface;
			for (int i = startIndex; i < startIndex + length; i++) {
				Rectangle rect = rois[i];
				// The planes take one more pixel on each side where the image has one, since Sharp
				// reads the 3x3 neighbourhood and leaves its outer ring unwritten.
				Rectangle area = Rectangle.Inflate(rect, 1, 1);
				area.Intersect(src.Bounds);
				float[][,] planes = new float[3][,];
				for (int c = 0; c < 3; c++) {
					// Planes are indexed [x, y] relative to area's corner, matching the column
					// pointers Sharp takes.
					float[,] plane = new float[area.Width, area.Height];
					for (int y = area.Top; y < area.Bottom; y++) {
						for (int x = area.Left; x < area.Right; x++) {
							plane[x - area.Left, y - area.Top] = src[x, y][c];
						}
					}
					planes[c] = Sharp(plane, strength);
				}
				for (int y = rect.Top; y < rect.Bottom; y++) {
					for (int x = rect.Left; x < rect.Right; x++) {
						ColorBgra color = src[x, y];
						// Because area starts one column and row earlier inside the image, a
						// rectangle's first pixel there maps to px or py = 1.
						int px = x - area.Left, py = y - area.Top;
						// Pixels on the image's edge have no whole neighbourhood and keep their colour.
						if (px > 0 && py > 0 && px < area.Width - 1 && py < area.Height - 1) {
							for (int c = 0; c < 3; c++) {
								// The 0.5 offset makes the conversion to a byte round to nearest.
								color[c] = Utility.ClampToByte(planes[c][px, py] + 0.5f);
							}
						}
						dst[x, y] = color;
					}
				}
			}
		}

		/// <summary>
		/// Returns a new plane of the same size whose outer ring stays 0 because both loops skip
		/// the first and last index. Planes narrower than 3 come back all zero, and callers must
		/// ignore that ring.
		/// </summary>
		unsafe private float[,] Sharp(float[,] src, float strength) {
			int width = src.GetLength(0);
			int height = src.GetLength(1);

			float[,] dst = new float[width, height];

			for (int x = 1; x < width - 1; x++) {
				// Rectangular arrays keep the last index contiguous, so s0, s1 and s2 point at
				// columns x-1, x and x+1, [y] walks down each column, and d is the output column.
				fixed(float *s0=&src[x-1,0],s1=&src[x,0],s2=&src[x+1,0],d=&dst[x,0]){
				for (int y = 1; y < height - 1; y++) {

					float C = s1[y];
					float TL = s0[y - 1];
					float T = s0[y];
					float TR = s0[y + 1];
					float L = s1[y - 1];
					float R = s1[y + 1];
					float BL = s2[y - 1];
					float B = s2[y];
					float BR = s2[y + 1];

					float MIN = (float)(Math.Min(Math.Abs(s0[y] - C), Math.Min(Math.Abs(s1[y - 1] - C), Math.Min(Math.Abs(s1[y] - C), Math.Min(Math.Abs(s1[y + 1] - C), Math.Abs(s2[y] - C)))))); // Minimum difference
					float MAX = (float)(Math.Max(Math.Abs(s0[y] - C), Math.Max(Math.Abs(s1[y - 1] - C), Math.Max(Math.Abs(s1[y] - C), Math.Max(Math.Abs(s1[y + 1] - C), Math.Abs(s2[y] - C)))))); // Maximum difference
					// Each D pair holds the smaller and larger difference from C of one opposite
					// pair, plus 1. The divisor Dmax - Dmin + 1 is 1 when both sides differ
					// equally and grows when only one does. For example, C=100, TL=80 and BR=100
					// give D15=1 and D16=21, so the first diagonal term adds
					// (100-90)/21*16*strength.
					float D15 = (float)(Math.Min(Math.Abs(s0[y - 1] - C), Math.Abs(s2[y + 1] - C)) + 1); // Diagonal 1
					float D16 = (float)(Math.Max(Math.Abs(s0[y - 1] - C), Math.Abs(s2[y + 1] - C)) + 1);
					float D26 = (float)(Math.Min(Math.Abs(s2[y - 1] - C), Math.Abs(s0[y + 1] - C)) + 1); // Diagonal 2
					float D25 = (float)(Math.Max(Math.Abs(s2[y - 1] - C), Math.Abs(s0[y + 1] - C)) + 1);
					float D35 = (float)(Math.Min(Math.Abs(s0[y] - C), Math.Abs(s2[y] - C)) + 1); // Vertical
					float D36 = (float)(Math.Max(Math.Abs(s0[y] - C), Math.Abs(s2[y] - C)) + 1);
					float D45 = (float)(Math.Min(Math.Abs(s1[y - 1] - C), Math.Abs(s1[y + 1] - C)) + 1); // Horizontal
					float D46 = (float)(Math.Max(Math.Abs(s1[y - 1] - C), Math.Abs(s1[y + 1] - C)) + 1);

					float O = C;
					// For positive strength this equals strength.
					float filter_strength = (float)(5.0 * strength > 0 ? (float)Math.Pow((double)strength, 1.0) : 0.0 / (float)(Math.Sqrt(MAX) + 1.0) + 1.0 / (float)(Math.Sqrt(MAX) + 1.0));

					O += ((C - (TL + BR) / 2f) / (D16 - D15 + 1)) * 16f * filter_strength;
					O += ((C - (TR + BL) / 2f) / (D25 - D26 + 1)) * 16f * filter_strength;
					O += ((C - (T + B) / 2f) / (D36 - D35 + 1)) * 16f * filter_strength;
					O += ((C - (L + R) / 2f) / (D46 - D45 + 1)) * 16f * filter_strength;

					// vMin and vMax span the centre and its four direct neighbours, not the
					// diagonals.
					float vMin = (float)(Math.Min(s0[y], Math.Min(s1[y - 1], Math.Min(s1[y], Math.Min(s1[y + 1], s2[y])))));
					float vMax = (float)(Math.Max(s0[y], Math.Max(s1[y - 1], Math.Max(s1[y], Math.Max(s1[y + 1], s2[y])))));
					// The allowed overshoot grows with the square of the range: a range of 10
					// gives 0.2, and ranges above about 12.2 hit the 0.3 cap.
					float clip_gap = 0.002f * (float)Math.Pow((double)(vMax - vMin), 2.0);
					if (clip_gap > 0.3) {
						clip_gap = 0.3f;
					}
					// Dividing the minimum and multiplying the maximum widens the limits in
					// proportion to the values, so near 0 the lower limit barely moves.
					vMin = vMin / (1f + clip_gap);
					vMax = vMax * (1f + clip_gap);
					if (O < vMin) {
						O = vMin;
					}
					if (O > vMax) {
						O = vMax;
					}

					d[y] = O;
				}
				}
			}

			return dst;
		}
	}
}

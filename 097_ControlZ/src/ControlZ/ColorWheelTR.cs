/*
 * Keeps one colour and its hue, saturation and brightness in step across four inputs: mouse drags
 * on the painted wheel, drags on the brightness bar, three spinners, and the colorval setter. Each
 * input path writes hue, sat and bri, rebuilds color through FromHsv, then refreshes the other
 * views and repaints. The ignore flag stops SyncSpinners from looping back into
 * AllCtrl_ValueChanged. ValueChanged fires on every setter call and spinner change, but for the
 * mouse only on release.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlZ {
	/// <summary>
	/// A colour picker: a hue/saturation wheel, a brightness bar, a swatch of the colour and three
	/// spinners for hue (0..360), saturation and brightness (0..100). The alpha of the colour last
	/// assigned is kept.
	/// </summary>
	public class ColorWheelTR : UserControl {

		Color color = Color.Red;
		/// <summary>
		/// Hue is in degrees from 0 to 360, and saturation and brightness run from 0 to 1. They are
		/// kept beside color so that dragging brightness to black keeps the picked hue, which ToHsv
		/// would reset to 0.
		/// </summary>
		double hue, sat = 1, bri = 1;
		bool dragWheel, dragBar;
		/// <summary>
		/// True only while SyncSpinners writes the spinners, so their change handler does not feed
		/// the rounded values back into the colour.
		/// </summary>
		bool ignore;
		/// <summary>
		/// Built once by the static initializer and shared by every instance.
		/// </summary>
		static Bitmap wheel = MakeWheel();

		public ColorWheelTR() {
			InitializeComponent();
		}

		public Color colorval {
			get { return color; }
			set {
				color = value;
				ToHsv(color , out hue , out sat , out bri);
				SyncSpinners();
				OnValueChanged();
				Refresh();
			}
		}

		public delegate void ValueChangedEventHandler(object sender , Color e);

		public event ValueChangedEventHandler ValueChanged;

		protected void OnValueChanged() {
			if(ValueChanged != null) {
				ValueChanged(this , color);
			}
		}

		/// <summary>
		/// The wheel at full brightness: hue is the angle (0 to the right, counter-clockwise) and
		/// saturation the distance from the centre, 48 pixels at the rim.
		/// </summary>
		private static Bitmap MakeWheel() {
			Bitmap bmp = new Bitmap(100 , 100);
			for(int y = 0; y < 100; y++) {
				for(int x = 0; x < 100; x++) {
					double h, s;
					if(WheelPoint(x , y , out h , out s) <= 48) {
						bmp.SetPixel(x , y , FromHsv(255 , h , s , 1));
					}
				}
			}
			return bmp;
		}

		/// <summary>Hue and saturation under a point of the wheel; returns its distance from the centre.</summary>
		private static double WheelPoint(int x , int y , out double h , out double s) {
			double dx = x - 50, dy = 50 - y;
			double dist = Math.Sqrt(dx * dx + dy * dy);
			// The y axis is flipped (dy = 50 - y), so angles run counter-clockwise on screen. For
			// example, the point (50, 2) gives dx 0, dy 48, h 90 and s 1.
			h = Math.Atan2(dy , dx) * 180 / Math.PI;
			h = h < 0 ? h + 360 : h;
			// Saturation is clamped at 1, so presses outside the 48-pixel rim but within
			// OnMouseDown's 50-pixel reach pick the rim colour.
			s = Math.Min(dist / 48 , 1);
			return dist;
		}

		private static Color FromHsv(int alpha , double h , double s , double v) {
			double c = v * s;
			// hp from 0 up to 6 selects the sector, that is, which two channels get c and x. For
			// example, h 120, s 1, v 1 gives c 1, hp 2, x = 1 * (1 - |0 - 1|) = 0, and the g = c,
			// b = x branch yields (0, 255, 0).
			double hp = (h % 360) / 60;
			double x = c * (1 - Math.Abs(hp % 2 - 1));
			double r = 0, g = 0, b = 0;
			if(hp < 1) { r = c; g = x; } else if(hp < 2) { r = x; g = c; } else if(hp < 3) { g = c; b = x; }
			else if(hp < 4) { g = x; b = c; } else if(hp < 5) { r = x; b = c; } else { r = c; b = x; }
			double m = v - c;
			return Color.FromArgb(alpha , (int)Math.Round((r + m) * 255) , (int)Math.Round((g + m) * 255) , (int)Math.Round((b + m) * 255));
		}

		private static void ToHsv(Color c , out double h , out double s , out double v) {
			int max = Math.Max(c.R , Math.Max(c.G , c.B)), min = Math.Min(c.R , Math.Min(c.G , c.B));
			double d = max - min;
			v = max / 255d;
			s = max == 0 ? 0 : d / max;
			// The hue comes from whichever channel is largest. For example, (255, 128, 0) gives
			// max 255, min 0, d 255, h = 60 * 128 / 255 ≈ 30.1, s 1 and v 1. A grey gives d 0 and
			// therefore h 0.
			h = d == 0 ? 0 : max == c.R ? 60 * ((c.G - c.B) / d) : max == c.G ? 60 * ((c.B - c.R) / d + 2) : 60 * ((c.R - c.G) / d + 4);
			h = h < 0 ? h + 360 : h;
		}

		/// <summary>Sets the colour from the picked hue, saturation and brightness, keeping its alpha.</summary>
		private void PickHsv(double h , double s , double v) {
			hue = h;
			sat = s;
			bri = v;
			color = FromHsv(color.A , hue , sat , bri);
		}

		private void SyncSpinners() {
			ignore = true;
			// The spinners show rounded whole units, while hue, sat and bri keep their exact
			// doubles.
			hueCtrl.Value = (decimal)Math.Round(hue);
			satCtrl.Value = (decimal)Math.Round(sat * 100);
			briCtrl.Value = (decimal)Math.Round(bri * 100);
			ignore = false;
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			double h, s;
			// A press within 50 pixels of the wheel centre starts a wheel drag. Otherwise, x from
			// 104 to 121 starts a bar drag. The press is then handled as a first move, so a plain
			// click picks too.
			dragWheel = WheelPoint(e.X , e.Y , out h , out s) <= 50;
			dragBar = !dragWheel && e.X >= 104 && e.X < 122;
			OnMouseMove(e);
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			if(dragWheel) {
				double h, s;
				WheelPoint(e.X , e.Y , out h , out s);
				PickHsv(h , s , bri);
			} else if(dragBar) {
				// Bar y 4 maps to brightness 1 and y 96 to 0, clamped at both ends. For example, y
				// 50 gives (96 - 50) / 92 = 0.5.
				PickHsv(hue , sat , Math.Max(0 , Math.Min(1 , (96 - e.Y) / 92d)));
			} else {
				return;
			}
			SyncSpinners();
			Refresh();
		}

		/// <summary>Listeners are told on release; while dragging only the control and its spinners follow.</summary>
		protected override void OnMouseUp(MouseEventArgs e) {
			bool picked = dragWheel || dragBar;
			dragWheel = dragBar = false;
			if(picked) {
				OnValueChanged();
			}
			base.OnMouseUp(e);
		}

		private void AllCtrl_ValueChanged(object sender , EventArgs e) {
			if(ignore) {
				return;
			}
			// Spinner values are whole numbers, so saturation and brightness come back in steps of
			// 0.01.
			PickHsv((double)hueCtrl.Value , (double)satCtrl.Value / 100 , (double)briCtrl.Value / 100);
			Refresh();
			OnValueChanged();
		}

		protected override void OnPaint(PaintEventArgs e) {
			Graphics g = e.Graphics;
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			g.DrawImage(wheel , 0 , 0 , 100 , 100);
			double a = hue * Math.PI / 180;
			// This inverts WheelPoint: the marker sits at angle hue and radius sat * 48 from (50,
			// 50).
			float mx = (float)(50 + Math.Cos(a) * sat * 48), my = (float)(50 - Math.Sin(a) * sat * 48);
			g.DrawEllipse(Pens.Black , mx - 4 , my - 4 , 8 , 8);
			g.DrawEllipse(Pens.White , mx - 3 , my - 3 , 6 , 6);
			// The brightness bar runs from the full colour at the top to black at the bottom.
			Rectangle bar = new Rectangle(104 , 4 , 18 , 92);
			using(System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(bar , FromHsv(255 , hue , sat , 1) , Color.Black , 90f)) {
				g.FillRectangle(brush , bar);
			}
			g.DrawRectangle(Pens.Gray , bar);
			// This inverts the bar mapping of OnMouseMove. For example, bri 0.5 puts the arrow at
			// y 50.
			int by = (int)(96 - bri * 92);
			g.FillPolygon(Brushes.Black , new Point[] { new Point(123 , by) , new Point(129 , by - 4) , new Point(129 , by + 4) });
			using(SolidBrush swatch = new SolidBrush(color)) {
				g.FillRectangle(swatch , 136 , 4 , 60 , 92);
			}
			g.DrawRectangle(Pens.Gray , 136 , 4 , 60 , 92);
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components;
		private NumericUpDown hueCtrl;
		private NumericUpDown satCtrl;
		private NumericUpDown briCtrl;

		private NumericUpDown Spinner(string name , string caption , int max , int y) {
			Label label = new Label();
			label.Location = new Point(206 , y + 3);
			label.Size = new Size(22 , 16);
			label.Text = caption;
			NumericUpDown spin = new NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(spin)).BeginInit();
			spin.Location = new Point(230 , y);
			spin.Maximum = max;
			spin.Name = name;
			spin.Size = new Size(60 , 20);
			spin.TabStop = false;
			spin.ValueChanged += new EventHandler(this.AllCtrl_ValueChanged);
			((System.ComponentModel.ISupportInitialize)(spin)).EndInit();
			this.Controls.Add(label);
			this.Controls.Add(spin);
			return spin;
		}

		/// <summary>
		/// The spinners stand right of the swatch, and the fixed 298 by 100 size fits the layout
		/// OnPaint draws. The closing SyncSpinners shows the initial red as 0, 100 and 100.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			this.hueCtrl = Spinner("hueCtrl" , "H" , 360 , 7);
			this.satCtrl = Spinner("satCtrl" , "S" , 100 , 41);
			this.briCtrl = Spinner("briCtrl" , "V" , 100 , 75);
			this.DoubleBuffered = true;
			this.MaximumSize = new System.Drawing.Size(298 , 100);
			this.MinimumSize = new System.Drawing.Size(298 , 100);
			this.Name = "ColorWheelTR";
			this.Size = new System.Drawing.Size(298 , 100);
			this.ResumeLayout(false);
			SyncSpinners();
		}
	}
}

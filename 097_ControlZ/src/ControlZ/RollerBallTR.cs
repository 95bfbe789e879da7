/*
 * A fixed 170x100 control for picking three angles: tilt (0..90), rotation and ring (both
 * -180..180). The user can drag on the drawn 100x100 ball or type into three NumericUpDown boxes.
 * The fields tilt, rotate and ring hold the state. Property setters, the panel1 mouse handlers and
 * AllCtrl_ValueChanged all write these fields, sync the boxes and call Refresh. The ignore flag
 * suppresses the boxes' own change events while code writes them. OnPaint redraws the ball into
 * bmp from the fields on every paint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace ControlZ {
	public class RollerBallTR : UserControl {

		/// <summary>
		/// Band colours for DrawGraphics. The loop reads only indexes 1 through 7, so the widest
		/// outer band is dark gray and the narrowest inner band is white.
		/// </summary>
		private Color[] CArray = {
				Color.Red , Color.DimGray , Color.Gray , Color.DarkGray , Color.Silver , Color.LightGray , Color.WhiteSmoke, Color.White
			};

		Point curpoint;
		bool startflag;
		/// <summary>
		/// Angles in degrees. ring holds the angle as drawn, which is the negation of the public
		/// Ring value and of ringCtrl.
		/// </summary>
		float tilt, rotate, ring;
		/// <summary>
		/// Set on mouse down when the press lands outside radius 40, so the drag moves the ring
		/// marker instead of the ball.
		/// </summary>
		bool ringtrue;
		Bitmap bmp = new Bitmap(100 , 100);
		/// <summary>
		/// Raised while code writes the spin boxes, so AllCtrl_ValueChanged does not read them back
		/// and raise ValueChanged a second time.
		/// </summary>
		bool ignore;

		public RollerBallTR() {
			InitializeComponent();
		}

		public float Tilt {
			get { return tilt; }
			set {
				tilt = value;
				// Clamped, not wrapped: 120 becomes 90 and -5 becomes 0.
				tilt = (tilt > 90) ? 90 : (tilt < 0) ? 0 : tilt;
				ignore = true;
				tiltCtrl.Value = (int)tilt;
				ignore = false;
				OnValueChanged();
				Refresh();
			}
		}

		public float Rotation {
			get { return rotate; }
			set {
				rotate = value;
				// Wraps by a single 360 step to fit spinCtrl's range, so 270 becomes -90 and -200
				// becomes 160.
				rotate = (rotate > 180) ? rotate - 360 : (rotate < -180) ? rotate + 360 : rotate;
				ignore = true;
				spinCtrl.Value = (int)rotate;
				ignore = false;
				OnValueChanged();
				Refresh();
			}
		}

		public float Ring {
			get { return -ring; }
			set {
				// Stored negated so the marker turns opposite to the public value; the getter
				// negates it back.
				ring = -value;
				ring = (ring > 180) ? ring - 360 : (ring < -180) ? ring + 360 : ring;
				ignore = true;
				ringCtrl.Value = -(int)ring;
				ignore = false;
				OnValueChanged();
				Refresh();
			}
		}

		public delegate void ValueChangedEventHandler(object sender);
		private ValueChangedEventHandler h;

		public event ValueChangedEventHandler ValueChanged {
			add {
				ValueChangedEventHandler x = this.h , y;
				do {
					y = x;
					ValueChangedEventHandler z = (ValueChangedEventHandler)Delegate.Combine(y , value);
					// Lock-free add: builds the new chain from the snapshot y and swaps it in only
					// if h still equals y. Otherwise x holds the newer chain and the loop retries.
					x = System.Threading.Interlocked.CompareExchange(ref h , z , y);
				} while(x != y);
			}
			remove {
				ValueChangedEventHandler x = this.h , y;
				do {
					y = x;
					ValueChangedEventHandler z = (ValueChangedEventHandler)Delegate.Remove(y , value);
					x = System.Threading.Interlocked.CompareExchange(ref h , z , y);
				} while(x != y);
			}
		}

		/// <summary>
		/// Called by every setter, by box edits and on mouse release, but not on mouse move, so a
		/// drag reports one change when released.
		/// </summary>
		protected void OnValueChanged() {
			if(h != null) {
				h(this);
			}
		}

		/// <summary>
		/// Renders the ball into bmp: a black disc, seven stacked ellipse bands turned by rotate+90
		/// and squashed by tilt, a white rim, and the ring marker at angle ring.
		/// </summary>
		private void DrawGraphics() {
			float dx = tilt - 90;
			float cx = rotate + 90;
			float rx = ring;
			using(Graphics g = Graphics.FromImage(bmp)) {
				g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				g.ResetTransform();
				g.FillRectangle(new SolidBrush(BackColor) , 0 , 0 , 100 , 100);
				g.FillEllipse(new SolidBrush(Color.Black) , 10 , 10 , 80 , 80);
				g.TranslateTransform(50 , 50);
				g.RotateTransform(cx);
				for(float j = 1; j < 8; j++) {
					float i;
					float rad = j * 10 / 180 * (float)Math.PI;
					i = (float)Math.Cos(rad) * 40;
					float x1 = -i;
					float x2 = i;
					// Band j's vertical extent comes from the sines of 10j plus and minus dx
					// degrees. At tilt 90, dx is 0, both edges match and each band is one pixel
					// tall.
					rad = (j * 10 + dx) / 180 * (float)Math.PI;
					float y1 = -(float)Math.Sin(rad) * 40;
					rad = (j * 10 - dx) / 180 * (float)Math.PI;
					float y2 = -(float)Math.Sin(rad) * 40;
					g.FillEllipse(new SolidBrush(CArray[(int)j]) , (int)x1 , (int)y1 , (int)x2 - (int)x1 , (int)y2 - (int)y1 + 1);
				}
				g.ResetTransform();
				// A 10-pixel pen on a 90-pixel circle covers radii 40 to 50, the same zone that
				// panel1_MouseDown treats as the ring.
				g.DrawEllipse(new Pen(Color.White , 10) , 5 , 5 , 90 , 90);
				g.TranslateTransform(50 , 50);
				g.RotateTransform(rx);
				g.DrawLine(new Pen(Color.Gray , 5) , 40 , 0 , 49 , 0);
			}
		}

		private void panel1_MouseDown(object sender , MouseEventArgs e) {
			startflag = true;
			Point p = e.Location;
			// Example: a press at (95,50) is 45 pixels from the centre, which is above 40, so the
			// drag moves the ring.
			float dist = (float)Math.Sqrt((p.Y - 50) * (p.Y - 50) + (p.X - 50) * (p.X - 50));
			ringtrue = dist > 40;
			Refresh();
		}

		private void panel1_MouseUp(object sender , MouseEventArgs e) {
			startflag = false;
			ringtrue = false;
			Refresh();
			OnValueChanged();
		}

		private void panel1_MouseMove(object sender , MouseEventArgs e) {
			if(!startflag) { return; }
			curpoint = e.Location;
			// Pointer angle around (50,50) in degrees; screen Y grows downward.
			float th = (float)Math.Atan2(curpoint.Y -50 , curpoint.X -50) * 180 / (float)Math.PI;
			th = (th > 180) ? th - 360 : (th < -180) ? th + 360 : th;
			if(ringtrue) {
				ring = th;
			} else {
				double px = curpoint.X - 50;
				double py = curpoint.Y - 50;
				// Distance maps to tilt at 90 per 50 pixels and is smoothed 3:1 with the old
				// value. From tilt 0, a pointer 40 pixels out gives tilt0 72 and a new tilt of 18.
				float tilt0 = (float)Math.Sqrt(px * px + py * py) * 90 / 50;
				tilt = tilt * 0.75f + tilt0 * 0.25f;
				tilt = (tilt > 90) ? 90 : (tilt < 0) ? 0 : tilt;
				rotate = th;
			}
			// ignore stays up until after Refresh, so these three box writes do not trigger
			// AllCtrl_ValueChanged.
			ignore = true;
			tiltCtrl.Value = (int)tilt;
			spinCtrl.Value = (int)((rotate > 180) ? rotate - 360 : (rotate < -180) ? rotate + 360 : rotate);
			ringCtrl.Value = -(int)((ring > 180) ? ring - 360 : (ring < -180) ? ring + 360 : ring);
			Refresh();
			ignore = false;
		}

		/// <summary>
		/// Any edit reads all three boxes back into the fields; ring is negated to its drawing
		/// sense.
		/// </summary>
		private void AllCtrl_ValueChanged(object sender , EventArgs e) {
			if(ignore) {
				return;
			}
			tilt = (float)tiltCtrl.Value;
			rotate = (float)spinCtrl.Value;
			ring = -(float)ringCtrl.Value;
			Refresh();
			OnValueChanged();
		}

		/// <summary>
		/// Only the strip at x 100 to 170 is cleared, because OnPaint covers 0..100 with bmp.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e) {
			e.Graphics.FillRectangle(new SolidBrush(this.BackColor) , 100 , 0 , 70 , 100);
		}

		protected override void OnPaint(PaintEventArgs e) {
			DrawGraphics();
			e.Graphics.DrawImage(bmp , 0 , 0);
		}
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components;
		private Panel panel1;

		private NumericUpDown spinCtrl;
		private NumericUpDown ringCtrl;
		private NumericUpDown tiltCtrl;


		/// <summary>
		/// Must run before any property setter, because the setters write the spin boxes. panel1 is
		/// a transparent 100x100 overlay on the ball that receives the mouse events. spinCtrl and
		/// ringCtrl range over -180..180 and tiltCtrl over 0..90.
		/// </summary>
		private void InitializeComponent() {
			this.panel1 = new System.Windows.Forms.Panel();
			this.spinCtrl = new System.Windows.Forms.NumericUpDown();
			this.ringCtrl = new System.Windows.Forms.NumericUpDown();
			this.tiltCtrl = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.spinCtrl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ringCtrl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tiltCtrl)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Transparent;
			this.panel1.Location = new System.Drawing.Point(0 , 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(100 , 100);
			this.panel1.TabIndex = 0;
			this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDown);
			this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseMove);
			this.panel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseUp);
			//
			//spinCtrl
			//
			this.spinCtrl.Location = new System.Drawing.Point(110 , 41);
			this.spinCtrl.Maximum = new decimal(new Int32[] {
            180,
            0,
            0,
            0});
			this.spinCtrl.Minimum = new decimal(new Int32[] {
            180,
            0,
            0,
            -2147483648});
			this.spinCtrl.Name = "spinCtrl";
			this.spinCtrl.Size = new System.Drawing.Size(49 , 20);
			this.spinCtrl.TabIndex = 33;
			this.spinCtrl.TabStop = false;
			this.spinCtrl.Tag = "0";
			this.spinCtrl.ValueChanged += new System.EventHandler(this.AllCtrl_ValueChanged);
			// 
			// ringCtrl
			// 
			this.ringCtrl.Location = new System.Drawing.Point(110 , 7);
			this.ringCtrl.Maximum = new decimal(new Int32[] {
            180,
            0,
            0,
            0});
			this.ringCtrl.Minimum = new decimal(new Int32[] {
            180,
            0,
            0,
            -2147483648});
			this.ringCtrl.Name = "ringCtrl";
			this.ringCtrl.Size = new System.Drawing.Size(49 , 20);
			this.ringCtrl.TabIndex = 34;
			this.ringCtrl.TabStop = false;
			this.ringCtrl.Tag = "0";
			this.ringCtrl.ValueChanged += new System.EventHandler(this.AllCtrl_ValueChanged);
			// 
			// tiltCtrl
			// 
			this.tiltCtrl.Location = new System.Drawing.Point(110 , 75);
			this.tiltCtrl.Maximum = new decimal(new Int32[] {
            90,
            0,
            0,
            0});
			this.tiltCtrl.Name = "tiltCtrl";
			this.tiltCtrl.Size = new System.Drawing.Size(49 , 20);
			this.tiltCtrl.TabIndex = 35;
			this.tiltCtrl.TabStop = false;
			this.tiltCtrl.Tag = "0";
			this.tiltCtrl.ValueChanged += new System.EventHandler(this.AllCtrl_ValueChanged);
			// 
			// RollerBallTR
			// 
			this.Controls.Add(this.tiltCtrl);
			this.Controls.Add(this.spinCtrl);
			this.Controls.Add(this.ringCtrl);
			this.Controls.Add(this.panel1);
			this.DoubleBuffered = true;
			this.MaximumSize = new System.Drawing.Size(170 , 100);
			this.MinimumSize = new System.Drawing.Size(170 , 100);
			this.Name = "RollerBallTR";
			this.Size = new System.Drawing.Size(170 , 100);
			((System.ComponentModel.ISupportInitialize)(this.spinCtrl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ringCtrl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tiltCtrl)).EndInit();
			this.ResumeLayout(false);
		}
	}
}

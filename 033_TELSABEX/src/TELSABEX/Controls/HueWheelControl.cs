/*
 * A Windows Forms control that shows a color wheel and lets the user pick a hue range and a
 * saturation range on it. The constructor builds the wheel bitmap once and shows it in a docked,
 * stretched picture box. Mouse handlers turn the pointer position into hue angles or saturation
 * radii and raise the matching change events. The paint handler draws the chosen range on top of
 * the wheel. Saturation changes work only when AllowSaturationChanges is true.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace TELSABEX.Controls
{
    public class HueWheelControl : UserControl
    {
        public delegate void AngleChangeDelegate(float paramValue);
        public delegate void SaturationChangeDelegate(double newSaturation);
        public event AngleChangeDelegate LowerAngleChanged;
        public event AngleChangeDelegate UpperAngleChanged;
        public event SaturationChangeDelegate LowerSaturationChanged;
        public event SaturationChangeDelegate UpperSaturationChanged;

        public HueWheelControl()
        {
            InitializeComponent();
            // The defaults give a hue range from 330 to 30 degrees that wraps through 0, with the
            // full saturation range from 0 to 1.
            m_lowerHue = 330.0f;
            m_upperHue = 30.0f;
            m_lowerSat = 0.0;
            m_upperSat = 1.0;

            LowerAngleChanged = null;
            UpperAngleChanged = null;

            // The bitmap is built once at 200 by 200, and the stretching picture box scales it to
            // the control's size.
            pbWheel.Image = GenerateHueWheelImage(200, 200);
        }

        /// <summary>
        /// Shift-drag saturation edits are ignored until this is set to true, because the backing
        /// field starts out false.
        /// </summary>
        public bool AllowSaturationChanges
        {
            get { return m_canChangeSats;  }
            set { m_canChangeSats = value; }
        }

        /// <summary>
        /// Each pixel's hue is its counterclockwise angle from the center in degrees, and its
        /// saturation is its distance from the center divided by the radius, with value fixed at 1.
        /// For example, in a 200 by 200 image, pixel (150,100) has the vector (50,0), which gives
        /// hue 0 and saturation 0.5.
        /// </summary>
        protected unsafe Bitmap GenerateHueWheelImage(int w, int h)
        {
            // The image must be square, because the radius is w/2 for both axes and each row's
            // start is found by multiplying by h.
            if (w != h)
                throw new ArgumentException();

            Bitmap output = new Bitmap(w, h, PixelFormat.Format32bppArgb);

            Rectangle bmpRect = new Rectangle(0, 0, w, h);
            BitmapData bmpData = output.LockBits(bmpRect, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);

            unsafe
            {
                uint* ptr = (uint*)bmpData.Scan0.ToPointer();
                for (int j = 0; j < h; j++)
                {
                    uint* ptrLine = &ptr[j * h];
                    for (int i = 0; i < w; i++)
                    {
                        // a vector from the center of the wheel.
                        Vector2D vec = new Vector2D(i - w / 2.0f, h / 2.0f - j);
                        // if the vector falls within the wheel, perform calculations
                        if (vec.Length < w / 2.0f)
                        {
                            *ptrLine = EOColorspaceConverter.HSVtoRGB(vec.GetCCWAngle() * 180.0 / Math.PI, vec.Length / (w / 2.0f), 1.0, 0xFF000000u);
                        }
                        else
                        {
                            // else just return transparent
                            *ptrLine = 0U;
                        }
                        ptrLine++;
                    }                    
                }
            }

            output.UnlockBits(bmpData);

            return output;
        }

        public float LowerAngle
        {
            get
            {
                return m_lowerHue;
            }

            set
            {
                // The repaint happens before the event is raised, and the value is stored as
                // given, without wrapping or range checks.
                m_lowerHue = value;
                this.Refresh();

                if (LowerAngleChanged != null)
                    LowerAngleChanged(m_lowerHue);
            }
        }

        public double LowerSaturation
        {
            get
            {
                return m_lowerSat;
            }
        }

        private void pbWheel_MouseDown(object sender, MouseEventArgs e)
        {
            // Sending a press through the move handler makes a single click take effect at once,
            // not only a drag.
            pbWheel_MouseMove(sender, e);
        }

        /// <summary>
        /// A move with no mouse button held falls through every branch and changes nothing. Shift
        /// alone selects the saturation mode; any other modifier combination edits hue.
        /// </summary>
        private void pbWheel_MouseMove(object sender, MouseEventArgs e)
        {
            float w = this.Width;
            float h = this.Height;

            Vector2D mousePos = new Vector2D((float)e.X, (float)e.Y);
            Vector2D hotSpot = new Vector2D(e.X - w / 2.0f, h / 2.0f - e.Y);

            if (Control.ModifierKeys == Keys.Shift)
            {
                // sat can't change? End.
                if (!m_canChangeSats)
                    return;

                // changes saturation.
                Vector2D centerPt = new Vector2D((float)w / 2.0f, (float)h / 2.0f);
                // Saturation is the pointer's distance from the center divided by half the width.
                // For example, with a width of 200 and the pointer at (150,100), this gives 50/100
                // = 0.5. Values beyond the rim are clamped to 1.
                double newSat = (mousePos - centerPt).Length / (this.Width / 2);

                if (newSat > 1.0f)
                    newSat = 1.0f;
                else if (newSat < 0)
                    newSat = 0.0f;

                if (e.Button == MouseButtons.Left)
                {
                    // The left button sets the lower saturation and pushes the upper one up when
                    // it is passed, so lower never exceeds upper.
                    m_lowerSat = newSat;
                    if (newSat > m_upperSat)
                    {
                        m_upperSat = newSat;
                        if (UpperSaturationChanged != null)
                            UpperSaturationChanged(newSat);
                    }
                    this.Refresh();

                    if (LowerSaturationChanged != null)
                        LowerSaturationChanged(newSat);
                }
                else if (e.Button == MouseButtons.Right)
                {
                    // The right button sets the upper saturation and pulls the lower one down when
                    // it is passed, keeping the same order.
                    m_upperSat = newSat;
                    if (newSat < m_lowerSat)
                    {
                        m_lowerSat = newSat;
                        if (LowerSaturationChanged != null)
                            LowerSaturationChanged(newSat);
                    }
                    this.Refresh();

                    if (UpperSaturationChanged != null)
                        UpperSaturationChanged(newSat);
                }

            }
            else
            {
                if (e.Button == MouseButtons.Left)
                {
                    // The left button sets the lower hue and the right button sets the upper one.
                    // Each is the counterclockwise angle of the pointer from the center, converted
                    // to degrees.
                    m_lowerHue = (float)(180.0 * hotSpot.GetCCWAngle() / System.Math.PI);
                    this.Refresh();

                    if (LowerAngleChanged != null)
                        LowerAngleChanged(m_lowerHue);
                }
                else if (e.Button == MouseButtons.Right)
                {
                    m_upperHue = (float)(180.0 * hotSpot.GetCCWAngle() / System.Math.PI);
                    this.Refresh();

                    if (UpperAngleChanged != null)
                        UpperAngleChanged(m_upperHue);
                }
            }
        }
        
        /// <summary>
        /// The paint handler draws one radial segment along each hue angle, from the lower
        /// saturation radius to the upper one, then arcs at those radii joining the two angles.
        /// </summary>
        private void pbWheel_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            float w = this.Width;
            float h = this.Height;

            double lowRadian = m_lowerHue * Math.PI / 180.0;
            double highRadian = m_upperHue * Math.PI / 180.0;


            Pen p = new Pen(Color.Black, 2.0f);

            Vector2D center = new Vector2D(w / 2, h / 2);

            Vector2D lowArm = new Vector2D(1, 0);
            lowArm.Rotate(lowRadian);

            e.Graphics.DrawLine(
                p,
                VecToPt(center + lowArm * (w / 2) * (float)m_lowerSat),
                VecToPt(center + lowArm * (w / 2) * (float)m_upperSat));

            Vector2D highArm = new Vector2D(1, 0);
            highArm.Rotate(highRadian);

            e.Graphics.DrawLine(
                p,
                VecToPt(center + highArm * (w / 2) * (float)m_lowerSat),
                VecToPt(center + highArm * (w / 2) * (float)m_upperSat));

            if (0.0 != m_lowerSat || 0.0 != m_upperSat)
            {
                Rectangle arcRect = this.ClientRectangle;
                // The rectangle's width is the diameter, so an arc at upperSat times Width has
                // radius upperSat times Width / 2, which matches the arm lengths.
                arcRect.Width = (int)(m_upperSat * this.Width);
                arcRect.Height = (int)(m_upperSat * this.Height);
                arcRect.X = (this.Width - arcRect.Width) / 2;
                arcRect.Y = (this.Height - arcRect.Height) / 2;

                // GDI+ measures arc angles clockwise, so negating the start and the sweep makes
                // the arc run counterclockwise from the lower hue to the upper hue. For lower 10
                // and upper 50, the sweep is -40. For the wrapping default of 330 to 30, the sweep
                // is -360 + 300 = -60, which passes through 0.
                if (m_lowerHue < m_upperHue)
                    e.Graphics.DrawArc(p, arcRect, -m_lowerHue, -(float)(m_upperHue - m_lowerHue));
                else
                    e.Graphics.DrawArc(p, arcRect, -m_lowerHue, -360.0f + (m_lowerHue - m_upperHue));

                // The inner arc is skipped when it would have zero radius or would lie on top of
                // the outer arc.
                if (0.0 != m_lowerSat && m_lowerSat != m_upperSat)
                {
                    arcRect = this.ClientRectangle;
                    arcRect.Width = (int)(m_lowerSat * this.Width);
                    arcRect.Height = (int)(m_lowerSat * this.Height);
                    arcRect.X = (this.Width - arcRect.Width) / 2;
                    arcRect.Y = (this.Height - arcRect.Height) / 2;

                    if (m_lowerHue < m_upperHue)
                        e.Graphics.DrawArc(p, arcRect, -m_lowerHue, -(float)(m_upperHue - m_lowerHue));
                    else
                        e.Graphics.DrawArc(p, arcRect, -m_lowerHue, -360.0f + (m_lowerHue - m_upperHue));
                }
            }

            p.Dispose();
        }

        /// <summary>
        /// Both values must lie in [0,1], or an ArgumentException is thrown. The order of the
        /// arguments does not matter, because the smaller value becomes the lower saturation.
        /// </summary>
        public void SetSaturations(float sat1, float sat2)
        {
            if (sat1 < 0.0f || sat1 > 1.0f ||
                sat2 < 0.0f || sat2 > 1.0f)
            {
                throw new ArgumentException(
                    String.Format("Invalid saturation values were passed to SetSaturations: {0} and  {1}",
                    sat1, sat2));
            }

            m_lowerSat = Math.Min(sat1, sat2);
            m_upperSat = Math.Max(sat1, sat2);
        }

        public bool ShowAngles
        {
            get
            {
                return m_showAngles;
            }

            set
            {
                // The control repaints only when the value actually changes.
                if (value != m_showAngles)
                {
                    m_showAngles = value;
                    Refresh();

                }
            }
        }

        public float UpperAngle
        {
            get
            {
                return m_upperHue;
            }

            set
            {
                m_upperHue = value;
                this.Refresh();

                if (UpperAngleChanged != null)
                    UpperAngleChanged(m_upperHue);
            }
        }

        public double UpperSaturation
        {
            get
            {
                return m_upperSat;
            }
        }

        /// <summary>
        /// This helper converts a vector to a point so it can be passed to the Graphics drawing
        /// calls.
        /// </summary>
        private PointF VecToPt(Vector2D vec)
        {
            return new PointF(vec.X, vec.Y);
        }

        #region Designer Code 

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.PictureBox pbWheel;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
            this.pbWheel = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbWheel)).BeginInit();
            this.SuspendLayout();
            // 
            // pbWheel
            // 
            this.pbWheel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbWheel.Location = new System.Drawing.Point(0, 0);
            this.pbWheel.Name = "pbWheel";
            this.pbWheel.Size = new System.Drawing.Size(200, 200);
            this.pbWheel.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbWheel.TabIndex = 0;
            this.pbWheel.TabStop = false;
            this.pbWheel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pbWheel_MouseMove);
            this.pbWheel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbWheel_MouseDown);
            this.pbWheel.Paint += new System.Windows.Forms.PaintEventHandler(this.pbWheel_Paint);
            // 
            // EIEHueWheelControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pbWheel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "EIEHueWheelControl";
            this.Size = new System.Drawing.Size(200, 200);
            ((System.ComponentModel.ISupportInitialize)(this.pbWheel)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Hue bounds are in degrees. The range runs counterclockwise from the lower bound to the
        /// upper bound and may wrap through 0.
        /// </summary>
        private float m_lowerHue;
        private float m_upperHue;
        /// <summary>
        /// Saturation bounds lie in [0,1], and the mouse handler and SetSaturations keep the lower
        /// bound at or below the upper bound.
        /// </summary>
        private double m_lowerSat;
        private double m_upperSat;
        private bool m_canChangeSats;
        bool m_showAngles = true;
        
    }
}

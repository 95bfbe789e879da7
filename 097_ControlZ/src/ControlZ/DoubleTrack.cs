using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlZ
{
    public partial class DoubleTrack : UserControl
    {
        // Evento
        public delegate void ValueChangedEventHandler(object sender);

        /// <summary>
        /// Arrow positions as fractions from 0 to 1 along the track. The 0.5 start matches the
        /// start value 5000 in the range 0 to 10000. SynchControl and the mouse handlers keep these
        /// in step with the values.
        /// </summary>
        private float CurrentTop = 0.5F;
        private float CurrentBot = 0.5F;

        private int topValue = 5000;
        private int bottomValue = 5000;
        private int defaultTop = 5000;
        private int defaultBot = 5000;

        private int topMax = 10000;
        private int bottomMax = 10000;

        public DoubleTrack()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Return or assign the Default Top value
        /// </summary>
        public int TopDefault
        {
            get { return defaultTop; }
            set
            {
                // si el valor pasado esta fuera de rango ajustarlo a maximo o minimo
                defaultTop = value;
                // The default is clamped to the current range, so set TopMin and TopMax first. A
                // default of 12000 with a maximum of 10000 stores 10000.
                defaultTop = defaultTop > topMax ? topMax :
                             defaultTop < topMin ? topMin :
                             defaultTop;
            }
        }

        /// <summary>
        /// Return or assign the Default Bottom value
        /// </summary>
        public int BottomDefault
        {
            get { return defaultBot; }
            set
            {
                // si el valor pasado esta fuera de rango ajustarlo a maximo o minimo
                defaultBot = value;
                defaultBot = defaultBot > bottomMax ? bottomMax :
                             defaultBot < bottomMin ? bottomMin :
                             defaultBot;
            }
        }

        /// <summary>
        /// Return or assign the Arrow Top Value, this need Min and Max Values set first
        /// </summary>
        public int TopValue
        {
            get { return topValue; }
            set
            {
                // si el valor pasado esta fuera de rango ajustarlo a maximo o minimo
                topValue = value;
                topValue = topValue > topMax ? topMax :
                           topValue < topMin ? topMin :
                           topValue;
                // The clamp uses the current min and max. ignore keeps the TextChanged handler
                // from re-parsing this write.
                ignore = true;
                tVal.Text = topValue.ToString();
                ignore = false;
                SynchControl();
                Refresh();
                this.OnValueChanged();
            }
        }

        /// <summary>
        /// Return or assign the Arrow Bottom Value, this need Min and Max Values set first
        /// </summary>
        public int BottomValue
        {
            get { return bottomValue; }
            set
            {
                // si el valor pasado esta fuera de rango ajustarlo a maximo o minimo
                bottomValue = value;
                bottomValue = bottomValue > bottomMax ? bottomMax :
                              bottomValue < bottomMin ? bottomMin :
                              bottomValue;
                ignore = true;
                bVal.Text = bottomValue.ToString();
                ignore = false;
                SynchControl();
                Refresh();
                OnValueChanged();
            }
        }
        private int topMin = 0;
        private int bottomMin = 0;

        /// <summary>
        /// Return or assign the Top Minimun value for Arrow
        /// </summary>
        public int TopMin
        {
            get { return topMin; }
            set
            {
                // informacion invalida, tope minimo mucho mas grande que el maximo, colocar valor por defecto
                topMin = value;
                // A minimum above the maximum falls back to 0. Only the stored default and value
                // are re-clamped and the arrows re-synched here; the text box is left as it is and
                // no event is raised.
                topMin = topMin > topMax ? 0 : topMin;
                defaultTop = defaultTop > topMax ? topMax :
                             defaultTop < topMin ? topMin :
                             defaultTop;
                topValue = topValue > topMax ? topMax :
                           topValue < topMin ? topMin :
                           topValue;
                SynchControl();
            }
        }

        /// <summary>
        /// Return or assign the Bottom Minimun value for Arrow
        /// </summary>
        public int BottomMin
        {
            get { return bottomMin; }
            set
            {
                // informacion invalida, tope minimo mucho mas grande que el maximo, colocar valor por defecto
                bottomMin = value;
                bottomMin = bottomMin > bottomMax ? 0 : bottomMin;
                bottomValue = bottomValue > bottomMax ? bottomMax :
                              bottomValue < bottomMin ? bottomMin :
                              bottomValue;
                defaultBot = defaultBot > bottomMax ? bottomMax :
                             defaultBot < bottomMin ? bottomMin :
                             defaultBot;
                SynchControl();
            }
        }

        /// <summary>
        /// Return or assign the Top Maximun value for Arrow
        /// </summary>
        public int TopMax
        {
            get { return topMax; }
            set
            {
                // informacion invalida, tope maximo minimo que el tope minimo, colocar valor por defecto
                topMax = value;
                // A maximum below the minimum falls back to 10000, and the default and value are
                // re-clamped to the new range.
                topMax = topMax < topMin ? 10000 : topMax;
                defaultTop = defaultTop > topMax ? topMax :
                             defaultTop < topMin ? topMin :
                             defaultTop;
                topValue = topValue > topMax ? topMax :
                           topValue < topMin ? topMin :
                           topValue;
                SynchControl();
            }
        }

        /// <summary>
        /// Return or assign the Bottom Maximun value for Arrow
        /// </summary>
        public int BottomMax
        {
            get { return bottomMax; }
            set
            {
                // informacion invalida, tope maximo minimo que el tope minimo, colocar valor por defecto
                bottomMax = value;
                bottomMax = bottomMax < bottomMin ? 10000 : bottomMax;
                bottomValue = bottomValue > bottomMax ? bottomMax :
                              bottomValue < bottomMin ? bottomMin :
                              bottomValue;
                defaultBot = defaultBot > bottomMax ? bottomMax :
                             defaultBot < bottomMin ? bottomMin :
                             defaultBot;
                SynchControl();
            }
        }

        // evento
        public event ValueChangedEventHandler ValueChanged;

        // método protegido para disparar el evento
        protected void OnValueChanged()
        {
            // si hay subscriptores
            if (ValueChanged != null)
                // notificar enviando la instancia donde se produce el evento
                ValueChanged(this);
        }

        /// <summary>
        /// Draw the control
        /// </summary>
        private void DrawGraphics()
        {
            // Integer division happens before the float conversion. A 250-wide panel gives sx =
            // 20, ex = 220 and ar = 5, and 50 / 2 gives sy = 25. The mouse handlers repeat the
            // same sums, so they must stay identical or clicks miss the arrows.
            Rectangle t = panel1.Bounds;
            if (bmp != null)
                bmp.Dispose();
            bmp = new Bitmap(t.Width, t.Height);

            using (Graphics gr = Graphics.FromImage(bmp))
            {
                gr.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                gr.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

                gr.FillRectangle(new SolidBrush(BackColor), t);

                // mida en Y
                float sy = t.Height / 2;
                // mida en X
                float sx = t.Width / 12;
                float ex = sx * 11;
                // mida de la flecha
                float ar = sx / 4;

                // linea
                gr.DrawLine(new Pen(Color.Black, 1), sx, sy, ex, sy);

                // lineas menores
                float i = sx;
                // Ticks are placed every sx from sx to ex inclusive, giving 11 marks at x = 20, 40
                // … 220.
                while (i <= ex)
                {
                    gr.DrawLine(new Pen(Color.Black, 1), i, sy - 2, i, sy + 2);
                    i += sx;
                }

                // Dibujar la flechita en valor por defecto
                // posicion del defecto tope superior
                float defT = (float)(defaultTop - topMin) / (float)(topMax - topMin);
                float defB = (float)(defaultBot - bottomMin) / (float)(bottomMax - bottomMin);
                // A 0 to 1 fraction maps onto the track as sx + (ex - sx) * fraction. On the
                // 250-wide panel 0.5 lands at x = 120.
                float px = (ex * defT + sx - (sx * defT));
                float py = (ex * defB + sx - (sx * defB));
                // Default markers are short white strokes, above the line for the top default and
                // below it for the bottom one.
                gr.DrawLine(new Pen(Color.White, 2), px, sy - 8, px, sy - 1);
                gr.DrawLine(new Pen(Color.White, 2), py, sy + 1, py, sy + 8);

                // Flechita para el actual Top
                px = (ex * CurrentTop + sx - (sx * CurrentTop));
                py = (ex * CurrentBot + sx - (sx * CurrentBot));

                PointF[] va = MakeTop(px, sy, ar);
                gr.FillPolygon(new SolidBrush(Color.LightGray), va);
                gr.DrawPolygon(new Pen(Color.Black, 1), va);

                // Flecha para el actual Bottom
                PointF[] vb = MakeBot(py, sy, ar);
                gr.FillPolygon(new SolidBrush(Color.LightGray), vb);
                gr.DrawPolygon(new Pen(Color.Black, 1), vb);
            }
        }

        // retorna los 5 puntos para la flecha triangular
        private PointF[] MakeTop(float x, float y, float hg)
        {
            // The top arrow's tip sits one pixel above y. Its body spans hg either side of x and
            // reaches 3 * hg up, so with hg = 5 it covers x ± 5 and y - 15 to y - 1.
            PointF p1 = new PointF(x, y - 1);
            PointF p2 = new PointF(x + hg * -1, y + hg * -1);
            PointF p3 = new PointF(x + hg * -1, y + hg * -3);
            PointF p4 = new PointF(x + hg * 1, y + hg * -3);
            PointF p5 = new PointF(x + hg * 1, y + hg * -1);

            PointF[] v = { p1, p2, p3, p4, p5 };
            return v;
        }

        // retorna los 5 puntos para la flecha triangular invertida
        private PointF[] MakeBot(float x, float y, float hg)
        {
            // This mirrors MakeTop below the line, from y + 1 down to y + 3 * hg.
            PointF p1 = new PointF(x, y + 1);
            PointF p2 = new PointF(x + hg * -1, y + hg * 1);
            PointF p3 = new PointF(x + hg * -1, y + hg * 3);
            PointF p4 = new PointF(x + hg * 1, y + hg * 3);
            PointF p5 = new PointF(x + hg * 1, y + hg * 1);

            PointF[] v = { p1, p2, p3, p4, p5 };
            return v;
        }

        // si se esta arrastrando una flecha
        private bool startflag = false;
        // si el que se movera es el tope o el de abajo
        private bool tophit = false;
        private bool bothit = false;
        private Bitmap bmp;

        // Mouse Move
        private void panel1_MouseMove(object sender, MouseEventArgs e)
        {
            // si no se esta midiendo salir
            if (startflag == false)
                return;

            // obtener el largo de la linea ya que las flechas no pueden salirse de este area
            Rectangle t = panel1.ClientRectangle;
            float sx = t.Width / 12;
            float ex = sx * 11;

            // rebotar mouse entro del area de las mediciones
            float currentX = e.X < sx ? sx : e.X > ex ? ex : e.X;

            // realizar cambios en la flecha de arriba
            if (tophit == true)
            {
                CurrentTop = (currentX - sx) / (ex - sx);
            }
            else if (bothit == true)
            {
                CurrentBot = (currentX - sx) / (ex - sx);
            }

            // The text boxes are written under ignore so AllCtrl_ValueChanged returns at once
            // instead of re-parsing during the drag. ValueChanged is not raised while dragging,
            // only on mouse-up.
            ignore = true;
            // Each fraction maps back to a value as min + (max - min) * fraction, truncated by the
            // int cast. With 0 to 10000, an arrow at x = 87 gives (87 - 20) / 200 = 0.335 and a
            // value of 3350. Both values are rebuilt, so the arrow not being dragged is also
            // re-derived from its fraction.
            topValue = (int)(((topMax) * CurrentTop) + topMin - (topMin * CurrentTop));
            tVal.Text = topValue.ToString();
            bottomValue = (int)(((bottomMax) * CurrentBot) + bottomMin - (bottomMin * CurrentBot));
            bVal.Text = bottomValue.ToString();
            ignore = false;

            Refresh();
        }

        // indica que se esta moviendo para evitar bucles infinitos al cambiar textbox
        private bool ignore = false;

        // si cambian los valores mediante los textbox
        private void AllCtrl_ValueChanged(object sender, EventArgs e)
        {
            // Returns while the control itself is writing the boxes; otherwise each write would
            // re-enter this handler.
            if (ignore == true)
                return;

            TextBox txt = (TextBox)sender;
            int val;
            
            // si la informacion es corrupta colocar valores por defectos
            if (!Int32.TryParse(txt.Text, out val))
            {
                // Text that is not an integer is replaced by that box's maximum, not its default.
                ignore = true;
                if (txt.Name == tVal.Name)
                    tVal.Text = topMax.ToString();
                if (txt.Name == bVal.Name)
                    bVal.Text = bottomMax.ToString();
                ignore = false;
            }

            // Both boxes are re-read and clamped whichever one changed, then written back so the
            // text matches the stored value. Typing 12000 with a maximum of 10000 shows 10000.
            topValue = Convert.ToInt32(tVal.Text);
            topValue = topValue > topMax ? topMax :
                       topValue < topMin ? topMin :
                       topValue;
            bottomValue = Convert.ToInt32(bVal.Text);
            bottomValue = bottomValue > bottomMax ? bottomMax :
                          bottomValue < bottomMin ? bottomMin :
                          bottomValue;

            ignore = true;
            bVal.Text = bottomValue.ToString();
            tVal.Text = topValue.ToString();
            ignore = false;

            // The arrow fractions are updated before the repaint, and listeners are told last so
            // they read the final values.
            SynchControl();
            Refresh();

            this.OnValueChanged();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Only the strip to the right of panel1 is filled here, since the panel area is
            // covered by the bitmap drawn in OnPaint. The height 50 matches the fixed 330 x 50
            // size.
            e.Graphics.FillRectangle(new SolidBrush(this.BackColor), 
                panel1.Bounds.Width, 0, 
                this.Bounds.Width - panel1.Bounds.Width, 50);

            e.Graphics.DrawRectangle(new Pen(this.BackColor), 0, 0, this.Bounds.Width, this.Bounds.Height);
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            // dibuja los graficos
            DrawGraphics();
            // panel1 has a transparent back colour, so this bitmap shows through it while the
            // panel takes the mouse events.
            e.Graphics.DrawImage(bmp, 0, 0);
        }
        
        /// <summary>
        /// Sincronizar textbox y graficos, ya que son diferentes
        /// </summary>
        private void SynchControl()
        {
            // Values are turned into arrow fractions here. A value of 2500 in 0 to 10000 gives
            // 0.25, drawn at x = 70.
            CurrentTop = (float)(topValue - topMin) / (float)(topMax - topMin);
            CurrentBot = (float)(bottomValue - bottomMin) / (float)(bottomMax - bottomMin);
        }

        private void panel1_MouseDown(object sender, MouseEventArgs e)
        {
            // obtener la mida de las area de medicion
            Rectangle t = panel1.ClientRectangle;
            // The panel sits at (0, 0) in the control, so panel coordinates in e.Location match
            // the bitmap OnPaint draws at the control's origin.
            float sy = t.Height / 2;
            float sx = t.Width / 12;
            float ex = sx * 11;
            float ar = sx / 4;

            // posiciones actuales de las flechas
            float px = (ex * CurrentTop + sx - (sx * CurrentTop));
            float py = (ex * CurrentBot + sx - (sx * CurrentBot));

            // crear area de control para eventos del mouse
            RectangleF ctrlTop = new RectangleF(px - ar, sy - (ar * 3), ar * 2, ar * 3);
            // The hit boxes follow the arrow outlines. The top box runs from sy - 3 * ar down to
            // sy and the bottom box from sy to sy + 3 * ar, so they never overlap.
            RectangleF ctrlBot = new RectangleF(py - ar, sy, ar * 2, ar * 3);
            
            // validar en cual de las flechas hizo click
            if (ctrlTop.Contains(e.Location))
            {
                tophit = true;
                bothit = false;
                startflag = true;
            }
            else if (ctrlBot.Contains(e.Location))
            {
                tophit = false;
                bothit = true;
                startflag = true;
            }
            else
            {
                // A press outside both boxes clears the drag state, so MouseMove ignores the moves
                // that follow.
                bothit = false;
                tophit = false;
                startflag = false;
            }

            Refresh();
        }

        private void panel1_MouseUp(object sender, MouseEventArgs e)
        {
            // This ends any drag. ValueChanged is raised on every mouse-up on the panel, even when
            // no arrow was moved.
            startflag = false; 
            Refresh();
            OnValueChanged();
        }

        /// <summary>
        /// Resetear valores del top a su valor por defecto
        /// </summary>
        private void resettop_Click(object sender, EventArgs e)
        {
            // asignar claor por defecto a textbox y esto sincroniza con el grafico
            tVal.Text = defaultTop.ToString();
        }

        /// <summary>
        /// Resetear valores del Bottom a su valor por defecto
        /// </summary>
        private void resetbot_Click(object sender, EventArgs e)
        {
            // asignar claor por defecto a textbox y esto sincroniza con el grafico
            bVal.Text = defaultBot.ToString();
        }
    }
}

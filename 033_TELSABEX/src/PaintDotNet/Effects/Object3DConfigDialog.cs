/*
 * Configuration dialog for a 3D object effect. The user picks a box, a torus or a z = f(x,y)
 * graph, edits the equation, drags in the preview to orbit the camera and sets the view distance
 * with a slider. BuildModel turns the choice into a triangle Model, which is stored in
 * EffectToken. RenderPreview draws that model into the picture box with a SoftwareRender,
 * texturing it by sampling the effect's source surface. It draws wireframe while dragging and
 * filled triangles when the drag ends or another setting changes. Equation edits restart a
 * 2-second idle timer, so the model is rebuilt only after typing pauses.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELSABEX;
using TELSABEX.Modeling;
using Primitives = TELSABEX.Modeling.Primitives;

namespace PaintDotNet.Effects
{
    internal class Object3DConfigDialog : EffectConfigDialog<Object3DRender, Object3DConfigToken>
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Timer tmrIdle;
        private System.ComponentModel.IContainer components;
        private Label label3;
        private Label label2;
        private TrackBar tbZoom;
        private RadioButton rbGraph;
        private RadioButton rbBox;
        private TextBox tbEq;
        /// <summary>
        /// Reused across previews; created either in the Load handler or on the first RenderPreview
        /// call, whichever comes first.
        /// </summary>
        private SoftwareRender m_sr;
        /// <summary>
        /// Mouse position at the previous drag step; each move rotates by the delta from here and
        /// then overwrites it.
        /// </summary>
        private Point m_downPt;
        /// <summary>
        /// Camera position and up vector; the mouse, zoom and token handlers all change them in
        /// place, and the renderer always looks at new Vector3D().
        /// </summary>
        private Vector3D m_eyePt;
        private RadioButton rbTorus;
        private PictureBox pbPreview;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private Label label4;
        private Vector3D m_upDir;

        public Object3DConfigDialog()
        {
            m_eyePt = new Vector3D(8.0f, 8.0f, 8.0f);
            m_upDir = new Vector3D(0.0f, 1.0f, 0.0f);
            InitializeComponent();
        }

        /// <summary>
        /// Box and Torus return a one-group model built by Primitives. Any other type samples the
        /// equation over x and y from -10 to 10 and builds a surface from it. If the equation fails
        /// to parse, the model comes back with no groups and no bounding box.
        /// </summary>
        private Model BuildModel(string sEq, Object3DConfigToken.ObjectType objType)
        {
            Model model = new Model();
            if (objType == Object3DConfigToken.ObjectType.Box)
            {
                Model.Group group = new Model.Group("Box");
                Primitives.CreateCube(group, 10.0f, 10.0f, 10.0f, new Vector3D(),
                                 Primitives.Facing.Outward, uint.MaxValue);
                group.UserData = ModelOps.ComputeAABoundingBox(group);
                model.AddGroup(group);
                return model;
            }
            else if (objType == Object3DConfigToken.ObjectType.Torus)
            {
                Model.Group group = new Model.Group("Box");
                Primitives.CreateTorus(group, 5.0f, 10.0f, 20, 20, Primitives.TextureMode.Once, new Vector3D(),
                                 Primitives.Facing.Outward, float4.ColorWhite);
                group.UserData = ModelOps.ComputeAABoundingBox(group);
                model.AddGroup(group);
                return model;
            }

            // In case of malformed equations.
            StringEquation eq;
            try
            {
                eq = new StringEquation(sEq);
            }
            catch (Exception)
            {
                return model;
            }

            // Gives both variables a value before anything is evaluated.
            eq.SetUserVariable('x', 1.0);
            eq.SetUserVariable('y', 1.0);
        
            Vector3D norm = new Vector3D(0.0f, 1.0f, 0.0f);

            float xstep = 1.0f;
            float ystep = 1.0f;

            // A step of 0.5 over the span -10..10 gives 40 samples per axis: -10, -9.5, …, 9.5.
            xstep = 10.0f / 20;
            ystep = 10.0f / 20;

            // z = f(x, y)
            for (float x = -10.0f; x < 10.0f; x += xstep)
            {
                // One group per x column, named from the current group count, so the columns
                // become EqObj0 through EqObj39.
                Model.Group group = new Model.Group("EqObj" + Convert.ToString(model.GroupCount));
                eq.SetUserVariable('x', x);
                
                for (float y = -10.0f; y < 10.0f; y += ystep)
                {
                    float lowerLeft = 0.0f;
                    float lowerRight = 0.0f;
                    float upperRight = 0.0f;
                    float upperLeft = 0.0f;
                    eq.SetUserVariable('y', y);
                    // The four corners are evaluated in the order (x,y), (x+step,y),
                    // (x+step,y+step), (x,y+step). Only the variable that changes is reset between
                    // evaluations.
                    lowerLeft = (float)eq.Evaluate();

                    eq.SetUserVariable('x', x + xstep);
                    lowerRight = (float)eq.Evaluate();

                    eq.SetUserVariable('y', y + ystep);
                    upperRight = (float)eq.Evaluate();

                    // Restoring x here means the next y iteration starts from the column's own x
                    // again.
                    eq.SetUserVariable('x', x);
                    upperLeft = (float)eq.Evaluate();

                    // The equation value becomes the vertical (Y) coordinate and y maps to Z. All
                    // normals are straight up regardless of slope. Texture coordinates are
                    // x/20+0.5, so x = -10 maps to 0 and x = 10 maps to 1.
                    group.AddQuad(new Vector3D(x, 
                                               lowerLeft, 
                                               y), 
                                  new Vector3D(x + xstep,
                                               lowerRight,
                                               y), 
                                  new Vector3D(x + xstep,
                                               upperRight,
                                               y + ystep),
                                  new Vector3D(x,
                                               upperLeft,
                                               y + ystep),
                                  norm, norm, norm, norm, 
                                  new Vector2D(x/20 + 0.5f,
                                               y/20 + 0.5f),
                                  new Vector2D((x + xstep)/20 + 0.5f,
                                               y/20 + 0.5f),
                                  new Vector2D((x + xstep)/20 + 0.5f,
                                               (y + ystep)/20 + 0.5f),
                                  new Vector2D(x/20 + 0.5f,
                                               (y + ystep)/20 + 0.5f),
                                  float4.ColorWhite);

                    // The same cell is added again with its vertex order reversed, so there is one
                    // quad facing each way.
                    group.AddQuad(new Vector3D(x + xstep,
                                               lowerRight,
                                               y),
                                  new Vector3D(x,
                                               lowerLeft,
                                               y),
                                  new Vector3D(x,
                                               upperLeft,
                                               y + ystep),
                                  new Vector3D(x + xstep,
                                               upperRight,
                                               y + ystep),
                                  norm, norm, norm, norm,
                                  new Vector2D((x+xstep)/20 + 0.5f,
                                               y/20 + 0.5f),
                                  new Vector2D(x/20 + 0.5f,
                                               y/20 + 0.5f),
                                  new Vector2D(x/20 + 0.5f,
                                               (y + ystep)/20 + 0.5f),
                                  new Vector2D((x + xstep)/20 + 0.5f,
                                               (y + ystep)/20 + 0.5f),
                                  float4.ColorWhite);

                }
                // Each column group and the whole model get an axis-aligned bounding box in
                // UserData; ray tests elsewhere read boxes from UserData.
                group.UserData = ModelOps.ComputeAABoundingBox(group);
                model.AddGroup(group);
            }
            model.UserData = ModelOps.ComputeAABoundingBox(model);
            return model;
        }

        /// <summary>
        /// The starting token shows the cos(x)*sin(y) graph with its model already built, so the
        /// preview has something to draw before any edit.
        /// </summary>
        protected override Object3DConfigToken CreateInitialToken()
        {
            Object3DConfigToken token =
                new Object3DConfigToken("cos(x)*sin(y)",
                    BuildModel("cos(x)*sin(y)", Object3DConfigToken.ObjectType.Graph),
                    Object3DConfigToken.ObjectType.Graph);
            token.Up.Set(-25.0f, 25.0f, -25.0f);
            token.Eye.Set(25, 25, 25);
            return token;
        }

        /// <summary>
        /// Copies the camera from the token rather than sharing its vectors, then sets the
        /// controls. Setting tbEq.Text and a radio button's Checked can raise their change
        /// handlers, which update EffectToken.
        /// </summary>
        protected override void InitDialogFromToken(Object3DConfigToken effectTokenCopy)
        {
            m_eyePt.Set(effectTokenCopy.Eye);
            m_upDir.Set(effectTokenCopy.Up);
            tbEq.Text = effectTokenCopy.Eq;
            // The slider takes the eye's distance from the origin, truncated. Eye (25,25,25) has
            // length about 43.3, which gives 43. TrackBar rejects values outside its 1..100 range.
            tbZoom.Value = (int) effectTokenCopy.Eye.Length;
            switch (effectTokenCopy.ObjType)
            {
                case Object3DConfigToken.ObjectType.Box:
                    rbBox.Checked = true;
                    break;
                case Object3DConfigToken.ObjectType.Torus:
                    rbTorus.Checked = true;
                    break;
                case Object3DConfigToken.ObjectType.Graph:
                    rbGraph.Checked = true;
                    break;
            }

            RenderPreview(false);
        }

        /// <summary>
        /// Layout of the controls. tmrIdle fires 2000 ms after being enabled, and tbZoom ranges
        /// 1..100 as the view distance.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.tbEq = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tmrIdle = new System.Windows.Forms.Timer(this.components);
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbZoom = new System.Windows.Forms.TrackBar();
            this.rbTorus = new System.Windows.Forms.RadioButton();
            this.rbGraph = new System.Windows.Forms.RadioButton();
            this.rbBox = new System.Windows.Forms.RadioButton();
            this.pbPreview = new System.Windows.Forms.PictureBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.tbZoom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbPreview)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "z = f(x,y) =";
            // 
            // tbEq
            // 
            this.tbEq.Location = new System.Drawing.Point(67, 16);
            this.tbEq.Name = "tbEq";
            this.tbEq.Size = new System.Drawing.Size(144, 20);
            this.tbEq.TabIndex = 2;
            this.tbEq.Text = "cos(x)*sin(y)";
            this.tbEq.TextChanged += new System.EventHandler(this.tbEq_TextChanged);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(277, 217);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(358, 217);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // tmrIdle
            // 
            this.tmrIdle.Interval = 2000;
            this.tmrIdle.Tick += new System.EventHandler(this.tmrIdle_Tick);
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(186, 23);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(25, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "100";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 23);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(22, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "1.0";
            // 
            // tbZoom
            // 
            this.tbZoom.Location = new System.Drawing.Point(36, 19);
            this.tbZoom.Maximum = 100;
            this.tbZoom.Minimum = 1;
            this.tbZoom.Name = "tbZoom";
            this.tbZoom.Size = new System.Drawing.Size(144, 45);
            this.tbZoom.TabIndex = 0;
            this.tbZoom.TickFrequency = 10;
            this.tbZoom.Value = 1;
            this.tbZoom.Scroll += new System.EventHandler(this.tbZoom_Scroll);
            // 
            // rbTorus
            this.rbTorus.AutoSize = true;
            this.rbTorus.Location = new System.Drawing.Point(79, 19);
            this.rbTorus.Name = "rbTorus";
            this.rbTorus.Size = new System.Drawing.Size(52, 17);
            this.rbTorus.TabIndex = 2;
            this.rbTorus.TabStop = true;
            this.rbTorus.Text = "Torus";
            this.rbTorus.UseVisualStyleBackColor = true;
            this.rbTorus.CheckedChanged += new System.EventHandler(this.rbTypeCheckChanged);
            // rbGraph
            // 
            this.rbGraph.AutoSize = true;
            this.rbGraph.Checked = true;
            this.rbGraph.Location = new System.Drawing.Point(149, 19);
            this.rbGraph.Name = "rbGraph";
            this.rbGraph.Size = new System.Drawing.Size(54, 17);
            this.rbGraph.TabIndex = 1;
            this.rbGraph.TabStop = true;
            this.rbGraph.Text = "Graph";
            this.rbGraph.UseVisualStyleBackColor = true;
            this.rbGraph.CheckedChanged += new System.EventHandler(this.rbTypeCheckChanged);
            // rbBox
            // 
            this.rbBox.AutoSize = true;
            this.rbBox.Location = new System.Drawing.Point(16, 19);
            this.rbBox.Name = "rbBox";
            this.rbBox.Size = new System.Drawing.Size(43, 17);
            this.rbBox.TabIndex = 0;
            this.rbBox.Text = "Box";
            this.rbBox.UseVisualStyleBackColor = true;
            this.rbBox.CheckedChanged += new System.EventHandler(this.rbTypeCheckChanged);
            // pbPreview
            // 
            this.pbPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbPreview.Location = new System.Drawing.Point(12, 12);
            this.pbPreview.Name = "pbPreview";
            this.pbPreview.Size = new System.Drawing.Size(200, 200);
            this.pbPreview.TabIndex = 13;
            this.pbPreview.TabStop = false;
            this.pbPreview.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbPreview_MouseDown);
            this.pbPreview.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pbPreview_MouseMove);
            this.pbPreview.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbPreview_MouseUp);
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbBox);
            this.groupBox1.Controls.Add(this.rbTorus);
            this.groupBox1.Controls.Add(this.rbGraph);
            this.groupBox1.Location = new System.Drawing.Point(218, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(217, 50);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Type";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.tbEq);
            this.groupBox2.Location = new System.Drawing.Point(218, 68);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(217, 50);
            this.groupBox2.TabIndex = 15;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Equation";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.tbZoom);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Location = new System.Drawing.Point(218, 133);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(217, 79);
            this.groupBox3.TabIndex = 16;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "View Distance";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(12, 215);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(200, 23);
            this.label4.TabIndex = 17;
            this.label4.Text = "Click and drag above to rotate";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // Object3DConfigDialog
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(445, 252);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.pbPreview);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Name = "Object3DConfigDialog";
            this.ShowIcon = false;
            this.Text = "3D Object (BETA)";
            this.Load += new System.EventHandler(this.Object3DConfigDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.tbZoom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbPreview)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Eye and Up are written as new vectors so the token does not share the dialog's mutable
        /// ones. ObjType and Model are not written here because the handlers already write them
        /// straight into EffectToken.
        /// </summary>
        protected override void LoadIntoTokenFromDialog(Object3DConfigToken writeValuesHere)
        {
            writeValuesHere.Eq = tbEq.Text;
            writeValuesHere.Eye = new Vector3D(m_eyePt);
            writeValuesHere.Up = new Vector3D(m_upDir);
        }

        /// <summary>
        /// Only a left press starts a drag; the move handler ignores other buttons.
        /// </summary>
        private void pbPreview_MouseDown(object sender, MouseEventArgs e)
        {
            if (MouseButtons.Left == e.Button)
            {
                m_downPt = e.Location;
            }
        }

        /// <summary>
        /// A horizontal drag orbits around the Y axis. A vertical drag orbits around the axis
        /// perpendicular to the eye and up vectors. Each mouse move applies only the change since
        /// the last move.
        /// </summary>
        private void pbPreview_MouseMove(object sender, MouseEventArgs e)
        {
            if (MouseButtons.Left != e.Button)
            {
                return;
            }

            // Moving 50 pixels left gives rotY = 1.0; moving right gives a negative value.
            float rotY = (m_downPt.X - e.X) / 50.0f;
            float rotX = (m_downPt.Y - e.Y) / 50.0f;

            // The eye and up vectors are rotated together so they stay consistent with each other.
            m_eyePt.RotateY(rotY);
            m_upDir.RotateY(rotY);

            // The tilt axis is computed after the Y rotation, so it is the current sideways
            // direction of the view.
            Vector3D rotAxis = new Vector3D(m_eyePt);
            rotAxis = Vector3D.CrossProduct(rotAxis, m_upDir);

            m_eyePt.Rotate(rotAxis, rotX);
            m_upDir.Rotate(rotAxis, rotX);

            // The preview is drawn as a wireframe while dragging, which keeps the preview
            // responsive.
            RenderPreview(true);
            m_downPt = e.Location;
        }

        /// <summary>
        /// Fires for any button. It redraws the preview with filled triangles and pushes the
        /// current token to the effect.
        /// </summary>
        private void pbPreview_MouseUp(object sender, MouseEventArgs e)
        {
            RenderPreview(false);
            FinishTokenUpdate();
        }

        /// <summary>
        /// Ignores the incoming color and returns the source image sampled at the texture
        /// coordinates. Coordinates in 0..1 are scaled to 0..width-1. For example, u = 0.5 on a
        /// 801-pixel-wide source samples x = 400.
        /// </summary>
        private uint PixelShaderTex(uint color, Vector2D texCoords, SoftwareRender sender)
        {
            Surface surf = EffectSourceSurface;
            ColorBgra clr = surf.GetBilinearSample(texCoords.X*(surf.Width - 1),
                                                   texCoords.Y*(surf.Height - 1));
            return clr.Bgra;
        }

        /// <summary>
        /// When linesOnly is true, draws each triangle's three edges in white; otherwise draws
        /// shaded triangles.
        /// </summary>
        private unsafe void RenderPreview(bool linesOnly)
        {
            if (null == m_sr)
            {
                // The renderer is two pixels smaller in each dimension than the picture box,
                // matching the bitmap created below.
                m_sr = new SoftwareRender(pbPreview.Width - 2, pbPreview.Height - 2);
                m_sr.SetView(m_eyePt, new Vector3D(), m_upDir);
                m_sr.VertexColorsEnabled = false;
            }

            Bitmap image = null;
            // Don't dispose of this, it's just a copy of it's Image property

            if (pbPreview.Image == null)
            {
                image = new Bitmap(pbPreview.Width - 2, pbPreview.Height - 2,
                                   System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                pbPreview.Image = image;
            }

            // The picture box keeps its bitmap, which is reused on every redraw.
            image = (Bitmap)pbPreview.Image;

            // Lock the whole bitmap so we can draw to it.
            Rectangle bmpRect = new Rectangle(0, 0, image.Width, image.Height);
            System.Drawing.Imaging.BitmapData bmpData = image.LockBits(bmpRect,
                                                                       System.Drawing.Imaging.ImageLockMode.ReadWrite,
                                                                       System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            // The renderer's target is reset on every call because the locked address is only
            // valid until UnlockBits below.
            m_sr.SetData((uint*)bmpData.Scan0.ToPointer());
            m_sr.SetView(m_eyePt, new Vector3D(), m_upDir);
            m_sr.SetPixelShader(PixelShaderTex);

            // First draw the bkg.
            m_sr.ClearAll(0);

            // Now draw the model
            for (int i = 0; i < EffectToken.Model.GroupCount; ++i)
            {
                Model.Group group = EffectToken.Model.GetGroup(i);
                Model.Vertex[] vertices = group.Vertices;
                // Vertices are read in consecutive triples, each triple being one triangle.
                for (int v = 0; v < group.VertexCount; v += 3)
                {
                    if (linesOnly)
                    {
                        m_sr.DrawLine3D(vertices[v + 0].Position, vertices[v + 1].Position, 0xffffffff, false);
                        m_sr.DrawLine3D(vertices[v + 1].Position, vertices[v + 2].Position, 0xffffffff, false);
                        m_sr.DrawLine3D(vertices[v + 2].Position, vertices[v + 0].Position, 0xffffffff, false);
                    }
                    else
                    {
                        m_sr.DrawTriangle3D(vertices[v + 0], vertices[v + 1], vertices[v + 2]);
                    }
                }
            }
            
            image.UnlockBits(bmpData);
            // Invalidate makes the picture box repaint from the bitmap that was just drawn into.
            pbPreview.Invalidate();
        }

        /// <summary>
        /// Shared by all three radio buttons. CheckedChanged fires for both the button losing and
        /// the one gaining the check, so this can run more than once per switch. It always reads
        /// the current states, so the last run wins.
        /// </summary>
        private void rbTypeCheckChanged(object sender, EventArgs e)
        {
            if (rbBox.Checked)
            {
                EffectToken.ObjType = Object3DConfigToken.ObjectType.Box;
            }
            else if (rbTorus.Checked)
            {
                EffectToken.ObjType = Object3DConfigToken.ObjectType.Torus;
            }
            else
            {
                EffectToken.ObjType = Object3DConfigToken.ObjectType.Graph;
            }
            // The equation box is editable only for Graph, the only type that reads the equation.
            tbEq.Enabled = rbGraph.Checked;
            UpdateGraph();
        }

        /// <summary>
        /// The token's equation is updated right away. The model is rebuilt only when the timer
        /// fires.
        /// </summary>
        private void tbEq_TextChanged(object sender, EventArgs e)
        {
            EffectToken.Eq = tbEq.Text;

            // Disabling and re-enabling restarts the 2-second countdown, so the rebuild waits for
            // 2 seconds with no keystrokes.
            tmrIdle.Enabled = false;
            tmrIdle.Enabled = true;
        }

        /// <summary>
        /// Keeps the view direction and sets the eye's distance from the origin to the slider
        /// value. For example, eye (25,25,25) with the slider at 10 becomes about (5.77,5.77,5.77).
        /// </summary>
        private void tbZoom_Scroll(object sender, EventArgs e)
        {
            float zoom = tbZoom.Value;
            m_eyePt.Normalize();
            m_eyePt = m_eyePt * zoom;

            EffectToken.Eye.Set(m_eyePt);
            RenderPreview(false);
            FinishTokenUpdate();
        }

        /// <summary>
        /// Disabled on the first tick, so each burst of typing triggers one rebuild.
        /// </summary>
        private void tmrIdle_Tick(object sender, EventArgs e)
        {
            tmrIdle.Enabled = false;
            UpdateGraph();
        }

        /// <summary>
        /// Rebuilds from the current text and object type, replaces the token's model, redraws the
        /// filled preview and pushes the token to the effect.
        /// </summary>
        private void UpdateGraph()
        {
            Model model = BuildModel(tbEq.Text, EffectToken.ObjType);
            EffectToken.Model = model;
            RenderPreview(false);
            FinishTokenUpdate();
        }

        /// <summary>
        /// Creates a fresh renderer, replacing any that RenderPreview created earlier.
        /// </summary>
        private void Object3DConfigDialog_Load(object sender, EventArgs e)
        {
            m_sr = new SoftwareRender(pbPreview.Width - 2, pbPreview.Height - 2);
            m_sr.SetView(m_eyePt, new Vector3D(), m_upDir);
            m_sr.VertexColorsEnabled = false;
        }
    }
}

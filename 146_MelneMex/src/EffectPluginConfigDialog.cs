/*
 * Builds and runs the settings dialog for a Paint.NET effect that turns a loaded height-map image
 * into a 3D view. The user loads a map and an optional texture, then adjusts sliders, number
 * boxes, check boxes and two 64-pixel drag pads, and any change can trigger a preview render.
 * Paint.NET pushes saved settings in through InitDialogFromToken and reads them back through
 * InitTokenFromDialog. Every render goes through Render3D, which hands the control values and the
 * map, texture and output bitmaps to MyUtils.Renderer3D; DrawGraphics then scales LargeBmp into
 * the preview panel. The shared bypass flag mutes handlers while code sets controls, and the
 * streams counter gives each render request a ticket so that stale requests are dropped.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using PaintDotNet;
using PaintDotNet.Effects;
using MelneMex.Properties;
using BridaRix;

namespace MelneMex
{
    // This is the dialog that appears when the user chooses the effect from
    // the menu. The effect dialog is used to configure the effect.
    public class EffectPluginConfigDialog : EffectConfigDialog
    {
        /// <summary>
        /// These limits match the Tilttxt (±500) and RotateTx (±1000) number boxes. TiltMaximum is
        /// also reused as a value: TiltMaximum / 10 = 50 in the default token, and 500 as the Zoom
        /// reset.
        /// </summary>
        private const int TiltMaximum = 500;
        private const int TiltMinimum = -500;
        private const int RotateMaximum = 1000;
        private const int RotateMinimum = -1000;

        /// <summary>
        /// Bounds of the source surface, set by reload. The composite bitmap in DrawGraphics has
        /// this size.
        /// </summary>
        Rectangle MyBounds = new Rectangle();
        /// <summary>
        /// Letterboxed target rectangle inside PreviewPanel. It is computed once in Load by sizer
        /// from MyBounds.
        /// </summary>
        Rectangle PanBase = new Rectangle();

        private const float sq3 = 0.7320508f;
        private const float sq2 = 1.4142135f;
        /// <summary>
        /// Position of the sun pad marker, each axis in -1..1. Mouse dragging also keeps it inside
        /// the unit circle. Changes are mirrored into SunPos.
        /// </summary>
        private PointF shift = new PointF(0.0f, 0.0f);
        /// <summary>
        /// Position of the tilt/rotate pad marker. Y = Tilt / -500 and X = Rotate / -1000, so Tilt
        /// -100 gives Y 0.2 and Rotate 500 gives X -0.5.
        /// </summary>
        private PointF TRshift = new PointF(0.0f, 0.0f);

        /// <summary>
        /// Set true only by the OK button, and copied into the token's Save field.
        /// </summary>
        private bool saver = false;

        /// <summary>
        /// Last mouse event seen on each pad. X/Y give the previous cursor position for drag
        /// deltas, and Button == Left marks a drag still in progress when the mouse leaves.
        /// </summary>
        MouseEventArgs CapTR = new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0);
        MouseEventArgs CapSun = new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0);
        /// <summary>
        /// Starts true so no handler renders or draws before the dialog is shown. Shown and
        /// InitDialogFromToken clear it.
        /// </summary>
        bool bypass = true;

        /// <summary>
        /// Sun position passed to the renderer and stored in the token.
        /// </summary>
        private PointF SunPos = new PointF(0, 0);

        /// <summary>
        /// Loaded height map, null until Get Map succeeds.
        /// </summary>
        Bitmap PreMap;
        /// <summary>
        /// Texture image sized to the map; map_Click creates it, and texture_Click draws into it.
        /// </summary>
        Bitmap PreTexture;

        /// <summary>
        /// Render output. reload resets it to a plain copy of the source image; the renderer
        /// receives it by reference.
        /// </summary>
        Bitmap LargeBmp;
        /// <summary>
        /// Parallel arrays: index i pairs a slider with its number box, in the order set by
        /// LoadProxies (Rise, Light, distance, Zoom, level, DOF, Atmos).
        /// </summary>
        TrackBar[] TBLink = new TrackBar[7];
        NumericUpDown[] NULink = new NumericUpDown[7];

        /// <summary>
        /// Tilt and Rotate have no slider; they are held here and edited through the pad or their
        /// number boxes.
        /// </summary>
        private int Tilt;
        private int Rotate;
        /// <summary>
        /// Render ticket counter. Each request takes ++streams, and Render3D runs only if its
        /// ticket is still current.
        /// </summary>
        private int streams;

        private ProgressBar progressBar1;
        private Panel PreviewPanel;
        private Button button1;

        private Panel Sun;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Panel cPanel;
        private Panel MapLED;
        private Panel TxLED;
        private Label levellabel;
        private RadioButton rbTexture;
        private RadioButton rbMesh;
        private Button texture;
        private Button map;
        private Label label6;
        private Button stopbutton;
        private CheckBox OverLay;
        private Button RenderButton;
        private CheckBox AutoRender;
        private Panel TPanel;
        private Label label5;
        private RadioButton rbPixels;
        private CheckBox Inverter;
        private CheckBox LoRez;
        private Panel bPanel;
        private Label label8;
        private Panel tiltRot;
        private Panel dPanel;
        private CheckBox CastShadow;
        private Panel ePanel;
        private Panel fPanel;
        private Label label7;
        private Label label9;
        private Panel FogColor;
        private Label label10;
        private NumericUpDown HiLight;
        private Label label11;
        private CheckBox TileImage;
        private CheckBox FourtoOne;
        private TrackBar Rise;
        private NumericUpDown Risetxt;
        private TrackBar Light;
        private NumericUpDown Lighttxt;
        private TrackBar distance;
        private NumericUpDown distancetxt;
        private NumericUpDown AtmosTxt;
        private NumericUpDown DOFText;
        private NumericUpDown leveltxt;
        private NumericUpDown Zoomtxt;
        private TrackBar Atmos;
        private TrackBar DOF;
        private TrackBar level;
        private TrackBar Zoom;
        private NumericUpDown offXText;
        private NumericUpDown offYText;
        private NumericUpDown Tilttxt;
        private NumericUpDown RotateTx;
        private Button buttonOK;

        /// <summary>
        /// Lists the number boxes in the same order as the link arrays built in LoadProxies.
        /// </summary>
        public enum VCenum
        {
            Risetxt,
            Lighttxt,
            distancetxt,
            Zoomtxt,
            leveltxt,
            DOFText,
            AtmosTxt
        }

        public EffectPluginConfigDialog()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Default settings for a first run. The literal +-100 is simply -100.
        /// </summary>
        protected override void InitialInitToken()
        {
            theEffectToken = new EffectPluginConfigToken(false, 0, +-100, 5, TiltMaximum / 10,
                500, 0, true, true, false, false, new PointF(), 0, false, false, false, 0, 0, Color.White, 2000, false);
        }

        /// <summary>
        /// Copies control state into the token. Tilt and Rotate come from fields, not controls.
        /// HiLight is stored as an int scaled by 1000, so 1.50 becomes 1500.
        /// </summary>
        protected override void InitTokenFromDialog()
        {
            EffectPluginConfigToken effectTokenCopy = (EffectPluginConfigToken)EffectToken;
            effectTokenCopy.Save = saver;
            effectTokenCopy.Distance = distance.Value;
            effectTokenCopy.Level = level.Value;
            effectTokenCopy.Light = Light.Value;
            effectTokenCopy.Tilt = Tilt;
            effectTokenCopy.Rise = Rise.Value;
            effectTokenCopy.Zoom = Zoom.Value;
            effectTokenCopy.OverLay = OverLay.Checked;
            effectTokenCopy.rbMesh = rbMesh.Checked;
            effectTokenCopy.rbTexture = rbTexture.Checked;
            effectTokenCopy.rbPixels = rbPixels.Checked;
            effectTokenCopy.SunPos = SunPos;
            effectTokenCopy.Rotate = Rotate;
            effectTokenCopy.LoRez = LoRez.Checked;
            effectTokenCopy.Invert = Inverter.Checked;
            effectTokenCopy.CastShadow = CastShadow.Checked;
            effectTokenCopy.Atmos = Atmos.Value;
            effectTokenCopy.DOF = DOF.Value;
            effectTokenCopy.HazeColor = FogColor.BackColor;
            effectTokenCopy.HiLight = (int)(HiLight.Value * 1000);
            effectTokenCopy.TileImage = TileImage.Checked;
        }

        /// <summary>
        /// bypass is raised first so that each control assignment below reaches handlers that
        /// return early instead of rendering. NumericUpDown.Value throws when a value is outside
        /// its Minimum..Maximum range, so stored values must fit the control ranges; for example,
        /// HiLight must be 1000..2000.
        /// </summary>
        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            bypass = true;
            EffectPluginConfigToken token = (EffectPluginConfigToken)effectToken;
            // Fills the link arrays, which the sync loop below reads.
            LoadProxies();
            Light.Value = token.Light;
            Tilt = token.Tilt;
            Tilttxt.Value = Tilt;
            distance.Value = token.Distance;
            Rise.Value = token.Rise;
            Zoom.Value = token.Zoom;
            Rotate = token.Rotate;
            RotateTx.Value = Rotate;
            level.Value = token.Level;
            DOF.Value = token.DOF;
            Atmos.Value = token.Atmos;
            OverLay.Checked = token.OverLay;
            rbMesh.Checked = token.rbMesh;
            rbTexture.Checked = token.rbTexture;
            rbPixels.Checked = token.rbPixels;
            LoRez.Checked = token.LoRez;
            Inverter.Checked = token.Invert;
            CastShadow.Checked = token.CastShadow;
            FogColor.BackColor = token.HazeColor;
            // Reverses the ×1000 scaling, so 2000 becomes 2.00.
            HiLight.Value = (decimal)token.HiLight / 1000;
            TileImage.Checked = token.TileImage;

            SunPos = token.SunPos;
            shift = SunPos;

            //tilt and rotation.....

            TRshift.Y = (float)Tilt / -500;
            TRshift.X = (float)Rotate / -1000;
            tiltRot.Refresh();

            Sun.Refresh();
            // Only the sliders were set above, so each number box is copied from its paired
            // slider.
            for (int i = 0; i < 7; i ++)
            {
                NULink[i].Value = TBLink[i].Value;
            }
            bypass = false;
            // Disables every control tagged LockOut. These stay disabled until map_Click enables
            // them again.
            LockOut(false, "LockOut");
            // Replaces LargeBmp with a fresh copy of the source, so any earlier render result is
            // discarded before the redraw.
            reload();
            DrawGraphics(false);
        }

        /// <summary>
        /// Designer-style layout. Controls tagged "LockOut" are switched together by LockOut.
        /// Number boxes are wired to KeyUp/MouseUp rather than ValueChanged, so setting their Value
        /// or Text in code never fires their handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOK = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cPanel = new System.Windows.Forms.Panel();
            this.AtmosTxt = new System.Windows.Forms.NumericUpDown();
            this.DOFText = new System.Windows.Forms.NumericUpDown();
            this.leveltxt = new System.Windows.Forms.NumericUpDown();
            this.Zoomtxt = new System.Windows.Forms.NumericUpDown();
            this.distancetxt = new System.Windows.Forms.NumericUpDown();
            this.FogColor = new System.Windows.Forms.Panel();
            this.Atmos = new System.Windows.Forms.TrackBar();
            this.DOF = new System.Windows.Forms.TrackBar();
            this.level = new System.Windows.Forms.TrackBar();
            this.Zoom = new System.Windows.Forms.TrackBar();
            this.distance = new System.Windows.Forms.TrackBar();
            this.RenderButton = new System.Windows.Forms.Button();
            this.stopbutton = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.levellabel = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.TPanel = new System.Windows.Forms.Panel();
            this.rbPixels = new System.Windows.Forms.RadioButton();
            this.rbTexture = new System.Windows.Forms.RadioButton();
            this.rbMesh = new System.Windows.Forms.RadioButton();
            this.LoRez = new System.Windows.Forms.CheckBox();
            this.OverLay = new System.Windows.Forms.CheckBox();
            this.AutoRender = new System.Windows.Forms.CheckBox();
            this.TxLED = new System.Windows.Forms.Panel();
            this.MapLED = new System.Windows.Forms.Panel();
            this.texture = new System.Windows.Forms.Button();
            this.map = new System.Windows.Forms.Button();
            this.Inverter = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.bPanel = new System.Windows.Forms.Panel();
            this.Risetxt = new System.Windows.Forms.NumericUpDown();
            this.Rise = new System.Windows.Forms.TrackBar();
            this.RotateTx = new System.Windows.Forms.NumericUpDown();
            this.Tilttxt = new System.Windows.Forms.NumericUpDown();
            this.CastShadow = new System.Windows.Forms.CheckBox();
            this.Sun = new System.Windows.Forms.Panel();
            this.PreviewPanel = new System.Windows.Forms.Panel();
            this.tiltRot = new System.Windows.Forms.Panel();
            this.dPanel = new System.Windows.Forms.Panel();
            this.TileImage = new System.Windows.Forms.CheckBox();
            this.ePanel = new System.Windows.Forms.Panel();
            this.FourtoOne = new System.Windows.Forms.CheckBox();
            this.fPanel = new System.Windows.Forms.Panel();
            this.offYText = new System.Windows.Forms.NumericUpDown();
            this.offXText = new System.Windows.Forms.NumericUpDown();
            this.Lighttxt = new System.Windows.Forms.NumericUpDown();
            this.HiLight = new System.Windows.Forms.NumericUpDown();
            this.Light = new System.Windows.Forms.TrackBar();
            this.label11 = new System.Windows.Forms.Label();
            this.cPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.AtmosTxt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DOFText)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.leveltxt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Zoomtxt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.distancetxt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Atmos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DOF)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.level)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Zoom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.distance)).BeginInit();
            this.TPanel.SuspendLayout();
            this.bPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Risetxt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Rise)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RotateTx)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Tilttxt)).BeginInit();
            this.dPanel.SuspendLayout();
            this.ePanel.SuspendLayout();
            this.fPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.offYText)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.offXText)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Lighttxt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.HiLight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Light)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(128, 236);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(53, 25);
            this.buttonOK.TabIndex = 16;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(1, 1);
            this.progressBar1.Maximum = 10000;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(802, 10);
            this.progressBar1.TabIndex = 3;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(128, 268);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(53, 25);
            this.button1.TabIndex = 15;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Enabled = false;
            this.label1.Font = new System.Drawing.Font("Comic Sans MS", 6.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Green;
            this.label1.Location = new System.Drawing.Point(6, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 13);
            this.label1.TabIndex = 20;
            this.label1.Tag = "LockOut";
            this.label1.Text = "Tilting/Rotation";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Enabled = false;
            this.label2.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.Green;
            this.label2.Location = new System.Drawing.Point(16, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 16);
            this.label2.TabIndex = 9;
            this.label2.Tag = "LockOut";
            this.label2.Text = "Zoom Lens";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Enabled = false;
            this.label3.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.Green;
            this.label3.Location = new System.Drawing.Point(102, 52);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(102, 16);
            this.label3.TabIndex = 18;
            this.label3.Tag = "LockOut";
            this.label3.Text = "Light and Shadow";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Enabled = false;
            this.label4.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.Green;
            this.label4.Location = new System.Drawing.Point(15, 8);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(86, 16);
            this.label4.TabIndex = 22;
            this.label4.Tag = "LockOut";
            this.label4.Text = "How Far Away";
            // 
            // cPanel
            // 
            this.cPanel.BackColor = System.Drawing.Color.LemonChiffon;
            this.cPanel.Controls.Add(this.AtmosTxt);
            this.cPanel.Controls.Add(this.DOFText);
            this.cPanel.Controls.Add(this.leveltxt);
            this.cPanel.Controls.Add(this.Zoomtxt);
            this.cPanel.Controls.Add(this.distancetxt);
            this.cPanel.Controls.Add(this.FogColor);
            this.cPanel.Controls.Add(this.Atmos);
            this.cPanel.Controls.Add(this.DOF);
            this.cPanel.Controls.Add(this.level);
            this.cPanel.Controls.Add(this.Zoom);
            this.cPanel.Controls.Add(this.distance);
            this.cPanel.Controls.Add(this.label4);
            this.cPanel.Controls.Add(this.buttonOK);
            this.cPanel.Controls.Add(this.RenderButton);
            this.cPanel.Controls.Add(this.stopbutton);
            this.cPanel.Controls.Add(this.button1);
            this.cPanel.Controls.Add(this.label10);
            this.cPanel.Controls.Add(this.label9);
            this.cPanel.Controls.Add(this.label7);
            this.cPanel.Controls.Add(this.levellabel);
            this.cPanel.Controls.Add(this.label2);
            this.cPanel.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cPanel.ForeColor = System.Drawing.Color.Green;
            this.cPanel.Location = new System.Drawing.Point(601, 195);
            this.cPanel.Name = "cPanel";
            this.cPanel.Size = new System.Drawing.Size(192, 308);
            this.cPanel.TabIndex = 0;
            // 
            // AtmosTxt
            // 
            this.AtmosTxt.Location = new System.Drawing.Point(123, 194);
            this.AtmosTxt.Maximum = new decimal(new int[] {
            19,
            0,
            0,
            0});
            this.AtmosTxt.Name = "AtmosTxt";
            this.AtmosTxt.Size = new System.Drawing.Size(58, 23);
            this.AtmosTxt.TabIndex = 33;
            this.AtmosTxt.Tag = "LockOut";
            this.AtmosTxt.KeyUp += new System.Windows.Forms.KeyEventHandler(this.GenericUPDnKeyValueChanged);
            this.AtmosTxt.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GenericUPDnMouseValueChanged);
            // 
            // DOFText
            // 
            this.DOFText.Location = new System.Drawing.Point(123, 128);
            this.DOFText.Maximum = new decimal(new int[] {
            18,
            0,
            0,
            0});
            this.DOFText.Name = "DOFText";
            this.DOFText.Size = new System.Drawing.Size(58, 23);
            this.DOFText.TabIndex = 33;
            this.DOFText.Tag = "LockOut";
            this.DOFText.KeyUp += new System.Windows.Forms.KeyEventHandler(this.GenericUPDnKeyValueChanged);
            this.DOFText.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GenericUPDnMouseValueChanged);
            // 
            // leveltxt
            // 
            this.leveltxt.Location = new System.Drawing.Point(123, 85);
            this.leveltxt.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.leveltxt.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.leveltxt.Name = "leveltxt";
            this.leveltxt.Size = new System.Drawing.Size(58, 23);
            this.leveltxt.TabIndex = 33;
            this.leveltxt.Tag = "LockOut";
            this.leveltxt.KeyUp += new System.Windows.Forms.KeyEventHandler(this.GenericUPDnKeyValueChanged);
            this.leveltxt.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GenericUPDnMouseValueChanged);
            // 
            // Zoomtxt
            // 
            this.Zoomtxt.Location = new System.Drawing.Point(123, 46);
            this.Zoomtxt.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.Zoomtxt.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.Zoomtxt.Name = "Zoomtxt";
            this.Zoomtxt.Size = new System.Drawing.Size(58, 23);
            this.Zoomtxt.TabIndex = 33;
            this.Zoomtxt.Tag = "LockOut";
            this.Zoomtxt.Value = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.Zoomtxt.KeyUp += new System.Windows.Forms.KeyEventHandler(this.GenericUPDnKeyValueChanged);
            this.Zoomtxt.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GenericUPDnMouseValueChanged);
            // 
            // distancetxt
            // 
            this.distancetxt.Location = new System.Drawing.Point(123, 7);
            this.distancetxt.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.distancetxt.Name = "distancetxt";
            this.distancetxt.Size = new System.Drawing.Size(58, 23);
            this.distancetxt.TabIndex = 33;
            this.distancetxt.Tag = "LockOut";
            this.distancetxt.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.distancetxt.KeyUp += new System.Windows.Forms.KeyEventHandler(this.GenericUPDnKeyValueChanged);
            this.distancetxt.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GenericUPDnMouseValueChanged);
            // 
            // FogColor
            // 
            this.FogColor.BackColor = System.Drawing.Color.White;
            this.FogColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.FogColor.Location = new System.Drawing.Point(19, 167);
            this.FogColor.Name = "FogColor";
            this.FogColor.Size = new System.Drawing.Size(17, 18);
            this.FogColor.TabIndex = 24;
            this.FogColor.Tag = "LockOut";
            this.FogColor.Click += new System.EventHandler(this.FogColor_Click);
            // 
            // Atmos
            // 
            this.Atmos.AutoSize = false;
            this.Atmos.LargeChange = 1;
            this.Atmos.Location = new System.Drawing.Point(10, 215);
            this.Atmos.Maximum = 19;
            this.Atmos.Name = "Atmos";
            this.Atmos.Size = new System.Drawing.Size(176, 18);
            this.Atmos.TabIndex = 32;
            this.Atmos.Tag = "LockOut";
            this.Atmos.TickFrequency = 100;
            this.Atmos.TickStyle = System.Windows.Forms.TickStyle.None;
            this.Atmos.ValueChanged += new System.EventHandler(this.GenericTrkValueChanged);
            // 
            // DOF
            // 
            this.DOF.AutoSize = false;
            this.DOF.LargeChange = 1;
            this.DOF.Location = new System.Drawing.Point(10, 149);
            this.DOF.Maximum = 18;
            this.DOF.Name = "DOF";
            this.DOF.Size = new System.Drawing.Size(175, 17);
            this.DOF.TabIndex = 32;
            this.DOF.Tag = "LockOut";
            this.DOF.TickFrequency = 100;
            this.DOF.TickStyle = System.Windows.Forms.TickStyle.None;
            this.DOF.ValueChanged += new System.EventHandler(this.GenericTrkValueChanged);
            // 
            // level
            // 
            this.level.AutoSize = false;
            this.level.LargeChange = 10;
            this.level.Location = new System.Drawing.Point(10, 106);
            this.level.Maximum = 1000;
            this.level.Minimum = -1000;
            this.level.Name = "level";
            this.level.Size = new System.Drawing.Size(174, 21);
            this.level.TabIndex = 32;
            this.level.Tag = "LockOut";
            this.level.TickFrequency = 100;
            this.level.TickStyle = System.Windows.Forms.TickStyle.None;
            this.level.ValueChanged += new System.EventHandler(this.GenericTrkValueChanged);
            // 
            // Zoom
            // 
            this.Zoom.AutoSize = false;
            this.Zoom.LargeChange = 10;
            this.Zoom.Location = new System.Drawing.Point(10, 67);
            this.Zoom.Maximum = 1000;
            this.Zoom.Minimum = 100;
            this.Zoom.Name = "Zoom";
            this.Zoom.Size = new System.Drawing.Size(174, 19);
            this.Zoom.TabIndex = 32;
            this.Zoom.Tag = "LockOut";
            this.Zoom.TickFrequency = 100;
            this.Zoom.TickStyle = System.Windows.Forms.TickStyle.None;
            this.Zoom.Value = 500;
            this.Zoom.ValueChanged += new System.EventHandler(this.GenericTrkValueChanged);
            // 
            // distance
            // 
            this.distance.AutoSize = false;
            this.distance.LargeChange = 10;
            this.distance.Location = new System.Drawing.Point(6, 27);
            this.distance.Maximum = 2000;
            this.distance.Name = "distance";
            this.distance.Size = new System.Drawing.Size(179, 18);
            this.distance.TabIndex = 32;
            this.distance.Tag = "LockOut";
            this.distance.TickFrequency = 100;
            this.distance.TickStyle = System.Windows.Forms.TickStyle.None;
            this.distance.Value = 5;
            this.distance.ValueChanged += new System.EventHandler(this.GenericTrkValueChanged);
            // 
            // RenderButton
            // 
            this.RenderButton.Location = new System.Drawing.Point(10, 236);
            this.RenderButton.Name = "RenderButton";
            this.RenderButton.Size = new System.Drawing.Size(108, 25);
            this.RenderButton.TabIndex = 13;
            this.RenderButton.Tag = "LockOut";
            this.RenderButton.Text = "Render";
            this.RenderButton.UseVisualStyleBackColor = true;
            this.RenderButton.Click += new System.EventHandler(this.RenderButton_Click);
            // 
            // stopbutton
            // 
            this.stopbutton.Location = new System.Drawing.Point(10, 268);
            this.stopbutton.Name = "stopbutton";
            this.stopbutton.Size = new System.Drawing.Size(108, 25);
            this.stopbutton.TabIndex = 14;
            this.stopbutton.Tag = "LockOut";
            this.stopbutton.Text = "Stop Render";
            this.stopbutton.UseVisualStyleBackColor = true;
            this.stopbutton.Click += new System.EventHandler(this.stopbutton_Click);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Enabled = false;
            this.label10.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.ForeColor = System.Drawing.Color.Green;
            this.label10.Location = new System.Drawing.Point(38, 169);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(103, 16);
            this.label10.TabIndex = 11;
            this.label10.Tag = "LockOut";
            this.label10.Text = "Haze Color (click)";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Enabled = false;
            this.label9.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.ForeColor = System.Drawing.Color.Green;
            this.label9.Location = new System.Drawing.Point(16, 194);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(70, 16);
            this.label9.TabIndex = 11;
            this.label9.Tag = "LockOut";
            this.label9.Text = "Atmosphere";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Enabled = false;
            this.label7.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.ForeColor = System.Drawing.Color.Green;
            this.label7.Location = new System.Drawing.Point(14, 130);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(86, 16);
            this.label7.TabIndex = 11;
            this.label7.Tag = "LockOut";
            this.label7.Text = "Depth of Field";
            // 
            // levellabel
            // 
            this.levellabel.AutoSize = true;
            this.levellabel.Enabled = false;
            this.levellabel.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.levellabel.ForeColor = System.Drawing.Color.Green;
            this.levellabel.Location = new System.Drawing.Point(15, 87);
            this.levellabel.Name = "levellabel";
            this.levellabel.Size = new System.Drawing.Size(94, 16);
            this.levellabel.TabIndex = 11;
            this.levellabel.Tag = "LockOut";
            this.levellabel.Text = "Vertical Position";
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Enabled = false;
            this.label5.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)(((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic) 
            | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.Color.Blue;
            this.label5.Location = new System.Drawing.Point(3, 10);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(83, 16);
            this.label5.TabIndex = 33;
            this.label5.Tag = "LockOut";
            this.label5.Text = "reset defaults";
            this.label5.Click += new System.EventHandler(this.Resetbutton_Click);
            // 
            // TPanel
            // 
            this.TPanel.BackColor = System.Drawing.Color.Moccasin;
            this.TPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.TPanel.Controls.Add(this.rbPixels);
            this.TPanel.Controls.Add(this.rbTexture);
            this.TPanel.Controls.Add(this.rbMesh);
            this.TPanel.Location = new System.Drawing.Point(10, 8);
            this.TPanel.Name = "TPanel";
            this.TPanel.Size = new System.Drawing.Size(90, 61);
            this.TPanel.TabIndex = 17;
            // 
            // rbPixels
            // 
            this.rbPixels.AutoSize = true;
            this.rbPixels.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbPixels.ForeColor = System.Drawing.Color.Green;
            this.rbPixels.Location = new System.Drawing.Point(9, 0);
            this.rbPixels.Name = "rbPixels";
            this.rbPixels.Size = new System.Drawing.Size(76, 20);
            this.rbPixels.TabIndex = 0;
            this.rbPixels.Tag = "LockOut";
            this.rbPixels.Text = "Particles ";
            this.rbPixels.UseVisualStyleBackColor = true;
            this.rbPixels.CheckedChanged += new System.EventHandler(this.Radio_CheckedChanged);
            // 
            // rbTexture
            // 
            this.rbTexture.AutoSize = true;
            this.rbTexture.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbTexture.ForeColor = System.Drawing.Color.Green;
            this.rbTexture.Location = new System.Drawing.Point(9, 37);
            this.rbTexture.Name = "rbTexture";
            this.rbTexture.Size = new System.Drawing.Size(69, 20);
            this.rbTexture.TabIndex = 0;
            this.rbTexture.Tag = "LockOut";
            this.rbTexture.Text = "Texture";
            this.rbTexture.UseVisualStyleBackColor = true;
            this.rbTexture.CheckedChanged += new System.EventHandler(this.Radio_CheckedChanged);
            // 
            // rbMesh
            // 
            this.rbMesh.AutoSize = true;
            this.rbMesh.Checked = true;
            this.rbMesh.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbMesh.ForeColor = System.Drawing.Color.Green;
            this.rbMesh.Location = new System.Drawing.Point(9, 19);
            this.rbMesh.Name = "rbMesh";
            this.rbMesh.Size = new System.Drawing.Size(54, 20);
            this.rbMesh.TabIndex = 1;
            this.rbMesh.TabStop = true;
            this.rbMesh.Tag = "LockOut";
            this.rbMesh.Text = "Mesh";
            this.rbMesh.UseVisualStyleBackColor = true;
            this.rbMesh.CheckedChanged += new System.EventHandler(this.Radio_CheckedChanged);
            // 
            // LoRez
            // 
            this.LoRez.AutoSize = true;
            this.LoRez.Enabled = false;
            this.LoRez.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LoRez.ForeColor = System.Drawing.Color.Green;
            this.LoRez.Location = new System.Drawing.Point(10, 75);
            this.LoRez.Name = "LoRez";
            this.LoRez.Size = new System.Drawing.Size(109, 20);
            this.LoRez.TabIndex = 30;
            this.LoRez.Tag = "LockOut";
            this.LoRez.Text = "Lo-Rez Preview";
            this.LoRez.UseVisualStyleBackColor = true;
            this.LoRez.CheckedChanged += new System.EventHandler(this.Generic_CheckedChanged);
            // 
            // OverLay
            // 
            this.OverLay.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.OverLay.AutoSize = true;
            this.OverLay.Checked = true;
            this.OverLay.CheckState = System.Windows.Forms.CheckState.Checked;
            this.OverLay.Enabled = false;
            this.OverLay.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.OverLay.ForeColor = System.Drawing.Color.Green;
            this.OverLay.Location = new System.Drawing.Point(6, 33);
            this.OverLay.Name = "OverLay";
            this.OverLay.Size = new System.Drawing.Size(67, 20);
            this.OverLay.TabIndex = 30;
            this.OverLay.Tag = "LockOut";
            this.OverLay.Text = "Overlay";
            this.OverLay.UseVisualStyleBackColor = true;
            this.OverLay.CheckedChanged += new System.EventHandler(this.Generic_CheckedChanged);
            // 
            // AutoRender
            // 
            this.AutoRender.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AutoRender.AutoSize = true;
            this.AutoRender.Checked = true;
            this.AutoRender.CheckState = System.Windows.Forms.CheckState.Checked;
            this.AutoRender.Enabled = false;
            this.AutoRender.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AutoRender.ForeColor = System.Drawing.Color.Green;
            this.AutoRender.Location = new System.Drawing.Point(6, 59);
            this.AutoRender.Name = "AutoRender";
            this.AutoRender.Size = new System.Drawing.Size(79, 20);
            this.AutoRender.TabIndex = 31;
            this.AutoRender.Tag = "LockOut";
            this.AutoRender.Text = "AutoDraw";
            this.AutoRender.UseVisualStyleBackColor = true;
            this.AutoRender.CheckedChanged += new System.EventHandler(this.Generic_CheckedChanged);
            // 
            // TxLED
            // 
            this.TxLED.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TxLED.BackColor = System.Drawing.Color.Red;
            this.TxLED.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.TxLED.Location = new System.Drawing.Point(88, 41);
            this.TxLED.Name = "TxLED";
            this.TxLED.Size = new System.Drawing.Size(10, 25);
            this.TxLED.TabIndex = 8;
            // 
            // MapLED
            // 
            this.MapLED.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MapLED.BackColor = System.Drawing.Color.Red;
            this.MapLED.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.MapLED.Location = new System.Drawing.Point(88, 10);
            this.MapLED.Name = "MapLED";
            this.MapLED.Size = new System.Drawing.Size(10, 25);
            this.MapLED.TabIndex = 7;
            // 
            // texture
            // 
            this.texture.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.texture.Location = new System.Drawing.Point(100, 40);
            this.texture.Name = "texture";
            this.texture.Size = new System.Drawing.Size(86, 25);
            this.texture.TabIndex = 0;
            this.texture.Tag = "LockOut";
            this.texture.Text = "Get Texture";
            this.texture.UseVisualStyleBackColor = true;
            this.texture.Click += new System.EventHandler(this.texture_Click);
            // 
            // map
            // 
            this.map.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.map.Location = new System.Drawing.Point(100, 10);
            this.map.Name = "map";
            this.map.Size = new System.Drawing.Size(86, 25);
            this.map.TabIndex = 32;
            this.map.Text = "Get Map";
            this.map.UseVisualStyleBackColor = true;
            this.map.Click += new System.EventHandler(this.map_Click);
            // 
            // Inverter
            // 
            this.Inverter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Inverter.AutoSize = true;
            this.Inverter.Enabled = false;
            this.Inverter.Font = new System.Drawing.Font("Comic Sans MS", 6.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Inverter.ForeColor = System.Drawing.Color.Green;
            this.Inverter.Location = new System.Drawing.Point(89, 24);
            this.Inverter.Name = "Inverter";
            this.Inverter.Size = new System.Drawing.Size(108, 17);
            this.Inverter.TabIndex = 30;
            this.Inverter.Tag = "LockOut";
            this.Inverter.Text = "Invert Height Map";
            this.Inverter.UseVisualStyleBackColor = true;
            this.Inverter.CheckedChanged += new System.EventHandler(this.Generic_CheckedChanged);
            // 
            // label6
            // 
            this.label6.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label6.AutoSize = true;
            this.label6.Enabled = false;
            this.label6.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.ForeColor = System.Drawing.Color.Green;
            this.label6.Location = new System.Drawing.Point(86, 50);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(119, 16);
            this.label6.TabIndex = 24;
            this.label6.Tag = "LockOut";
            this.label6.Text = "Squash and Stretch ";
            // 
            // label8
            // 
            this.label8.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left))));
            this.label8.AutoSize = true;
            this.label8.Enabled = false;
            this.label8.Font = new System.Drawing.Font("Comic Sans MS", 6.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.ForeColor = System.Drawing.Color.Green;
            this.label8.Location = new System.Drawing.Point(6, 7);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(51, 13);
            this.label8.TabIndex = 20;
            this.label8.Tag = "LockOut";
            this.label8.Text = "Sun Dome";
            // 
            // bPanel
            // 
            this.bPanel.BackColor = System.Drawing.Color.LemonChiffon;
            this.bPanel.Controls.Add(this.Risetxt);
            this.bPanel.Controls.Add(this.Rise);
            this.bPanel.Controls.Add(this.RotateTx);
            this.bPanel.Controls.Add(this.Tilttxt);
            this.bPanel.Controls.Add(this.label1);
            this.bPanel.Controls.Add(this.Inverter);
            this.bPanel.Controls.Add(this.label6);
            this.bPanel.Location = new System.Drawing.Point(391, 406);
            this.bPanel.Name = "bPanel";
            this.bPanel.Size = new System.Drawing.Size(210, 97);
            this.bPanel.TabIndex = 31;
            // 
            // Risetxt
            // 
            this.Risetxt.Location = new System.Drawing.Point(146, 70);
            this.Risetxt.Maximum = new decimal(new int[] {
            1024,
            0,
            0,
            0});
            this.Risetxt.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.Risetxt.Name = "Risetxt";
            this.Risetxt.Size = new System.Drawing.Size(58, 20);
            this.Risetxt.TabIndex = 33;
            this.Risetxt.Tag = "LockOut";
            this.Risetxt.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.Risetxt.KeyUp += new System.Windows.Forms.KeyEventHandler(this.GenericUPDnKeyValueChanged);
            this.Risetxt.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GenericUPDnMouseValueChanged);
            // 
            // Rise
            // 
            this.Rise.AutoSize = false;
            this.Rise.LargeChange = 10;
            this.Rise.Location = new System.Drawing.Point(3, 73);
            this.Rise.Maximum = 1024;
            this.Rise.Minimum = 1;
            this.Rise.Name = "Rise";
            this.Rise.Size = new System.Drawing.Size(137, 17);
            this.Rise.TabIndex = 32;
            this.Rise.Tag = "LockOut";
            this.Rise.TickFrequency = 100;
            this.Rise.TickStyle = System.Windows.Forms.TickStyle.None;
            this.Rise.Value = 50;
            this.Rise.ValueChanged += new System.EventHandler(this.GenericTrkValueChanged);
            // 
            // RotateTx
            // 
            this.RotateTx.Location = new System.Drawing.Point(9, 49);
            this.RotateTx.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.RotateTx.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.RotateTx.Name = "RotateTx";
            this.RotateTx.Size = new System.Drawing.Size(58, 20);
            this.RotateTx.TabIndex = 33;
            this.RotateTx.Tag = "LockOut";
            this.RotateTx.KeyUp += new System.Windows.Forms.KeyEventHandler(this.RotateTx_KeyValueChanged);
            this.RotateTx.MouseUp += new System.Windows.Forms.MouseEventHandler(this.RotateTx_MouseValueChanged);
            // 
            // Tilttxt
            // 
            this.Tilttxt.Location = new System.Drawing.Point(9, 25);
            this.Tilttxt.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.Tilttxt.Minimum = new decimal(new int[] {
            500,
            0,
            0,
            -2147483648});
            this.Tilttxt.Name = "Tilttxt";
            this.Tilttxt.Size = new System.Drawing.Size(58, 20);
            this.Tilttxt.TabIndex = 33;
            this.Tilttxt.Tag = "LockOut";
            this.Tilttxt.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Tilttxt_KeyValueChanged);
            this.Tilttxt.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Tilttxt_MouseValueChanged);
            // 
            // CastShadow
            // 
            this.CastShadow.Enabled = false;
            this.CastShadow.Font = new System.Drawing.Font("Comic Sans MS", 6.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CastShadow.ForeColor = System.Drawing.Color.Green;
            this.CastShadow.Location = new System.Drawing.Point(115, 4);
            this.CastShadow.Name = "CastShadow";
            this.CastShadow.Size = new System.Drawing.Size(89, 20);
            this.CastShadow.TabIndex = 30;
            this.CastShadow.Tag = "LockOut";
            this.CastShadow.Text = "Cast Shadows";
            this.CastShadow.UseVisualStyleBackColor = true;
            this.CastShadow.CheckedChanged += new System.EventHandler(this.Generic_CheckedChanged);
            // 
            // Sun
            // 
            this.Sun.BackColor = System.Drawing.Color.Transparent;
            this.Sun.BackgroundImage = global::MelneMex.Properties.Resources.Roll;
            this.Sun.Location = new System.Drawing.Point(14, 424);
            this.Sun.MaximumSize = new System.Drawing.Size(64, 64);
            this.Sun.MinimumSize = new System.Drawing.Size(64, 64);
            this.Sun.Name = "Sun";
            this.Sun.Size = new System.Drawing.Size(64, 64);
            this.Sun.TabIndex = 27;
            this.Sun.Tag = "LockOut";
            this.Sun.Paint += new System.Windows.Forms.PaintEventHandler(this.SunTilt_Paint);
            this.Sun.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Sun_MouseDown);
            this.Sun.MouseLeave += new System.EventHandler(this.Sun_MouseLeave);
            this.Sun.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Sun_MouseMove);
            this.Sun.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Sun_MouseUp);
            // 
            // PreviewPanel
            // 
            this.PreviewPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left))));
            this.PreviewPanel.BackColor = System.Drawing.Color.Transparent;
            this.PreviewPanel.BackgroundImage = global::MelneMex.Properties.Resources.BG;
            this.PreviewPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PreviewPanel.Location = new System.Drawing.Point(1, 12);
            this.PreviewPanel.MaximumSize = new System.Drawing.Size(600, 393);
            this.PreviewPanel.MinimumSize = new System.Drawing.Size(600, 393);
            this.PreviewPanel.Name = "PreviewPanel";
            this.PreviewPanel.Size = new System.Drawing.Size(600, 393);
            this.PreviewPanel.TabIndex = 4;
            this.PreviewPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.PreviewPanel_Paint);
            // 
            // tiltRot
            // 
            this.tiltRot.BackColor = System.Drawing.Color.Transparent;
            this.tiltRot.BackgroundImage = global::MelneMex.Properties.Resources.Roll;
            this.tiltRot.Location = new System.Drawing.Point(313, 424);
            this.tiltRot.MaximumSize = new System.Drawing.Size(64, 64);
            this.tiltRot.MinimumSize = new System.Drawing.Size(64, 64);
            this.tiltRot.Name = "tiltRot";
            this.tiltRot.Size = new System.Drawing.Size(64, 64);
            this.tiltRot.TabIndex = 27;
            this.tiltRot.Tag = "LockOut";
            this.tiltRot.Paint += new System.Windows.Forms.PaintEventHandler(this.SunTilt_Paint);
            this.tiltRot.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tiltRot_MouseDown);
            this.tiltRot.MouseLeave += new System.EventHandler(this.tiltRot_MouseLeave);
            this.tiltRot.MouseMove += new System.Windows.Forms.MouseEventHandler(this.titlRot_MouseMove);
            this.tiltRot.MouseUp += new System.Windows.Forms.MouseEventHandler(this.titlRot_MouseUp);
            // 
            // dPanel
            // 
            this.dPanel.BackColor = System.Drawing.Color.LemonChiffon;
            this.dPanel.Controls.Add(this.label5);
            this.dPanel.Controls.Add(this.map);
            this.dPanel.Controls.Add(this.OverLay);
            this.dPanel.Controls.Add(this.MapLED);
            this.dPanel.Controls.Add(this.TxLED);
            this.dPanel.Controls.Add(this.texture);
            this.dPanel.Controls.Add(this.TileImage);
            this.dPanel.Controls.Add(this.AutoRender);
            this.dPanel.Location = new System.Drawing.Point(601, 12);
            this.dPanel.Name = "dPanel";
            this.dPanel.Size = new System.Drawing.Size(192, 87);
            this.dPanel.TabIndex = 33;
            // 
            // TileImage
            // 
            this.TileImage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TileImage.AutoSize = true;
            this.TileImage.Checked = true;
            this.TileImage.CheckState = System.Windows.Forms.CheckState.Checked;
            this.TileImage.Enabled = false;
            this.TileImage.Font = new System.Drawing.Font("Comic Sans MS", 6.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TileImage.ForeColor = System.Drawing.Color.Green;
            this.TileImage.Location = new System.Drawing.Point(100, 67);
            this.TileImage.Name = "TileImage";
            this.TileImage.Size = new System.Drawing.Size(73, 17);
            this.TileImage.TabIndex = 31;
            this.TileImage.Tag = "LockOut";
            this.TileImage.Text = "Tile Image";
            this.TileImage.UseVisualStyleBackColor = true;
            // 
            // ePanel
            // 
            this.ePanel.BackColor = System.Drawing.Color.LemonChiffon;
            this.ePanel.Controls.Add(this.FourtoOne);
            this.ePanel.Controls.Add(this.LoRez);
            this.ePanel.Controls.Add(this.TPanel);
            this.ePanel.Location = new System.Drawing.Point(601, 97);
            this.ePanel.Name = "ePanel";
            this.ePanel.Size = new System.Drawing.Size(192, 99);
            this.ePanel.TabIndex = 34;
            // 
            // FourtoOne
            // 
            this.FourtoOne.AutoSize = true;
            this.FourtoOne.BackColor = System.Drawing.Color.LemonChiffon;
            this.FourtoOne.Enabled = false;
            this.FourtoOne.Font = new System.Drawing.Font("Comic Sans MS", 6F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FourtoOne.ForeColor = System.Drawing.Color.Green;
            this.FourtoOne.Location = new System.Drawing.Point(134, 72);
            this.FourtoOne.Name = "FourtoOne";
            this.FourtoOne.Size = new System.Drawing.Size(44, 15);
            this.FourtoOne.TabIndex = 30;
            this.FourtoOne.Tag = "";
            this.FourtoOne.Text = "1024";
            this.FourtoOne.UseVisualStyleBackColor = false;
            this.FourtoOne.CheckedChanged += new System.EventHandler(this.Generic_CheckedChanged);
            // 
            // fPanel
            // 
            this.fPanel.BackColor = System.Drawing.Color.LemonChiffon;
            this.fPanel.Controls.Add(this.offYText);
            this.fPanel.Controls.Add(this.offXText);
            this.fPanel.Controls.Add(this.Lighttxt);
            this.fPanel.Controls.Add(this.HiLight);
            this.fPanel.Controls.Add(this.Light);
            this.fPanel.Controls.Add(this.CastShadow);
            this.fPanel.Controls.Add(this.label11);
            this.fPanel.Controls.Add(this.label8);
            this.fPanel.Controls.Add(this.label3);
            this.fPanel.Location = new System.Drawing.Point(91, 406);
            this.fPanel.Name = "fPanel";
            this.fPanel.Size = new System.Drawing.Size(207, 97);
            this.fPanel.TabIndex = 35;
            // 
            // offYText
            // 
            this.offYText.DecimalPlaces = 3;
            this.offYText.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.offYText.Location = new System.Drawing.Point(9, 49);
            this.offYText.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.offYText.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.offYText.Name = "offYText";
            this.offYText.Size = new System.Drawing.Size(64, 20);
            this.offYText.TabIndex = 33;
            this.offYText.Tag = "LockOut";
            this.offYText.KeyUp += new System.Windows.Forms.KeyEventHandler(this.offYText_KeyTextChanged);
            this.offYText.MouseUp += new System.Windows.Forms.MouseEventHandler(this.offYText_MouseTextChanged);
            // 
            // offXText
            // 
            this.offXText.DecimalPlaces = 3;
            this.offXText.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.offXText.Location = new System.Drawing.Point(9, 25);
            this.offXText.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.offXText.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.offXText.Name = "offXText";
            this.offXText.Size = new System.Drawing.Size(64, 20);
            this.offXText.TabIndex = 33;
            this.offXText.Tag = "LockOut";
            this.offXText.KeyUp += new System.Windows.Forms.KeyEventHandler(this.offXText_KeyTextChanged);
            this.offXText.MouseUp += new System.Windows.Forms.MouseEventHandler(this.offXText_MouseTextChanged);
            // 
            // Lighttxt
            // 
            this.Lighttxt.Location = new System.Drawing.Point(143, 72);
            this.Lighttxt.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.Lighttxt.Name = "Lighttxt";
            this.Lighttxt.Size = new System.Drawing.Size(58, 20);
            this.Lighttxt.TabIndex = 33;
            this.Lighttxt.Tag = "LockOut";
            this.Lighttxt.KeyUp += new System.Windows.Forms.KeyEventHandler(this.GenericUPDnKeyValueChanged);
            this.Lighttxt.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GenericUPDnMouseValueChanged);
            // 
            // HiLight
            // 
            this.HiLight.DecimalPlaces = 2;
            this.HiLight.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HiLight.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.HiLight.Location = new System.Drawing.Point(149, 25);
            this.HiLight.Maximum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.HiLight.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.HiLight.Name = "HiLight";
            this.HiLight.Size = new System.Drawing.Size(55, 18);
            this.HiLight.TabIndex = 31;
            this.HiLight.Tag = "LockOut";
            this.HiLight.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.HiLight.KeyUp += new System.Windows.Forms.KeyEventHandler(this.HiLight_KeyUp);
            this.HiLight.MouseUp += new System.Windows.Forms.MouseEventHandler(this.HiLight_ValueChanged);
            // 
            // Light
            // 
            this.Light.AutoSize = false;
            this.Light.LargeChange = 10;
            this.Light.Location = new System.Drawing.Point(3, 75);
            this.Light.Maximum = 1000;
            this.Light.Name = "Light";
            this.Light.Size = new System.Drawing.Size(140, 17);
            this.Light.TabIndex = 32;
            this.Light.Tag = "LockOut";
            this.Light.TickFrequency = 100;
            this.Light.TickStyle = System.Windows.Forms.TickStyle.None;
            this.Light.ValueChanged += new System.EventHandler(this.GenericTrkValueChanged);
            // 
            // label11
            // 
            this.label11.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left))));
            this.label11.AutoSize = true;
            this.label11.Enabled = false;
            this.label11.Font = new System.Drawing.Font("Comic Sans MS", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.ForeColor = System.Drawing.Color.Green;
            this.label11.Location = new System.Drawing.Point(102, 25);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(42, 16);
            this.label11.TabIndex = 20;
            this.label11.Tag = "LockOut";
            this.label11.Text = "Hilight";
            // 
            // EffectPluginConfigDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.BackColor = System.Drawing.Color.LemonChiffon;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(804, 522);
            this.Controls.Add(this.ePanel);
            this.Controls.Add(this.cPanel);
            this.Controls.Add(this.bPanel);
            this.Controls.Add(this.fPanel);
            this.Controls.Add(this.dPanel);
            this.Controls.Add(this.tiltRot);
            this.Controls.Add(this.Sun);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.PreviewPanel);
            this.DoubleBuffered = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.MaximumSize = new System.Drawing.Size(810, 550);
            this.MinimumSize = new System.Drawing.Size(810, 550);
            this.Name = "EffectPluginConfigDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "VallaRex HeightMap";
            this.Load += new System.EventHandler(this.EffectPluginConfigDialog_Load);
            this.Shown += new System.EventHandler(this.EffectPluginConfigDialog_Shown);
            this.Controls.SetChildIndex(this.PreviewPanel, 0);
            this.Controls.SetChildIndex(this.progressBar1, 0);
            this.Controls.SetChildIndex(this.Sun, 0);
            this.Controls.SetChildIndex(this.tiltRot, 0);
            this.Controls.SetChildIndex(this.dPanel, 0);
            this.Controls.SetChildIndex(this.fPanel, 0);
            this.Controls.SetChildIndex(this.bPanel, 0);
            this.Controls.SetChildIndex(this.cPanel, 0);
            this.Controls.SetChildIndex(this.ePanel, 0);
            this.cPanel.ResumeLayout(false);
            this.cPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.AtmosTxt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DOFText)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.leveltxt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Zoomtxt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.distancetxt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Atmos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DOF)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.level)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Zoom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.distance)).EndInit();
            this.TPanel.ResumeLayout(false);
            this.TPanel.PerformLayout();
            this.bPanel.ResumeLayout(false);
            this.bPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Risetxt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Rise)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RotateTx)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Tilttxt)).EndInit();
            this.dPanel.ResumeLayout(false);
            this.dPanel.PerformLayout();
            this.ePanel.ResumeLayout(false);
            this.ePanel.PerformLayout();
            this.fPanel.ResumeLayout(false);
            this.fPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.offYText)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.offXText)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Lighttxt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.HiLight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Light)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Reacts on mouse-up and key-up of the HiLight box. It renders only when AutoDraw is on
        /// and Light is not zero.
        /// </summary>
        private void HiLight_ValueChanged(object sender, MouseEventArgs e)
        {
            if (AutoRender.Checked && Light.Value != 0)
            {
                Render3D(sender, ++streams);
            }
        }
        private void HiLight_KeyUp(object sender, KeyEventArgs e)
        {
            if (AutoRender.Checked && Light.Value != 0)
            {
                Render3D(sender, ++streams);
            }
        }
        private void FogColor_Click(object sender, EventArgs e)
        {
            // Ignored while bypass is set, so no colour picker opens during setup.
            if (!bypass)
            {
                ColorDialog dialog = new ColorDialog();
                dialog.Color = FogColor.BackColor;
                dialog.AllowFullOpen = true;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    FogColor.BackColor = dialog.Color;
                    if (AutoRender.Checked)
                    {
                        Render3D(sender, ++streams);
                    }
                }
            }
        }

        // Called when the user clicks OK
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // saver is set before FinishTokenUpdate, which reads the dialog back into the token,
            // so the final token carries Save = true.
            saver = true;
            // Passing true builds the composite for passClass.nugget instead of painting the
            // preview panel.
            DrawGraphics(true);
            FinishTokenUpdate();
            DialogResult = DialogResult.OK;
            Close();
        }

        // Called when the user clicks Cancel
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Copies the current source surface into a new LargeBmp of the same size. The temporary
        /// bitmap from RenderArgs is disposed after the copy.
        /// </summary>
        void reload()
        {
            MyBounds = EffectSourceSurface.Bounds;
            Bitmap flat = new RenderArgs(EffectSourceSurface).Bitmap;
            LargeBmp = new Bitmap(flat.Width, flat.Height);
            using (Graphics g = Graphics.FromImage(LargeBmp))
            {
                g.DrawImage(flat, 0, 0);
            }
            flat.Dispose();
        }
        private void EffectPluginConfigDialog_Load(object sender, EventArgs e)
        {
            // Must run before sizer below, because it sets MyBounds.
            reload();
            Version myVer = Assembly.GetExecutingAssembly().GetName().Version;
            // Window title is the effect name followed by the four-part assembly version.
            Text = EffectPlugin.StaticName +
                  " ver. " +
                  myVer.Major + "." +
                  myVer.Minor + "." +
                  myVer.Build + "." +
                  myVer.Revision;
            PanBase = sizer(MyBounds, PreviewPanel.ClientRectangle, Point.Empty);
            LoadProxies();
        }

        /// <summary>
        /// Both arrays must list their controls in the same order. The generic handlers find a pair
        /// by matching Name and then use that index on the other array.
        /// </summary>
        private void LoadProxies()
        {
            TrackBar[] Tlink = { Rise, Light, distance, Zoom, level, DOF, Atmos };
            Array.Copy(Tlink, TBLink, 7);

            NumericUpDown[] NUlink = { Risetxt, Lighttxt, distancetxt, Zoomtxt, leveltxt, DOFText, AtmosTxt };
            Array.Copy(NUlink, NULink, 7);
        }

        /// <summary>
        /// Composes the optional source image with LargeBmp drawn over it. In pass mode the result
        /// goes to passClass.nugget; otherwise it is painted, scaled into PanBase, onto
        /// PreviewPanel. Nothing happens while bypass is set. Any exception is swallowed, and bmap
        /// is disposed on both paths.
        /// </summary>
        public void DrawGraphics(bool passImage)
        {
            if (bypass) return;
            Rectangle dRect = MyBounds;
            Bitmap bmap = new Bitmap(dRect.Width, dRect.Height);
            try
            {
                using (Graphics g = Graphics.FromImage(bmap))
                {
                    g.CompositingMode = CompositingMode.SourceOver;
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    if (OverLay.Checked)
                    {
                        using (RenderArgs originalArgs = new RenderArgs(EffectSourceSurface))
                        using (Bitmap originalBmp = originalArgs.Bitmap)
                        {
                            g.DrawImage(originalBmp, 0, 0);
                        }
                    }
                    g.DrawImage(LargeBmp, 0, 0);
                    if (passImage)
                    {
                        passClass.nugget = new Bitmap(LargeBmp);
                        passClass.nugget = (Bitmap)bmap.Clone();
                    }
                    else
                    {
                        // Draws straight onto the panel outside a Paint event, so the image lasts
                        // only until the panel next repaints, which calls back here.
                        using (Graphics gPanel = PreviewPanel.CreateGraphics())
                        {
                            gPanel.CompositingMode = CompositingMode.SourceCopy;
                            gPanel.DrawImage(bmap, PanBase);
                        }
                    }
                }
                bmap.Dispose();
            }
            catch
            {
                bmap.Dispose();
            }
        }

        /// <summary>
        /// Fits src inside dst, keeping its aspect ratio, and centres it. For src 1000×500 in dst
        /// 600×393: width 600, height 300, top (393-300)/2 = 46, giving (0,46,600,300). For src
        /// 400×800: height 393, width 196.5, left 201.75, giving (201,0,196,393).
        /// </summary>
        private Rectangle sizer(Rectangle src, Rectangle dst, Point offset)
        {
            float yOfs = 0.0f, xOfs = 0.0f, xBase = 0.0f, yBase = 0.0f;
            float X = src.Width;
            float Y = src.Height;
            if (Y < X)
            {
                xBase = (float)dst.Width;
                yBase = (float)xBase * (Y / X);
                if (dst.Height < yBase)
                {
                    yBase = (float)dst.Height;
                    xBase = yBase * (X / Y);
                }
            }
            else
            {
                yBase = (float)dst.Height;
                xBase = (float)yBase * (X / Y);
                if (dst.Width < xBase)
                {
                    xBase = (float)dst.Width;
                    yBase = xBase * (Y / X);
                }
            }
            yOfs = ((float)dst.Height - yBase) / 2 + (float)offset.Y;
            xOfs = ((float)dst.Width - xBase) / 2 + (float)offset.Y;
            return new Rectangle((int)xOfs, (int)yOfs, (int)xBase, (int)yBase);
        }
        private void EffectPluginConfigDialog_Shown(object sender, EventArgs e)
        {
            // Disables LockOut-tagged controls and any tagged "Texture" until a map is loaded.
            // Untagged controls such as Get Map stay enabled.
            LockOut(false, "LockOut");
            LockOut(false, "Texture");
            bypass = false;
            DrawGraphics(false);
            // Forces a full garbage collection after the first draw.
            GC.Collect();
        }

        /// <summary>
        /// The last folder used is kept under HKCU\MellaTia as ThirdDimPath. The Personal folder is
        /// used when that value is missing, no longer exists, or cannot be read. On cancel this
        /// returns string.Empty, which callers test for.
        /// </summary>
        public string GetFileName()
        {
            OpenFileDialog MyDialog = new OpenFileDialog();
            string defPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            RegistryKey rk = Registry.CurrentUser.OpenSubKey("MellaTia");
            if (rk != null)
            {
                try
                {
                    defPath = (string)rk.GetValue("ThirdDimPath");
                    if (!Directory.Exists(defPath))
                    {
                        defPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    }
                }
                catch
                {
                    defPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
            }
            MyDialog.InitialDirectory = defPath;
            MyDialog.Filter = "Image Files(*.PNG;*.BMP;*.JPG;*.GIF)|*.PNG;*.BMP;*.JPG;*.GIF|All files (*.*)|*.*";
            MyDialog.FilterIndex = 1;
            MyDialog.RestoreDirectory = false;
            if (MyDialog.ShowDialog() == DialogResult.OK)
            {
                // Each successful pick stores its folder, so the next dialog opens there.
                RegistryKey subkey = Registry.CurrentUser.CreateSubKey("MellaTia");
                subkey.SetValue("ThirdDimPath", Path.GetDirectoryName(MyDialog.FileName));
                subkey.Close();
                return MyDialog.FileName;
            }
            return string.Empty;
        }
        /// <summary>
        /// Enables or disables every control whose Tag text equals key. Controls only lists direct
        /// children, so the form and each panel are walked separately; TPanel, nested inside
        /// ePanel, needs its own loop.
        /// </summary>
        private void LockOut(bool bEnabled, string key)
        {
            foreach (Control myControl in this.Controls)
            {
                if (myControl.Tag != null && myControl.Tag.ToString() == key)
                {
                    myControl.Enabled = bEnabled;
                }
            }
            foreach (Control myControl in bPanel.Controls)
            {
                if (myControl.Tag != null && myControl.Tag.ToString() == key)
                {
                    myControl.Enabled = bEnabled;
                }
            }
            foreach (Control myControl in cPanel.Controls)
            {
                if (myControl.Tag != null && myControl.Tag.ToString() == key)
                {
                    myControl.Enabled = bEnabled;
                }
            }
            foreach (Control myControl in dPanel.Controls)
            {
                if (myControl.Tag != null && myControl.Tag.ToString() == key)
                {
                    myControl.Enabled = bEnabled;
                }
            }
            foreach (Control myControl in ePanel.Controls)
            {
                if (myControl.Tag != null && myControl.Tag.ToString() == key)
                {
                    myControl.Enabled = bEnabled;
                }
            }
            foreach (Control myControl in fPanel.Controls)
            {
                if (myControl.Tag != null && myControl.Tag.ToString() == key)
                {
                    myControl.Enabled = bEnabled;
                }
            }
            foreach (Control myControl in TPanel.Controls)
            {
                if (myControl.Tag != null && myControl.Tag.ToString() == key)
                {
                    myControl.Enabled = bEnabled;
                }
            }
        }

        private void map_Click(object sender, EventArgs e)
        {
            string path = GetFileName();
            if (path != string.Empty)
            {
                Bitmap tempMap = null;
                try
                {
                    tempMap = new Bitmap(path);
                    // Any pixel format whose name contains "Indexed" is rejected, as is any image
                    // under 10 pixels on either side.
                    string pxStr = tempMap.PixelFormat.ToString();
                    if (pxStr.Contains("Indexed"))
                    {
                        MessageBox.Show("Bad File Format - Indexed Images not allowed!!");
                        return;
                    }
                    if (tempMap.Width < 10 | tempMap.Height < 10)
                    {
                        MessageBox.Show("Images less 10 pixels not allowed!!");
                        return;
                    }
                }
                catch
                {
                    MessageBox.Show("Bad File Format - Indexed Images not allowed!!");
                    return;
                }
                // A map that passes the checks replaces PreMap, and all LockOut-tagged controls
                // are enabled. The texture is reset to a copy of the new map, so PreTexture always
                // matches the map's size.
                PreMap = tempMap;
                LockOut(true, "LockOut");
                MapLED.BackColor = Color.Lime;
                PreTexture = new Bitmap(PreMap.Width, PreMap.Height);
                PreTexture = (Bitmap)PreMap.Clone();
                // Lets the LED and enabled controls repaint before a possibly long render.
                Application.DoEvents();
                if (AutoRender.Checked && !bypass)
                {
                    Render3D(sender, ++streams);
                }
            }
        }
        /// <summary>
        /// Draws the chosen image into the existing PreTexture, so a map must be loaded first. The
        /// Get Texture button is tagged LockOut and is only enabled after map_Click succeeds. The
        /// checks match map_Click.
        /// </summary>
        private void texture_Click(object sender, EventArgs e)
        {
            string path = GetFileName();
            if (path != string.Empty)
            {
                Bitmap tempTexture = null;
                try
                {
                    tempTexture = new Bitmap(path);
                    string pxStr = tempTexture.PixelFormat.ToString();
                    if (pxStr.Contains("Indexed"))
                    {
                        MessageBox.Show("Bad File Format - Indexed Images not allowed!!");
                        return;
                    }
                    if (tempTexture.Width < 10 | tempTexture.Height < 10)
                    {
                        MessageBox.Show("Images less 10 pixels not allowed!!");
                        return;
                    }
                }
                catch
                {
                    MessageBox.Show("Bad File Format!!");
                    return;
                }
                TxLED.BackColor = Color.Lime;
                using (Graphics g = Graphics.FromImage(PreTexture))
                {
                    g.Clear(Color.Transparent);
                    g.CompositingMode = CompositingMode.SourceOver;
                    // Tiled textures keep their native size, so a 64×64 image repeats 8×8 times
                    // over a 512×512 map; otherwise the image is stretched once over the whole
                    // map.
                    if (TileImage.Checked)
                    {
                        TextureBrush tBrush = new TextureBrush(tempTexture);
                        g.FillRectangle(tBrush, new Rectangle(Point.Empty, PreTexture.Size));
                        tBrush.Dispose();
                    }
                    else
                    {
                        g.DrawImage(tempTexture, new Rectangle(Point.Empty, PreTexture.Size));
                    }
                }
                tempTexture.Dispose();
                Application.DoEvents();
                if (AutoRender.Checked && !bypass)
                {
                    Render3D(sender, ++streams);
                }
            }
        }
        /// <summary>
        /// Mirrors a slider into its number box and renders. Setting the box does not loop back,
        /// because its handlers only fire on user key and mouse events.
        /// </summary>
        private void GenericTrkValueChanged(object sender, EventArgs e)
        {
            if (bypass) return;
            for (int i = 0; i < 7; i++)
            {
                if ((sender as TrackBar).Name == TBLink[i].Name)
                {
                    if (NULink[i].Value != TBLink[i].Value)
                    {
                        NULink[i].Value = TBLink[i].Value;
                        if (AutoRender.Checked && !bypass)
                        {
                            Render3D(sender, ++streams);
                        }
                    }
                    break;
                }
            }
        }
        private void GenericUPDnKeyValueChanged(object sender, KeyEventArgs e)
        {
            GenericUPDnValueChanged(sender);
        }
        private void GenericUPDnMouseValueChanged(object sender, MouseEventArgs e)
        {
            GenericUPDnValueChanged(sender);
        }
        private void GenericUPDnValueChanged(object sender)
        {
            if (bypass) return;
            for (int i = 0; i < 7; i++)
            {
                if ((sender as NumericUpDown).Name == NULink[i].Name)
                {
                    // Setting the slider here raises GenericTrkValueChanged. The values already
                    // match by then, so it does not render a second time. The decimal is truncated
                    // to int.
                    if (TBLink[i].Value != (int)NULink[i].Value)
                    {
                        TBLink[i].Value = (int)NULink[i].Value;
                        if (AutoRender.Checked && !bypass)
                        {
                            Render3D(sender, ++streams);
                        }
                    }
                    break;
                }
            }
        }
        private void RenderButton_Click(object sender, EventArgs e)
        {
            // Renders whether AutoDraw is on or off.
            Render3D(sender, ++streams);
        }
        private void stopbutton_Click(object sender, EventArgs e)
        {
            // Puts the counter at -1, so any pending Render3D whose ticket no longer matches
            // returns early; the next request gets ticket 0. The renderer receives streams by
            // reference, so it can see this value.
            streams = -1;
        }

        private void Radio_CheckedChanged(object sender, EventArgs e)
        {
            (sender as RadioButton).Refresh();
            Application.DoEvents();
            // Switching radio buttons raises CheckedChanged on both the old and the new button.
            // Only the newly checked one renders, giving one render per switch.
            if (AutoRender.Checked && !bypass && (sender as RadioButton).Checked)
            {
                Render3D(sender, ++streams);
            }
        }
        private void Generic_CheckedChanged(object sender, EventArgs e)
        {
            (sender as CheckBox).Refresh();
            Application.DoEvents();
            if (AutoRender.Checked && !bypass)
            {
                Render3D(sender, ++streams);
            }
        }
        private void ppSz_ValueChanged(object sender, EventArgs e)
        {
            if (AutoRender.Checked && !bypass)
            {
                Render3D(sender, ++streams);
            }
        }

        /// <summary>
        /// bypass stays raised while every control is reset, so none of the assignments renders.
        /// Number boxes are set through Text, and Zoom is reset to 500. Tilt -100 puts TRshift.Y at
        /// 0.2. It ends with one render whatever the AutoDraw setting.
        /// </summary>
        private void Resetbutton_Click(object sender, EventArgs e)
        {
            bypass = true;
            Light.Value = 0;
            Lighttxt.Text = Light.Value.ToString();

            Tilt = -100;
            TRshift.Y = (float)Tilt / -500;
            Tilttxt.Text = Tilt.ToString();

            distance.Value = 5;
            distancetxt.Text = distance.Value.ToString();

            Rise.Value = 50;
            Risetxt.Text = Rise.Value.ToString();

            Zoom.Value = TiltMaximum;
            Zoomtxt.Text = Zoom.Value.ToString();

            level.Value = 0;
            leveltxt.Text = level.Value.ToString();

            DOF.Value = 0;
            DOFText.Text = DOF.Value.ToString();

            Atmos.Value = 0;
            AtmosTxt.Text = Atmos.Value.ToString();

            OverLay.Checked = true;
            rbMesh.Checked = true;
            rbTexture.Checked = false;
            rbPixels.Checked = false;
            LoRez.Checked = false;
            Inverter.Checked = false;
            CastShadow.Checked = false;
            FogColor.BackColor = Color.White;
            HiLight.Value = 2;
            TileImage.Checked = false;
            SunPos = new PointF(0, 0);
            shift = SunPos;

            Rotate = 0;
            TRshift.X = (float)Rotate / -1000;
            RotateTx.Text = Rotate.ToString();

            Sun.Refresh();
            tiltRot.Refresh();
            
            bypass = false;
            Render3D(sender, ++streams);
        }

        /// <summary>
        /// If a drag leaves the pad with the left button still held, the capture is cleared and one
        /// render is made, because MouseUp will not arrive here.
        /// </summary>
        private void Sun_MouseLeave(object sender, EventArgs e)
        {
            if (AutoRender.Checked && Light.Value != 0)
            {
                if (CapSun.Button == MouseButtons.Left)
                {
                    CapSun = new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0);
                    Render3D(sender, ++streams);
                }
            }
        }
        private void Sun_MouseUp(object sender, MouseEventArgs e)
        {
            if (AutoRender.Checked && Light.Value != 0)
            {
                // Only a release inside the pad renders; releases outside are handled by
                // MouseLeave.
                if ((sender as Panel).ClientRectangle.Contains(e.Location))
                {
                    CapSun = e;
                    Render3D(sender, ++streams);
                }

            }
        }

        /// <summary>
        /// Moves the sun marker by the cursor delta since the last event, scaled by 1/64, so
        /// dragging across the full 64-pixel pad moves it by 1. From (0.5, 0), a 16-pixel move
        /// right gives 0.75. A step that lands on or outside the unit circle is undone: (0.75, 0.7)
        /// has radius about 1.03, so shift returns to its old value.
        /// </summary>
        private void Sun_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if ((sender as Panel).ClientRectangle.Contains(e.Location))
                {
                    PointF oldVal = shift;
                    shift.X += (float)(e.X - CapSun.X) * 0.015625f;
                    shift.X = shift.X > 1 ? 1 : shift.X < -1 ? -1 : shift.X;

                    shift.Y += (float)(e.Y - CapSun.Y) * 0.015625f;
                    shift.Y = shift.Y > 1 ? 1 : shift.Y < -1 ? -1 : shift.Y;

                    if (Math.Sqrt(shift.X * shift.X + shift.Y * shift.Y) >= 1.0f)
                    {
                        shift = oldVal;
                    }

                    // The capture is updated even when the step was undone, so the next delta is
                    // measured from the current cursor.
                    CapSun = e;
                    Sun.Refresh();
                    // Setting Text does not fire the boxes' key and mouse handlers, so no render
                    // happens during the drag; the render comes on MouseUp or MouseLeave.
                    offXText.Text = shift.X.ToString();
                    offYText.Text = shift.Y.ToString();
                    SunPos = shift;
                }
            }
        }

        /// <summary>
        /// Records the drag start point for the first delta.
        /// </summary>
        private void Sun_MouseDown(object sender, MouseEventArgs e)
        {
            CapSun = e;
        }
        private void tiltRot_MouseDown(object sender, MouseEventArgs e)
        {
            CapTR = e;
        }
        private void tiltRot_MouseLeave(object sender, EventArgs e)
        {
            if (AutoRender.Checked)
            {
                if (CapTR.Button == MouseButtons.Left)
                {
                    CapTR = new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0);
                    Render3D(sender, ++streams);
                }
            }
        }

        /// <summary>
        /// Same drag scheme as the sun pad but scaled by 1/128, so a full 64-pixel sweep moves the
        /// marker by 0.5. Each axis is clamped to -1..1 with no circle limit. The marker is
        /// converted back to angles: Y 0.2 gives Tilt -100, and X -0.5 gives Rotate 500.
        /// </summary>
        private void titlRot_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if ((sender as Panel).ClientRectangle.Contains(e.Location))
                {
                    TRshift.X += (float)(e.X - CapTR.X) * 0.0078125f;
                    TRshift.X = TRshift.X > 1 ? 1 : TRshift.X < -1 ? -1 : TRshift.X;
                    TRshift.Y += (float)(e.Y - CapTR.Y) * 0.0078125f;
                    TRshift.Y = TRshift.Y > 1 ? 1 : TRshift.Y < -1 ? -1 : TRshift.Y;
                    CapTR = e;
                    tiltRot.Refresh();

                    int valueTilt = (int)(TRshift.Y * (-500));
                    int valueRotate = (int)(TRshift.X * (-1000));
                    Tilt = valueTilt;
                    Rotate = valueRotate;
                    Tilttxt.Text = Tilt.ToString();
                    RotateTx.Text = Rotate.ToString();
                }
            }
        }
        private void titlRot_MouseUp(object sender, MouseEventArgs e)
        {
            if (AutoRender.Checked)
            {
                if ((sender as Panel).ClientRectangle.Contains(e.Location))
                {
                    CapTR = e;
                    Render3D(sender, ++streams);
                }
            }
        }

        /// <summary>
        /// Shared painter for both pads; the panel named "Sun" uses shift, and any other uses
        /// TRshift. Each pad shows two curves through five points, a horizontal one bowed
        /// vertically by xy.Y and a vertical one bowed horizontally by xy.X. At zero both are
        /// straight lines through the centre (32, 32); xy.Y = 0.5 moves the middle point of the
        /// horizontal curve to y = 48.
        /// </summary>
        private void SunTilt_Paint(object sender, PaintEventArgs e)
        {
            using (Pen p = new Pen(Color.DarkRed))
            {
                PointF xy = TRshift;
                if ((sender as Panel).Name == "Sun")
                {
                    xy = shift;
                }
                p.Width = 0.5f;
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                PointF[] points1 = {
                                new PointF(-1.0f, 32.0f),
                                new PointF( 8.372583f, 0.70710677f * xy.Y * 32 + 32),
                                new PointF(32.0f, xy.Y * 32 + 32),
                                new PointF(53.62742f, 0.70710677f * xy.Y * 32 + 32),
                                new PointF(64.0f, 32.0f)};
                e.Graphics.DrawCurve(p, points1, .66f);
                p.Color = Color.Blue;
                PointF[] points2 = {
                                new PointF(32.0f, 0),
                                new PointF(0.70710677f * xy.X * 32 + 32, 8.372583f),
                                new PointF(xy.X * 32 + 32, 32),
                                new PointF(0.70710677f * xy.X * 32 + 32, 53.62742f),
                                new PointF(32, 63)};
                e.Graphics.DrawCurve(p, points2, .66f);
            }
        }
        private void offXText_MouseTextChanged(object sender, MouseEventArgs e)
        {
            offXText_TextChanged(sender);
        }

        private void offXText_KeyTextChanged(object sender, KeyEventArgs e)
        {
            offXText_TextChanged(sender);
        }

        /// <summary>
        /// Writes the box value into shift and redraws the pad even while bypass is set; only the
        /// render is skipped. Values come from the box's -1..1 range without the unit-circle limit
        /// applied while dragging.
        /// </summary>
        private void offXText_TextChanged(object sender)
        {
            shift.X = (float)offXText.Value;
            SunPos = new PointF(shift.X, shift.Y);
            Sun.Refresh();
            if (bypass) { return; }
            if (AutoRender.Checked && !bypass)
            {
                Render3D(sender, ++streams);
            }
        }
        private void offYText_MouseTextChanged(object sender, MouseEventArgs e)
        {
            offYText_TextChanged(sender);
        }

        private void offYText_KeyTextChanged(object sender, KeyEventArgs e)
        {
            offYText_TextChanged(sender);
        }

        private void offYText_TextChanged(object sender)
        {
            shift.Y = (float)offYText.Value;
            SunPos = new PointF(shift.X, shift.Y);
            Sun.Refresh();
            if (bypass) { return; }
            if (AutoRender.Checked && !bypass)
            {
                Render3D(sender, ++streams);
            }
        }

        private void RotateTx_KeyValueChanged(object sender, KeyEventArgs e)
        {
            RotateTx_ValueChanged(sender);
        }

        private void RotateTx_MouseValueChanged(object sender, MouseEventArgs e)
        {
            RotateTx_ValueChanged(sender);
        }
        /// <summary>
        /// Keeps the Rotate field and the pad marker in step with the box. Rotate 500 puts
        /// TRshift.X at -0.5.
        /// </summary>
        private void RotateTx_ValueChanged(object sender)
        {
            if (bypass)
            {
                return;
            }
            Rotate = (int)RotateTx.Value;
            TRshift.X = (float)RotateTx.Value / -1000;
            tiltRot.Refresh();
            if (AutoRender.Checked && !bypass)
            {
                Render3D(sender, ++streams);
            }
        }

        /// <summary>
        /// Tilt equivalent of RotateTx_ValueChanged. Tilt 250 puts TRshift.Y at -0.5.
        /// </summary>
        private void Tilttxt_ValueChanged(object sender)
        {
            if (bypass)
            {
                return;
            }
            TRshift.Y = (float)Tilttxt.Value / -500;
            Tilt = (int)Tilttxt.Value;
            tiltRot.Refresh();

            if (AutoRender.Checked && !bypass)
            {
                Render3D(sender, ++streams);
            }
        }
        private void Tilttxt_KeyValueChanged(object sender, KeyEventArgs e)
        {
            Tilttxt_ValueChanged(sender);
        }

        private void Tilttxt_MouseValueChanged(object sender, MouseEventArgs e)
        {
            Tilttxt_ValueChanged(sender);
        }
        private void Render3D(object sender, int source)
        {
            // Drops a request whose ticket is no longer current, for example after Stop set
            // streams to -1 or a newer request took a higher ticket.
            if (streams != source) return;
            // Passes the bitmaps and progress bar by reference and every setting by value. HiLight
            // is scaled by 1000, as in the token.
            MyUtils.Renderer3D(sender,
            source,
            ref streams,
            ref LargeBmp,
            ref PreMap,
            ref PreTexture,
            ref progressBar1,
            distance.Value,
            Zoom.Value,
            Tilt,
            Rotate,
            Rise.Value,
            level.Value,
            Light.Value,
            DOF.Value,
            Atmos.Value,
            (int)(HiLight.Value * 1000),
            SunPos,
            FogColor.BackColor,
            LoRez.Checked,
            Inverter.Checked,
            rbPixels.Checked,
            rbTexture.Checked,
            CastShadow.Checked,
            FourtoOne.Checked);
            // After the renderer returns, the preview is redrawn, the progress bar is cleared and
            // a full collection is forced.
            DrawGraphics(false);
            progressBar1.Value = 0;
            GC.Collect();
        }

        /// <summary>
        /// Repaints the composite whenever the panel is invalidated; DrawGraphics itself does
        /// nothing while bypass is set.
        /// </summary>
        private void PreviewPanel_Paint(object sender, PaintEventArgs e)
        {
            DrawGraphics(false);
        }

        /// <summary>
        /// Paints only 12-pixel LemonChiffon frames around the two pads and a band below fPanel.
        /// The base background painting is not called.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            using (Pen p = new Pen(Color.LemonChiffon))
            {
                p.Width = 12.0f;
                Rectangle r3 = new Rectangle(Sun.Left - 12, Sun.Top - 12, Sun.Width + 24, Sun.Height + 24);
                e.Graphics.DrawRectangle(p, r3);
                r3 = new Rectangle(tiltRot.Left - 12, tiltRot.Top - 12, tiltRot.Width + 24, tiltRot.Height + 24);
                e.Graphics.DrawRectangle(p, r3);
                r3 = new Rectangle(0, fPanel.Bottom, ClientSize.Width, ClientSize.Height - fPanel.Bottom);
                e.Graphics.DrawRectangle(p, r3);
            }
        }
    }
}

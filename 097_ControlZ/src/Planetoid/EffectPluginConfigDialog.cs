/*
 * Builds and runs the settings dialog for a layered planet-texture effect in Paint.NET. It has
 * tabs for ocean and shallows, land, forests, mountains, low cloud, high cloud, 3D and lighting, a
 * text summary of the settings, and an HTML help page. Most control handlers follow the same three
 * steps: write the control's value into static fields on PrineNex.EffectPlugin, rebuild the
 * summary with UpdateSettingsTab, then call FinishTokenUpdate so the EffectPluginConfigToken is
 * refilled by InitTokenFromDialog. InitDialogFromToken does the reverse, restoring every control
 * from a saved token. A timer reads the form's Tag as a percentage and drives a progress bar and
 * picture that hide themselves once the value reaches 100.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ControlZ;
using System.Drawing.Imaging;

namespace Planetoid
{
    /// <summary>
    /// This is the settings dialog for the Planetoid effect. Each control writes its value both to
    /// the static PrineNex.EffectPlugin fields and, through FinishTokenUpdate, to an
    /// EffectPluginConfigToken.
    /// </summary>
    public class EffectPluginConfigDialog : PaintDotNet.Effects.EffectConfigDialog
    {
        /// <summary>
        /// Ends the dialog with DialogResult.OK after one last token update; see buttonOK_Click.
        /// </summary>
        private Button buttonOK;
        private LinkLabel linkLabel1;
        private TabControl tabControl1;
        private TabPage tabPage1;
        /// <summary>
        /// Builds the controls only; token handling is left to the base class overrides below.
        /// </summary>
        public EffectPluginConfigDialog()
        {
            InitializeComponent();
        }
        private TabPage tabPage2;
        private TabPage tabPage3;
        private TabPage tabPage4;
        private TabPage tabPage5;
        private TabPage tabPage6;
        private TabPage tabPage7;
        private ProgressBar progressBar1;
        private TabPage tabPage8;
        private WebBrowser webBrowser1;
        /// <summary>
        /// Ocean colour wheel; its colorval goes to PrineNex.EffectPlugin.OceanColor and to
        /// token_OceanColor.
        /// </summary>
        private Controlz.ColorWheelTR colorwheelOcean;

        /// <summary>
        /// The top track is Size (token_shallowSize) and the bottom track is Coverage
        /// (token_shallowFrequency); both tracks range from 1 to 100 and start at 50.
        /// </summary>
        private ControlZ.DoubleTrack shallowSize_Coverage;
        private GroupBox groupboxShallowRegions;
        /// <summary>
        /// The top track is Sharpness, stored as Shallows.Persistence, with a range of 1 to 100.
        /// The bottom track is Opacity, with a range of 1 to 255 and a default of 64, the only
        /// shallow track that goes past 100.
        /// </summary>
        private ControlZ.DoubleTrack shallowEdge_Opacity;
        /// <summary>
        /// Roller ball that supplies three floats: Ring (light focus), Rotation and Tilt. They
        /// start at 0, -135 and 50, the same values buttonResetLighting_Click restores.
        /// </summary>
        private ControlZ.RollerBallTR rollerBall_Lighting;
        private GroupBox groupBoxOcean;
        private Label labelShallowOpacity;
        private Label labelShallowEdge;
        private Label labelShallowCoverage;
        private Label labelShallowSize;
        private GroupBox groupBox_3DvsFlat;
        private RadioButton radioButton_3D;
        private RadioButton radioButton_2D;
        private GroupBox groupBox_3D_Lighting;
        private Label label_LightingRollControl;
        private Label label_LensFocalLength;
        private Label label_LightIntensity;
        private Button button_ReseedShallows;
        private GroupBox groupBoxLandColor;
        private ColorWheelTR colorWheelLand;
        private GroupBox groupBoxLandParameters;
        private Button button_ReseedLand;
        private Label label3;
        private Label label4;
        private ControlZ.DoubleTrack doubleTrackLandSizeCoverage;
        private GroupBox groupBoxForestParameters;
        private Button button_ReseedMountain;
        private Label label1;
        private Label label2;
        private ControlZ.DoubleTrack doubleTrackForestSizeCoverage;
        private GroupBox groupBoxForestColor;
        private Controlz.ColorWheelTR colorWheelForestColor;
        private Button buttonResetOceanColorWheel;
        private Button buttonResetLandColor;
        private Button buttonResetForestColor;
        private GroupBox groupBoxMountainParameters;
        private Button buttonReseedMountains;
        private Label label5;
        private Label label6;
        private ControlZ.DoubleTrack doubleTrackMountainSizeCoverage;
        private GroupBox groupBoxMountainColor;
        private Button buttonResetMountainColor;
        private Controlz.ColorWheelTR colorWheelMountainColor;
        private GroupBox groupBoxLowCloudColor;
        private Button buttonResetLowcloudColor;
        private Controlz.ColorWheelTR colorWheelLowCloudColor;
        private GroupBox groupBoxLowCloudParameters;
        private Button buttonReseedLowClouds;
        private Label label7;
        private Label label8;
        private Label label9;
        private Label label10;
        private ControlZ.DoubleTrack doubleTrackLowCloudEdgeOpacity;
        private ControlZ.DoubleTrack doubleTrackLowCloudSizeCoverage;
        private GroupBox groupBoxHighCloudColor;
        private Button buttonResetHighCloudColor;
        private Controlz.ColorWheelTR colorWheelHighCloudColor;
        private GroupBox groupBoxHighCloudParameters;
        private Button buttonReseedHighCloud;
        private Label label11;
        private Label label12;
        private Label label13;
        private Label label14;
        private ControlZ.DoubleTrack doubleTrackHighCloudEdgeOpacity;
        private ControlZ.DoubleTrack doubleTrackHighCloudSizeCoverage;
        /// <summary>
        /// Each hide checkbox disables its feature's group boxes. The hidden state reaches the
        /// effect only through a token_hide flag, because no static field is written for it.
        /// </summary>
        private CheckBox checkBoxHideOcean;
        private CheckBox checkBoxHideShallows;
        private CheckBox checkBoxHideLand;
        private CheckBox checkBoxHideForests;
        private CheckBox checkBoxHideMountains;
        private CheckBox checkBoxHideLowClouds;
        private CheckBox checkBoxHideHighClouds;
        private TabPage tabPage9;
        /// <summary>
        /// A single PrintDocument is reused for every print. buttonPrintSettings_Click re-attaches
        /// its PrintPage handler each time.
        /// </summary>
        private System.Drawing.Printing.PrintDocument document = new System.Drawing.Printing.PrintDocument();
        /// <summary>
        /// The print dialog is bound to the shared document just before it is shown.
        /// </summary>
        private PrintDialog dialog = new PrintDialog();
        private PictureBox pictureBox1;
        /// <summary>
        /// The top track is the lens focal length (1 to 100, default 37) and the bottom track is
        /// the light intensity (1 to 100, default 50). The static field gets the focal length
        /// divided by 100, while the token keeps the raw integer.
        /// </summary>
        private ControlZ.DoubleTrack doubleTrackLens_Light;
        private Button buttonResetLighting;
        /// <summary>
        /// Multiline text box that UpdateSettingsTab rewrites in full; the Copy and Print buttons
        /// read its current Text.
        /// </summary>
        private TextBox textBox_Settings;
        private Button buttonPrintSettings;
        private Button buttonCopySettingstoClipboard;
        /// <summary>
        /// Windows Forms timer with the default 100 ms interval. InitTokenFromDialog enables it and
        /// timer1_Tick disables it once progress reaches 100.
        /// </summary>
        private Timer timer1;
        private System.ComponentModel.IContainer components;
        private GroupBox groupBoxAA_Level;
        /// <summary>
        /// Offers five entries, None to Maximum, at indices 0 to 4. No item is preselected, so
        /// SelectedIndex stays -1 until a token or the user picks a level.
        /// </summary>
        private ComboBox comboBoxAALevel;
        private Button buttonCancel;
        /// <summary>
        /// Highest progress value seen since the last reset. Progress never moves backwards while a
        /// render is running.
        /// </summary>
        private int hival = 0;

        /// <summary>
        /// Creates the starting token with whatever defaults the EffectPluginConfigToken
        /// constructor sets.
        /// </summary>
        protected override void InitialInitToken()
        {
            theEffectToken = new EffectPluginConfigToken();
        }
        /// <summary>
        /// Copies every control value into the token. Each FinishTokenUpdate call in this class
        /// passes through here, so every UI change also restarts the progress display at the end.
        /// </summary>
        protected override void InitTokenFromDialog()
        {

            // EffectToken must be an EffectPluginConfigToken, or the cast throws
            // InvalidCastException.
            EffectPluginConfigToken token = (EffectPluginConfigToken)EffectToken;

            token.token_hideOcean = checkBoxHideOcean.Checked;
            token.token_hideShallow = checkBoxHideShallows.Checked;
            token.token_hideLand = checkBoxHideLand.Checked;
            token.token_hideForest = checkBoxHideForests.Checked;
            token.token_hideMountain = checkBoxHideMountains.Checked;
            token.token_hideLowCloud = checkBoxHideLowClouds.Checked;
            token.token_hideHighCloud = checkBoxHideHighClouds.Checked;

            // Colour wheels hand over Color values directly, alpha included.
            token.token_OceanColor = colorwheelOcean.colorval;
            token.token_LandColor = colorWheelLand.colorval;
            token.token_ForestColor = colorWheelForestColor.colorval;
            token.token_MountainColor = colorWheelMountainColor.colorval;
            token.token_LowCloudColor = colorWheelLowCloudColor.colorval;
            token.token_HighCloudColor = colorWheelHighCloudColor.colorval;

            // Every double track contributes two fields, the top value and the bottom value. The
            // token names sometimes differ from the static fields the handlers write. For example,
            // land's top value is token_landSize here but Land.Frequency in
            // doubleTrackLandSizeCoverage_ValueChanged.
            token.token_shallowSize = shallowSize_Coverage.TopValue;
            token.token_shallowFrequency = shallowSize_Coverage.BottomValue;
            token.token_shallowSharpness = shallowEdge_Opacity.TopValue;
            token.token_shallowOpacity = shallowEdge_Opacity.BottomValue;

            token.token_landSize = doubleTrackLandSizeCoverage.TopValue;
            token.token_landFrequency = doubleTrackLandSizeCoverage.BottomValue;
            token.token_forestSize = doubleTrackForestSizeCoverage.TopValue;
            token.token_forestFrequency = doubleTrackForestSizeCoverage.BottomValue;
            token.token_mountainSize = doubleTrackMountainSizeCoverage.TopValue;
            token.token_mountainFrequency = doubleTrackMountainSizeCoverage.BottomValue;
            token.token_lowcloudCoverage = doubleTrackLowCloudSizeCoverage.TopValue;
            token.token_lowcloudFrequency = doubleTrackLowCloudSizeCoverage.BottomValue;
            token.token_lowcloudPersistence = doubleTrackLowCloudEdgeOpacity.TopValue;
            token.token_lowcloudDensity = doubleTrackLowCloudEdgeOpacity.BottomValue;
            token.token_highcloudCoverage = doubleTrackHighCloudSizeCoverage.TopValue;
            token.token_highcloudFrequency = doubleTrackHighCloudSizeCoverage.BottomValue;
            token.token_highcloudPersistence = doubleTrackHighCloudEdgeOpacity.TopValue;
            token.token_highcloudDensity = doubleTrackHighCloudEdgeOpacity.BottomValue;

            // Only the 3D button is read, because the two radio buttons share a group box and are
            // exclusive. False means a 2D map.
            token.token_render3D = radioButton_3D.Checked;
            // Stored as the raw slider integer (for example 37). The static LensFocalLength holds
            // the same value divided by 100 (0.37).
            token.token_LensFocalLength = doubleTrackLens_Light.TopValue;
            token.token_LightFocus = rollerBall_Lighting.Ring;
            token.token_LightRotation = rollerBall_Lighting.Rotation;
            token.token_LightTilt = rollerBall_Lighting.Tilt;
            token.token_LightIntensity = doubleTrackLens_Light.BottomValue;

            // Stores the plain index, from -1 when nothing is selected up to 4. The static AALevel
            // set in comboBoxAALevel_SelectedIndexChanged holds the negated index instead.
            token.token_AALevel = comboBoxAALevel.SelectedIndex;


            //Reset the render progress display.
            progressBar1.Visible = true;
            // The picture and the bar appear together; timer1_Tick hides both again.
            pictureBox1.Visible = true;
            // Tag is the progress value that timer1_Tick polls. Both it and hival must drop to
            // zero here. Otherwise hival would keep the last run's 100, and the first tick would
            // disable the timer and hide the bar straight away.
            progressBar1.Value = 0;
            this.Tag = "0";
            hival = 0;
            // Starts polling. The timer stays on until hival reaches 100 or the form closes.
            timer1.Enabled = true;
        }
        /// <summary>
        /// Restores every control from a saved token, in the same field order InitTokenFromDialog
        /// writes them. Setting a CheckBox's Checked to a different value raises CheckedChanged, so
        /// the hide handlers can run part-way through this method and call FinishTokenUpdate before
        /// the later controls are restored.
        /// </summary>
        protected override void InitDialogFromToken(PaintDotNet.Effects.EffectConfigToken effectToken)
        {
            EffectPluginConfigToken token = (EffectPluginConfigToken)effectToken;

            checkBoxHideOcean.Checked = token.token_hideOcean;
            checkBoxHideShallows.Checked = token.token_hideShallow;
            checkBoxHideLand.Checked = token.token_hideLand;
            checkBoxHideForests.Checked = token.token_hideForest;
            checkBoxHideMountains.Checked = token.token_hideMountain;
            checkBoxHideLowClouds.Checked = token.token_hideLowCloud;
            checkBoxHideHighClouds.Checked = token.token_hideHighCloud;

            colorwheelOcean.colorval = token.token_OceanColor;
            colorWheelLand.colorval = token.token_LandColor;
            colorWheelForestColor.colorval = token.token_ForestColor;
            colorWheelMountainColor.colorval = token.token_MountainColor;
            colorWheelLowCloudColor.colorval = token.token_LowCloudColor;
            colorWheelHighCloudColor.colorval = token.token_HighCloudColor;

            shallowSize_Coverage.TopValue = token.token_shallowSize;
            shallowSize_Coverage.BottomValue = token.token_shallowFrequency;
            shallowEdge_Opacity.TopValue = token.token_shallowSharpness;
            shallowEdge_Opacity.BottomValue = token.token_shallowOpacity;

            doubleTrackLandSizeCoverage.TopValue = token.token_landSize;
            doubleTrackLandSizeCoverage.BottomValue = token.token_landFrequency;
            doubleTrackForestSizeCoverage.TopValue = token.token_forestSize;
            doubleTrackForestSizeCoverage.BottomValue = token.token_forestFrequency;
            doubleTrackMountainSizeCoverage.TopValue = token.token_mountainSize;
            doubleTrackMountainSizeCoverage.BottomValue = token.token_mountainFrequency;
            doubleTrackLowCloudSizeCoverage.TopValue = token.token_lowcloudCoverage;
            doubleTrackLowCloudSizeCoverage.BottomValue = token.token_lowcloudFrequency;
            doubleTrackLowCloudEdgeOpacity.TopValue = token.token_lowcloudPersistence;
            doubleTrackLowCloudEdgeOpacity.BottomValue = token.token_lowcloudDensity;
            doubleTrackHighCloudSizeCoverage.TopValue = token.token_highcloudCoverage;
            doubleTrackHighCloudSizeCoverage.BottomValue = token.token_highcloudFrequency;
            doubleTrackHighCloudEdgeOpacity.TopValue = token.token_highcloudPersistence;
            doubleTrackHighCloudEdgeOpacity.BottomValue = token.token_highcloudDensity;

            radioButton_3D.Checked = token.token_render3D;
            // The casts convert the token's stored values to the control property types. The focal
            // length goes back in as the raw 1 to 100 integer, not divided by 100.
            doubleTrackLens_Light.TopValue = (int)token.token_LensFocalLength;
            rollerBall_Lighting.Ring = (float)token.token_LightFocus;
            rollerBall_Lighting.Rotation = (float)token.token_LightRotation;
            rollerBall_Lighting.Tilt = (float)token.token_LightTilt;
            doubleTrackLens_Light.BottomValue = (int)token.token_LightIntensity;

            // Assigning a SelectedIndex outside -1 to 4 throws ArgumentOutOfRangeException. Valid
            // values raise SelectedIndexChanged when they change the selection, which also updates
            // the static AALevel.
            comboBoxAALevel.SelectedIndex = token.token_AALevel;
        }


        #region Generated Code


        /// <summary>
        /// Creates every control, sets its layout, limits and defaults, and wires its events. Both
        /// radio buttons share radioButton_2D_CheckedChanged, and the forest Reseed button
        /// (button_ReseedMountain) is wired to button_ReseedForest_Click. The high cloud density
        /// track is the only one whose minimum is 0. Each custom control's Load handler seeds the
        /// static fields from these defaults.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EffectPluginConfigDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.checkBoxHideShallows = new System.Windows.Forms.CheckBox();
            this.checkBoxHideOcean = new System.Windows.Forms.CheckBox();
            this.groupBoxOcean = new System.Windows.Forms.GroupBox();
            this.buttonResetOceanColorWheel = new System.Windows.Forms.Button();
            this.groupboxShallowRegions = new System.Windows.Forms.GroupBox();
            this.button_ReseedShallows = new System.Windows.Forms.Button();
            this.labelShallowOpacity = new System.Windows.Forms.Label();
            this.labelShallowEdge = new System.Windows.Forms.Label();
            this.labelShallowCoverage = new System.Windows.Forms.Label();
            this.labelShallowSize = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.checkBoxHideLand = new System.Windows.Forms.CheckBox();
            this.groupBoxLandParameters = new System.Windows.Forms.GroupBox();
            this.button_ReseedLand = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBoxLandColor = new System.Windows.Forms.GroupBox();
            this.buttonResetLandColor = new System.Windows.Forms.Button();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.checkBoxHideForests = new System.Windows.Forms.CheckBox();
            this.groupBoxForestParameters = new System.Windows.Forms.GroupBox();
            this.button_ReseedMountain = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBoxForestColor = new System.Windows.Forms.GroupBox();
            this.buttonResetForestColor = new System.Windows.Forms.Button();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.checkBoxHideMountains = new System.Windows.Forms.CheckBox();
            this.groupBoxMountainParameters = new System.Windows.Forms.GroupBox();
            this.buttonReseedMountains = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBoxMountainColor = new System.Windows.Forms.GroupBox();
            this.buttonResetMountainColor = new System.Windows.Forms.Button();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.checkBoxHideLowClouds = new System.Windows.Forms.CheckBox();
            this.groupBoxLowCloudColor = new System.Windows.Forms.GroupBox();
            this.buttonResetLowcloudColor = new System.Windows.Forms.Button();
            this.groupBoxLowCloudParameters = new System.Windows.Forms.GroupBox();
            this.buttonReseedLowClouds = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.checkBoxHideHighClouds = new System.Windows.Forms.CheckBox();
            this.groupBoxHighCloudColor = new System.Windows.Forms.GroupBox();
            this.buttonResetHighCloudColor = new System.Windows.Forms.Button();
            this.groupBoxHighCloudParameters = new System.Windows.Forms.GroupBox();
            this.buttonReseedHighCloud = new System.Windows.Forms.Button();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.tabPage7 = new System.Windows.Forms.TabPage();
            this.groupBox_3DvsFlat = new System.Windows.Forms.GroupBox();
            this.radioButton_3D = new System.Windows.Forms.RadioButton();
            this.radioButton_2D = new System.Windows.Forms.RadioButton();
            this.groupBox_3D_Lighting = new System.Windows.Forms.GroupBox();
            this.groupBoxAA_Level = new System.Windows.Forms.GroupBox();
            this.comboBoxAALevel = new System.Windows.Forms.ComboBox();
            this.buttonResetLighting = new System.Windows.Forms.Button();
            this.label_LightIntensity = new System.Windows.Forms.Label();
            this.label_LightingRollControl = new System.Windows.Forms.Label();
            this.label_LensFocalLength = new System.Windows.Forms.Label();
            this.tabPage9 = new System.Windows.Forms.TabPage();
            this.buttonPrintSettings = new System.Windows.Forms.Button();
            this.buttonCopySettingstoClipboard = new System.Windows.Forms.Button();
            this.textBox_Settings = new System.Windows.Forms.TextBox();
            this.tabPage8 = new System.Windows.Forms.TabPage();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.colorwheelOcean = new Controlz.ColorWheelTR();
            this.shallowEdge_Opacity = new ControlZ.DoubleTrack();
            this.shallowSize_Coverage = new ControlZ.DoubleTrack();
            this.doubleTrackLandSizeCoverage = new ControlZ.DoubleTrack();
            this.colorWheelLand = new Controlz.ColorWheelTR();
            this.doubleTrackForestSizeCoverage = new ControlZ.DoubleTrack();
            this.colorWheelForestColor = new Controlz.ColorWheelTR();
            this.doubleTrackMountainSizeCoverage = new ControlZ.DoubleTrack();
            this.colorWheelMountainColor = new Controlz.ColorWheelTR();
            this.colorWheelLowCloudColor = new Controlz.ColorWheelTR();
            this.doubleTrackLowCloudEdgeOpacity = new ControlZ.DoubleTrack();
            this.doubleTrackLowCloudSizeCoverage = new ControlZ.DoubleTrack();
            this.colorWheelHighCloudColor = new Controlz.ColorWheelTR();
            this.doubleTrackHighCloudEdgeOpacity = new ControlZ.DoubleTrack();
            this.doubleTrackHighCloudSizeCoverage = new ControlZ.DoubleTrack();
            this.doubleTrackLens_Light = new ControlZ.DoubleTrack();
            this.rollerBall_Lighting = new ControlZ.RollerBallTR();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBoxOcean.SuspendLayout();
            this.groupboxShallowRegions.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBoxLandParameters.SuspendLayout();
            this.groupBoxLandColor.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.groupBoxForestParameters.SuspendLayout();
            this.groupBoxForestColor.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.groupBoxMountainParameters.SuspendLayout();
            this.groupBoxMountainColor.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.groupBoxLowCloudColor.SuspendLayout();
            this.groupBoxLowCloudParameters.SuspendLayout();
            this.tabPage6.SuspendLayout();
            this.groupBoxHighCloudColor.SuspendLayout();
            this.groupBoxHighCloudParameters.SuspendLayout();
            this.tabPage7.SuspendLayout();
            this.groupBox_3DvsFlat.SuspendLayout();
            this.groupBox_3D_Lighting.SuspendLayout();
            this.groupBoxAA_Level.SuspendLayout();
            this.tabPage9.SuspendLayout();
            this.tabPage8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(537, 482);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(60, 28);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(472, 482);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(60, 28);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // linkLabel1
            // 
            this.linkLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.BackColor = System.Drawing.Color.Transparent;
            this.linkLabel1.ForeColor = System.Drawing.Color.Black;
            this.linkLabel1.LinkColor = System.Drawing.Color.Silver;
            this.linkLabel1.Location = new System.Drawing.Point(38, 482);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(77, 13);
            this.linkLabel1.TabIndex = 3;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "More Plugins...";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.Controls.Add(this.tabPage6);
            this.tabControl1.Controls.Add(this.tabPage7);
            this.tabControl1.Controls.Add(this.tabPage9);
            this.tabControl1.Controls.Add(this.tabPage8);
            this.tabControl1.ItemSize = new System.Drawing.Size(54, 24);
            this.tabControl1.Location = new System.Drawing.Point(15, 10);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(578, 408);
            this.tabControl1.TabIndex = 5;
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.Color.Gainsboro;
            this.tabPage1.Controls.Add(this.checkBoxHideShallows);
            this.tabPage1.Controls.Add(this.checkBoxHideOcean);
            this.tabPage1.Controls.Add(this.groupBoxOcean);
            this.tabPage1.Controls.Add(this.groupboxShallowRegions);
            this.tabPage1.Location = new System.Drawing.Point(4, 28);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(570, 376);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "    Base    ";
            // 
            // checkBoxHideShallows
            // 
            this.checkBoxHideShallows.AutoSize = true;
            this.checkBoxHideShallows.Location = new System.Drawing.Point(114, 344);
            this.checkBoxHideShallows.Name = "checkBoxHideShallows";
            this.checkBoxHideShallows.Size = new System.Drawing.Size(130, 17);
            this.checkBoxHideShallows.TabIndex = 11;
            this.checkBoxHideShallows.Text = "Hide Shallow Regions";
            this.checkBoxHideShallows.UseVisualStyleBackColor = true;
            this.checkBoxHideShallows.CheckedChanged += new System.EventHandler(this.checkBoxHideShallows_CheckedChanged);
            // 
            // checkBoxHideOcean
            // 
            this.checkBoxHideOcean.AutoSize = true;
            this.checkBoxHideOcean.Location = new System.Drawing.Point(13, 344);
            this.checkBoxHideOcean.Name = "checkBoxHideOcean";
            this.checkBoxHideOcean.Size = new System.Drawing.Size(83, 17);
            this.checkBoxHideOcean.TabIndex = 12;
            this.checkBoxHideOcean.Text = "Hide Ocean";
            this.checkBoxHideOcean.UseVisualStyleBackColor = true;
            this.checkBoxHideOcean.CheckedChanged += new System.EventHandler(this.checkBoxHideOcean_CheckedChanged);
            // 
            // groupBoxOcean
            // 
            this.groupBoxOcean.Controls.Add(this.buttonResetOceanColorWheel);
            this.groupBoxOcean.Controls.Add(this.colorwheelOcean);
            this.groupBoxOcean.Location = new System.Drawing.Point(13, 12);
            this.groupBoxOcean.Name = "groupBoxOcean";
            this.groupBoxOcean.Size = new System.Drawing.Size(550, 146);
            this.groupBoxOcean.TabIndex = 7;
            this.groupBoxOcean.TabStop = false;
            this.groupBoxOcean.Text = "Ocean Color";
            // 
            // buttonResetOceanColorWheel
            // 
            this.buttonResetOceanColorWheel.Location = new System.Drawing.Point(383, 95);
            this.buttonResetOceanColorWheel.Name = "buttonResetOceanColorWheel";
            this.buttonResetOceanColorWheel.Size = new System.Drawing.Size(82, 32);
            this.buttonResetOceanColorWheel.TabIndex = 4;
            this.buttonResetOceanColorWheel.Text = "Reset";
            this.buttonResetOceanColorWheel.UseVisualStyleBackColor = true;
            this.buttonResetOceanColorWheel.Click += new System.EventHandler(this.buttonResetOceanColorWheel_Click);
            // 
            // groupboxShallowRegions
            // 
            this.groupboxShallowRegions.Controls.Add(this.button_ReseedShallows);
            this.groupboxShallowRegions.Controls.Add(this.labelShallowOpacity);
            this.groupboxShallowRegions.Controls.Add(this.labelShallowEdge);
            this.groupboxShallowRegions.Controls.Add(this.labelShallowCoverage);
            this.groupboxShallowRegions.Controls.Add(this.labelShallowSize);
            this.groupboxShallowRegions.Controls.Add(this.shallowEdge_Opacity);
            this.groupboxShallowRegions.Controls.Add(this.shallowSize_Coverage);
            this.groupboxShallowRegions.Location = new System.Drawing.Point(13, 175);
            this.groupboxShallowRegions.Name = "groupboxShallowRegions";
            this.groupboxShallowRegions.Size = new System.Drawing.Size(550, 155);
            this.groupboxShallowRegions.TabIndex = 6;
            this.groupboxShallowRegions.TabStop = false;
            this.groupboxShallowRegions.Text = "Shallow Region Parameters";
            // 
            // button_ReseedShallows
            // 
            this.button_ReseedShallows.Location = new System.Drawing.Point(385, 101);
            this.button_ReseedShallows.Name = "button_ReseedShallows";
            this.button_ReseedShallows.Size = new System.Drawing.Size(82, 32);
            this.button_ReseedShallows.TabIndex = 10;
            this.button_ReseedShallows.Text = "Reseed";
            this.button_ReseedShallows.UseVisualStyleBackColor = true;
            this.button_ReseedShallows.Click += new System.EventHandler(this.button_ReseedShallows_Click);
            // 
            // labelShallowOpacity
            // 
            this.labelShallowOpacity.AutoSize = true;
            this.labelShallowOpacity.Location = new System.Drawing.Point(197, 132);
            this.labelShallowOpacity.Name = "labelShallowOpacity";
            this.labelShallowOpacity.Size = new System.Drawing.Size(43, 13);
            this.labelShallowOpacity.TabIndex = 9;
            this.labelShallowOpacity.Text = "Opacity";
            // 
            // labelShallowEdge
            // 
            this.labelShallowEdge.AutoSize = true;
            this.labelShallowEdge.Location = new System.Drawing.Point(183, 86);
            this.labelShallowEdge.Name = "labelShallowEdge";
            this.labelShallowEdge.Size = new System.Drawing.Size(57, 13);
            this.labelShallowEdge.TabIndex = 8;
            this.labelShallowEdge.Text = "Sharpness";
            // 
            // labelShallowCoverage
            // 
            this.labelShallowCoverage.AutoSize = true;
            this.labelShallowCoverage.Location = new System.Drawing.Point(187, 63);
            this.labelShallowCoverage.Name = "labelShallowCoverage";
            this.labelShallowCoverage.Size = new System.Drawing.Size(53, 13);
            this.labelShallowCoverage.TabIndex = 7;
            this.labelShallowCoverage.Text = "Coverage";
            // 
            // labelShallowSize
            // 
            this.labelShallowSize.AutoSize = true;
            this.labelShallowSize.Location = new System.Drawing.Point(213, 16);
            this.labelShallowSize.Name = "labelShallowSize";
            this.labelShallowSize.Size = new System.Drawing.Size(27, 13);
            this.labelShallowSize.TabIndex = 6;
            this.labelShallowSize.Text = "Size";
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = System.Drawing.Color.Gainsboro;
            this.tabPage2.Controls.Add(this.checkBoxHideLand);
            this.tabPage2.Controls.Add(this.groupBoxLandParameters);
            this.tabPage2.Controls.Add(this.groupBoxLandColor);
            this.tabPage2.Location = new System.Drawing.Point(4, 28);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(570, 376);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "    Land    ";
            // 
            // checkBoxHideLand
            // 
            this.checkBoxHideLand.AutoSize = true;
            this.checkBoxHideLand.Location = new System.Drawing.Point(13, 290);
            this.checkBoxHideLand.Name = "checkBoxHideLand";
            this.checkBoxHideLand.Size = new System.Drawing.Size(75, 17);
            this.checkBoxHideLand.TabIndex = 12;
            this.checkBoxHideLand.Text = "Hide Land";
            this.checkBoxHideLand.UseVisualStyleBackColor = true;
            this.checkBoxHideLand.CheckedChanged += new System.EventHandler(this.checkBoxHideLand_CheckedChanged);
            // 
            // groupBoxLandParameters
            // 
            this.groupBoxLandParameters.Controls.Add(this.button_ReseedLand);
            this.groupBoxLandParameters.Controls.Add(this.label3);
            this.groupBoxLandParameters.Controls.Add(this.label4);
            this.groupBoxLandParameters.Controls.Add(this.doubleTrackLandSizeCoverage);
            this.groupBoxLandParameters.Location = new System.Drawing.Point(13, 175);
            this.groupBoxLandParameters.Name = "groupBoxLandParameters";
            this.groupBoxLandParameters.Size = new System.Drawing.Size(550, 93);
            this.groupBoxLandParameters.TabIndex = 9;
            this.groupBoxLandParameters.TabStop = false;
            this.groupBoxLandParameters.Text = "Land Parameters";
            // 
            // button_ReseedLand
            // 
            this.button_ReseedLand.Location = new System.Drawing.Point(383, 53);
            this.button_ReseedLand.Name = "button_ReseedLand";
            this.button_ReseedLand.Size = new System.Drawing.Size(82, 32);
            this.button_ReseedLand.TabIndex = 10;
            this.button_ReseedLand.Text = "Reseed";
            this.button_ReseedLand.UseVisualStyleBackColor = true;
            this.button_ReseedLand.Click += new System.EventHandler(this.button_ReseedLand_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(187, 63);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Coverage";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(213, 16);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(27, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Size";
            // 
            // groupBoxLandColor
            // 
            this.groupBoxLandColor.Controls.Add(this.buttonResetLandColor);
            this.groupBoxLandColor.Controls.Add(this.colorWheelLand);
            this.groupBoxLandColor.Location = new System.Drawing.Point(13, 12);
            this.groupBoxLandColor.Name = "groupBoxLandColor";
            this.groupBoxLandColor.Size = new System.Drawing.Size(550, 146);
            this.groupBoxLandColor.TabIndex = 8;
            this.groupBoxLandColor.TabStop = false;
            this.groupBoxLandColor.Text = "Land Color";
            // 
            // buttonResetLandColor
            // 
            this.buttonResetLandColor.Location = new System.Drawing.Point(381, 95);
            this.buttonResetLandColor.Name = "buttonResetLandColor";
            this.buttonResetLandColor.Size = new System.Drawing.Size(82, 32);
            this.buttonResetLandColor.TabIndex = 5;
            this.buttonResetLandColor.Text = "Reset";
            this.buttonResetLandColor.UseVisualStyleBackColor = true;
            this.buttonResetLandColor.Click += new System.EventHandler(this.buttonResetLandColor_Click);
            // 
            // tabPage3
            // 
            this.tabPage3.BackColor = System.Drawing.Color.Gainsboro;
            this.tabPage3.Controls.Add(this.checkBoxHideForests);
            this.tabPage3.Controls.Add(this.groupBoxForestParameters);
            this.tabPage3.Controls.Add(this.groupBoxForestColor);
            this.tabPage3.Location = new System.Drawing.Point(4, 28);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(570, 376);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "  Forests  ";
            // 
            // checkBoxHideForests
            // 
            this.checkBoxHideForests.AutoSize = true;
            this.checkBoxHideForests.Location = new System.Drawing.Point(13, 290);
            this.checkBoxHideForests.Name = "checkBoxHideForests";
            this.checkBoxHideForests.Size = new System.Drawing.Size(85, 17);
            this.checkBoxHideForests.TabIndex = 13;
            this.checkBoxHideForests.Text = "Hide Forests";
            this.checkBoxHideForests.UseVisualStyleBackColor = true;
            this.checkBoxHideForests.CheckedChanged += new System.EventHandler(this.checkBoxHideForests_CheckedChanged);
            // 
            // groupBoxForestParameters
            // 
            this.groupBoxForestParameters.Controls.Add(this.button_ReseedMountain);
            this.groupBoxForestParameters.Controls.Add(this.label1);
            this.groupBoxForestParameters.Controls.Add(this.label2);
            this.groupBoxForestParameters.Controls.Add(this.doubleTrackForestSizeCoverage);
            this.groupBoxForestParameters.Location = new System.Drawing.Point(13, 175);
            this.groupBoxForestParameters.Name = "groupBoxForestParameters";
            this.groupBoxForestParameters.Size = new System.Drawing.Size(550, 93);
            this.groupBoxForestParameters.TabIndex = 11;
            this.groupBoxForestParameters.TabStop = false;
            this.groupBoxForestParameters.Text = "Forest Parameters";
            // 
            // button_ReseedMountain
            // 
            this.button_ReseedMountain.Location = new System.Drawing.Point(383, 53);
            this.button_ReseedMountain.Name = "button_ReseedMountain";
            this.button_ReseedMountain.Size = new System.Drawing.Size(82, 32);
            this.button_ReseedMountain.TabIndex = 10;
            this.button_ReseedMountain.Text = "Reseed";
            this.button_ReseedMountain.UseVisualStyleBackColor = true;
            this.button_ReseedMountain.Click += new System.EventHandler(this.button_ReseedForest_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(187, 63);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Coverage";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(213, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(27, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Size";
            // 
            // groupBoxForestColor
            // 
            this.groupBoxForestColor.Controls.Add(this.buttonResetForestColor);
            this.groupBoxForestColor.Controls.Add(this.colorWheelForestColor);
            this.groupBoxForestColor.Location = new System.Drawing.Point(13, 12);
            this.groupBoxForestColor.Name = "groupBoxForestColor";
            this.groupBoxForestColor.Size = new System.Drawing.Size(550, 146);
            this.groupBoxForestColor.TabIndex = 10;
            this.groupBoxForestColor.TabStop = false;
            this.groupBoxForestColor.Text = "Forest Color";
            // 
            // buttonResetForestColor
            // 
            this.buttonResetForestColor.Location = new System.Drawing.Point(381, 95);
            this.buttonResetForestColor.Name = "buttonResetForestColor";
            this.buttonResetForestColor.Size = new System.Drawing.Size(82, 32);
            this.buttonResetForestColor.TabIndex = 6;
            this.buttonResetForestColor.Text = "Reset";
            this.buttonResetForestColor.UseVisualStyleBackColor = true;
            this.buttonResetForestColor.Click += new System.EventHandler(this.buttonResetForestColor_Click);
            // 
            // tabPage4
            // 
            this.tabPage4.BackColor = System.Drawing.Color.Gainsboro;
            this.tabPage4.Controls.Add(this.checkBoxHideMountains);
            this.tabPage4.Controls.Add(this.groupBoxMountainParameters);
            this.tabPage4.Controls.Add(this.groupBoxMountainColor);
            this.tabPage4.Location = new System.Drawing.Point(4, 28);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(570, 376);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = " Mountains";
            // 
            // checkBoxHideMountains
            // 
            this.checkBoxHideMountains.AutoSize = true;
            this.checkBoxHideMountains.Location = new System.Drawing.Point(13, 290);
            this.checkBoxHideMountains.Name = "checkBoxHideMountains";
            this.checkBoxHideMountains.Size = new System.Drawing.Size(100, 17);
            this.checkBoxHideMountains.TabIndex = 14;
            this.checkBoxHideMountains.Text = "Hide Mountains";
            this.checkBoxHideMountains.UseVisualStyleBackColor = true;
            this.checkBoxHideMountains.CheckedChanged += new System.EventHandler(this.checkBoxHideMountains_CheckedChanged);
            // 
            // groupBoxMountainParameters
            // 
            this.groupBoxMountainParameters.Controls.Add(this.buttonReseedMountains);
            this.groupBoxMountainParameters.Controls.Add(this.label5);
            this.groupBoxMountainParameters.Controls.Add(this.label6);
            this.groupBoxMountainParameters.Controls.Add(this.doubleTrackMountainSizeCoverage);
            this.groupBoxMountainParameters.Location = new System.Drawing.Point(13, 175);
            this.groupBoxMountainParameters.Name = "groupBoxMountainParameters";
            this.groupBoxMountainParameters.Size = new System.Drawing.Size(550, 93);
            this.groupBoxMountainParameters.TabIndex = 13;
            this.groupBoxMountainParameters.TabStop = false;
            this.groupBoxMountainParameters.Text = "Mountain Parameters";
            // 
            // buttonReseedMountains
            // 
            this.buttonReseedMountains.Location = new System.Drawing.Point(383, 53);
            this.buttonReseedMountains.Name = "buttonReseedMountains";
            this.buttonReseedMountains.Size = new System.Drawing.Size(82, 32);
            this.buttonReseedMountains.TabIndex = 10;
            this.buttonReseedMountains.Text = "Reseed";
            this.buttonReseedMountains.UseVisualStyleBackColor = true;
            this.buttonReseedMountains.Click += new System.EventHandler(this.buttonReseedMountains_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(187, 63);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 13);
            this.label5.TabIndex = 7;
            this.label5.Text = "Coverage";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(213, 16);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(27, 13);
            this.label6.TabIndex = 6;
            this.label6.Text = "Size";
            // 
            // groupBoxMountainColor
            // 
            this.groupBoxMountainColor.Controls.Add(this.buttonResetMountainColor);
            this.groupBoxMountainColor.Controls.Add(this.colorWheelMountainColor);
            this.groupBoxMountainColor.Location = new System.Drawing.Point(13, 12);
            this.groupBoxMountainColor.Name = "groupBoxMountainColor";
            this.groupBoxMountainColor.Size = new System.Drawing.Size(550, 146);
            this.groupBoxMountainColor.TabIndex = 12;
            this.groupBoxMountainColor.TabStop = false;
            this.groupBoxMountainColor.Text = "Mountain Color";
            // 
            // buttonResetMountainColor
            // 
            this.buttonResetMountainColor.Location = new System.Drawing.Point(381, 95);
            this.buttonResetMountainColor.Name = "buttonResetMountainColor";
            this.buttonResetMountainColor.Size = new System.Drawing.Size(82, 32);
            this.buttonResetMountainColor.TabIndex = 6;
            this.buttonResetMountainColor.Text = "Reset";
            this.buttonResetMountainColor.UseVisualStyleBackColor = true;
            this.buttonResetMountainColor.Click += new System.EventHandler(this.buttonResetMountainColor_Click);
            // 
            // tabPage5
            // 
            this.tabPage5.BackColor = System.Drawing.Color.Gainsboro;
            this.tabPage5.Controls.Add(this.checkBoxHideLowClouds);
            this.tabPage5.Controls.Add(this.groupBoxLowCloudColor);
            this.tabPage5.Controls.Add(this.groupBoxLowCloudParameters);
            this.tabPage5.Location = new System.Drawing.Point(4, 28);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Size = new System.Drawing.Size(570, 376);
            this.tabPage5.TabIndex = 4;
            this.tabPage5.Text = " Low Cloud";
            // 
            // checkBoxHideLowClouds
            // 
            this.checkBoxHideLowClouds.AutoSize = true;
            this.checkBoxHideLowClouds.Location = new System.Drawing.Point(13, 345);
            this.checkBoxHideLowClouds.Name = "checkBoxHideLowClouds";
            this.checkBoxHideLowClouds.Size = new System.Drawing.Size(106, 17);
            this.checkBoxHideLowClouds.TabIndex = 12;
            this.checkBoxHideLowClouds.Text = "Hide Low Clouds";
            this.checkBoxHideLowClouds.UseVisualStyleBackColor = true;
            this.checkBoxHideLowClouds.CheckedChanged += new System.EventHandler(this.checkBoxHideLowClouds_CheckedChanged);
            // 
            // groupBoxLowCloudColor
            // 
            this.groupBoxLowCloudColor.Controls.Add(this.buttonResetLowcloudColor);
            this.groupBoxLowCloudColor.Controls.Add(this.colorWheelLowCloudColor);
            this.groupBoxLowCloudColor.Location = new System.Drawing.Point(13, 12);
            this.groupBoxLowCloudColor.Name = "groupBoxLowCloudColor";
            this.groupBoxLowCloudColor.Size = new System.Drawing.Size(550, 146);
            this.groupBoxLowCloudColor.TabIndex = 9;
            this.groupBoxLowCloudColor.TabStop = false;
            this.groupBoxLowCloudColor.Text = "Low Cloud Color";
            // 
            // buttonResetLowcloudColor
            // 
            this.buttonResetLowcloudColor.Location = new System.Drawing.Point(382, 103);
            this.buttonResetLowcloudColor.Name = "buttonResetLowcloudColor";
            this.buttonResetLowcloudColor.Size = new System.Drawing.Size(82, 32);
            this.buttonResetLowcloudColor.TabIndex = 4;
            this.buttonResetLowcloudColor.Text = "Reset";
            this.buttonResetLowcloudColor.UseVisualStyleBackColor = true;
            this.buttonResetLowcloudColor.Click += new System.EventHandler(this.buttonResetLowcloudColor_Click);
            // 
            // groupBoxLowCloudParameters
            // 
            this.groupBoxLowCloudParameters.Controls.Add(this.buttonReseedLowClouds);
            this.groupBoxLowCloudParameters.Controls.Add(this.label7);
            this.groupBoxLowCloudParameters.Controls.Add(this.label8);
            this.groupBoxLowCloudParameters.Controls.Add(this.label9);
            this.groupBoxLowCloudParameters.Controls.Add(this.label10);
            this.groupBoxLowCloudParameters.Controls.Add(this.doubleTrackLowCloudEdgeOpacity);
            this.groupBoxLowCloudParameters.Controls.Add(this.doubleTrackLowCloudSizeCoverage);
            this.groupBoxLowCloudParameters.Location = new System.Drawing.Point(13, 175);
            this.groupBoxLowCloudParameters.Name = "groupBoxLowCloudParameters";
            this.groupBoxLowCloudParameters.Size = new System.Drawing.Size(550, 155);
            this.groupBoxLowCloudParameters.TabIndex = 8;
            this.groupBoxLowCloudParameters.TabStop = false;
            this.groupBoxLowCloudParameters.Text = "Low Cloud Parameters";
            // 
            // buttonReseedLowClouds
            // 
            this.buttonReseedLowClouds.Location = new System.Drawing.Point(385, 101);
            this.buttonReseedLowClouds.Name = "buttonReseedLowClouds";
            this.buttonReseedLowClouds.Size = new System.Drawing.Size(82, 32);
            this.buttonReseedLowClouds.TabIndex = 10;
            this.buttonReseedLowClouds.Text = "Reseed";
            this.buttonReseedLowClouds.UseVisualStyleBackColor = true;
            this.buttonReseedLowClouds.Click += new System.EventHandler(this.buttonReseedLowClouds_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(197, 132);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(42, 13);
            this.label7.TabIndex = 9;
            this.label7.Text = "Density";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(183, 86);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(57, 13);
            this.label8.TabIndex = 8;
            this.label8.Text = "Sharpness";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(187, 63);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(53, 13);
            this.label9.TabIndex = 7;
            this.label9.Text = "Coverage";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(213, 16);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(27, 13);
            this.label10.TabIndex = 6;
            this.label10.Text = "Size";
            // 
            // tabPage6
            // 
            this.tabPage6.BackColor = System.Drawing.Color.Gainsboro;
            this.tabPage6.Controls.Add(this.checkBoxHideHighClouds);
            this.tabPage6.Controls.Add(this.groupBoxHighCloudColor);
            this.tabPage6.Controls.Add(this.groupBoxHighCloudParameters);
            this.tabPage6.Location = new System.Drawing.Point(4, 28);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Size = new System.Drawing.Size(570, 376);
            this.tabPage6.TabIndex = 5;
            this.tabPage6.Text = " High Cloud";
            // 
            // checkBoxHideHighClouds
            // 
            this.checkBoxHideHighClouds.AutoSize = true;
            this.checkBoxHideHighClouds.Location = new System.Drawing.Point(13, 345);
            this.checkBoxHideHighClouds.Name = "checkBoxHideHighClouds";
            this.checkBoxHideHighClouds.Size = new System.Drawing.Size(108, 17);
            this.checkBoxHideHighClouds.TabIndex = 13;
            this.checkBoxHideHighClouds.Text = "Hide High Clouds";
            this.checkBoxHideHighClouds.UseVisualStyleBackColor = true;
            this.checkBoxHideHighClouds.CheckedChanged += new System.EventHandler(this.checkBoxHideHighClouds_CheckedChanged);
            // 
            // groupBoxHighCloudColor
            // 
            this.groupBoxHighCloudColor.Controls.Add(this.buttonResetHighCloudColor);
            this.groupBoxHighCloudColor.Controls.Add(this.colorWheelHighCloudColor);
            this.groupBoxHighCloudColor.Location = new System.Drawing.Point(13, 12);
            this.groupBoxHighCloudColor.Name = "groupBoxHighCloudColor";
            this.groupBoxHighCloudColor.Size = new System.Drawing.Size(550, 146);
            this.groupBoxHighCloudColor.TabIndex = 11;
            this.groupBoxHighCloudColor.TabStop = false;
            this.groupBoxHighCloudColor.Text = "High Cloud Color";
            // 
            // buttonResetHighCloudColor
            // 
            this.buttonResetHighCloudColor.Location = new System.Drawing.Point(382, 103);
            this.buttonResetHighCloudColor.Name = "buttonResetHighCloudColor";
            this.buttonResetHighCloudColor.Size = new System.Drawing.Size(82, 32);
            this.buttonResetHighCloudColor.TabIndex = 4;
            this.buttonResetHighCloudColor.Text = "Reset";
            this.buttonResetHighCloudColor.UseVisualStyleBackColor = true;
            this.buttonResetHighCloudColor.Click += new System.EventHandler(this.buttonResetHighCloudColor_Click);
            // 
            // groupBoxHighCloudParameters
            // 
            this.groupBoxHighCloudParameters.Controls.Add(this.buttonReseedHighCloud);
            this.groupBoxHighCloudParameters.Controls.Add(this.label11);
            this.groupBoxHighCloudParameters.Controls.Add(this.label12);
            this.groupBoxHighCloudParameters.Controls.Add(this.label13);
            this.groupBoxHighCloudParameters.Controls.Add(this.label14);
            this.groupBoxHighCloudParameters.Controls.Add(this.doubleTrackHighCloudEdgeOpacity);
            this.groupBoxHighCloudParameters.Controls.Add(this.doubleTrackHighCloudSizeCoverage);
            this.groupBoxHighCloudParameters.Location = new System.Drawing.Point(13, 175);
            this.groupBoxHighCloudParameters.Name = "groupBoxHighCloudParameters";
            this.groupBoxHighCloudParameters.Size = new System.Drawing.Size(550, 155);
            this.groupBoxHighCloudParameters.TabIndex = 10;
            this.groupBoxHighCloudParameters.TabStop = false;
            this.groupBoxHighCloudParameters.Text = "High Cloud Parameters";
            // 
            // buttonReseedHighCloud
            // 
            this.buttonReseedHighCloud.Location = new System.Drawing.Point(385, 101);
            this.buttonReseedHighCloud.Name = "buttonReseedHighCloud";
            this.buttonReseedHighCloud.Size = new System.Drawing.Size(82, 32);
            this.buttonReseedHighCloud.TabIndex = 10;
            this.buttonReseedHighCloud.Text = "Reseed";
            this.buttonReseedHighCloud.UseVisualStyleBackColor = true;
            this.buttonReseedHighCloud.Click += new System.EventHandler(this.buttonReseedHighCloud_Click);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(197, 132);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(42, 13);
            this.label11.TabIndex = 9;
            this.label11.Text = "Density";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(183, 86);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(57, 13);
            this.label12.TabIndex = 8;
            this.label12.Text = "Sharpness";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(187, 63);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(53, 13);
            this.label13.TabIndex = 7;
            this.label13.Text = "Coverage";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(213, 16);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(27, 13);
            this.label14.TabIndex = 6;
            this.label14.Text = "Size";
            // 
            // tabPage7
            // 
            this.tabPage7.BackColor = System.Drawing.Color.Gainsboro;
            this.tabPage7.Controls.Add(this.groupBox_3DvsFlat);
            this.tabPage7.Controls.Add(this.groupBox_3D_Lighting);
            this.tabPage7.Location = new System.Drawing.Point(4, 28);
            this.tabPage7.Name = "tabPage7";
            this.tabPage7.Size = new System.Drawing.Size(570, 376);
            this.tabPage7.TabIndex = 6;
            this.tabPage7.Text = "3D & Lighting ";
            // 
            // groupBox_3DvsFlat
            // 
            this.groupBox_3DvsFlat.Controls.Add(this.radioButton_3D);
            this.groupBox_3DvsFlat.Controls.Add(this.radioButton_2D);
            this.groupBox_3DvsFlat.Location = new System.Drawing.Point(13, 20);
            this.groupBox_3DvsFlat.Name = "groupBox_3DvsFlat";
            this.groupBox_3DvsFlat.Size = new System.Drawing.Size(550, 45);
            this.groupBox_3DvsFlat.TabIndex = 5;
            this.groupBox_3DvsFlat.TabStop = false;
            this.groupBox_3DvsFlat.Text = "Dimensional Shift";
            // 
            // radioButton_3D
            // 
            this.radioButton_3D.AutoSize = true;
            this.radioButton_3D.Checked = true;
            this.radioButton_3D.Location = new System.Drawing.Point(300, 17);
            this.radioButton_3D.Name = "radioButton_3D";
            this.radioButton_3D.Size = new System.Drawing.Size(72, 17);
            this.radioButton_3D.TabIndex = 1;
            this.radioButton_3D.TabStop = true;
            this.radioButton_3D.Text = "3D Planet";
            this.radioButton_3D.UseVisualStyleBackColor = true;
            this.radioButton_3D.CheckedChanged += new System.EventHandler(this.radioButton_2D_CheckedChanged);
            // 
            // radioButton_2D
            // 
            this.radioButton_2D.AutoSize = true;
            this.radioButton_2D.Location = new System.Drawing.Point(179, 17);
            this.radioButton_2D.Name = "radioButton_2D";
            this.radioButton_2D.Size = new System.Drawing.Size(63, 17);
            this.radioButton_2D.TabIndex = 0;
            this.radioButton_2D.Text = "2D Map";
            this.radioButton_2D.UseVisualStyleBackColor = true;
            this.radioButton_2D.CheckedChanged += new System.EventHandler(this.radioButton_2D_CheckedChanged);
            // 
            // groupBox_3D_Lighting
            // 
            this.groupBox_3D_Lighting.Controls.Add(this.groupBoxAA_Level);
            this.groupBox_3D_Lighting.Controls.Add(this.buttonResetLighting);
            this.groupBox_3D_Lighting.Controls.Add(this.doubleTrackLens_Light);
            this.groupBox_3D_Lighting.Controls.Add(this.label_LightIntensity);
            this.groupBox_3D_Lighting.Controls.Add(this.rollerBall_Lighting);
            this.groupBox_3D_Lighting.Controls.Add(this.label_LightingRollControl);
            this.groupBox_3D_Lighting.Controls.Add(this.label_LensFocalLength);
            this.groupBox_3D_Lighting.Location = new System.Drawing.Point(13, 85);
            this.groupBox_3D_Lighting.Name = "groupBox_3D_Lighting";
            this.groupBox_3D_Lighting.Size = new System.Drawing.Size(550, 275);
            this.groupBox_3D_Lighting.TabIndex = 4;
            this.groupBox_3D_Lighting.TabStop = false;
            this.groupBox_3D_Lighting.Text = "3D and Lighting";
            // 
            // groupBoxAA_Level
            // 
            this.groupBoxAA_Level.Controls.Add(this.comboBoxAALevel);
            this.groupBoxAA_Level.Location = new System.Drawing.Point(374, 127);
            this.groupBoxAA_Level.Name = "groupBoxAA_Level";
            this.groupBoxAA_Level.Size = new System.Drawing.Size(135, 80);
            this.groupBoxAA_Level.TabIndex = 12;
            this.groupBoxAA_Level.TabStop = false;
            this.groupBoxAA_Level.Text = "Anti Aliasing";
            // 
            // comboBoxAALevel
            // 
            this.comboBoxAALevel.FormattingEnabled = true;
            this.comboBoxAALevel.Items.AddRange(new object[] {
            "None",
            "Low",
            "Medium",
            "High",
            "Maximum"});
            this.comboBoxAALevel.Location = new System.Drawing.Point(19, 32);
            this.comboBoxAALevel.Name = "comboBoxAALevel";
            this.comboBoxAALevel.Size = new System.Drawing.Size(99, 21);
            this.comboBoxAALevel.TabIndex = 14;
            this.comboBoxAALevel.SelectedIndexChanged += new System.EventHandler(this.comboBoxAALevel_SelectedIndexChanged);
            // 
            // buttonResetLighting
            // 
            this.buttonResetLighting.Location = new System.Drawing.Point(225, 205);
            this.buttonResetLighting.Name = "buttonResetLighting";
            this.buttonResetLighting.Size = new System.Drawing.Size(82, 32);
            this.buttonResetLighting.TabIndex = 7;
            this.buttonResetLighting.Text = "Reset";
            this.buttonResetLighting.UseVisualStyleBackColor = true;
            this.buttonResetLighting.Click += new System.EventHandler(this.buttonResetLighting_Click);
            // 
            // label_LightIntensity
            // 
            this.label_LightIntensity.AutoSize = true;
            this.label_LightIntensity.Location = new System.Drawing.Point(170, 94);
            this.label_LightIntensity.Name = "label_LightIntensity";
            this.label_LightIntensity.Size = new System.Drawing.Size(72, 13);
            this.label_LightIntensity.TabIndex = 5;
            this.label_LightIntensity.Text = "Light Intensity";
            // 
            // label_LightingRollControl
            // 
            this.label_LightingRollControl.AutoSize = true;
            this.label_LightingRollControl.Location = new System.Drawing.Point(34, 141);
            this.label_LightingRollControl.Name = "label_LightingRollControl";
            this.label_LightingRollControl.Size = new System.Drawing.Size(185, 13);
            this.label_LightingRollControl.TabIndex = 3;
            this.label_LightingRollControl.Text = "Light Direction (Ball) and Focus (Ring)";
            // 
            // label_LensFocalLength
            // 
            this.label_LensFocalLength.AutoSize = true;
            this.label_LensFocalLength.Location = new System.Drawing.Point(147, 25);
            this.label_LensFocalLength.Name = "label_LensFocalLength";
            this.label_LensFocalLength.Size = new System.Drawing.Size(95, 13);
            this.label_LensFocalLength.TabIndex = 2;
            this.label_LensFocalLength.Text = "Lens Focal Length";
            // 
            // tabPage9
            // 
            this.tabPage9.Controls.Add(this.buttonPrintSettings);
            this.tabPage9.Controls.Add(this.buttonCopySettingstoClipboard);
            this.tabPage9.Controls.Add(this.textBox_Settings);
            this.tabPage9.Location = new System.Drawing.Point(4, 28);
            this.tabPage9.Name = "tabPage9";
            this.tabPage9.Size = new System.Drawing.Size(570, 376);
            this.tabPage9.TabIndex = 8;
            this.tabPage9.Text = "Settings";
            this.tabPage9.UseVisualStyleBackColor = true;
            // 
            // buttonPrintSettings
            // 
            this.buttonPrintSettings.Location = new System.Drawing.Point(467, 152);
            this.buttonPrintSettings.Name = "buttonPrintSettings";
            this.buttonPrintSettings.Size = new System.Drawing.Size(82, 32);
            this.buttonPrintSettings.TabIndex = 9;
            this.buttonPrintSettings.Text = "Print";
            this.buttonPrintSettings.UseVisualStyleBackColor = true;
            this.buttonPrintSettings.Click += new System.EventHandler(this.buttonPrintSettings_Click);
            // 
            // buttonCopySettingstoClipboard
            // 
            this.buttonCopySettingstoClipboard.Location = new System.Drawing.Point(467, 81);
            this.buttonCopySettingstoClipboard.Name = "buttonCopySettingstoClipboard";
            this.buttonCopySettingstoClipboard.Size = new System.Drawing.Size(82, 32);
            this.buttonCopySettingstoClipboard.TabIndex = 8;
            this.buttonCopySettingstoClipboard.Text = "Copy";
            this.buttonCopySettingstoClipboard.UseVisualStyleBackColor = true;
            this.buttonCopySettingstoClipboard.Click += new System.EventHandler(this.buttonCopySettingstoClipboard_Click);
            // 
            // textBox_Settings
            // 
            this.textBox_Settings.Location = new System.Drawing.Point(12, 14);
            this.textBox_Settings.Multiline = true;
            this.textBox_Settings.Name = "textBox_Settings";
            this.textBox_Settings.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_Settings.Size = new System.Drawing.Size(417, 346);
            this.textBox_Settings.TabIndex = 0;
            // 
            // tabPage8
            // 
            this.tabPage8.BackColor = System.Drawing.Color.Gainsboro;
            this.tabPage8.Controls.Add(this.webBrowser1);
            this.tabPage8.Location = new System.Drawing.Point(4, 28);
            this.tabPage8.Name = "tabPage8";
            this.tabPage8.Size = new System.Drawing.Size(570, 376);
            this.tabPage8.TabIndex = 7;
            this.tabPage8.Text = "    Help    ";
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(570, 376);
            this.webBrowser1.TabIndex = 0;
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(169, 506);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(270, 9);
            this.progressBar1.TabIndex = 6;
            this.progressBar1.Visible = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Planetoid.Properties.Resources.SteamPunk;
            this.pictureBox1.Location = new System.Drawing.Point(169, 427);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(270, 80);
            this.pictureBox1.TabIndex = 7;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Visible = false;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // colorwheelOcean
            // 
            this.colorwheelOcean.colorval = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(28)))), ((int)(((byte)(255)))));
            this.colorwheelOcean.Location = new System.Drawing.Point(33, 27);
            this.colorwheelOcean.Margin = new System.Windows.Forms.Padding(0);
            this.colorwheelOcean.MaximumSize = new System.Drawing.Size(298, 100);
            this.colorwheelOcean.MinimumSize = new System.Drawing.Size(298, 100);
            this.colorwheelOcean.Name = "colorwheelOcean";
            this.colorwheelOcean.Size = new System.Drawing.Size(298, 100);
            this.colorwheelOcean.TabIndex = 3;
            this.colorwheelOcean.ValueChanged += new Controlz.ColorWheelTR.ValueChangedEventHandler(this.colorwheelOcean_ValueChanged);
            this.colorwheelOcean.Load += new System.EventHandler(this.colorwheelOcean_Load);
            // 
            // shallowEdge_Opacity
            // 
            this.shallowEdge_Opacity.BottomDefault = 64;
            this.shallowEdge_Opacity.BottomMax = 255;
            this.shallowEdge_Opacity.BottomMin = 1;
            this.shallowEdge_Opacity.BottomValue = 64;
            this.shallowEdge_Opacity.Location = new System.Drawing.Point(16, 90);
            this.shallowEdge_Opacity.Margin = new System.Windows.Forms.Padding(0);
            this.shallowEdge_Opacity.MaximumSize = new System.Drawing.Size(330, 50);
            this.shallowEdge_Opacity.MinimumSize = new System.Drawing.Size(330, 50);
            this.shallowEdge_Opacity.Name = "shallowEdge_Opacity";
            this.shallowEdge_Opacity.Size = new System.Drawing.Size(330, 50);
            this.shallowEdge_Opacity.TabIndex = 5;
            this.shallowEdge_Opacity.TopDefault = 50;
            this.shallowEdge_Opacity.TopMax = 100;
            this.shallowEdge_Opacity.TopMin = 1;
            this.shallowEdge_Opacity.TopValue = 50;
            this.shallowEdge_Opacity.ValueChanged += new ControlZ.DoubleTrack.ValueChangedEventHandler(this.shallowEdge_Opacity_ValueChanged);
            this.shallowEdge_Opacity.Load += new System.EventHandler(this.shallowEdge_Opacity_Load);
            // 
            // shallowSize_Coverage
            // 
            this.shallowSize_Coverage.BottomDefault = 50;
            this.shallowSize_Coverage.BottomMax = 100;
            this.shallowSize_Coverage.BottomMin = 1;
            this.shallowSize_Coverage.BottomValue = 50;
            this.shallowSize_Coverage.Location = new System.Drawing.Point(16, 20);
            this.shallowSize_Coverage.Margin = new System.Windows.Forms.Padding(0);
            this.shallowSize_Coverage.MaximumSize = new System.Drawing.Size(330, 50);
            this.shallowSize_Coverage.MinimumSize = new System.Drawing.Size(330, 50);
            this.shallowSize_Coverage.Name = "shallowSize_Coverage";
            this.shallowSize_Coverage.Size = new System.Drawing.Size(330, 50);
            this.shallowSize_Coverage.TabIndex = 4;
            this.shallowSize_Coverage.TopDefault = 50;
            this.shallowSize_Coverage.TopMax = 100;
            this.shallowSize_Coverage.TopMin = 1;
            this.shallowSize_Coverage.TopValue = 50;
            this.shallowSize_Coverage.ValueChanged += new ControlZ.DoubleTrack.ValueChangedEventHandler(this.shallowSize_Coverage_ValueChanged);
            this.shallowSize_Coverage.Load += new System.EventHandler(this.shallowSize_Coverage_Load);
            // 
            // doubleTrackLandSizeCoverage
            // 
            this.doubleTrackLandSizeCoverage.BottomDefault = 50;
            this.doubleTrackLandSizeCoverage.BottomMax = 100;
            this.doubleTrackLandSizeCoverage.BottomMin = 1;
            this.doubleTrackLandSizeCoverage.BottomValue = 50;
            this.doubleTrackLandSizeCoverage.Location = new System.Drawing.Point(16, 20);
            this.doubleTrackLandSizeCoverage.Margin = new System.Windows.Forms.Padding(0);
            this.doubleTrackLandSizeCoverage.MaximumSize = new System.Drawing.Size(330, 50);
            this.doubleTrackLandSizeCoverage.MinimumSize = new System.Drawing.Size(330, 50);
            this.doubleTrackLandSizeCoverage.Name = "doubleTrackLandSizeCoverage";
            this.doubleTrackLandSizeCoverage.Size = new System.Drawing.Size(330, 50);
            this.doubleTrackLandSizeCoverage.TabIndex = 4;
            this.doubleTrackLandSizeCoverage.TopDefault = 50;
            this.doubleTrackLandSizeCoverage.TopMax = 100;
            this.doubleTrackLandSizeCoverage.TopMin = 1;
            this.doubleTrackLandSizeCoverage.TopValue = 50;
            this.doubleTrackLandSizeCoverage.ValueChanged += new ControlZ.DoubleTrack.ValueChangedEventHandler(this.doubleTrackLandSizeCoverage_ValueChanged);
            this.doubleTrackLandSizeCoverage.Load += new System.EventHandler(this.doubleTrackLandSizeCoverage_Load);
            // 
            // colorWheelLand
            // 
            this.colorWheelLand.colorval = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(135)))), ((int)(((byte)(88)))), ((int)(((byte)(8)))));
            this.colorWheelLand.Location = new System.Drawing.Point(33, 27);
            this.colorWheelLand.Margin = new System.Windows.Forms.Padding(0);
            this.colorWheelLand.MaximumSize = new System.Drawing.Size(298, 100);
            this.colorWheelLand.MinimumSize = new System.Drawing.Size(298, 100);
            this.colorWheelLand.Name = "colorWheelLand";
            this.colorWheelLand.Size = new System.Drawing.Size(298, 100);
            this.colorWheelLand.TabIndex = 3;
            this.colorWheelLand.ValueChanged += new Controlz.ColorWheelTR.ValueChangedEventHandler(this.colorWheelLand_ValueChanged);
            this.colorWheelLand.Load += new System.EventHandler(this.colorWheelLand_Load);
            // 
            // doubleTrackForestSizeCoverage
            // 
            this.doubleTrackForestSizeCoverage.BottomDefault = 50;
            this.doubleTrackForestSizeCoverage.BottomMax = 100;
            this.doubleTrackForestSizeCoverage.BottomMin = 1;
            this.doubleTrackForestSizeCoverage.BottomValue = 50;
            this.doubleTrackForestSizeCoverage.Location = new System.Drawing.Point(16, 20);
            this.doubleTrackForestSizeCoverage.Margin = new System.Windows.Forms.Padding(0);
            this.doubleTrackForestSizeCoverage.MaximumSize = new System.Drawing.Size(330, 50);
            this.doubleTrackForestSizeCoverage.MinimumSize = new System.Drawing.Size(330, 50);
            this.doubleTrackForestSizeCoverage.Name = "doubleTrackForestSizeCoverage";
            this.doubleTrackForestSizeCoverage.Size = new System.Drawing.Size(330, 50);
            this.doubleTrackForestSizeCoverage.TabIndex = 4;
            this.doubleTrackForestSizeCoverage.TopDefault = 50;
            this.doubleTrackForestSizeCoverage.TopMax = 100;
            this.doubleTrackForestSizeCoverage.TopMin = 1;
            this.doubleTrackForestSizeCoverage.TopValue = 50;
            this.doubleTrackForestSizeCoverage.ValueChanged += new ControlZ.DoubleTrack.ValueChangedEventHandler(this.doubleTrackForestSizeCoverage_ValueChanged);
            this.doubleTrackForestSizeCoverage.Load += new System.EventHandler(this.doubleTrackForestSizeCoverage_Load);
            // 
            // colorWheelForestColor
            // 
            this.colorWheelForestColor.colorval = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(97)))), ((int)(((byte)(125)))), ((int)(((byte)(0)))));
            this.colorWheelForestColor.Location = new System.Drawing.Point(33, 27);
            this.colorWheelForestColor.Margin = new System.Windows.Forms.Padding(0);
            this.colorWheelForestColor.MaximumSize = new System.Drawing.Size(298, 100);
            this.colorWheelForestColor.MinimumSize = new System.Drawing.Size(298, 100);
            this.colorWheelForestColor.Name = "colorWheelForestColor";
            this.colorWheelForestColor.Size = new System.Drawing.Size(298, 100);
            this.colorWheelForestColor.TabIndex = 3;
            this.colorWheelForestColor.ValueChanged += new Controlz.ColorWheelTR.ValueChangedEventHandler(this.colorWheelForestColor_ValueChanged);
            this.colorWheelForestColor.Load += new System.EventHandler(this.colorWheelForestColor_Load);
            // 
            // doubleTrackMountainSizeCoverage
            // 
            this.doubleTrackMountainSizeCoverage.BottomDefault = 50;
            this.doubleTrackMountainSizeCoverage.BottomMax = 100;
            this.doubleTrackMountainSizeCoverage.BottomMin = 1;
            this.doubleTrackMountainSizeCoverage.BottomValue = 50;
            this.doubleTrackMountainSizeCoverage.Location = new System.Drawing.Point(16, 20);
            this.doubleTrackMountainSizeCoverage.Margin = new System.Windows.Forms.Padding(0);
            this.doubleTrackMountainSizeCoverage.MaximumSize = new System.Drawing.Size(330, 50);
            this.doubleTrackMountainSizeCoverage.MinimumSize = new System.Drawing.Size(330, 50);
            this.doubleTrackMountainSizeCoverage.Name = "doubleTrackMountainSizeCoverage";
            this.doubleTrackMountainSizeCoverage.Size = new System.Drawing.Size(330, 50);
            this.doubleTrackMountainSizeCoverage.TabIndex = 4;
            this.doubleTrackMountainSizeCoverage.TopDefault = 50;
            this.doubleTrackMountainSizeCoverage.TopMax = 100;
            this.doubleTrackMountainSizeCoverage.TopMin = 1;
            this.doubleTrackMountainSizeCoverage.TopValue = 50;
            this.doubleTrackMountainSizeCoverage.ValueChanged += new ControlZ.DoubleTrack.ValueChangedEventHandler(this.doubleTrackMountainSizeCoverage_ValueChanged);
            this.doubleTrackMountainSizeCoverage.Load += new System.EventHandler(this.doubleTrackMountainSizeCoverage_Load);
            // 
            // colorWheelMountainColor
            // 
            this.colorWheelMountainColor.colorval = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(233)))), ((int)(((byte)(127)))));
            this.colorWheelMountainColor.Location = new System.Drawing.Point(33, 27);
            this.colorWheelMountainColor.Margin = new System.Windows.Forms.Padding(0);
            this.colorWheelMountainColor.MaximumSize = new System.Drawing.Size(298, 100);
            this.colorWheelMountainColor.MinimumSize = new System.Drawing.Size(298, 100);
            this.colorWheelMountainColor.Name = "colorWheelMountainColor";
            this.colorWheelMountainColor.Size = new System.Drawing.Size(298, 100);
            this.colorWheelMountainColor.TabIndex = 3;
            this.colorWheelMountainColor.ValueChanged += new Controlz.ColorWheelTR.ValueChangedEventHandler(this.colorWheelMountainColor_ValueChanged);
            this.colorWheelMountainColor.Load += new System.EventHandler(this.colorWheelMountainColor_Load);
            // 
            // colorWheelLowCloudColor
            // 
            this.colorWheelLowCloudColor.colorval = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(132)))), ((int)(((byte)(132)))), ((int)(((byte)(132)))));
            this.colorWheelLowCloudColor.Location = new System.Drawing.Point(33, 27);
            this.colorWheelLowCloudColor.Margin = new System.Windows.Forms.Padding(0);
            this.colorWheelLowCloudColor.MaximumSize = new System.Drawing.Size(298, 100);
            this.colorWheelLowCloudColor.MinimumSize = new System.Drawing.Size(298, 100);
            this.colorWheelLowCloudColor.Name = "colorWheelLowCloudColor";
            this.colorWheelLowCloudColor.Size = new System.Drawing.Size(298, 100);
            this.colorWheelLowCloudColor.TabIndex = 3;
            this.colorWheelLowCloudColor.ValueChanged += new Controlz.ColorWheelTR.ValueChangedEventHandler(this.colorWheelLowCloudColor_ValueChanged);
            this.colorWheelLowCloudColor.Load += new System.EventHandler(this.colorWheelLowCloudColor_Load);
            // 
            // doubleTrackLowCloudEdgeOpacity
            // 
            this.doubleTrackLowCloudEdgeOpacity.BottomDefault = 50;
            this.doubleTrackLowCloudEdgeOpacity.BottomMax = 100;
            this.doubleTrackLowCloudEdgeOpacity.BottomMin = 1;
            this.doubleTrackLowCloudEdgeOpacity.BottomValue = 50;
            this.doubleTrackLowCloudEdgeOpacity.Location = new System.Drawing.Point(16, 90);
            this.doubleTrackLowCloudEdgeOpacity.Margin = new System.Windows.Forms.Padding(0);
            this.doubleTrackLowCloudEdgeOpacity.MaximumSize = new System.Drawing.Size(330, 50);
            this.doubleTrackLowCloudEdgeOpacity.MinimumSize = new System.Drawing.Size(330, 50);
            this.doubleTrackLowCloudEdgeOpacity.Name = "doubleTrackLowCloudEdgeOpacity";
            this.doubleTrackLowCloudEdgeOpacity.Size = new System.Drawing.Size(330, 50);
            this.doubleTrackLowCloudEdgeOpacity.TabIndex = 5;
            this.doubleTrackLowCloudEdgeOpacity.TopDefault = 50;
            this.doubleTrackLowCloudEdgeOpacity.TopMax = 100;
            this.doubleTrackLowCloudEdgeOpacity.TopMin = 1;
            this.doubleTrackLowCloudEdgeOpacity.TopValue = 50;
            this.doubleTrackLowCloudEdgeOpacity.ValueChanged += new ControlZ.DoubleTrack.ValueChangedEventHandler(this.doubleTrackLowCloudEdgeOpacity_ValueChanged);
            this.doubleTrackLowCloudEdgeOpacity.Load += new System.EventHandler(this.doubleTrackLowCloudEdgeOpacity_Load);
            // 
            // doubleTrackLowCloudSizeCoverage
            // 
            this.doubleTrackLowCloudSizeCoverage.BottomDefault = 50;
            this.doubleTrackLowCloudSizeCoverage.BottomMax = 100;
            this.doubleTrackLowCloudSizeCoverage.BottomMin = 1;
            this.doubleTrackLowCloudSizeCoverage.BottomValue = 50;
            this.doubleTrackLowCloudSizeCoverage.Location = new System.Drawing.Point(17, 20);
            this.doubleTrackLowCloudSizeCoverage.Margin = new System.Windows.Forms.Padding(0);
            this.doubleTrackLowCloudSizeCoverage.MaximumSize = new System.Drawing.Size(330, 50);
            this.doubleTrackLowCloudSizeCoverage.MinimumSize = new System.Drawing.Size(330, 50);
            this.doubleTrackLowCloudSizeCoverage.Name = "doubleTrackLowCloudSizeCoverage";
            this.doubleTrackLowCloudSizeCoverage.Size = new System.Drawing.Size(330, 50);
            this.doubleTrackLowCloudSizeCoverage.TabIndex = 4;
            this.doubleTrackLowCloudSizeCoverage.TopDefault = 50;
            this.doubleTrackLowCloudSizeCoverage.TopMax = 100;
            this.doubleTrackLowCloudSizeCoverage.TopMin = 1;
            this.doubleTrackLowCloudSizeCoverage.TopValue = 50;
            this.doubleTrackLowCloudSizeCoverage.ValueChanged += new ControlZ.DoubleTrack.ValueChangedEventHandler(this.doubleTrackLowCloudSizeCoverage_ValueChanged);
            this.doubleTrackLowCloudSizeCoverage.Load += new System.EventHandler(this.doubleTrackLowCloudSizeCoverage_Load);
            // 
            // colorWheelHighCloudColor
            // 
            this.colorWheelHighCloudColor.colorval = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(239)))), ((int)(((byte)(239)))), ((int)(((byte)(239)))));
            this.colorWheelHighCloudColor.Location = new System.Drawing.Point(33, 27);
            this.colorWheelHighCloudColor.Margin = new System.Windows.Forms.Padding(0);
            this.colorWheelHighCloudColor.MaximumSize = new System.Drawing.Size(298, 100);
            this.colorWheelHighCloudColor.MinimumSize = new System.Drawing.Size(298, 100);
            this.colorWheelHighCloudColor.Name = "colorWheelHighCloudColor";
            this.colorWheelHighCloudColor.Size = new System.Drawing.Size(298, 100);
            this.colorWheelHighCloudColor.TabIndex = 3;
            this.colorWheelHighCloudColor.ValueChanged += new Controlz.ColorWheelTR.ValueChangedEventHandler(this.colorWheelHighCloudColor_ValueChanged);
            this.colorWheelHighCloudColor.Load += new System.EventHandler(this.colorWheelHighCloudColor_Load);
            // 
            // doubleTrackHighCloudEdgeOpacity
            // 
            this.doubleTrackHighCloudEdgeOpacity.BottomDefault = 50;
            this.doubleTrackHighCloudEdgeOpacity.BottomMax = 100;
            this.doubleTrackHighCloudEdgeOpacity.BottomMin = 0;
            this.doubleTrackHighCloudEdgeOpacity.BottomValue = 50;
            this.doubleTrackHighCloudEdgeOpacity.Location = new System.Drawing.Point(16, 90);
            this.doubleTrackHighCloudEdgeOpacity.Margin = new System.Windows.Forms.Padding(0);
            this.doubleTrackHighCloudEdgeOpacity.MaximumSize = new System.Drawing.Size(330, 50);
            this.doubleTrackHighCloudEdgeOpacity.MinimumSize = new System.Drawing.Size(330, 50);
            this.doubleTrackHighCloudEdgeOpacity.Name = "doubleTrackHighCloudEdgeOpacity";
            this.doubleTrackHighCloudEdgeOpacity.Size = new System.Drawing.Size(330, 50);
            this.doubleTrackHighCloudEdgeOpacity.TabIndex = 5;
            this.doubleTrackHighCloudEdgeOpacity.TopDefault = 50;
            this.doubleTrackHighCloudEdgeOpacity.TopMax = 100;
            this.doubleTrackHighCloudEdgeOpacity.TopMin = 1;
            this.doubleTrackHighCloudEdgeOpacity.TopValue = 50;
            this.doubleTrackHighCloudEdgeOpacity.ValueChanged += new ControlZ.DoubleTrack.ValueChangedEventHandler(this.doubleTrackHighCloudEdgeOpacity_ValueChanged);
            this.doubleTrackHighCloudEdgeOpacity.Load += new System.EventHandler(this.doubleTrackHighCloudEdgeOpacity_Load);
            // 
            // doubleTrackHighCloudSizeCoverage
            // 
            this.doubleTrackHighCloudSizeCoverage.BottomDefault = 50;
            this.doubleTrackHighCloudSizeCoverage.BottomMax = 100;
            this.doubleTrackHighCloudSizeCoverage.BottomMin = 1;
            this.doubleTrackHighCloudSizeCoverage.BottomValue = 50;
            this.doubleTrackHighCloudSizeCoverage.Location = new System.Drawing.Point(17, 20);
            this.doubleTrackHighCloudSizeCoverage.Margin = new System.Windows.Forms.Padding(0);
            this.doubleTrackHighCloudSizeCoverage.MaximumSize = new System.Drawing.Size(330, 50);
            this.doubleTrackHighCloudSizeCoverage.MinimumSize = new System.Drawing.Size(330, 50);
            this.doubleTrackHighCloudSizeCoverage.Name = "doubleTrackHighCloudSizeCoverage";
            this.doubleTrackHighCloudSizeCoverage.Size = new System.Drawing.Size(330, 50);
            this.doubleTrackHighCloudSizeCoverage.TabIndex = 4;
            this.doubleTrackHighCloudSizeCoverage.TopDefault = 50;
            this.doubleTrackHighCloudSizeCoverage.TopMax = 100;
            this.doubleTrackHighCloudSizeCoverage.TopMin = 1;
            this.doubleTrackHighCloudSizeCoverage.TopValue = 50;
            this.doubleTrackHighCloudSizeCoverage.ValueChanged += new ControlZ.DoubleTrack.ValueChangedEventHandler(this.doubleTrackHighCloudSizeCoverage_ValueChanged);
            this.doubleTrackHighCloudSizeCoverage.Load += new System.EventHandler(this.doubleTrackHighCloudSizeCoverage_Load);
            // 
            // doubleTrackLens_Light
            // 
            this.doubleTrackLens_Light.BottomDefault = 50;
            this.doubleTrackLens_Light.BottomMax = 100;
            this.doubleTrackLens_Light.BottomMin = 1;
            this.doubleTrackLens_Light.BottomValue = 50;
            this.doubleTrackLens_Light.Location = new System.Drawing.Point(18, 42);
            this.doubleTrackLens_Light.Margin = new System.Windows.Forms.Padding(0);
            this.doubleTrackLens_Light.MaximumSize = new System.Drawing.Size(330, 50);
            this.doubleTrackLens_Light.MinimumSize = new System.Drawing.Size(330, 50);
            this.doubleTrackLens_Light.Name = "doubleTrackLens_Light";
            this.doubleTrackLens_Light.Size = new System.Drawing.Size(330, 50);
            this.doubleTrackLens_Light.TabIndex = 6;
            this.doubleTrackLens_Light.TopDefault = 37;
            this.doubleTrackLens_Light.TopMax = 100;
            this.doubleTrackLens_Light.TopMin = 1;
            this.doubleTrackLens_Light.TopValue = 37;
            this.doubleTrackLens_Light.ValueChanged += new ControlZ.DoubleTrack.ValueChangedEventHandler(this.doubleTrackLens_Light_ValueChanged);
            this.doubleTrackLens_Light.Load += new System.EventHandler(this.doubleTrackLens_Light_Load);
            // 
            // rollerBall_Lighting
            // 
            this.rollerBall_Lighting.Location = new System.Drawing.Point(18, 169);
            this.rollerBall_Lighting.MaximumSize = new System.Drawing.Size(170, 100);
            this.rollerBall_Lighting.MinimumSize = new System.Drawing.Size(170, 100);
            this.rollerBall_Lighting.Name = "rollerBall_Lighting";
            this.rollerBall_Lighting.Ring = 0F;
            this.rollerBall_Lighting.Rotation = -135F;
            this.rollerBall_Lighting.Size = new System.Drawing.Size(170, 100);
            this.rollerBall_Lighting.TabIndex = 0;
            this.rollerBall_Lighting.Tilt = 50F;
            this.rollerBall_Lighting.ValueChanged += new ControlZ.RollerBallTR.ValueChangedEventHandler(this.rollerBall_Lighting_ValueChanged);
            this.rollerBall_Lighting.Load += new System.EventHandler(this.rollerBall_Lighting_Load);
            // 
            // EffectPluginConfigDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.BackColor = System.Drawing.Color.Black;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(609, 522);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "EffectPluginConfigDialog";
            this.Text = "Planetoid - © 2014 Jan Example & Sam Sample";

            this.FormClosing += new FormClosingEventHandler(this.EffectPluginConfigDialog_FormClosing);
            this.Load += new System.EventHandler(this.EffectPluginConfigDialog_Load);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.Controls.SetChildIndex(this.buttonOK, 0);
            this.Controls.SetChildIndex(this.linkLabel1, 0);
            this.Controls.SetChildIndex(this.tabControl1, 0);
            this.Controls.SetChildIndex(this.progressBar1, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.groupBoxOcean.ResumeLayout(false);
            this.groupboxShallowRegions.ResumeLayout(false);
            this.groupboxShallowRegions.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.groupBoxLandParameters.ResumeLayout(false);
            this.groupBoxLandParameters.PerformLayout();
            this.groupBoxLandColor.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.groupBoxForestParameters.ResumeLayout(false);
            this.groupBoxForestParameters.PerformLayout();
            this.groupBoxForestColor.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.groupBoxMountainParameters.ResumeLayout(false);
            this.groupBoxMountainParameters.PerformLayout();
            this.groupBoxMountainColor.ResumeLayout(false);
            this.tabPage5.ResumeLayout(false);
            this.tabPage5.PerformLayout();
            this.groupBoxLowCloudColor.ResumeLayout(false);
            this.groupBoxLowCloudParameters.ResumeLayout(false);
            this.groupBoxLowCloudParameters.PerformLayout();
            this.tabPage6.ResumeLayout(false);
            this.tabPage6.PerformLayout();
            this.groupBoxHighCloudColor.ResumeLayout(false);
            this.groupBoxHighCloudParameters.ResumeLayout(false);
            this.groupBoxHighCloudParameters.PerformLayout();
            this.tabPage7.ResumeLayout(false);
            this.groupBox_3DvsFlat.ResumeLayout(false);
            this.groupBox_3DvsFlat.PerformLayout();
            this.groupBox_3D_Lighting.ResumeLayout(false);
            this.groupBox_3D_Lighting.PerformLayout();
            this.groupBoxAA_Level.ResumeLayout(false);
            this.tabPage9.ResumeLayout(false);
            this.tabPage9.PerformLayout();
            this.tabPage8.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion
        /// <summary>
        /// Pushes the final control state into the token before closing, so the token matches what
        /// the user last saw.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Update all effect tokens one last time before closing
            FinishTokenUpdate();
            // Setting DialogResult on a modal form already ends it; Close then finishes the
            // shutdown, and FormClosing stops the timer.
            DialogResult = DialogResult.OK;

            this.Close();
        }
        /// <summary>
        /// Closing a modal form without setting DialogResult leaves it as Cancel. The static fields
        /// keep whatever the handlers last wrote.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

     

        #region Link Control
        /// <summary>
        /// Any exception from starting the external process is caught and shown in a message box,
        /// so a missing browser does not end the dialog.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            //The VisitLink method starts a process that opens the link in the default browser
            try
            {
                VisitLink();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to open the Plugin page on the Paint.NET forum." + ex.Message);
            }
        }
        /// <summary>
        /// Marks the link as visited first, then asks the shell to open the plugin page with the
        /// default handler.
        /// </summary>
        private void VisitLink()
        {
            this.linkLabel1.LinkVisited = true;
            System.Diagnostics.Process.Start("http://www.getpaint.net/redirect/plugins.html");
        }
        #endregion

        #region help window
        /// <summary>
        /// Runs once when the form loads. It fills the help tab and builds the first settings
        /// summary from the values the controls hold at that moment.
        /// </summary>
        private void EffectPluginConfigDialog_Load(object sender, EventArgs e)
        {
            // Fixed help text. It includes no current settings, so it never needs to be rebuilt.
            string htmlContent =
  "<title>Planetoid Help files</title><html><head> Content-Type: text/html; charset=utf-8" +
  "<style> .control {color:blue; padding: 1px 6px; margin: 0px 4px 0px 2px; border: 1px solid; border-radius: 6px; box-shadow: 2px 2px 2px #888888;}</style></head>" +
 "<body><h2>Planetoid Help</h2><h5>&copy; 2014 Jan Example &amp; Sam Sample</h5>"+
  "<p>The Planetoid plugin can create both flat 2D maps and 3D planets.</p>" +
  "<p>It creates these landscapes by layering up a number of 'features' and compositing the results into a single layer.&nbsp;&nbsp; The resultant texture can be revealed as a rectangular (2D) map or wrapped around a sphere, with lighting, to create a very realistic planet.</p>" +
  "<h4>How to use Planetoid</h4>"+
  "<p>Along the top of the UI you'll see a number of tabs named <strong>Base, Land, Forests, Mountains, Low Cloud, High Cloud, 3D &amp; Lighting, Settings and Help</strong>.</p>" +
  "<p>The first six tabs are the customizable 'features' used to create the landscape.&nbsp;&nbsp;Tab #7 is <strong>3D &amp; Lighting</strong>, this controls the 2D/3D aspect and how a planet is lit.&nbsp;&nbsp; The <strong>Settings</strong> tab summarizes the UI settings if you wish to print or export them for later reference.</p>" +
  "<p>Of course the last tab is this one.&nbsp;&nbsp;The <strong>Help</strong> file.&nbsp;&nbsp;Helpful eh?</p>" +
   "<ul>" +
  " <li><h2>Base</h2>" +
  "<p>The <strong>Base</strong> tab contains options which affect the base layer of the landscape texture.</p>" +
  "<p>The <span class=control>Ocean Color</span> color wheel colorizes the base layer with a continuous single hue.&nbsp;&nbsp; Overlaying this is a semi-transparent layer called Shallows.&nbsp;&nbsp; This layer gives a bit of variation to an otherwise flat Ocean.</p>" +
 "<p>The shallows can be configured in <span class=control>Size</span>, <span class=control>Coverage</span> (aka Scale), <span class=control>Sharpness</span> and <span class=control>Opacity</span>.</p>" +
 "<p>If you'd rather use your own texture as the base layer, simply check the <span class=control>&#x2611; Hide Ocean</span> checkbox.&nbsp;&nbsp; This clears the Ocean color and allows the underlying layer to show through.&nbsp;&nbsp; You can hide the shallows in the same way with the <span class=control>&#x2611; Hide Shallow Regions</span> checkbox.</p></li>" +
  " <li><h2>Land</h2>" +
  "<p>The <strong>Land</strong> tab contains controls with affect the Land areas which overlay the Ocean.</p>" +
  "<p>The <span class=control>Land Color</span> color wheel colorizes the land masses.</p>" +
  "<p>The islands and continents which make up the land feature are configurable in <span class=control>Size</span> and <span class=control>Coverage</span> (aka Scale).</p>" +
  "<p>The <span class=control>Reseed</span> button replaces the rendered land with another random mixture which conforms to the same Color, Size and Coverage parameters.</p>" +
  "<p>Some random 'noise' is added to the Land feature to give it a bit of extra texture.&nbsp;&nbsp;This is not configurable and happens automatically.&nbsp;&nbsp; Don't worry about it.&nbsp;&nbsp;your land is cooler because of this little bit of behind the scenes magic.</p>" +
  "<p>Hide the land masses by checking the <span class=control>&#x2611; Hide Land</span> checkbox.&nbsp;&nbsp;After all, a gas giant doesn't have continents.&nbsp;&nbsp;Right?</p></li>" +
  " <li><h2>Forests</h2>" +
  "<p>The <strong>Forests</strong> tab contains controls which affect smaller areas which overlay only the land masses.</p>" +
  "<p>The <span class=control>Forest Color</span> color wheel colorizes the forested areas.&nbsp;&nbsp;You want pink trees?&nbsp;&nbsp;Go for it!</p>" +
  "<p>The Forested regions are configurable in <span class=control>Size</span> and <span class=control>Coverage</span> (aka Scale).</p>" +
  "<p>The <span class=control>Reseed</span> button replaces the current forested regions with another random mixture which conforms to the same Color, Size and Coverage parameters.</p>" +
  "<p>Hide the forests by checking the <span class=control>&#x2611; Hide Forests</span> checkbox.&nbsp;&nbsp;The underlying land will show through.</p></li>" +
  " <li><h2>Mountains</h2>" +
  "<p>The <strong>Mountains</strong> tab contains controls which affect a small sub-set of the land masses.</p>" +
  "<p>The <span class=control>Mountain Color</span> color wheel colorizes the mountainous regions, so if you want blue misty hills - you got 'em!</p>" +
  "<p>The mountainous regions are configurable in <span class=control>Size</span> and <span class=control>Coverage</span> (aka Scale).</p>" +
  "<p>The <span class=control>Reseed</span> button replaces the current mountains with another random mixture which conforms to the same Color, Size and Coverage parameters.</p>" +
  "<p>Hide the moutains by checking the <span class=control>&#x2611; Hide Mountains</span> checkbox.&nbsp;&nbsp;The underlying land will show through without the benefit of vertical challenges.</p></li>" +
  " <li><h2>Low Cloud</h2>" +
  "<p>The <strong>Low Cloud</strong> tab contains controls which govern a global layer of low altitude clouds.</p>" +
  "<p>The <span class=control>Low Cloud Color</span> color wheel colorizes these low altitude clouds.</p>" +
  "<p>The Low Clouds are configurable in <span class=control>Size</span>, <span class=control>Coverage</span> (aka Scale), <span class=control>Sharpness</span> and <span class=control>Density</span>.</p>" +
  "<p>The <span class=control>Reseed</span> button replaces the rendered low clouds with another random mixture which conforms to the same parameters.</p>" +
  "<p>Hide the low clouds by checking the <span class=control>&#x2611; Hide Low Clouds</span> checkbox.</p></li>" +
  " <li><h2>High Cloud</h2>" +
  "<p>The <strong>High Cloud</strong> tab contains controls which govern a global layer of high altitude clouds.</p>" +
  "<p>The <span class=control>High Cloud Color</span> color wheel colorizes the high altitude clouds.</p>" +
  "<p>High Clouds are configurable in <span class=control>Size</span>, <span class=control>Coverage</span> (aka Scale), <span class=control>Sharpness</span> and <span class=control>Density</span>.&nbsp;&nbsp;Just like the Low Clouds.</p>" +
  "<p>The <span class=control>Reseed</span> button replaces the rendered clouds with another random mixture which conforms to the same parameters.</p>" +
  "<p>Hide the high clouds by checking the <span class=control>&#x2611; Hide High Clouds</span> checkbox.</p></li>" +
  " <li><h2>3D &amp; Lighting</h2>" +
  "<p>The <strong>3D &amp; Lighting</strong> tab contains controls which shape the landscape texture into a flat map or sun-lit planet.&nbsp;&nbsp;This tab also contains the <span class=control>&#x2611; Anti-Aliasing</span> control.</p>" +
  "<p>The <span class=control>&#x2611; 2D</span> and <span class=control>&#x2611; 3D Planet</span> checkboxes in the dimensional Shift box dictate whether the landscape will be rendered as a flat rectangular map (2D) or a spherical planet (3D Planet).</p>" +
  "<p>If the Planet option is checked, the 3D and Lighting controls govern how the texture is wrapped and lit.</p>" +
  "<p><span class=control>Lens Focal Length</span> controls the amount of apparent bulge given to the texture when it is wrapped.</p>" +
  "<p><span class=control>Light Intensity</span> dictates how brightly or dimly the planet is lit.</p>" +
  "<p>The roller-ball control is dual function.&nbsp;&nbsp;The <span class=control>Inner Ball</span> determines the direction of the incoming light, while the <span class=control>Outer Ring</span> acts as a focus.&nbsp;&nbsp; Think of the action of the outer ring as being the difference between a wide angle floodlight and a narrow beam of light.&nbsp;&nbsp;The default is a narrow beam (angle 0) which produces a large amount of shadows.&nbsp;&nbsp; Rotate the ring clockwise or anticlockwise to widen the beam of light, which will reduce the amount of shadowing.&nbsp;&nbsp;The maximum width is +/- 180.</p>" +
  "<p>The <span class=control>Reset</span> button zeroes the lighting direction and focus.</p>" +
  "<p>The <span class=control>Anti Aliasing</span> control allows one of five levels to be chosen.&nbsp;&nbsp;A setting of 'None' removes any anti-aliasing.&nbsp;&nbsp; The other levels soften the edge of the 3D planet up to the Maximum setting.&nbsp;&nbsp;This produces a halo type of effect not dissimilar to an atmosphere.</p></li>" +
  " <li><h2>Settings</h2>" +
  "<p>The <strong>Settings</strong> tab lists the current UI settings.&nbsp;&nbsp;Useful if you want a copy of the current settings.</p>" +
  "<p>Copy the list of settings to the clipboard with the <span class=control>Copy</span> button.</p>" +
  "<p>Print the current settings by clicking the <span class=control>Print</span> button.</p></li>" +
  " <li><h2>Help</h2>" +
  "<p>The <strong>Help</strong> tab shows this help file.&nbsp;&nbsp;Neato right?</p></li>" +
  "</ul>" +
 "</body></html>";
            // Assigning DocumentText loads the HTML into the embedded browser without using a file
            // or a URL.
            webBrowser1.DocumentText = htmlContent;

            // Fills the summary now so the Settings tab is not empty before the first change.
            UpdateSettingsTab();
        }

        /// <summary>
        /// Updates the settings tab containing the current UI settings in human readable format
        /// </summary>
        private void UpdateSettingsTab()
        {
            #region OceanSettings
            // Plain assignment clears the old text; every later line appends. Each += reassigns
            // Text, so the box is rebuilt in full on every call. Color.ToString prints the
            // colour's name for named colours and its ARGB components otherwise.
            textBox_Settings.Text = "Ocean: " + colorwheelOcean.colorval.ToString() + " \r\n";
            textBox_Settings.Text += "Ocean hidden: " + checkBoxHideOcean.Checked.ToString() + " \r\n \r\n";

            // Shows the top track as "size" and the bottom as "coverage", the same split the token
            // uses.
            textBox_Settings.Text += "Shallow size: " + shallowSize_Coverage.TopValue.ToString() + " \r\n";
            textBox_Settings.Text += "Shallow coverage: " + shallowSize_Coverage.BottomValue.ToString() + " \r\n";
            textBox_Settings.Text += "Shallow sharpness: " + shallowEdge_Opacity.TopValue.ToString() + " \r\n";
            textBox_Settings.Text += "Shallow opacity: " + shallowEdge_Opacity.BottomValue.ToString() + " \r\n";
            textBox_Settings.Text += "Shallows hidden: " + checkBoxHideShallows.Checked.ToString() + " \r\n \r\n";
            #endregion

            #region Land Settings
            textBox_Settings.Text += "Land: " + colorWheelLand.colorval.ToString() + " \r\n";
            textBox_Settings.Text += "Land size: " + doubleTrackLandSizeCoverage.TopValue.ToString() + " \r\n";
            textBox_Settings.Text += "Land coverage: " + doubleTrackLandSizeCoverage.BottomValue.ToString() + " \r\n";
            textBox_Settings.Text += "Land hidden: " + checkBoxHideLand.Checked.ToString() + " \r\n \r\n";
            #endregion

            #region Forest Settings
            textBox_Settings.Text += "Forest: " + colorWheelForestColor.colorval.ToString() + " \r\n";
            textBox_Settings.Text += "Forest size: " + doubleTrackForestSizeCoverage.TopValue.ToString() + " \r\n";
            textBox_Settings.Text += "Forest coverage: " + doubleTrackForestSizeCoverage.BottomValue.ToString() + " \r\n";
            textBox_Settings.Text += "Forest hidden: " + checkBoxHideForests.Checked.ToString() + " \r\n \r\n";
            #endregion

            #region Mountain Settings
            textBox_Settings.Text += "Mountain: " + colorWheelMountainColor.colorval.ToString() + " \r\n";
            textBox_Settings.Text += "Mountain size: " + doubleTrackMountainSizeCoverage.TopValue.ToString() + " \r\n";
            textBox_Settings.Text += "Mountain coverage: " + doubleTrackMountainSizeCoverage.BottomValue.ToString() + " \r\n";
            textBox_Settings.Text += "Mountain hidden: " + checkBoxHideMountains.Checked.ToString() + " \r\n \r\n";
            #endregion

            #region Low Cloud Settings
            textBox_Settings.Text += "Low Cloud: " + colorWheelLowCloudColor.colorval.ToString() + " \r\n";
            textBox_Settings.Text += "Low Cloud size: " + doubleTrackLowCloudSizeCoverage.TopValue.ToString() + " \r\n";
            textBox_Settings.Text += "Low Cloud coverage: " + doubleTrackLowCloudSizeCoverage.BottomValue.ToString() + " \r\n";
            textBox_Settings.Text += "Low Cloud sharpness: " + doubleTrackLowCloudEdgeOpacity.TopValue.ToString() + " \r\n";
            textBox_Settings.Text += "Low Cloud density: " + doubleTrackLowCloudEdgeOpacity.BottomValue.ToString() + " \r\n";
            textBox_Settings.Text += "Low Clouds hidden: " + checkBoxHideLowClouds.Checked.ToString() + " \r\n \r\n";
            #endregion

            #region High Cloud Settings
            textBox_Settings.Text += "High Cloud: " + colorWheelHighCloudColor.colorval.ToString() + " \r\n";
            textBox_Settings.Text += "High Cloud size: " + doubleTrackHighCloudSizeCoverage.TopValue.ToString() + " \r\n";
            textBox_Settings.Text += "High Cloud coverage: " + doubleTrackHighCloudSizeCoverage.BottomValue.ToString() + " \r\n";
            textBox_Settings.Text += "High Cloud sharpness: " + doubleTrackHighCloudEdgeOpacity.TopValue.ToString() + " \r\n";
            textBox_Settings.Text += "High Cloud density: " + doubleTrackHighCloudEdgeOpacity.BottomValue.ToString() + " \r\n";
            textBox_Settings.Text += "High Clouds hidden: " + checkBoxHideHighClouds.Checked.ToString() + " \r\n \r\n";
            #endregion

            #region Lighting Settings
            // Reads the 2D button, the opposite of the token's render3D flag; both agree because
            // the buttons are exclusive.
            if (radioButton_2D.Checked)
            {
                textBox_Settings.Text += "Dimensional Shift: 2D \r\n";
            }
            else
            {
                textBox_Settings.Text += "Dimensional Shift: 3D \r\n";
            }
            // Shows the raw slider integer for the focal length, not the divided value the effect
            // receives.
            textBox_Settings.Text += "Lens Focal Length: " + doubleTrackLens_Light.TopValue.ToString() + " \r\n";
            textBox_Settings.Text += "Light Intensity: " + doubleTrackLens_Light.BottomValue.ToString() + " \r\n";
            // The floats are formatted with the current culture, so the decimal separator depends
            // on the machine.
            textBox_Settings.Text += "Light Focus: " + rollerBall_Lighting.Ring.ToString() + " \r\n";
            textBox_Settings.Text += "Light Rotation: " + rollerBall_Lighting.Rotation.ToString() + " \r\n";
            textBox_Settings.Text += "Light Tilt: " + rollerBall_Lighting.Tilt.ToString() + " \r\n";

            // Convert.ToString turns a null SelectedItem into an empty string, so with no level
            // chosen this line ends after the label.
            textBox_Settings.Text += "Anti Aliasing Level: " + Convert.ToString(comboBoxAALevel.SelectedItem);
            #endregion
        }

        /// <summary>
        /// Handles both radio buttons, so one switch raises it twice, once for the button losing
        /// its check and once for the button gaining it. Both runs reach the same enabled state,
        /// but each one also pushes a token update.
        /// </summary>
        private void radioButton_2D_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton_2D.Checked)
            {
                // A 2D map uses no lens or lighting. Disabling the group also disables the
                // anti-aliasing combo box inside it.
                groupBox_3D_Lighting.Enabled = false;
            }
            else
            {
                groupBox_3D_Lighting.Enabled = true;
            }

            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        #endregion

        #region Colour Wheels

        /// <summary>
        /// Empty Load handlers for the colour wheels. Unlike the track Load handlers, they do not
        /// seed the static colour fields.
        /// </summary>
        private void colorwheelOcean_Load(object sender, EventArgs e) { }
        private void colorWheelLand_Load(object sender, EventArgs e) { }
        private void colorWheelForestColor_Load(object sender, EventArgs e) { }
        private void colorWheelMountainColor_Load(object sender, EventArgs e) { }
        private void colorWheelLowCloudColor_Load(object sender, EventArgs e) { }
        private void colorWheelHighCloudColor_Load(object sender, EventArgs e) { }
        /// <summary>
        /// Same pattern as the other value handlers: static field first, then the summary text,
        /// then the token.
        /// </summary>
        private void colorwheelOcean_ValueChanged(object sender, System.Drawing.Color e)
        {
            // Reads colorval from the wheel instead of the event's Color argument.
            PrineNex.EffectPlugin.OceanColor = colorwheelOcean.colorval;
            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        private void colorWheelLand_ValueChanged(object sender, System.Drawing.Color e)
        {
            PrineNex.EffectPlugin.LandColor = colorWheelLand.colorval;
            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }
        private void colorWheelForestColor_ValueChanged(object sender, Color e)
        {
            PrineNex.EffectPlugin.ForestColor = colorWheelForestColor.colorval;
            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        private void colorWheelMountainColor_ValueChanged(object sender, Color e)
        {
            PrineNex.EffectPlugin.MountainColor = colorWheelMountainColor.colorval;
            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        private void colorWheelLowCloudColor_ValueChanged(object sender, Color e)
        {
            PrineNex.EffectPlugin.LowCloudColor = colorWheelLowCloudColor.colorval;
            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        private void colorWheelHighCloudColor_ValueChanged(object sender, Color e)
        {
            PrineNex.EffectPlugin.HighCloudColor = colorWheelHighCloudColor.colorval;
            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        /// <summary>
        /// Writes only the wheel. The static field, summary and token follow only if assigning
        /// colorval raises ValueChanged.
        /// </summary>
        private void buttonResetOceanColorWheel_Click(object sender, EventArgs e)
        {
            // Opaque ARGB value with alpha 255, given in FromArgb(alpha, red, green, blue) order.
            this.colorwheelOcean.colorval = Color.FromArgb(255, 39, 28, 255);
        }

        private void buttonResetLandColor_Click(object sender, EventArgs e)
        {
            this.colorWheelLand.colorval = Color.FromArgb(255, 135, 88, 8);
        }

        private void buttonResetForestColor_Click(object sender, EventArgs e)
        {
            this.colorWheelForestColor.colorval = Color.FromArgb(255, 97, 125, 0);
        }

        private void buttonResetMountainColor_Click(object sender, EventArgs e)
        {
            this.colorWheelMountainColor.colorval = Color.FromArgb(255, 255, 233, 127);
        }

        private void buttonResetLowcloudColor_Click(object sender, EventArgs e)
        {
            this.colorWheelLowCloudColor.colorval = Color.FromArgb(255, 132, 132, 132);
        }

        private void buttonResetHighCloudColor_Click(object sender, EventArgs e)
        {
            this.colorWheelHighCloudColor.colorval = Color.FromArgb(255, 239, 239, 239);
        }

        /// <summary>
        /// Restores the roller ball to 0, -135 and 50. Lens focal length and light intensity are
        /// left unchanged.
        /// </summary>
        private void buttonResetLighting_Click(object sender, EventArgs e)
        {
            this.rollerBall_Lighting.Ring = 0f;
            this.rollerBall_Lighting.Rotation = -135;
            this.rollerBall_Lighting.Tilt = 50;
        }
        #endregion

        #region Double Tracks
        /// <summary>
        /// Copies only the top value, Size, into Shallows.Coverage. The bottom value reaches the
        /// effect only through token_shallowFrequency.
        /// </summary>
        private void shallowSize_Coverage_ValueChanged(object sender)
        {
            //Handle current slider bar value
            PrineNex.EffectPlugin.Shallows.Coverage = shallowSize_Coverage.TopValue;
            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        /// <summary>
        /// Seeds the static field from the starting value without updating the summary or the
        /// token.
        /// </summary>
        private void shallowSize_Coverage_Load(object sender, EventArgs e)
        {
            PrineNex.EffectPlugin.Shallows.Coverage = shallowSize_Coverage.TopValue;

        }
        /// <summary>
        /// Top (1 to 100) becomes Shallows.Persistence and bottom (1 to 255) becomes
        /// ShallowOpacity, unscaled.
        /// </summary>
        private void shallowEdge_Opacity_ValueChanged(object sender)
        {
            //Handle current slider bar value
            PrineNex.EffectPlugin.Shallows.Persistence = shallowEdge_Opacity.TopValue;
            PrineNex.EffectPlugin.ShallowOpacity = shallowEdge_Opacity.BottomValue;
            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }
        /// <summary>
        /// Same assignments as the ValueChanged handler, without the summary refresh or the token
        /// update.
        /// </summary>
        private void shallowEdge_Opacity_Load(object sender, EventArgs e)
        {
            PrineNex.EffectPlugin.Shallows.Persistence = shallowEdge_Opacity.TopValue;
            PrineNex.EffectPlugin.ShallowOpacity = shallowEdge_Opacity.BottomValue;

        }

        /// <summary>
        /// Top becomes Land.Frequency and bottom becomes Land.Coverage. The token names them
        /// token_landSize and token_landFrequency.
        /// </summary>
        private void doubleTrackLandSizeCoverage_Load(object sender, EventArgs e)
        {
            PrineNex.EffectPlugin.Land.Frequency = doubleTrackLandSizeCoverage.TopValue;
            PrineNex.EffectPlugin.Land.Coverage = doubleTrackLandSizeCoverage.BottomValue;
        }
        /// <summary>
        /// Keeps Land's static fields in step with the token on each drag.
        /// </summary>
        private void doubleTrackLandSizeCoverage_ValueChanged(object sender)
        {
            PrineNex.EffectPlugin.Land.Frequency = doubleTrackLandSizeCoverage.TopValue;
            PrineNex.EffectPlugin.Land.Coverage = doubleTrackLandSizeCoverage.BottomValue;
            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        /// <summary>
        /// Same top to Frequency and bottom to Coverage split as land, for the forest layer.
        /// </summary>
        private void doubleTrackForestSizeCoverage_Load(object sender, EventArgs e)
        {
            PrineNex.EffectPlugin.Forest.Frequency = doubleTrackForestSizeCoverage.TopValue;
            PrineNex.EffectPlugin.Forest.Coverage = doubleTrackForestSizeCoverage.BottomValue;
        }

        /// <summary>
        /// Updates the forest static fields, then the summary and the token.
        /// </summary>
        private void doubleTrackForestSizeCoverage_ValueChanged(object sender)
        {
            PrineNex.EffectPlugin.Forest.Frequency = doubleTrackForestSizeCoverage.TopValue;
            PrineNex.EffectPlugin.Forest.Coverage = doubleTrackForestSizeCoverage.BottomValue;
            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        /// <summary>
        /// Seeds the mountain static fields from the track's starting values.
        /// </summary>
        private void doubleTrackMountainSizeCoverage_Load(object sender, EventArgs e)
        {
            PrineNex.EffectPlugin.Mountains.Frequency = doubleTrackMountainSizeCoverage.TopValue;
            PrineNex.EffectPlugin.Mountains.Coverage = doubleTrackMountainSizeCoverage.BottomValue;
        }

        /// <summary>
        /// Same pattern for mountains: two static fields, the summary, then the token.
        /// </summary>
        private void doubleTrackMountainSizeCoverage_ValueChanged(object sender)
        {
            PrineNex.EffectPlugin.Mountains.Frequency = doubleTrackMountainSizeCoverage.TopValue;
            PrineNex.EffectPlugin.Mountains.Coverage = doubleTrackMountainSizeCoverage.BottomValue;
            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        /// <summary>
        /// Top becomes LowCloud.Frequency and bottom becomes LowCloud.Coverage; the token stores
        /// them as token_lowcloudCoverage and token_lowcloudFrequency.
        /// </summary>
        private void doubleTrackLowCloudSizeCoverage_ValueChanged(object sender)
        {
            PrineNex.EffectPlugin.LowCloud.Frequency = doubleTrackLowCloudSizeCoverage.TopValue;
            PrineNex.EffectPlugin.LowCloud.Coverage = doubleTrackLowCloudSizeCoverage.BottomValue;
            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        /// <summary>
        /// Seeds the low cloud size and coverage static fields at load time.
        /// </summary>
        private void doubleTrackLowCloudSizeCoverage_Load(object sender, EventArgs e)
        {
            PrineNex.EffectPlugin.LowCloud.Frequency = doubleTrackLowCloudSizeCoverage.TopValue;
            PrineNex.EffectPlugin.LowCloud.Coverage = doubleTrackLowCloudSizeCoverage.BottomValue;
        }

        /// <summary>
        /// Top becomes LowCloud.Persistence (shown as Sharpness) and bottom becomes
        /// LowCloud.Density.
        /// </summary>
        private void doubleTrackLowCloudEdgeOpacity_ValueChanged(object sender)
        {
            PrineNex.EffectPlugin.LowCloud.Persistence = doubleTrackLowCloudEdgeOpacity.TopValue;
            PrineNex.EffectPlugin.LowCloud.Density = doubleTrackLowCloudEdgeOpacity.BottomValue;
            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        /// <summary>
        /// Seeds the low cloud persistence and density from the starting values.
        /// </summary>
        private void doubleTrackLowCloudEdgeOpacity_Load(object sender, EventArgs e)
        {
            PrineNex.EffectPlugin.LowCloud.Persistence = doubleTrackLowCloudEdgeOpacity.TopValue;
            PrineNex.EffectPlugin.LowCloud.Density = doubleTrackLowCloudEdgeOpacity.BottomValue;
        }

        /// <summary>
        /// Same mapping as the low cloud size track, written to the HighCloud fields.
        /// </summary>
        private void doubleTrackHighCloudSizeCoverage_ValueChanged(object sender)
        {
            PrineNex.EffectPlugin.HighCloud.Frequency = doubleTrackHighCloudSizeCoverage.TopValue;
            PrineNex.EffectPlugin.HighCloud.Coverage = doubleTrackHighCloudSizeCoverage.BottomValue;
            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        /// <summary>
        /// Seeds the high cloud size and coverage static fields.
        /// </summary>
        private void doubleTrackHighCloudSizeCoverage_Load(object sender, EventArgs e)
        {
            PrineNex.EffectPlugin.HighCloud.Frequency = doubleTrackHighCloudSizeCoverage.TopValue;
            PrineNex.EffectPlugin.HighCloud.Coverage = doubleTrackHighCloudSizeCoverage.BottomValue;
        }

        /// <summary>
        /// The high cloud density track can reach 0 (its minimum is 0), so Density here can be 0,
        /// unlike the other tracks.
        /// </summary>
        private void doubleTrackHighCloudEdgeOpacity_ValueChanged(object sender)
        {
            PrineNex.EffectPlugin.HighCloud.Persistence = doubleTrackHighCloudEdgeOpacity.TopValue;
            PrineNex.EffectPlugin.HighCloud.Density = doubleTrackHighCloudEdgeOpacity.BottomValue;
            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        /// <summary>
        /// Seeds the high cloud persistence and density at load time.
        /// </summary>
        private void doubleTrackHighCloudEdgeOpacity_Load(object sender, EventArgs e)
        {
            PrineNex.EffectPlugin.HighCloud.Persistence = doubleTrackHighCloudEdgeOpacity.TopValue;
            PrineNex.EffectPlugin.HighCloud.Density = doubleTrackHighCloudEdgeOpacity.BottomValue;
        }
        #endregion

        #region Reseeds
        /// <summary>
        /// Picks new noise seeds for the shallows layer. The seeds live only in the static fields,
        /// not in the token, and the summary does not list them, so there is no UpdateSettingsTab
        /// call.
        /// </summary>
        private void button_ReseedShallows_Click(object sender, EventArgs e)
        {
            // A new Random seeded from the system clock is created on each click.
            var r = new Random();
            // Next's upper bound is exclusive, so the three seeds fall in 1000 to 9999, 100000 to
            // 999999 and 1000000000 to 1999999999. The largest is still below int.MaxValue
            // (2147483647).
            PrineNex.EffectPlugin.Shallows.SeedAlpha = r.Next(1000, 10000);
            PrineNex.EffectPlugin.Shallows.SeedBeta = r.Next(100000, 1000000);
            PrineNex.EffectPlugin.Shallows.SeedGamma = r.Next(1000000000, 2000000000);

            // No control value changes here, so this call is what prompts a new render with the
            // new seeds.
            FinishTokenUpdate();

        }

        /// <summary>
        /// Same three seed ranges, applied to the land layer.
        /// </summary>
        private void button_ReseedLand_Click(object sender, EventArgs e)
        {
            var r = new Random();
            PrineNex.EffectPlugin.Land.SeedAlpha = r.Next(1000, 10000);
            PrineNex.EffectPlugin.Land.SeedBeta = r.Next(100000, 1000000);
            PrineNex.EffectPlugin.Land.SeedGamma = r.Next(1000000000, 2000000000);

            FinishTokenUpdate();
        }

        /// <summary>
        /// Same seed ranges for the forest layer. The button that calls this is named
        /// button_ReseedMountain.
        /// </summary>
        private void button_ReseedForest_Click(object sender, EventArgs e)
        {
            var r = new Random();
            PrineNex.EffectPlugin.Forest.SeedAlpha = r.Next(1000, 10000);
            PrineNex.EffectPlugin.Forest.SeedBeta = r.Next(100000, 1000000);
            PrineNex.EffectPlugin.Forest.SeedGamma = r.Next(1000000000, 2000000000);

            FinishTokenUpdate();
        }

        /// <summary>
        /// Same seed ranges for the mountain layer, called from buttonReseedMountains.
        /// </summary>
        private void buttonReseedMountains_Click(object sender, EventArgs e)
        {
            var r = new Random();
            PrineNex.EffectPlugin.Mountains.SeedAlpha = r.Next(1000, 10000);
            PrineNex.EffectPlugin.Mountains.SeedBeta = r.Next(100000, 1000000);
            PrineNex.EffectPlugin.Mountains.SeedGamma = r.Next(1000000000, 2000000000);

            FinishTokenUpdate();
        }

        /// <summary>
        /// Same seed ranges for the low cloud layer.
        /// </summary>
        private void buttonReseedLowClouds_Click(object sender, EventArgs e)
        {
            var r = new Random();
            PrineNex.EffectPlugin.LowCloud.SeedAlpha = r.Next(1000, 10000);
            PrineNex.EffectPlugin.LowCloud.SeedBeta = r.Next(100000, 1000000);
            PrineNex.EffectPlugin.LowCloud.SeedGamma = r.Next(1000000000, 2000000000);

            FinishTokenUpdate();
        }

        /// <summary>
        /// Same seed ranges for the high cloud layer.
        /// </summary>
        private void buttonReseedHighCloud_Click(object sender, EventArgs e)
        {
            var r = new Random();
            PrineNex.EffectPlugin.HighCloud.SeedAlpha = r.Next(1000, 10000);
            PrineNex.EffectPlugin.HighCloud.SeedBeta = r.Next(100000, 1000000);
            PrineNex.EffectPlugin.HighCloud.SeedGamma = r.Next(1000000000, 2000000000);

            FinishTokenUpdate();
        }
        #endregion

        #region check to hide
        /// <summary>
        /// Greys out the shallow controls while the layer is hidden; the slider values are kept, so
        /// unhiding restores them.
        /// </summary>
        private void checkBoxHideShallows_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxHideShallows.Checked)
            {
                groupboxShallowRegions.Enabled = false;
            }
            else
            {
                groupboxShallowRegions.Enabled = true;
            }

            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        /// <summary>
        /// Disables the whole ocean colour group, including its Reset button.
        /// </summary>
        private void checkBoxHideOcean_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxHideOcean.Checked)
            {
                groupBoxOcean.Enabled = false;
            }
            else
            {
                groupBoxOcean.Enabled = true;
            }

            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        /// <summary>
        /// Hiding a cloud layer disables both its colour group and its parameter group.
        /// </summary>
        private void checkBoxHideLowClouds_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxHideLowClouds.Checked)
            {
                groupBoxLowCloudColor.Enabled = false;
                groupBoxLowCloudParameters.Enabled = false;
            }
            else
            {
                groupBoxLowCloudColor.Enabled = true;
                groupBoxLowCloudParameters.Enabled = true;
            }

            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        /// <summary>
        /// The land colour and parameter groups are disabled together. Forests and mountains have
        /// their own checkboxes and stay enabled.
        /// </summary>
        private void checkBoxHideLand_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxHideLand.Checked)
            {
                groupBoxLandColor.Enabled = false;
                groupBoxLandParameters.Enabled = false;
            }
            else
            {
                groupBoxLandColor.Enabled = true;
                groupBoxLandParameters.Enabled = true;
            }

            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        /// <summary>
        /// Disables both forest groups, then refreshes the summary and the token.
        /// </summary>
        private void checkBoxHideForests_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxHideForests.Checked)
            {
                groupBoxForestColor.Enabled = false;
                groupBoxForestParameters.Enabled = false;
            }
            else
            {
                groupBoxForestColor.Enabled = true;
                groupBoxForestParameters.Enabled = true;
            }

            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        /// <summary>
        /// Disables both mountain groups, then refreshes the summary and the token.
        /// </summary>
        private void checkBoxHideMountains_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxHideMountains.Checked)
            {
                groupBoxMountainColor.Enabled = false;
                groupBoxMountainParameters.Enabled = false;
            }
            else
            {
                groupBoxMountainColor.Enabled = true;
                groupBoxMountainParameters.Enabled = true;
            }

            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }

        /// <summary>
        /// Disables both high cloud groups, then refreshes the summary and the token.
        /// </summary>
        private void checkBoxHideHighClouds_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxHideHighClouds.Checked)
            {
                groupBoxHighCloudColor.Enabled = false;
                groupBoxHighCloudParameters.Enabled = false;
            }
            else
            {
                groupBoxHighCloudColor.Enabled = true;
                groupBoxHighCloudParameters.Enabled = true;
            }

            UpdateSettingsTab();
            //Update the plugin settings when the UI changes.
            FinishTokenUpdate();
        }
        #endregion

        #region 3D and Lighting

        /// <summary>
        /// Seeds the three light fields from the roller ball's starting values 0, -135 and 50.
        /// </summary>
        private void rollerBall_Lighting_Load(object sender, EventArgs e)
        {
            PrineNex.EffectPlugin.LightFocus = rollerBall_Lighting.Ring;
            PrineNex.EffectPlugin.LightRotation = rollerBall_Lighting.Rotation;
            PrineNex.EffectPlugin.LightTilt = rollerBall_Lighting.Tilt;
        }
        /// <summary>
        /// Copies Ring to LightFocus, plus Rotation and Tilt, on every move of the ball or ring.
        /// </summary>
        private void rollerBall_Lighting_ValueChanged(object sender)
        {
            PrineNex.EffectPlugin.LightFocus = rollerBall_Lighting.Ring;
            PrineNex.EffectPlugin.LightRotation = rollerBall_Lighting.Rotation;
            PrineNex.EffectPlugin.LightTilt = rollerBall_Lighting.Tilt;
            UpdateSettingsTab();
            FinishTokenUpdate();
        }

        /// <summary>
        /// Integer division is avoided by dividing by the double 100d. A slider value of 37 gives
        /// 0.37 and the range 1 to 100 gives 0.01 to 1.0.
        /// </summary>
        private void doubleTrackLens_Light_Load(object sender, EventArgs e)
        {
            // Focal length is scaled here but kept raw in the token and the summary.
            PrineNex.EffectPlugin.LensFocalLength = doubleTrackLens_Light.TopValue / 100d;
            PrineNex.EffectPlugin.LightIntensity = doubleTrackLens_Light.BottomValue;
        }

        /// <summary>
        /// Applies the same scaling on change, then refreshes the summary and the token.
        /// </summary>
        private void doubleTrackLens_Light_ValueChanged(object sender)
        {
            PrineNex.EffectPlugin.LensFocalLength = doubleTrackLens_Light.TopValue / 100d;
            PrineNex.EffectPlugin.LightIntensity = doubleTrackLens_Light.BottomValue;
            UpdateSettingsTab();
            FinishTokenUpdate();
        }

        #endregion

        #region Settings

        /// <summary>
        /// Copies whatever the text box holds, including any edits the user typed into it.
        /// </summary>
        private void buttonCopySettingstoClipboard_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(textBox_Settings.Text);
            MessageBox.Show("Setting copied to Clipboard");
        }

        /// <summary>
        /// Binds the dialog to the shared document and prints only if the user confirms.
        /// </summary>
        private void buttonPrintSettings_Click(object sender, EventArgs e)
        {
            dialog.Document = document;
            // Removing a delegate that is not attached does nothing, so detaching first leaves
            // exactly one PrintPage handler however many times Print is clicked.
            document.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(document_PrintPage);
            document.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(document_PrintPage);
            if (dialog.ShowDialog() == DialogResult.OK)
                document.Print();
        }

        // The PrintPage event is raised for each page to be printed.
        private void document_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            // Draws the whole summary in one call at (20, 20) and never sets HasMorePages. Output
            // is always a single page, and text past the page edge is cut off.
            e.Graphics.DrawString(textBox_Settings.Text, new System.Drawing.Font("Arial",
                                  10, FontStyle.Regular), Brushes.Black, 20, 20);
        }
        #endregion

        /// <summary>
        /// Polls progress from Tag. For example, with hival 30 and Tag "42", hival becomes 42 and
        /// the bar shows 42. With Tag "120", hival is 120, the bar is capped at 100, and the timer
        /// stops.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Convert.ToInt32 parses the Tag string. Math.Max keeps hival from ever going down,
            // even if Tag reports a lower value.
            hival = Math.Max(Convert.ToInt32(Tag), hival);
            // Caps the value at 100, the progress bar's default maximum.
            int val =  hival >= 100 ? 100 : hival;
            // Only raises the bar; it never moves back.
            if (hival > progressBar1.Value)
            {
                progressBar1.Value = val;
            }
            // At 100 or above the timer stops, and the lines below then hide the bar and the
            // picture.
            if (hival >= 100)
            {
                timer1.Enabled = false;
            }

            // Bar and picture are shown exactly while the timer runs.
            progressBar1.Visible = timer1.Enabled;
            pictureBox1.Visible = timer1.Enabled;
        }

        /// <summary>
        /// Stopping the timer here ensures no tick runs against controls that are being disposed.
        /// </summary>
        private void EffectPluginConfigDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.timer1.Enabled = false; //Prevent index out of bounds exception
        }

        /// <summary>
        /// The static AALevel gets the negated index, so None gives 0, Medium (2) gives -2 and
        /// Maximum (4) gives -4. The token keeps the positive index.
        /// </summary>
        private void comboBoxAALevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            PrineNex.EffectPlugin.AALevel = comboBoxAALevel.SelectedIndex * -1;
            UpdateSettingsTab();
            FinishTokenUpdate();
        }
    }
}

/*
 * Configuration dialog for a Paint.NET effect that splits the selection of the source image into
 * frames of a chosen width, height and border, lets the user arrange frames into named sequences,
 * previews them as an animation and exports the current strip as an animated GIF.
 * InitDialogFromToken must run first, because it sets the source bitmap and selection bounds that
 * RebuildFrames, painting and export read. Size and border changes go through RebuildFrames, which
 * recuts fcAllFrames and prunes the fcSequence strip, and then end in FinishTokenUpdate so the
 * host reads the values back through LoadIntoTokenFromDialog. The sequences list and lstSeq items
 * share indices, and prevSeqInx records which sequence the strip holds, so a selection change
 * first writes the strip back into that sequence and then loads the new one. Sequences are saved
 * to and loaded from text files, and the timer that steps the preview also supplies the GIF frame
 * duration.
 */
namespace Veldazo.AniEffect
{
    using Veldazo.GIF;
    using PaintDotNet.Effects;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public class AnimationForm : EffectConfigDialog<GridEffect, AniToken>
    {
        /// <summary>
        /// Zoom moves in steps of ZOOM_STEP; Zoom_Click checks the limit before stepping, so an
        /// increase from just under ZOOM_MAX can end one step above it.
        /// </summary>
        private static float ZOOM_STEP = 0.2f;
        private static float ZOOM_MAX = 10.0f;

        /// <summary>
        /// Border style passed to the frame builder; the constructor and InitDialogFromToken mirror
        /// it into cbBorder, where index 0 is None, 1 Single and 2 Double.
        /// </summary>
        private FrameBorderStyle frameBorder = FrameBorderStyle.Double;
        /// <summary>
        /// Scale applied only to the destination rectangle in pnlView_Paint; frames keep their
        /// pixel size.
        /// </summary>
        private float zoom = 1.0f;
        /// <summary>
        /// Index into sequences of the sequence whose frames the fcSequence strip currently holds,
        /// or -1 when it holds none; SyncSeqData writes the strip back into this entry before
        /// another sequence is loaded.
        /// </summary>
        private int prevSeqInx = -1;

        private System.ComponentModel.IContainer components;
        private Timer tmrUpdate;
        private TrackBar tbAniSpeed;
        private Label label1;
        private CheckBox xbDrawGrid;
        private Button btnOk;
        private Button btnCancel;
        private Panel panel1;
        private Label label5;
        private Label label4;
        private TrackBar tbHeight;
        private TrackBar tbWidth;
        private TextBox txtHeight;
        private TextBox txtWidth;
        private CheckBox xbRunAnim;
        private FrameControl fcAllFrames;
        private Label lblFrames;
        private Veldazo.FrameControl fcSequence;
        private Label label2;
        private ListBox lstSeq;
        private Button btnNewSeq;
        private Button btnDelSeq;
        private Button btnLoadSeq;
        private Button btnSaveSeq;
        private Button btnZoomDec;
        private Button btnZoomInc;
        private GroupBox groupBox1;
        private GroupBox gbSeq;
        private GroupBox gbFrame;
        private DBPanel pnlView;
        private ComboBox cbBorder;
        private Label label3;
        private SaveFileDialog sfdSeq;
        private OpenFileDialog ofdSeq;
        private Panel pnlSeqCtrls;
        private Button btnCreateGIF;
        private SaveFileDialog sfdGIF;

        /// <summary>
        /// Two-way pairing of each size trackbar with its text box, so the shared handlers
        /// TB_DimChange and Text_Changed can find the partner control from the sender.
        /// </summary>
        private Dictionary<TrackBar, TextBox> txtLookup;
        private Dictionary<TextBox, TrackBar> tbLookup;
        /// <summary>
        /// Re-entrancy guard: while true, Text_Changed ignores text edits and TB_DimChange only
        /// mirrors the value into the text box, without rebuilding frames or updating the token.
        /// </summary>
        private bool updatingTrackBar;
        /// <summary>
        /// Bitmap of the whole source surface; frame SrcX and SrcY values are pixel positions in
        /// it.
        /// </summary>
        private Bitmap surface;
        /// <summary>
        /// Selection bounds passed to the frame builder as the area frames are taken from.
        /// </summary>
        private Rectangle srcBounds;
        /// <summary>
        /// Named sequences of grid frame indices; entry i always matches lstSeq item i, so every
        /// add, remove and clear touches both lists.
        /// </summary>
        private List<Sequence> sequences;

        /// <summary>
        /// The designer container owns tmrUpdate, so disposing it here disposes the timer as well.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: both size trackbars run from 2 to 500 starting at 32; OK, Cancel and
        /// Create GIF share Button_Click and the four sequence buttons share Seq_ButtonClick, each
        /// handler telling senders apart by reference.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tmrUpdate = new System.Windows.Forms.Timer(this.components);
            this.tbAniSpeed = new System.Windows.Forms.TrackBar();
            this.label1 = new System.Windows.Forms.Label();
            this.xbDrawGrid = new System.Windows.Forms.CheckBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnCreateGIF = new System.Windows.Forms.Button();
            this.gbSeq = new System.Windows.Forms.GroupBox();
            this.pnlSeqCtrls = new System.Windows.Forms.Panel();
            this.btnNewSeq = new System.Windows.Forms.Button();
            this.btnSaveSeq = new System.Windows.Forms.Button();
            this.btnDelSeq = new System.Windows.Forms.Button();
            this.btnLoadSeq = new System.Windows.Forms.Button();
            this.lstSeq = new System.Windows.Forms.ListBox();
            this.gbFrame = new System.Windows.Forms.GroupBox();
            this.cbBorder = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbHeight = new System.Windows.Forms.TrackBar();
            this.label4 = new System.Windows.Forms.Label();
            this.txtWidth = new System.Windows.Forms.TextBox();
            this.txtHeight = new System.Windows.Forms.TextBox();
            this.tbWidth = new System.Windows.Forms.TrackBar();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnZoomInc = new System.Windows.Forms.Button();
            this.btnZoomDec = new System.Windows.Forms.Button();
            this.fcSequence = new Veldazo.FrameControl();
            this.fcAllFrames = new FrameControl();
            this.xbRunAnim = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lblFrames = new System.Windows.Forms.Label();
            this.pnlView = new Veldazo.DBPanel();
            this.sfdSeq = new System.Windows.Forms.SaveFileDialog();
            this.ofdSeq = new System.Windows.Forms.OpenFileDialog();
            this.sfdGIF = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.tbAniSpeed)).BeginInit();
            this.panel1.SuspendLayout();
            this.gbSeq.SuspendLayout();
            this.pnlSeqCtrls.SuspendLayout();
            this.gbFrame.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbHeight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbWidth)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tmrUpdate
            // 
            this.tmrUpdate.Tick += new System.EventHandler(this.tmrUpdate_Tick);
            // 
            // tbAniSpeed
            // 
            this.tbAniSpeed.Location = new System.Drawing.Point(107, 23);
            this.tbAniSpeed.Name = "tbAniSpeed";
            this.tbAniSpeed.Size = new System.Drawing.Size(133, 45);
            this.tbAniSpeed.TabIndex = 0;
            this.tbAniSpeed.TickFrequency = 2;
            this.tbAniSpeed.Value = 5;
            this.tbAniSpeed.Scroll += new System.EventHandler(this.tbAniSpeed_Scroll);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(112, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(92, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Animations Speed";
            // 
            // xbDrawGrid
            // 
            this.xbDrawGrid.AutoSize = true;
            this.xbDrawGrid.Location = new System.Drawing.Point(148, 92);
            this.xbDrawGrid.Name = "xbDrawGrid";
            this.xbDrawGrid.Size = new System.Drawing.Size(73, 17);
            this.xbDrawGrid.TabIndex = 2;
            this.xbDrawGrid.Text = "Draw Grid";
            this.xbDrawGrid.UseVisualStyleBackColor = true;
            this.xbDrawGrid.Click += new System.EventHandler(this.xbDrawGrid_Click);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(249, 299);
            this.btnOk.Margin = new System.Windows.Forms.Padding(1, 5, 1, 1);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(82, 23);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.Button_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(333, 299);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(1, 5, 1, 1);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(65, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.Button_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.btnCreateGIF);
            this.panel1.Controls.Add(this.gbSeq);
            this.panel1.Controls.Add(this.gbFrame);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.fcSequence);
            this.panel1.Controls.Add(this.fcAllFrames);
            this.panel1.Controls.Add(this.xbRunAnim);
            this.panel1.Controls.Add(this.tbAniSpeed);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.lblFrames);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.btnOk);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(214, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(410, 327);
            this.panel1.TabIndex = 4;
            // 
            // btnCreateGIF
            // 
            this.btnCreateGIF.Location = new System.Drawing.Point(249, 261);
            this.btnCreateGIF.Name = "btnCreateGIF";
            this.btnCreateGIF.Size = new System.Drawing.Size(149, 31);
            this.btnCreateGIF.TabIndex = 10;
            this.btnCreateGIF.Text = "Create GIF";
            this.btnCreateGIF.UseVisualStyleBackColor = true;
            this.btnCreateGIF.Click += new System.EventHandler(this.Button_Click);
            // 
            // gbSeq
            // 
            this.gbSeq.Controls.Add(this.pnlSeqCtrls);
            this.gbSeq.Controls.Add(this.lstSeq);
            this.gbSeq.Location = new System.Drawing.Point(50, 175);
            this.gbSeq.Name = "gbSeq";
            this.gbSeq.Size = new System.Drawing.Size(193, 138);
            this.gbSeq.TabIndex = 16;
            this.gbSeq.TabStop = false;
            this.gbSeq.Text = "Sequences";
            // 
            // pnlSeqCtrls
            // 
            this.pnlSeqCtrls.BackColor = System.Drawing.Color.Lavender;
            this.pnlSeqCtrls.Controls.Add(this.btnNewSeq);
            this.pnlSeqCtrls.Controls.Add(this.btnSaveSeq);
            this.pnlSeqCtrls.Controls.Add(this.btnDelSeq);
            this.pnlSeqCtrls.Controls.Add(this.btnLoadSeq);
            this.pnlSeqCtrls.Location = new System.Drawing.Point(120, 13);
            this.pnlSeqCtrls.Name = "pnlSeqCtrls";
            this.pnlSeqCtrls.Size = new System.Drawing.Size(67, 114);
            this.pnlSeqCtrls.TabIndex = 11;
            // 
            // btnNewSeq
            // 
            this.btnNewSeq.Location = new System.Drawing.Point(9, 3);
            this.btnNewSeq.Name = "btnNewSeq";
            this.btnNewSeq.Size = new System.Drawing.Size(49, 23);
            this.btnNewSeq.TabIndex = 10;
            this.btnNewSeq.Text = "New";
            this.btnNewSeq.UseVisualStyleBackColor = true;
            this.btnNewSeq.Click += new System.EventHandler(this.Seq_ButtonClick);
            // 
            // btnSaveSeq
            // 
            this.btnSaveSeq.Location = new System.Drawing.Point(9, 59);
            this.btnSaveSeq.Name = "btnSaveSeq";
            this.btnSaveSeq.Size = new System.Drawing.Size(49, 23);
            this.btnSaveSeq.TabIndex = 10;
            this.btnSaveSeq.Text = "Save";
            this.btnSaveSeq.UseVisualStyleBackColor = true;
            this.btnSaveSeq.Click += new System.EventHandler(this.Seq_ButtonClick);
            // 
            // btnDelSeq
            // 
            this.btnDelSeq.Location = new System.Drawing.Point(9, 32);
            this.btnDelSeq.Name = "btnDelSeq";
            this.btnDelSeq.Size = new System.Drawing.Size(49, 23);
            this.btnDelSeq.TabIndex = 10;
            this.btnDelSeq.Text = "Del";
            this.btnDelSeq.UseVisualStyleBackColor = true;
            this.btnDelSeq.Click += new System.EventHandler(this.Seq_ButtonClick);
            // 
            // btnLoadSeq
            // 
            this.btnLoadSeq.Location = new System.Drawing.Point(9, 88);
            this.btnLoadSeq.Name = "btnLoadSeq";
            this.btnLoadSeq.Size = new System.Drawing.Size(49, 23);
            this.btnLoadSeq.TabIndex = 10;
            this.btnLoadSeq.Text = "Load";
            this.btnLoadSeq.UseVisualStyleBackColor = true;
            this.btnLoadSeq.Click += new System.EventHandler(this.Seq_ButtonClick);
            // 
            // lstSeq
            // 
            this.lstSeq.FormattingEnabled = true;
            this.lstSeq.Location = new System.Drawing.Point(6, 19);
            this.lstSeq.Name = "lstSeq";
            this.lstSeq.Size = new System.Drawing.Size(108, 108);
            this.lstSeq.TabIndex = 9;
            this.lstSeq.SelectedIndexChanged += new System.EventHandler(this.lstSeq_SelectedIndexChanged);
            // 
            // gbFrame
            // 
            this.gbFrame.Controls.Add(this.cbBorder);
            this.gbFrame.Controls.Add(this.label3);
            this.gbFrame.Controls.Add(this.tbHeight);
            this.gbFrame.Controls.Add(this.label4);
            this.gbFrame.Controls.Add(this.txtWidth);
            this.gbFrame.Controls.Add(this.txtHeight);
            this.gbFrame.Controls.Add(this.tbWidth);
            this.gbFrame.Controls.Add(this.label5);
            this.gbFrame.Controls.Add(this.xbDrawGrid);
            this.gbFrame.Location = new System.Drawing.Point(10, 53);
            this.gbFrame.Name = "gbFrame";
            this.gbFrame.Size = new System.Drawing.Size(233, 116);
            this.gbFrame.TabIndex = 15;
            this.gbFrame.TabStop = false;
            this.gbFrame.Text = "Frame Size";
            // 
            // cbBorder
            // 
            this.cbBorder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBorder.FormattingEnabled = true;
            this.cbBorder.Items.AddRange(new object[]
            {
                "None",
                "Single",
                "Double"
            });
            this.cbBorder.Location = new System.Drawing.Point(50, 88);
            this.cbBorder.Name = "cbBorder";
            this.cbBorder.Size = new System.Drawing.Size(91, 21);
            this.cbBorder.TabIndex = 8;
            this.cbBorder.SelectedIndexChanged += new System.EventHandler(this.cbBorder_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(7, 93);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(38, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Border";
            // 
            // tbHeight
            // 
            this.tbHeight.Location = new System.Drawing.Point(99, 48);
            this.tbHeight.Maximum = 500;
            this.tbHeight.Minimum = 2;
            this.tbHeight.Name = "tbHeight";
            this.tbHeight.Size = new System.Drawing.Size(118, 45);
            this.tbHeight.TabIndex = 5;
            this.tbHeight.TickFrequency = 50;
            this.tbHeight.Value = 32;
            this.tbHeight.ValueChanged += new System.EventHandler(this.TB_DimChange);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(16, 22);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(35, 13);
            this.label4.TabIndex = 6;
            this.label4.Tag = "";
            this.label4.Text = "Width";
            // 
            // txtWidth
            // 
            this.txtWidth.Location = new System.Drawing.Point(57, 19);
            this.txtWidth.Name = "txtWidth";
            this.txtWidth.Size = new System.Drawing.Size(36, 20);
            this.txtWidth.TabIndex = 4;
            this.txtWidth.TextChanged += new System.EventHandler(this.Text_Changed);
            // 
            // txtHeight
            // 
            this.txtHeight.Location = new System.Drawing.Point(57, 57);
            this.txtHeight.Name = "txtHeight";
            this.txtHeight.Size = new System.Drawing.Size(36, 20);
            this.txtHeight.TabIndex = 4;
            this.txtHeight.TextChanged += new System.EventHandler(this.Text_Changed);
            // 
            // tbWidth
            // 
            this.tbWidth.Location = new System.Drawing.Point(99, 10);
            this.tbWidth.Maximum = 500;
            this.tbWidth.Minimum = 2;
            this.tbWidth.Name = "tbWidth";
            this.tbWidth.Size = new System.Drawing.Size(118, 45);
            this.tbWidth.TabIndex = 5;
            this.tbWidth.TickFrequency = 50;
            this.tbWidth.Value = 32;
            this.tbWidth.ValueChanged += new System.EventHandler(this.TB_DimChange);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(16, 60);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(38, 13);
            this.label5.TabIndex = 6;
            this.label5.Tag = "";
            this.label5.Text = "Height";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnZoomInc);
            this.groupBox1.Controls.Add(this.btnZoomDec);
            this.groupBox1.Location = new System.Drawing.Point(6, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(58, 39);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Zoom";
            // 
            // btnZoomInc
            // 
            this.btnZoomInc.Location = new System.Drawing.Point(7, 16);
            this.btnZoomInc.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.btnZoomInc.Name = "btnZoomInc";
            this.btnZoomInc.Size = new System.Drawing.Size(20, 20);
            this.btnZoomInc.TabIndex = 13;
            this.btnZoomInc.Text = "+";
            this.btnZoomInc.UseVisualStyleBackColor = true;
            this.btnZoomInc.Click += new System.EventHandler(this.Zoom_Click);
            // 
            // btnZoomDec
            // 
            this.btnZoomDec.Location = new System.Drawing.Point(29, 16);
            this.btnZoomDec.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.btnZoomDec.Name = "btnZoomDec";
            this.btnZoomDec.Size = new System.Drawing.Size(20, 20);
            this.btnZoomDec.TabIndex = 13;
            this.btnZoomDec.Text = "-";
            this.btnZoomDec.UseVisualStyleBackColor = true;
            this.btnZoomDec.Click += new System.EventHandler(this.Zoom_Click);
            // 
            // fcSequence
            // 
            this.fcSequence.AllowDrop = true;
            this.fcSequence.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.fcSequence.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fcSequence.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.fcSequence.FrameHeight = 0;
            this.fcSequence.FrameWidth = 0;
            this.fcSequence.Location = new System.Drawing.Point(325, 24);
            this.fcSequence.MinimumSize = new System.Drawing.Size(53, 36);
            this.fcSequence.Name = "fcSequence";
            this.fcSequence.SelFrameInx = 0;
            this.fcSequence.Size = new System.Drawing.Size(70, 231);
            this.fcSequence.SourceImage = null;
            this.fcSequence.SupportedDragDropEffects = System.Windows.Forms.DragDropEffects.None;
            this.fcSequence.TabIndex = 8;
            this.fcSequence.Text = "frameControl1";
            // 
            // fcAllFrames
            // 
            this.fcAllFrames.AllowDrop = true;
            this.fcAllFrames.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.fcAllFrames.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fcAllFrames.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.fcAllFrames.FrameHeight = 0;
            this.fcAllFrames.FrameWidth = 0;
            this.fcAllFrames.Location = new System.Drawing.Point(249, 24);
            this.fcAllFrames.MinimumSize = new System.Drawing.Size(53, 36);
            this.fcAllFrames.Name = "fcAllFrames";
            this.fcAllFrames.SelFrameInx = 0;
            this.fcAllFrames.Size = new System.Drawing.Size(70, 231);
            this.fcAllFrames.SourceImage = null;
            this.fcAllFrames.SupportedDragDropEffects = System.Windows.Forms.DragDropEffects.None;
            this.fcAllFrames.TabIndex = 8;
            this.fcAllFrames.Text = "frameControl1";
            // 
            // xbRunAnim
            // 
            this.xbRunAnim.Appearance = System.Windows.Forms.Appearance.Button;
            this.xbRunAnim.Location = new System.Drawing.Point(70, 9);
            this.xbRunAnim.Name = "xbRunAnim";
            this.xbRunAnim.Size = new System.Drawing.Size(36, 38);
            this.xbRunAnim.TabIndex = 7;
            this.xbRunAnim.Text = "OFF";
            this.xbRunAnim.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.xbRunAnim.UseVisualStyleBackColor = true;
            this.xbRunAnim.CheckedChanged += new System.EventHandler(this.xbRunAnim_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(322, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Sequence";
            // 
            // lblFrames
            // 
            this.lblFrames.AutoSize = true;
            this.lblFrames.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFrames.Location = new System.Drawing.Point(246, 9);
            this.lblFrames.Name = "lblFrames";
            this.lblFrames.Size = new System.Drawing.Size(47, 13);
            this.lblFrames.TabIndex = 1;
            this.lblFrames.Text = "Frames";
            // 
            // pnlView
            // 
            this.pnlView.BackColor = System.Drawing.Color.Black;
            this.pnlView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlView.Location = new System.Drawing.Point(0, 0);
            this.pnlView.Name = "pnlView";
            this.pnlView.Size = new System.Drawing.Size(214, 327);
            this.pnlView.TabIndex = 5;
            this.pnlView.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlView_Paint);
            // 
            // sfdSeq
            // 
            this.sfdSeq.Filter = "Text File|*.txt|All files|*.*";
            this.sfdSeq.FileOk += new System.ComponentModel.CancelEventHandler(this.sfdSeq_FileOk);
            // 
            // ofdSeq
            // 
            this.ofdSeq.Filter = "Text File|*.txt|All files|*.*";
            this.ofdSeq.FileOk += new System.ComponentModel.CancelEventHandler(this.ofdSeq_FileOk);
            // 
            // sfdGIF
            // 
            this.sfdGIF.Filter = "GIF|*.gif|All Files|*.*";
            this.sfdGIF.FileOk += new System.ComponentModel.CancelEventHandler(this.sfdGIF_FileOk);
            // 
            // AnimationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 327);
            this.Controls.Add(this.pnlView);
            this.Controls.Add(this.panel1);
            this.DoubleBuffered = true;
            this.Name = "AnimationForm";
            this.Text = "AnimationForm";
            ((System.ComponentModel.ISupportInitialize)(this.tbAniSpeed)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.gbSeq.ResumeLayout(false);
            this.pnlSeqCtrls.ResumeLayout(false);
            this.gbFrame.ResumeLayout(false);
            this.gbFrame.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbHeight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbWidth)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public AnimationForm()
        {
            this.InitializeComponent();
         
            this.txtLookup = new Dictionary<TrackBar, TextBox>
            {
                { this.tbWidth, this.txtWidth },
                { this.tbHeight, this.txtHeight },
            };

            this.tbLookup = new Dictionary<TextBox, TrackBar>
            {
                { this.txtWidth, this.tbWidth },
                { this.txtHeight, this.tbHeight },
            };

            this.sequences = new List<Sequence>();

            this.fcAllFrames.SupportedDragDropEffects = DragDropEffects.None;
            this.fcSequence.SupportedDragDropEffects = DragDropEffects.Copy | DragDropEffects.Move;

            // Changing SelectedIndex from its initial -1 raises cbBorder_SelectedIndexChanged, so
            // that handler's RebuildFrames and FinishTokenUpdate also run here, before
            // InitDialogFromToken has set surface.
            switch (this.frameBorder)
            {
                case FrameBorderStyle.Double:
                    this.cbBorder.SelectedIndex = 2;
                    break;

                case FrameBorderStyle.Single:
                    this.cbBorder.SelectedIndex = 1;
                    break;

                default:
                    this.cbBorder.SelectedIndex = 0;
                    break;
            }
        }

        protected override AniToken CreateInitialToken()
        {
            return new AniToken();
        }

        /// <summary>
        /// Called with the host's saved settings; this is where surface and srcBounds are set, so
        /// the frame rebuilds depend on it having run.
        /// </summary>
        protected override void InitDialogFromToken(AniToken effectTokenCopy)
        {
            this.surface = this.EffectSourceSurface.CreateAliasedBitmap(this.EffectSourceSurface.Bounds, false);
            this.srcBounds = this.Selection.GetBoundsInt();
            
            // The guard makes both Value assignments only mirror text in TB_DimChange, so frames
            // are rebuilt once at the end instead of after each dimension. TrackBar throws if a
            // token value lies outside 2..500.
            this.updatingTrackBar = true;

            tbWidth.Value = effectTokenCopy.frameWidth;
            tbHeight.Value = effectTokenCopy.frameHeight;

            this.updatingTrackBar = false;

            this.UpdateTextBoxes();

            // Setting Checked does not raise Click, so xbDrawGrid_Click and its token update do
            // not run here.
            this.xbDrawGrid.Checked = effectTokenCopy.drawGrid;
            this.frameBorder = effectTokenCopy.border;

            switch (this.frameBorder)
            {
                case FrameBorderStyle.Double:
                    this.cbBorder.SelectedIndex = 2;
                    break;

                case FrameBorderStyle.Single:
                    this.cbBorder.SelectedIndex = 1;
                    break;

                default:
                    this.cbBorder.SelectedIndex = 0;
                    break;
            }

            // The cbBorder handler rebuilds only when the index actually changes; this call recuts
            // the grid from the new surface and size in every case.
            this.RebuildFrames();
        }

        /// <summary>
        /// Reads every value from the controls, with the same index-to-border mapping as
        /// cbBorder_SelectedIndexChanged; any index other than 1 or 2, including -1, gives None.
        /// </summary>
        protected override void LoadIntoTokenFromDialog(AniToken writeValuesHere)
        {
            writeValuesHere.frameHeight = tbHeight.Value;
            writeValuesHere.frameWidth = tbWidth.Value;
            writeValuesHere.drawGrid = xbDrawGrid.Checked;

            switch (this.cbBorder.SelectedIndex)
            {
                case 2:
                    writeValuesHere.border = FrameBorderStyle.Double;
                    break;

                case 1:
                    writeValuesHere.border = FrameBorderStyle.Single;
                    break;

                default:
                    writeValuesHere.border = FrameBorderStyle.None;
                    break;
            }
        }

        /// <summary>
        /// Recuts fcAllFrames from surface with the current size and border, and gives fcSequence
        /// the same source and frame size. Each strip frame keeps the grid index it came from while
        /// that index still exists.
        /// </summary>
        private void RebuildFrames()
        {
            int frameCount = this.fcAllFrames.BuildFrames(this.surface,
                                                          this.srcBounds,
                                                          this.tbWidth.Value,
                                                          this.tbHeight.Value,
                                                          this.frameBorder);

            this.fcSequence.SourceImage = this.surface;
            this.fcSequence.FrameWidth = this.tbWidth.Value;
            this.fcSequence.FrameHeight = this.tbHeight.Value;

            this.lblFrames.Text = String.Format("Frames {0}", frameCount);

            // seqInx advances only when a frame is kept, because RemoveAt shifts the next frame
            // into the same slot. Example: strip indices [0, 5, 9] after a rebuild giving 6 frames
            // become [0, 5], each taking SrcX and SrcY from new grid frames 0 and 5. The sequences
            // list is untouched; LoadSeq prunes it later.
            int seqInx = 0;

            while (seqInx < this.fcSequence.Count)
            {
                Frame f = this.fcSequence[seqInx];

                if (f.Index < this.fcAllFrames.Count)
                {
                    Frame f2 = this.fcAllFrames[f.Index];

                    f.SrcX = f2.SrcX;
                    f.SrcY = f2.SrcY;
                    seqInx++;
                }
                else
                {
                    this.fcSequence.RemoveAt(seqInx);
                }
            }

            this.fcSequence.Invalidate();
        }

        /// <summary>
        /// OK and Cancel close with the matching result; Create GIF only opens the save dialog, and
        /// the file is written in sfdGIF_FileOk, raised only when the user confirms a name.
        /// </summary>
        private void Button_Click(object sender, EventArgs e)
        {
            if(sender == this.btnOk)
            {
                this.DialogResult = DialogResult.OK;
                Close();
            }

            if(sender == this.btnCancel)
            {
                this.DialogResult = DialogResult.Cancel;
                Close();
            }

            if(sender == this.btnCreateGIF)
            {
                this.sfdGIF.ShowDialog();
            }
        }

        /// <summary>
        /// Save and Load likewise only open their dialogs; the file work happens in the FileOk
        /// handlers.
        /// </summary>
        private void Seq_ButtonClick(object sender, EventArgs e)
        {
            if(sender == this.btnNewSeq)
            {
                NameForm nameForm = new NameForm("My Sequence");

                if(nameForm.ShowDialog(this) == DialogResult.OK)
                {
                    Sequence s = new Sequence();
                    s.Name = nameForm.EnteredName;
                    this.sequences.Add(s);

                    this.lstSeq.Items.Add(s.Name);

                    // With no selection, prevSeqInx is pointed at entry 0 so the selection change
                    // below stores the strip's frames there. Example: empty list, strip of three
                    // frames; New adds sequence 0, SyncSeqData(0) copies the three indices and
                    // LoadSeq(0) shows them again.
                    if(this.lstSeq.SelectedIndex == -1)
                    {
                        this.prevSeqInx = 0;
                    }

                    // Selecting the new entry raises lstSeq_SelectedIndexChanged; if another
                    // sequence was selected, its strip is saved first, then the new empty sequence
                    // trims the strip to zero frames.
                    this.lstSeq.SelectedIndex = this.lstSeq.Items.Count - 1;
                }
            }

            if(sender == this.btnSaveSeq)
            {
                this.sfdSeq.ShowDialog();
            }

            if(sender == this.btnLoadSeq)
            {
                this.ofdSeq.ShowDialog();
            }

            // diff compares the strip's sequence with the one being deleted. Deleting an earlier
            // entry shifts prevSeqInx down, e.g. prev 3, delete 1 gives 2; deleting that very
            // entry sets -1 so its frames are not synced elsewhere. This happens before removal so
            // prevSeqInx never names a stale slot.
            if(sender == this.btnDelSeq && this.lstSeq.SelectedIndex != -1)
            {
                int diff = this.prevSeqInx - lstSeq.SelectedIndex;

                if(diff > 0)
                {
                    this.prevSeqInx--;
                }
                else if(diff == 0)
                {
                    this.prevSeqInx = -1;
                }

                // Removing the lstSeq item changes SelectedIndex, so sequences is removed first
                // while it still names the deleted entry.
                this.sequences.RemoveAt(this.lstSeq.SelectedIndex);
                this.lstSeq.Items.RemoveAt(this.lstSeq.SelectedIndex);

                // After deleting the shown sequence the first remaining one is loaded; if none
                // remain, the strip keeps its frames without belonging to any sequence.
                if(diff == 0 && this.lstSeq.Items.Count > 0)
                {
                    this.lstSeq.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// With the guard off, each assignment runs Text_Changed, which parses the same number
        /// back; the trackbar value is unchanged, so no rebuild follows.
        /// </summary>
        private void UpdateTextBoxes()
        {
            txtWidth.Text = tbWidth.Value.ToString();
            txtHeight.Text = tbHeight.Value.ToString();
        }

        /// <summary>
        /// Speed 0 pauses stepping. Otherwise SelFrameInx advances and wraps, e.g. with three
        /// frames 0, 1, 2, 0; an empty strip leaves it at 0 and the paint handler draws nothing.
        /// </summary>
        private void tmrUpdate_Tick(object sender, EventArgs e)
        {
            if(tbAniSpeed.Value != 0)
            {
                // An index outside the strip restarts at 0 before the step, so the next frame
                // shown is 1, or 0 with a single frame.
                if(this.fcSequence.SelFrameInx < 0 || this.fcSequence.SelFrameInx >= this.fcSequence.Count)
                {
                    this.fcSequence.SelFrameInx = 0;
                }

                if(this.fcSequence.SelFrameInx < this.fcSequence.Count - 1)
                {
                    this.fcSequence.SelFrameInx += 1;
                }
                else
                {
                    this.fcSequence.SelFrameInx = 0;
                }

                this.pnlView.Invalidate();
            }
        }

        /// <summary>
        /// Handles ValueChanged of both size trackbars. Outside a guarded update it sets the guard
        /// so its text writes do not feed back through Text_Changed, rebuilds frames, refreshes
        /// both text boxes and notifies the host with FinishTokenUpdate.
        /// </summary>
        private void TB_DimChange(object sender, EventArgs e)
        {
            TrackBar tb = (TrackBar)sender;

            // This write comes before the guard check, so during InitDialogFromToken the text
            // boxes still follow the trackbars.
            this.txtLookup[tb].Text = tb.Value.ToString();

            if(this.updatingTrackBar == false)
            {
                this.updatingTrackBar = true;

                this.txtLookup[tb].Text = tb.Value.ToString();

                RebuildFrames();

                this.updatingTrackBar = false;

                this.UpdateTextBoxes();

                this.FinishTokenUpdate();
            }
        }

        /// <summary>
        /// Text reaches the trackbar only as a whole number in its range; 1, 600 or abc are ignored
        /// and stay shown. Each valid keystroke applies at once, so typing 48 first sets 4 and then
        /// 48, rebuilding twice.
        /// </summary>
        private void Text_Changed(object sender, EventArgs e)
        {
            int v;
            TextBox txt = (TextBox)sender;

            if(this.updatingTrackBar == false)
            {
                if(int.TryParse(txt.Text, out v))
                {
                    TrackBar tb = this.tbLookup[txt];

                    if(v >= tb.Minimum && v <= tb.Maximum)
                    {
                        tb.Value = v;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the chosen frame at the panel's top-left: the source is frame size at SrcX, SrcY
        /// in surface and the destination is that size times zoom, e.g. 32x32 at zoom 1.4 fills
        /// 44.8x44.8 pixels.
        /// </summary>
        private void pnlView_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            int width = this.tbWidth.Value;
            int height = this.tbHeight.Value;

            g.Clear(this.pnlView.BackColor);

            // An empty sequence draws nothing. Otherwise the selected frame is drawn, or the first
            // one while none is selected, as the timer starts.
            if(this.fcSequence.Count > 0)
            {
                int inx = this.fcSequence.SelFrameInx;
                Frame f = this.fcSequence[inx >= 0 && inx < this.fcSequence.Count ? inx : 0];
                RectangleF dest = new RectangleF(0, 0, width * this.zoom, height * this.zoom);
                RectangleF src = new RectangleF(f.SrcX, f.SrcY, width, height);

                g.DrawImage(this.surface, dest, src, GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// Checking the button starts the timer and disables the size group, both strips and the
        /// sequence buttons; unchecking reverses all of it.
        /// </summary>
        private void xbRunAnim_CheckedChanged(object sender, EventArgs e)
        {
            this.tmrUpdate.Enabled = this.xbRunAnim.Checked;
            this.gbFrame.Enabled = !this.xbRunAnim.Checked;
            this.fcSequence.Enabled = !this.xbRunAnim.Checked;
            this.fcAllFrames.Enabled = !this.xbRunAnim.Checked;
            this.pnlSeqCtrls.Enabled = !this.xbRunAnim.Checked;
            this.xbRunAnim.Text = this.xbRunAnim.Checked? "OFF":"ON";
        }

        /// <summary>
        /// The interval is 1000 / speed in whole milliseconds, e.g. speed 5 gives 200 ms and 3
        /// gives 333 ms. Speed 0 keeps the old interval while the tick handler skips stepping. This
        /// is the only place the interval is set, and sfdGIF_FileOk reuses it as the GIF frame
        /// duration.
        /// </summary>
        private void tbAniSpeed_Scroll(object sender, EventArgs e)
        {
            if(tbAniSpeed.Value != 0)
            {
                this.tmrUpdate.Interval = 1000 / tbAniSpeed.Value;
            }
        }

        /// <summary>
        /// Draw Grid changes no frames here, so only the token is refreshed; the value itself is
        /// read in LoadIntoTokenFromDialog.
        /// </summary>
        private void xbDrawGrid_Click(object sender, EventArgs e)
        {
            this.FinishTokenUpdate();
        }

        /// <summary>
        /// Zoom affects only the preview, so only pnlView is repainted; grid and token are
        /// untouched.
        /// </summary>
        private void Zoom_Click(object sender, EventArgs e)
        {
            if(sender == this.btnZoomInc && this.zoom < ZOOM_MAX)
            {
                this.zoom += ZOOM_STEP;
            }

            if(sender == this.btnZoomDec && this.zoom > ZOOM_STEP)
            {
                this.zoom -= ZOOM_STEP;
            }

            this.pnlView.Invalidate();
        }

        /// <summary>
        /// The border goes into BuildFrames with the size, so a change recuts the grid and may
        /// prune the strip before the host is told.
        /// </summary>
        private void cbBorder_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (this.cbBorder.SelectedIndex)
            {
                case 2:
                    this.frameBorder = FrameBorderStyle.Double;
                    break;

                case 1:
                    this.frameBorder = FrameBorderStyle.Single;
                    break;

                default:
                    this.frameBorder = FrameBorderStyle.None;
                    break;
            }

            RebuildFrames();

            this.FinishTokenUpdate();
        }

        /// <summary>
        /// s[index] is an index into fcAllFrames. Frames already in the strip are overwritten in
        /// place, and only the extra ones are appended as clones. An out-of-range inx leaves the
        /// strip unchanged but still becomes prevSeqInx. Indices past the current grid are
        /// dropped from the sequence, as RebuildFrames drops them from the strip.
        /// </summary>
        private void LoadSeq(int inx)
        {
            if(inx >= 0 && inx < this.sequences.Count)
            {
                Sequence s = this.sequences[inx];
                s.RemoveAll(frameInx => frameInx >= this.fcAllFrames.Count);

                // Example: grid of 6 frames, strip of 5, sequence [2, 0, 7]: 7 is dropped, the
                // strip is trimmed to 2 frames, and those two take on grid frames 2 and 0 through
                // Copy.
                this.fcSequence.TrimToCount(s.Count);

                for(int index = 0; index < s.Count; index++)
                {
                    Frame f = this.fcAllFrames[s[index]];

                    if(index < this.fcSequence.Count)
                    {
                        this.fcSequence[index].Copy(f);
                    }
                    else
                    {
                        this.fcSequence.Append(f.Clone());
                    }
                }

                this.fcSequence.Invalidate();
            }

            this.prevSeqInx = inx;
        }

        /// <summary>
        /// Makes sequence inx hold the strip's frame indices in strip order, reusing slots, cutting
        /// surplus and appending the rest; an inx outside sequences, such as -1, does nothing.
        /// Example: [4, 1, 3] with strip [1, 2] becomes [1, 2]; [4] with strip [1, 2, 5] becomes
        /// [1, 2, 5].
        /// </summary>
        private void SyncSeqData(int inx)
        {
            if(inx >= 0 && inx < this.sequences.Count)
            {
                Sequence s = this.sequences[inx];

                if(s.Count > this.fcSequence.Count)
                {
                    int diff = s.Count - this.fcSequence.Count;
                    s.RemoveRange(this.fcSequence.Count, diff);
                }

                for(int index = 0; index < this.fcSequence.Count; index++)
                {
                    if(index < s.Count)
                    {
                        s[index] = this.fcSequence[index].Index;
                    }
                    else
                    {
                        s.Add(this.fcSequence[index].Index);
                    }
                }
            }
        }

        /// <summary>
        /// The strip still shows the previous sequence, so it is saved into that entry before
        /// LoadSeq replaces it; the reverse order would lose strip edits.
        /// </summary>
        private void lstSeq_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SyncSeqData(this.prevSeqInx);
            this.LoadSeq(lstSeq.SelectedIndex);
        }

        /// <summary>
        /// Writes a header line, then every sequence in list order in Sequence.Write's format.
        /// SyncSeqData is not called here, so the shown sequence is written as of its last sync.
        /// Only IOException is caught and shown.
        /// </summary>
        private void sfdSeq_FileOk(object sender, CancelEventArgs e)
        {
            if(this.sfdSeq.FileName.Length > 0)
            {
                StreamWriter sw = null;
                this.ofdSeq.FileName = this.sfdSeq.FileName;   // sync the open/save dialogs

                try
                {
                    using(sw = new StreamWriter(sfdSeq.FileName))
                    {
                        sw.WriteLine("//SEQ FILE - V1.0");

                        foreach(Sequence s in this.sequences)
                        {
                            s.Write(sw);
                        }
                    }
                }
                catch(System.IO.IOException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    if(sw != null)
                    {
                        sw.Close();
                        sw = null;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all sequences with those in the file; both lists are cleared first, so a read
        /// error leaves only the sequences read before it.
        /// </summary>
        private void ofdSeq_FileOk(object sender, CancelEventArgs e)
        {
            StreamReader sr = null;

            this.sfdSeq.FileName = this.ofdSeq.FileName;   // sync the open/save dialogs

            this.sequences.Clear();
            this.lstSeq.Items.Clear();

            try
            {
                sr = new StreamReader(this.ofdSeq.FileName);
                Sequence s = new Sequence();

                // Lines are fed to Sequence.Read until it reports a finished sequence; only then
                // is the object kept and a fresh one started, so one for which Read never returns
                // true is not added.
                while(!sr.EndOfStream)
                {
                    if(s.Read(sr))
                    {
                        this.sequences.Add(s);
                        this.lstSeq.Items.Add(s.Name);
                        s = new Sequence();
                    }
                }
            }
            catch(System.IO.IOException ex)
            {
                MessageBox.Show(ex.Message);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if(sr != null)
                {
                    sr.Close();
                    sr = null;
                }
            }

            // Reset so the selection below does not sync the strip's old frames into the newly
            // loaded sequence 0; with no sequences read, the strip keeps its frames.
            this.prevSeqInx = -1;

            if(this.lstSeq.Items.Count > 0)
            {
                this.lstSeq.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Exports the frames currently in fcSequence in strip order, not a saved sequence, with
        /// the preview timer interval as frame duration.
        /// </summary>
        private void sfdGIF_FileOk(object sender, CancelEventArgs e)
        {
            AnimateGIF anim = new AnimateGIF();

            anim.SetFrameDuration(this.tmrUpdate.Interval);

            anim.Save_VeldazoSolravik(sfdGIF.FileName, this.fcSequence);
        }
    }
}

/*
 * Settings dialog for the frame effect, which writes its controls into the token through
 * InitTokenFromDialog whenever a handler calls FinishTokenUpdate. Each scroll bar drives the
 * number box beside it, and the box's ValueChanged handler moves the bar and refreshes the token,
 * so both routes end there. The image source is either the clipboard or a file picked with
 * GetFileName, whose folder is kept in the current user's registry. InitDialogFromToken fills the
 * controls from a token while loadingToken keeps half-set values out of it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using PaintDotNet.Effects;
using PaintDotNet;


namespace WelroVik
{
    public class EffectPluginConfigDialog : EffectConfigDialog
    {
        private Button buttonOK;
        private HScrollBar BorderSzScroll;
        private Label label1;
        private NumericUpDown BorderSz;
        private CheckBox Wrap;
        private Button ClipB;
        private Button FileGet;
        private Button buttonCancel;
        private bool Clip;
        private HScrollBar SqueezeScroll;
        private Label label2;
        private NumericUpDown Squeeze;
        private RadioButton rbRectangle;
        private RadioButton rbSelection;
        private string FileName = string.Empty;
        private bool loadingToken;

        protected override void InitialInitToken()
        {
            // The 20 and 200 match the starting values of the border and squeeze scroll bars in
            // InitializeComponent.
            theEffectToken = new EffectPluginConfigToken(false, true, string.Empty,20, false, 200);
        }

        protected override void InitTokenFromDialog()
        {
            // While the controls are being filled from a token they are only partly set, so
            // nothing is read back until that is done.
            if (loadingToken)
                return;
            EffectPluginConfigToken token1 = (EffectPluginConfigToken)EffectToken;
            token1.Border = (int)BorderSz.Value;
            token1.Clip = Clip;
            token1.FileName = FileName;
            token1.Wrap = Wrap.Checked;
            token1.SelectionMode = rbSelection.Checked;
            token1.Squeeze = (int)Squeeze.Value;
        }

        protected override void InitDialogFromToken(EffectConfigToken effectToken)
        {
            EffectPluginConfigToken token = (EffectPluginConfigToken)effectToken;
            loadingToken = true;

            // Limits are copied from the scroll bars before any Value is set. A NumericUpDown
            // throws when Value is outside Minimum..Maximum, and its default maximum of 100 would
            // reject a border of 200.
            BorderSz.Maximum = BorderSzScroll.Maximum;
            BorderSz.Minimum = BorderSzScroll.Minimum;
            Squeeze.Maximum = SqueezeScroll.Maximum;
            Squeeze.Minimum = SqueezeScroll.Minimum;

            Clip = token.Clip;
            BorderSz.Value = token.Border;
            FileName = token.FileName;
            Wrap.Checked = token.Wrap;
            // Both radio buttons are set explicitly, so the pair matches the token whichever mode
            // it holds.
            rbSelection.Checked = token.SelectionMode;
            rbRectangle.Checked = !token.SelectionMode;
            Squeeze.Value = token.Squeeze;
            loadingToken = false;
            // One refresh after every control is set writes the complete set back into the token.
            FinishTokenUpdate();
        }
        
        public EffectPluginConfigDialog()
            : base()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.BorderSzScroll = new HScrollBar();
            this.label1 = new Label();
            this.BorderSz = new NumericUpDown();
            this.Wrap = new CheckBox();
            this.ClipB = new Button();
            this.FileGet = new Button();
            this.SqueezeScroll = new HScrollBar();
            this.label2 = new Label();
            this.Squeeze = new NumericUpDown();
            this.rbRectangle = new RadioButton();
            this.rbSelection = new RadioButton();
            ((ISupportInitialize)(this.BorderSz)).BeginInit();
            ((ISupportInitialize)(this.Squeeze)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.Location = new Point(211, 107);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 27);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Location = new Point(211, 70);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 27);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // BorderSzScroll
            // 
            this.BorderSzScroll.LargeChange = 1;
            this.BorderSzScroll.Location = new Point(18, 58);
            this.BorderSzScroll.Maximum = 500;
            this.BorderSzScroll.Minimum = 20;
            this.BorderSzScroll.Name = "BorderSzScroll";
            this.BorderSzScroll.Size = new Size(181, 20);
            this.BorderSzScroll.TabIndex = 3;
            this.BorderSzScroll.Value = 20;
            this.BorderSzScroll.Scroll += new ScrollEventHandler(this.BorderSzScroll_Scroll);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(15, 45);
            this.label1.Name = "label1";
            this.label1.Size = new Size(61, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Border Size";
            // 
            // BorderSz
            // 
            this.BorderSz.Location = new Point(132, 38);
            this.BorderSz.Name = "BorderSz";
            this.BorderSz.Size = new Size(67, 20);
            this.BorderSz.TabIndex = 5;
            this.BorderSz.ValueChanged += new EventHandler(this.BorderSz_ValueChanged);
            this.BorderSz.Paint += new PaintEventHandler(this.numUpDn_Paint);
            this.BorderSz.KeyDown += new KeyEventHandler(this.numUpDn_KeyDown);
            // 
            // Wrap
            // 
            this.Wrap.AutoSize = true;
            this.Wrap.Checked = true;
            this.Wrap.CheckState = CheckState.Checked;
            this.Wrap.Location = new Point(18, 6);
            this.Wrap.Name = "Wrap";
            this.Wrap.Size = new Size(150, 17);
            this.Wrap.TabIndex = 6;
            this.Wrap.Text = "Wrap Around  (Rectangle)";
            this.Wrap.UseVisualStyleBackColor = true;
            this.Wrap.CheckedChanged += new EventHandler(this.Wrap_CheckedChanged);
            // 
            // ClipB
            // 
            this.ClipB.Location = new Point(18, 137);
            this.ClipB.Name = "ClipB";
            this.ClipB.Size = new Size(74, 27);
            this.ClipB.TabIndex = 7;
            this.ClipB.Text = "Clipboard";
            this.ClipB.UseVisualStyleBackColor = true;
            this.ClipB.Click += new EventHandler(this.ClipB_Click);
            // 
            // FileGet
            // 
            this.FileGet.Location = new Point(125, 137);
            this.FileGet.Name = "FileGet";
            this.FileGet.Size = new Size(74, 27);
            this.FileGet.TabIndex = 8;
            this.FileGet.Text = "Get File";
            this.FileGet.UseVisualStyleBackColor = true;
            this.FileGet.Click += new EventHandler(this.FileGet_Click);
            // 
            // SqueezeScroll
            // 
            this.SqueezeScroll.LargeChange = 1;
            this.SqueezeScroll.Location = new Point(18, 114);
            this.SqueezeScroll.Maximum = 900;
            this.SqueezeScroll.Name = "SqueezeScroll";
            this.SqueezeScroll.Size = new Size(181, 20);
            this.SqueezeScroll.TabIndex = 3;
            this.SqueezeScroll.Value = 200;
            this.SqueezeScroll.Scroll += new ScrollEventHandler(this.SqueezeScroll_Scroll);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(15, 101);
            this.label2.Name = "label2";
            this.label2.Size = new Size(102, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Squeeze (Selection)";
            // 
            // Squeeze
            // 
            this.Squeeze.Location = new Point(132, 91);
            this.Squeeze.Name = "Squeeze";
            this.Squeeze.Size = new Size(67, 20);
            this.Squeeze.TabIndex = 5;
            this.Squeeze.ValueChanged += new EventHandler(this.Squeeze_ValueChanged);
            this.Squeeze.Paint += new PaintEventHandler(this.numUpDn_Paint);
            this.Squeeze.KeyDown += new KeyEventHandler(this.numUpDn_KeyDown);
            // 
            // rbRectangle
            // 
            this.rbRectangle.AutoSize = true;
            this.rbRectangle.Checked = true;
            this.rbRectangle.Location = new Point(211, 5);
            this.rbRectangle.Name = "rbRectangle";
            this.rbRectangle.Size = new Size(74, 17);
            this.rbRectangle.TabIndex = 9;
            this.rbRectangle.TabStop = true;
            this.rbRectangle.Text = "Rectangle";
            this.rbRectangle.UseVisualStyleBackColor = true;
            this.rbRectangle.CheckedChanged += new EventHandler(this.rbRectangle_CheckedChanged);
            // 
            // rbSelection
            // 
            this.rbSelection.AutoSize = true;
            this.rbSelection.Location = new Point(211, 28);
            this.rbSelection.Name = "rbSelection";
            this.rbSelection.Size = new Size(69, 17);
            this.rbSelection.TabIndex = 9;
            this.rbSelection.Text = "Selection";
            this.rbSelection.UseVisualStyleBackColor = true;
            this.rbSelection.CheckedChanged += new EventHandler(this.rbSelection_CheckedChanged);
            // 
            // EffectPluginConfigDialog
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.ClientSize = new Size(296, 171);
            this.Controls.Add(this.rbSelection);
            this.Controls.Add(this.rbRectangle);
            this.Controls.Add(this.FileGet);
            this.Controls.Add(this.ClipB);
            this.Controls.Add(this.Wrap);
            this.Controls.Add(this.Squeeze);
            this.Controls.Add(this.BorderSz);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.SqueezeScroll);
            this.Controls.Add(this.BorderSzScroll);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Location = new Point(0, 0);
            this.Name = "EffectPluginConfigDialog";
            this.Load += new EventHandler(this.EffectPluginConfigDialog_Load);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.Controls.SetChildIndex(this.buttonOK, 0);
            this.Controls.SetChildIndex(this.BorderSzScroll, 0);
            this.Controls.SetChildIndex(this.SqueezeScroll, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.BorderSz, 0);
            this.Controls.SetChildIndex(this.Squeeze, 0);
            this.Controls.SetChildIndex(this.Wrap, 0);
            this.Controls.SetChildIndex(this.ClipB, 0);
            this.Controls.SetChildIndex(this.FileGet, 0);
            this.Controls.SetChildIndex(this.rbRectangle, 0);
            this.Controls.SetChildIndex(this.rbSelection, 0);
            ((ISupportInitialize)(this.BorderSz)).EndInit();
            ((ISupportInitialize)(this.Squeeze)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The token is refreshed before closing so it holds the final control values.
            FinishTokenUpdate();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }


        private void EffectPluginConfigDialog_Load(object sender, EventArgs e)
        {
            System.Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            Text = EffectPlugin.StaticName + " ver. " + v.Major + "." + v.Minor + "." + v.Build+"." + v.Revision;
            // Controls[0] of a NumericUpDown is its up/down button part. Hiding it leaves a plain
            // box driven by the scroll bar beside it.
            BorderSz.Controls[0].Hide();
            BorderSz.Maximum = BorderSzScroll.Maximum;
            BorderSz.Minimum = BorderSzScroll.Minimum;
            BorderSz.Value = BorderSzScroll.Value;
            Squeeze.Controls[0].Hide();
            Squeeze.Maximum = SqueezeScroll.Maximum;
            Squeeze.Minimum = SqueezeScroll.Minimum;
            Squeeze.Value = SqueezeScroll.Value;
            
        }

        private void BorderSzScroll_Scroll(object sender, ScrollEventArgs e)
        {
            // This only sets the box; the assignment raises BorderSz_ValueChanged, which refreshes
            // the token.
            BorderSz.Value = e.NewValue;
        }

        private void BorderSz_ValueChanged(object sender, EventArgs e)
        {
            // The check skips writing back a value the bar already shows, as after a scroll.
            if (BorderSz.Value != BorderSzScroll.Value)
            {
                BorderSzScroll.Value = (int)BorderSz.Value;
            }
            FinishTokenUpdate();
        }



        /// <summary>
        /// Returns the chosen path, or an empty string on cancel. It starts in the folder saved
        /// under HKCU\MellaTia PasteFramePath and falls back to the Personal folder when the key,
        /// the value or the folder is missing or unreadable.
        /// </summary>
        public string GetFileName()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            string PathVal = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("MellaTia");
            if (key != null)
            {
                try
                {
                    PathVal = (string)key.GetValue("PasteFramePath");
                    if (!System.IO.Directory.Exists(PathVal))
                    {
                        PathVal = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    }
                }
                catch
                {

                    PathVal = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }
            }
            dlg.InitialDirectory = PathVal;

            dlg.Filter = "Image Files(*.PNG;*.BMP;*.JPG;*.GIF)|*.PNG;*.BMP;*.JPG;*.GIF|All files (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = false;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The chosen file's folder is saved for the next call. CreateSubKey also opens the
                // key when it already exists.
                Microsoft.Win32.RegistryKey key2 = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("MellaTia");
                key2.SetValue("PasteFramePath", System.IO.Path.GetDirectoryName(dlg.FileName));
                key2.Close();
                return dlg.FileName;
            }
            return string.Empty;
        }

        private void ClipB_Click(object sender, EventArgs e)
        {
            // No image is stored here. The renderer reads the clipboard each time it draws, so
            // later clipboard changes show on the next render.
            Clip = true;
            FileName = string.Empty;
            FinishTokenUpdate();
        }

        private void FileGet_Click(object sender, EventArgs e)
        {
            FileName = GetFileName();
            // A cancelled picker returns an empty string, which leaves Clip unchanged and skips
            // the token refresh.
            if (FileName != string.Empty)
            {
                Clip = false;
                FinishTokenUpdate();
            }
        }

        private void Wrap_CheckedChanged(object sender, EventArgs e)
        {
            FinishTokenUpdate();
        }

        private void numUpDn_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter is swallowed in both number boxes, which share this handler.
            if (e.KeyCode == Keys.Return)
                e.SuppressKeyPress = true;


        }

        private void numUpDn_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(SystemColors.Window);
        }

        private void SqueezeScroll_Scroll(object sender, ScrollEventArgs e)
        {
            Squeeze.Value = e.NewValue;
        }

        private void Squeeze_ValueChanged(object sender, EventArgs e)
        {
            if (SqueezeScroll.Value != Squeeze.Value)
            {
                SqueezeScroll.Value = (int)Squeeze.Value;
            }
            // Squeeze is used only in selection mode, so in rectangle mode its changes do not
            // refresh the token.
            if (rbSelection.Checked)
            FinishTokenUpdate();
        }

        private void rbSelection_CheckedChanged(object sender, EventArgs e)
        {
            // Switching modes raises CheckedChanged on both buttons. Testing Checked means only
            // the newly chosen one refreshes the token.
            if (rbSelection.Checked)
                FinishTokenUpdate();

        }

        private void rbRectangle_CheckedChanged(object sender, EventArgs e)
        {
            if (rbRectangle.Checked)
                FinishTokenUpdate();

        }

    }
}

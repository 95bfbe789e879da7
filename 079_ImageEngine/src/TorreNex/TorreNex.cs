/*
 * Runs the collage effect for the host plugin: it gathers image files from a folder, shows the
 * options dialog, builds the collage on a copy of the source bitmap and redraws it when the hue
 * setting changes. RenderInit shows Options on the main form's thread. On OK, BuildCollage runs on
 * redrawThread when a progress window exists and inline when none does. BuildCollage and
 * RedrawThread share the static mmSurface and bitmapData, which stay locked for direct pixel
 * access between builds. GetPixel reads under surfaceLock, and RedrawThread swaps in each new
 * surface under the same lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Collections.Specialized;
using PaintDotNet;
using PaintDotNet.Effects;
using ImageEngine;

namespace TorreNex
{
    class TorreNex
    {

        public Graphics gr = null;
        public Thumbs thumbs = null;
        public BuildParams buildParams = null;
        public ImageEngine.CollageBuilder cb = null;
        public ImageMapList imageMapList = null;

        public PNPlugin plugin = null;
        public bool canceled = false;
        /// <summary>
        /// Static, so it is shared by every TorreNex instance and outlives any one of them.
        /// </summary>
        public static Bitmap mmSurface = null;
        /// <summary>
        /// Non-null while mmSurface is locked for direct pixel access. It must be unlocked when
        /// mmSurface is replaced.
        /// </summary>
        public static BitmapData bitmapData = null;
        /// <summary>
        /// Serializes GetPixel's reads through bitmapData with the surface swap in RedrawThread.
        /// </summary>
        private static readonly object surfaceLock = new object();
        /// <summary>
        /// Carries the hue value from Redraw to RedrawThread.
        /// </summary>
        int hueAmount;

        /// <summary>
        /// Volatile, so the thread that calls Redraw sees the thread most recently assigned here.
        /// </summary>
        public static volatile Thread redrawThread = null;
        public TorreNex(PNPlugin plugin)
        {
            this.plugin = plugin;
        }

        ~TorreNex()
        {
            if (mmSurface != null)
            {
                try
                {
                }
                catch { }
            }
        }

        public Form ParentWindow
        {
            get
            {
                // Finds the open form named "MainForm"; the result is null when no such form is
                // open. It serves as the owner of the option and folder dialogs.
                return Application.OpenForms["MainForm"];
            }
        }

        /// <summary>
        /// Replaces thumbs and imageMapList on every call, so the previous folder's lists are
        /// dropped. If any file search throws, the exception is swallowed before any Thumb is
        /// added, and thumbs stays empty.
        /// </summary>
        public void getAllThumbs(string source)
        {
            // build the file lists
            thumbs = new Thumbs();

            imageMapList = new ImageMapList();

            string[] patterns = new string[]{"*.jpg","*.jpeg","*.jpe","*.gif","*.png","*.bmp","*.dib","*.tif"};
            StringCollection fileNames = new StringCollection();
            try
            {

                foreach (string pattern in patterns) fileNames.AddRange(System.IO.Directory.GetFiles(source, pattern));

                foreach (String imageFile in fileNames)
                {
                    // The full path is passed as the name, with empty site and title, so url holds
                    // the path as found.
                    thumbs.Add(new Thumb(imageFile, string.Empty, string.Empty));
                }
            }
            catch 
            { 
            }

        }

        public void RenderInit()
        {
            // initOptionsRequired is cleared before the dialog opens, so one request shows the
            // dialog at most once.
            if (plugin.initOptionsRequired && !canceled)
            {
                plugin.initOptionsRequired = false;

                // Invoke runs the delegate on the main form's thread and blocks this caller until
                // the dialog closes. When there is no progress window, it also blocks until
                // BuildCollage returns.
                ParentWindow.Invoke((EventHandler)
                  delegate(Object o, EventArgs e)
                  {
                      if (buildParams == null)
                      {
                          // This must happen before Options is built, because restoring the size
                          // box writes into mm.buildParams. Since buildParams is created only
                          // here, any later RenderInit skips the dialog.
                          buildParams = new BuildParams();
                          plugin.HookUpUI();
                          Options optionsPopupUI = new Options(this);
                          if (DialogResult.OK == optionsPopupUI.ShowDialog(this.ParentWindow))
                          {
                              if (plugin.progress != null)
                              {
                                  plugin.progress.Show();
                                  // The build runs off the UI thread here. Redraw later waits on
                                  // this same field before it starts its own thread.
                                  redrawThread = new Thread(new ThreadStart(BuildCollage));
                                  redrawThread.Start();
                              }
                              else
                                  BuildCollage();
                          }
                          else
                          {
                              // canceled stays true, which keeps the check above from reopening
                              // the dialog.
                              canceled = true;
                              plugin.Cancel();
                          }
                      }
                  }
                );

            }
        }

        /// <summary>
        /// Each exception is swallowed, so a failure at any step silently skips the steps after it.
        /// </summary>
        public void BuildCollage()
        {
            try
            {
                try
                {
                    // The lock on the old surface is released before mmSurface is replaced, since
                    // that BitmapData belongs to the old bitmap.
                    if (bitmapData != null)
                        mmSurface.UnlockBits(bitmapData);
                }
                catch { }

                // Each build draws onto a fresh clone of the source bitmap.
                mmSurface = (Bitmap)plugin.srcArgs.Bitmap.Clone();

                Rectangle rect = new Rectangle(0, 0, mmSurface.Width, mmSurface.Height);
                this.gr = Graphics.FromImage(mmSurface);

                cb = new CollageBuilder();

                if (plugin.progress != null)
                {
                    cb.ProgressMonitor += new Progress.ProgressMonitor(plugin.progress.ShowProgress);
                    // BeginInvoke posts the progress setup to the progress window's thread and
                    // returns without waiting for it to run.
                    plugin.progress.BeginInvoke((EventHandler)
                      delegate(Object o, EventArgs e)
                        {
                            plugin.progress.Maximum = thumbs.Count;
                            plugin.progress.Value = 0;
                        }
                    );
                }

                cb.BuildFilteredImage(plugin.srcArgs.Bitmap, mmSurface, buildParams, thumbs, imageMapList,null);

                // The surface stays locked after the build so GetPixel and GetPointAddress can
                // read it through bitmapData. It is unlocked by the next build or redraw.
                bitmapData = mmSurface.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                if (plugin.progress != null)
                {
                    plugin.progress.BeginInvoke((EventHandler)
                      delegate(Object o, EventArgs e)
                      {
                          plugin.progress.Hide();
                      }
                    );
                }

                plugin.showme_EventHandler(null, new EventArgs());
            }
            catch { }
        }

        /// <summary>
        /// The address is Scan0 plus x*4 plus y*Stride, because every pixel in the 32bpp lock is 4
        /// bytes. Example: with Stride 400, pixel (3, 2) lies 812 bytes in. x and y must lie inside
        /// the surface.
        /// </summary>
        public unsafe ColorBgra* GetPointAddress(int x, int y)
        {
            byte* pixelInfo = (byte*)(bitmapData.Scan0 + (x * 4) + (y * bitmapData.Stride));
            ColorBgra* src = (ColorBgra*)pixelInfo;
            return src;
        }

        /// <summary>
        /// Uses the same address arithmetic as GetPointAddress, but under surfaceLock, so a swap in
        /// RedrawThread cannot change bitmapData between reading Scan0 and reading Stride.
        /// </summary>
        public unsafe ColorBgra GetPixel(int x, int y)
        {
            ColorBgra newPixel = new ColorBgra();

            // stock draw functions in .NET are f'n SLOW, so we draw directly on the bitmap
            lock (surfaceLock)
            {
                byte* pixelInfo = (byte*)(bitmapData.Scan0 + (x * 4) + (y * bitmapData.Stride));
                newPixel.Bgra = *(uint*)pixelInfo;
            }

            return newPixel;
        }


        /// <summary>
        /// Keeps setting stopRedraw and sleeps 1 ms at a time until the running build or redraw
        /// thread exits, then starts RedrawThread with the new hue. redrawThread must already be
        /// set, which only happens after a build or redraw has run on its own thread.
        /// </summary>
        public void Redraw(int hueAmount)
        {
            CollageBuilder.stopRedraw = true;
            while (redrawThread.IsAlive)
            {
                CollageBuilder.stopRedraw = true;
                Thread.Sleep(1);
            }

            this.hueAmount = hueAmount;
            redrawThread = new Thread(new ThreadStart(RedrawThread));
            redrawThread.Name = "Redraw";
            redrawThread.Start();
        }

        public void RedrawThread()
        {
            // Does nothing until a build has produced a surface, a map list and parameters; cb
            // must also come from that earlier build.
            if (mmSurface != null && imageMapList != null && buildParams != null)
            {

                cb.ProgressMonitor += new Progress.ProgressMonitor(plugin.progress.ShowProgress);
                plugin.progress.BeginInvoke((EventHandler)
                  delegate(Object o, EventArgs e)
                  {
                      plugin.progress.Visible = false;
                      plugin.progress.Show();
                  }
                );


                Cursor.Current = Cursors.WaitCursor;
                Rectangle rect = new Rectangle(0, 0, mmSurface.Width, mmSurface.Height);

                // The new hue goes into the shared buildParams before the redraw reads it.
                buildParams.AdjustHue = hueAmount;

                Bitmap surface2;
                // The temporary Bitmap wraps the locked pixels of the current result without
                // copying them, and Clone copies them into surface2. The redraw therefore starts
                // from the last result while the old surface stays locked for readers.
                using (Bitmap lockedView = new Bitmap(rect.Width, rect.Height, bitmapData.Stride, PixelFormat.Format32bppArgb, bitmapData.Scan0))
                    surface2 = lockedView.Clone(rect, PixelFormat.Format32bppArgb);
                cb.Redraw(surface2, imageMapList, buildParams,null);

                // Order matters: the new surface is locked and published before the old one is
                // unlocked, so pixel reads never see unlocked data.
                BitmapData newData = surface2.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                lock (surfaceLock)
                {
                    Bitmap oldSurface = mmSurface;
                    BitmapData oldData = bitmapData;
                    bitmapData = newData;
                    mmSurface = surface2;
                    oldSurface.UnlockBits(oldData);
                }
                Cursor.Current = Cursors.Default;

                if (!CollageBuilder.stopRedraw)
                    plugin.showme_EventHandler(null, new EventArgs());
            }
        }
    }


    /// <summary>
    /// Dialog that chooses the image folder, the maximum thumb size, the arrangement and rotation.
    /// Each change writes into mm.buildParams and saves all four settings. OK is enabled only after
    /// the chosen folder yields at least one image.
    /// </summary>
    internal class Options : EffectConfigDialog
    {
        /// <summary>
        /// Last accepted size, put back into the box when the text is not a number or falls outside
        /// 0 to 256.
        /// </summary>
        int lastGoodVal = 64;
        TorreNex mm;
        public Options(TorreNex mm)
        {
            this.mm = mm;
            InitializeComponent();
            RestoreOptions();
            System.Drawing.Bitmap b = (Bitmap)PNPlugin.StaticIcon;
            this.Icon = System.Drawing.Icon.FromHandle(b.GetHicon());

            // Scans the restored folder at once, so OK can be enabled without browsing.
            if (!string.IsNullOrEmpty(this.textBoxPath.Text))
            {
                mm.getAllThumbs(this.textBoxPath.Text);
                if (mm.thumbs != null && mm.thumbs.Count>0)
                    this.buttonOK.Enabled = true;
            }
        }

        private void buttonFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserThread();
        }

        /// <summary>
        /// The browser starts at the current path. On OK, the new path is saved through the path
        /// box's TextChanged handler and rescanned, and OK is enabled only if images were found.
        /// </summary>
        internal void FolderBrowserThread()
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.ShowNewFolderButton = false;
            fbd.Description = "Select Images Folder";
            fbd.SelectedPath = this.textBoxPath.Text;
            if (fbd.ShowDialog(mm.ParentWindow) == DialogResult.OK)
            {
                this.textBoxPath.Text = fbd.SelectedPath;

                if (!string.IsNullOrEmpty(this.textBoxPath.Text))
                {
                    mm.getAllThumbs(this.textBoxPath.Text);
                    this.buttonOK.Enabled = mm.thumbs != null && mm.thumbs.Count > 0;
                }
            }
        }

        private void buttonText_TextChanged(object sender, EventArgs e)
        {
            StoreOptions();
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            // Writing the box's text raises this handler again, and the second pass re-parses the
            // corrected text. A failed parse sets CollageMaxThumbSize to 0 until that second pass
            // restores it. Example: with 64 as the last good value, both "300" and "abc" turn into
            // "64".
            if (int.TryParse(textBoxSize.Text, out mm.buildParams.CollageMaxThumbSize))
            {
                if (mm.buildParams.CollageMaxThumbSize < 0) mm.buildParams.CollageMaxThumbSize = lastGoodVal;
                if (mm.buildParams.CollageMaxThumbSize > 256) mm.buildParams.CollageMaxThumbSize = lastGoodVal;
                lastGoodVal = mm.buildParams.CollageMaxThumbSize;
                textBoxSize.Text = mm.buildParams.CollageMaxThumbSize.ToString();
            }
            else
                textBoxSize.Text = lastGoodVal.ToString();

            StoreOptions();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // canceling must be handled by cleaning up in form lifecycle methods!
            this.Close();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void checkboxRotate_CheckedChanged(object sender, EventArgs e)
        {
            if (checkboxRotate.Checked)
            {
                mm.buildParams.Steps = 0;
            }
            else
            {
                mm.buildParams.Steps = 1;
            }
            StoreOptions();
        }


        private void comboBoxArrange_SelectedIndexChanged(object sender, EventArgs e)
        {
            mm.buildParams.Arrange = comboBoxArrange.SelectedIndex;
            StoreOptions();
        }

        /// <summary>
        /// The field order here must match the indices RestoreOptions reads: path, size text,
        /// arrange index, rotate flag. Any failure while saving is ignored.
        /// </summary>
        public void StoreOptions()
        {
            try
            {
                string data = textBoxPath.Text + ","
                          + textBoxSize.Text  + ","
                          + comboBoxArrange.SelectedIndex + ","
                          + checkboxRotate.Checked;

                RegistryUtils.Write("TorreNex", data);
            }
            catch { }
        }

        public void RestoreOptions()
        {
            try
            {
                // Any failure, such as no saved value or a missing field, falls back to the first
                // arrangement and the user's Pictures folder. Each text assignment raises its
                // TextChanged handler, which saves the options again.
                String source = RegistryUtils.Read("TorreNex");
                string[] parts = source.Split(new char[] { ',' });

                textBoxPath.Text = parts[0];
                textBoxSize.Text = parts[1];
                comboBoxArrange.SelectedIndex = int.Parse(parts[2]);
                checkboxRotate.Checked = bool.Parse(parts[3]);
                // Called directly because assigning text equal to the current text raises no
                // TextChanged, and the size must still reach buildParams.
                textBox1_TextChanged(this, null);
            }
            catch
            {
                comboBoxArrange.SelectedIndex = 0;
                textBoxPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            // Opens the help page with the browser path given by Utils.
            Process.Start(
                Utils.GetDefaultBrowserPath(),
                "http://collage-help.example/Default.aspx?c=TabPlugin");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonFolder = new System.Windows.Forms.Button();
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.textBoxSize = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.labelDescr = new System.Windows.Forms.Label();
            this.checkboxRotate = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label10 = new System.Windows.Forms.Label();
            this.comboBoxArrange = new System.Windows.Forms.ComboBox();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // buttonOK
            //
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new System.Drawing.Point(309, 188);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            //
            // buttonCancel
            //
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(390, 188);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            //
            // buttonFolder
            //
            this.buttonFolder.Location = new System.Drawing.Point(376, 65);
            this.buttonFolder.Name = "buttonFolder";
            this.buttonFolder.Size = new System.Drawing.Size(75, 23);
            this.buttonFolder.TabIndex = 2;
            this.buttonFolder.Text = "Browse";
            this.buttonFolder.UseVisualStyleBackColor = true;
            this.buttonFolder.Click += new System.EventHandler(this.buttonFolder_Click);
            //
            // textBoxPath
            //
            this.textBoxPath.Location = new System.Drawing.Point(9, 67);
            this.textBoxPath.Name = "textBoxPath";
            this.textBoxPath.Size = new System.Drawing.Size(354, 20);
            this.textBoxPath.TabIndex = 3;
            this.textBoxPath.Text = "%HOMEDRIVE%%HOMEPATH%\\My Domuments\\My Pictures";
            this.textBoxPath.TextChanged += new System.EventHandler(this.buttonText_TextChanged);
            //
            // textBoxSize
            //
            this.textBoxSize.Location = new System.Drawing.Point(9, 25);
            this.textBoxSize.Name = "textBoxSize";
            this.textBoxSize.Size = new System.Drawing.Size(121, 20);
            this.textBoxSize.TabIndex = 4;
            this.textBoxSize.Text = "64";
            this.textBoxSize.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 51);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(233, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Folder containing images to use in collage paint.";
            //
            // labelDescr
            //
            this.labelDescr.AutoSize = true;
            this.labelDescr.Location = new System.Drawing.Point(6, 9);
            this.labelDescr.Name = "labelDescr";
            this.labelDescr.Size = new System.Drawing.Size(179, 13);
            this.labelDescr.TabIndex = 7;
            this.labelDescr.Text = "Maximum image size in pixels (1-255)";
            //
            // checkboxRotate
            //
            this.checkboxRotate.AutoSize = true;
            this.checkboxRotate.Checked = true;
            this.checkboxRotate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkboxRotate.Location = new System.Drawing.Point(9, 132);
            this.checkboxRotate.Name = "checkboxRotate";
            this.checkboxRotate.Size = new System.Drawing.Size(94, 17);
            this.checkboxRotate.TabIndex = 9;
            this.checkboxRotate.Text = "Rotate images";
            this.checkboxRotate.CheckedChanged += new System.EventHandler(this.checkboxRotate_CheckedChanged);
            //
            // panel1
            //
            this.panel1.AutoSize = true;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.label10);
            this.panel1.Controls.Add(this.comboBoxArrange);
            this.panel1.Controls.Add(this.textBoxPath);
            this.panel1.Controls.Add(this.labelDescr);
            this.panel1.Controls.Add(this.checkboxRotate);
            this.panel1.Controls.Add(this.textBoxSize);
            this.panel1.Controls.Add(this.buttonFolder);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(463, 159);
            this.panel1.TabIndex = 10;
            this.panel1.Text = "Maximum Image Size (1-255)";
            //
            // label10
            //
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(6, 90);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(47, 13);
            this.label10.TabIndex = 32;
            this.label10.Text = "Arrange:";
            //
            // comboBoxArrange
            //
            this.comboBoxArrange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxArrange.FormattingEnabled = true;
            this.comboBoxArrange.Items.AddRange(new object[] {
            "Uniform",
            "Pyramid Stack",
            "Bottom To Top",
            "Right To Left",
            "Left To Right",
            "Top To Bottom"});
            this.comboBoxArrange.Location = new System.Drawing.Point(9, 105);
            this.comboBoxArrange.Name = "comboBoxArrange";
            this.comboBoxArrange.Size = new System.Drawing.Size(121, 21);
            this.comboBoxArrange.TabIndex = 31;
            this.comboBoxArrange.SelectedIndexChanged += new System.EventHandler(this.comboBoxArrange_SelectedIndexChanged);
            //
            // buttonHelp
            //
            this.buttonHelp.Location = new System.Drawing.Point(23, 188);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(75, 23);
            this.buttonHelp.TabIndex = 11;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            //
            // Options
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(487, 223);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Options";
            this.Opacity = 0.95D;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "TorreNex Collage Paint Options";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        private Button buttonOK;
        private Button buttonCancel;
        private Button buttonFolder;
        private TextBox textBoxPath;
        private TextBox textBoxSize;
        private Label label1;
        private Label labelDescr;
        private CheckBox checkboxRotate;
        private Panel panel1;
        private Label label10;
        private ComboBox comboBoxArrange;
        private System.ComponentModel.IContainer components = null;
        private Button buttonHelp;

    }

}

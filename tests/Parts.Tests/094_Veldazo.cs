/*
 * Tests for a sprite-sheet animation effect. They cover the frame grid drawn on render, a full
 * dialog session, loading a sequence file and reordering frames by drag and drop. The dialog tests
 * act on the form from a callback on its UI thread, store any exception and press OK in every case
 * so the render can return. They then rethrow the exception on the test thread. Find, Get and Call
 * reach controls, properties or private fields, and non-public methods by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class VeldazoTests
    {
        /// <summary>A red frame beside a blue one, 32x32 each.</summary>
        private static Surface Sheet()
        {
            // The left 32 columns are red and the right 32 blue, giving two frames of different
            // colour.
            Surface src = Host.Filled(64, 32, ColorBgra.Red);
            src.Clear(new Rectangle(32, 0, 32, 32), ColorBgra.Blue);
            return src;
        }

        [Fact]
        public void DrawsTheFrameGridFromTheSelectionCorner()
        {
            // Single border: cells of 33 with the line on the last pixel, from the selection's corner.
            using (Surface src = Sheet())
            using (Surface dst = Host.Render("094_Veldazo", null, src, new StartOptions { Selection = new Rectangle(2, 0, 62, 32) },
                "drawGrid=true", "frameWidth=10", "frameHeight=10", "border=Single"))
            {
                // The vertical line lies 10 pixels right of the selection's left edge (2 + 10 =
                // 12), with red just before it at 11. Column 0 lies outside the selection and
                // stays red under the horizontal line at y 10.
                Assert.Equal(ColorBgra.Black, dst[12, 5]);
                Assert.Equal(ColorBgra.Black, dst[5, 10]);
                Assert.Equal(ColorBgra.Red, dst[11, 5]);
                Assert.Equal(ColorBgra.Red, dst[0, 10]);
            }
        }

        [Fact]
        public void DialogCutsFramesPlaysASequenceExportsAGifAndOkRendersTheGrid()
        {
            string dir = Path.Combine(Path.GetTempPath(), "veldazo-test");
            Directory.CreateDirectory(dir);
            string seqFile = Path.Combine(dir, "seq.txt"), gifFile = Path.Combine(dir, "walk.gif");
            // The sequence plays frame 1 (blue), then frame 0 (red).
            File.WriteAllText(seqFile, "//SEQ FILE - V1.0\n2, 1, 0, Walk\n");
            int frames = 0, firstTick = -1, secondTick = -1;
            bool running = false;
            Color viewed = Color.Empty;
            Exception error = null;

            using (Surface src = Sheet())
            using (Effect effect = Start.CreateEffect("094_Veldazo"))
            {
                StartOptions options = new StartOptions { Dialog = true };
                options.Values.Add(new KeyValuePair<string, string>("drawGrid", "true"));
                options.Values.Add(new KeyValuePair<string, string>("border", "None"));
                // The driver polls every 20 ms until the form is visible. It then runs its steps
                // through Invoke, because the form's controls must be used on the thread that owns
                // them.
                Thread driver = new Thread(() =>
                {
                    Form form;
                    while ((form = Application.OpenForms["AnimationForm"]) == null || !form.Visible) Thread.Sleep(20);
                    form.Invoke((Action)(() =>
                    {
                        try
                        {
                            frames = (int)Get(Find(form, "fcAllFrames"), "Count");
                            ((FileDialog)Get(form, "ofdSeq")).FileName = seqFile;
                            // Calling the FileOk handler directly loads the file without showing
                            // the file dialog.
                            Call(form, "ofdSeq_FileOk", null, new CancelEventArgs());
                            // Nothing is selected in the strip yet: the view shows its first frame.
                            Control view = Find(form, "pnlView");
                            using (Bitmap shot = new Bitmap(view.Width, view.Height))
                            {
                                view.DrawToBitmap(shot, new Rectangle(Point.Empty, shot.Size));
                                // The view shows the sequence's first entry, frame 1, so the
                                // sampled pixel is blue.
                                viewed = shot.GetPixel(5, 5);
                            }
                            // Playing runs the timer; its ticks step through the frames and wrap.
                            ((CheckBox)Find(form, "xbRunAnim")).Checked = true;
                            running = ((System.Windows.Forms.Timer)Get(form, "tmrUpdate")).Enabled;
                            Control sequence = Find(form, "fcSequence");
                            Call(form, "tmrUpdate_Tick", null, EventArgs.Empty);
                            // Each tick moves the sequence selection one step: from 0 to 1, then
                            // past the last entry back to 0.
                            firstTick = (int)Get(sequence, "SelFrameInx");
                            Call(form, "tmrUpdate_Tick", null, EventArgs.Empty);
                            secondTick = (int)Get(sequence, "SelFrameInx");
                            ((CheckBox)Find(form, "xbRunAnim")).Checked = false;
                            ((FileDialog)Get(form, "sfdGIF")).FileName = gifFile;
                            // Writes the GIF, whose first frame is checked as blue further down.
                            Call(form, "sfdGIF_FileOk", null, new CancelEventArgs());
                        }
                        catch (Exception ex) { error = ex; }
                        // Runs even after an exception, so RenderEffect does not wait on an open
                        // dialog.
                        Start.PressOk(form);
                    }));
                });
                // A background thread does not keep the process alive if the form never appears.
                driver.IsBackground = true;
                driver.Start();
                using (Surface dst = Start.RenderEffect(effect, src, options))
                {
                    if (error != null) throw error;
                    // The token came back with the grid still on after the border was changed.
                    Assert.Equal(ColorBgra.Black, dst[31, 5]);
                    Assert.Equal(ColorBgra.Red, dst[30, 5]);
                }
            }

            Assert.Equal(2, frames);
            Assert.Equal(Color.Blue.ToArgb(), viewed.ToArgb());
            Assert.True(running);
            Assert.Equal(1, firstTick);
            Assert.Equal(0, secondTick);
            // Image.FromFile keeps the file open until it is disposed.
            using (Image gif = Image.FromFile(gifFile))
            {
                Assert.Equal(2, gif.GetFrameCount(FrameDimension.Time));
                Color first = ((Bitmap)gif).GetPixel(3, 3);
                // Thresholds rather than exact equality allow for small colour changes from the
                // GIF encoding.
                Assert.True(first.B > 240 && first.R < 8, first.ToString());
            }
        }

        [Fact]
        public void ASequenceLoadedFromFileLeavesOutFramesPastTheGrid()
        {
            // 70x34 cuts into two 32x32 frames with the double border, so stored frame 5 is left out.
            string seqFile = Path.Combine(Path.GetTempPath(), "veldazo-past.txt");
            // The sequence lists frames 1, 5 and 0. Frame 5 does not exist in a two-frame grid, so
            // two entries remain.
            File.WriteAllText(seqFile, "//SEQ FILE - V1.0\n3, 1, 5, 0, Walk\n");
            int count = -1;
            Exception error = null;
            using (Surface src = Host.Filled(70, 34, ColorBgra.Red))
            using (OwnDialog.Render("094_Veldazo", src, null, form =>
            {
                try
                {
                    ((FileDialog)Get(form, "ofdSeq")).FileName = seqFile;
                    Call(form, "ofdSeq_FileOk", null, new CancelEventArgs());
                    count = (int)Get(Find(form, "fcSequence"), "Count");
                }
                catch (Exception ex) { error = ex; }
                Start.PressOk(form);
            })) { }
            // The callback stored any exception so it could still press OK, and it is thrown here
            // once the dialog has closed.
            if (error != null) throw error;
            Assert.Equal(2, count);
        }

        [Fact]
        public void AFrameDraggedDownLandsAtTheInsertionLine()
        {
            // Frame 0 dropped on the line above row 2 goes between frames 1 and 2.
            Assembly part = Start.CreateEffect("094_Veldazo").GetType().Assembly;
            using (Control list = (Control)Activator.CreateInstance(part.GetType("Veldazo.FrameControl"), true))
            {
                MethodInfo item = list.GetType().GetMethod("get_Item");
                for (int i = 0; i < 3; i++) list.GetType().GetMethod("Append").Invoke(list, new[] { Activator.CreateInstance(part.GetType("Veldazo.Frame"), i, 0, 0) });
                // Marks frame 0 as the one being dragged and index 2 as the insertion line. The
                // item itself is passed as the drop data.
                list.GetType().GetField("selFrameInx", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(list, 0);
                list.GetType().GetField("insFrameInx", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(list, 2);
                Call(list, "OnDragDrop", new DragEventArgs((IDataObject)item.Invoke(list, new object[] { 0 }), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));
                // Removing frame 0 shifts frame 1 to the front, and inserting before the old index
                // 2 gives the order 1, 0, 2.
                Assert.Equal("1,0,2", string.Join(",", Enumerable.Range(0, 3).Select(i => Get(item.Invoke(list, new object[] { i }), "Index"))));
            }
        }

        private static Control Find(Form form, string name)
        {
            // Searches nested controls as well as direct children. First throws if no control has
            // the name.
            return Start.AllControls(form).First(c => c.Name == name);
        }

        private static object Get(object target, string name)
        {
            // Public properties are tried first, then non-public instance fields, so one helper
            // reads both Count and fields such as ofdSeq.
            Type type = target.GetType();
            PropertyInfo property = type.GetProperty(name);
            if (property != null) return property.GetValue(target, null);
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        private static void Call(object target, string name, params object[] args)
        {
            // Only non-public instance methods are found. Exceptions from the invoked method
            // arrive wrapped in TargetInvocationException.
            target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }
    }
}

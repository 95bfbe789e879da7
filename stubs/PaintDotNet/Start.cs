// Stand-in for the host program: the start. It loads a part, does for its effect what the host
// does (environment, token, render-info step, render of the selection in bands) on image files,
// and prints a part's plug-in info and properties. Tests call the same loader.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace PaintDotNet
{
    /// <summary>What the host hands an effect: colours, selection, and how to get the token.</summary>
    public sealed class StartOptions
    {
        public ColorBgra PrimaryColor = ColorBgra.Black;
        public ColorBgra SecondaryColor = ColorBgra.White;
        public int BrushWidth = 2;
        /// <summary>The selection; null selects the whole image.</summary>
        public Rectangle? Selection;
        /// <summary>Show the effect's own config dialog, and render with the token it hands back on OK.</summary>
        public bool Dialog;
        /// <summary>Press the dialog's OK button as soon as it is shown (for runs with nobody at the screen).</summary>
        public bool Accept;
        /// <summary>Name=Value settings applied to the token.</summary>
        public List<KeyValuePair<string, string>> Values = new List<KeyValuePair<string, string>>();
    }

    public static class Start
    {
        private const string Usage =
            "usage: PaintDotNet.exe PART [TYPE] IN OUT [Name=Value ...] [--primary=#AARRGGBB] [--secondary=#AARRGGBB]\n" +
            "                       [--selection=x,y,w,h] [--dialog [--accept]]\n" +
            "       PaintDotNet.exe PART [TYPE] --options";

        [STAThread]
        public static int Main(string[] args)
        {
            try
            {
                // With a display, the job runs as in the host: off the main window's thread while
                // that window's message loop runs.
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"))) return Run(args, Console.Out);
                return RunWithMainForm(() => Run(args, Console.Out), args.Contains("--accept"));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return 1;
            }
        }

        /// <summary>Runs the start's command line, writing what it prints to output.</summary>
        public static int Run(string[] args, TextWriter output)
        {
            StartOptions options = new StartOptions();
            List<string> positional = new List<string>();
            bool printOptions = false;
            foreach (string arg in args)
            {
                if (arg == "--options") printOptions = true;
                else if (arg == "--dialog") options.Dialog = true;
                else if (arg == "--accept") options.Accept = true;
                else if (arg.StartsWith("--primary=")) options.PrimaryColor = ParseColor(arg.Substring("--primary=".Length));
                else if (arg.StartsWith("--secondary=")) options.SecondaryColor = ParseColor(arg.Substring("--secondary=".Length));
                else if (arg.StartsWith("--selection=")) options.Selection = ParseRectangle(arg.Substring("--selection=".Length));
                else if (arg.StartsWith("--")) throw new ArgumentException("unknown option " + arg + "\n" + Usage);
                else if (arg.Contains("=") && positional.Count >= 1 && !File.Exists(arg))
                {
                    int eq = arg.IndexOf('=');
                    options.Values.Add(new KeyValuePair<string, string>(arg.Substring(0, eq), arg.Substring(eq + 1)));
                }
                else positional.Add(arg);
            }

            if (positional.Count == 0)
            {
                output.WriteLine(Usage);
                return 2;
            }
            Assembly part = LoadPart(positional[0]);
            if (printOptions)
            {
                string typeName = positional.Count > 1 ? positional[1] : null;
                output.Write(DescribePart(part, typeName));
                return 0;
            }
            if (positional.Count != 3 && positional.Count != 4)
            {
                output.WriteLine(Usage);
                return 2;
            }
            string type = positional.Count == 4 ? positional[1] : null;
            string input = positional[positional.Count - 2];
            string outputPath = positional[positional.Count - 1];
            FileType[] fileTypes = GetFileTypes(part);
            FileType loader = FindFileType(fileTypes, input), saver = FindFileType(fileTypes, outputPath);
            if (options.Dialog && GetEffectTypes(part).Length == 0 && loader != null && loader.SupportsLoading && saver != null && saver.SupportsSaving)
            {
                // A file-type part converting its own file saves the document it loaded, as the
                // host does after its save widget: its layers, hidden ones too, and its metadata.
                // Without --dialog no widget is made (004's save needs the handler its widget
                // registers), so the flattened image is saved as below.
                using (Document document = LoadDocument(loader, input))
                {
                    SaveDocument(saver, document, outputPath, CreateSaveToken(saver, options));
                }
                output.WriteLine("wrote " + outputPath);
                return 0;
            }

            using (Surface src = LoadImage(input, fileTypes))
            {
                if (GetEffectTypes(part).Length == 0 && fileTypes.Length > 0)
                {
                    // A file-type part: convert, with the settings going to the save token.
                    SaveImage(src, outputPath, fileTypes, options);
                }
                else
                {
                    using (Effect effect = CreateEffect(part, type))
                    using (Surface dst = RenderEffect(effect, src, options))
                    {
                        SaveImage(dst, outputPath, fileTypes, new StartOptions());
                    }
                }
            }
            output.WriteLine("wrote " + outputPath);
            return 0;
        }

        /// <summary>
        /// Loads a part: its folder (the DLL or program named like the folder, built under its bin
        /// folder) or a DLL path. A folder name may be given relative to the current folder or to the project root.
        /// </summary>
        public static Assembly LoadPart(string part)
        {
            string path = FindPartAssembly(part);
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            AppDomain.CurrentDomain.AssemblyResolve += delegate (object sender, ResolveEventArgs e)
            {
                string name = new AssemblyName(e.Name).Name;
                Assembly loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
                if (loaded != null) return loaded;
                // Beside the part, or in the Effects folder where the host keeps plug-ins.
                foreach (string dir in new[] { folder, Path.Combine(folder, "Effects") })
                {
                    foreach (string ext in new[] { ".dll", ".exe" })
                    {
                        string candidate = Path.Combine(dir, name + ext);
                        if (File.Exists(candidate)) return Assembly.LoadFrom(candidate);
                    }
                }
                return null;
            };
            return Assembly.LoadFrom(path);
        }

        private static string FindPartAssembly(string part)
        {
            if (File.Exists(part)) return part;
            foreach (string baseDir in new[] { Directory.GetCurrentDirectory(), ProjectRoot() })
            {
                if (baseDir == null) continue;
                string dir = Path.Combine(baseDir, part);
                if (!Directory.Exists(dir))
                {
                    // A bare number ("001") names the folder that starts with it.
                    dir = Directory.Exists(baseDir) ? Directory.GetDirectories(baseDir, part + "_*").FirstOrDefault() : null;
                    if (dir == null) continue;
                }
                string name = Path.GetFileName(dir.TrimEnd('/', '\\'));
                string binDir = Path.Combine(dir, "bin");
                if (!Directory.Exists(binDir)) continue;
                string found = Directory.GetFiles(binDir, name + ".*", SearchOption.AllDirectories)
                    .Where(f => f.EndsWith(".dll") || f.EndsWith(".exe"))
                    .OrderByDescending(f => File.GetLastWriteTimeUtc(f)).FirstOrDefault();
                if (found != null) return found;
            }
            throw new FileNotFoundException("no built part found for " + part + " (build it first)");
        }

        /// <summary>The project's root: the nearest folder above this program (or the current folder) holding Directory.Build.props.</summary>
        public static string ProjectRoot()
        {
            foreach (string start in new[] { Path.GetDirectoryName(typeof(Start).Assembly.Location), AppDomain.CurrentDomain.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (string dir = start; !string.IsNullOrEmpty(dir); dir = Path.GetDirectoryName(dir))
                {
                    if (File.Exists(Path.Combine(dir, "Directory.Build.props"))) return dir;
                }
            }
            return null;
        }

        /// <summary>The effect classes a part offers (non-abstract, with a public parameterless constructor).</summary>
        public static Type[] GetEffectTypes(Assembly part)
        {
            return GetLoadableTypes(part)
                .Where(t => typeof(Effect).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .ToArray();
        }

        private static Type[] GetLoadableTypes(Assembly part)
        {
            try
            {
                return part.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null).ToArray();
            }
        }

        /// <summary>Finds the part's class by full or simple name; with no name, the part's only effect.</summary>
        public static Type FindType(Assembly part, string typeName, Type[] candidates)
        {
            if (typeName == null)
            {
                if (candidates.Length == 1) return candidates[0];
                throw new ArgumentException(candidates.Length == 0
                    ? "the part holds no effect"
                    : "the part holds several; name one of: " + string.Join(", ", candidates.Select(t => t.FullName)));
            }
            Type type = candidates.FirstOrDefault(t => t.FullName == typeName) ?? candidates.FirstOrDefault(t => t.Name == typeName);
            if (type == null) throw new ArgumentException("no class " + typeName + " in the part; it holds: " + string.Join(", ", candidates.Select(t => t.FullName)));
            return type;
        }

        public static Effect CreateEffect(Assembly part, string typeName)
        {
            return (Effect)Activator.CreateInstance(FindType(part, typeName, GetEffectTypes(part)));
        }

        public static Effect CreateEffect(string part, string typeName = null)
        {
            return CreateEffect(LoadPart(part), typeName);
        }

        /// <summary>The file types a part offers through its IFileTypeFactory classes.</summary>
        public static FileType[] GetFileTypes(Assembly part)
        {
            return GetLoadableTypes(part)
                .Where(t => typeof(IFileTypeFactory).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
                .SelectMany(t => ((IFileTypeFactory)Activator.CreateInstance(t, true)).GetFileTypeInstances())
                .ToArray();
        }

        /// <summary>The file type claiming the path's extension, or null.</summary>
        public static FileType FindFileType(FileType[] fileTypes, string path)
        {
            string ext = Path.GetExtension(path);
            return fileTypes.FirstOrDefault(f => f.SupportsExtension(ext));
        }

        /// <summary>Reads an image: through the file type claiming its extension, else PNG, JPEG, BMP or GIF.</summary>
        public static Surface LoadImage(string path, FileType[] fileTypes = null)
        {
            FileType fileType = FindFileType(fileTypes ?? new FileType[0], path);
            if (fileType != null && fileType.SupportsLoading)
            {
                using (Document document = LoadDocument(fileType, path))
                {
                    Surface surface = new Surface(document.Size);
                    document.Flatten(surface);
                    return surface;
                }
            }
            using (Bitmap bitmap = new Bitmap(path))
            {
                return Surface.CopyFromBitmap(bitmap);
            }
        }

        public static Document LoadDocument(FileType fileType, string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return fileType.Load(stream);
            }
        }

        /// <summary>
        /// Writes an image: through the file type claiming its extension (with its default save
        /// token, the Name=Value settings applied, or the token its save widget hands back under
        /// --dialog), else as PNG, JPEG, BMP or GIF.
        /// </summary>
        public static void SaveImage(Surface surface, string path, FileType[] fileTypes, StartOptions options)
        {
            FileType fileType = FindFileType(fileTypes ?? new FileType[0], path);
            if (fileType != null && fileType.SupportsSaving)
            {
                using (Document document = new Document(surface.Size))
                {
                    document.Layers.Add(new BitmapLayer(surface.Clone()));
                    SaveDocument(fileType, document, path, CreateSaveToken(fileType, options));
                }
                return;
            }
            SaveImage(surface, path);
        }

        public static void SaveDocument(FileType fileType, Document document, string path, SaveConfigToken token)
        {
            using (FileStream stream = File.Create(path))
            using (Surface scratch = new Surface(document.Size))
            {
                fileType.Save(document, stream, token, scratch, null, false);
            }
        }

        /// <summary>The file type's default save token with the settings applied, or the one its widget gives on OK.</summary>
        public static SaveConfigToken CreateSaveToken(FileType fileType, StartOptions options)
        {
            SaveConfigToken token = fileType.CreateDefaultSaveConfigToken();
            PropertyBasedSaveConfigToken propertyBased = token as PropertyBasedSaveConfigToken;
            foreach (KeyValuePair<string, string> setting in options.Values)
            {
                if (propertyBased != null)
                {
                    Property property = propertyBased.Properties[setting.Key];
                    property.Value = property.ParseValue(setting.Value);
                }
                else SetMember(token, setting.Key, setting.Value);
            }
            if (!options.Dialog) return token;
            return RunOnStaThread(() =>
            {
                using (SaveConfigWidget widget = fileType.CreateSaveConfigWidget())
                using (Form form = new Form())
                {
                    Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                    widget.Dock = DockStyle.Fill;
                    form.Text = "Save Configuration: " + fileType.Name;
                    form.Controls.Add(widget);
                    form.Controls.Add(ok);
                    form.AcceptButton = ok;
                    form.ClientSize = new Size(Math.Max(widget.Width, 200), widget.Height + ok.Height);
                    widget.Token = token;
                    if (options.Accept) form.Shown += delegate { PressOk(form); };
                    if (ShowModal(form) != DialogResult.OK) throw new OperationCanceledException("the save dialog was cancelled");
                    return widget.Token;
                }
            });
        }

        /// <summary>Writes a surface as PNG, JPEG, BMP or GIF, by the file's extension.</summary>
        public static void SaveImage(Surface surface, string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            ImageFormat format = ext == ".jpg" || ext == ".jpeg" ? ImageFormat.Jpeg
                : ext == ".bmp" ? ImageFormat.Bmp
                : ext == ".gif" ? ImageFormat.Gif
                : ImageFormat.Png;
            using (Bitmap bitmap = new Bitmap(surface.Width, surface.Height, PixelFormat.Format32bppArgb))
            {
                BitmapData data = bitmap.LockBits(surface.Bounds, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                unsafe
                {
                    for (int y = 0; y < surface.Height; y++)
                    {
                        ColorBgra* d = (ColorBgra*)((byte*)data.Scan0 + (long)y * data.Stride);
                        ColorBgra* s = surface.GetRowAddressUnchecked(y);
                        for (int x = 0; x < surface.Width; x++) d[x] = s[x];
                    }
                }
                bitmap.UnlockBits(data);
                bitmap.Save(path, format);
            }
        }

        /// <summary>
        /// Does for the effect what the host does: hands it the environment, gets its token (the
        /// property collection, or its own dialog's token, with the Name=Value settings applied, or
        /// none), calls the render-info step, and renders the selection's rectangles in bands on a
        /// copy of the source. Returns the result.
        /// </summary>
        public static Surface RenderEffect(Effect effect, Surface src, StartOptions options)
        {
            Rectangle bounds = src.Bounds;
            PdnRegion selection = options.Selection.HasValue ? new PdnRegion(Rectangle.Intersect(options.Selection.Value, bounds)) : new PdnRegion(bounds);
            effect.EnvironmentParameters = new EffectEnvironmentParameters(options.PrimaryColor, options.SecondaryColor, options.BrushWidth, selection, src);

            Surface dst = src.Clone();
            EffectConfigToken token = CreateToken(effect, src, selection, options, dst);
            dst.CopySurface(src);
            Render(effect, token, src, dst, selection);
            return dst;
        }

        /// <summary>The render-info step, then the selection's rectangles in bands, from src into dst.</summary>
        public static void Render(Effect effect, EffectConfigToken token, Surface src, Surface dst, PdnRegion selection)
        {
            using (RenderArgs dstArgs = new RenderArgs(dst))
            using (RenderArgs srcArgs = new RenderArgs(src))
            {
                effect.SetRenderInfo(token, dstArgs, srcArgs);
                Rectangle[] bands = SplitIntoBands(selection.GetRegionScansReadOnlyInt(), selection.GetBoundsInt());
                for (int i = 0; i < bands.Length; i++)
                {
                    effect.Render(token, dstArgs, srcArgs, bands, i, 1);
                }
            }
        }

        /// <summary>Cuts the rectangles into horizontal bands, about eight over the selection's height.</summary>
        public static Rectangle[] SplitIntoBands(Rectangle[] rois, Rectangle bounds)
        {
            int bandHeight = Math.Max(1, (bounds.Height + 7) / 8);
            List<Rectangle> bands = new List<Rectangle>();
            foreach (Rectangle roi in rois)
            {
                for (int y = roi.Top; y < roi.Bottom; y += bandHeight)
                {
                    bands.Add(new Rectangle(roi.Left, y, roi.Width, Math.Min(bandHeight, roi.Bottom - y)));
                }
            }
            return bands.ToArray();
        }

        /// <summary>The token the host renders with; an own dialog's previews go to dst (a scratch copy where none is given).</summary>
        public static EffectConfigToken CreateToken(Effect effect, Surface src, PdnRegion selection, StartOptions options, Surface dst = null)
        {
            PropertyBasedEffect propertyBased = effect as PropertyBasedEffect;
            if (propertyBased != null)
            {
                // The host builds the effect's UI (its controls and window settings) before it
                // renders with the token.
                PropertyCollection props = propertyBased.CreatePropertyCollection();
                if (effect.CheckForEffectFlags(EffectFlags.Configurable))
                {
                    propertyBased.CreateConfigUI(props);
                    propertyBased.CreateWindowProperties();
                }
                foreach (KeyValuePair<string, string> setting in options.Values)
                {
                    Property property = props[setting.Key];
                    property.Value = property.ParseValue(setting.Value);
                }
                return new PropertyBasedEffectConfigToken(props);
            }

            if (!effect.CheckForEffectFlags(EffectFlags.Configurable) && !options.Dialog) return null;
            // The host makes its windows on the main window's thread.
            EffectConfigDialog dialog = OnMainThread(effect.CreateConfigDialog);
            if (dialog == null) return null;
            using (dialog)
            {
                dialog.Effect = effect;
                dialog.EffectSourceSurface = src;
                dialog.Selection = selection;
                EffectConfigToken token = dialog.CreateStartToken();
                if (token != null && options.Values.Count > 0)
                {
                    token = (EffectConfigToken)token.Clone();
                    foreach (KeyValuePair<string, string> setting in options.Values) SetMember(token, setting.Key, setting.Value);
                    dialog.EffectToken = token;
                }
                if (!options.Dialog) return token;
                // As the host does, each change of the token while the dialog is shown renders a
                // preview with a copy of it (here at once) by the same effect instance, onto the
                // surface the final render goes to, reset to the source first.
                dialog.EffectTokenChanged += delegate
                {
                    if (!dialog.Visible) return;
                    try
                    {
                        if (dst == null) dst = src.Clone();
                        dst.CopySurface(src);
                        Render(effect, CopyToken(dialog), src, dst, selection);
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("preview: " + ex.Message);
                    }
                };
                if (options.Accept) dialog.Shown += delegate { PressOk(dialog); };
                DialogResult result = ShowModal(dialog);
                if (result != DialogResult.OK) throw new OperationCanceledException("the dialog was cancelled");
                return CopyToken(dialog);
            }
        }

        /// <summary>A copy of the dialog's token, as the host hands each render its own.</summary>
        private static EffectConfigToken CopyToken(EffectConfigDialog dialog)
        {
            return dialog.EffectToken == null ? null : (EffectConfigToken)dialog.EffectToken.Clone();
        }

        /// <summary>
        /// Presses OK, once it is enabled, on each modal dialog as it shows (as nobody is at the
        /// screen): a timer on the main window's thread, or on the current thread where there is none.
        /// </summary>
        public static void AcceptDialogs()
        {
            List<Form> pressed = new List<Form>();
            MethodInvoker start = delegate
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += delegate
                {
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && f.DialogResult == DialogResult.None && !pressed.Contains(f)).ToArray())
                    {
                        IButtonControl ok = FindOkButton(dialog);
                        if (ok is Control && !((Control)ok).Enabled) continue;
                        pressed.Add(dialog);
                        PressOk(dialog);
                    }
                };
                timer.Start();
            };
            Form mainForm = Application.OpenForms["MainForm"];
            if (mainForm != null) mainForm.Invoke(start);
            else start();
        }

        /// <summary>Clicks the form's OK button (its accept button, or the one that answers OK).</summary>
        public static void PressOk(Form form)
        {
            IButtonControl ok = FindOkButton(form);
            if (ok != null) ok.PerformClick();
            if (form.Visible && form.DialogResult == DialogResult.None) form.DialogResult = DialogResult.OK;
        }

        private static IButtonControl FindOkButton(Form form)
        {
            return form.AcceptButton ?? AllControls(form).OfType<Button>()
                .FirstOrDefault(b => b.DialogResult == DialogResult.OK || b.Text.Replace("&", "").Trim().Equals("OK", StringComparison.OrdinalIgnoreCase));
        }

        public static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in AllControls(c)) yield return child;
            }
        }

        /// <summary>
        /// Runs the job as the host runs effects: a MainForm's message loop runs on an STA thread
        /// while the job runs on a worker thread; the form closes when the job ends.
        /// </summary>
        public static T RunWithMainForm<T>(Func<T> job, bool accept = false)
        {
            T result = default(T);
            Exception error = null;
            RunOnStaThread(() =>
            {
                using (MainForm form = new MainForm(new string[0]))
                {
                    if (accept) form.Shown += delegate { AcceptDialogs(); };
                    form.Shown += delegate
                    {
                        Thread worker = new Thread(() =>
                        {
                            try { result = job(); }
                            catch (Exception ex) { error = ex; }
                            finally { form.BeginInvoke((MethodInvoker)form.Close); }
                        });
                        worker.IsBackground = true;
                        worker.Start();
                    };
                    Application.Run(form);
                }
                return 0;
            });
            if (error != null) throw new TargetInvocationException(error);
            return result;
        }

        /// <summary>Runs the function on the main window's thread where there is one, else on this thread.</summary>
        public static T OnMainThread<T>(Func<T> function)
        {
            Form mainForm = Application.OpenForms["MainForm"];
            if (mainForm != null && mainForm.InvokeRequired) return (T)mainForm.Invoke(function);
            return function();
        }

        /// <summary>Shows a modal window on the main window's thread where there is one, else on an STA thread.</summary>
        public static DialogResult ShowModal(Form dialog)
        {
            Form mainForm = Application.OpenForms["MainForm"];
            if (mainForm != null && mainForm.InvokeRequired)
            {
                return (DialogResult)mainForm.Invoke((Func<DialogResult>)(() => dialog.ShowDialog(mainForm)));
            }
            return RunOnStaThread(() => dialog.ShowDialog());
        }

        /// <summary>Runs the function on an STA thread (as WinForms dialogs and the clipboard need), passing exceptions on.</summary>
        public static T RunOnStaThread<T>(Func<T> function)
        {
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA) return function();
            T result = default(T);
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try { result = function(); }
                catch (Exception ex) { error = ex; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null) throw new TargetInvocationException(error);
            return result;
        }

        /// <summary>Sets a token's public field or property from text.</summary>
        public static void SetMember(object target, string name, string text)
        {
            Type type = target.GetType();
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (field != null)
            {
                field.SetValue(target, ParseValue(field.FieldType, text));
                return;
            }
            PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null || !property.CanWrite) throw new ArgumentException("the token " + type.Name + " has no public member " + name);
            property.SetValue(target, ParseValue(property.PropertyType, text), null);
        }

        public static object ParseValue(Type type, string text)
        {
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(Color)) return ParseColor(text).ToColor();
            if (type == typeof(ColorBgra)) return ParseColor(text);
            if (type == typeof(Point)) { Rectangle r = ParseRectangle(text + ",0,0"); return r.Location; }
            if (type == typeof(string)) return text;
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>#AARRGGBB or #RRGGBB.</summary>
        public static ColorBgra ParseColor(string text)
        {
            string hex = text.TrimStart('#');
            uint value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (hex.Length <= 6) value |= 0xff000000;
            return ColorBgra.FromUInt32(value);
        }

        public static Rectangle ParseRectangle(string text)
        {
            int[] n = text.Split(',').Select(s => int.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
            return new Rectangle(n[0], n[1], n[2], n[3]);
        }

        /// <summary>The part's plug-in info and, for each effect, its properties as the host's UI shows them.</summary>
        public static string DescribePart(Assembly part, string typeName)
        {
            StringBuilder text = new StringBuilder();
            Type[] effects = GetEffectTypes(part);
            IEnumerable<Type> shown = typeName == null ? effects : new[] { FindType(part, typeName, effects) };
            foreach (Type type in shown)
            {
                using (Effect effect = (Effect)Activator.CreateInstance(type))
                using (Surface blank = new Surface(100, 100))
                {
                    // The environment a run without an image gets: a blank source, nothing selected.
                    effect.EnvironmentParameters = new EffectEnvironmentParameters(ColorBgra.Black, ColorBgra.White, 2, null, blank);
                    text.AppendLine(type.FullName + ": \"" + effect.Name + "\"" + (effect.SubMenuName != null ? " in " + effect.SubMenuName : "")
                        + " (" + effect.Category + ", " + effect.EffectFlags + ")");
                    AppendSupportInfo(text, type);
                    AppendProperties(text, effect);
                }
            }
            return text.ToString();
        }

        private static void AppendSupportInfo(StringBuilder text, Type type)
        {
            PluginSupportInfoAttribute attribute = (PluginSupportInfoAttribute)Attribute.GetCustomAttribute(type, typeof(PluginSupportInfoAttribute))
                ?? (PluginSupportInfoAttribute)Attribute.GetCustomAttribute(type.Assembly, typeof(PluginSupportInfoAttribute));
            IPluginSupportInfo info = null;
            if (attribute != null && attribute.PluginSupportInfoProvider != null)
            {
                info = (IPluginSupportInfo)Activator.CreateInstance(attribute.PluginSupportInfoProvider);
            }
            else if (typeof(IPluginSupportInfo).IsAssignableFrom(type))
            {
                info = (IPluginSupportInfo)Activator.CreateInstance(type);
            }
            if (info == null)
            {
                text.AppendLine("  (no plug-in info)");
                return;
            }
            text.AppendLine("  Display name: " + (attribute != null && attribute.DisplayName != null ? attribute.DisplayName : info.DisplayName));
            text.AppendLine("  Author:       " + info.Author);
            text.AppendLine("  Copyright:    " + info.Copyright);
            text.AppendLine("  Version:      " + info.Version);
            text.AppendLine("  Website:      " + info.WebsiteUri);
        }

        private static void AppendProperties(StringBuilder text, Effect effect)
        {
            PropertyBasedEffect propertyBased = effect as PropertyBasedEffect;
            if (propertyBased == null)
            {
                EffectConfigDialog dialog = effect.CreateConfigDialog();
                EffectConfigToken token = dialog == null ? null : dialog.CreateStartToken();
                if (dialog != null) dialog.Dispose();
                if (token == null)
                {
                    text.AppendLine("  (no settings)");
                    return;
                }
                text.AppendLine("  Own dialog " + dialog.GetType().Name + ", token " + token.GetType().Name + ":");
                foreach (FieldInfo field in token.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    text.AppendLine("    " + field.Name + " = " + field.GetValue(token));
                }
                foreach (PropertyInfo property in token.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                    {
                        text.AppendLine("    " + property.Name + " = " + property.GetValue(token, null));
                    }
                }
                return;
            }
            PropertyCollection props = propertyBased.CreatePropertyCollection();
            ControlInfo ui = propertyBased.CreateConfigUI(props);
            PropertyCollection window = propertyBased.CreateWindowProperties();
            text.AppendLine("  Window title: " + window[ControlInfoPropertyNames.WindowTitle].Value);
            foreach (Property property in props)
            {
                PropertyControlInfo control = ui.FindControlForPropertyName(property.Name);
                string displayName = control == null ? property.Name : Convert.ToString(control[ControlInfoPropertyNames.DisplayName].Value);
                text.Append("  " + property.Name + " \"" + displayName + "\" " + (control == null ? "" : control.ControlType.ToString()));
                text.Append(" default " + Format(property.DefaultValue));
                text.AppendLine(Range(property, control));
            }
        }

        private static string Range(Property property, PropertyControlInfo control)
        {
            if (property is Int32Property) return " range " + ((Int32Property)property).MinValue + ".." + ((Int32Property)property).MaxValue;
            if (property is DoubleProperty) return " range " + Format(((DoubleProperty)property).MinValue) + ".." + Format(((DoubleProperty)property).MaxValue);
            if (property is DoubleVectorProperty)
            {
                DoubleVectorProperty v = (DoubleVectorProperty)property;
                return " range " + Format(v.MinValue) + ".." + Format(v.MaxValue);
            }
            StaticListChoiceProperty list = property as StaticListChoiceProperty;
            if (list != null)
            {
                return " choices " + string.Join(" | ", list.ValueChoices.Select(c => control == null ? c.ToString() : c + " \"" + control.GetValueDisplayName(c) + "\""));
            }
            return "";
        }

        private static string Format(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}

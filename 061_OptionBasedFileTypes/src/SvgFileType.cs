/*
 * Loads SVG and gzip-compressed SVGZ files into a Paint.NET document after asking the user for
 * output size, resolution, background, layer mode and a folder in an option dialog. OnLoad parses
 * the XML and derives a default pixel size from the root element's width, height and viewBox. It
 * prefills the options from the current user's registry key, shows the dialog and writes the
 * chosen values back. It then renders through ImSvg into one shared bitmap, which AddLayer turns
 * into document layers, either once at the end or from the renderer's layer callback. While the
 * dialog is open, two change handlers keep canvas size and resolution in step through the _opt
 * fields.
 */
using System;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.IO.Compression;
using PaintDotNet;
using PaintDotNet.Data;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using OptionBased.Dialogs;
using OptionBased.FileTypes;
using OptionControls;
using Microsoft.Win32;
using ControlExtensions;

namespace OptionBasedFileTypes {
    internal class SvgFileType : OptionBasedFileType {
		/// <summary>
		/// FromFile keeps whatever viewport color ImSvg reads from the root element; White and
		/// Transparent replace it.
		/// </summary>
		enum BackgroundEnum {
			FromFile,
			White,
			Transparent			
		};

		/// <summary>
		/// Flat renders everything into one layer; TopLevelElements lets the renderer call AddLayer
		/// so the output is split into several layers.
		/// </summary>
		enum LayersEnum {
			Flat,
			TopLevelElements		
		};


		static private Type ClassType = typeof(SvgFileType);
		enum OptionNames { SvgSizeSettings, SvgViewport, SvgViewboxXY, SvgViewboxWH, UserSizeSettings, Resolution, Canvas, KeepAspectRatio, Output, Background, Layers, Folder, SvgFileInfos, SvgTitle, SvgDescription }
        /// <summary>
        /// The document and bitmap being built by the current OnLoad call; AddLayer reads both, so
        /// they must be set before rendering starts.
        /// </summary>
        Document	pdnDoc;
        Bitmap		pdnBitmap;

		OptionControlList _options;
		int _optCanvasWidth;
		int _optCanvasHeight;
		float _optCanvasDpi;
		/// <summary>
		/// Viewport width and height as parsed from the root element, with -1 meaning the attribute
		/// was absent.
		/// </summary>
		float _svgViewportWidth;
		float _svgViewportHeight;
		string _svgViewportWidthUnit;
		string _svgViewportHeightUnit;
		bool		_svgHasViewBox;
		ImSvg.ImSvgPreserveAspectRatioEnum _svgPreserveAspectRatio;
		RectangleF _svgViewBox;
		/// <summary>
		/// Pixel size the file asks for at _svgDpi, clamped to at least 1; it is the base for the
		/// aspect ratio and for the extra scale used when there is no viewBox.
		/// </summary>
		int _svgCanvasWidth;
		int _svgCanvasHeight;
		float _svgDpi;
		float _svgAspectRatio;
		/// <summary>
		/// Set while Resolution_ValueChanged writes both canvas values, so Canvas_ValueChanged
		/// leaves them as computed instead of re-applying the aspect ratio.
		/// </summary>
		bool _canvasValueChanging;
		/// <summary>
		/// Fallback proportions and resolution, used when the root gives no size or viewBox.
		/// </summary>
		float defaultWidth = 800;
		float defaultHeight = 600;
		float defaultDpi = 90;

		internal SvgFileType()
            : base(ClassType, FileTypeFlags.SupportsLoading, new string[] { ".svg", ".svgz" }) {
		}

		/// <summary>
		/// Converts an SVG length to whole pixels using dpi for absolute units and baseLength for
		/// percentages. A negative length stands for "not given" and yields baseLength instead. For
		/// example, 10cm at 90 dpi gives 10 / 2.54 × 90 ≈ 354.3, which rounds to 354, and 50% of
		/// 800 gives 400. An unknown unit returns 0, which callers clamp to 1.
		/// </summary>
		public int LengthToPixel(float length, string unit, float dpi, float baseLength) {
			if (length < 0) {
				return (int)Math.Round(baseLength);
			}
			switch (unit) {
			case "":
			case "px":
				return (int)Math.Round(length);
			case "%":
				return (int)Math.Round(length * baseLength / 100);
			case "in":
				return (int)Math.Round(length * dpi);
			case "cm":
				return (int)Math.Round(length / 2.54f * dpi);
			case "mm":
				return (int)Math.Round(length / 25.4f * dpi);
			case "pt":
				return (int)Math.Round(length / 72.0f * dpi);
			case "pc":
				return (int)Math.Round(length / 6 * dpi);
			default:
				Ui.Debug("Error: Unknown unit");
				return 0;
			}
		}

		/// <summary>
		/// Parses the input as gzip first and, on any failure, rewinds and parses it as plain XML,
		/// so the stream must be seekable. Whitespace is preserved, and with a null XmlResolver no
		/// external entities or DTDs are fetched.
		/// </summary>
		XmlDocument LoadDocumentFromStream(Stream input, string caption) {
			XmlDocument document = new XmlDocument();
			document.PreserveWhitespace = true;
			document.XmlResolver = null;
			try {
				// leaveOpen is true so that disposing of or abandoning the gzip wrapper does not
				// close the input before the plain-text retry.
				GZipStream gzipDocument = new GZipStream(input, CompressionMode.Decompress, true);
				document.Load(gzipDocument);
			} catch (System.Exception ex1) { // Input is not compressed
				Ui.Debug(ex1.ToString());
				try {
					input.Position = 0;
					document.Load(input);
				} catch (System.Exception ex2) {
					string message = ex2.ToString();
					Ui.Debug("Error: " + message);
					// Only a failure of both attempts reaches the user; the exception is rethrown
					// after the message box, so OnLoad also aborts.
					MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
					throw;
				}
			}
			return document;
		}

		/// <summary>
		/// Counts only direct children of the root that are &lt;g&gt; elements with
		/// inkscape:groupmode="layer"; nested groups are not visited.
		/// </summary>
		static int CountLayers(XmlNode elementNode) {
			int layerCount = 0;
			foreach (XmlNode playerNode in elementNode.ChildNodes) {
				if (playerNode.NodeType != XmlNodeType.Element) {
					continue;
				}
				if (playerNode.Name != "g") {
					continue;
				}
				XmlAttribute groupModeAttribute = (XmlAttribute)playerNode.Attributes["inkscape:groupmode"];
				if (groupModeAttribute == null) {
					continue;
				}
				if (groupModeAttribute.Value != "layer") {
					continue;
				}
				layerCount++;				
			}
			return layerCount;
		}

		/// <summary>
		/// Turns the current contents of the shared bitmap into a new top layer, then clears the
		/// bitmap so the next layer starts from transparent. Opacity is a 0 to 1 fraction mapped to
		/// a byte by truncation, so 0.5 becomes 127.
		/// </summary>
		void AddLayer(string name, float opacity, bool visible) {
			BitmapLayer pdnTopLayer = BitmapLayerFromImage(this.pdnBitmap);
			pdnTopLayer.Name = name;
			pdnTopLayer.Opacity = (byte)(255 * opacity);
			pdnTopLayer.Visible = visible;
			this.pdnDoc.Layers.Add(pdnTopLayer);
			using (Graphics gfx = Graphics.FromImage(this.pdnBitmap)) {
				gfx.Clear(Color.Transparent);
			}
		}

		/// <summary>
		/// Returns the trimmed text of the first direct child element with the given name, or null
		/// when there is none; an empty element yields "" rather than null.
		/// </summary>
		static string XmlGetChildText(XmlNode elementNode, string childName) {
			foreach (XmlNode childNode in elementNode.ChildNodes) {
				if (childNode.NodeType != XmlNodeType.Element) {
					continue;
				}
				if (childNode.Name != childName) {
					continue;
				}
				return childNode.InnerText.Trim();
			}
			return null;
		}

		/// <summary>
		/// Returns null when no control is found; a control that is not a Form also becomes null
		/// through the as cast.
		/// </summary>
		static Form GetMainForm() {
			Process p = Process.GetCurrentProcess();
			IntPtr handle = p.MainWindowHandle;
			// Where the process gives no main window handle (as under Mono), the host's main form
			// is found by its name.
			Control ctl = handle != IntPtr.Zero ? Control.FromHandle(handle) : Application.OpenForms["MainForm"];
			if (ctl != null) {
				return ctl as Form;
			} else {
				Ui.Warning(ClassType, "Failed to get form control from main window handle");
				Ui.Test("No main window");
				return null;
			}
		}

		/// <summary>
		/// Reads the root's size attributes, with "-1" as the default when width or height is
		/// missing, and computes the default canvas at 90 dpi. With no width, height or viewBox,
		/// the canvas is 800 × 600; with width="4in" and no height, it is 360 × 600.
		/// </summary>
		void GetSvgRootValues(XmlNode svgRoot) {
			this._svgViewportWidth = ImSvg.AttributeLengthWithUnit(svgRoot, "width", out this._svgViewportWidthUnit, "-1");
			this._svgViewportHeight = ImSvg.AttributeLengthWithUnit(svgRoot, "height", out this._svgViewportHeightUnit, "-1");
			this._svgHasViewBox = ImSvg.AttributeViewBox(svgRoot, out this._svgViewBox);
			this._svgPreserveAspectRatio = ImSvg.AttributePreserveAspectRatio(svgRoot, ImSvg.ImSvgPreserveAspectRatioEnum.xMidYMid);
			float viewProportionWidth = this._svgHasViewBox ? this._svgViewBox.Width : defaultWidth;
			float viewProportionHeight = this._svgHasViewBox ? this._svgViewBox.Height : defaultHeight;
			this._svgDpi = defaultDpi;
			this._svgCanvasWidth  = LengthToPixel(this._svgViewportWidth,  this._svgViewportWidthUnit,  this._svgDpi, viewProportionWidth);
			this._svgCanvasHeight = LengthToPixel(this._svgViewportHeight, this._svgViewportHeightUnit, this._svgDpi, viewProportionHeight);
            if (this._svgCanvasWidth < 1) {
                this._svgCanvasWidth = 1;
            }
            if (this._svgCanvasHeight < 1) {
                this._svgCanvasHeight = 1;
            }
            // Ratio taken from the clamped pixel sizes, so it is never a division by zero.
            this._svgAspectRatio = (float)this._svgCanvasWidth / (float)this._svgCanvasHeight;
		}

        /// <summary>
        /// Runs the whole load: parse, build and prefill the options, show the dialog, store the
        /// settings, then render. Cancelling throws OperationCanceledException without a message
        /// box; any other failure is shown to the user and rethrown. It returns null only if the
        /// chosen canvas size is not positive.
        /// </summary>
        protected override Document OnLoad(Stream input) {
			string	title;
			string desc;
 			string registryPath;
            Ui.Debug("OnLoad SVG");
			XmlDocument xmldoc = LoadDocumentFromStream(input, "Load SVG");
            try {
				XmlNode svgRoot = xmldoc.DocumentElement;
				if (svgRoot.Name != "svg") {
					throw new System.Exception("Root element of the XML file must be <svg>!");
				}
				int layerCount = CountLayers(svgRoot);
				Ui.Test("Number of top-level layers: " + layerCount);
				this.GetSvgRootValues(svgRoot);
				// The dialog starts from the file's own size and resolution; the change handlers
				// update these fields as the user edits.
				this._optCanvasWidth  = this._svgCanvasWidth;
				this._optCanvasHeight = this._svgCanvasHeight;
				this._optCanvasDpi = this._svgDpi;

				BackgroundEnum backgroundDefaultValue = BackgroundEnum.White;
                LayersEnum layersDefaultValue = LayersEnum.Flat;
				string folderDefaultValue = "";

				// Settings are stored per file-type class under the current user's hive.
				registryPath = "Software\\Paint.NET\\OptionBasedFileTypes\\" + ClassType.Name;

				// Viewport and viewBox entries are display-only and are marked not available when
				// the file lacks them. Resolution is limited to 1 to 3000 dpi and each canvas side
				// to 1 to 32767 px.
				_options = new OptionControlList {
					new OptionVoid(OptionNames.SvgSizeSettings, this.Context),
					new OptionDoubleVectorViewBox(OptionNames.SvgViewport, this.Context, this._svgViewportWidth, this._svgViewportHeight) {
						UnitX = this._svgViewportWidthUnit,
						UnitY = this._svgViewportHeightUnit,
						NotAvailableX = (this._svgViewportWidth < 0),
						NotAvailableY = (this._svgViewportHeight < 0)
					},
					new OptionDoubleVectorViewBox(OptionNames.SvgViewboxXY, this.Context, this._svgViewBox.Left, this._svgViewBox.Top) {
						NotAvailable = (!this._svgHasViewBox)
					},
					new OptionDoubleVectorViewBox(OptionNames.SvgViewboxWH, this.Context, this._svgViewBox.Width, this._svgViewBox.Height) {
					  	NotAvailable = (!this._svgHasViewBox)
					},
					new OptionVoid(OptionNames.UserSizeSettings, this.Context),
					new OptionDoubleEditBox(OptionNames.Resolution, this.Context, this._optCanvasDpi, 1, 3000) {
						Unit = "dpi"
					},
					new OptionInt32VectorEditBox(OptionNames.Canvas, this.Context, this._optCanvasWidth, 1, 32767, this._optCanvasHeight, 1, 32767) {
						Unit = "px"
					},
					new OptionBooleanCheckBox(OptionNames.KeepAspectRatio, this.Context, true),
					new OptionEnumDropDown<BackgroundEnum>(OptionNames.Background, this.Context, backgroundDefaultValue),
					new OptionEnumDropDown<LayersEnum>(OptionNames.Layers, this.Context, layersDefaultValue),
					new OptionFileFolderSelector(OptionNames.Folder, this.Context, folderDefaultValue) { Cue = this.Context.GetTranslatedText(Enum.GetName(typeof(OptionNames), OptionNames.Folder) + ".Cue") }
				};
                OptionControlList options = _options;

				// Collect file info
				desc = XmlGetChildText(svgRoot, "desc");
				title = XmlGetChildText(svgRoot, "title");
				if (title != null || desc != null) {
					options.Add(new OptionVoid(OptionNames.SvgFileInfos, this.Context));
					if (title != null) {
						options.Add(new OptionStringViewBox(OptionNames.SvgTitle, this.Context, title));
					}
					if (desc != null) {
						options.Add(new OptionStringViewBox(OptionNames.SvgDescription, this.Context, desc));
					}
				}
				
				// The handlers are attached after the list is complete because Find looks the
				// controls up by their enum names.
				options.Find(OptionNames.Canvas.ToString()).PreValueChanged += new OptionValueEventHandler(Canvas_ValueChanged);
				options.Find(OptionNames.Resolution.ToString()).PreValueChanged += new OptionValueEventHandler(Resolution_ValueChanged);

				// Stored values replace the hard-coded defaults; a missing key leaves them
				// unchanged, and a missing value falls back to the default passed to GetValue.
				RegistryKey reg = Registry.CurrentUser.OpenSubKey(registryPath);
				if (reg != null) {
					this._optCanvasDpi = float.Parse(Convert.ToString(reg.GetValue("DPI", this._optCanvasDpi)));
		            backgroundDefaultValue = (BackgroundEnum)Enum.Parse(typeof(BackgroundEnum), Convert.ToString(reg.GetValue("Background", backgroundDefaultValue)));
                    layersDefaultValue = (LayersEnum)Enum.Parse(typeof(LayersEnum), Convert.ToString(reg.GetValue("Layers", layersDefaultValue)));
		            folderDefaultValue = (string)reg.GetValue("Folder", folderDefaultValue);
		            reg.Close();
		        }
                ((OptionDoubleEditBox)options.Find(OptionNames.Resolution.ToString())).Value = this._optCanvasDpi;
                ((OptionEnumDropDown<BackgroundEnum>)options.Find(OptionNames.Background.ToString())).Value = backgroundDefaultValue;
                ((OptionEnumDropDown<LayersEnum>)options.Find(OptionNames.Layers.ToString())).Value = layersDefaultValue;
                ((OptionFileFolderSelector)options.Find(OptionNames.Folder.ToString())).Value = folderDefaultValue;
				
				// Filled by the dialog with the chosen values, which are read back by option name
				// after it closes.
				OptionDictionary optItems = new OptionDictionary();
				
				DialogResult dr = DialogResult.None;
				Form mainForm = GetMainForm();
				// The dialog runs through Invoke on the main form's thread, or on this thread where
				// there is no main form; dr is filled in before Invoke returns.
				MethodInvoker showDialog = delegate {
					OptionBasedDialog optDlg = new OptionBasedDialog("LoadDialog", options, optItems, this.Context);
					dr = optDlg.ShowDialog(mainForm);
				};
				if (mainForm != null) mainForm.Invoke(showDialog); else showDialog();
               	
				// Any result other than OK, including closing the dialog, ends the load as
				// cancelled.
				if (dr != DialogResult.OK) {
                    throw new OperationCanceledException("Canceled by user");
                }
				
				// The final values come from the dialog's items, not from the _opt fields kept by
				// the handlers.
				this._optCanvasWidth = OptionTypeVectorEditBox<int>.GetItemValueX(OptionNames.Canvas, optItems);
				this._optCanvasHeight = OptionTypeVectorEditBox<int>.GetItemValueY(OptionNames.Canvas, optItems);
                this._optCanvasDpi = (float)OptionTypeEditBox<double>.GetItemValue(OptionNames.Resolution, optItems);
                backgroundDefaultValue = OptionEnumDropDown<BackgroundEnum>.GetItemValue(OptionNames.Background, optItems);
                layersDefaultValue = OptionEnumDropDown<LayersEnum>.GetItemValue(OptionNames.Layers, optItems);
                folderDefaultValue = OptionFileFolderSelector.GetItemValue(OptionNames.Folder, optItems);
                
                // CreateSubKey opens the key or creates it; on failure the settings are not saved,
                // but the load continues.
                RegistryKey key = Registry.CurrentUser.CreateSubKey(registryPath);
                if (key == null) {
                	Ui.Debug("Error: Could not save settings to registry");
                } else {
            	    key.SetValue("DPI", this._optCanvasDpi);
        	        key.SetValue("Background", backgroundDefaultValue);
                    key.SetValue("Layers", layersDefaultValue);
                    key.SetValue("Folder", folderDefaultValue);
                    key.Close();
                }
                // The renderer gets the chosen resolution and canvas size, and with a viewBox it
                // does the scaling to the canvas itself.
                ImSvg svg = new ImSvg(xmldoc, this._optCanvasDpi, this._optCanvasWidth, this._optCanvasHeight);
                // In layered mode the renderer calls AddLayer for each layer it produces;
                // otherwise only the final AddLayer at the end creates a layer.
                if (layersDefaultValue != LayersEnum.Flat) {
					svg._layerHandler = new ImSvg.LayerHandler(this.AddLayer);
				}
					
				svg.CurrentFolder = folderDefaultValue;

				if ((this._optCanvasWidth > 0) && (this._optCanvasHeight > 0)) {
                    pdnDoc = new Document(this._optCanvasWidth, this._optCanvasHeight);
					pdnDoc.DpuUnit = MeasurementUnit.Inch;
					pdnDoc.DpuX = this._optCanvasDpi;
					pdnDoc.DpuY = this._optCanvasDpi;

					// One bitmap collects all drawing; AddLayer snapshots and clears it, so each
					// layer holds only what was drawn since the previous one.
					this.pdnBitmap = new Bitmap(this._optCanvasWidth, this._optCanvasHeight);
					Graphics pdnGraphics = System.Drawing.Graphics.FromImage(this.pdnBitmap);
					pdnGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
					pdnGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
					pdnGraphics.ResetTransform();
					// Shifts all drawing half a pixel up and left, so that coordinates fall on
					// pixel centers.
					pdnGraphics.TranslateTransform(-0.5f, -0.5f);
					
					Color viewportColor = ImSvg.AttributeViewportColorInherit(svgRoot, null);
					switch (backgroundDefaultValue) {
						case BackgroundEnum.White:
							viewportColor = Color.White;
							break;
						case BackgroundEnum.Transparent:
							viewportColor = Color.Transparent;
							break;
					}
					// A fully transparent color skips the fill, so no "Viewport" layer is made
					// either.
					if (viewportColor.A != 0) {
						pdnGraphics.FillRectangle(new SolidBrush(viewportColor), new RectangleF(0, 0, this._optCanvasWidth, this._optCanvasHeight));
	                    if (layersDefaultValue != LayersEnum.Flat) {
							AddLayer("Viewport", 1.0f, true);
						}
					}
					// Rendering is skipped when a viewBox has zero or negative width or height;
					// the document is still returned with the background only.
					if (!this._svgHasViewBox || ((this._svgViewBox.Width > 0) && (this._svgViewBox.Height > 0))) {
						if (!this._svgHasViewBox) {
							// no viewBox given, so no scaling will be handled by svgknit method TopLevelSvg.Draw
							// it is expected that we scale all lengths be resolution ratio
							float additionalScaleX = (float)this._optCanvasWidth/this._svgCanvasWidth;
							float additionalScaleY = (float)this._optCanvasHeight/this._svgCanvasHeight;
							Ui.Test("Additional scale of user coords: " + additionalScaleX + " " + additionalScaleY);
							pdnGraphics.ScaleTransform(additionalScaleX, additionalScaleY);
						}
						Ui.Debug("Render SVG");
                        svg.Draw(pdnGraphics);
                    }
					if (layersDefaultValue == LayersEnum.Flat) {
						AddLayer("SVG", 1.0f, true);
					}
                    return pdnDoc;
                }
                return null;
            }
            catch (OperationCanceledException) {
                throw;
            }
            catch (System.Exception ex) {
                string msg = ex.ToString();
                Ui.Debug(msg);
                MessageBox.Show(msg, "Execute SVG", MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw;
            }
        }

		/// <summary>
		/// With "keep aspect ratio" on, whichever side differs from the last recorded size drives
		/// the other through _svgAspectRatio, clamped to that side's range. For an 800 × 600 file,
		/// a width of 400 gives (int)(400 / 1.333 + 0.05) = 300. The + 0.05 lets results just below
		/// a whole number round up instead of being truncated.
		/// </summary>
		void Canvas_ValueChanged(object sender, OptionValueEventArgs e) {
			if (_canvasValueChanging) {
				return;
			}
			OptionInt32VectorEditBox optCanvasSize = (OptionInt32VectorEditBox)sender;
			bool optKeepAspectRatio = (bool)((OptionBooleanCheckBox)this._options.Find(OptionNames.KeepAspectRatio.ToString())).Value;
            Ui.Test("Canvas_ValueChanged " + optCanvasSize.ValueX + " x " + optCanvasSize.ValueY);
			if (optKeepAspectRatio) {
	            if (optCanvasSize.ValueX != this._optCanvasWidth) {
	                Ui.Test("x changed");
	                int newY = (int)((float)optCanvasSize.ValueX/this._svgAspectRatio + 0.05f);
	                if (newY > optCanvasSize.MaxValueY) {
	                    newY = optCanvasSize.MaxValueY;
	                }
	                if (newY < optCanvasSize.MinValueY) {
	                    newY = optCanvasSize.MinValueY;
	                }
	                optCanvasSize.ValueY = newY;
	            } else if (optCanvasSize.ValueY != this._optCanvasHeight) {
	                Ui.Test("y changed");
	                int newX = (int)((float)optCanvasSize.ValueY*this._svgAspectRatio + 0.05f);
	                if (newX > optCanvasSize.MaxValueX) {
	                    newX = optCanvasSize.MaxValueX;
	                }
	                if (newX < optCanvasSize.MinValueX) {
	                    newX = optCanvasSize.MinValueX;
	                }
	                optCanvasSize.ValueX = newX;
	            }
        	}
			// Records the resulting size, so the next change is compared against it to tell which
			// side the user edited.
			this._optCanvasWidth = optCanvasSize.ValueX;
	        this._optCanvasHeight = optCanvasSize.ValueY;
		}

        /// <summary>
        /// A new resolution recomputes the canvas from the file's viewport lengths, the same way as
        /// GetSvgRootValues. For example, width="2in" at 150 dpi gives 300 px. Pixel and percentage
        /// sizes do not change with dpi.
        /// </summary>
        void Resolution_ValueChanged(object sender, OptionValueEventArgs e) {
        	OptionDoubleEditBox dpi = (OptionDoubleEditBox)sender;
            this._optCanvasDpi = (float)dpi.Value;
            Ui.Test("Resolution_ValueChanged to " + (int)this._optCanvasDpi + "dpi");
            float viewProportionWidth = this._svgHasViewBox ? this._svgViewBox.Width : defaultWidth;
            float viewProportionHeight = this._svgHasViewBox ? this._svgViewBox.Height : defaultHeight;
            this._optCanvasWidth = LengthToPixel(this._svgViewportWidth, this._svgViewportWidthUnit, this._optCanvasDpi, viewProportionWidth);
            this._optCanvasHeight = LengthToPixel(this._svgViewportHeight, this._svgViewportHeightUnit, this._optCanvasDpi, viewProportionHeight);
            if (this._optCanvasWidth < 1) {
                this._optCanvasWidth = 1;
            }
            if (this._optCanvasHeight < 1) {
                this._optCanvasHeight = 1;
            }
            Ui.Test("  => Canvas " + this._optCanvasWidth + " x " + this._optCanvasHeight);
            OptionInt32VectorEditBox optCanvasSize = (OptionInt32VectorEditBox)this._options.Find(OptionNames.Canvas.ToString());
            // The guard keeps Canvas_ValueChanged from adjusting the other side while both values
            // are written one after the other.
            _canvasValueChanging = true;
            optCanvasSize.ValueX = this._optCanvasWidth;
            optCanvasSize.ValueY = this._optCanvasHeight;
            _canvasValueChanging = false;
        }
	}
}

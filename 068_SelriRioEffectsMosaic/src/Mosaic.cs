/*
 * Builds a mosaic effect in which the selection is split into a grid of tiles whose vertices are
 * randomly jittered, and the output is copied from a precomputed buffer surface. The configuration
 * properties set tile size, colour choice, jitter, adhesive thickness and antialiasing.
 * OnSetRenderInfo caches these settings under a lock, flags the ones that changed, and calls
 * GenerateSurface when any changed. OnRender only copies regions of buffer_surface into
 * dst_surface, so the buffer has to be built in OnSetRenderInfo before rendering.
 * ComputeMosaicPoints fills the vertex grid, and ComputeMosaicLinesGraphicsPath turns that grid
 * into row and column polylines held in lines.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using PaintDotNet.Rendering;
using System.Reflection;

namespace SelriRio.Effects.Mosaic
{
	public sealed class PluginSupportInfo : IPluginSupportInfo
	{
		public string Author {
			get { return "Jane Doe"; }
		}

		public string Copyright {
			get { return ((AssemblyCopyrightAttribute)typeof(PluginSupportInfo).Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright; }
		}

		public string DisplayName {
			get { return ((AssemblyProductAttribute)typeof(PluginSupportInfo).Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product; }
		}

		/// <summary>
		/// Also appended to the dialog title by OnCustomizeConfigUIWindowProperties.
		/// </summary>
		public System.Version Version {
			get { return typeof(PluginSupportInfo).Assembly.GetName().Version; }
		}

		public Uri WebsiteUri {
			get { return new Uri("http://www.plugin-vendor.example/"); }
		}
	}

	[PluginSupportInfo(typeof(PluginSupportInfo))]
	public sealed partial class Mosaic : PropertyBasedEffect
	{
		public static string StaticName
		{
			get
			{
				return "Mosaic";
			}
		}

		public static Bitmap StaticIcon
		{
			get
			{
				Bitmap bitmap = null;
				try
				{
					// Loads the embedded resource scoped to Mosaic's namespace; if loading throws,
					// the message is shown in a message box and the getter returns null, so the
					// constructor still receives a value.
					bitmap = new Bitmap(typeof(Mosaic), "Mosaic.Icon.png");
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
				return bitmap;
			}
		}

		public static string StaticSubMenuName
		{
			get
			{
				return SubmenuNames.Artistic;
			}
		}

		/// <summary>
		/// Keys that tie each property created in OnCreatePropertyCollection to its UI control and
		/// to its read-back in OnSetRenderInfo.
		/// </summary>
		private enum PropertyNames
		{
			TesseraeWidth,
			TesseraeHeight,
			Irregularity,
			AdhesiveThickness,
			ColourAlgorithm,
			AntiAlias
		}

		private enum TesseraeColour
		{
			Centre,
			Average
		}

		/// <summary>
		/// Cached copies of the last token values; OnSetRenderInfo compares the token against these
		/// to detect changes.
		/// </summary>
		private int tesserae_width;
		private int tesserae_height;
		private TesseraeColour tesserae_colour;
		private float irregularity;
		private int adhesive_thickness;
		private bool antialias;

		/// <summary>
		/// These start true so the first OnSetRenderInfo with a token always calls GenerateSurface,
		/// even when every token value equals a field's default.
		/// </summary>
		private bool tesserae_width_changed = true;
		private bool tesserae_height_changed = true;
		private bool tesserae_colour_changed = true;
		private bool irregularity_changed = true;
		private bool adhesive_thickness_changed = true;
		private bool antialias_changed = true;

		/// <summary>
		/// Serializes the compare-and-regenerate step in OnSetRenderInfo.
		/// </summary>
		private object the_lock = new object();

		/// <summary>
		/// points is the jittered vertex grid from ComputeMosaicPoints; lines is the path built
		/// from that grid.
		/// </summary>
		private Point[,] points;
		private Color[,] colours;
		private GraphicsPath lines;

		private RenderArgs buffer_render_args = null;
		private Surface buffer_surface = null;

		private Surface src_surface = null;
		private Surface dst_surface = null;

		public Mosaic()
			: base(Mosaic.StaticName, Mosaic.StaticIcon, Mosaic.StaticSubMenuName, EffectFlags.Configurable)
		{
		}

		protected override PropertyCollection OnCreatePropertyCollection()
		{
			List<Property> props = new List<Property>();

			//setup a list of properties for the effect configuration dialog

			props.Add(new Int32Property(Mosaic.PropertyNames.TesseraeWidth, 50, 2, 100));
			// Width and height range from 2 to 100 px with a default of 50; irregularity ranges
			// from 0 to 50 percent with a default of 25; adhesive thickness ranges from 0 to 50 px
			// with a default of 0.
			props.Add(new Int32Property(Mosaic.PropertyNames.TesseraeHeight, 50, 2, 100));
			props.Add(StaticListChoiceProperty.CreateForEnum<TesseraeColour>(Mosaic.PropertyNames.ColourAlgorithm, TesseraeColour.Centre, false));
			props.Add(new Int32Property(Mosaic.PropertyNames.Irregularity, 25, 0, 50));
			props.Add(new Int32Property(Mosaic.PropertyNames.AdhesiveThickness, 0, 0, 50));
			props.Add(new BooleanProperty(Mosaic.PropertyNames.AntiAlias, false));

			return new PropertyCollection(props);
		}

		protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
		{
			//customises titles, labels etc for each property in the effect configuration dialog

			ControlInfo config_ui = CreateDefaultConfigUI(props);
			config_ui.SetPropertyControlValue(Mosaic.PropertyNames.TesseraeWidth, ControlInfoPropertyNames.DisplayName, "Tesserae Width (px)");
			config_ui.SetPropertyControlValue(Mosaic.PropertyNames.TesseraeHeight, ControlInfoPropertyNames.DisplayName, "Tesserae Height (px)");
			config_ui.SetPropertyControlValue(Mosaic.PropertyNames.ColourAlgorithm, ControlInfoPropertyNames.DisplayName, "Tesserae Colour");
			config_ui.SetPropertyControlValue(Mosaic.PropertyNames.Irregularity, ControlInfoPropertyNames.DisplayName, "Irregularity (% of tesserae side length)");
			config_ui.SetPropertyControlValue(Mosaic.PropertyNames.AdhesiveThickness, ControlInfoPropertyNames.DisplayName, "Adhesive Thickness (px)");
			config_ui.SetPropertyControlValue(Mosaic.PropertyNames.AntiAlias, ControlInfoPropertyNames.DisplayName, "Antialias");

			PropertyControlInfo colour_control = config_ui.FindControlForPropertyName(Mosaic.PropertyNames.ColourAlgorithm);
			colour_control.SetValueDisplayName(Mosaic.TesseraeColour.Centre, "Centre Colour");
			colour_control.SetValueDisplayName(Mosaic.TesseraeColour.Average, "Average Colour");

			return config_ui;
		}

		protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
		{
			//adds version text to dialog title after effect name
			Property title_prop = props[ControlInfoPropertyNames.WindowTitle];
			// Appends " v" and the assembly version to the title before the base class applies the
			// window properties.
			title_prop.Value += " v" + (new PluginSupportInfo()).Version;
			base.OnCustomizeConfigUIWindowProperties(props);
		}

		protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken token, RenderArgs dstArgs, RenderArgs srcArgs)
		{
			if (token != null)
			{
				bool generate = false;
				lock (the_lock)
				{
					//if any dialog properties have changed, set local variables to new values and regenerate the surface when all have been processed
					if (tesserae_width != token.GetProperty<Int32Property>(Mosaic.PropertyNames.TesseraeWidth).Value)
					{
						tesserae_width = token.GetProperty<Int32Property>(Mosaic.PropertyNames.TesseraeWidth).Value;
						tesserae_width_changed = true;
					}

					if (tesserae_height != token.GetProperty<Int32Property>(Mosaic.PropertyNames.TesseraeHeight).Value)
					{
						tesserae_height = token.GetProperty<Int32Property>(Mosaic.PropertyNames.TesseraeHeight).Value;
						tesserae_height_changed = true;
					}

					if (tesserae_colour != (TesseraeColour)token.GetProperty<StaticListChoiceProperty>(Mosaic.PropertyNames.ColourAlgorithm).Value)
					{
						tesserae_colour = (TesseraeColour)token.GetProperty<StaticListChoiceProperty>(Mosaic.PropertyNames.ColourAlgorithm).Value;
						tesserae_colour_changed = true;
					}
					if (irregularity != token.GetProperty<Int32Property>(Mosaic.PropertyNames.Irregularity).Value)
					{
						// The int percentage is stored in a float field so ComputeMosaicPoints can
						// scale it by 100.0f.
						irregularity = token.GetProperty<Int32Property>(Mosaic.PropertyNames.Irregularity).Value;
						irregularity_changed = true;
					}
					if (adhesive_thickness != token.GetProperty<Int32Property>(Mosaic.PropertyNames.AdhesiveThickness).Value)
					{
						adhesive_thickness = token.GetProperty<Int32Property>(Mosaic.PropertyNames.AdhesiveThickness).Value;
						adhesive_thickness_changed = true;
					}
					if (antialias != token.GetProperty<BooleanProperty>(Mosaic.PropertyNames.AntiAlias).Value)
					{
						antialias = token.GetProperty<BooleanProperty>(Mosaic.PropertyNames.AntiAlias).Value;
						antialias_changed = true;
					}

					// A single changed setting is enough to trigger a full regeneration, and
					// GenerateSurface runs inside the lock so concurrent calls cannot interleave
					// with the field updates.
					generate = tesserae_width_changed || tesserae_height_changed || tesserae_colour_changed || adhesive_thickness_changed || irregularity_changed || antialias_changed;
					if (generate)
						GenerateSurface();
				}
			}

			// Runs even when token is null, in which case nothing is regenerated.
			base.OnSetRenderInfo(token, dstArgs, srcArgs);
		}

		protected override void OnRender(Rectangle[] rois, int startIndex, int length)
		{
			// No per-pixel work happens here; the requested rectangles are copied from the buffer
			// built during OnSetRenderInfo.
			dst_surface.CopySurface(buffer_surface, rois, startIndex, length);
		}

		private void ComputeMosaicPoints(Rectangle selection_bounds)
		{
			// The Random is unseeded, so each regeneration gives a different jitter.
			Random rand = new Random();

			int tw = tesserae_width;
			int th = tesserae_height;
			int hw = tw / 2;
			int hh = th / 2;
			// Tile counts round to the nearest whole number: a width of 230 with tw 50 gives 4.6,
			// which becomes 5.
			int horiz = (int)Math.Round((float)selection_bounds.Width / tw);
			int vert = (int)Math.Round((float)selection_bounds.Height / th);

			// The two extra columns and rows place one ring of vertices a tile beyond each edge of
			// the selection.
			points = new Point[horiz + 2, vert + 2];

			int ir_x = (int)((irregularity / 100.0f) * tw);
			int ir_y = (int)((irregularity / 100.0f) * th);
			// Centres the grid on the selection: the leftover 230 % 50 = 30 is halved to 15.
			int odd_x = (selection_bounds.Width % tw) / 2;
			int odd_y = (selection_bounds.Height % th) / 2;

			int x_min = points.GetLowerBound(0);
			int x_max = points.GetUpperBound(0);
			int y_min = points.GetLowerBound(1);
			int y_max = points.GetUpperBound(1);
			int left = selection_bounds.Left;
			int top = selection_bounds.Top;

			//move row iteration to outer loop for better cache performance
			for (int j = y_min; j <= y_max; ++j)
			{
				for (int i = x_min; i <= x_max; ++i)
				{
					// With tw 50, hw 25 and odd_x 15, i=0 gives left-10, i=1 gives left+40, and
					// i=6 (x_max when horiz is 5) gives left+290.
					int x = ((i - 1) * tw) + hw + left + odd_x;
					int y = ((j - 1) * th) + hh + top + odd_y;

					// Next's upper bound is exclusive, so with irregularity 25 and tw 50 (ir_x
					// 12), x lands in x-12 to x+11; with irregularity 0, Next(x, x) returns x
					// exactly.
					points[i, j] = new Point(rand.Next(x - ir_x, x + ir_x), rand.Next(y - ir_y, y + ir_y));
				}
			}
		}

		private void DisposeLinesGraphicsPath()
		{
			try
			{
				// Setting the field to null makes repeated calls no-ops, and any exception from
				// Dispose is swallowed.
				if (lines != null)
				{
					lines.Dispose();
					lines = null;
				}
			}
			catch
			{
			}
		}

		private void DisposeBufferRenderArgs()
		{
			try
			{
				if (buffer_render_args != null)
				{
					buffer_render_args.Dispose();
					buffer_render_args = null;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// The finalizer releases the path and the buffer render args if they are still held.
		/// </summary>
		~Mosaic()
		{
			DisposeLinesGraphicsPath();
			DisposeBufferRenderArgs();
		}

		private void ComputeMosaicLinesGraphicsPath()
		{
			// Disposes any previous path before building a new one on each regeneration.
			DisposeLinesGraphicsPath();

			lines = new GraphicsPath();

			int x_min = points.GetLowerBound(0);
			int y_min = points.GetLowerBound(1);
			int x_max = points.GetUpperBound(0);
			int y_max = points.GetUpperBound(1);

			for (int j = y_min; j <= y_max; ++j)
			{
				// The array is indexed by i directly, which relies on the grid's zero lower bound.
				Point[] f = new Point[x_max + 1];
				for (int i = x_min; i <= x_max; ++i)
					f[i] = points[i, j];
				lines.AddLines(f);
				// StartFigure ends the current figure so the next row's polyline is not joined to
				// this row's last point.
				lines.StartFigure();
			}

			// This second pass adds each column as a vertical polyline; together with the rows,
			// these outline a quadrilateral for every tile.
			for (int i = x_min; i <= x_max; ++i)
			{
				Point[] f = new Point[y_max + 1];
				for (int j = y_min; j <= y_max; ++j)
					f[j] = points[i, j];
				lines.AddLines(f);
				lines.StartFigure();
			}
		}
	}
}

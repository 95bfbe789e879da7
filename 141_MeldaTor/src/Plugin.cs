/*
 * Registers a configurable effect under the Render submenu, taking its about-box details from
 * assembly attributes. The dialog from CreateConfigDialog yields a token whose Save flag
 * OnSetRenderInfo reads before each render. When Save is set, a bitmap from the temp folder is
 * painted onto the destination surface. Render itself writes nothing.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MeldaTor
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        /// <summary>
        /// Each attribute-based property takes the first matching assembly attribute, so indexing
        /// [0] throws if the attribute is absent.
        /// </summary>
        public string Author
        { get { return ((System.Reflection.AssemblyCompanyAttribute)GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false)[0]).Company; } }
        public string Copyright
        { get { return ((System.Reflection.AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false)[0]).Copyright; } }
        public string DisplayName
        { get { return ((System.Reflection.AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false)[0]).Product; } }
        public Version Version
        { get { return GetType().Assembly.GetName().Version; } }
        public Uri WebsiteUri
        { get { return new Uri("http://www.plugin-maker.example"); } }
    }

	[PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "TR's Fuego")]
	public class EffectPlugin : Effect
    {
		#region Methods

        public static string StaticName
        {
            get { return "TR's Fuego"; }
        }

        public static Bitmap StaticImage
        {
            get { return Properties.Resources.Icon; }
        }

        public static string StaticSubMenuName
        {
            get { return SubmenuNames.Render; }
        }

        /// <summary>
        /// EffectFlags.Configurable makes the host open the dialog from CreateConfigDialog before
        /// running the effect.
        /// </summary>
        public EffectPlugin()
            : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {

        }

        public override EffectConfigDialog CreateConfigDialog()
        {
			return new EffectPluginConfigDialog();
        }

		private bool dosave;
		
		/// <summary>
		/// The base call runs before the drawing, and the Save flag is kept in a field.
		/// </summary>
		protected override void OnSetRenderInfo(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs)
		{
            EffectPluginConfigToken currentParameters = (EffectPluginConfigToken)parameters;
            Rectangle selection = EnvironmentParameters.GetSelection(srcArgs.Bounds).GetBoundsInt();
			Size selectionsize = selection.Size;
			this.dosave = currentParameters.Save;
			base.OnSetRenderInfo(parameters, dstArgs, srcArgs);
			if (dosave)
			{
				// GetTempPath ends with a separator, so plain concatenation forms a valid path;
				// the Bitmap constructor throws if the file is missing or unreadable.
				var path = System.IO.Path.GetTempPath() + "TRFUEGO.bmp";
				Bitmap img = new Bitmap(path);
				System.Drawing.Graphics g = new RenderArgs(dstArgs.Surface).Graphics;
				// Clearing first leaves any area the image does not cover transparent rather than
				// keeping earlier pixels.
				g.Clear(Color.Transparent);
				g.DrawImage(img, 0, 0);
				g.Dispose();
				img.Dispose();
			}
		}
		
		/// <summary>
		/// Empty, so the regions of interest receive nothing beyond what OnSetRenderInfo drew.
		/// </summary>
		public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
		{}

		protected override void OnDispose(bool disposing)
		{}

		#endregion
	}
}

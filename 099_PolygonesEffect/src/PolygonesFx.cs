/*
 * Paint.NET render effect that copies the source image and then draws a regular polygon or star
 * outline with GDI+ over it. The figure is centred on the bounding box of the current selection
 * and sized from it. OnCreatePropertyCollection and OnCreateConfigUI build the dialog.
 * OnSetRenderInfo copies the chosen settings into fields. OnRender then calls RenderRI once per
 * rectangle of interest, and each call recomputes the whole figure and draws only the part that
 * falls inside its rectangle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Collections.Generic;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using Polygones;

namespace PolygonesEffect
{
	public sealed class PolygonesFx : PropertyBasedEffect
	{
		/// <summary>
		/// English name of the UI culture; OnCreateConfigUI uses French labels only when this
		/// equals exactly "French", otherwise English ones.
		/// </summary>
		public static string CICC  = CultureInfo.CurrentUICulture.EnglishName;

		public enum PropertyNames {
			Quantity, Rotation, Stars,
			ColorX, Transp,
			BWidth, Zoom, Clamp, EndCaps, AntiA
		}
		/// <summary>
		/// The declaration order gives None=0, Round=1, Triangle=2, Square=3, which are the integer
		/// cases RenderRI switches on after casting the chosen value.
		/// </summary>
		public enum CapsList {None,Round,Triangle,Square}

		public static Bitmap  StaticImage {get {return global::Polygones.Resource.Polygones;}}
		public static string  StaticName {get {return "Polygones";}}
		public static string  StaticSubMenuName {get {return SubmenuNames.Render;}}

		public PolygonesFx() : base(StaticName,StaticImage,StaticSubMenuName,EffectFlags.Configurable) {}

		protected override PropertyCollection OnCreatePropertyCollection() {
			// The canvas brush width and the primary colour's alpha become defaults, so both are
			// first held within the 1..500 and 0..255 ranges their properties declare.
			int BrushW = (int)EnvironmentParameters.BrushWidth; if(BrushW>500) BrushW=500;if(BrushW<1)BrushW=1;
			int Alpha  = (int)EnvironmentParameters.PrimaryColor.A;
			   if(Alpha>255)Alpha=255;if(Alpha<0)Alpha=0;

			List<Property> props = new List<Property>();
			props.Add(new Int32Property(	PropertyNames.Quantity, 5, 3, 1000 ));
			props.Add(new DoubleProperty(	PropertyNames.Rotation, 90, -180, +180 ));
			props.Add(new DoubleProperty(	PropertyNames.Zoom, 100, 0.01, 1000 ));
			props.Add(new Int32Property(	PropertyNames.Stars, 1, 1, 1000 ));
			props.Add(new Int32Property(	PropertyNames.ColorX, 0, 0, 400 ));
			props.Add(new Int32Property(	PropertyNames.Transp, Alpha, 0, 255 ));
			props.Add(new Int32Property(	PropertyNames.BWidth, BrushW, 1, 500 ));
			props.Add(new BooleanProperty(	PropertyNames.Clamp, false ));
			// The list is built from CapsList, with Round selected by default.
			props.Add(StaticListChoiceProperty.CreateForEnum<CapsList>(PropertyNames.EndCaps, CapsList.Round, false));
			props.Add(new BooleanProperty(	PropertyNames.AntiA, true ));
			return new PropertyCollection(props);
		}

		protected override ControlInfo OnCreateConfigUI(PropertyCollection props) {
			ControlInfo configUI = CreateDefaultConfigUI(props);
			if (CICC  == "French") {
				configUI.SetPropertyControlValue(PropertyNames.Quantity, ControlInfoPropertyNames.DisplayName, "Nombre de cotés" );
				configUI.SetPropertyControlValue(PropertyNames.Rotation, ControlInfoPropertyNames.DisplayName, "Rotation" );
				configUI.SetPropertyControlValue(PropertyNames.Stars,    ControlInfoPropertyNames.DisplayName, "Former des étoiles" );
				configUI.SetPropertyControlValue(PropertyNames.Stars,    ControlInfoPropertyNames.Description, "1=normal, 2 or + =étoiles" );
				configUI.SetPropertyControlValue(PropertyNames.ColorX,   ControlInfoPropertyNames.DisplayName, "Couleur variable?, 0=fixée : couleur primaire" );
				configUI.SetPropertyControlValue(PropertyNames.Transp,   ControlInfoPropertyNames.DisplayName, "Transparence" );
				configUI.SetPropertyControlValue(PropertyNames.BWidth,   ControlInfoPropertyNames.DisplayName, "Epaisseur du trait" );
				configUI.SetPropertyControlValue(PropertyNames.Zoom,     ControlInfoPropertyNames.DisplayName, "Zoom" );
				configUI.SetPropertyControlValue(PropertyNames.EndCaps,  ControlInfoPropertyNames.DisplayName, "Choisir la forme des bouts de lignes" );
				// Only the French branch renames the cap choices; in English the enum member names
				// are shown as they are.
				PropertyControlInfo EndCaps = configUI.FindControlForPropertyName(PropertyNames.EndCaps);
				EndCaps.SetValueDisplayName(CapsList.None     , "Aucunr");
				EndCaps.SetValueDisplayName(CapsList.Round    , "Rond");
				EndCaps.SetValueDisplayName(CapsList.Square   , "Carré");
				EndCaps.SetValueDisplayName(CapsList.Triangle , "Triangle");
				configUI.SetPropertyControlValue(PropertyNames.Clamp,     ControlInfoPropertyNames.Description, "Dimensionner à la taille de l'image" );
			} else {
				configUI.SetPropertyControlValue(PropertyNames.Quantity, ControlInfoPropertyNames.DisplayName, "Quantity of edges" );
				configUI.SetPropertyControlValue(PropertyNames.Rotation, ControlInfoPropertyNames.DisplayName, "Rotation" );
				configUI.SetPropertyControlValue(PropertyNames.Stars,    ControlInfoPropertyNames.DisplayName, "Starisation" );
				configUI.SetPropertyControlValue(PropertyNames.Stars,    ControlInfoPropertyNames.Description, "1=normal, 2 or + =stars" );
				configUI.SetPropertyControlValue(PropertyNames.ColorX,   ControlInfoPropertyNames.DisplayName, "Variable Color?, 0=fixed color from the wheel" );
				configUI.SetPropertyControlValue(PropertyNames.Transp,   ControlInfoPropertyNames.DisplayName, "Transparency" );
				configUI.SetPropertyControlValue(PropertyNames.BWidth,   ControlInfoPropertyNames.DisplayName, "Brush width" );
				configUI.SetPropertyControlValue(PropertyNames.Zoom,     ControlInfoPropertyNames.DisplayName, "Zoom" );
				configUI.SetPropertyControlValue(PropertyNames.EndCaps,  ControlInfoPropertyNames.DisplayName, "Select the ends of the lines" );
				configUI.SetPropertyControlValue(PropertyNames.Clamp,     ControlInfoPropertyNames.Description, "Fit with image size" );
			}
			configUI.SetPropertyControlValue(PropertyNames.Quantity, ControlInfoPropertyNames.SliderLargeChange, 3 );
			configUI.SetPropertyControlValue(PropertyNames.Quantity, ControlInfoPropertyNames.SliderSmallChange, 1 );
			configUI.SetPropertyControlValue(PropertyNames.Quantity, ControlInfoPropertyNames.UpDownIncrement, 1 );

			configUI.SetPropertyControlType(PropertyNames.Rotation, PropertyControlType.Slider	);

			configUI.SetPropertyControlValue(PropertyNames.Stars, ControlInfoPropertyNames.SliderLargeChange, 3 );
			configUI.SetPropertyControlValue(PropertyNames.Stars, ControlInfoPropertyNames.SliderSmallChange, 1 );
			configUI.SetPropertyControlValue(PropertyNames.Stars, ControlInfoPropertyNames.UpDownIncrement, 1 );

			configUI.SetPropertyControlValue(PropertyNames.Zoom, ControlInfoPropertyNames.ShowUpDown, true  );
			// Clamp's display name serves as an "Options:" header. AntiA gets an empty name, so
			// its checkbox appears under that header, labelled by its description.
			configUI.SetPropertyControlValue(PropertyNames.Clamp, ControlInfoPropertyNames.DisplayName, "Options:" );
			configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.DisplayName, string.Empty );
			configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.Description, "Anti-Aliasing" );

			return configUI;
		}

		/// <summary>
		/// Settings cached by OnSetRenderInfo and read by RenderRI during rendering; Rt holds the
		/// negated rotation in degrees and EC the end-cap index.
		/// </summary>
		int Qt;
		int St;
		int CV;
		double Rt;
		double Zm;
		bool Cl;
		bool AA;
		bool  colorvariation;
		int   EC;
		bool  Init;
		int   BrushWidth;
		Byte AlphaC;

		protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken,RenderArgs dstArgs,RenderArgs srcArgs) {
			Qt   = newToken.GetProperty<Int32Property>(PropertyNames.Quantity).Value;
			St   = newToken.GetProperty<Int32Property>(PropertyNames.Stars).Value;
			CV   = newToken.GetProperty<Int32Property>(PropertyNames.ColorX).Value;
			BrushWidth=newToken.GetProperty<Int32Property>(PropertyNames.BWidth).Value;
			AlphaC= (byte)(newToken.GetProperty<Int32Property>(PropertyNames.Transp).Value);
			EC = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.EndCaps).Value;
			Cl   = newToken.GetProperty<BooleanProperty>(PropertyNames.Clamp).Value;
			AA   = newToken.GetProperty<BooleanProperty>(PropertyNames.AntiA).Value;
			Zm   = newToken.GetProperty<DoubleProperty>(PropertyNames.Zoom).Value;

			// The sign is flipped because GDI+ y grows downward, so a positive user angle turns
			// the figure counter-clockwise on screen. The default 90 gives Rt = -90, which puts
			// vertex 0 straight above the centre.
			Rt   = -newToken.GetProperty<DoubleProperty>(PropertyNames.Rotation).Value;
			colorvariation = (CV!=0) ? true : false;

			base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
			// Init is only ever assigned false, so RenderRI computes the vertices on every call,
			// which its local arrays require.
			Init = false ;
		}

		/// <summary>
		/// Maps a phase to a colour, with red, green and blue as sines shifted by π/2 and π, each
		/// giving 128 ± 127 (1..255). For example, t = 0 yields r=128, g=255, b=128.
		/// </summary>
		private ColorBgra  Func(double t) {
			int r = Int32Util.ClampToByte((int)((128.0 + 127.0 * Math.Sin(t))));
			int g = Int32Util.ClampToByte((int)((128.0 + 127.0 * Math.Sin(Math.PI/2.0 + t))));
			int b = Int32Util.ClampToByte((int)((128.0 + 127.0 * Math.Sin(Math.PI + t))));
			return ColorBgra.FromBgr((byte)r,(byte)g,(byte)b);
		}

		/// <summary>
		/// Each rectangle is rendered independently, and RenderRI limits all drawing to that
		/// rectangle.
		/// </summary>
		protected override void OnRender(Rectangle[] rois, int startIndex, int length) {
			for(int i = startIndex;i<startIndex+length;i++) {
				Rectangle rect = rois[i];
				RenderRI(DstArgs.Surface,SrcArgs.Surface,rect);
			}
		}
		private void RenderRI(Surface dst,Surface src,Rectangle rect) {
			// The figure's size and centre come from the selection bounds, not from the rectangle
			// being rendered, so every rectangle draws the same figure.
			PdnRegion rgn = EnvironmentParameters.GetSelection(src.Bounds);
			Rectangle rectRgn = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

			double Width  = (rectRgn.Right-rectRgn.Left);
			double Height = (rectRgn.Bottom-rectRgn.Top);

			double DX = (double)(Width/2d+rectRgn.Left);
			double DY = (double)(Height/2d+rectRgn.Top);

			ColorBgra C = EnvironmentParameters.PrimaryColor;
			C.A = AlphaC ;
			SolidBrush SolidPen = new SolidBrush(Color.FromArgb(C.A, C.R, C.G, C.B)); // color shape's edges

			Pen DrawPen = new Pen(SolidPen,(float)BrushWidth);
			// Angle step per vertex in radians, used only to pace the colour cycle.
			double One_Alpha=(2.0*Math.PI)/Qt;

			switch (EC) {
				case 0 :
					DrawPen.StartCap = LineCap.NoAnchor;
					DrawPen.EndCap   = LineCap.NoAnchor;
					break;
				case 1 :
					DrawPen.StartCap = LineCap.Round;
					DrawPen.EndCap   = LineCap.Round;
					break;
				case 2 :
					DrawPen.StartCap = LineCap.Triangle;
					DrawPen.EndCap   = LineCap.Triangle;
					break;
				case 3 :
					DrawPen.StartCap = LineCap.Square;
					DrawPen.EndCap   = LineCap.Square;
					break;
			}

			// One extra slot is filled (index Qt), but only indices 0..Qt-1 are drawn.
			double[] Px  = new double[1+Qt];
			double[] Py  = new double[1+Qt];
			double[] Qx  = new double[1+Qt];
			double[] Qy  = new double[1+Qt];
			if(!Init) {
				double SX=0.0;
				double SY=0.0;
				// With Clamp, the two radii follow width and height separately, giving an ellipse.
				// Otherwise both use the smaller side. For a 400×200 selection at zoom 100: Clamp
				// gives SX=199 and SY=99, otherwise both are 99.
				if (true==Cl) {
					SX = (double)(((Width/200d)*Zm)-1);
					SY = (double)(((Height/200d)*Zm)-1);
				} else {
					SX = (double)((Math.Min(Width, Height)/200d)*Zm-1);
					SY = (double)((Math.Min(Width, Height)/200d)*Zm-1);
				}
				// Vertices lie DA degrees apart, offset by Rt.
				double DA = 360.0/Qt;
				double r=0.0;
				for(int i=0;i<=Qt;i++) {
					r=(Math.PI*(DA*i+Rt))/180.0;
					Px[i]=(double)(SX*Math.Cos(r)+DX);
					Py[i]=(double)(SY*Math.Sin(r)+DY);
					// Each segment runs from vertex i to vertex i+St. With Qt=5, St=1 this traces
					// a pentagon, and with St=2 a pentagram. Angles past 360 simply wrap through
					// cos and sin.
					r=(Math.PI*(DA*(i+St)+Rt))/180.0;
					Qx[i]=(double)(SX*Math.Cos(r)+DX);
					Qy[i]=(double)(SY*Math.Sin(r)+DY);
				}
				Init = false ;
			}

			// The source is copied first, because the lines are drawn onto dst afterwards.
			for (int y = rect.Top; y < rect.Bottom; y++) {
				for (int x = rect.Left; x < rect.Right; x++) {
					dst[x,y] = src[x,y];
				}
			}
			RenderArgs ra = new RenderArgs(dst);
			Graphics g = ra.Graphics;
			if(AA) {
				g.SmoothingMode = SmoothingMode.AntiAlias;
			} else {
				g.SmoothingMode = SmoothingMode.None;
			}
			// Clipping keeps this call's lines inside its own rectangle, so separate rectangles do
			// not overwrite one another's pixels.
			g.SetClip(rect);

			double ca=0;
			// Line i gets phase i·2π·St·CV/Qt. For Qt=5, St=1, CV=1, each line steps 72° and the
			// five lines span one full colour cycle.
			double dcolor= One_Alpha*St*CV;
			for (int i=0;i<Qt;i++) {
				if(colorvariation) {
					ca=i*dcolor;
					C=Func(ca);
					C.A = AlphaC ;
					SolidPen.Color = Color.FromArgb(C.A, C.R, C.G, C.B);
					// The brush is assigned again after its colour changes, so the pen draws with
					// the new colour.
					DrawPen.Brush = SolidPen;
				}
				g.DrawLine(DrawPen, (float)Px[i], (float)Py[i], (float)Qx[i], (float)Qy[i]);

			}
			// The Graphics wrapper, pen and brush are created anew on each call and released here.
			ra.Dispose();
			DrawPen.Dispose();
			SolidPen.Dispose();
		}

	}
}

/*
 * Draws a glossy button as a Paint.NET render effect, centred on the bounding box of the current
 * selection. OnCreatePropertyCollection defines the settings and reads the installed fonts.
 * OnCreateConfigUI labels those settings in French or English and picks the editor for each one.
 * OnSetRenderInfo copies the chosen values from the token into instance fields, and OnRender must
 * run after it because it reads only those fields. OnRender copies the source pixels into each
 * region, then paints in order with GDI+: a gradient-filled rounded body, the text, a
 * white-to-transparent highlight near the top, and the outline.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using PaintDotNet.Effects;
using System.IO;
using System.Drawing.Text;
using PaintDotNet;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;

namespace BoutonsEffect
{
	/// <summary>
	/// Paint.NET effect whose settings live in a property collection keyed by PropertyNames and are
	/// drawn with GDI+ onto the destination surface.
	/// </summary>
	public sealed class BoutonsFx : PropertyBasedEffect
	{
		/// <summary>
		/// Rebuilt on each OnCreatePropertyCollection call with a new FontFamily for every
		/// installed family that has a Regular style.
		/// </summary>
		public static List<FontFamily> items1;
		
		/// <summary>
		/// Keys that tie each property to its dialog label and to the value read back in
		/// OnSetRenderInfo.
		/// </summary>
		public enum PropertyNames
		{ 
		
			tfond,
		    tcontour,
		    tcouleurTexte,
		    tpolice,
		    tpoliceTaille,
		    ttailleXBouton,
		    ttailleYBouton,
		    ttailleBord,
		    troundX,
		    troundY,
		    Offset,
			tkeepRound,
		    textBox
		    	
		    
		}
		///gestion des différentes langues des tooltips
		public static string CICC = System.Globalization.CultureInfo.CurrentUICulture.EnglishName.Substring(0,4).ToLower();
		
		/// <summary>
		/// Shown in the menu as "Boutons" when CICC is "fren" and as "Buttons" in every other case.
		/// </summary>
		public static string StaticName {
			get {
				
				if(CICC=="fren") return "Boutons";
				
				return "Buttons";
			}
		}
		
		/// <summary>
		/// Menu icon, read from the embedded resources.
		/// </summary>
		public static Bitmap StaticImage {
			get {
				return Boutons.Resource.Boutons;
			}
		}
		

		/// <summary>
		/// Places the effect in the Render submenu.
		/// </summary>
		public static string StaticSubMenuName {
			get {
				return SubmenuNames.Render;
			}
		}
		
		/// <summary>
		/// Scratch value reused in OnSetRenderInfo while converting each of the three packed colour
		/// integers.
		/// </summary>
		private ColorBgra wcolor = new ColorBgra();
		/// <summary>
		/// Background, outline and text colours, always fully opaque because they are unpacked from
		/// opaque integers.
		/// </summary>
		private Color fond, contour, couleurTexte;
		private FontFamily police;
		/// <summary>
		/// Font size, button width and height, outline thickness, and the corner rounding
		/// percentages (0 to 100) on each axis.
		/// </summary>
		private int policesize, TailleXBouton, TailleYBouton,TailleBord,TailleRondX,TailleRondY;
		private bool KeepRound;
		/// <summary>
		/// Text offset on each axis, in -1..1, as a fraction of half the selection size.
		/// </summary>
		private Pair<double, double> tXOffset;
		private string textBox1;
		
		
		/// <summary>
		/// The Configurable flag makes Paint.NET open the settings dialog before rendering.
		/// </summary>
		public BoutonsFx()
			: base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
		{
		}
		
		///On charge la liste des polices du système
		///on crée ensuite les propriétés de l'interface
		protected override PropertyCollection OnCreatePropertyCollection()
		{
			// Cleared and refilled on every call, so it never holds duplicates from an earlier
			// call.
			items1 = new List<FontFamily>();
			List<Property> props = new List<Property>();

			
			// cmptPolice counts the families kept so far, and cmptPosPolice records where
			// "wingdings" lands among them; it stays 0, the first font, when that family is not
			// installed.
			int cmptPolice=0;
			int cmptPosPolice=0;
			
			// Text drawn on the button, defaulting to "C".
			props.Add(new StringProperty(PropertyNames.textBox, "C"));

			//outil pour la liste to listChoiceproperty
			FontFamily[] FontFamilyList=new InstalledFontCollection().Families;// Font family list available on system
			// Families without a Regular style are skipped because the font is later built with
			// the default style.
			InstalledFontCollection insFonts = new InstalledFontCollection();// FontFamilly Object
			for (int i = 0; i < insFonts.Families.Length; i++)
			{
				if(insFonts.Families[i].IsStyleAvailable(FontStyle.Regular))
				{
					items1.Add(new FontFamily(insFonts.Families[i].Name));
					
					if ( insFonts.Families[i].Name.ToLower() == "wingdings")
						cmptPosPolice=cmptPolice;
					// The kept families are packed at the front of the array in their original
					// order. The array is then cut after the last kept one.
					FontFamilyList[cmptPolice]=insFonts.Families[i];
					cmptPolice++;
				} 
			}
			// Example: if 10 of 12 families have a Regular style, the array is cut to its first 10
			// entries, all of them kept families.
			Array.Resize(ref FontFamilyList, cmptPolice);
		
			
			ColorBgra PrimaryColor = EnvironmentParameters.PrimaryColor;
			ColorBgra SecondaryColor = EnvironmentParameters.SecondaryColor;

			// Alpha is forced to 255 so the defaults are opaque; ToOpaqueInt32 packs only R, G and
			// B, which fits the 0..0xffffff range below.
			ColorBgra col=ColorBgra.FromBgra(PrimaryColor.B,PrimaryColor.G,PrimaryColor.R,255);
			ColorBgra col2=ColorBgra.FromBgra(SecondaryColor.B,SecondaryColor.G,SecondaryColor.R,255);
			
			// Each choice is the FontFamily object itself, and the default index points at
			// "wingdings" when it is present.
			props.Add(new StaticListChoiceProperty(PropertyNames.tpolice, FontFamilyList,cmptPosPolice,false));
			// Default size of 120, allowed from 4 to 500.
			props.Add(new Int32Property(PropertyNames.tpoliceTaille, 120, 4, 500));
			props.Add(new Int32Property(PropertyNames.tcouleurTexte, col2.ToOpaqueInt32(), 0, 0xffffff));
			
			// The background and the outline both default to the primary colour, while the text
			// defaults to the secondary colour.
			props.Add(new Int32Property(PropertyNames.tfond, col.ToOpaqueInt32(), 0, 0xffffff));
			props.Add(new Int32Property(PropertyNames.tcontour, col.ToOpaqueInt32(), 0, 0xffffff));

			props.Add(new Int32Property(PropertyNames.ttailleXBouton, 200, 10, 1000));
			props.Add(new Int32Property(PropertyNames.ttailleYBouton, 200, 10, 1000));
			
			props.Add(new Int32Property(PropertyNames.ttailleBord, 2, 0, 100));
			// Rounding is a percentage of half the button side: 100 gives the largest corners, 0
			// gives square ones.
			props.Add(new Int32Property(PropertyNames.troundX, 100, 0, 100));
			props.Add(new Int32Property(PropertyNames.troundY, 100, 0, 100));
			
			
			props.Add(new BooleanProperty(PropertyNames.tkeepRound, true));
			
			// Default (0,0) keeps the text centred; each axis ranges from -1 to 1.
			props.Add(new DoubleVectorProperty(PropertyNames.Offset,
			                                   Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0)));
			
			
			return new PropertyCollection(props);
		}
		
	
		/// <summary>
		/// Builds the default dialog, then adjusts labels, editors and the font list names.
		/// </summary>
		protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
		{
			ControlInfo configUI = CreateDefaultConfigUI(props);
			// French labels are chosen when the UI culture's English name starts with "fren";
			// every other culture gets English labels.
			if(CICC=="fren")
			{
				configUI.SetPropertyControlValue(PropertyNames.textBox,ControlInfoPropertyNames.DisplayName, "Texte");
				
				configUI.SetPropertyControlValue(PropertyNames.tfond,ControlInfoPropertyNames.DisplayName, "Couleur du fond");
				configUI.SetPropertyControlValue(PropertyNames.tcontour,ControlInfoPropertyNames.DisplayName, "Couleur du contour");
				configUI.SetPropertyControlValue(PropertyNames.tcouleurTexte,ControlInfoPropertyNames.DisplayName, "Couleur du texte");
				
				configUI.SetPropertyControlValue(PropertyNames.tpolice,ControlInfoPropertyNames.DisplayName, "Police");
				configUI.SetPropertyControlValue(PropertyNames.tpoliceTaille,ControlInfoPropertyNames.DisplayName, "Taille de la police");
				
				configUI.SetPropertyControlValue(PropertyNames.ttailleXBouton,ControlInfoPropertyNames.DisplayName, "Taille X du bouton");
				configUI.SetPropertyControlValue(PropertyNames.ttailleYBouton,ControlInfoPropertyNames.DisplayName, "Taille Y du bouton");
				configUI.SetPropertyControlValue(PropertyNames.ttailleBord,ControlInfoPropertyNames.DisplayName, "Epaisseur du contour");
				
				configUI.SetPropertyControlValue(PropertyNames.troundX,ControlInfoPropertyNames.DisplayName, "Arrondis des coins(horiz.)");
				configUI.SetPropertyControlValue(PropertyNames.troundY,ControlInfoPropertyNames.DisplayName, "Arrondis des coins (verti.)");
				configUI.SetPropertyControlValue(PropertyNames.tkeepRound,ControlInfoPropertyNames.DisplayName, "Forcer coins arrondis");
				
				configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.DisplayName,"Position du texte");
				}
			else
			{
				configUI.SetPropertyControlValue(PropertyNames.textBox,ControlInfoPropertyNames.DisplayName, "Text");
				configUI.SetPropertyControlValue(PropertyNames.tfond,ControlInfoPropertyNames.DisplayName, "Background color");
				configUI.SetPropertyControlValue(PropertyNames.tcontour,ControlInfoPropertyNames.DisplayName, "Surround color");
				configUI.SetPropertyControlValue(PropertyNames.tcouleurTexte,ControlInfoPropertyNames.DisplayName, "Color of Text");
				
				configUI.SetPropertyControlValue(PropertyNames.tpolice,ControlInfoPropertyNames.DisplayName, "Font");
				configUI.SetPropertyControlValue(PropertyNames.tpoliceTaille,ControlInfoPropertyNames.DisplayName, "Size of font");
				
				configUI.SetPropertyControlValue(PropertyNames.ttailleXBouton,ControlInfoPropertyNames.DisplayName, "Size X of button");
				configUI.SetPropertyControlValue(PropertyNames.ttailleYBouton,ControlInfoPropertyNames.DisplayName, "Size Y of button");
				configUI.SetPropertyControlValue(PropertyNames.ttailleBord,ControlInfoPropertyNames.DisplayName, "Surround brushwidth");
				
				configUI.SetPropertyControlValue(PropertyNames.troundX,ControlInfoPropertyNames.DisplayName, "X Corners round amount");
				configUI.SetPropertyControlValue(PropertyNames.troundY,ControlInfoPropertyNames.DisplayName, "Y Corners round amount");
				configUI.SetPropertyControlValue(PropertyNames.tkeepRound,ControlInfoPropertyNames.DisplayName, "Force rounded corners");
				
				configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.DisplayName,"Offset of text");
				}
			
			// The source image is turned into an image resource and shown under the Offset
			// control, so the user can place the text over the picture.
			Surface src = EnvironmentParameters.SourceSurface;
			Bitmap sourceBitmap = src.CreateAliasedBitmap();
			ImageResource ir = ImageResource.FromImage(sourceBitmap);
			
            /// Thumbnail of what it will look like
        	    configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.StaticImageUnderlay, ir);
            
	            // Sets the minimum, maximum and increment values, plus their change counterparts,
	            // on the Offset control.
	            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.MinimumValue, 0.05);
	            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.MaximumValue, 0.25);
	            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.IncrementValue, 0.01);
	        
	            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.MinimumChangeValue, 0.05);
	            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.MaximumChangeValue, 0.25);
	            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.IncrementChangeValue, 0.01);
	       
            // These three properties store packed RGB integers, so they get a colour wheel instead
            // of a number slider.
            configUI.SetPropertyControlType(PropertyNames.tfond, PropertyControlType.ColorWheel);
            configUI.SetPropertyControlType(PropertyNames.tcontour, PropertyControlType.ColorWheel);
            configUI.SetPropertyControlType(PropertyNames.tcouleurTexte, PropertyControlType.ColorWheel);
            
            
            
            // Each choice in the font list gets its family name as display text; the fonts are
            // filtered again on the Regular style, as in OnCreatePropertyCollection.
            PropertyControlInfo pci=configUI.FindControlForPropertyName(PropertyNames.tpolice);
            
            InstalledFontCollection insFonts = new InstalledFontCollection();
			for (int i = 0; i < insFonts.Families.Length; i++)
			{
				if(insFonts.Families[i].IsStyleAvailable(FontStyle.Regular))
				{
					pci.SetValueDisplayName(insFonts.Families[i],insFonts.Families[i].Name);
				}
			}
			
			return configUI;
		}
		
		/// retourne toutes les propriétés
		protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs )
		{
			// FromOpaqueInt32 gives alpha 255, and the channels are copied into a
			// System.Drawing.Color for GDI+.
			wcolor = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.tfond).Value);
			fond = Color.FromArgb(wcolor.A, wcolor.R, wcolor.G, wcolor.B);
			wcolor = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.tcontour).Value);
			contour = Color.FromArgb(wcolor.A, wcolor.R, wcolor.G, wcolor.B);
			wcolor = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.tcouleurTexte).Value);
			couleurTexte = Color.FromArgb(wcolor.A, wcolor.R, wcolor.G, wcolor.B);
		
			// The chosen choice is a FontFamily, and a new family is built from its name for
			// drawing.
			FontFamily wpolice = (FontFamily)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.tpolice).Value;
			police=new FontFamily(wpolice.Name);
			policesize = newToken.GetProperty<Int32Property>(PropertyNames.tpoliceTaille).Value;
			
			TailleXBouton = newToken.GetProperty<Int32Property>(PropertyNames.ttailleXBouton).Value;
			TailleYBouton = newToken.GetProperty<Int32Property>(PropertyNames.ttailleYBouton).Value;
			TailleBord = newToken.GetProperty<Int32Property>(PropertyNames.ttailleBord).Value;
			TailleRondX = newToken.GetProperty<Int32Property>(PropertyNames.troundX).Value;
			TailleRondY = newToken.GetProperty<Int32Property>(PropertyNames.troundY).Value;
			
			// First is the horizontal offset and Second the vertical one, each in -1..1.
			tXOffset = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Offset).Value;
			textBox1 = newToken.GetProperty<StringProperty>(PropertyNames.textBox).Value;
			
			KeepRound=newToken.GetProperty<BooleanProperty>(PropertyNames.tkeepRound).Value;
			// The base call runs after the fields are set.
			base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
		}
		
		///Programme principal , on dessine au final dans DstArgs
		protected override void OnRender(Rectangle[] rois, int startIndex, int length)
		{
			// Only the bounding rectangle of the selection is used, so the button is centred on it
			// even when the selection is not rectangular.
			Rectangle selection = EnvironmentParameters.GetSelection(SrcArgs.Surface.Bounds).GetBoundsInt();
			//on prend la partie de la sélection à traiter
			long left = selection.Right - selection.Left - 1;
			// left and bottom hold the width and height minus one, not edges. Example: a selection
			// 400 wide gives left = 399 and xCenter = 199.5.
			long bottom = selection.Bottom - selection.Top - 1;
			//recherche les coordonées du rectangle selectionné
			int x = selection.Left;
			int y = selection.Top;
			//centre du rectangle de sélection
			double xCenter = left/2d;
			double yCenter = bottom/2d;
			//la taille du pinceau servira à l'épaisseur du bord du bouton
			float wbrush = TailleBord;
			// x1/y1 hold corner arc diameters, x2/y2 the top-left corner, w2/h2 the bottom-right
			// corner, and w1/h1 and w3/h3 where the corner arcs end on each side.
			float x1,y1,x2,y2,w1,w2,h1,h2,x3,y3,w3,h3;

			// Gives a GDI+ Graphics that draws straight onto the destination surface.
			RenderArgs ra = new RenderArgs(DstArgs.Surface);
			Graphics g =  ra.Graphics;
            g.CompositingQuality = CompositingQuality.Default;
            g.SmoothingMode = SmoothingMode.AntiAlias;
			
			GraphicsPath pathBtn=null;
			/// ajustement de l'arrondi du bouton si nécessaire
			int ArrondiX = (int)(TailleXBouton/2f*(TailleRondX/100f));
			int ArrondiY = (int)(TailleYBouton/2f*(TailleRondY/100f));
	
			ArrondiX=Math.Abs(ArrondiX);
			ArrondiY=Math.Abs(ArrondiY);
			
			// Caps each radius at half its own side, so opposite corner arcs cannot overlap.
			if(ArrondiX>TailleXBouton/2) ArrondiX=TailleXBouton/2;
			if(ArrondiY>TailleYBouton/2) ArrondiY=TailleYBouton/2;
			
			// Makes both radii equal, using the larger one, capped at half of the other side.
			// Example: 200x100 at 100% gives radii 100 and 50; 100 is capped to 50, so both radii
			// become 50 and the corners are circular.
			if(KeepRound)
			{
				if(ArrondiX<ArrondiY)
				{
					if(ArrondiY>TailleXBouton/2) ArrondiY=TailleXBouton/2;
					
					ArrondiX=ArrondiY;
				}
				else
				{
					if(ArrondiX>TailleYBouton/2) ArrondiX=TailleYBouton/2;
					
					ArrondiY=ArrondiX;
					
				}
			}
			
			///création du pinceau qui gère la couleur de fond du bouton, qui va du foncé au claire vers le bas.
			LinearGradientBrush BackLinearGradientBrush = new LinearGradientBrush(
								new RectangleF(x + (float)xCenter - TailleXBouton/2f,y + (float)yCenter - TailleYBouton/2f , TailleXBouton ,TailleYBouton ),
								fond , Color.White , LinearGradientMode.Vertical);
			
			// Solid background colour over the top 60% of the button, then blending to white at
			// the bottom edge.
			ColorBlend cb = new ColorBlend(3);
			cb.Colors = new Color[] {fond, fond, Color.White };
			cb.Positions = new float[] { 0.0f, 0.6f, 1.0f };
			BackLinearGradientBrush.InterpolationColors = cb;
			
			///on rempli la sélection avec le modèle de fond
			lock (DstArgs.Graphics)
			{
				// Every region gets a full copy of its source pixels before drawing, so pixels
				// outside the button keep the original image. The whole button is then drawn
				// again, clipped to that region.
				for (int i = startIndex; i < startIndex + length; i++)
				{
					Rectangle rect = rois[i];
					g.SetClip(rect);
					
					for (int iy = rect.Top; iy < rect.Bottom; iy++)
					{
						for (int ix = rect.Left; ix < rect.Right; ix++)
						{
							 DstArgs.Surface[ix, iy] = SrcArgs.Surface[ix, iy];
						}
					}
					//On trace le bouton vide
		
					pathBtn = new GraphicsPath();
					 // Arc boxes are twice the radius. Top line: w1-ArrondiX equals x2+ArrondiX
					 // and w3+ArrondiX equals w2-ArrondiX, so each side stops where its corner
					 // arcs begin.
					 x1 = ArrondiX*2f;
					 y1 = ArrondiY*2f;
					 
					 x = selection.Left;
					 y = selection.Top;
					 x2 = x + (float)xCenter - TailleXBouton/2f; //taille variable X
					 y2 = y + (float)yCenter - TailleYBouton/2f; //taille variable Y
					 w1 = x1 + x2;
					 h1 = y1 + y2;
					 w2 = x + (float)xCenter + TailleXBouton/2f;//taille variable X
					 h2 = y + (float)yCenter + TailleYBouton/2f; //taille variable Y
					 w3 = w2 - x1;
					 h3 = h2- y1;
					 
					 // Arcs are added only when both radii exceed 1; the straight sides then run
					 // from corner to corner, and CloseAllFigures joins the segments into one
					 // closed shape.
					 if(ArrondiX>1 && ArrondiY>1)pathBtn.AddArc(x2, y2, x1, y1, 180, 90);
					 pathBtn.AddLine(w1-ArrondiX, y2, w3+ArrondiX, y2);
					 if(ArrondiX>1 && ArrondiY>1)pathBtn.AddArc(w3, y2, x1, y1, 270, 90);
					 pathBtn.AddLine(w2, h1-ArrondiY, w2, h3+ArrondiY);
					 if(ArrondiX>1 && ArrondiY>1)pathBtn.AddArc(w3, h3, x1, y1, 0, 90);
					 pathBtn.AddLine(w3+ArrondiX, h2, w1-ArrondiX, h2);
					 if(ArrondiX>1 && ArrondiY>1)pathBtn.AddArc(x2, h3, x1, y1, 90, 90);
					 pathBtn.AddLine(x2, h3+ArrondiY, x2, h1-ArrondiY);
					 pathBtn.CloseAllFigures();
					g.FillPath( BackLinearGradientBrush,pathBtn);
					
					///on défini la taille du texte
					SizeF size = g.MeasureString(textBox1, new Font(police,policesize));

					///on ajuste le lissage du texte
					g.TextRenderingHint=TextRenderingHint.AntiAlias;
					///dessin du texte avec l'offset
					g.DrawString(textBox1, new Font(police,policesize), new SolidBrush(couleurTexte),  (float)(x + xCenter - (size.Width/2f - xCenter*tXOffset.First)), (float)(y +  yCenter - (size.Height/2f - yCenter*tXOffset.Second)));

					///on met un pinceau blanc de plus en plus transparent
					///vu la forme utilisée il est plus simple d'effectuer 2 trait
					///la première partie en plein 
					///la seconde pour former un dégradé
					if(TailleRondX<100 || TailleRondY<100)
					{
						// Smaller rounded shape for the shine when either rounding setting is
						// below 100: inset ArrondiX/2 on each side, as tall as TailleYBouton/3.5,
						// with half-size arc boxes. Example: height 200 gives about 57 pixels.
						pathBtn = new GraphicsPath();
						 x1 = ArrondiX;
						 y1 = ArrondiY/2f;
						 
						 x = selection.Left;
						 y = selection.Top;
						 x2 = x + (float)xCenter - (TailleXBouton-ArrondiX)/2f; //taille variable X
						 y2 = y + (float)yCenter - TailleYBouton/2f; //taille variable Y
						 w1 = x1 + x2;
						 h1 = y1 + y2;
						 w2 = x + (float)xCenter + (TailleXBouton-ArrondiX)/2f;//taille variable X
						 h2 = y + (float)yCenter - TailleYBouton/2f + TailleYBouton/3.5f; //taille variable Y
						 w3 = w2 - x1;
						 h3 = h2- y1;
						 
						 // The gradient starts TailleBord below the top of the button and fades
						 // from white to transparent downward. The gradient box is centred and
						 // half the button width, but the vertical gradient depends only on y.
						 LinearGradientBrush OverLinearGradientBrush = new LinearGradientBrush(
										new RectangleF(
		                                               x + (float)xCenter - TailleXBouton/4
		                                               
		                                               ,y + (float)yCenter - TailleYBouton/2f + TailleBord
		                                               ,
		                                               TailleXBouton/2f ,TailleYBouton/3.5f + 4),
										Color.White , Color.Transparent , LinearGradientMode.Vertical);
						 if(ArrondiX>1 && ArrondiY>1)pathBtn.AddArc(x2, y2, x1, y1, 180, 90);
						 pathBtn.AddLine(w1-ArrondiX/2f, y2, w3+ArrondiX/2f, y2);
						 if(ArrondiX>1 && ArrondiY>1)pathBtn.AddArc(w3, y2, x1, y1, 270, 90);
						 pathBtn.AddLine(w2, h1-ArrondiY/3.5f, w2, h3+ArrondiY/3.5f);
						 if(ArrondiX>1 && ArrondiY>1)pathBtn.AddArc(w3, h3, x1, y1, 0, 90);
						 pathBtn.AddLine(w3+ArrondiX/2f, h2, w1-ArrondiX/2f, h2);
						 if(ArrondiX>1 && ArrondiY>1)pathBtn.AddArc(x2, h3, x1, y1, 90, 90);
						 pathBtn.AddLine(x2, h3+ArrondiY/3.5f, x2, h1-ArrondiY/3.5f);
						 pathBtn.CloseAllFigures();
						
						g.FillPath( OverLinearGradientBrush,pathBtn);
					}
					else
					{
						// With both roundings at 100, the shine is an ellipse half the button
						// width and TailleYBouton/3.5 tall, centred and placed TailleBord below
						// the top.
						LinearGradientBrush OverLinearGradientBrush = new LinearGradientBrush(
										new RectangleF(
		                                               x + (float)xCenter - TailleXBouton/4
		                                               
		                                               ,y + (float)yCenter - TailleYBouton/2f + TailleBord
		                                               ,
		                                               TailleXBouton/2f ,TailleYBouton/3.5f + 1),
										Color.White , Color.Transparent , LinearGradientMode.Vertical);
							
						g.FillEllipse(OverLinearGradientBrush, 
	                              new RectangleF(
	                              x + (float)xCenter - TailleXBouton/4
	                              ,y + (float)yCenter - TailleYBouton/2f + TailleBord,
	                              TailleXBouton/2f ,TailleYBouton/3.5f));
					}
					
					///le contour
					pathBtn = new GraphicsPath();
					 // Rebuilds the same path as the body fill so the outline follows its edge
					 // exactly.
					 x1 = ArrondiX*2f;
					 y1 = ArrondiY*2f;
					 
					 x = selection.Left;
					 y = selection.Top;
					 x2 = x + (float)xCenter - TailleXBouton/2f; //taille variable X
					 y2 = y + (float)yCenter - TailleYBouton/2f; //taille variable Y
					 w1 = x1 + x2;
					 h1 = y1 + y2;
					 w2 = x + (float)xCenter + TailleXBouton/2f;//taille variable X
					 h2 = y + (float)yCenter + TailleYBouton/2f; //taille variable Y
					 w3 = w2 - x1;
					 h3 = h2- y1;
					 if(ArrondiX>1 && ArrondiY>1)pathBtn.AddArc(x2, y2, x1, y1, 180, 90);
					 pathBtn.AddLine(w1-ArrondiX, y2, w3+ArrondiX, y2);
					 if(ArrondiX>1 && ArrondiY>1)pathBtn.AddArc(w3, y2, x1, y1, 270, 90);
					 pathBtn.AddLine(w2, h1-ArrondiY, w2, h3+ArrondiY);
					 if(ArrondiX>1 && ArrondiY>1)pathBtn.AddArc(w3, h3, x1, y1, 0, 90);
					 pathBtn.AddLine(w3+ArrondiX, h2, w1-ArrondiX, h2);
					 if(ArrondiX>1 && ArrondiY>1)pathBtn.AddArc(x2, h3, x1, y1, 90, 90);
					 pathBtn.AddLine(x2, h3+ArrondiY, x2, h1-ArrondiY);
					 pathBtn.CloseAllFigures();
					 
					 // A pen is centred on the path, so a width of 2*TailleBord puts TailleBord
					 // pixels inside the button and as many outside; round joins smooth the
					 // corners where arcs meet lines.
					 Pen myPen = new Pen(contour, 2*wbrush);
					myPen.LineJoin = LineJoin.Round;
					g.DrawPath(myPen, pathBtn);
				
				}
			}
			// Disposed only after every region has been drawn, because the Graphics in use belongs
			// to ra.
			ra.Dispose();
		}
	}

}

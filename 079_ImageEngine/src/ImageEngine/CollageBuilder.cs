/*
 * Builds a photo collage in three phases: library images are loaded and scaled once, then each
 * still-uncovered pixel of the target bitmap, visited in shift-register order, gets the
 * best-matching thumbnail drawn there at the best tested angle with a colour correction, and
 * finally every recorded placement is redrawn with high-quality GDI+ drawing in a chosen stacking
 * order. Coverage lives in the target's alpha channel: pixels at alpha 0xFF are still to be filled
 * and pixels painted in phase 2 get alpha 254. The source bitmap stays locked through phase 2 so
 * match errors are read straight from its memory, while thumbnail lookups keep their own bits
 * locked and unlock them only around GDI+ drawing. Placements collect in an ImageMapList that
 * Redraw consumes, and Dispose reports the last phase reached to the done callback.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections.Generic;

using TorreNex;
using System.Windows.Forms;

namespace ImageEngine
{	
	internal class CollageBuilder : IDisposable 
	{
		#region Private Static Variables

		/// <summary>
		/// Thumbnail library shared by all instances and kept between builds; getThumbs rebuilds it
		/// only when it is null or the thumbnail size limit has changed.
		/// </summary>
		static private ImageLookups imageLookups			= null;
		/// <summary>
		/// Cancel flags polled once per loop pass by BuildFilteredImage and Redraw; each method
		/// clears its own flag on entry, so a stop set before the call is ignored.
		/// </summary>
		public  static volatile bool stopBuild				= false;
        public  static volatile bool stopRedraw				= false;
		/// <summary>
		/// Minimum milliseconds between ProgressMonitor reports in phases 2 and 3.
		/// </summary>
		static private readonly int progressorUpdateInterval= 100;

		// 32 bit RNG lookup
		static private long[] seqMasks = new long[] 
		{ 0, 0, 3L, 6L, 12L, 20L, 48L, 96L, 184L, 272L, 576L, 1280L, 3232L, 6912L, 13568L, 24576L, 46080L, 73728L, 
			  132096L, 466944L, 589824L, 1310720L, 3145728L, 6291456L, 14155776L, 18874368L, 59244544L, 119537664L, 
			  150994944L, 335544320L, 847249408L, 1207959552L, 2734686208L };

		#endregion 

		#region Public & Internal Events

		#region LogEvent

		internal delegate void LogHandler(string message);
        internal event CollageBuilder.LogHandler Log = null;	

		#endregion

		#region ProgressMonitorEvent

        /// <summary>
        /// Returns the progress window, whose Maximum is set through BeginInvoke so the change runs
        /// on that window's thread.
        /// </summary>
        internal event Progress.ProgressMonitor ProgressMonitor = null;
		
		#endregion
		
		#endregion

        #region Private Instance Variables

		#region Stuff

        /// <summary>
        /// Last phase reached (1 library, 2 arranging, 3 final rendering); Dispose passes it to the
        /// done callback so the caller can tell how far a build got.
        /// </summary>
        private int phase = 1;

		/// <summary>
		/// Locked view of the source bitmap, sized to the target; ImageMatchError reads from it, so
		/// it must stay locked for all of phase 2 and is set to null once unlocked.
		/// </summary>
		private BitmapData		sourceBits			= null;
		private Bitmap			_sourceBitmap		= null;
		private Bitmap			_returnBitmap		= null;
		private int				_maxSize			= 0;
		private int				_lastMaxSize		= 0;
		private DoneCallbackHandler _doneCallBack	= null;

		private Random rand = new Random();

		#endregion

		#endregion

        #region Instance Constructors & Destructors

		internal CollageBuilder() 
        {
		}

		/// <summary>
		/// Drops a source lock left behind when a build was stopped or threw midway, then hands the
		/// return bitmap and the reached phase to the done callback; failures in either step are
		/// swallowed.
		/// </summary>
		public void Dispose() 
        {
			try 
			{
				if (_sourceBitmap != null) 
				{
					try 
					{
						if (sourceBits != null) 
						{
							_sourceBitmap.UnlockBits(sourceBits);
							sourceBits = null;
						}
					} 
					catch {}
				}
				if (_doneCallBack != null) _doneCallBack(_returnBitmap, phase);
			} 
			catch {}
		}
		
		#endregion
		
		#region Public and Internal Methods
		
		/// <summary>
		/// Preconditions: the source must be at least as large as the target, because its locked
		/// region has the target's size, and target pixels to be filled must start with alpha 0xFF.
		/// </summary>
		internal void BuildFilteredImage(
			Bitmap sourceBitmap, 
            Bitmap targetBitmap,
			BuildParams buildParams, 
			Thumbs images, 
			ImageMapList imageMapList,
			DoneCallbackHandler doneCallBack)
		{
			stopBuild	= false;

			if (sourceBitmap == null) return;

			_doneCallBack = doneCallBack;
			_sourceBitmap = sourceBitmap;
			_returnBitmap = null;
			_maxSize	  = buildParams.CollageMaxThumbSize;

			sourceBits	  = sourceBitmap.LockBits(new Rectangle(0, 0, targetBitmap.Width, targetBitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

			Progress p = null;
			// Phase 1 reports 1000 units per library image, so phase 2 continues on that scale and
			// the bar maximum adds one unit per target pixel.
			int progressor		= images.Count*1000;	
			int numTiles		= targetBitmap.Width*targetBitmap.Height;

 			if (ProgressMonitor != null) 
			{
                p = ProgressMonitor(1, string.Empty, string.Empty);
                p.BeginInvoke(new EventHandler(delegate(object o, EventArgs args) { p.Maximum = progressor+numTiles; }));
			}

			// PHASE 1: Get Thumbs
			getThumbs(images, buildParams);

			if (imageLookups.Count == 0) 
			{
				throw new Exception("ErrorCantBuildColLibEmpty");
			}

			// PHASE 2: Build the Image

			int c = numTiles/2;
			int e = 0;
			// bits ends one above the bit length of numTiles: for a 10x10 target, 100 is 7 bits
			// long, so bits is 8 and seqMasks[8] gives a mask of 184.
			int bits				= 1;
			for (int p2 = numTiles; p2 > 0; p2 >>= 1)
			{
				bits++;
			}
			int mask				= (int) seqMasks[bits];

			int   width					= targetBitmap.Width;
			int   height				= targetBitmap.Height;

			int imagesPlaced			= 0;
			phase = 2;

			long lastTick = DateTime.Now.Ticks;

			do 
			{
				if (stopBuild)
				{
					if (p != null && p.Created) p.BeginInvoke(new EventHandler(delegate(object o, EventArgs e2) { p.Hide(); }));
					return;
				}

				// One Galois-style step: shift right and xor in the mask when the dropped bit was
				// 1. c can exceed numTiles, so such values are skipped; a continue in this
				// do-while jumps to the while test, so skipped values still end the loop once c
				// returns to numTiles/2.
				if ((c&1) != 0) c = (c >> 1) ^ mask;
				else	   c >>= 1;
				if (c > numTiles) continue;
				e ++;									
				// c equal to numTiles maps to pixel 0; on a 10x10 target c = 37 gives column 7,
				// row 3.
				int filterPos			= c==numTiles?0:c;
				int filterX				= filterPos%width;
				int filterY				= filterPos/width;
				ColorRGBI	matchError	= new ColorRGBI();
				lock(targetBitmap) 
				{
					// Pixels already covered by an earlier thumb are skipped, so each placement
					// starts on an unfilled pixel.
					if (targetBitmap.GetPixel(filterX, filterY).A != 0xFF) continue;
				}

				// FindBestMatch also marks the chosen thumb unavailable until resetImages refills
				// the library.
				int imageIndex				= FindBestMatch(sourceBitmap, filterX, filterY, out matchError);

				ThumbLookup tb				= imageLookups[imageIndex];

				int pixelCount = 0;
				PointF[] points;

				lock(targetBitmap) 
				{
					// Paints pixel by pixel (no Graphics) and returns how many uncovered pixels
					// were written; points receives the rotated corners relative to the thumb's
					// own canvas.
					pixelCount = DrawImage( targetBitmap, 
											tb, 
											filterX, 
											filterY, 
											ref matchError,
											buildParams,
											out points,
											null);
				}
				// Placements that painted 10 pixels or fewer stay in the phase 2 image but are not
				// recorded, so Redraw does not render them.
				if (pixelCount > 10) 		
				{										
					RectangleF r0	= Utils.BoundingRectF(points);
					// Half the corners' bounding box is taken off the centre position, giving the
					// offset added to each stored corner.
					filterX			-= (int)(r0.Width/2);
					filterY			-= (int)(r0.Height/2);
					imageMapList.Add(new ImageMapInfo(tb.name,
												     tb.site,
												     tb.title,
													 new PointF[] {
																	new PointF(points[0].X+filterX, points[0].Y+filterY),
																	new PointF(points[1].X+filterX, points[1].Y+filterY),
																	new PointF(points[2].X+filterX, points[2].Y+filterY),
																	new PointF(points[3].X+filterX, points[3].Y+filterY)
																  },
																  tb,
																  matchError
																  ));
				}
				progressor		+= pixelCount;
				imagesPlaced	++;

				if (ProgressMonitor != null)
				{
					long currentTick = DateTime.Now.Ticks-lastTick;
					currentTick /= TimeSpan.TicksPerMillisecond;
					if (currentTick > progressorUpdateInterval)
					{
						ProgressMonitor(progressor, "Phase 2 of 3 (Arranging images)", string.Format("Processing pixels {0} out of {1}.", progressor, numTiles));		
						lastTick = DateTime.Now.Ticks;
					}
				}
			} 
			while (c != numTiles/2);

			// Phase 2 no longer reads the source, so its lock is dropped here; the early return on
			// stopBuild leaves it for Dispose.
			sourceBitmap.UnlockBits(sourceBits);
			sourceBits = null;			

			// The sort sets the stacking order for Redraw, which draws from the end of the list
			// backwards so the first entries end on top; arrRandom keeps placement order.
			switch (buildParams.Arrange) 
			{
				case (int)Thumbs.arrangeTypes.arrRandom		:								break;
				case (int)Thumbs.arrangeTypes.arrPyramid	: imageMapList.CenterX = targetBitmap.Width/2; 
															  imageMapList.CenterY = targetBitmap.Height/2;
															  imageMapList.Sort(imageMapList.ComparePyramid); 
															  break;
				case (int)Thumbs.arrangeTypes.arrTop		: imageMapList.Sort(imageMapList.Compare); 
															  break;
				case (int)Thumbs.arrangeTypes.arrRight		: imageMapList.Sort(imageMapList.SortRight); 
															  break;
				case (int)Thumbs.arrangeTypes.arrLeft		: imageMapList.Sort(imageMapList.SortLeft); 
															  break;
				case (int)Thumbs.arrangeTypes.arrBottom		: imageMapList.Sort(imageMapList.SortDown); 
															  break;
			}

			// create finale image
            Redraw(targetBitmap, imageMapList, buildParams, null);
		}
		
		#endregion
        
		#region Compare Image Methods
		
		/// <summary>
		/// Feeds each pair of source pixel and opaque thumb pixel into Accumulate, with the thumb's
		/// top-left at (destX, destY), clipping at every source edge; both il.pix and sourceBits
		/// must be locked. Example: a 40-pixel-wide thumb at destX -10 on a wide source gives loopX
		/// 40, cut to 30, and each row starts 10 thumb pixels in and reads from source column 0.
		/// </summary>
		private unsafe ColorRGBI ImageMatchError(
			ThumbLookup il, 
			int destX, 
			int destY)
		{
			ColorRGBI color = new ColorRGBI();
			ColorBGRA* pSrc = (ColorBGRA *)il.pix.Scan0;
			byte* pDstBase = (byte *)sourceBits.Scan0;
			int loopX = Math.Min(il.w, sourceBits.Width-destX);
			if (destX<0) loopX += destX;
			for (int loopY = 0; loopY < il.h; loopY ++)  
			{
				int tx = destX;
				if (loopY + destY >= sourceBits.Height || loopY + destY < 0) continue;
				// Each row starts at its own thumb row, so a thumb clipped at either edge (or above
				// the top) is still read in step with the source.
				pSrc = (ColorBGRA *)((byte *)il.pix.Scan0 + il.pix.Stride * loopY);
				if (destX < 0) 
				{
					tx = 0;
					pSrc -= destX;
				}
				ColorBGRA *pDst = (ColorBGRA *)(&pDstBase[(loopY + destY) * sourceBits.Stride + tx * 4]);
				for(int loopX2 = 0; loopX2 < loopX ; loopX2 ++) 
				{
					if ( loopX2+tx >= 0 && 0 != pSrc->A ) color.Accumulate(pDst->c, pSrc->c);
					pDst ++;
					pSrc ++;
				}
			}
			return color;
		}

		/// <summary>
		/// Tries every available thumb centred on (filterX, filterY) and keeps the lowest average
		/// error; thumbs that throw or overlap no opaque pixel are skipped. If none qualifies,
		/// index 0 comes back with an empty error, and the returned thumb is marked unavailable
		/// either way.
		/// </summary>
		private int FindBestMatch(
			Bitmap sourceBitmap, 
			int filterX, 
			int filterY, 
			out ColorRGBI matchError) 
		{			
			int szImg				= 0;
			long minMatchDiff		= int.MaxValue;
			ColorRGBI minError		= new ColorRGBI();

			for (int c = 0; c < imageLookups.Count; c++) 
			{

				// Called before each candidate, so the library is refilled as soon as availability
				// drops to a quarter.
				resetImages();
				ThumbLookup il		= imageLookups[c];
				if (!il.available) continue;

				try 
				{
					matchError = ImageMatchError(
						il, 
						filterX - (il.w/2),
						filterY - (il.h/2)
						);
				} 
				catch (Exception err) 
				{
					if (Log != null) Log(err.Message);
					continue;
				}
				if (matchError.Count == 0) continue;

				if (minMatchDiff > matchError.Average) 
				{
					szImg		 = c;
					minMatchDiff = matchError.Average;
					minError	 = matchError;
				}
			}
			imageLookups[szImg].available = false;
			matchError = minError;
			return szImg;
		}

		/// <summary>
		/// Picks an angle, then paints the thumb centred at (x, y). With Steps above 0 it tries
		/// Steps angles from MinAngle in integer steps: MinAngle 0, MaxAngle 10, Steps 4 gives a
		/// step of 3 and angles 0, 3, 6, 9; Steps 1 tries MinAngle only; Steps 0 or less takes a
		/// random angle from 0 to 359.
		/// </summary>
		private int DrawImage(
			Bitmap toBitmap,
			ThumbLookup thumb,
			int x,
			int y,
			ref ColorRGBI matchError,
			BuildParams buildParams,
			out PointF[] points,
			Graphics gx)
		{
			ThumbLookup transform;

			int rotationAngle				= 0;
			// The thumb's lock is released so RotateBitmap can draw from it.
			thumb.bitmap.UnlockBits(thumb.pix);
			long minCurrentMath				= long.MaxValue;			
			int rotationStep				= 0;

			if (buildParams.Steps > 1) 
				rotationStep = (buildParams.MaxAngle-buildParams.MinAngle)/(buildParams.Steps-1);
			
			int rotationStartAngle = buildParams.MinAngle;

			if (buildParams.Steps > 0)
			{
				for (int i = 0; i < buildParams.Steps; i ++, rotationStartAngle += rotationStep) 
				{
					using(transform	= RotateBitmap(
						thumb.name, 
						thumb.site, 
						thumb.title, 
						thumb.bitmap, rotationStartAngle, 
						thumb.w, 
						thumb.h)) 
					{
						matchError		= ImageMatchError(transform, x-transform.w/2, y-transform.h/2);
						// Strictly lower wins, so a tie keeps the earlier angle.
						if (matchError.Average < minCurrentMath) 
						{
							minCurrentMath			= matchError.Average;
							rotationAngle			= rotationStartAngle;
						}
					}
				}
			} 
			else rotationAngle = rand.Next(360);

			using(transform = RotateBitmap(
				thumb.name, 
				thumb.site, 
				thumb.title, 
				thumb.bitmap, 
				rotationAngle, 
				thumb.w, 
				thumb.h))
			{
				// From here x and y are the rotated canvas's top-left, so the final error is
				// measured at the spot the pixels are painted.
				x								-= transform.w/2;
				y								-= transform.h/2;

				matchError = ImageMatchError(transform, x, y);
				matchError.Normalize();
				// AdjustHue is a percentage of the colour correction. For example, 50 halves it
				// and 100 keeps it whole. matchError keeps the whole correction, which Redraw
				// scales again.
				ColorRGBI error = matchError;
				error.R = matchError.R * buildParams.AdjustHue/100;
				error.G = matchError.G * buildParams.AdjustHue/100;
				error.B = matchError.B * buildParams.AdjustHue/100;

				// Relocked so ImageMatchError can read this thumb in later placements.
				thumb.pix							= 
					thumb.bitmap.LockBits(
						new Rectangle(0, 0, thumb.bitmap.Width, thumb.bitmap.Height), 
						ImageLockMode.ReadWrite, 
						PixelFormat.Format32bppArgb);

				points = transform.points;

				return DrawImage(
					toBitmap,
					transform,
					x,
					y,
					error,
					buildParams,
					gx);

			}
			
		}
		
		/// <summary>
		/// Paints a lookup with its top-left at (x, y), adding matchError to each channel. Without
		/// gx it writes only over target pixels still at alpha 0xFF and returns how many it wrote;
		/// with gx it draws the whole bitmap through a colour matrix and returns 0. A lookup
		/// without a bitmap is loaded from the file its name points to and disposed afterwards.
		/// </summary>
		internal unsafe int DrawImage(
			Bitmap toBitmap,
			ThumbLookup image,
			int x,
			int y,
			ColorRGBI matchError,
			BuildParams buildParams,
			Graphics gx) 
		{
			// returns amount of pixels drawn on target image
			int drawnAmount = 0;
			try 
			{
				bool dispose = image.bitmap == null;
				if (dispose) 
				{
					using (Bitmap thumb = new Bitmap(Utils.UrlToFilename(image.name)))
					{
						CollageThumbLookup newImage = new CollageBuilder.CollageThumbLookup(image.name,image.site,image.title,new Bitmap(thumb, image.w, image.h), image.points);
						image.bitmap				= newImage.bitmap;
						image.pix					= newImage.pix;
					}
				}

				if (gx == null) 
				{
					byte *pSrc = (byte *) image.pix.Scan0.ToPointer();
					ColorBGRA *pSrcBase = (ColorBGRA *)pSrc;
					for (int loopY = 0; loopY < image.h; loopY ++)  
					{
						for (int loopX = 0; loopX < image.w; loopX ++) 
						{
							if (0 != pSrcBase->A) 
							{
								if (loopX + x < toBitmap.Width && 
									loopY + y < toBitmap.Height &&
									loopY + y >= 0 && loopX + x >= 0) 
								{
									Color c = toBitmap.GetPixel(loopX + x, loopY + y);
									if (c.A == 0xFF) 
									{
										drawnAmount ++;
										// Channels are clamped to 0..255: an R correction of -20
										// on a thumb value of 10 gives 0. Alpha 254 marks the
										// pixel as covered, so later thumbs and the phase 2 loop
										// pass over it.
										c = Color.FromArgb(
											254,
											Math.Min(Math.Max(0, (int)matchError.R + pSrcBase->c.R), 0xFF), 
											Math.Min(Math.Max(0, (int)matchError.G + pSrcBase->c.G), 0xFF), 
											Math.Min(Math.Max(0, (int)matchError.B + pSrcBase->c.B), 0xFF));
   										toBitmap.SetPixel(loopX + x, loopY + y, c);
									}
								}
							}
							pSrcBase ++;
						}
					}
				} 
				else 
				{
					// overlay transform image with current match error color
					float redMultiplier = matchError.R/255f;
					float greenMultiplier = matchError.G/255f;
					float blueMultiplier = matchError.B/255f;

					// The fifth matrix row is a translation in 0..1 colour units, so an R
					// correction of 51 adds 0.2, the same shift the pixel path adds as 51 levels.
					ColorMatrix colorMatrix = new ColorMatrix (
						new float[][] {
										  new float[] {1, 0, 0, 0, 0}, 
										  new float[] {0, 1, 0, 0, 0}, 
										  new float[] {0, 0, 1, 0, 0}, 
										  new float[] {0, 0, 0, 1, 0},
										  new float[] {redMultiplier, greenMultiplier, blueMultiplier, 0, 1} });
					ImageAttributes imageAttributes = new ImageAttributes();
					imageAttributes.SetColorMatrix(colorMatrix);

					// Draw image
					Rectangle dest_rect = new Rectangle(x, y, image.bitmap.Width, image.bitmap.Height);
					gx.SmoothingMode		= System.Drawing.Drawing2D.SmoothingMode.HighQuality;
					gx.PixelOffsetMode		= System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
					gx.InterpolationMode	= System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					gx.DrawImage(image.bitmap, dest_rect, 0, 0, image.bitmap.Width, image.bitmap.Height, GraphicsUnit.Pixel, imageAttributes);
				}

				if (dispose) 
				{
					image.Dispose();
					GC.Collect();
				}

			}
			catch (Exception fail) 
			{
				// Any failure is shown to the user and the count painted so far is still returned.
				MessageBox.Show(fail.Message);
			}

			return drawnAmount;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Each readable file becomes a lookup scaled to fit within CollageMaxThumbSize (images
		/// smaller on both sides keep their size), drawn once through RotateBitmap at angle 0 to
		/// get a locked ARGB copy. When the cache is reused, thumbs is not read and every entry is
		/// simply made available again.
		/// </summary>
		private void getThumbs(Thumbs thumbs, BuildParams buildParams)
		{
			if (imageLookups == null || _maxSize != _lastMaxSize) 
			{
				_lastMaxSize = _maxSize;
				 
				imageLookups = new ImageLookups();
				for (int c = 0; c < thumbs.Count; c ++) 
				{
					if (ProgressMonitor != null) 
						ProgressMonitor(
							c*1000, 
							"Phase 1 of 3 (Preparing image library)",
							string.Format("Processing image {0} out of {1} ({2})", c, thumbs.Count, Path.GetFileName(thumbs[c].UrlOrFileName))
							);

					// Missing or unreadable files are skipped without a log entry.
					if (!File.Exists(thumbs[c].name)) continue;

					Bitmap image		= null;
					try			{ image = new Bitmap(thumbs[c].name); }
					catch		{ continue; }

					Rectangle r;
					if (image.Width < _maxSize && image.Height < _maxSize)
						r = new Rectangle(0, 0, image.Width, image.Height);
					else
						r				= Utils.ScaleToFit(image.Size, new Rectangle(0, 0, _maxSize, _maxSize));

					ThumbLookup il		= RotateBitmap(thumbs[c].UrlOrFileName, thumbs[c].site, thumbs[c].title, image, 0, r.Width, r.Height);
					image.Dispose();
					if (il != null) imageLookups.Add(il);
					else 
					{
						if (Log != null) Log("ErrorFailed2CreateBitmap" + Path.GetFileName(thumbs[c].UrlOrFileName));
					}
				}

				if (Log != null) Log( "Found " + thumbs.Count.ToString() +" suitable files" );
			}
			else for (int c = 0; c < imageLookups.Count; c++) imageLookups[c].available = true;
		}

		/// <summary>
		/// Rotates the corners of a width x height rectangle about its centre, then draws the image
		/// into them. Example: 100x50 at 90 degrees gives corners (75,-25), (75,75), (25,75),
		/// (25,-25), which the point overload shifts onto a 50x100 canvas.
		/// </summary>
		private ThumbLookup RotateBitmap(
			string name,
			string site, 
			string title,
			Image targetBitmap,
			float angle,
			int width,
			int height)
		{
			PointF[] points = new PointF[] {
											   new PointF(0,0),
											   new PointF(width,0),
											   new PointF(width, height),
											   new PointF(0,height)
										   };

			Matrix matrix = new Matrix();
			matrix.RotateAt(angle, new PointF(width/2, height/2));
			matrix.TransformPoints(points);
			matrix.Dispose();

			return RotateBitmap(name, site, title, targetBitmap, points);
		}

		/// <summary>
		/// Sizes the canvas from the corners' extents, truncated to whole pixels, and shifts the
		/// caller's points array in place so the smallest X and Y become 0. GDI+ maps the image's
		/// top-left, top-right and bottom-left onto the first, second and fourth corners, which
		/// fixes the drawn parallelogram.
		/// </summary>
		private ThumbLookup RotateBitmap(
			string name,
			string site, 
			string title,
			Image targetBitmap,
			PointF[] points) 
		{
			// calculate canvas width and height
			float outW		= Math.Max(Math.Abs(points[0].X-points[2].X), Math.Abs(points[1].X-points[3].X));
			float outH		= Math.Max(Math.Abs(points[0].Y-points[2].Y), Math.Abs(points[1].Y-points[3].Y));
			Bitmap outImage = new Bitmap((int)outW, (int)outH);

			// calculate top left point
			float minX		= points[0].X;
			float minY		= points[0].Y;

			for(int c=0;c<=3;c++)
			{
				if (minX > points[c].X) minX = points[c].X;
				if (minY > points[c].Y) minY = points[c].Y;
			}

			// adjust points to make sure we transform within a canvas
			for(int c = 0; c <= 3; c ++)
			{
				points[c].X -= minX;
				points[c].Y -= minY;
			}

			// use only 3 points, 4th is not needed, it would be wasted
			PointF[] points3 = new PointF[]{ points[0], points[1], points[3]};

			// transform our targetBitmap onto outImage
			using (Graphics gfx			= Graphics.FromImage(outImage)) 
			{
				gfx.SmoothingMode		= System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				gfx.PixelOffsetMode		= System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				gfx.InterpolationMode	= System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				gfx.DrawImage(targetBitmap, points3);
			}

			return new CollageThumbLookup(name, site, title, outImage, points);
		}

		/// <summary>
		/// Count/4 uses integer division: with 3 thumbs it is 0, so the reset waits until no thumb
		/// is left; with 20 it happens at 5 or fewer.
		/// </summary>
		private void resetImages() 
		{
			// if there are less then 25% of images left reset available memeber
			// so use ability to have at most 75% of thumbs selected
			int count = 0;
			for (int c = 0; c < imageLookups.Count; c ++) 
				if (imageLookups[c].available) count ++;

			if (count <= (imageLookups.Count/4))
			{
				for (int c = 0; c < imageLookups.Count; c ++) 
				{
					ThumbLookup il	= imageLookups[c];
					il.available	= true;
				}
			}
		}

		#endregion 

        #region Public & Internal Methods

		/// <summary>
		/// Lookup wrapping an already transformed bitmap; its bits are locked in the constructor
		/// and stay locked until a caller unlocks them.
		/// </summary>
		internal  class CollageThumbLookup : ThumbLookup 
		{
			internal CollageThumbLookup(
				string name, 
				string site,
				string title,
				Bitmap bitmap,
				PointF[] points) 
			{
				rw				= bitmap.Width;
				rh				= bitmap.Height;
				available		= true;
				this.points		= points;
				this.name		= name;
				this.bitmap		= bitmap;
                this.site       = site;
                this.title      = title;
				this.pix		= 
					bitmap.LockBits(
						new Rectangle(0, 0, bitmap.Width,  bitmap.Height),
						ImageLockMode.ReadWrite,
						PixelFormat.Format32bppArgb);

				// clear the lowest alpha bit, we cannot trust it
				for (int loopY = 0; loopY < bitmap.Height; loopY ++)  
				{
					unsafe 
					{
						byte *pSrc = (byte *) pix.Scan0.ToPointer();
						pSrc += ((long)pix.Stride)*loopY;
						for (int loopX = 0; loopX < bitmap.Width; loopX ++) 
						{
							// Clearing bit 24 of each 32-bit BGRA pixel drops the alpha byte's
							// lowest bit, so a fully opaque pixel becomes 254.
							uint *p = (uint *)pSrc;
							*p = ((*p) & 0xfeffffff);
							pSrc += 4;
						}
					}
				}
			}	

			/// <summary>
			/// Scales the stored size and corners, truncating each to a whole number, then calls
			/// Dispose.
			/// </summary>
			internal void Resize(float scaleX, float scaleY)
			{
				rw = (int)(scaleX*rw);
				rh = (int)(scaleY*rh);
				
				for(int c=0;c<=3;c++)
				{
					points[c].X = (int)(scaleX*points[c].X);
					points[c].Y = (int)(scaleY*points[c].Y);
				}
				Dispose();
			}
		} 

		/// <summary>
		/// Resize touches only CollageThumbLookup entries; Release disposes every entry that still
		/// has a bitmap.
		/// </summary>
		internal class ImageLookups : List<ThumbLookup> 
		{
			internal void Resize(float scaleX, float scaleY, Progress.ProgressMonitor progressMonitor) 
			{
				for (int c = 0; c < Count; c ++) 
				{ 
					if (this[c] is CollageThumbLookup) ((CollageThumbLookup)this[c]).Resize(scaleX, scaleY);
				}
			}

			internal void Release() 
			{
				for(int c=0; c<Count;c++) 
				{
					ThumbLookup il	= this[c];
					if (il.bitmap != null) il.Dispose();
				}
				GC.Collect();
			}
		}
	
        /// <summary>
        /// Phase 3: renders each recorded placement through one high-quality Graphics, last entry
        /// first, so earlier entries end on top. Each entry's corners are moved to their own
        /// top-left, the thumb is redrawn into that shape and painted there with its stored error
        /// scaled by AdjustHue. Returns toBitmap, partly drawn if stopRedraw is set, or null after
        /// an error is shown.
        /// </summary>
        public Bitmap Redraw(
            Bitmap toBitmap, 
            ImageMapList imageMapList, 
            BuildParams buildParams,
            PointF[] regionClip) 
        {
        	try 
			{
				long tick						= DateTime.Now.Ticks;

				stopRedraw						= false;

				int taskCount					= imageMapList.Count;
				int progressorPos				= 0;

				Progress p						= null;
				if (ProgressMonitor != null)
				{
					p = ProgressMonitor(
						1,
						string.Empty,
						string.Empty);
                    if (p.Created)     
                        p.BeginInvoke(new EventHandler(delegate(object o, EventArgs e) { p.Maximum = taskCount; }));
				}

				Cursor.Current					= Cursors.WaitCursor;

				RectangleF r1					= new RectangleF(0, 0, toBitmap.Width, toBitmap.Height);				
				phase							= 3;

				using (Graphics gx				= Graphics.FromImage(toBitmap)) 
				{
					gx.SmoothingMode		= System.Drawing.Drawing2D.SmoothingMode.HighQuality;
					gx.PixelOffsetMode		= System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
					gx.InterpolationMode	= System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

					for (int e = imageMapList.Count-1; e >= 0; e --) 
					{
						if (stopRedraw) return toBitmap;
						// Keeps the UI responsive, which also lets a stop request from the UI be
						// seen on the next pass.
						Application.DoEvents();
						if (ProgressMonitor != null && p.Created)
						{
							int i = progressorPos+imageMapList.Count-e;
							long currentTick = DateTime.Now.Ticks-tick;
							currentTick /= TimeSpan.TicksPerMillisecond;
							if (currentTick > progressorUpdateInterval)
							{
								ProgressMonitor(
									i, 
									"Phase 3 of 3 (Generating final high quality rendering)",
									string.Format("Processing image {0} out of {1}.", imageMapList.Count-e, imageMapList.Count)
									);
								tick = DateTime.Now.Ticks;
							}
						}

						ImageMapInfo info		= imageMapList[e];

						// find top left point
						float minX				= int.MaxValue;
						float minY				= int.MaxValue;

						// The smallest X and Y among the four corners give the spot where the
						// redrawn thumb is placed.
						for(int i=0;i<=3;i++)
						{
							if (minX > info.points[i].X) minX = info.points[i].X;
							if (minY > info.points[i].Y) minY = info.points[i].Y;
						}

						PointF[] points		    = new PointF[4];
						for(int i=0;i<=3;i++)
						{
							points[i].X			= info.points[i].X - minX;
							points[i].Y			= info.points[i].Y - minY;
						}
                        ThumbLookup tl1         = info.thumbLookup;


                        try
                        {
                            // The library thumb is unlocked so RotateBitmap can draw from it, and
                            // relocked right after so matching code can read it again.
                            if (tl1.bitmap != null)
                            {
                                tl1.bitmap.UnlockBits(tl1.pix);
                                tl1.pix = null;
                            }
                        } catch { }
						using (ThumbLookup tl2	= RotateBitmap(tl1.name, tl1.site, tl1.title, tl1.bitmap, points))
						{
                           	tl1.pix				= 
								tl1.bitmap.LockBits(
									new Rectangle(0, 0, tl1.bitmap.Width, tl1.bitmap.Height), 
									ImageLockMode.ReadWrite, 
									PixelFormat.Format32bppArgb);

							// The new lookup comes back locked from its constructor; it is
							// unlocked for gx.DrawImage and relocked afterwards, restoring that
							// state before it is disposed.
							tl2.bitmap.UnlockBits(tl2.pix);
							ColorRGBI error		= new ColorRGBI();
							error.R				= info.error.R * buildParams.AdjustHue/100;
							error.G				= info.error.G * buildParams.AdjustHue/100;
							error.B				= info.error.B * buildParams.AdjustHue/100;

							DrawImage(
								toBitmap,
								tl2,
								(int)minX,
								(int)minY,
								error,
								buildParams,
								gx);

							tl2.pix				= tl2.bitmap.LockBits(new Rectangle(0, 0, tl2.bitmap.Width, tl2.bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
						}
					}
				}
				Cursor.Current = Cursors.Default;

				if (p != null && p.Created)
					p.BeginInvoke(new EventHandler(delegate(object o, EventArgs e) { p.Hide(); })); 

				return toBitmap;
			} 
			catch (Exception err) 
			{
				MessageBox.Show(err.Message);
			}
			return null;
		}
		
        #endregion
	}
}

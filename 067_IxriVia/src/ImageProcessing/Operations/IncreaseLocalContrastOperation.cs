using System;
using System.Linq;
using System.Drawing;
using System.Threading.Tasks;
using IxriVia.ImageProcessing;
using IxriVia.ImageProcessing.Filter;
using IxriVia.ImageProcessing.Operations;
using IxriVia.ImageProcessing.Parallelization;
using IxriVia.Mathematics;
using IxriVia.Mathematics.LinearAlgebra;

namespace IxriVia.ImageProcessing.Operations
{
	/// <inheritdoc />
	/// <summary>
	/// An operation that tunes the local contrast of a bitmap.
	/// </summary>
	public partial class IncreaseLocalContrastOperation : BitmapOperation
	{
		#region private fields

		/// <summary>
		/// Holds the source after optional gamma change and log mapping; it is rebuilt only when
		/// SourceChanged clears it, so every cached plane below derives from it.
		/// </summary>
		private PlanarBitmap _gammaCorrectedSrcBitmap;
		private float _localMinMaxFilterSize = 100;
		private float _maxContrast = 1.0f;
		private BitmapPlane _grayPlane;
		private float _gamma = float.NaN;
		private BitmapPlane _minComponentPlane;
		private BitmapPlane _maxComponentPlane;
		private BitmapPlane _minPlane;
		private BitmapPlane _maxPlane;
		private BitmapPlane _midPlane;
		private BitmapPlane _edgePlane;
		private BitmapRectSumLookup[] _noiseFilterLookup;
		private bool _updateMinMax;
		private bool _updateMid;
		private DomainTransformFilterOperation _domainTransOp;
		private float _outlierReductionFilterSize;
		private float _edgeDetection;

		#endregion

		/// <summary>
		/// Gets or sets a value that indicates the size of the filter used to reduce impulse noise in the maximum and minimum map. 
		/// </summary>
		public float OutlierReductionFilterSize
		{
			get { return _outlierReductionFilterSize; }
			set
			{
				if (value != _outlierReductionFilterSize)
				{
					_outlierReductionFilterSize = value;
					// The component planes are smoothed with this size, so they must be rebuilt
					// along with the min/max maps.
					_updateMinMax = true;
					_minComponentPlane = null;
					_maxComponentPlane = null;
				}
			}
		}


		/// <summary>
		/// Gets or sets a value that indicates the size of the local minimum/maximum filter.
		/// </summary>
		public float LocalMinMaxFilterSize
		{
			get
			{
				return _localMinMaxFilterSize;
			}
			set
			{
				if (value != _localMinMaxFilterSize)
				{
					_localMinMaxFilterSize = value;
					_updateMinMax = true;
					// The mid plane is smoothed with this size too, so it is recomputed on the
					// next shadow/highlight pass.
					_updateMid = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the maximum contrast.
		/// </summary>
		public float MaxContrast
		{
			get { return _maxContrast; }
			set
			{
				if (value != _maxContrast)
				{
					_maxContrast = value;
					_updateMinMax = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates how much the mid value will be pushed in dark regions.
		/// </summary>
		public float GammaCorrectShadow;

		/// <summary>
		/// Gets or sets a value that indicates how much the mid value will be pushed in light regions.
		/// </summary>
		public float GammaCorrectHighlight;

		/// <summary>
		/// Gets or sets a value that indicates extra contrast that will be applied after local contrast enhancement.
		/// </summary>
		public float ExtraContrast;

		/// <summary>
		/// Gets or sets a value that defines the edge detection intensity.
		/// </summary>
		public float EdgeDetection
		{
			get { return _edgeDetection; }
			set
			{
				if (value != _edgeDetection)
				{
					_edgeDetection = value;
					_updateMinMax = true;
					// Clearing the edge plane makes UpdateEdgePlane rebuild it with the new scale.
					_edgePlane = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the gamma correction value.
		/// </summary>
		public float Gamma
		{
			get { return _gamma; }
			set
			{
				if (value != _gamma)
				{
					_gamma = value;
					// Gamma changes the working source itself, so every cached plane is dropped.
					SourceChanged();
				}
			}

		}

		/// <summary>
		/// Gets or sets a value that indicates the noise filter factor.
		/// </summary>
		public float NoiseFilter
		{
			get;
			set;
		}

		private OperationType _operation;

		/// <summary>
		/// Gets or sets the <see cref="OperationType"/>.
		/// </summary>
		public OperationType Operation
		{
			get
			{
				return _operation;
			}
			set
			{
				if (value != _operation)
				{
					_operation = value;
					_updateMinMax = true;
					// The domain transform filter keeps its own settings; a new one is made after
					// switching modes.
					_domainTransOp = null;
				}
			}
		}

		/// <summary>
		/// Allow for display in log domain
		/// </summary>
		private bool _logDomain;

		/// <summary>
		/// Gets or sets a value that indicates whether to use log domain for the adjustment
		/// </summary>
		public bool LogDomain
		{
			get
			{
				return _logDomain;
			}
			set
			{
				if (value != _logDomain)
				{
					_logDomain = value;
					// The log mapping is baked into the working source, so all caches must be
					// rebuilt.
					SourceChanged();
				}
			}
		}

		/// <summary>
		/// Defines one of the methods to adjust the local contrast.
		/// </summary>
		public enum OperationType
		{
			/// <summary>
			/// Stretches the histogram of the range given by the
			/// min/max values of the gray scale version only.
			/// </summary>
			IIRIncreaseLocalContrastGray,

			/// <summary>
			/// Stretches the histogram of the range given by the
			/// min/max values of all RGB components.
			/// </summary>
			IIRIncreaseLocalContrastRGB,

			/// <summary>
			/// Stretches the histogram of the range given by the
			/// min/max values of all RGB components (filtered only in vertical direction).
			/// </summary>
			IIRIncreaseLocalContrastVerticalRGB,

			/// <summary>
			/// Stretches the histogram of the range given by the
			/// min/max values of all gray scale version using a FIR filter.
			/// </summary>
			FIRIncreaseLocalContrastGray,

			/// <summary>
			/// Stretches the histogram of the range given by the
			/// min/max values of all RGB components using a FIR filter.
			/// </summary>
			FIRIncreaseLocalContrastRGB,

			/// <summary>
			/// Stretches the histogram of the range given by the
			/// min/max values of all RGB components using a domain transform filter.
			/// </summary>
			DomainTransIncreaseLocalContrastRGB,

			/// <summary>
			/// Creates a gradient
			/// </summary>
			AutoVerticalGradient,

			/// <summary>
			/// Recursively extract minimum values.
			/// </summary>
			IIRMin,

			/// <summary>
			/// Recursively extract maximum values
			/// </summary>
			IIRMax,

			/// <summary>
			/// Recursively extract minimum values using FIR filter.
			/// </summary>
			FIRMin,

			/// <summary>
			/// Recursively extract maximum values using FIR filter.
			/// </summary>
			FIRMax,

			/// <summary>
			/// Recursively extract minimum values using Domain Transform Filter.
			/// </summary>
			DomainTransMin,

			/// <summary>
			/// Recursively extract maximum values using Domain Transform Filter.
			/// </summary>
			DomainTransMax,

			/// <summary>
			/// Use an edge detection filter.
			/// </summary>
			EdgeDetect
		};

		/// <summary>
		/// Drops every cached plane; they are rebuilt lazily on the next Apply.
		/// </summary>
		public override void SourceChanged()
		{
			base.SourceChanged();
			_gammaCorrectedSrcBitmap = null;
			_grayPlane = null;
			_midPlane = null;
			_minComponentPlane = null;
			_maxComponentPlane = null;
			_noiseFilterLookup = null;
			_minPlane = _maxPlane = null;
			_edgePlane = null;
			_domainTransOp = null;
		}

		private readonly double _log05 = Math.Log(0.5);

		#region private methods

		/// <summary>
		/// Creates the gauss filter.
		/// </summary>
		/// <returns></returns>
		protected BitmapPlane CreateGaussFilter()
		{
			// The kernel spans twice the rounded size plus one so it has an odd width with a
			// centre pixel; for a size of 100 that is 201 pixels with sigma 50.
			return TextureGenerator.CreateGaussTexture(IntMath.Round(LocalMinMaxFilterSize) * 2 + 1, LocalMinMaxFilterSize * .5f);
		}

		/// <summary>
		/// Creates a line with a gauss bell curve as coefficients.
		/// </summary>
		/// <returns></returns>
		protected float[] CreateGaussFilterLine()
		{
			// Same odd width as CreateGaussFilter. Weights are exp(-d²/(size/2)²), so with size
			// 100 the weight is 1 at the centre and 1/e at 50 pixels away.
			float[] weight = new float[IntMath.Round(LocalMinMaxFilterSize) * 2 + 1];
			int halfSize = weight.Length / 2;
			float n2 = RealMath.Sqr(LocalMinMaxFilterSize * .5f);
			for (int i = 0; i < weight.Length; i++)
			{
				weight[i] = (float)Math.Exp(-RealMath.Sqr(i - halfSize) / n2);
			}

			return weight;
		}

		/// <summary>
		/// Creates the circle filter line.
		/// </summary>
		/// <returns></returns>
		protected float[] CreateCircleFilterLine()
		{
			// Half the width of the Gauss line. Each weight is the height of a unit half-circle,
			// so the ends are 0 and the centre is 1; a size below 1 gives halfSize 0 and a zero
			// divisor.
			float[] weights = new float[IntMath.Round(LocalMinMaxFilterSize / 2) * 2 + 1];
			int halfSize = weights.Length / 2;

			for (int i = 0; i < weights.Length; i++)
			{
				weights[i] = (float)(Math.Sqrt(RealMath.Sqr(halfSize) - RealMath.Sqr(halfSize - i)) / (double)halfSize);
			}

			return weights;
		}

		private void UpdateMinMaxIIR_Gray()
		{
			if (_grayPlane == null)
			{
				_grayPlane = _gammaCorrectedSrcBitmap.ToGrayscalePlane();
			}

			// Min and max are filtered at the same time; each task writes only its own plane and
			// both read the shared gray plane.
			var minTask = Task<BitmapPlane>.Factory.StartNew(() =>
			{
				if (_minPlane == null)
				{
					_minPlane = new BitmapPlane(_grayPlane);
				}
				else
				{
					_minPlane.Assign(_grayPlane);
				}

				IIRMinMaxOperation.MinFilter(_minPlane, _edgePlane, LocalMinMaxFilterSize / 2.0f);

				return _minPlane;
			});

			var maxTask = Task<BitmapPlane>.Factory.StartNew(() =>
			{
				if (_maxPlane == null)
				{
					_maxPlane = new BitmapPlane(_grayPlane);
				}
				else
				{
					_maxPlane.Assign(_grayPlane);
				}
				IIRMinMaxOperation.MaxFilter(_maxPlane, _edgePlane, LocalMinMaxFilterSize / 2.0f);

				return _maxPlane;
			});

			// The destination is sized while the tasks run; the results are awaited only after
			// that.
			DstBitmap.New(_gammaCorrectedSrcBitmap.Width, _gammaCorrectedSrcBitmap.Height, _gammaCorrectedSrcBitmap.PlaneCount, _gammaCorrectedSrcBitmap.Gamma);
			_minPlane = minTask.Result;
			_maxPlane = maxTask.Result;
		}

		private void PrepareMinComponentPlane()
		{
			if (_minComponentPlane == null)
			{
				// Per-pixel minimum over all colour planes, so a pixel counts as dark if any one
				// channel is dark.
				_minComponentPlane = new BitmapPlane(_gammaCorrectedSrcBitmap.Planes[0]);
				for (int i = 1; i < _gammaCorrectedSrcBitmap.PlaneCount; i++)
				{
					_minComponentPlane.Min((MatrixFloat)_gammaCorrectedSrcBitmap.Planes[i]);
				}

				if (OutlierReductionFilterSize > 0)
				{
					// Smoothing keeps isolated bright or dark pixels from dragging the local
					// limit.
					_minComponentPlane.IIRSmooth(OutlierReductionFilterSize);
				}
			}
		}


		private void PrepareMaxComponentPlane()
		{
			if (_maxComponentPlane == null)
			{
				_maxComponentPlane = new BitmapPlane(_gammaCorrectedSrcBitmap.Planes[0]);
				for (int i = 1; i < _gammaCorrectedSrcBitmap.PlaneCount; i++)
				{
					_maxComponentPlane.Max(_gammaCorrectedSrcBitmap.Planes[i]);
				}

				if (OutlierReductionFilterSize > 0)
				{
					_maxComponentPlane.IIRSmooth(OutlierReductionFilterSize);
				}
			}
		}


		private void UpdateMinMaxIIR_RGB()
		{
			var minTask = Task<BitmapPlane>.Factory.StartNew(() =>
			{
				PrepareMinComponentPlane();

				if (_minPlane == null)
				{
					_minPlane = new BitmapPlane(_minComponentPlane);
				}
				else
				{
					_minPlane.Assign(_minComponentPlane);
				}

				IIRMinMaxOperation.MinFilter(_minPlane, _edgePlane, LocalMinMaxFilterSize / 2f);

				return _minPlane;
			});

			var maxTask = Task<BitmapPlane>.Factory.StartNew(() =>
			{
				PrepareMaxComponentPlane();
				if (_maxPlane == null)
				{
					_maxPlane = new BitmapPlane(_maxComponentPlane);
				}
				else
				{
					_maxPlane.Assign(_maxComponentPlane);
				}
				IIRMinMaxOperation.MaxFilter(_maxPlane, _edgePlane, LocalMinMaxFilterSize / 2.0f);

				return _maxPlane;
			});



			DstBitmap.New(_gammaCorrectedSrcBitmap.Width, _gammaCorrectedSrcBitmap.Height, _gammaCorrectedSrcBitmap.PlaneCount, _gammaCorrectedSrcBitmap.Gamma);
			_minPlane = minTask.Result;
			_maxPlane = maxTask.Result;
		}

		private void UpdateMinMaxDomainTrans_RGB()
		{
			// Both component planes must exist before the filter runs; they are independent, so
			// they are built in parallel.
			Parallel.Invoke(PrepareMinComponentPlane, PrepareMaxComponentPlane);

			if (_domainTransOp == null)
			{
				_domainTransOp = new DomainTransformFilterOperation();
			}

			_domainTransOp.JointImage = _gammaCorrectedSrcBitmap;
			// The source holds one plane: first the min component plane, then the max one. The
			// joint image guides where edges stop the spread.
			_domainTransOp.SrcBitmap = new PlanarBitmap(1);
			_domainTransOp.SigmaS = LocalMinMaxFilterSize;
			// EdgeDetection is given in percent; 50 becomes a range sigma of 0.5.
			_domainTransOp.SigmaR = EdgeDetection / 100.0f;
			_domainTransOp.SrcBitmap[0] = _minComponentPlane;
			_domainTransOp.DstBitmap = new PlanarBitmap();
			_domainTransOp.Operation = DomainTransformFilterOperation.OperationType.Min;
			_domainTransOp.Apply();
			_minPlane = _domainTransOp.DstBitmap[0];

			_domainTransOp.SrcBitmap[0] = _maxComponentPlane;
			// A fresh destination is needed, or the max result would overwrite the min plane just
			// taken from it.
			_domainTransOp.DstBitmap = new PlanarBitmap();
			_domainTransOp.Operation = DomainTransformFilterOperation.OperationType.Max;
			_domainTransOp.Apply();
			_maxPlane = _domainTransOp.DstBitmap[0];

			DstBitmap.New(_gammaCorrectedSrcBitmap.Width, _gammaCorrectedSrcBitmap.Height, _gammaCorrectedSrcBitmap.PlaneCount, _gammaCorrectedSrcBitmap.Gamma);
		}

		private void UpdateMinMaxVerticalIIR_RGB()
		{
			var minTask = Task<BitmapPlane>.Factory.StartNew(() =>
			{
				PrepareMinComponentPlane();

				if (_minPlane == null)
				{
					_minPlane = new BitmapPlane(_minComponentPlane);
				}
				else
				{
					_minPlane.Assign(_minComponentPlane);
				}

				IIRMinMaxOperation.MinFilterVertical(_minPlane, LocalMinMaxFilterSize / 2.0f);

				return _minPlane;
			});

			var maxTask = Task<BitmapPlane>.Factory.StartNew(() =>
			{
				PrepareMaxComponentPlane();
				if (_maxPlane == null)
				{
					_maxPlane = new BitmapPlane(_maxComponentPlane);
				}
				else
				{
					_maxPlane.Assign(_maxComponentPlane);
				}
				IIRMinMaxOperation.MaxFilterVertical(_maxPlane, LocalMinMaxFilterSize / 2.0f);

				return _maxPlane;
			});



			DstBitmap.New(_gammaCorrectedSrcBitmap.Width, _gammaCorrectedSrcBitmap.Height, _gammaCorrectedSrcBitmap.PlaneCount, _gammaCorrectedSrcBitmap.Gamma);
			_minPlane = minTask.Result;
			_maxPlane = maxTask.Result;
		}

		private void UpdateMinMaxFIR_Gray()
		{
			if (_grayPlane == null)
			{
				_grayPlane = _gammaCorrectedSrcBitmap.ToGrayscalePlane();
			}

			if (_minPlane == null)
			{
				_minPlane = new BitmapPlane();
			}

			if (_maxPlane == null)
			{
				_maxPlane = new BitmapPlane();
			}

			float[] lineWeight = CreateGaussFilterLine();

			FIRMinMaxOperation.MinFilter(_grayPlane, _minPlane, lineWeight);
			FIRMinMaxOperation.MaxFilter(_grayPlane, _maxPlane, lineWeight);

			DstBitmap.New(_gammaCorrectedSrcBitmap.Width, _gammaCorrectedSrcBitmap.Height, _gammaCorrectedSrcBitmap.PlaneCount, _gammaCorrectedSrcBitmap.Gamma);
		}

		private void UpdateMinMaxFIR_RGB()
		{
			float[] kernel = CreateGaussFilterLine();

			var minTask = Task<BitmapPlane>.Factory.StartNew(() =>
			{
				PrepareMinComponentPlane();

				if (_minPlane == null)
				{
					_minPlane = new BitmapPlane(_minComponentPlane);
				}

				// FIR filters write into a separate destination, so the component plane is left
				// intact for reuse.
				FIRMinMaxOperation.MinFilter(_minComponentPlane, _minPlane, kernel);
				return _minPlane;
			});

			var maxTask = Task<BitmapPlane>.Factory.StartNew(() =>
			{
				PrepareMaxComponentPlane();
				if (_maxPlane == null)
				{
					_maxPlane = new BitmapPlane(_maxComponentPlane);
				}

				FIRMinMaxOperation.MaxFilter(_maxComponentPlane, _maxPlane, kernel);
				return _maxPlane;
			});

			DstBitmap.New(_gammaCorrectedSrcBitmap.Width, _gammaCorrectedSrcBitmap.Height, _gammaCorrectedSrcBitmap.PlaneCount, _gammaCorrectedSrcBitmap.Gamma);
			_minPlane = minTask.Result;
			_maxPlane = maxTask.Result;
		}

		private void UpdateMinMaxAutoGradient()
		{
			// Rows used to sample the top and bottom limits, clamped to between 1 and the image
			// height.
			int roiHeight = IntMath.EnsureRange(IntMath.Round(LocalMinMaxFilterSize), 1, _gammaCorrectedSrcBitmap.Height);

			var minTask = Task<BitmapPlane>.Factory.StartNew(() =>
			{
				PrepareMinComponentPlane();

				float min1 = _minComponentPlane.Min(new Rectangle(0, 0, _minComponentPlane.Width, roiHeight));
				float min2 = _minComponentPlane.Min(new Rectangle(0, _minComponentPlane.Height - roiHeight, _minComponentPlane.Width, roiHeight));

				if (_minPlane == null)
				{
					_minPlane = new BitmapPlane(_minComponentPlane.Width, _minComponentPlane.Height);
				}

				CreateVerticalGradient(_minPlane, min1, min2);
				return _minPlane;
			});

			var maxTask = Task<BitmapPlane>.Factory.StartNew(() =>
				{
					PrepareMaxComponentPlane();

					float max1 = _maxComponentPlane.Max(new Rectangle(0, 0, _maxComponentPlane.Width, roiHeight));
					float max2 = _maxComponentPlane.Max(new Rectangle(0, _maxComponentPlane.Height - roiHeight, _maxComponentPlane.Width, roiHeight));

					if (_maxPlane == null)
					{
						_maxPlane = new BitmapPlane(_maxComponentPlane.Width, _maxComponentPlane.Height);
					}

					CreateVerticalGradient(_maxPlane, max1, max2);

					return _maxPlane;
				});

			DstBitmap.New(_gammaCorrectedSrcBitmap.Width, _gammaCorrectedSrcBitmap.Height, _gammaCorrectedSrcBitmap.PlaneCount, _gammaCorrectedSrcBitmap.Gamma);

			_minPlane = minTask.Result;
			_maxPlane = maxTask.Result;
		}

		private void UpdateEdgePlane()
		{
			if (EdgeDetection > 0 && _edgePlane == null)
			{
				if (_grayPlane == null)
				{
					_grayPlane = _gammaCorrectedSrcBitmap.ToGrayscalePlane();
				}

				EdgeDetectFilter edgeFilter = new EdgeDetectFilter();
				edgeFilter.FilterSize = 0.1f;
				edgeFilter.Scale = EdgeDetection;
				_edgePlane = new BitmapPlane();
				edgeFilter.Apply(_grayPlane, _edgePlane);
				// Turns edge strength into a weight where edges are near 0 and flat areas near 1.
				// The floor of 0.001 keeps the weight from reaching zero.
				_edgePlane.SubtractFrom(1);
				_edgePlane.EnsureRange(0.001f, 1);
			}
		}

		/// <summary>
		/// Applies to operation to all planes.
		/// </summary>
		public override void Apply()
		{
			if (_gammaCorrectedSrcBitmap == null)
			{
				// A NaN Gamma means the source gamma is kept.
				if (!float.IsNaN(Gamma) && GetSource().Gamma != Gamma)
				{
					_gammaCorrectedSrcBitmap = new PlanarBitmap();
					var gammaOp = new SetGammaOperation();
					gammaOp.SrcBitmap = GetSource();
					gammaOp.DstBitmap = _gammaCorrectedSrcBitmap;
					gammaOp.NewGamma = Gamma;
					gammaOp.Apply();
				}
				else if (SrcBitmap == null)
				{
					_gammaCorrectedSrcBitmap = new PlanarBitmap();
					// With no source set the operation runs in place, so a copy of the current
					// destination content becomes the input; DstBitmap keeps its planes.
					_gammaCorrectedSrcBitmap.Assign(DstBitmap);
				}
				else
				{
					_gammaCorrectedSrcBitmap = SrcBitmap;
				}

				if (LogDomain)
				{
					// The log mapping runs in place, so a shared SrcBitmap is copied first to
					// leave the caller's image unchanged.
					if (_gammaCorrectedSrcBitmap == SrcBitmap)
					{
						_gammaCorrectedSrcBitmap = new PlanarBitmap(_gammaCorrectedSrcBitmap);
					}

					BitmapPixelOperation.Apply(
						_gammaCorrectedSrcBitmap,
						_gammaCorrectedSrcBitmap,
						(float a) => (float)((Math.Log(a + 1e-8) + 6) / 6));
				}
			}

			// Only the IIR filters and edge output use the edge plane; other modes clear it so a
			// stale plane is not reused.
			if (Operation == OperationType.IIRIncreaseLocalContrastGray ||
				Operation == OperationType.IIRIncreaseLocalContrastRGB ||
				Operation == OperationType.IIRMax ||
				Operation == OperationType.IIRMin ||
				Operation == OperationType.EdgeDetect)
			{
				UpdateEdgePlane();
			}
			else
			{
				_edgePlane = null;
			}

			if (Operation == OperationType.IIRIncreaseLocalContrastGray ||
				Operation == OperationType.IIRIncreaseLocalContrastRGB ||
				Operation == OperationType.IIRIncreaseLocalContrastVerticalRGB ||
				Operation == OperationType.FIRIncreaseLocalContrastGray ||
				Operation == OperationType.FIRIncreaseLocalContrastRGB ||
				Operation == OperationType.DomainTransIncreaseLocalContrastRGB ||
				Operation == OperationType.AutoVerticalGradient)
			{
				if (_updateMinMax || _minPlane == null || _maxPlane == null)
				{
					// The flag is cleared before rebuilding, so a setter called during the rebuild
					// still sets it again.
					_updateMinMax = false;

					switch (Operation)
					{
						case OperationType.IIRIncreaseLocalContrastGray:
							UpdateMinMaxIIR_Gray();
							break;
						case OperationType.IIRIncreaseLocalContrastRGB:
							UpdateMinMaxIIR_RGB();
							break;
						case OperationType.IIRIncreaseLocalContrastVerticalRGB:
							UpdateMinMaxVerticalIIR_RGB();
							break;
						case OperationType.FIRIncreaseLocalContrastGray:
							UpdateMinMaxFIR_Gray();
							break;
						case OperationType.FIRIncreaseLocalContrastRGB:
							UpdateMinMaxFIR_RGB();
							break;
						case OperationType.DomainTransIncreaseLocalContrastRGB:
							UpdateMinMaxDomainTrans_RGB();
							break;
						case OperationType.AutoVerticalGradient:
							UpdateMinMaxAutoGradient();
							break;
						default:
							throw new NotImplementedException();
					}

					if (MaxContrast < 1.0f)
					{
						EnsureMinimumDifference();
					}
				}
				else
				{
					// The min/max maps are reused, but the destination must still match the
					// current source size.
					DstBitmap.New(_gammaCorrectedSrcBitmap.Width, _gammaCorrectedSrcBitmap.Height, _gammaCorrectedSrcBitmap.PlaneCount, _gammaCorrectedSrcBitmap.Gamma);
				}

				if (GammaCorrectShadow > 0 || GammaCorrectHighlight > 0)
				{
					if (_noiseFilterLookup == null)
					{
						_noiseFilterLookup = new BitmapRectSumLookup[_gammaCorrectedSrcBitmap.PlaneCount];
					}

					if (_grayPlane == null)
					{
						_grayPlane = _gammaCorrectedSrcBitmap.ToGrayscalePlane();
					}

					if (_midPlane == null)
					{
						_midPlane = new BitmapPlane(_grayPlane);
						_midPlane.IIRSmooth(LocalMinMaxFilterSize);
					}
					else if (_updateMid)
					{
						_midPlane.Assign(_grayPlane);
						_midPlane.IIRSmooth(LocalMinMaxFilterSize);
					}

					// The mid plane is up to date here whether or not it was rebuilt.
					_updateMid = false;

					Parallel.For(0, _gammaCorrectedSrcBitmap.PlaneCount, (int i) =>
						{
							LocalHistogramStretchGammaAdaptiveSmooth(_gammaCorrectedSrcBitmap.Planes[i], DstBitmap.Planes[i], i);
						});
				}
				else if (NoiseFilter > 0)
				{
					if (_noiseFilterLookup == null)
					{
						_noiseFilterLookup = new BitmapRectSumLookup[_gammaCorrectedSrcBitmap.PlaneCount];
					}

					Parallel.For(0, _gammaCorrectedSrcBitmap.PlaneCount, (int i) =>
						{
							LocalHistogramStretchAdaptiveSmooth(_gammaCorrectedSrcBitmap.Planes[i], DstBitmap.Planes[i], i);
						});
				}
				else
				{
					Parallel.For(0, _gammaCorrectedSrcBitmap.PlaneCount, (int i) =>
						{
							LocalHistogramStretch(_gammaCorrectedSrcBitmap.Planes[i], DstBitmap.Planes[i]);
						});
				}

				if (LogDomain)
				{
					BitmapPixelOperation.Apply(
						DstBitmap,
						DstBitmap,
						(float a) => (float)(Math.Exp(a * 6.0 - 6.0) - 1e-8));
				}

				if (ExtraContrast != 0)
				{
					Parallel.For(0, _gammaCorrectedSrcBitmap.PlaneCount, (int i) =>
						{
							ContrastOperation.ApplyContrast(DstBitmap.Planes[i], ExtraContrast);
						});
				}
			}
			else
			{
				if (Operation == OperationType.DomainTransMin || Operation == OperationType.DomainTransMax)
				{
					if (_domainTransOp == null)
					{
						_domainTransOp = new DomainTransformFilterOperation();
					}

					_domainTransOp.JointImage = _gammaCorrectedSrcBitmap;
					_domainTransOp.SigmaS = LocalMinMaxFilterSize;
					_domainTransOp.SigmaR = EdgeDetection / 100.0f;
					if (Operation == OperationType.DomainTransMin)
					{
						_domainTransOp.Operation = DomainTransformFilterOperation.OperationType.Min;
					}
					else
					{
						_domainTransOp.Operation = DomainTransformFilterOperation.OperationType.Max;
					}
					_domainTransOp.SrcBitmap = _gammaCorrectedSrcBitmap;
					_domainTransOp.DstBitmap = DstBitmap;
					_domainTransOp.Apply();

					if (LogDomain)
					{
						BitmapPixelOperation.Apply(
						DstBitmap,
						DstBitmap,
						(float a) => (float)(Math.Exp(a * 6.0 - 6.0) - 1e-8));
					}
				}
				else
				{
					base.Apply();

					if (LogDomain && Operation != OperationType.EdgeDetect)
					{
						BitmapPixelOperation.Apply(
						DstBitmap,
						DstBitmap,
						(float a) => (float)(Math.Exp(a * 6.0 - 6.0) - 1e-8));
					}
				}
			}

			// The output carries the gamma the work was done in, which may differ from the source.
			DstBitmap.Gamma = _gammaCorrectedSrcBitmap.Gamma;
		}

		/// <summary>
		/// Applies to operation to a plane.
		/// </summary>
		/// <param name="srcPlane">The plane to be filtered.</param>
		/// <param name="dstPlane">The result of the filter process.</param>
		/// <param name="planeIndex"></param>
		protected override void ApplyToPlane(BitmapPlane srcPlane, BitmapPlane dstPlane, int planeIndex)
		{
			// The given source plane is replaced, so gamma and log mapping apply in the per-plane
			// modes too.
			srcPlane = _gammaCorrectedSrcBitmap[planeIndex];
			switch (Operation)
			{
				case OperationType.IIRMin:
					dstPlane.Assign(srcPlane);
					// Unlike the contrast modes, which use half the filter size, this uses the
					// full size.
					IIRMinMaxOperation.MinFilter(dstPlane, _edgePlane, LocalMinMaxFilterSize);
					break;
				case OperationType.IIRMax:
					dstPlane.Assign(srcPlane);
					IIRMinMaxOperation.MaxFilter(dstPlane, _edgePlane, LocalMinMaxFilterSize);
					break;
				case OperationType.FIRMin:
					FIRMinMaxOperation.MinFilter(srcPlane, dstPlane, CreateGaussFilterLine());
					break;
				case OperationType.FIRMax:
					FIRMinMaxOperation.MaxFilter(srcPlane, dstPlane, CreateGaussFilterLine());
					break;
				case OperationType.EdgeDetect:
					if (_edgePlane == null)
					{
						// Without edge detection the edge weight is 1 everywhere, so the output is
						// a flat plane.
						dstPlane.Fill(1.0f);
					}
					else
					{
						dstPlane.Assign(_edgePlane);
					}
					break;
				default:
					throw new NotImplementedException();
			}
		}

		#endregion
	}
}

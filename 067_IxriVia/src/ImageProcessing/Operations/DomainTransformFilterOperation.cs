/*
 * Filters a planar bitmap while keeping its edges sharp: each channel is filtered along rows and
 * then along columns (by transposing), with recursive one-pass filters whose feedback weight falls
 * where the joint or input image changes sharply. Apply may first map the data to the log domain
 * or to the requested gamma, then calls FilterCore. FilterCore builds or reuses the cached
 * gradient planes, turns them into per-pixel distances, and runs NumIterations horizontal and
 * vertical rounds with shrinking sigmas. The row filter is picked by Operation: plain blending,
 * one-sided updates for Min and Max, or zero-filling propagation for Colorize in the first two
 * rounds. The cached gradients stay valid until SourceChanged clears them, which setting Gamma or
 * LogDomain triggers.
 */
using System;
using System.Linq;
using IxriVia.Mathematics;
using IxriVia.Mathematics.LinearAlgebra;
using System.Threading.Tasks;

namespace IxriVia.ImageProcessing.Operations
{
    /// <summary>
    /// Settings are public fields and properties read on each Apply; of these, only Gamma and
    /// LogDomain reset the cached gradients when changed.
    /// </summary>
    public class DomainTransformFilterOperation : BitmapOperation
    {
        /// <summary>
        /// NaN means keep the source gamma; any other value that differs from the source's gamma
        /// makes Apply convert the input first, but only outside log-domain mode.
        /// </summary>
        float _gamma = float.NaN;
        public float Gamma
        {
            get { return _gamma; }
            set { if (value != _gamma) { _gamma = value; SourceChanged(); } }
        }
        /// <summary>
        /// Process input image domain data as log(x + _logDomainEps).
        /// This is wrong mathematically, but produces less artificts as it reduces dynamic range of image.
        /// EPS is chosen as 1e-8 to ensure small values impact as well.
        /// </summary>
        bool _logDomain = false;
        public bool LogDomain
        {
            get
            {
                return _logDomain;
            }
            set
            {
                // Changing the mode invalidates the cached gradients, because in log mode they are
                // computed from log-mapped data.
                if (value != _logDomain)
                {
                    _logDomain = value;
                    SourceChanged();
                };
            }
        }
        /// <summary>
        /// Added before the log and subtracted after the exp, so a zero pixel maps to about -18.4
        /// and comes back as 0.
        /// </summary>
        const double _logDomainEps = 1e-8;

        ///<summary> (SigmaS, SigmaR) - filter sigmas in the spatial and feature domains. </summary>
        public float SigmaS = 20;
        /// <summary>
        /// Their ratio scales the gradients in FilterCore: with the defaults 20 / 0.4 = 50, a
        /// summed difference of 0.02 doubles the local distance. No cache reset is needed when they
        /// change, because the ratio is applied on each call.
        /// </summary>
        public float SigmaR = 0.4f;
        ///<summary>Number of filter iterations</summary>
        public int NumIterations = 3;
        public enum OperationType
        { 
            ///<summary>Regular smoothing filtering</summary>
            Smooth,
            ///<summary>Chroma transfer filtering</summary>
            Colorize,
            ///<summary>Minimum filtering</summary>
            Min,
            ///<summary>Maximum filtering</summary>
            Max
        }
        /// <summary>
        /// Defaults to Smooth, the first member.
        /// </summary>
        public OperationType Operation;

        ///<summary>Joint image to use in place of input. WARINING: currently will not be taken into account when gradient data is cached!</summary>
        public PlanarBitmap JointImage = null;
        ///<summary>Cached derivatives outprod terms for performance</summary>
        BitmapPlane _dIdx = null;
        /// <summary>
        /// Sums over the joint channels of absolute horizontal (_dIdx) and vertical (_dIdy)
        /// differences; null means FilterCore must compute them again.
        /// </summary>
        BitmapPlane _dIdy = null;

        /// <summary>
        /// After the base notification, drops the gradient cache so that the next FilterCore
        /// rebuilds it from the current source or joint image.
        /// </summary>
        public override void SourceChanged()
        {
            base.SourceChanged();
            _dIdx = null;
            _dIdy = null;
        }

        /// <summary>
        /// Implementation of
        /// "Domain Transform for Edge-Aware Image and Video Processing", Eduardo Gastal and Manuel Oliveira, SIGGRAPH 2011 
        /// Filters in spatial domain, but taking into account edge information in the feature domain.
        /// The algorithm is instantaneous, compared with original bilat iteration operations
        /// </summary>
        public override void Apply()
        {
            var I = GetSource();

            if (LogDomain)
            {
                BitmapPixelOperation.Apply(I, DstBitmap, (a) =>
                {
                    return (float)Math.Log(a + _logDomainEps);
                });
                FilterCore(DstBitmap, DstBitmap);
                BitmapPixelOperation.Apply(DstBitmap, DstBitmap, (a) =>
                {
                    return (float)(Math.Exp(a) - _logDomainEps);
                });
            }
            else
            {
                // The conversion goes into a new bitmap so the source keeps its gamma; if Gamma is
                // NaN or already equal, the source is filtered directly.
                if (!float.IsNaN(Gamma) && Gamma != I.Gamma)
                {
                    SetGammaOperation setGamma = new SetGammaOperation();
                    setGamma.SrcBitmap = I;
                    setGamma.DstBitmap = new PlanarBitmap();
                    setGamma.NewGamma = Gamma;
                    setGamma.Apply();
                    I = setGamma.DstBitmap;
                }

                FilterCore(I, DstBitmap);
            }
        }

        /// <summary>
        /// Workhorse method
        /// Effectively iterates throgh size data until desiref filter catcheness is reached
        /// </summary>
        private void FilterCore(PlanarBitmap I, PlanarBitmap F)
        {
            // Gradients are rebuilt only after SourceChanged has cleared them; otherwise the
            // planes from an earlier call are reused.
            if (_dIdx == null || _dIdy == null)
            {
                PlanarBitmap jointImage;// gradient source
                if (JointImage != null)
                {
                    // The gradient planes must line up pixel for pixel with the image being
                    // filtered, so a size mismatch throws.
                    if(JointImage.Width != I.Width || JointImage.Height != I.Height)
                    {
                        throw new Exception("Input and joint images must have equal width and height");
                    }
                    // In log mode the joint image is logged into a new bitmap, so its edges are
                    // measured on the same scale as the logged input.
                    if (LogDomain)
                    {
                        jointImage = new PlanarBitmap();
                        BitmapPixelOperation.Apply(JointImage, jointImage, (a) =>
                        {
                            return (float)Math.Log(a + _logDomainEps);
                        });
                    }
                    else
                    {
                        jointImage = JointImage;
                    }
                }
                else
                {
                    jointImage = I;
                }
                
                int numJointChannels = jointImage.PlaneCount;

                //Compute differencials of image in the feature domain
                PlanarBitmap dIcdx = new PlanarBitmap(jointImage);
                PlanarBitmap dIcdy = new PlanarBitmap(jointImage);
                // For each channel, horizontal and vertical differences run at the same time on
                // the two separate bitmaps; taking absolute values keeps only the size of a
                // change, not its sign.
                Parallel.For(0, (int)numJointChannels, c =>
                {
                    Parallel.Invoke(() =>
                    {
                        dIcdx[c].DiffHorz();
                        dIcdx[c].Abs();
                    }, () =>
                    {
                        dIcdy[c].DiffVert();
                        dIcdy[c].Abs();
                    });
                });

                // Summing over channels gives an L1 gradient, so an edge in any channel raises it.
                // The two directions are summed concurrently, and each task writes only its own
                // field.
                Parallel.Invoke(() =>
                {
                    _dIdx = new BitmapPlane(dIcdx[0]);
                    for (int c = 1; c < numJointChannels; c++)
                    {
                        _dIdx.Add(dIcdx[c]);
                    }
                }, () =>
                {
                    _dIdy = new BitmapPlane(dIcdy[0]);
                    for (int c = 1; c < numJointChannels; c++)
                    {
                        _dIdy.Add(dIcdy[c]);
                    }
                });
            }

            BitmapPlane dHdx = null;
            BitmapPlane dVdy = null;

            Parallel.Invoke(() =>
            {
                // dHdx = 1 + (SigmaS/SigmaR)·|dI/dx|, never below 1. With a ratio of 50, a flat
                // spot gives 1 and a summed difference of 0.1 gives 6, which lowers the feedback
                // weight in the row filters.
                dHdx = new BitmapPlane(_dIdx);
                dHdx.Mult(SigmaS / SigmaR);
                dHdx.Add((float)1.0);
            }, () =>
            {
                dVdy = new BitmapPlane(_dIdy);
                dVdy.Mult(SigmaS / SigmaR);
                dVdy.Add((float)1.0);
            });
            // Transposed so the vertical pass can use the same row routine on the transposed
            // image, whose rows are the original columns.
            dVdy.Transpose();

            //Perform the filtering in the recursive muturall way
            if (!object.ReferenceEquals(F, I))
            {
                // F takes the input's content, except when both are the same bitmap, as in
                // log-domain mode.
                F.Assign(I);
            }
            // Never updated in the loop, so every round's sigma is derived from SigmaS.
            double sigmaPrev = SigmaS;
            PlanarBitmap transF = new PlanarBitmap();
            // For Colorize, transF keeps the unfiltered input for the first round's vertical pass.
            if (Operation == OperationType.Colorize)
            {
                transF.Assign(F);
            }

            for (var i = 1; i <= NumIterations; i++)
            {
                // Sigma halves each round and is scaled so the variances sum to SigmaS². With
                // SigmaS 20 and 3 iterations, sqrt(4³ - 1) = 7.94 gives sigmas of 17.46, 8.73 and
                // 4.36, whose squares add to 400.
                double sigmaHi = sigmaPrev * Math.Sqrt(3) * Math.Pow(2, NumIterations - i) / Math.Sqrt(Math.Pow(4, NumIterations) - 1);
                TransformedDomainRecursiveFilterHorizontal(F, dHdx, i, sigmaHi);

                // Normally the vertical pass works on the horizontally filtered result; in
                // Colorize's first round it works on the original input instead.
                if (Operation != OperationType.Colorize || i != 1)
                {
                    transF.Assign(F);
                }
                // Columns are filtered by transposing, running the row filter with the transposed
                // vertical distances, and transposing back to the original layout.
                TransposeOperation.Apply(transF);
                TransformedDomainRecursiveFilterHorizontal(transF, dVdy, i, sigmaHi);
                TransposeOperation.Apply(transF);
                // In Colorize's first round, the horizontal and vertical results both come from
                // the same input, so they are averaged instead of chained.
                if (Operation != OperationType.Colorize || i != 1)
                {
                    F.Assign(transF);
                }
                else
                {
                    // Here the filtered transF, transposed back, is averaged with F.
                    Parallel.For(0, (int)F.PlaneCount, p =>
                    {
                        F[p].Add(transF[p]);
                        F[p].Mult((float)0.5);
                    });
                }
            }
        }

        /// <summary>
        /// Horiztontal 1D filteting in interation, chosen by operation type
        /// </summary>
        private void TransformedDomainRecursiveFilterHorizontal(PlanarBitmap F, BitmapPlane dVdx, int i, double sigmaHi)
        {
            // i selects the Colorize routine only for rounds 1 and 2; later Colorize rounds use
            // the plain smoothing routine.
            if (Operation == OperationType.Min)
            {
                TransformedDomainRecursiveFilterHorizontalMin(F, dVdx, sigmaHi);
            }
            else if (Operation == OperationType.Max)
            {
                TransformedDomainRecursiveFilterHorizontalMax(F, dVdx, sigmaHi);
            }
            else if (Operation == OperationType.Colorize && i<=2)
            {
                TransformedDomainRecursiveFilterHorizontalColorize(F, dVdx, sigmaHi);
            }
            else
            {
                TransformedDomainRecursiveFilterHorizontalSmooth(F, dVdx, sigmaHi);
            }
        }

        /// <summary>
        /// Horiztontal 1D filteting in interation for regular case
        /// </summary>
        private void TransformedDomainRecursiveFilterHorizontalSmooth(PlanarBitmap F, BitmapPlane D, double sigma)
        {
            // Feedback weight per pixel is V = exp(-√2·d/sigma). Since d ≥ 1, V ≤ exp(-√2/sigma).
            // For example, sigma 17.46 gives 0.922 at d = 1 but 0.016 at d = 51, so strong edges
            // nearly stop the blending.
            double a = -Math.Sqrt(2) / sigma;
            BitmapPlane V = new BitmapPlane();
            BitmapPixelOperation.ApplyToPlane(D, V, (d) =>
            {
                return (float)Math.Exp(a * d);
            });
            // Planes run in parallel and so do rows: each row is written by one task only, and V
            // is only read.
            Parallel.For(0, (int)F.PlaneCount, c =>
            {
                BitmapPlane plane = F[c];
                Parallel.For(0, plane.Height, y =>
                {
                    unsafe
                    {
                        fixed (float* pYElements = &plane.Elements[y, 0])
                        {
                            fixed (float* pVElements = &V.Elements[y, 0])
                            {
                                // Causal pass: y[x] becomes (1-v)·y[x] + v·y[x-1], using the
                                // already updated left neighbour, with V[x-1] weighting the step
                                // from x-1 to x. Example: v = 0.9, y[x-1] = 1, y[x] = 0 gives 0.9.
                                for (int x = 1; x < plane.Width; x++)
                                {
                                    pYElements[x] = pYElements[x] + pVElements[x - 1] * (pYElements[x - 1] - pYElements[x]);
                                }
                            }
                        }
                    }
                });
                // The right-to-left pass starts only after every row's left-to-right pass has
                // finished, and it works on that output. V[x] weights the step from x to x+1, so
                // both passes use the same weight for the edge between two pixels.
                Parallel.For(0, plane.Height, y =>
                {
                    unsafe
                    {
                        fixed (float* pYElements = &plane.Elements[y, 0])
                        {
                            fixed (float* pVElements = &V.Elements[y, 0])
                            {
                                for (int x = plane.Width - 2; x >= 0; x--)
                                {
                                    pYElements[x] = pYElements[x] + pVElements[x] * (pYElements[x + 1] - pYElements[x]);
                                }
                            }
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Horiztontal 1D filteting in interation for min case
        /// </summary>
        private void TransformedDomainRecursiveFilterHorizontalMin(PlanarBitmap F, BitmapPlane D, double sigma)
        {
            // Uses the same weights as the smoothing filter, but a pixel can only be lowered: the
            // blend is applied only when the neighbour is smaller, so low values spread along the
            // row and fade at edges.
            double a = -Math.Sqrt(2) / sigma;
            BitmapPlane V = new BitmapPlane();
            BitmapPixelOperation.ApplyToPlane(D, V, (d) =>
            {
                return (float)Math.Exp(a * d);
            });
            Parallel.For(0, (int)F.PlaneCount, c =>
            {
                BitmapPlane plane = F[c];
                Parallel.For(0, plane.Height, y =>
                {
                    unsafe
                    {
                        fixed (float* pYElements = &plane.Elements[y, 0])
                        {
                            fixed (float* pVElements = &V.Elements[y, 0])
                            {
                                for (int x = 1; x < plane.Width; x++)
                                {
                                    float upd = pVElements[x - 1] * (pYElements[x - 1] - pYElements[x]);
                                    // upd < 0 means the neighbour is lower. With v 0.5, neighbour
                                    // 2 and pixel 6, upd is -2 and the pixel becomes 4; a
                                    // neighbour of 8 leaves the pixel at 6.
                                    if (upd < 0)
                                    {
                                        pYElements[x] = pYElements[x] + upd;
                                    }
                                }
                            }
                        }
                    }
                });
                Parallel.For(0, plane.Height, y =>
                {
                    unsafe
                    {
                        fixed (float* pYElements = &plane.Elements[y, 0])
                        {
                            fixed (float* pVElements = &V.Elements[y, 0])
                            {
                                for (int x = plane.Width - 2; x >= 0; x--)
                                {
                                    float upd = pVElements[x] * (pYElements[x + 1] - pYElements[x]);
                                    if (upd < 0)
                                    {
                                        pYElements[x] = pYElements[x] + upd;
                                    }
                                }
                            }
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Horiztontal 1D filteting in interation for max case
        /// </summary>
        private void TransformedDomainRecursiveFilterHorizontalMax(PlanarBitmap F, BitmapPlane D, double sigma)
        {
            // Mirrors the Min routine: only positive updates are applied, so high values spread
            // and no pixel decreases.
            double a = -Math.Sqrt(2) / sigma;
            BitmapPlane V = new BitmapPlane();
            BitmapPixelOperation.ApplyToPlane(D, V, (d) =>
            {
                return (float)Math.Exp(a * d);
            });
            Parallel.For(0, (int)F.PlaneCount, c =>
            {
                BitmapPlane plane = F[c];
                Parallel.For(0, plane.Height, y =>
                {
                    unsafe
                    {
                        fixed (float* pYElements = &plane.Elements[y, 0])
                        {
                            fixed (float* pVElements = &V.Elements[y, 0])
                            {
                                for (int x = 1; x < plane.Width; x++)
                                {
                                    float upd = pVElements[x - 1] * (pYElements[x - 1] - pYElements[x]);
                                    if (upd > 0)
                                    {
                                        pYElements[x] = pYElements[x] + upd;
                                    }
                                }
                            }
                        }
                    }
                });
                Parallel.For(0, plane.Height, y =>
                {
                    unsafe
                    {
                        fixed (float* pYElements = &plane.Elements[y, 0])
                        {
                            fixed (float* pVElements = &V.Elements[y, 0])
                            {
                                for (int x = plane.Width - 2; x >= 0; x--)
                                {
                                    float upd = pVElements[x] * (pYElements[x + 1] - pYElements[x]);
                                    if (upd > 0)
                                    {
                                        pYElements[x] = pYElements[x] + upd;
                                    }
                                }
                            }
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Horiztontal 1D filteting in interation for colorize case
        /// </summary>
        private void TransformedDomainRecursiveFilterHorizontalColorize(PlanarBitmap F, BitmapPlane D, double sigma)
        {
            // Zero pixels count as unset: both passes fill them from neighbours and blend only
            // between set pixels. Each pass starts from the same input row, and their results are
            // averaged.
            double a = -Math.Sqrt(2) / sigma;
            BitmapPlane V = new BitmapPlane();
            BitmapPixelOperation.ApplyToPlane(D, V, (d) =>
            {
                return (float)Math.Exp(a * d);
            });
            Parallel.For(0, (int)F.PlaneCount, c =>
            {
                BitmapPlane planeLR = F[c];
                // planeRL is built from F[c] before the left-to-right pass changes it, so the
                // right-to-left pass reads the unfiltered row.
                BitmapPlane planeRL = new BitmapPlane(F[c]);
                Parallel.For(0, planeLR.Height, y =>
                {
                    unsafe
                    {
                        fixed (float* pYElements = &planeLR.Elements[y, 0])
                        {
                            fixed (float* pVElements = &V.Elements[y, 0])
                            {
                                for (int x = 1; x < planeLR.Width; x++)
                                {
                                    // An unset pixel takes the left neighbour's value without
                                    // attenuation; since that neighbour may itself have been
                                    // filled, a value carries across a whole run of zeros. A set
                                    // pixel next to an unset one keeps its value.
                                    if (pYElements[x] == 0)
                                    {
                                        pYElements[x] = pYElements[x - 1];
                                    }
                                    else if (pYElements[x - 1] != 0)
                                    {
                                        pYElements[x] = pYElements[x] + pVElements[x - 1] * (pYElements[x - 1] - pYElements[x]);
                                    }
                                }
                            }
                        }
                    }
                });
                Parallel.For(0, planeRL.Height, y =>
                {
                    unsafe
                    {
                        fixed (float* pfRLElements = &planeRL.Elements[y, 0])
                        {
                            fixed (float* pVElements = &V.Elements[y, 0])
                            {
                                // Example row [0, 5, 0, 0]: left-to-right gives [0, 5, 5, 5], this
                                // pass gives [5, 5, 0, 0], and the average is [2.5, 5, 2.5, 2.5].
                                for (int x = planeRL.Width - 2; x >= 0; x--)
                                {
                                    if (pfRLElements[x] == 0)
                                    {
                                        pfRLElements[x] = pfRLElements[x + 1];
                                    }
                                    else if (pfRLElements[x + 1] != 0)
                                    {
                                        pfRLElements[x] = pfRLElements[x] + pVElements[x] * (pfRLElements[x + 1] - pfRLElements[x]);
                                    }
                                }
                            }
                        }
                    }
                });
                // The averaged result lands in F[c] itself, since planeLR is that plane.
                planeLR.Add(planeRL);
                planeLR.Mult((float)0.5);
            });
        }
    }
}

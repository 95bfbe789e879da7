using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace LightningCurve
{
	/// <summary>
	/// Represents a contiguous section of a Path, being the indices of its points.
	/// All points within this range are close to a particular location.
	/// </summary>
	internal class PathSection
	{
		/// <summary>
		/// The section covers points StartIndex..EndIndex of P inclusive; GetLevel scans exactly
		/// that range, so both ends must be valid indices into P.
		/// </summary>
		public Path P;
		public int StartIndex;
		public int EndIndex;

		/// <summary>
		/// Creates a PathSection with no Path or start or end index.
		/// </summary>
		public PathSection()
		{
			P = null;
			// -1 marks an unset index; GetLevel's scan of -1..-1 would index the path at -1, so an
			// unset section must never be placed in the grid.
			StartIndex = EndIndex = -1;
		}

		/// <summary>
		/// Creates a PathSection containing a particular Path and index.
		/// </summary>
		/// <param name="path">The path containing the point of the given index.</param>
		/// <param name="index">The index of the PathSection.</param>
		public PathSection(Path path, int index)
		{
			P = path;
			StartIndex = EndIndex = index;
		}
	}

	/// <summary>
	/// Represents a set of Paths, with a grid to allow availability of paths in a particular location.
	/// </summary>
	internal class PathSet
	{
		/// <summary>
		/// Side length of a grid cell in pixels; a pixel at (x, y) is looked up in cell (x / 10, y
		/// / 10), e.g. (37, 5) falls in cell (3, 0).
		/// </summary>
		private const int GridSize = 10;

		private int imgWidth, imgHeight;
		private LinkedList<Path> paths;
		private List<PathSection>[,] grid;
		private int gridWidth { get { return grid.GetLength(0); } }
		private int gridHeight { get { return grid.GetLength(1); } }

		/// <summary>
		/// Constructs a new PathSet with an empty list of Paths.
		/// </summary>
		/// <param name="imageWidth">The canvas width.</param>
		/// <param name="imageHeight">The canvas height.</param>
		public PathSet(int imageWidth, int imageHeight)
		{
			paths = new LinkedList<Path>();
			imgWidth = imageWidth;
			imgHeight = imageHeight;
			// Rounds up so a partial cell still covers the last pixels, e.g. a width of 105 gives
			// 11 columns rather than 10.
			int gridSizeX = (imgWidth + GridSize - 1) / GridSize;
			int gridSizeY = (imgHeight + GridSize - 1) / GridSize;
			// Cells stay null until a path reaches them; GetLevel treats a null cell as no
			// coverage at level 0.
			grid = new List<PathSection>[gridSizeX, gridSizeY];
		}

		/// <summary>
		/// Add a path to the list which is an exact copy of the first path in the list,
		/// rotated, translated and flipped as required to pass through points p1 and p2.
		/// </summary>
		/// <param name="p1">The position the copied path should start from.</param>
		/// <param name="p2">The position the copied path should end at.</param>
		/// <param name="colourBias">Double in the range 0 to 1 inclusive. The probability that the colour gradient will
		/// be inverted for this path. If 0, it won't be inverted.</param>
		public void RepeatFirstPath(Point p1, Point p2, double colourBias)
		{
			// The copy is taken from the first path, so at least one path must already have been
			// added.
			Debug.Assert(paths != null && paths.Count > 0);

			// don't do anything if the points are the same, 
			// because the transformation we will do requires some trig. stuff which will give divide by zero errors and crash
			if (p1.SameAs(p2))
				return;

			// The first path is the template; later calls never change it, so every copy is made
			// from the same shape.
			Path firstPath = paths.First.Value;
			int numPoints = firstPath.NumPoints;

			// calculate the angle of the first path
			double angle = 0;
			Point p01 = firstPath[0];
			Point p12 = firstPath[numPoints - 1];
			// With a single point there is no direction, so the template angle stays 0 and the
			// copy is only rotated to the new direction.
			if (numPoints >= 2)
				angle = Math.Atan2(p12.Y - p01.Y, p12.X - p01.X);

			// work out the angle of the second path (given by points p1, p2)
			double angle2 = Math.Atan2(p2.Y - p1.Y, p2.X - p1.X);

			// rotate by the difference
			double angleDiff = angle2 - angle;

			// The template's start point is moved to the origin, rotated there, then moved onto
			// p1, so the copy starts exactly at p1.
			Matrix2D trans1 = Matrix2D.TranslationMatrix(-p01.X, -p01.Y);
			Matrix2D trans2 = Matrix2D.TranslationMatrix(p1.X, p1.Y);
			// The angle is negated to match RotationMatrix's sine sign layout, so the pair rotates
			// the template direction onto angle2.
			Matrix2D rot = Matrix2D.RotationMatrix(-angleDiff);
			
			// row format vectors! 
			// so the matrix multiplications should be applied in reverse order (i.e. left to right)
			Matrix2D final = trans2.Times(rot).Times(trans1);

			// The copy scales to neither length nor width, so the template's MaxOuterRadius still
			// bounds its grid footprint.
			Path newPath = new Path();
			newPath.CreateTransformed(firstPath, final, colourBias);
			paths.AddLast(newPath);

			AddToGrid(newPath, firstPath.MaxOuterRadius);
		}

		/// <summary>
		/// Adds a path with the given parameters to the set of paths.
		/// </summary>
		/// <param name="p1">The position the path should start from.</param>
		/// <param name="p2">The position the path should end at.</param>
		/// <param name="displacement">The maximum displacement as a fraction of the distance between p1 and p2.</param>
		/// <param name="smoothness">The smoothness of the curves."</param>
		/// <param name="startWidth">The width of the path at p1.</param>
		/// <param name="endWidth">The width of the path at p2.</param>
		/// <param name="startStyle">The capping style of the path at p1.</param>
		/// <param name="endStyle">The capping style of the path at p2.</param>
		/// <param name="startLightness">The lightness of the curve at p1.</param>
		/// <param name="endLightness">The lightness of the curve at p2.</param>
		/// <param name="colourBias">Double in the range 0 to 1 inclusive. The probability that the colour gradient will
		/// be inverted for this path. If 0, it won't be inverted.</param>
		/// <param name="curve">Bias towards left or right hand curvature in the offshoots. 0.5 for no bias in either direction.</param>
		/// <param name="twist">Twist in lightning's offshoots. 0.5 for no bias in either direction, 1 for maximum bias either direction.</param>
		/// <param name="coil">Lightning's offshoot coiling amount.</param>
		/// <param name="coilActive">Whether or not coil should be applied.</param>
		/// <param name="curveAwayFromEndpoint">Whether or not to bias the curve offshoots to try to bring them towards their own end.</param>
		/// <param name="random">The random number generator to be used.</param>
		/// <param name="finalTransform">A transoformation matrix will be applied to all the points in this Path on creation.</param>
		public void AddPath(Point p1, Point p2, double displacement, double smoothness, double startWidth, double endWidth, 
			CapStyle startStyle, CapStyle endStyle, double startLightness, double endLightness, double colourBias, 
			double curve, double twist, double coil, bool coilActive, bool curveAwayFromEndpoint, System.Random random, 
			Matrix2D finalTransform)
		{
			Path newPath = new Path();
			newPath.Create(p1, p2, displacement, smoothness, startWidth, endWidth, startStyle, endStyle, startLightness, endLightness, colourBias, 
				curve, twist, coil, coilActive, curveAwayFromEndpoint, random, finalTransform);
			paths.AddLast(newPath);

			// The largest width plus one pixel is used as the radius, so grid cells reached only
			// by the outer fringe still list this path.
			AddToGrid(newPath, Helper.Max(startWidth, endWidth) + 1);
		}

		/// <summary>
		/// Adds the given path to the grid.
		/// </summary>
		/// <param name="path">The path to be added.</param>
		/// <param name="maxOuterRadius">The maximum outer radius of the path.</param>
		private void AddToGrid(Path path, double maxOuterRadius)
		{
			// Every point is registered in all cells its radius box touches, so any pixel within r
			// of a point finds that point in its own cell.
			double r = maxOuterRadius;

			for (int i = 0; i < path.NumPoints; i++)
			{
				Point p = path[i];

				// actual grid cells within the region around p
				int k1 = (int)(p.X - r) / GridSize;
				int l1 = (int)(p.Y - r) / GridSize;
				int k2 = (int)(p.X + r) / GridSize;
				int l2 = (int)(p.Y + r) / GridSize;
				if (k1 < 0) k1 = 0;
				if (k2 >= gridWidth) k2 = gridWidth - 1;
				if (l1 < 0) l1 = 0;
				if (l2 >= gridHeight) l2 = gridHeight - 1;

				for (int k = k1; k <= k2; k++)
				{
					for (int l = l1; l <= l2; l++)
					{
						List<PathSection> pathsInCell = grid[k, l];

						if (pathsInCell == null)
							grid[k, l] = pathsInCell = new List<PathSection>();

						// current path is the most recent element added
						int lastIndex = pathsInCell.Count - 1;

						// if no section of this path is the most recent one in this cell.
						if (lastIndex == -1 || pathsInCell[lastIndex].P != path)
						{
							// Add a new path, starting from point i.
							pathsInCell.Add(new PathSection(path, i));
						}
						// check if adding this point creates a gap between sections. if a gap is present, allow an overlap of 3
						// (this will be visually okay because a gap of 3 or less is going to be invisible).
						else if (i - pathsInCell[lastIndex].EndIndex > 3)
						{
							// Add a new path, starting from point i.
							pathsInCell.Add(new PathSection(path, i));
						}
						else
						{
							// Otherwise, just extend the existing section at lastIndex to this index.
							pathsInCell[lastIndex].EndIndex = i;
						}
					}
				}
			}
		}


		/// <summary>
		/// Determines the best candidate level at the given position.
		/// </summary>
		/// <param name="x">The x co-ordinate of the pixel's position.</param>
		/// <param name="y">The y co-ordinate of the pixel's position.</param>
		/// <param name="widthWiseColour">True iff we are using "widthwise colour".</param>
		/// <param name="emboss">True iff we are using "embossed" angle-based colour.</param>
		/// <param name="embossAngleOffset">If embossing is being used, this controls the amount by which the angle for
		/// position at this point will be offset when determining whether or not it is affected by a given path point.</param>
		/// <param name="fractionAlongPath">The fraction along the best path that this pixel is located.</param>
		/// <param name="path">The best path for this position (with level of closeness not yet considered.)</param>
		/// <param name="fractionAlongPath2">The fraction along the second best path that this pixel is located.</param>
		/// <param name="path2">The second best path for this position. Will only be filled when returned level is 255.</param>
		/// <param name="level2">The level of closeness to the second best path given by this position. Will only be filled when returned level is 255.</param>
		/// <returns>The level of closeness the best path is.</returns>
		public byte GetLevel(int x, int y,
			bool widthWiseColour, bool emboss, double embossAngleOffset,
			out double fractionAlongPath, out Path path,
			out double fractionAlongPath2, out Path path2, out byte level2)
		{
			fractionAlongPath2 = 0;
			path2 = null;
			level2 = 0;

			int gx = x / GridSize;
			int gy = y / GridSize;

			Debug.Assert(grid != null);
			// The pixel must lie on the canvas passed to the constructor; negative or out-of-range
			// coordinates would fall outside the grid.
			Debug.Assert(gx >= 0 && gy >= 0);
			Debug.Assert(gx < gridWidth);
			Debug.Assert(gy < gridHeight);

			List<PathSection> pathSections = grid[gx, gy];
			if (pathSections == null)
			{
				fractionAlongPath = 0;
				path = null;
				return 0;
			}

			// get the 'closest path' and 'level',
			// both functions of the distance from the point (x, y) to the path
			byte level = 0;
			double fraction = 0;
			Path best = null;

			// Loop through the paths in the grid cell.
			for (int i = 0; i < pathSections.Count; i++)
			{
				Path current = pathSections[i].P;
				// closest dot
				int iMin = -1;
				// distance to (x, y) of closest dot
				double dotSquareDist = double.MaxValue;

				// check dots to find the closest dot, and distance to that dot
				for (int j = pathSections[i].StartIndex; j <= pathSections[i].EndIndex; j++)
				{
					Point p = current[j];
					double distSquared = p.DistanceSquared(x, y);

					if (distSquared < dotSquareDist)
					{
						iMin = j;
						dotSquareDist = distSquared;
					}
				}

				if (iMin != -1)
				{
					byte curLevel = current.GetLevel(x, y, iMin, dotSquareDist);

					// Ties keep the earlier section, so among equally covering paths the one added
					// first wins.
					if (curLevel > level)
					{
						// The runner-up is only recorded when the new best is fully covered, which
						// is the only case in which path2 and level2 are filled.
						if (curLevel == 255)
						{
							fractionAlongPath2 = fraction;
							path2 = best;
							level2 = level;
						}

						// found the closest line so far
						level = curLevel;
						best = current;

						int whichDot = iMin;

						// In widthwise mode the fraction is distance from the centre line divided
						// by the local radius, e.g. 3 px away where the radius is 6 gives 0.5.
						if (widthWiseColour)
						{
							// widthWiseLimit may have been reached, as changing widthwise angle should have no effect in this area
							if (whichDot < best.StartWidthWiseLimit)
							{
								if (best.StartCapStyle == CapStyle.Round)
								{
									// use dist to start point instead
									whichDot = best.StartWidthWiseLimit;
									Point st = best[whichDot];
									dotSquareDist = st.DistanceSquared(x, y);
								}
								else if (best.StartCapStyle == CapStyle.Flat)
								{
									// use dist from end of cap
									Point s = best[whichDot];
									double d = s.DistanceSquared(best[best.StartWidthWiseLimit]);
									if (d > dotSquareDist) dotSquareDist = d;
								}
							}
							else if (whichDot > best.EndWidthWiseLimit)
							{
								if (best.EndCapStyle == CapStyle.Round)
								{
									// use dist to end point instead
									whichDot = best.EndWidthWiseLimit;
									Point end = best[whichDot];
									dotSquareDist = end.DistanceSquared(x, y);
								}
								else if (best.EndCapStyle == CapStyle.Flat)
								{
									// use dist from end of cap
									Point e = best[whichDot];
									double d = e.DistanceSquared(best[best.EndWidthWiseLimit]);
									if (d > dotSquareDist) dotSquareDist = d;
								}
							}

							// calculate position due to distance
							double RatToClosestDot = best.RadiusAt(whichDot);
							double dist = Math.Sqrt(dotSquareDist);

							// A zero radius would divide by zero, so that point is treated as
							// lying on the centre line.
							fraction = (RatToClosestDot == 0) ? 0 :
								dist / RatToClosestDot;

							Helper.Clamp(ref fraction, 0, 1);
						}
						else if (emboss)
						{
							// calculate angle that text at the point should be rotated by, and use it as an index
							// for the colour

							double angle = 0;
							bool embossIsSet = false;

							// first, see if we are in the starting area of the path
							if (whichDot <= best.StartWidthWiseLimit)
							{
								if (best.StartCapStyle == CapStyle.Round || best.StartCapStyle == CapStyle.RoundExtended || best.StartCapStyle == CapStyle.Flat)
								{
									Point st = best[best.StartWidthWiseLimit];
									// check if it is further away than width wise limit (displace it), or inside the 0.5 circle (to give it text rotation)
									if (st.DistanceSquared(x, y) < 0.26 && best.StartWidthWiseLimit < best.NumPoints - 1)
									{
										// use distance to imaginary end
										// imaginary end will be in a line with the previous point and the width wise limit point, 
										// continuing past the width wise limit
										Point prevEnd = best[best.StartWidthWiseLimit + 1];
										angle = prevEnd.AngleTo(best[best.StartWidthWiseLimit]) + embossAngleOffset + (Math.PI / 4);
										Helper.RestrictAngleMinusPiToPi(ref angle);
										angle *= 0.8;		// fudge factor
									}
									else
									{
										// use angle from centre
										// (the text of a round ball should rotate radially inwards)
										Point centre = best[best.StartWidthWiseLimit];
										angle = centre.AngleTo(x, y) + embossAngleOffset;
									}
									embossIsSet = true;
								}
							}
							else if (whichDot >= best.EndWidthWiseLimit)
							{
								if (best.EndCapStyle == CapStyle.Round || best.EndCapStyle == CapStyle.RoundExtended || best.EndCapStyle == CapStyle.Flat)
								{
									Point ed = best[best.EndWidthWiseLimit];
									// check if it is further away than width wise limit (displace it), or inside the 0.5 circle (to give it text rotation)
									if (ed.DistanceSquared(x, y) < 0.26 && best.EndWidthWiseLimit > 0)
									{
										// use distance to imaginary end
										// imaginary end will be in a line with the previous point and the width wise limit point, 
										// continuing past the width wise limit
										Point nextEnd = best[best.EndWidthWiseLimit - 1];
										angle = nextEnd.AngleTo(best[best.EndWidthWiseLimit]) + embossAngleOffset + (Math.PI / 4);
										Helper.RestrictAngleMinusPiToPi(ref angle);
										angle *= 0.8;		// fudge factor
									}
									else
									{
										// use angle from centre
										// (the text of a round ball should rotate radially inwards)
										Point centre = best[best.EndWidthWiseLimit];
										angle = centre.AngleTo(x, y) + embossAngleOffset;
									}
									embossIsSet = true;
								}
							}

							// With fewer than two points there is no direction, so the angle stays
							// 0 and the fraction becomes 0.
							if (!embossIsSet && best.NumPoints >= 2)
							{
								// work out if we are to the left or right of a vector from i to (i + 1)
								int lastIndex = best.NumPoints - 1;
								// The direction is taken across the neighbours of the nearest
								// point, clamped at the ends, so the first and last points use a
								// one-sided difference.
								int subStart = (whichDot == 0) ? 0 : whichDot - 1;
								int subEnd = (whichDot == lastIndex) ? lastIndex : whichDot + 1;

								Point norm = best[subEnd].Minus(best[subStart]);
								norm.Normalise();
								norm.Rotate90();

								// we shouldn't need to reloop between -pi and pi since our vector doesn't wrap around.
								angle = norm.Angle() + embossAngleOffset;
								Helper.RestrictAngleMinusPiToPi(ref angle);

								// opposite angle is used for the case that we are inside the circle to give smooth
								// joins (opposite means rotating the angle by 180 degrees)
								double oppAngle = angle + (angle < 0 ? Math.PI : -Math.PI);

								// Close to the point the side changes within one pixel, so 25
								// sub-samples blend the two angles to avoid a hard edge.
								if (dotSquareDist < 1)
								{
									// we are within the unit radius circle around this point

									// sample at the 5x5 grid of subpixels and sum the angles up.
									int sum = 0;
									// The steps -0.5, -0.25, 0, 0.25, 0.5 give 5 samples each way;
									// the limit of 0.6 stops floating-point drift from dropping
									// the last step.
									for (double xi = -0.5; xi < 0.6; xi += 0.25)
										for (double yi = -0.5; yi < 0.6; yi += 0.25)
										{
											Point xy = new Point(x + xi, y + yi);
											xy.Subtract(best[whichDot]);

											if (norm.Dot(xy) > 0)
												sum++;
										}

									// Weighted average of the two magnitudes, e.g. 20 of 25
									// samples on the normal side gives 0.8 of |angle| plus 0.2 of
									// |oppAngle|.
									angle = ((sum * Math.Abs(angle)) + ((25 - sum) * Math.Abs(oppAngle))) / 25;
								}
								else
								{
									// feed in the actual position directly

									Point xy = new Point(x, y);
									xy.Subtract(best[whichDot]);

									angle = (norm.Dot(xy) > 0 ? angle : oppAngle);
								}
							}

							// ensure angle now restricted between -pi and pi
							Helper.RestrictAngleMinusPiToPi(ref angle);
							// Maps the magnitude of an angle in -pi..pi onto a fraction from 0 to
							// 1.
							fraction = Math.Abs(angle) / Math.PI;
						}
						else
						{
							// set position in the colour based on just the "dot" in the path
							fraction = (double)whichDot / (double)(current.NumPoints);
						}

						// 255 is the byte maximum, so no later section can beat it and the scan
						// stops.
						if (level == 255)
						{
							// can't be more certain than this
							break;
						}
					}
				}
			}

			fractionAlongPath = fraction;
			path = best;
			return level;
		}

	} // class PathSet
} // namespace LightningCurve

using System;
using System.Collections.Generic;

namespace TELSABEX
{
    /// <summary>
    /// A viewing frustum class, 6 sided volume.  Planes are stored as normalized vectors with distances to origin in the Plane3D.
    /// </summary>
    internal class Frustum : IPointRegion3D
    {
        #region Public Instance Members

        #region Constructors

        /// <summary>
        /// Constructs a frustum using 8 vertices as a rectangular prism.
        /// </summary>
        /// <param name="cornerPoints">8 corners of the frustum.  Point[0-3] are left, right, top, and bottom of the near side of the frustum.  Point[4-7] are ordered the same for the far side of the frustum.</param>
        public Frustum(Vector3D[] cornerPoints)
        {
            // The order of the three points in each plane sets which side gets positive distances.
            // Contains treats the non-negative side as inside, so each triple must be wound so its
            // normal points into the prism. Swapping two points flips that plane.
            m_planes[0] = new NormalizedPlane(cornerPoints[0], cornerPoints[1], cornerPoints[2]);
            m_planes[1] = new NormalizedPlane(cornerPoints[6], cornerPoints[7], cornerPoints[5]);
            m_planes[2] = new NormalizedPlane(cornerPoints[2], cornerPoints[6], cornerPoints[4]);
            m_planes[3] = new NormalizedPlane(cornerPoints[7], cornerPoints[3], cornerPoints[5]);
            m_planes[4] = new NormalizedPlane(cornerPoints[2], cornerPoints[3], cornerPoints[6]);
            m_planes[5] = new NormalizedPlane(cornerPoints[1], cornerPoints[0], cornerPoints[4]);
        }

        /// <summary>
        /// Constructs a frustum by copying another.
        /// </summary>
        /// <param name="copyMe"></param>
        public Frustum(Frustum copyMe)
        {
            // Each plane is constructed from its counterpart, so the two frustums do not share the
            // same plane array.
            for (int i = 0; i < 6; ++i)
                m_planes[i] = new NormalizedPlane(copyMe.m_planes[i]);
        }

        /// <summary>
        /// Constructs a frustum from OpenGL-like rendering volume parameters.
        /// </summary>
        /// <param name="eye">Position of the eye.</param>
        /// <param name="lookAt">Position at which the eye is directed.</param>
        /// <param name="up">Normal that represents up for the eye reference frame.</param>
        /// <param name="nearClip">Near clipping plane distance along the eye direction.</param>
        /// <param name="farClip">Far clipping plane distance along the eye direction.</param>
        /// <param name="fovY">Field of view in the Y (vertical) direction as an angle in radians.</param>
        /// <param name="aspect">The aspect ratio, also known as the width divided by the height of the near plane.</param>
        public Frustum(Vector3D eye, Vector3D lookAt, Vector3D up, float nearClip, float farClip, float fovY, float aspect)
        {
            // construct a basis for the viewing volume
            Vector3D backward = Vector3D.Normalize(lookAt - eye);
            // Requires that lookAt differs from eye and that up is not parallel to the view
            // direction. Otherwise the cross product has zero length and there is no basis to
            // normalize.
            Vector3D right = Vector3D.Normalize(Vector3D.CrossProduct(backward, up));
            // Up is rebuilt from the other two axes, so the basis is orthogonal even when the
            // caller's up is only roughly perpendicular to the view.
            up = Vector3D.Normalize(Vector3D.CrossProduct(backward, right));
            Vector3D forward = backward;
            forward.FlipDirection();

            // The near and far plane positions lie along the normalized direction from eye to
            // lookAt, scaled by the clip distances.
            Vector3D nearStart = eye + backward * nearClip;
            Vector3D farEnd = eye + backward * farClip;

            // near and far planes are determined by viewing direction and plane positions
            m_planes[0] = new NormalizedPlane(backward, nearStart);
            // The far plane uses the flipped direction so its positive side faces back toward the
            // eye, into the volume.
            m_planes[1] = new NormalizedPlane(forward, farEnd);

            // These are half extents, because the corners below add and subtract them from the far
            // centre. For example, fovY = pi/2 and farClip = 10 give tan(pi/4) * 10 = 10, and an
            // aspect of 1.5 then gives 15.
            float scaledHeight = (float)(Math.Tan(fovY / 2.0) * farClip);
            float scaledWidth = scaledHeight * aspect;

            Vector3D[] farCornerPoints = new Vector3D[4];
            farCornerPoints[0] = farEnd - right * scaledWidth + up * scaledHeight;
            farCornerPoints[1] = farEnd + right * scaledWidth + up * scaledHeight;
            farCornerPoints[2] = farEnd - right * scaledWidth - up * scaledHeight;
            farCornerPoints[3] = farEnd + right * scaledWidth - up * scaledHeight;

            // The side planes pass through the eye, so the far corners and the eye alone define
            // them and no near corners are needed. The point order keeps each normal facing
            // inward.
            m_planes[2] = new NormalizedPlane(eye, farCornerPoints[0], farCornerPoints[2]);    // left
            m_planes[3] = new NormalizedPlane(eye, farCornerPoints[3], farCornerPoints[1]);    // right
            m_planes[4] = new NormalizedPlane(eye, farCornerPoints[1], farCornerPoints[0]);    // top
            m_planes[5] = new NormalizedPlane(eye, farCornerPoints[2], farCornerPoints[3]);    // bottom
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clips a line segment to the boundary of the frustum.  Result has length 0 if the segment is outside the frustum.
        /// </summary>
        /// <param name="segment">The geometry to clip.</param>
        /// <returns>The segment of this frustum intersected by the input segment.</returns>
        public LineSegment3D ClipSegment(LineSegment3D segment)
        {
            // The endpoints keep their order, so the result runs in the same direction as the
            // input.
            return ClipSegment(segment.Point1, segment.Point2);
        }

        /// <summary>
        /// Clips a line segment to the boundary of the frustum.  Result has length 0 if the segment is outside the frustum.
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <returns>The segment of this frustum intersected by a segment with endpoints pt1 and pt2.</returns>
        public LineSegment3D ClipSegment(Vector3D pt1, Vector3D pt2)
        {
            // trivial case: if both points are inside, there is no clipping to do
            bool contain1 = this.Contains(pt1);
            bool contain2 = this.Contains(pt2);
            // Both endpoints are inside, so the segment is returned unchanged and no plane tests
            // are run.
            if (contain1 && contain2)
                return new LineSegment3D(pt1, pt2);

            // look for valid intersections of the segment with the frustum
            List<Vector3D> intersect = new List<Vector3D>();
            for (int i = 0; i < 6; ++i)
            {
                // Pt is refilled for each plane and is only added when that plane reports a hit.
                Vector3D pt = new Vector3D();
                if (m_planes[i].SegmentIntersects(pt1, pt2, ref pt))
                    intersect.Add(pt);
            }

            // if the segment is outside of the frustum, its intersection with it is empty (zero length)
            if (intersect.Count == 0)
                return new LineSegment3D();

            // if the segment is half in and half out of the frustum, then there will be a single intersection point
            if (1 == intersect.Count)
            {
                // With one hit, the inside endpoint is kept and the hit replaces the outside one.
                // If neither endpoint is inside, the result starts at the hit.
                if (contain1)
                    return new LineSegment3D(pt1, intersect[0]);
                else
                    return new LineSegment3D(intersect[0], pt2);
            }

            // with two intersections, keep the inside endpoint if there is one, otherwise take both intersections
            if (2 == intersect.Count)
            {
                if (!contain1 && contain2)
                    return new LineSegment3D((intersect[0] - pt2).Length <= (intersect[1] - pt2).Length ? intersect[0] : intersect[1], pt2);
                if (contain1 && !contain2)
                    return new LineSegment3D(pt1, (intersect[0] - pt1).Length <= (intersect[1] - pt1).Length ? intersect[0] : intersect[1]);
                return new LineSegment3D(intersect[0], intersect[1]);
            }

            // if the segment enters this frustum through a corner, there may be several matching planes near pt1 or pt2
            // only take one of them - by choosing the closest
            if (contain1)
            {
                Vector3D closest = intersect[0];
                float minDist = (intersect[0] - pt1).Length;
                for (int i = 0; i < intersect.Count; ++i)
                {
                    float dist = (intersect[i] - pt1).Length;
                    if (dist < minDist)
                    {
                        minDist = dist;
                        closest = intersect[i];
                    }
                }
                return new LineSegment3D(pt1, closest);
            }
            else if (contain2)
            {
                Vector3D closest = intersect[0];
                float minDist = (intersect[0] - pt2).Length;
                for (int i = 0; i < intersect.Count; ++i)
                {
                    float dist = (intersect[i] - pt2).Length;
                    if (dist < minDist)
                    {
                        minDist = dist;
                        closest = intersect[i];
                    }
                }
                return new LineSegment3D(closest, pt2);
            }

            // find the two points which are most distant.
            // because of floating point error, multiple pairs may be within this distance,
            // but at most one pair will cross the boundary of the frustum, which is the case we want.
            int idx1 = 0;
            int idx2 = 1;
            // At least two intersections exist here, because counts 0, 1 and 2 have already
            // returned, so the pair (0, 1) is a valid starting candidate.
            float maxDist = (intersect[0] - intersect[1]).Length;
            for (int i = 0; i < intersect.Count - 1; ++i)
                for (int j = i + 1; j < intersect.Count; ++j)
                {
                    float dist = (intersect[i] - intersect[j]).Length;
                    if (dist > maxDist)
                    {
                        maxDist = dist;
                        idx1 = i;
                        idx2 = j;
                    }
                }
            Vector3D spt1 = intersect[idx1];
            Vector3D spt2 = intersect[idx2];

            return new LineSegment3D(spt1, spt2);
        }

        #endregion

        #endregion

        #region IPointRegion3D Members

        public bool Contains(Vector3D pt)
        {
            // A point is inside only if its distance is non-negative for all six planes, so a
            // point lying exactly on a boundary plane counts as inside. This depends on every
            // plane's normal pointing into the volume.
            for (int i = 0; i < 6; ++i)
                if (m_planes[i].Distance(pt) < 0)
                    return false;

            return true;
        }

        /// <summary>
        /// Determines whether a real line segment intersects one frustum surface.
        /// Does not intersect if the segment is completely inside or completely outside of the frustum.
        /// A segment extending across an edge or crossing a corner may intersect twice, so this would fail.
        /// A strict reading forbids intersection with more than one plane.
        /// </summary>
        /// <param name="segPt1">The first end of the segment.</param>
        /// <param name="segPt2">The second end of the segment.</param>
        /// <param name="intersectionPoint">Output parameter.  The point where the segment meets the frustum.</param>
        /// <returns>True if the segment intersects one and only one plane of the frustum.</returns>
        public bool SegmentIntersectsOnePlane(Vector3D segPt1, Vector3D segPt2, ref Vector3D intersectionPoint)
        {
            int numIntersecting = 0;
            Vector3D pt = new Vector3D();
            for (int i = 0; i < 6; ++i)
                if (m_planes[i].SegmentIntersects(segPt1, segPt2, ref pt))
                    ++numIntersecting;
            // Pt holds the hit from the last plane that reported one. It is only passed out when
            // exactly one plane was hit. Otherwise intersectionPoint keeps the caller's value.
            if (1 == numIntersecting)
            {
                intersectionPoint = pt;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether a real line segment crosses through the plane of any surface on this frustum.
        /// </summary>
        /// <param name="segPt1">An endpoint of the segment.</param>
        /// <param name="segPt2">The other endpoint of the segment.</param>
        /// <returns>True if the segment intersects with any plane of the frustum.</returns>
        public bool SegmentIntersectsPlane(Vector3D segPt1, Vector3D segPt2)
        {
            // This returns on the first plane hit, so the point written by that test is discarded.
            Vector3D pt = new Vector3D();
            for (int i = 0; i < 6; ++i)
                if (m_planes[i].SegmentIntersects(segPt1, segPt2, ref pt))
                    return true;

            return false;
        }

        #endregion

        #region Private Members

        #region Member Variables

        /// <summary>
        /// There are always exactly six planes. Every loop in this class assumes that fixed count.
        /// </summary>
        private NormalizedPlane[] m_planes = new NormalizedPlane[6];

        #endregion

        #endregion
    }
}

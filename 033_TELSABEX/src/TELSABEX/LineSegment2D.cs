using System;

namespace TELSABEX
{
    /// <summary>
    /// A line segment in the plane, the 2D counterpart of LineSegment3D.
    /// </summary>
    internal struct LineSegment2D
    {
        private Vector2D m_p1;
        private Vector2D m_p2;

        public LineSegment2D(Vector2D point1, Vector2D point2)
        {
            m_p1 = point1;
            m_p2 = point2;
        }

        public Vector2D Point1
        {
            get { return m_p1; }
        }

        public Vector2D Point2
        {
            get { return m_p2; }
        }

        public bool IsHorizontal
        {
            get { return m_p1.Y == m_p2.Y; }
        }

        public bool IsVertical
        {
            get { return m_p1.X == m_p2.X; }
        }

        public float Length
        {
            get { return (m_p2 - m_p1).Length; }
        }

        /// <summary>
        /// The unsigned distance from pt to the nearest point of the segment, an endpoint where pt
        /// projects outside it.
        /// </summary>
        public float DistanceU(Vector2D pt)
        {
            Vector2D dir = m_p2 - m_p1;
            float lenSq = dir.X * dir.X + dir.Y * dir.Y;
            float t = lenSq == 0 ? 0 : ((pt.X - m_p1.X) * dir.X + (pt.Y - m_p1.Y) * dir.Y) / lenSq;
            t = Math.Max(0, Math.Min(1, t));
            return (pt - (m_p1 + dir * t)).Length;
        }

        /// <summary>
        /// True where the two segments cross or touch, with the crossing point in intersection.
        /// Parallel segments never intersect here.
        /// </summary>
        public bool Intersects(LineSegment2D other, ref Vector2D intersection)
        {
            Vector2D d1 = m_p2 - m_p1;
            Vector2D d2 = other.m_p2 - other.m_p1;
            float denom = d1.X * d2.Y - d1.Y * d2.X;
            if (denom == 0)
                return false;

            Vector2D w = other.m_p1 - m_p1;
            float t = (w.X * d2.Y - w.Y * d2.X) / denom;
            float u = (w.X * d1.Y - w.Y * d1.X) / denom;
            if (t >= 0 && t <= 1 && u >= 0 && u <= 1)
            {
                intersection = m_p1 + d1 * t;
                return true;
            }
            return false;
        }
    }
}

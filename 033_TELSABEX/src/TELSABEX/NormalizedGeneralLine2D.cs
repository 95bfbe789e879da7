using System;

namespace TELSABEX
{
    /// <summary>
    /// An infinite line in general form A x + B y + C = 0 with A² + B² = 1, so A x + B y + C is
    /// the signed distance of (x, y) from the line.
    /// </summary>
    internal struct NormalizedGeneralLine2D
    {
        private const float OnLineTolerance = 1e-4f;

        private float m_a;
        private float m_b;
        private float m_c;

        /// <summary>
        /// The line through both points. Walking from point1 to point2 with Y down, positive
        /// distances lie to the left; from (0,0) to (0,1), (1,0) is at +1.
        /// </summary>
        public NormalizedGeneralLine2D(Vector2D point1, Vector2D point2)
        {
            Vector2D normal = new Vector2D(point2.Y - point1.Y, point1.X - point2.X);
            normal.Normalize();
            m_a = normal.X;
            m_b = normal.Y;
            m_c = -(m_a * point1.X + m_b * point1.Y);
        }

        public bool IsPointOnLine(Vector2D pt)
        {
            return Math.Abs(PointDistance(pt)) < OnLineTolerance;
        }

        public float PointDistance(Vector2D pt)
        {
            return m_a * pt.X + m_b * pt.Y + m_c;
        }

        /// <summary>
        /// The mirror image of pt on the other side of the line, at the same distance.
        /// </summary>
        public Vector2D ReflectPoint(Vector2D pt)
        {
            float twiceDist = 2 * PointDistance(pt);
            return new Vector2D(pt.X - m_a * twiceDist, pt.Y - m_b * twiceDist);
        }
    }
}

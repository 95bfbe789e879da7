/*
 * Geometry helpers for triangles in 3D: area from side lengths, an unnormalized face normal, and
 * ray or segment intersection tests that return the hit distance t and barycentric weights u and
 * v. SegmentIntersects builds on the two-sided ray test and then limits t to the segment.
 */
using System;


namespace TELSABEX
{
    static class Triangle3D
    {

        /// <summary>
        /// Heron's formula with d as the half perimeter; for sides 3, 4, 5, d is 6 and the result
        /// is sqrt(6·3·2·1) = 6.
        /// </summary>
        public static float ComputeArea(Vector3D v1, Vector3D v2, Vector3D v3)
        {
            float a, b, c, d;
            Vector3D t;
            t = v2 - v1;
            a = t.Length;
            t = v3 - v2;
            b = t.Length;
            c = (v1 - v3).Length;
            d = (a + b + c)/2;
            return (float)Math.Sqrt(d * (d - a) * (d - b) * (d - c));
        }

        /// <summary>
        /// Not normalized: its length is twice the triangle's area, and its direction follows the
        /// winding v1, v2, v3 by the right-hand rule.
        /// </summary>
        public static Vector3D ComputeNormal(Vector3D v1, Vector3D v2, Vector3D v3)
        {
            return Vector3D.CrossProduct(v2 - v1, v3 - v1);
        }


        // Culling ray-triangle intersection method
        // Möller-Trumbore intersection
        // this is t, u, v may not be precisely 0-1
        public static bool RayIntersectsCull(Vector3D rayOrigin, Vector3D rayDirection, Vector3D vertex1, Vector3D vertex2, Vector3D vertex3, ref float t, ref float u, ref float v)
        { 
            Vector3D edge1, edge2, pvec, tvec, qvec;
            float det;
 
            edge1 = vertex2 - vertex1; 
            edge2 = vertex3 - vertex1; 
            pvec = Vector3D.CrossProduct(rayDirection, edge2); 
            det = edge1.DotProduct(pvec); 

            // A determinant below the threshold means the ray is parallel to the plane or meets
            // the back face, so only hits with det > 0 pass.
            if (det < 0.00001f) 
                return false; 
 
            tvec = rayOrigin - vertex1; 
            // u and v stay scaled by det until the final division, so they are bounded by det
            // instead of 1; on an early return the caller's u and v may hold these unscaled
            // values.
            u = tvec.DotProduct(pvec); 
            if (u < 0 || u > det) 
                return false; 
 
            qvec = Vector3D.CrossProduct(tvec, edge1); 
            v = rayDirection.DotProduct(qvec); 
            if (v < 0 || u+v > det)
                return false; 

            t = edge2.DotProduct(qvec);

            float fInvDet = 1.0f / det;
            t = t * fInvDet;
            u = u * fInvDet;
            v = v * fInvDet;

            return true; 
        } 


        // Non-culling ray-triangle intersection method
        // Möller-Trumbore intersection
        public static bool RayIntersectsNoCull(Vector3D rayOrigin, Vector3D rayDirection, Vector3D vertex1, Vector3D vertex2, Vector3D vertex3, ref float t, ref float u, ref float v)
        { 
            Vector3D edge1, edge2;
            Vector3D pvec, tvec, qvec;
            float det, invdet;
 
            edge1 = vertex2 - vertex1; 
            edge2 = vertex3 - vertex1; 
            pvec = Vector3D.CrossProduct(rayDirection, edge2); 
            det = edge1.DotProduct(pvec); 

            // Both signs of det pass, so a triangle is hit from either side; only a near-zero det,
            // meaning a ray parallel to the plane, is rejected.
            if (det > -0.0001f && det < 0.0001f) 
                return false;
            invdet = 1 / det;

            tvec = rayOrigin - vertex1;

            u = tvec.DotProduct(pvec) * invdet;
            if (u < 0 || u > 1) 
                return false;

            qvec = Vector3D.CrossProduct(tvec, edge1); 
            
            v = rayDirection.DotProduct(qvec) * invdet;
            if (v < 0 || u+v > 1)
                return false; 
            
            // t is not range-checked, so a hit behind the origin returns true with a negative t;
            // the hit point is rayOrigin + t * rayDirection.
            t = edge2.DotProduct(qvec)*invdet;
            
            return true; 
        } 





        /// <summary>
        /// The direction is the full segment, so t = 1 falls on segmentPt2. A negative t is
        /// rejected.
        /// </summary>
        public static bool SegmentIntersects(Vector3D segmentPt1, Vector3D segmentPt2, Vector3D vertex1, Vector3D vertex2, Vector3D vertex3, ref float t, ref float u, ref float v)
        {
            Vector3D ray = segmentPt2 - segmentPt1;
            if (!RayIntersectsNoCull(segmentPt1, ray, vertex1, vertex2, vertex3, ref t, ref u, ref v))
                return false;
            // The strict comparison excludes a hit exactly at segmentPt2, while t = 0 at
            // segmentPt1 still counts.
            return t >= 0.0f && t < 1.0f;
        }






    }//class
}//namespace

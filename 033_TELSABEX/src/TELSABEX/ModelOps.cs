namespace TELSABEX
{
    /// <summary>
    /// Operations over whole models and groups.
    /// </summary>
    internal static class ModelOps
    {
        /// <summary>
        /// The axis-aligned box around the group's vertices, the box RayTracer reads from UserData.
        /// NaN coordinates are left out.
        /// </summary>
        public static Box3D ComputeAABoundingBox(Model.Group group)
        {
            Vector3D min = new Vector3D(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3D max = new Vector3D(float.MinValue, float.MinValue, float.MinValue);
            Grow(group, ref min, ref max);
            return ToBox(min, max);
        }

        public static Box3D ComputeAABoundingBox(Model model)
        {
            Vector3D min = new Vector3D(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3D max = new Vector3D(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0; i < model.GroupCount; i++)
            {
                Grow(model.GetGroup(i), ref min, ref max);
            }
            return ToBox(min, max);
        }

        private static void Grow(Model.Group group, ref Vector3D min, ref Vector3D max)
        {
            Model.Vertex[] verts = group.Vertices;
            for (int i = 0; i < group.VertexCount; i++)
            {
                // Comparisons with NaN are false, so NaN never widens the box.
                if (verts[i].X < min.X) min.X = verts[i].X;
                if (verts[i].Y < min.Y) min.Y = verts[i].Y;
                if (verts[i].Z < min.Z) min.Z = verts[i].Z;
                if (verts[i].X > max.X) max.X = verts[i].X;
                if (verts[i].Y > max.Y) max.Y = verts[i].Y;
                if (verts[i].Z > max.Z) max.Z = verts[i].Z;
            }
        }

        private static Box3D ToBox(Vector3D min, Vector3D max)
        {
            if (min.X > max.X)
            {
                // no vertices
                min = max = new Vector3D();
            }
            return Box3D.FromCenterAndAxisDimensions((min + max) * 0.5f, max.X - min.X, max.Y - min.Y, max.Z - min.Z);
        }
    }
}

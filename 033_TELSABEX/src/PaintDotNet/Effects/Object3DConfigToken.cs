/*
 * Holds the settings for a 3D object effect: an equation string, a Model, an object kind, and the
 * Eye and Up vectors.
 */
using System.Drawing.Imaging;
using System.Windows.Forms;
using TELSABEX;

namespace PaintDotNet.Effects
{
    internal class Object3DConfigToken : EffectConfigToken
    {
        public string Eq;
        public Model Model;
        public Vector3D Eye;
        public Vector3D Up;
        public enum ObjectType
        {
            Box = 0,
            Sphere,
            Torus,
            Graph
        }
        public ObjectType ObjType;

        public Object3DConfigToken(string eq, Model mdl, ObjectType objType)
        {
            this.Eq = eq;
            this.Model = mdl;
            this.ObjType = objType;
            Eye = new Vector3D();
            Up = new Vector3D();
        }

		/// <summary>
		/// Builds a token from the same Eq, Model and ObjType, then assigns this token's Eye and Up
		/// in place of the vectors the constructor created.
		/// </summary>
		public override object Clone()
		{
			Object3DConfigToken dst = new Object3DConfigToken(Eq, Model, ObjType);
			dst.Eye = Eye;
			dst.Up = Up;
			return dst;
		}
    }
}

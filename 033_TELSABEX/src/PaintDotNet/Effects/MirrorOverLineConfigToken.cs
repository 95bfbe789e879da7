namespace PaintDotNet.Effects
{
    /// <summary>
    /// The mirror line as two points given as fractions of the image (0 the first column or row,
    /// 1 the last), and which side of it is replaced.
    /// </summary>
    internal class MirrorOverLineConfigToken : EffectConfigToken
    {
        public float X1;
        public float Y1;
        public float X2;
        public float Y2;
        /// <summary>
        /// false replaces the side at positive distance from the line (right of a line drawn
        /// downwards) with the mirror of the other; true the other way round.
        /// </summary>
        public bool BOverA;

        /// <summary>
        /// A vertical line down the middle; the left half is mirrored over the right.
        /// </summary>
        public MirrorOverLineConfigToken()
        {
            X1 = 0.5f;
            Y1 = 0.0f;
            X2 = 0.5f;
            Y2 = 1.0f;
            BOverA = false;
        }

        /// <summary>
        /// The line in pixel coordinates of a w x h image.
        /// </summary>
        public TELSABEX.NormalizedGeneralLine2D BuildLine(int w, int h)
        {
            return new TELSABEX.NormalizedGeneralLine2D(
                new TELSABEX.Vector2D(X1 * (w - 1), Y1 * (h - 1)),
                new TELSABEX.Vector2D(X2 * (w - 1), Y2 * (h - 1)));
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}

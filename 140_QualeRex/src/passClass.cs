namespace QualeRex
{
    using System.Drawing;

    /// <summary>
    /// Static channel from the dialog to the effect: on OK the dialog leaves the painted image in
    /// nugget, which the effect renders.
    /// </summary>
    class passClass
    {
        public static Bitmap nugget;
    }
}

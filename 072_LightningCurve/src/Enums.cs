/*
 * Declares the end-cap shapes that Path uses to taper, round or square path ends, plus colour-use
 * options.
 */
namespace LightningCurve
{
    enum CapStyle
    {
        Round,
        RoundExtended,
        Flat,
        ShortSharp,
        LongSharp,
        Leaf
    };

    enum ColourUseType
    {
        FirstToSecond,          
        WidthWise,
        FirstSecondFirst,       
        FirstOnly,              
        Emboss,               
    };
}

/*
 * Uses the same numeric codes as FillStyleType, so values line up between the two enums.
 */
namespace Zenvatix.Libs.SWF.Tags.Types
{
    public enum MorphFillStyleType
    {
        SolidFill = 0x00,
        LinearGradientFill = 0x10,
        RadialGradientFill = 0x12,
        RepeatingBitmap = 0x40,
        ClippedBitmapFill = 0x41,
        NonSmoothedRepeatingBitmap = 0x42,
        NonSmoothedClippedBitmap = 0x43,
    }
}

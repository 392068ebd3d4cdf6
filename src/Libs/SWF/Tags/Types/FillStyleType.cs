/*
 * Fill style codes grouped by high nibble: 0x00 solid, 0x1_ gradients, 0x4_ bitmap fills in
 * repeating, clipped and non-smoothed forms.
 */
namespace Zenvatix.Libs.SWF.Tags.Types
{
    public enum FillStyleType
    {
        SolidFill = 0x00,
        LinearGradientFill = 0x10,
        RadialGradientFill = 0x12,
        RepeatingBitmapFill = 0x40,
        ClippedBitmapFill = 0x41,
        NonSmoothedRepeatingBitmap = 0x42,
        NonSmoothedClippedBitmap = 0x43,
    }
}

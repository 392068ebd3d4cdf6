/*
 * Two bitmap format codes, Pix15 as 0 and Pix24 as 1.
 */
namespace Zenvatix.Libs.SWF.Tags.Types
{
    public enum BitmapFormat
    {
        Pix15 = 0,
        Pix24 = 1,
    }
}

/*
 * Four one-byte colour channels in blue, green, red, alpha order.
 */
namespace Zenvatix.Apps.ThemeCreator.UI.Imaging
{
    public struct Bgra32Pixel
    {
        public byte Blue;
        public byte Green;
        public byte Red;
        public byte Alpha;
    }
}

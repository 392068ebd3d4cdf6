/*
 * Numeric tag-type codes separating audio (8) from video (9) tags.
 */
namespace Zenvatix.Libs.SWF.Tags
{
    public enum FlvTagCodeEnum
    {
        Audio = 8,
        Video = 9,
    }
}

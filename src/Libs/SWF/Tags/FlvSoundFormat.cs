/*
 * Sound format codes; unlisted members count up from zero, so Mp3 is 2.
 */
namespace Zenvatix.Libs.SWF.Tags
{
    public enum FlvSoundFormat
    {
        Uncompressed, 
        ADPCM, 
        Mp3, 
        NellyMoser8KhzMono = 5, 
        NellyMoser = 6,
    }
}

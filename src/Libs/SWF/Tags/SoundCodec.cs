/*
 * Codec identifiers numbered zero to three in order, with NellyMoser fixed at 6.
 */
namespace Zenvatix.Libs.SWF.Tags
{
    public enum SoundCodec
    {
        Uncompressed, ADPCM, MP3, UncompressedLittleEndian, NellyMoser = 6
    }
}

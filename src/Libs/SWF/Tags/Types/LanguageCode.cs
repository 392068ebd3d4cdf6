namespace Zenvatix.Libs.SWF.Tags.Types
{
    /// <summary>
    /// This class is an enumeration of the supported language codes.
    /// </summary>
    public enum LanguageCode
    {
        /// <summary>
        /// Codes start at 1 and are cast from raw file values.
        /// </summary>
        Latin = 0x1,
        Japanese = 0x2,
        Korean = 0x3,
        SimplifiedChinese = 0x4,
        TraditionalChinese = 0x5,
    }
}

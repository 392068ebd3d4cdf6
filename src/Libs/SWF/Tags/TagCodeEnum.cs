namespace Zenvatix.Libs.SWF.Tags
{
    public enum TagCodeEnum
    {
        /// <summary>
        /// Explicit values are the SWF tag codes and must not be renumbered.
        /// </summary>
        End = 0,
        ShowFrame = 1,
        SetBackgroundColor = 9,
        DefineBitsJpeg2 = 21,
        DefineBitsLossLess2 = 36,
        ProductInfo = 41,
        FrameLabel = 43,
        ScriptLimit = 65,
        FileAttributes = 69,
        DefineFontAlignZones = 73,
        DefineFont3 = 75,
        SymbolClass = 76,
        Metadata = 77,
        DoABC = 82,
        DefineFontName = 88,
    }
}

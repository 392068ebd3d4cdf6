namespace Zenvatix.Libs.SWF.Tags
{
    /// <summary>
    /// This interface is for definition of Font Tag, 
    /// such as TagDefineFont, TagDefineFont2 and etc
    /// </summary>
    public interface IDefineFont
    {
        /// <summary>
        /// Returns a character ID of the font.
        /// </summary>
        ushort CharacterId { get; set; }
    }
}

namespace Zenvatix.Libs.SWF.Tags
{
    /// <summary>
    /// This interface is for tags that define shapes, sprites, buttons and other objects, 
    /// such as TagDefineShape, TagDefineBitsLossless and etc 
    /// and used as a container in {@link DefineSprite#controlTags}.
    /// Note: Hierarchical BaseTagContainer`s such as TagDefineSprite can also implement 
    /// this interface.
    /// </summary>
    public interface DefineTag
    {
        /// <summary>
        /// Other tags refer to this definition by this id.
        /// </summary>
        ushort CharacterId { get; set; }
    }
}

using System.Collections;

namespace Zenvatix.Libs.SWF.Tags
{
    /// <summary>
    /// This interface is used for tags that define another tag, for example 
    /// tag TagPlaceObject2 refers to TagDefineShape.
    /// </summary>
    public interface DefineTargetTag
    {
        /// <summary>
        /// Id of the definition tag that this tag refers to.
        /// </summary>
        ushort TargetCharacterId { get; set; }
    }

    /// <summary>
    /// This interface is implemented for BaseTagContainer that 
    /// contains DefineTargetTag tags, e.g {@link DefineSprite}.
    /// </summary>
    public interface DefineTargetTagContainer
    {
        /// <summary>
        /// Sets this swf tag to target tag (identified with characterId).
        /// </summary>
        /// <param name="characterId">characterId of target tag.</param>
        /// <param name="history">specifies tag that cross references to tags
        /// that might reference current tag.</param>
        /// <returns>Returns true if changes were applied, false otherwise.</returns>
        bool TargetTo(ushort characterId, Hashtable history);

        /// <summary>
        /// Method is called when another tag changes its id.
        /// Must notify references of this change.
        /// </summary>
        /// <param name="id">Old characterId.</param>
        /// <param name="newId">New characterId.</param>
        /// <param name="history">List of processed tags 
        /// (used to avoid recursive loop)</param>
        void ChangedTarget(ushort id, ushort newId, Hashtable history);
    }
}

namespace Zenvatix.Libs.SWF.Tags
{
    /// <summary>
    /// Base tag container interface. 
    /// </summary>
    public interface IBaseTagContainer
    {
        /// <summary>
        /// Returns internal TagCollection.
        /// </summary>
        /// <returns>TagCollection</returns>
        BaseTagCollection Tags { get; }

        /// <summary>
        /// Adds tag to container. Notifies event subscribers.
        /// </summary>
        void Add(BaseTag tag);
    }
}

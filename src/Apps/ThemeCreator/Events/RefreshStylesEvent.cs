/*
 * Declares a Prism event whose payload carries a rebuild flag and an optional image reference,
 * with three constructors that set either one.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zenvatix.Apps.ThemeCreator.Events
{
    public class RefreshStylesListData
    {
        public bool RebuildList { get; set; }
        public string HighlightImageRef { get; set; }

        public RefreshStylesListData()
        {
            RebuildList = false;
        }

        public RefreshStylesListData(bool rebuildList)
        {
            RebuildList = rebuildList;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so RebuildList is false whenever an image
        /// reference is given.
        /// </summary>
        public RefreshStylesListData(string imgRef) : this()
        {
            HighlightImageRef = imgRef;
        }
    }

    public class RefreshStylesListEvent : PubSubEvent<RefreshStylesListData>
    {
        // intentionally left blank
    }
}

using System.Collections;
using System.Collections.Generic;

namespace Zenvatix.Libs.SWF.Tags
{
    /// <summary>
    /// Tags in file order.
    /// </summary>
    public class BaseTagCollection : IEnumerable<BaseTag>
    {
        private readonly List<BaseTag> tags = new List<BaseTag>();

        internal void Add(BaseTag tag)
        {
            tags.Add(tag);
        }

        /// <summary>
        /// Returns the first tag with the given code, or null.
        /// </summary>
        public BaseTag GetFirstOfType(TagCodeEnum tagCode)
        {
            return tags.Find(t => t.GetTagCode() == tagCode);
        }

        public IEnumerator<BaseTag> GetEnumerator()
        {
            return tags.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

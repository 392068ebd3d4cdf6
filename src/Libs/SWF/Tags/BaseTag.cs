using Zenvatix.Libs.SWF.Utils;

namespace Zenvatix.Libs.SWF.Tags
{
    /// <summary>
    /// Base of all tags. The reader places the stream on the tag's record header before
    /// ReadData and moves it to the tag's end afterwards.
    /// </summary>
    public class BaseTag
    {
        protected int _tagCode;

        protected BaseTag()
        {
        }

        /// <summary>
        /// Bytes the tag takes in the (uncompressed) file, record header included.
        /// </summary>
        public uint TagFileLength { get; internal set; }

        public TagCodeEnum GetTagCode()
        {
            return (TagCodeEnum)_tagCode;
        }

        /// <summary>
        /// Reads the tag from its record header on; tags whose body nothing needs read nothing.
        /// </summary>
        public virtual void ReadData(byte version, BufferedBinaryReader binaryReader)
        {
        }
    }
}

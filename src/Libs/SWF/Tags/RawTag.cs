namespace Zenvatix.Libs.SWF.Tags
{
    /// <summary>
    /// Any tag without a class of its own, known code or not; its body is skipped.
    /// </summary>
    public class RawTag : BaseTag
    {
        public RawTag(int tagCode) :
            base()
        {
            this._tagCode = tagCode;
        }
    }
}

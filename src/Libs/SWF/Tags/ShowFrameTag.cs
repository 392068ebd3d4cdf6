/*
 * Identifies a show-frame tag, and like the base it reads nothing.
 */
namespace Zenvatix.Libs.SWF.Tags
{
    public class ShowFrameTag : BaseTag
    {
        public ShowFrameTag() :
            base()
        {
            this._tagCode = (int)TagCodeEnum.ShowFrame;
        }
    }
}

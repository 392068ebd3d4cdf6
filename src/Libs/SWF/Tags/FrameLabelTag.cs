/*
 * Identifies a frame label tag, and it reads nothing.
 */
namespace Zenvatix.Libs.SWF.Tags
{
    public class FrameLabelTag : BaseTag
    {
        public FrameLabelTag() :
            base()
        {
            this._tagCode = (int)TagCodeEnum.FrameLabel;
        }
    }
}

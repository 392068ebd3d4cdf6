/*
 * Declares a Prism event whose payload holds the old and the new name of an image.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zenvatix.Apps.ThemeCreator.Events
{
    public class ImageRenamedArgs
    {
        public string fromName;
        public string toName;
    }

    public class ImageRenamedEvent : PubSubEvent<ImageRenamedArgs>
    {
        // intentionally left blank
    }
}

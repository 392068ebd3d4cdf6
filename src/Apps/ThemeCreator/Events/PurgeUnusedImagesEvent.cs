/*
 * Declares a Prism pub/sub event that publishes one boolean value to subscribers.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zenvatix.Apps.ThemeCreator.Events
{
    public class PurgeUnusedImagesEvent : PubSubEvent<bool>
    {
        // intentionally left blank
    }
}

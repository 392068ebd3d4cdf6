/*
 * Declares a Prism pub/sub event that carries a single string payload.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zenvatix.Apps.ThemeCreator.Events
{
    public class ImageInvalidatedEvent : PubSubEvent<string>
    {
        // intentionally left blank
    }
}

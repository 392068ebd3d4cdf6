/*
 * Declares a Prism pub/sub event whose payload is one ThemeStyle object.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using Zenvatix.Apps.ThemeCreator.Model;

namespace Zenvatix.Apps.ThemeCreator.Events
{
    public class RefreshStyleEvent : PubSubEvent<ThemeStyle>
    {
        // intentionally left blank
    }
}

/*
 * Declares a Prism pub/sub event whose payload is a ThemeStyle instance.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using Zenvatix.Apps.ThemeCreator.Model;

namespace Zenvatix.Apps.ThemeCreator.Events
{
    public class RefreshNineSliceEvent : PubSubEvent<ThemeStyle>
    {
        // intentionally left blank
    }
}

/*
 * Declares a Prism pub/sub event whose payload is a ThemeStyleState instance.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using Zenvatix.Apps.ThemeCreator.Model;

namespace Zenvatix.Apps.ThemeCreator.Events
{
    public class RefreshStateDocumentEvent : PubSubEvent<ThemeStyleState>
    {
        // intentionally left blank
    }
}

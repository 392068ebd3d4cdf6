/*
 * Declares a Prism pub/sub event that hands subscribers a ThemeStyle.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using Zenvatix.Apps.ThemeCreator.Model;

namespace Zenvatix.Apps.ThemeCreator.Events
{
    public class RefreshStyleDocumentEvent : PubSubEvent<ThemeStyle>
    {
        // intentionally left blank
    }
}

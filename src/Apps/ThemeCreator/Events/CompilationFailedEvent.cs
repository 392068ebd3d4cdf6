using Microsoft.Practices.Prism.PubSubEvents;

namespace Zenvatix.Apps.ThemeCreator.Events
{
    /// <summary>
    /// Carries several messages at once, where CompilationFailedEvent carries one.
    /// </summary>
    public class CompilationFailedEventExtended : PubSubEvent<string[]>
    {
        // intentionally left blank
    }

    public class CompilationFailedEvent : PubSubEvent<string>
    {
        // intentionally left blank
    }
}

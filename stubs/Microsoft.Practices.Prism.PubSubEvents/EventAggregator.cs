// Stand-in for the Microsoft.Practices.Prism.PubSubEvents library (no registry here serves it):
// only the members the program calls.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    /// <summary>
    /// Hands out one shared event object per event type.
    /// </summary>
    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
    }

    /// <summary>
    /// Captures the SynchronizationContext of the thread that creates it; UIThread subscribers are
    /// called through that context.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            lock (_events)
            {
                EventBase existing;
                if (_events.TryGetValue(typeof(TEvent), out existing))
                    return (TEvent)existing;

                TEvent created = new TEvent();
                created.Context = _context;
                _events.Add(typeof(TEvent), created);
                return created;
            }
        }
    }

    /// <summary>
    /// The thread a subscriber is called on.
    /// </summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    /// <summary>
    /// Identifies one subscription.
    /// </summary>
    public sealed class SubscriptionToken
    {
    }
}

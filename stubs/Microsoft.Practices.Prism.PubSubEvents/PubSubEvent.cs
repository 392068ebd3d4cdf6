// Stand-in for the Microsoft.Practices.Prism.PubSubEvents library (no registry here serves it):
// only the members the program calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    /// <summary>
    /// Base of every event the aggregator hands out.
    /// </summary>
    public abstract class EventBase
    {
        /// <summary>
        /// Set by the aggregator; null when it was created on a thread without a context.
        /// </summary>
        internal SynchronizationContext Context { get; set; }
    }

    /// <summary>
    /// An event with a payload. Subscribers are held weakly unless keepSubscriberReferenceAlive is
    /// set, so a subscriber that never unsubscribes is still collected, and its subscription with it.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        /// <summary>
        /// The filter is held like the action and runs on the publishing thread at publish time.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            Subscription subscription = new Subscription
            {
                Action = new DelegateReference(action, keepSubscriberReferenceAlive),
                Filter = filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive),
                ThreadOption = threadOption,
                Token = new SubscriptionToken()
            };
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
            return subscription.Token;
        }

        /// <summary>
        /// Calls every live subscriber whose filter accepts the payload (null included); drops the
        /// subscriptions whose subscriber has been collected.
        /// </summary>
        public void Publish(TPayload payload)
        {
            List<Subscription> live = new List<Subscription>();
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Action.IsDead || (s.Filter != null && s.Filter.IsDead));
                live.AddRange(_subscriptions);
            }

            foreach (Subscription subscription in live)
            {
                Action<TPayload> action = (Action<TPayload>)subscription.Action.Delegate;
                Predicate<TPayload> filter = subscription.Filter == null ? null : (Predicate<TPayload>)subscription.Filter.Delegate;
                if (action == null || (subscription.Filter != null && filter == null))
                    continue;
                if (filter != null && !filter(payload))
                    continue;

                switch (subscription.ThreadOption)
                {
                    case ThreadOption.UIThread:
                        if (Context != null)
                            Context.Post(state => action((TPayload)state), payload);
                        else
                            action(payload);
                        break;
                    case ThreadOption.BackgroundThread:
                        ThreadPool.QueueUserWorkItem(state => action((TPayload)state), payload);
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }

        private sealed class Subscription
        {
            public DelegateReference Action;
            public DelegateReference Filter;
            public ThreadOption ThreadOption;
            public SubscriptionToken Token;
        }
    }

    /// <summary>
    /// Holds a delegate strongly, or weakly as its target object plus its method, so that a lambda
    /// or instance method keeps working while its target lives. Static methods are held strongly.
    /// </summary>
    internal sealed class DelegateReference
    {
        private readonly Delegate _strong;
        private readonly WeakReference _target;
        private readonly MethodInfo _method;
        private readonly Type _delegateType;

        public DelegateReference(Delegate target, bool keepReferenceAlive)
        {
            if (keepReferenceAlive || target.Target == null)
            {
                _strong = target;
            }
            else
            {
                _target = new WeakReference(target.Target);
                _method = target.Method;
                _delegateType = target.GetType();
            }
        }

        /// <summary>
        /// True once the target has been collected.
        /// </summary>
        public bool IsDead
        {
            get { return _strong == null && !_target.IsAlive; }
        }

        /// <summary>
        /// The delegate, or null once its target has been collected.
        /// </summary>
        public Delegate Delegate
        {
            get
            {
                if (_strong != null)
                    return _strong;
                object target = _target.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }
        }
    }
}

// Stand-in for MAUI's MessagingCenter, which MAUI 10 no longer makes public: only the members MyDay calls.
using System.Reflection;

namespace Microsoft.Maui.Controls;

// Delivers a message to the callbacks subscribed for its text and for the sender's type (or a base of it),
// synchronously on the sending thread. Subscribers are held weakly: a collected one gets nothing and is dropped.
public sealed class MessagingCenter
{
    readonly List<Subscription> subscriptions = [];

    public static MessagingCenter Instance { get; } = new();

    public void Send<TSender>(TSender sender, string message) where TSender : class
    {
        ArgumentNullException.ThrowIfNull(sender);
        List<Subscription> targets;
        lock (subscriptions)
        {
            subscriptions.RemoveAll(s => !s.IsAlive);
            targets = subscriptions.FindAll(s => s.Message == message && s.SenderType.IsInstanceOfType(sender));
        }

        foreach (var subscription in targets)
        {
            // A callback run earlier in this send may have unsubscribed a later one.
            lock (subscriptions)
            {
                if (!subscriptions.Contains(subscription))
                    continue;
            }
            subscription.Invoke(sender);
        }
    }

    public void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class
    {
        ArgumentNullException.ThrowIfNull(subscriber);
        ArgumentNullException.ThrowIfNull(callback);
        lock (subscriptions)
            subscriptions.Add(new Subscription(subscriber, typeof(TSender), message, callback));
    }

    public void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
    {
        lock (subscriptions)
            subscriptions.RemoveAll(s => !s.IsAlive || (s.IsFor(subscriber) && s.SenderType == typeof(TSender) && s.Message == message));
    }

    sealed class Subscription(object subscriber, Type senderType, string message, Delegate callback)
    {
        readonly WeakReference subscriberReference = new(subscriber);
        readonly MethodInfo method = callback.Method;
        // A callback on the subscriber itself is reached through the weak reference; any other target (a closure
        // or a lambda cache) is kept, as nothing else would keep it alive.
        readonly bool targetIsSubscriber = ReferenceEquals(callback.Target, subscriber);
        readonly object? otherTarget = ReferenceEquals(callback.Target, subscriber) ? null : callback.Target;

        public Type SenderType { get; } = senderType;

        public string Message { get; } = message;

        public bool IsAlive => subscriberReference.IsAlive;

        public bool IsFor(object candidate) => ReferenceEquals(subscriberReference.Target, candidate);

        public void Invoke(object sender)
        {
            var target = subscriberReference.Target;
            if (target is null)
                return;

            method.Invoke(targetIsSubscriber ? target : otherTarget, BindingFlags.DoNotWrapExceptions, null, [sender], null);
        }
    }
}

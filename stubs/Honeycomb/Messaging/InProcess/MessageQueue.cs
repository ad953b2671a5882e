// Stand-in for the vendor SDK's in-process message queue (IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess):
// messages are handed synchronously to every subscriber of their type id.
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess
{
    /// <summary>
    /// A message that travels inside the host process.
    /// </summary>
    public interface IMessage
    {
        /// <summary>
        /// The message's type id, which subscribers listen for.
        /// </summary>
        Guid TypeId { get; }
    }

    /// <summary>
    /// Publishes messages to their subscribers.
    /// </summary>
    public interface IMessageQueue
    {
        /// <summary>
        /// Hands <paramref name="message"/> to every subscriber of its type id.
        /// </summary>
        void Publish(IMessage message);

        /// <summary>
        /// Publishes a new message of type <typeparamref name="T"/>.
        /// </summary>
        void Publish<T>() where T : IMessage, new();

        /// <summary>
        /// Calls <paramref name="handler"/> for each message of <paramref name="typeId"/> until the result is disposed.
        /// </summary>
        IDisposable Subscribe(Guid typeId, Action<IMessage> handler);
    }

    /// <summary>
    /// The host's message queue.
    /// </summary>
    public sealed class MessageQueue : IMessageQueue
    {
        private readonly object _lock = new();
        private readonly List<(Guid TypeId, Action<IMessage> Handler)> _subscriptions = new();

        /// <inheritdoc />
        public void Publish(IMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            Action<IMessage>[] handlers;
            lock (_lock)
            {
                handlers = _subscriptions.Where(s => s.TypeId == message.TypeId).Select(s => s.Handler).ToArray();
            }

            foreach (var handler in handlers)
            {
                handler(message);
            }
        }

        /// <inheritdoc />
        public void Publish<T>() where T : IMessage, new() => Publish(new T());

        /// <inheritdoc />
        public IDisposable Subscribe(Guid typeId, Action<IMessage> handler)
        {
            var subscription = (typeId, handler ?? throw new ArgumentNullException(nameof(handler)));
            lock (_lock)
            {
                _subscriptions.Add(subscription);
            }

            return new Subscription(() =>
            {
                lock (_lock)
                {
                    _subscriptions.Remove(subscription);
                }
            });
        }

        private sealed class Subscription : IDisposable
        {
            private Action _remove;

            public Subscription(Action remove) => _remove = remove;

            public void Dispose()
            {
                _remove?.Invoke();
                _remove = null;
            }
        }
    }

    /// <summary>
    /// Collects typed subscriptions to a queue and ends them all on dispose.
    /// </summary>
    public sealed class MessageQueueSubscriber : IDisposable
    {
        private readonly IMessageQueue _messageQueue;
        private readonly List<IDisposable> _subscriptions = new();

        /// <summary>
        /// Creates a subscriber to <paramref name="messageQueue"/>.
        /// </summary>
        public MessageQueueSubscriber(IMessageQueue messageQueue)
        {
            _messageQueue = messageQueue ?? throw new ArgumentNullException(nameof(messageQueue));
        }

        /// <summary>
        /// Calls <paramref name="handler"/> for each message of <paramref name="typeId"/>; returns this subscriber.
        /// </summary>
        public MessageQueueSubscriber Subscribe<T>(Guid typeId, Action<T> handler) where T : IMessage
        {
            _subscriptions.Add(_messageQueue.Subscribe(typeId, message => handler((T)message)));
            return this;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            foreach (var subscription in _subscriptions)
            {
                subscription.Dispose();
            }

            _subscriptions.Clear();
        }
    }
}

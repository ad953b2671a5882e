// Stand-in for the vendor SDK's named-pipe client (IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess): the elevated
// program's end of the pipe over System.IO.Pipes; it answers each request with the handler method registered for
// the request's type id.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess
{
    /// <summary>
    /// A handler of requests that arrive over the pipe: each public method taking one request and returning one response.
    /// </summary>
    public interface IMessageHandler
    {
        /// <summary>
        /// Stops answering requests with this handler through the <paramref name="receiver"/> that
        /// <see cref="NamedPipeClient.RegisterMessageReceiver"/> returned for it.
        /// </summary>
        void UnRegisterClient(object receiver)
        {
            if (!(receiver is MessageReceiver messageReceiver) || !ReferenceEquals(messageReceiver.Handler, this))
            {
                throw new ArgumentException("The receiver was not registered for this handler.", nameof(receiver));
            }

            messageReceiver.Client.Unregister(messageReceiver);
        }
    }

    /// <summary>
    /// Stands for a handler registered with a <see cref="NamedPipeClient"/>.
    /// </summary>
    public sealed class MessageReceiver
    {
        internal MessageReceiver(NamedPipeClient client, object handler)
        {
            Client = client;
            Handler = handler;
        }

        internal NamedPipeClient Client { get; }

        internal object Handler { get; }
    }

    /// <summary>
    /// The elevated program's end of the pipe: connects to the host and answers its requests.
    /// </summary>
    public sealed class NamedPipeClient : IDisposable
    {
        private const int ConnectTimeoutMilliseconds = 10000;
        private readonly NamedPipeClientStream _stream;
        private readonly Dictionary<Guid, Route> _routes = new Dictionary<Guid, Route>();

        /// <summary>
        /// Creates the client of the local pipe <paramref name="pipeName"/>.
        /// </summary>
        public NamedPipeClient(string pipeName)
        {
            _stream = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, System.IO.Pipes.PipeOptions.Asynchronous);
        }

        /// <summary>
        /// The handle of the connection (the connected socket); valid once connected.
        /// </summary>
        public SafePipeHandle Handle => _stream.SafePipeHandle;

        /// <summary>
        /// Connects to the pipe.
        /// </summary>
        /// <exception cref="TimeoutException">No server answered within 10 seconds.</exception>
        public void Connect() => _stream.Connect(ConnectTimeoutMilliseconds);

        /// <summary>
        /// Answers requests with <paramref name="handler"/>'s public methods that take one correlated message and
        /// return one, each for the request type's <c>TypeId</c>.
        /// </summary>
        public MessageReceiver RegisterMessageReceiver(object handler)
        {
            var receiver = new MessageReceiver(this, handler ?? throw new ArgumentNullException(nameof(handler)));
            var routes = handler.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(method => typeof(ICorrelatedMessage).IsAssignableFrom(method.ReturnType))
                .Select(method => (Method: method, Parameters: method.GetParameters()))
                .Where(m => m.Parameters.Length == 1 && typeof(ICorrelatedMessage).IsAssignableFrom(m.Parameters[0].ParameterType))
                .Select(m => new Route(receiver, m.Method, m.Parameters[0].ParameterType));
            lock (_routes)
            {
                foreach (var route in routes)
                {
                    _routes[PipeFrame.TypeIdOf(route.RequestType)] = route;
                }
            }

            return receiver;
        }

        /// <summary>
        /// Reads requests and answers each until the host closes the pipe or <paramref name="cancellationToken"/> is cancelled.
        /// </summary>
        public void WaitForIncomingMessages(CancellationToken cancellationToken)
        {
            try
            {
                while (PipeFrame.ReadAsync(_stream, cancellationToken).GetAwaiter().GetResult() is PipeFrame request)
                {
                    Answer(request).WriteAsync(_stream, cancellationToken).GetAwaiter().GetResult();
                }
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
            }
            catch (IOException exception)
            {
                Console.Error.WriteLine($"{nameof(NamedPipeClient)}: the pipe closed: {exception.Message}");
            }
        }

        /// <summary>
        /// Closes the pipe.
        /// </summary>
        public void Dispose()
        {
            _stream.Dispose();
        }

        internal void Unregister(MessageReceiver receiver)
        {
            lock (_routes)
            {
                foreach (var typeId in _routes.Where(route => route.Value.Receiver == receiver).Select(route => route.Key).ToList())
                {
                    _routes.Remove(typeId);
                }
            }
        }

        private PipeFrame Answer(PipeFrame request)
        {
            Route route;
            lock (_routes)
            {
                _routes.TryGetValue(request.TypeId, out route);
            }

            string error;
            if (route == null)
            {
                error = $"No receiver is registered for message type {request.TypeId}.";
            }
            else
            {
                try
                {
                    var message = request.Message.Value.Deserialize(route.RequestType);
                    var response = (ICorrelatedMessage)route.Method.Invoke(route.Receiver.Handler, BindingFlags.DoNotWrapExceptions, null, new[] { message }, null);
                    return PipeFrame.For(response, request.CorrelationId);
                }
                catch (Exception exception)
                {
                    error = $"{route.Method.Name} failed: {exception.GetType().Name}: {exception.Message}";
                }
            }

            Console.Error.WriteLine($"{nameof(NamedPipeClient)}: {error}");
            return new PipeFrame(request.TypeId, request.CorrelationId, null, error);
        }

        private sealed record Route(MessageReceiver Receiver, MethodInfo Method, Type RequestType);
    }
}

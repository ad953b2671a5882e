// Stand-in for the vendor SDK's named-pipe server (IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess): the host's
// end of the pipe over System.IO.Pipes (a Unix domain socket on Linux); it sends requests and reads their responses.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using Microsoft.Win32.SafeHandles;

namespace IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess
{
    /// <summary>
    /// The part an end of the pipe plays.
    /// </summary>
    public enum Role
    {
        /// <summary>
        /// Creates the pipe and sends requests.
        /// </summary>
        Server,
    }

    /// <summary>
    /// The host's end of the pipe: waits for the client, sends it requests and returns its responses.
    /// </summary>
    public sealed class NamedPipeServer : IAsyncDisposable
    {
        private readonly NamedPipeServerStream _stream;
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        private volatile bool _hasConnection;

        /// <summary>
        /// Creates the pipe <paramref name="pipeName"/>; the server plays the <see cref="Role.Server"/> role, the only
        /// one there is. Unix domain sockets carry no ACLs, so <paramref name="security"/> is not applied to the pipe.
        /// </summary>
        public NamedPipeServer(string pipeName, Role role, PipeSecurity security, PipeDirection direction, int maxInstances)
        {
            _stream = new NamedPipeServerStream(pipeName, direction, maxInstances, PipeTransmissionMode.Byte, System.IO.Pipes.PipeOptions.Asynchronous);
        }

        /// <summary>
        /// Whether a client is connected and the pipe is not broken.
        /// </summary>
        public bool IsConnected => _stream.IsConnected;

        /// <summary>
        /// The handle of the connection (the connected socket); valid while a client is connected.
        /// </summary>
        public SafePipeHandle Handle => _stream.SafePipeHandle;

        /// <summary>
        /// Waits until a client connects; a connection left from before (even a broken one) is dropped first.
        /// </summary>
        public async Task WaitForConnectionAsync(CancellationToken cancellationToken)
        {
            Disconnect();
            await _stream.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);
            _hasConnection = true;
        }

        /// <summary>
        /// Drops the client's connection, so that another can be waited for.
        /// </summary>
        public void Disconnect()
        {
            if (_hasConnection)
            {
                _hasConnection = false;
                _stream.Disconnect();
            }
        }

        /// <summary>
        /// Sends <paramref name="request"/> and returns the response carrying its correlation id; one request at a time.
        /// </summary>
        /// <exception cref="IOException">The pipe closed before the response arrived.</exception>
        /// <exception cref="InvalidOperationException">The client had no answer to the request.</exception>
        public async Task<TResponse> SendMessageAsync<TRequest, TResponse>(TRequest request)
            where TRequest : ICorrelatedMessage
            where TResponse : ICorrelatedMessage
        {
            await _sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await PipeFrame.For(request, request.CorrelationId).WriteAsync(_stream, CancellationToken.None).ConfigureAwait(false);
                while (true)
                {
                    var frame = await PipeFrame.ReadAsync(_stream, CancellationToken.None).ConfigureAwait(false)
                        ?? throw new IOException("The pipe closed before the response arrived.");
                    if (frame.CorrelationId != request.CorrelationId)
                    {
                        continue;
                    }

                    if (frame.Error != null)
                    {
                        ExceptionHelper.ThrowInvalidOperationException(frame.Error);
                    }

                    return frame.Message.Value.Deserialize<TResponse>();
                }
            }
            finally
            {
                _sendLock.Release();
            }
        }

        /// <summary>
        /// Closes the pipe; a connected client sees it end.
        /// </summary>
        public ValueTask DisposeAsync() => _stream.DisposeAsync();
    }
}

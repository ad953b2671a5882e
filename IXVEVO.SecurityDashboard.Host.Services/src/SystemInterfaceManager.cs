/*
 * Makes sure a helper process is running and connected over process messaging before messages are
 * sent to it. ConnectAsync starts the process when it isn't running. It then connects the
 * messaging client to that process ID when the client is disconnected or the process was just
 * started. A one-slot semaphore serializes these steps so that concurrent callers don't start or
 * connect twice. SendMessageAsync checks the generic request and response types, connects, and
 * forwards the message to the messaging client, and OnDispose disposes the semaphore.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.SecurityDashboard.Utilities.ProcessManagement;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public class SystemInterfaceManager : DisposableObject, ISystemInterfaceManager, IConnection
    {
        /// <summary>
        /// An initial count of 1 makes this act as an async mutex around ConnectAsync.
        /// </summary>
        private readonly SemaphoreSlim _asyncLock = new SemaphoreSlim(1);
        private readonly IHostLogger _hostLogger;
        private readonly IProcessManager _processManager;
        private readonly IProcessMessagingClient _processMessagingClient;

        public SystemInterfaceManager(IHostLogger hostLogger, IProcessManager processManager, IProcessMessagingClient processMessagingClient)
        {
            _hostLogger = hostLogger;
            _processManager = processManager;
            _processMessagingClient = processMessagingClient;
        }

        public bool IsConnected()
        {
            // Both conditions are required, so a running process with a dropped connection reads
            // as disconnected.
            return _processManager.IsRunning() && _processMessagingClient.IsConnected;
        }

        public async Task<bool> ConnectAsync()
        {
            await _asyncLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var restarted = false;
                if (!_processManager.IsRunning())
                {
                    _hostLogger.Information("Starting system interface process...");
                    if (!_processManager.Start())
                    {
                        throw new UnauthorizedAccessException("Unable to start system interface process");
                    }

                    // Forces a new connection to the new process ID even if the client still
                    // reports being connected to an earlier one.
                    restarted = true;
                }

                if (!_processMessagingClient.IsConnected || restarted)
                {
                    _hostLogger.Information("Connecting to system interface process...");
                    await _processMessagingClient.WaitForConnectionAsync(_processManager.ProcessId).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                _hostLogger.Error(ex, "Unable to start the elevated process.");
                // The error is logged and rethrown with its original stack, and the finally block
                // still releases the lock.
                throw;
            }
            finally
            {
                _asyncLock.Release();
            }

            // This is read after the lock is released, so it can be false if the process exited
            // after connecting.
            return IsConnected();
        }

        public async Task<TResponse> SendMessageAsync<TRequest, TResponse>(TRequest request)
            where TRequest : ICorrelatedMessage
            where TResponse : ICorrelatedMessage
        {
            // Rejects the type if it implements any generic interface whose generic definition is
            // not CorrelatedMessage<>; a type with no generic interfaces passes.
            if (typeof(TRequest).GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() != typeof(CorrelatedMessage<>)))
            {
                ExceptionHelper.ThrowArgumentException($"{nameof(TRequest)} does not implement {typeof(CorrelatedMessage<>)}");
            }

            if (typeof(TResponse).GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() != typeof(CorrelatedMessage<>)))
            {
                ExceptionHelper.ThrowArgumentException($"{nameof(TResponse)} does not implement {typeof(CorrelatedMessage<>)}");
            }

            // Every send goes through ConnectAsync, so a stopped process is started again before
            // the message goes out.
            await ConnectAsync().ConfigureAwait(false);

            return await _processMessagingClient.SendMessageAsync<TRequest, TResponse>(request).ConfigureAwait(false);
        }

        protected override void OnDispose()
        {
            _asyncLock.Dispose();
        }
    }
}

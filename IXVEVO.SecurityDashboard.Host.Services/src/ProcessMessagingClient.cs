/*
 * Hosts the server end of a named pipe for one client process and lets derived classes add a final
 * connection step. WaitForConnectionAsync creates the pipe on first use, named from a shared base
 * name plus the client's process id. Access is limited to the creator owner and the administrators
 * group, and the method then waits up to five seconds for the client. Only after a connection does
 * it call InternalFinalizeConnection, and any failure, including the timeout, is logged and
 * swallowed. SendMessageAsync relies on the pipe created there, and DisposeAsync releases it.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using PipeOptions = IXVEVO.SecurityDashboard.Host.Messaging.PipeOptions;
using PipeSecurity = IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess.PipeSecurity;
using PipeAccessRule = IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess.PipeAccessRule;
using PipeAccessRights = IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess.PipeAccessRights;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    /// <summary>
    /// Allows for out-of-proccess communication via a NamedPipe.
    /// </summary>
    public abstract class ProcessMessagingClient : IProcessMessagingClient, IAsyncDisposable
    {
        private NamedPipeServer _namedPipeServer;

        public ProcessMessagingClient(IHostLogger hostLogger)
        {
            HostLogger = hostLogger;
        }

        /// <summary>
        /// False both before the pipe exists and after it disconnects.
        /// </summary>
        public bool IsConnected => NamedPipeServer?.IsConnected ?? false;

        protected NamedPipeServer NamedPipeServer => _namedPipeServer;

        protected IHostLogger HostLogger { get; }

        public async Task WaitForConnectionAsync(int pid)
        {
            HostLogger.Verbose("Establishing connection with client");

            //ensures disconnected is disconnected before attempting to reconnect
            if (IsConnected)
            {
                // Dropping an existing connection first lets the same pipe object wait for a new
                // client.
                _namedPipeServer.Disconnect();
            }

            try
            {
                // The pipe is created only once, and later calls reuse it even when pid differs,
                // so its name keeps the first pid. For example, calls with 100 and then 200 both
                // use the pipe ending in .100.
                if (_namedPipeServer == null)
                {
                    _namedPipeServer = new NamedPipeServer($"{PipeOptions.SystemInterfacePipeName}.{pid}", Role.Server, AdminOnlyPipeSecurity(), PipeDirection.InOut, 1);
                }

                using (var cts = new CancellationTokenSource())
                {
                    // After 5000 ms the token cancels the wait, and any exception this raises
                    // lands in the catch below. The caller then sees a completed task, and
                    // IsConnected stays false.
                    cts.CancelAfter(5000);

                    await _namedPipeServer.WaitForConnectionAsync(cts.Token).ConfigureAwait(false);
                }

                HostLogger.Verbose("Initial connection with client established");

                InternalFinalizeConnection();
            }
            catch (Exception exception)
            {
                HostLogger.Error(exception, "Unable to initialize NamedPipeServer");
            }
        }

        /// <summary>
        /// Runs once a client has connected; exceptions from it are also caught and logged by
        /// WaitForConnectionAsync.
        /// </summary>
        protected abstract void InternalFinalizeConnection();

        /// <summary>
        /// Helper method for sending a message over the NamedPipe and receiving a response.
        /// </summary>
        /// <typeparam name="TRequest">The message type to send.</typeparam>
        /// <typeparam name="TResponse">The message type expected in response.</typeparam>
        /// <param name="request">The message to send.</param>
        /// <returns>The message sent in response to the request.</returns>
        public async Task<TResponse> SendMessageAsync<TRequest, TResponse>(TRequest request)
            where TRequest : ICorrelatedMessage
            where TResponse : ICorrelatedMessage
        {
            // Requires WaitForConnectionAsync to have created the pipe first, because the field is
            // null until then.
            return await _namedPipeServer.SendMessageAsync<TRequest, TResponse>(request).ConfigureAwait(false);
        }

        private static PipeSecurity AdminOnlyPipeSecurity()
        {
            var pipeSecurity = new PipeSecurity();

            using (var identity = WindowsIdentity.GetCurrent())
            {
                var sidOwner = identity.Owner;
                pipeSecurity.SetOwner(sidOwner);

                var creatorOwnerSid = new SecurityIdentifier(WellKnownSidType.CreatorOwnerSid, null);    // Creator

                // Well-known administrators group
                var sidAdministrators = new SecurityIdentifier("S-1-5-32-544");    // Administrators

                // Existing rules are enumerated so every identity other than the two kept ones can
                // be purged before the allow rules are added.
                var rules = pipeSecurity.GetAccessRules(true, true, typeof(SecurityIdentifier));

                foreach (var rule in rules)
                {
                    if (rule is AuthorizationRule ar)
                    {
                        if (ar.IdentityReference != creatorOwnerSid
                            && ar.IdentityReference != sidAdministrators)
                        {
                            pipeSecurity.PurgeAccessRules(ar.IdentityReference);
                        }
                    }
                }

                //Specify access rights for both the admins and the creator owner
                pipeSecurity.AddAccessRule(
                    new PipeAccessRule(
                        creatorOwnerSid,
                        PipeAccessRights.ReadWrite,
                        AccessControlType.Allow));

                pipeSecurity.AddAccessRule(
                    new PipeAccessRule(sidAdministrators,
                        PipeAccessRights.ReadWrite,
                        AccessControlType.Allow));

                return pipeSecurity;
            }
        }

        /// <summary>
        /// Without a pipe there is nothing to release, so a completed ValueTask is returned.
        /// </summary>
        public ValueTask DisposeAsync()
        {
            if (_namedPipeServer != null)
            {
                return _namedPipeServer.DisposeAsync();
            }

            return new ValueTask(Task.CompletedTask);
        }
    }
}

/*
 * Runs as a hosted background service in the elevated process. When started, it connects as a
 * client to a named pipe, checks that the connection holds, and then hands control to
 * ReceiveMessages with the same stopping token. A logger, six message handlers and a
 * digital-signature service come in through the constructor and are kept in readonly fields. Start
 * and stop are logged around the base class calls, and the process exits once message receiving
 * finishes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Directories.Folders;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Registry;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Tpm;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Uefi;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi.HP;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.TaskScheduler;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi;
using Microsoft.Extensions.Hosting;
using IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature;

namespace IXVEVO.SecurityDashboard.ElevatedProcess
{
    public partial class Worker : BackgroundService
    {
        /// <summary>
        /// These fields are set once in the constructor, and readonly keeps the references fixed
        /// for the worker's lifetime.
        /// </summary>
        private readonly IHostLogger _hostLogger;
        private readonly IRegistryMessageHandler _registryMessageHandler;
        private readonly IUefiMessageHandler _uefiMessageHandler;
        private readonly IPrivateWmiMessageHandler _privateWmiMessageHandler;
        private readonly ITpmMessageHandler _tpmMessageHandler;
        private readonly ITaskSchedulerMessageHandler _taskSchedulerMessageHandler;
        private readonly IPublicWmiMessageHandler _publicWmiMessageHandler;
        private readonly IDigitalSignatureService _digitalSignatureService;

        public Worker(IHostLogger hostLogger,
            IRegistryMessageHandler registryMessageHandler,
            IUefiMessageHandler uefiMessageHandler,
            IPrivateWmiMessageHandler privateWmiMessageHandler,
            ITpmMessageHandler tpmMessageHandler,
            ITaskSchedulerMessageHandler taskSchedulerMessageHandler,
            IPublicWmiMessageHandler publicWmiMessageHandler,
            IDigitalSignatureService digitalSignatureService)
        {
            _hostLogger = hostLogger;
            _registryMessageHandler = registryMessageHandler;
            _uefiMessageHandler = uefiMessageHandler;
            _privateWmiMessageHandler = privateWmiMessageHandler;
            _tpmMessageHandler = tpmMessageHandler;
            _publicWmiMessageHandler = publicWmiMessageHandler;
            _taskSchedulerMessageHandler = taskSchedulerMessageHandler;
            _digitalSignatureService = digitalSignatureService;
        }


        public override Task StartAsync(CancellationToken cancellationToken)
        {
            _hostLogger.Information("Worker starting");
            // The base call is what begins ExecuteAsync, so the start message is logged before any
            // pipe work happens.
            return base.StartAsync(cancellationToken);
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // await using disposes the pipe client whenever ExecuteAsync returns or throws,
            // including after ReceiveMessages completes.
            await using var clientNamedPipe = new NamedPipeClient(DirectoriesConstants.ElevatedProcessNamedPipe);
            // The wait has no time limit, so an unconnected wait ends only when stoppingToken is
            // cancelled.
            await clientNamedPipe.ConnectAsync(Timeout.Infinite, stoppingToken);
            // A failed connection becomes an exception here, so ReceiveMessages never runs against
            // an unconnected pipe.
            if (!clientNamedPipe.IsConnected)
            {
                throw new Exception("Named pipe client is not connected to server");
            }
            await ReceiveMessages(stoppingToken);
        }

        public override Task StopAsync(CancellationToken cancellationToken)
        {
            _hostLogger.Information("Worker shutting down");
            return base.StopAsync(cancellationToken);
        }

        private void OnReceivingMessagesFinished(Task t)
        {
            _hostLogger.Information("Finished receiving messages");
            // Ends the whole process with exit code 0 once message receiving is over, instead of
            // leaving the host running.
            Environment.Exit(0);
        }
    }
}

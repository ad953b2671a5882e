/*
 * Connects this process as a client to a named pipe whose name ends in its own process ID. It then
 * checks that the executable on the server end has a valid signature from the expected
 * organization and key. Only after that does it dispatch messages to eight handlers: registry,
 * UEFI, private and public WMI, TPM, task scheduler, module API and log collection. All pipe work
 * runs on one background task, and handlers are unregistered once WaitForIncomingMessages returns.
 * When that task ends, a continuation ends the whole process with exit code 0, or 1 if it faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.ModuleApi;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Registry;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.TaskScheduler;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Tpm;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Uefi;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi.HP;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Wmi;
using IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.LogCollection;
using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Host.Messaging;
using Microsoft.Extensions.Hosting;

namespace IXVEVO.SecurityDashboard.ElevatedProcess
{
    public sealed class NamedPipeService : BackgroundService
    {
        private readonly IHostLogger _hostLogger;
        private readonly IRegistryMessageHandler _registryMessageHandler;
        private readonly IUefiMessageHandler _uefiMessageHandler;
        private readonly IPrivateWmiMessageHandler _privateWmiMessageHandler;
        private readonly ITpmMessageHandler _tpmMessageHandler;
        private readonly ITaskSchedulerMessageHandler _taskSchedulerMessageHandler;
        private readonly IPublicWmiMessageHandler _publicWmiMessageHandler;
        /// <summary>
        /// Used only by ValidateNamedPipeClient to check the server's executable.
        /// </summary>
        private readonly IDigitalSignatureService _digitalSignatureService;
        private readonly IModuleApiMessageHandler _moduleApiMessageHandler;
        private readonly ILogCollectionMessageHandler _logCollectionMessageHandler;

        public NamedPipeService(IHostLogger hostLogger, IRegistryMessageHandler registryMessageHandler, IUefiMessageHandler uefiMessageHandler, 
            IPrivateWmiMessageHandler privateWmiMessageHandler, ITpmMessageHandler tpmMessageHandler, 
            ITaskSchedulerMessageHandler taskSchedulerMessageHandler, IPublicWmiMessageHandler publicWmiMessageHandler,
            IDigitalSignatureService digitalSignatureService, IModuleApiMessageHandler moduleApiMessageHandler,
            ILogCollectionMessageHandler logCollectionMessageHandler)
        {
            _hostLogger = hostLogger;
            _registryMessageHandler = registryMessageHandler;
            _uefiMessageHandler = uefiMessageHandler;
            _privateWmiMessageHandler = privateWmiMessageHandler;
            _tpmMessageHandler = tpmMessageHandler;
            _publicWmiMessageHandler = publicWmiMessageHandler;
            _taskSchedulerMessageHandler = taskSchedulerMessageHandler;
            _digitalSignatureService = digitalSignatureService;
            _moduleApiMessageHandler = moduleApiMessageHandler;
            _logCollectionMessageHandler = logCollectionMessageHandler;
        }

        public override Task StartAsync(System.Threading.CancellationToken cancellationToken)
        {
            _hostLogger.Information("Named Pipe Service Starting");
            return base.StartAsync(cancellationToken);
        }

        /// <summary>
        /// This method never completes the returned task, so the host sees the service as still
        /// running. The service ends through Environment.Exit in the continuation instead.
        /// </summary>
        protected override Task ExecuteAsync(System.Threading.CancellationToken stoppingToken)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();
            _ = Task.Run(() =>
            {
                // The name is the shared pipe name plus "." plus this process's ID, e.g. "<pipe
                // name>.4242" for PID 4242. The using declaration disposes the client when the
                // lambda ends, after the handlers are unregistered.
                using var namedPipeClient = new NamedPipeClient( $"{PipeOptions.SystemInterfacePipeName}.{Environment.ProcessId}" );

                namedPipeClient.Connect();

                // Runs after Connect because it needs the connected handle, and before any
                // receiver is registered. If it throws, no handler ever sees a message and the
                // continuation exits with code 1.
                ValidateNamedPipeClient( namedPipeClient );

                _hostLogger.Information( "named pipe connected" );
                // Each receiver returned here is kept so it can be passed back to the same
                // handler's UnRegisterClient after the message loop.
                var RegistryMessageReceiver = namedPipeClient.RegisterMessageReceiver( _registryMessageHandler );
                var UefiMessageReceiver = namedPipeClient.RegisterMessageReceiver( _uefiMessageHandler );
                var PrivateWmiMessageReceiver = namedPipeClient.RegisterMessageReceiver( _privateWmiMessageHandler );
                var TpmMessageReceiver = namedPipeClient.RegisterMessageReceiver( _tpmMessageHandler );
                var TaskSchedulerMessageReceiver = namedPipeClient.RegisterMessageReceiver( _taskSchedulerMessageHandler );
                var PublicWmiMessageReceiver = namedPipeClient.RegisterMessageReceiver( _publicWmiMessageHandler );
                var ModuleApiMessageReceiver = namedPipeClient.RegisterMessageReceiver( _moduleApiMessageHandler );
                var LogCollectionMessageReceiver = namedPipeClient.RegisterMessageReceiver( _logCollectionMessageHandler );
                
                // Blocks this task until the client stops waiting; stoppingToken, cancelled by the
                // host's StopAsync, is passed in.
                namedPipeClient.WaitForIncomingMessages( stoppingToken );
                _hostLogger.Information( "Finished receiving messages" );

                // Unregisters in the same order as registration. An exception here also faults the
                // task and leads to exit code 1.
                _registryMessageHandler.UnRegisterClient( RegistryMessageReceiver );
                _uefiMessageHandler.UnRegisterClient( UefiMessageReceiver );
                _privateWmiMessageHandler.UnRegisterClient( PrivateWmiMessageReceiver );
                _tpmMessageHandler.UnRegisterClient( TpmMessageReceiver );
                _taskSchedulerMessageHandler.UnRegisterClient( TaskSchedulerMessageReceiver );
                _publicWmiMessageHandler.UnRegisterClient( PublicWmiMessageReceiver );
                _moduleApiMessageHandler.UnRegisterClient( ModuleApiMessageReceiver );
                _logCollectionMessageHandler.UnRegisterClient( LogCollectionMessageReceiver );
            }).ContinueWith( t =>
            {
                // Runs however the pipe task ended. t.Exception is an AggregateException wrapping
                // the original error.
                if ( t.IsFaulted )
                {
                    _hostLogger.Error( t.Exception, "Named pipe connection failed" );
                }

                _hostLogger.Information( "Finished receiving messages" );
                // Exit code 1 covers any failure in connecting, validating, messaging or
                // unregistering; 0 means the message loop returned normally.
                Environment.Exit( t.IsFaulted ? 1 : 0 );
            } );            

            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Reads the server PID from the connected pipe handle and resolves it to the executable's
        /// full path. That file must then pass three checks in order: a valid digital signature,
        /// signing by the expected organization, and a signing public key that matches one of
        /// CertificateHelper's certificates. A failure at any step is raised through
        /// ExceptionHelper.
        /// </summary>
        private void ValidateNamedPipeClient(NamedPipeClient namedPipeClient )
        {
            if ( !NativeMethods.GetNamedPipeServerProcessId( namedPipeClient.Handle.DangerousGetHandle(), out var serverPid ) )
            {
                ExceptionHelper.ThrowInvalidOperationException("Unable to get server process id from pipe server.");
            }

            // check that the server PID has a valid HP signature
            const int MAX_UTF16_CHAR = 2000;
            // size holds the buffer length in characters on the way in and the written length on
            // the way out. 2000 matches the StringBuilder capacity, so a longer path makes the
            // query fail.
            uint size = MAX_UTF16_CHAR;
            StringBuilder path = new StringBuilder(MAX_UTF16_CHAR);
            // QueryLimitedInformation is the access right QueryFullProcessImageName needs. If
            // OpenProcess fails, the query on the returned handle fails too and pathQueried is
            // false.
            var processHandle = NativeMethods.OpenProcess( NativeMethods.ProcessAccessFlags.QueryLimitedInformation, false, (int)serverPid );
            var pathQueried = NativeMethods.QueryFullProcessImageName( processHandle, 0, path, ref size );
            // Closed before the result is checked, so the handle is released on the failure path
            // as well.
            NativeMethods.CloseHandle( processHandle );
            if ( !pathQueried )
            {
                ExceptionHelper.ThrowFileNotFoundException($"Unable to get path of process with the following Process ID: {serverPid}");
            }

            _hostLogger.Verbose($"Verifying digital signature for server process: {path}");
            // The three boolean flags are passed positionally as they stand.
            var (digitalSignatureResult, hresultSignatureResult) = _digitalSignatureService.VerifyPeBinaryDigitalSignature( path.ToString(), false, true, false );
            if ( digitalSignatureResult != VerifyPeBinaryDigitalSignatureResult.Success )
            {
                // hresultSignatureResult is nullable: a value of 255 prints as "0x000000FF", and
                // null prints "unknown".
                string hresult = hresultSignatureResult != null ? $"0x{hresultSignatureResult:X8}" : "unknown";
                ExceptionHelper.ThrowFileNotFoundException( $"Server process {path} does not have a valid digital signature (result: {digitalSignatureResult}; HRESULT: {hresult})" );
            }

            _hostLogger.Information($"Server process {path} has a valid digital signature");

            // check to make sure that the process is signed by a process that has an HP Inc. Organization (in addition to
            // checking that the process has a valid digital signature issued by a Certificate Authority; see above).
            _hostLogger.Verbose($"Verifying that server process: {path} is signed by an HP Inc. organization");
            // This check looks only at the signer's organization; the key check below ties the
            // signer to specific certificates.
            if ( _digitalSignatureService.VerifyPeBinaryIsSignedByHpIncOrganization( path.ToString() ) != VerifyPeBinaryIsSignedByHpIncOrganizationResult.Success )
            {
                ExceptionHelper.ThrowFileNotFoundException( $"{path} server process does not have HP signed binaries." );
            }

            _hostLogger.Information($"Server process {path} has HP Inc. signed binaries");

            // check to make sure that the digital signature public key matches an HP-issued certificate.
            var certificates = CertificateHelper.GetCertificates();

            _hostLogger.Verbose($"Verifying that server process {path} has a digital signature public key matching embedded HP public key");
            // Compares the signing public key with the CertificateHelper certificates, the same
            // list ModuleLoadingService gives its assembly loader. The returned thumbprint
            // identifies the match and is logged below.
            var (verifyPeBinaryPublicKeyResult, thumbprint) = _digitalSignatureService.VerifyPeBinaryPublicKey( path.ToString(), certificates );
            if ( verifyPeBinaryPublicKeyResult != VerifyPeBinaryPublicKeyResult.Success )
            {
                ExceptionHelper.ThrowFileNotFoundException($"{path} server process does not have a valid digital signature public key.");
            }

            // Uses a structured-log template, unlike the interpolated messages above, so path and
            // thumbprint are logged as named properties.
            _hostLogger.Information( "Server process {processPath} has a digital signature public key matching thumbprint {Thumbprint}", path, thumbprint );
        }

        /// <summary>
        /// Base StopAsync cancels stoppingToken, which WaitForIncomingMessages receives; after the
        /// loop returns, the continuation exits the process.
        /// </summary>
        public override Task StopAsync(System.Threading.CancellationToken cancellationToken)
        {
            _hostLogger.Information("Named Pipe Service Stopping");
            return base.StopAsync(cancellationToken);
        }
    }
}

/*
 * Sends a private WMI command, described by an IWmiDataIn, to the system interface layer and
 * returns the raw byte data from the reply. The generic overload only constructs a default
 * instance of T and delegates to the instance overload. That overload checks for null input,
 * copies the command, command type, WMI method and the result of GetDataWithSignMod into a request
 * with a new GUID, sends it, and checks the reply. A reply counts as failed if it carries an
 * ExceptionBody or a non-zero ReturnCode, and each case goes to HostServiceExceptionHelper with
 * WmiServiceException.
 */
using System;
using System.Threading.Tasks;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.SecurityDashboard.SystemInterfaces;
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi.HP;
using IXVEVO.SecurityDashboard.Host.Messaging.Wmi.HP;
using IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;

namespace IXVEVO.SecurityDashboard.Host.Services.Wmi.HP
{
    /// <summary>
    /// <see cref="IPrivateWmiService"/> private concrete implementation
    /// </summary>
    public sealed class PrivateWmiService : IPrivateWmiService
    {
        private readonly IHostLogger _hostLogger;
        private readonly IGuidFactory _guidFactory;
        private readonly ISystemInterfaceManager _systemInterfaceManager;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hostLogger"><see cref="IHostLogger"/></param>
        /// <param name="guidFactory"><see cref="IGuidFactory"/></param>
        /// <param name="systemInterfaceManager"><see cref="ISystemInterfaceManager"/></param>
        public PrivateWmiService(IHostLogger hostLogger, IGuidFactory guidFactory, ISystemInterfaceManager systemInterfaceManager)
        {
            _hostLogger = hostLogger;
            _guidFactory = guidFactory;
            _systemInterfaceManager = systemInterfaceManager;
        }

        /// <inheritdoc />
        public async Task<byte[]> ExecutePrivateWmiAsync<T>() where T : IWmiDataIn, new()
        {
            // T needs a parameterless constructor, so this overload fits commands whose inputs are
            // fully set by that constructor.
            T wmiData = new T();
            return await ExecutePrivateWmiAsync(wmiData).ConfigureAwait(true);
        }

        /// <inheritdoc />
        public async Task<byte[]> ExecutePrivateWmiAsync(IWmiDataIn dataIn)
        {
            // Null input is rejected before a GUID is requested or anything is sent.
            if (dataIn is null)
            {
                throw new ArgumentNullException(nameof(dataIn));
            }

            // The data sent is the result of GetDataWithSignMod, not a raw buffer, so anything
            // that method adds is part of the request.
            PrivateWmiRequest request = new PrivateWmiRequest(_guidFactory.CreateGuid())
            {
                Body =
                {
                    Command = dataIn.Command,
                    CommandType = dataIn.CommandType,
                    WmiMethod = dataIn.WmiMethod,
                    Data = dataIn.GetDataWithSignMod()
                }
            };

            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            _hostLogger.Debug("-- Request - CommandType: {CommandType}", request.Body.CommandType);

            //Send the WMI command and receive the out Data
            var response = await _systemInterfaceManager.SendMessageAsync<PrivateWmiRequest, PrivateWmiResponse>(request).ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);
            // Logs the request's CommandType next to the reply's return code, so one line ties
            // each code to its command.
            _hostLogger.Debug("-- Response - CommandType: {CommandType} - ReturnCode: {ReturnCode}", request.Body.CommandType, response.Body.ReturnCode);

            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<Sdk.Services.Wmi.WmiServiceException>("Failed to perform task ExecutePrivateWmi", response.Body.ExceptionBody, response.Body.ReturnCode);
            }

            // This check is separate from the exception body check, so a reply with no exception
            // body but a non-zero code still fails. The helper receives a built ExceptionBody
            // whose message carries the code, for example code 5 gives "Unexpected Return Code:
            // 5".
            if (response.Body.ReturnCode != 0)
            {
                _hostLogger.Debug("{@Response} contained exception {@ExceptionBody} and code {@Code}", response.GetType(), response.Body.ExceptionBody, response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<Sdk.Services.Wmi.WmiServiceException>("Failed to perform task ExecutePrivateWmi",
                    new Host.Messaging.ExceptionBody
                    {
                        ExceptionType = "Exception",
                        ExceptionMessage = $"Unexpected Return Code: {response.Body.ReturnCode}"
                    }, response.Body.ReturnCode);
            }

            // Returns the response data unchanged, leaving the caller to interpret the bytes.
            return response.Body.Data;
        }
    }
}

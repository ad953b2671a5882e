/*
 * Forwards TPM operations from the host to a separate system interface: each operation builds a
 * typed request, sends it through the system interface manager, and turns the reply into a return
 * value or an exception. Every asynchronous method follows the same path. It stamps a new request
 * with an id from the GUID factory, fills the body, logs the type and metadata, awaits the reply,
 * and raises a TpmServiceException through the helper when the reply carries an exception body.
 * The three injected collaborators are shared by all calls and never reassigned after
 * construction. Only hashing is done in-process with Tpm2Lib instead of by message.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Host.Messaging.Tpm;
using IXVEVO.SecurityDashboard.Sdk.Services.Tpm;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;
using System;
using System.Threading.Tasks;
using TpmInterface = Tpm2Lib;

namespace IXVEVO.SecurityDashboard.Host.Services.Tpm
{
    /// <summary>
    /// Represents a Tpm service host side
    /// </summary>
    public sealed class TpmService : ITpmService
    {
        /// <summary>
        /// Used only for Debug entries around each send and receive, and when a reply reports
        /// failure.
        /// </summary>
        private readonly IHostLogger _hostLogger;
        /// <summary>
        /// Supplies the id handed to every request constructor, one new id per call.
        /// </summary>
        private readonly IGuidFactory _guidFactory;
        /// <summary>
        /// Carries every operation except hashing; SendMessageAsync is generic over the request and
        /// response type pair, so each method names its own pair.
        /// </summary>
        private readonly ISystemInterfaceManager _systemInterfaceManager;

        /// <summary>
        /// Ctor
        /// </summary>
        public TpmService(IHostLogger hostLogger, IGuidFactory guidFactory, ISystemInterfaceManager systemInterfaceManager)
        {
            _hostLogger = hostLogger;
            _guidFactory = guidFactory;
            _systemInterfaceManager = systemInterfaceManager;
        }
        /// <inheritdoc cref="ITpmService"/>
        public async Task<KeyPair> GenerateKeyPairAsync(HandleIndex handleIndex, byte[] keyAuth)
        {
            // The nested object initializer sets members on the Body instance the request already
            // holds rather than assigning a new one, so the request constructor must create Body.
            var request = new GenerateKeyPairRequest(_guidFactory.CreateGuid())
            {
                Body =
                {
                    Index = handleIndex,
                    KeyAuth = keyAuth
                }
            };

            // Only the runtime type and metadata are logged, not the body, so the auth value
            // passed in is not written by this call.
            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            // ConfigureAwait(false) lets the rest of the method resume on any thread; nothing
            // after the await depends on the caller's context.
            var response =
                await _systemInterfaceManager.SendMessageAsync<GenerateKeyPairRequest, GenerateKeyPairResponse>(request).ConfigureAwait(false);
            // The reply is logged before the failure check, so a failed reply appears twice in the
            // log: once here and once with its exception body.
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            // A non-null exception body is the only failure signal checked; a reply with a null
            // exception body is treated as success whatever its return code.
            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug(
                    "{@Response} contained exception {@ExceptionBody} and code {@Code}",
                    response.GetType(),
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
                // The helper receives the remote exception details and return code to build the
                // TpmServiceException; if it returned instead of throwing, the method would go on
                // to build a key pair from the reply.
                HostServiceExceptionHelper.ThrowHostServiceException<TpmServiceException>(
                    $"Failed to perform task GenerateKeyPair",
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
            }

            // Maps the reply's four key fields one to one onto KeyPair with no checks on their
            // presence or length.
            return new KeyPair
            {
                PublicKey = response.Body.PublicKey,
                PrivateKey = response.Body.PrivateKey,
                PublicModulus = response.Body.PublicModulus,
                PublicExponent = response.Body.PublicExponent
            };
        }

        /// <inheritdoc cref="ITpmService"/>
        public async Task ClearAllKeysAsync(HandleIndex handleIndex)
        {
            // Only the handle index goes in the body; clearing sends no auth value.
            var request = new ClearAllKeysRequest(_guidFactory.CreateGuid())
            {
                Body =
                {
                    Index = handleIndex,
                }
            };

            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            // There is no try/catch around the send, so an exception from the send itself
            // propagates unchanged rather than as a TpmServiceException; the same holds for every
            // asynchronous method here.
            var response = await _systemInterfaceManager.SendMessageAsync<ClearAllKeysRequest, ClearAllKeysResponse>(request).ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            // Same failure rule as key generation; on success nothing is returned.
            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug(
                    "{@Response} contained exception {@ExceptionBody} and code {@Code}",
                    response.GetType(),
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<TpmServiceException>(
                    $"Failed to perform task ClearAllKeys",
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
            }
        }

        /// <inheritdoc cref="ITpmService"/>
        public async Task<byte[]> SignWithKeyAsync(HandleIndex handleIndex, byte[] keyAuth, byte[] publicKeyBytes, byte[] privateKeyBytes, byte[] dataBlob)
        {
            // This class keeps no key state between calls, so the caller must pass the key parts
            // and the auth value again for every signature.
            var request = new SignWithKeyRequest(_guidFactory.CreateGuid())
            {
                Body =
                {
                    Index = handleIndex,
                    KeyAuth = keyAuth,
                    PublicKey = publicKeyBytes,
                    PrivateKey = privateKeyBytes,
                    DataBlob = dataBlob
                }
            };

            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            var response =
                await _systemInterfaceManager.SendMessageAsync<SignWithKeyRequest, SignWithKeyResponse>(request).ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug(
                    "{@Response} contained exception {@ExceptionBody} and code {@Code}",
                    response.GetType(),
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<TpmServiceException>(
                    $"Failed to perform task GeneratSignWithKeyeKeyPair",
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
            }
            // Returns the signed blob exactly as the reply carries it.
            return response.Body.SignedDataBlob;
        }

        /// <inheritdoc cref="ITpmService"/>
        public async Task ExtendPcrAsync(PcrIndex pcrIndex)
        {
            // Only the PCR index is sent and no measurement data is passed from here, so what is
            // extended into the register is decided on the receiving side.
            var request = new ExtendPcrRequest(_guidFactory.CreateGuid())
            {
                Body =
                {
                    Index = pcrIndex,
                }
            };

            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            var response = await _systemInterfaceManager.SendMessageAsync<ExtendPcrRequest, ExtendPcrResponse>(request).ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug(
                    "{@Response} contained exception {@ExceptionBody} and code {@Code}",
                    response.GetType(),
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<TpmServiceException>(
                    $"Failed to perform task ExtendPcr",
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
            }
        }

        /// <inheritdoc cref="ITpmService"/>
        public async Task SaveToNvAsync(NvIndex nvIndex, byte[] keyAuth, byte[] data)
        {
            // Index, auth value and data travel together in one request; the index selects the NV
            // area on the receiving side.
            var request = new SaveToNvRequest(_guidFactory.CreateGuid())
            {
                Body =
                {
                    Index = nvIndex,
                    KeyAuth = keyAuth,
                    Data = data
                }
            };

            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            var response = await _systemInterfaceManager.SendMessageAsync<SaveToNvRequest, SaveToNvResponse>(request).ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug(
                    "{@Response} contained exception {@ExceptionBody} and code {@Code}",
                    response.GetType(),
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<TpmServiceException>(
                    $"Failed to perform task SaveToNv",
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
            }
        }

        /// <inheritdoc cref="ITpmService"/>
        public async Task<byte[]> ReadFromNvAsync(NvIndex nvIndex)
        {
            // Reading sends only the index, with no auth value, unlike saving.
            var request = new ReadFromNvRequest(_guidFactory.CreateGuid())
            {
                Body =
                {
                    Index = nvIndex
                }
            };

            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            var response =
               await _systemInterfaceManager.SendMessageAsync<ReadFromNvRequest, ReadFromNvResponse>(request).ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug(
                    "{@Response} contained exception {@ExceptionBody} and code {@Code}",
                    response.GetType(),
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<TpmServiceException>(
                    $"Failed to perform task ReadFromNv",
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
            }
            // The data field of the reply is returned as is, with no length or null check.
            return response.Body.Data;
        }

        /// <inheritdoc cref="ITpmService"/>
        public async Task DeleteFromNvAsync(NvIndex nvIndex)
        {
            // Deletion identifies the NV area by index alone.
            var request = new DeleteFromNvRequest(_guidFactory.CreateGuid())
            {
                Body =
                {
                    Index = nvIndex,
                }
            };

            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            var response = await _systemInterfaceManager.SendMessageAsync<DeleteFromNvRequest, DeleteFromNvResponse>(request).ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug(
                    "{@Response} contained exception {@ExceptionBody} and code {@Code}",
                    response.GetType(),
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<TpmServiceException>(
                    $"Failed to perform task DeleteFromNv",
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
            }
        }

        /// <inheritdoc cref="ITpmService"/>
        public async Task<byte[]> GetPublicKeyModAsync(byte[] publicKeyBytes)
        {
            // The modulus is taken from the public key bytes on the receiving side; nothing is
            // parsed here.
            var request = new GetPublicKeyModRequest(_guidFactory.CreateGuid())
            {
                Body =
                {
                    PublicKey = publicKeyBytes
                }
            };

            _hostLogger.Debug("Sending {@Request} with {@Metadata}", request.GetType(), request.Metadata);
            var response =
                await _systemInterfaceManager.SendMessageAsync<GetPublicKeyModRequest, GetPublicKeyModResponse>(request).ConfigureAwait(false);
            _hostLogger.Debug("Received {@Response} with {@Metadata}", response.GetType(), response.Metadata);

            if (response.Body.ExceptionBody != null)
            {
                _hostLogger.Debug(
                    "{@Response} contained exception {@ExceptionBody} and code {@Code}",
                    response.GetType(),
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
                HostServiceExceptionHelper.ThrowHostServiceException<TpmServiceException>(
                    $"Failed to perform task GetPublicKeyMod",
                    response.Body.ExceptionBody,
                    response.Body.ReturnCode);
            }
            // Returns the modulus field of the reply as is.
            return response.Body.PublicModulus;
        }

        /// <inheritdoc cref="ITpmService"/>
        public byte[] GenerateHash(byte[] data)
        {
            // Runs locally with no message round trip, so the method is synchronous and creates no
            // request id.
            try
            {
                // Hashes the data with SHA-256 through the Tpm2Lib helper; whatever the input
                // length, a SHA-256 digest is 32 bytes.
                return TpmInterface.TpmHash.FromData(TpmInterface.TpmAlgId.Sha256, data);
            }
            catch (Exception ex)
            {
                // Any exception from hashing is reshaped into the same exception body used by
                // remote replies, with its type name and message, so callers handle local and
                // remote failures alike; no reply exists here, so uint.MaxValue fills the return
                // code.
                HostServiceExceptionHelper.ThrowHostServiceException<TpmServiceException>(
                    $"Failed to perform task GenerateHash",
                    new ExceptionBody()
                    {
                        ExceptionType = ex.GetType().ToString(),
                        ExceptionMessage = ex.Message
                    },
                    uint.MaxValue);
            }
            // Reached only if the helper returns without throwing; the caller then gets an empty
            // array rather than null.
            return Array.Empty<byte>();
        }
    }
}

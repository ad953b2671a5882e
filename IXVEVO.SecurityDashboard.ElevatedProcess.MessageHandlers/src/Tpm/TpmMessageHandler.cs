/*
 * Turns TPM-related request messages into calls on an injected ITpm facility and wraps each
 * outcome in a matching response message. Every handler has the same shape: log the request type,
 * build a response keyed to the request's correlation id, check required body fields, call the
 * TPM, copy any results into the response body, then log and return the response. Exceptions
 * raised inside each try block are not rethrown. A TpmException is reported as an ExceptionBody
 * plus the TPM's raw response code, and any other exception as an ExceptionBody alone. The two
 * injected dependencies are set once and shared by every handler.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Logging;
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Host.Messaging.Tpm;
using IXVEVO.SecurityDashboard.SystemInterfaces.Tpm;
using IXVEVO.SecurityDashboard.Utilities.Common;
using System;
using Tpm2Lib;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers.Tpm
{
	/// <summary>
	/// Processes all messages that are related to TPM.
	/// </summary>
	public sealed class TpmMessageHandler : ITpmMessageHandler
	{
		/// <summary>
		/// Used only at Debug level, to log entry, failure and exit of each handler.
		/// </summary>
		private readonly IHostLogger _hostLogger;
		/// <summary>
		/// Every handler sends its work to this facility; the handlers only validate inputs and
		/// shape the result.
		/// </summary>
		private readonly ITpm _tpm;

		/// <summary>
		/// Initializes a new instance of the <see cref="TpmMessageHandler"/> class.
		/// </summary>
		/// <param name="hostLogger">The logging facility.</param>
		/// <param name="tpm">The instance of a TPM facility to use.</param>
		public TpmMessageHandler(IHostLogger hostLogger, ITpm tpm)
		{
			// Arguments are stored without null checks, so a null logger throws at the first Debug
			// call, which runs outside any try block and reaches the caller.
			_hostLogger = hostLogger;
			_tpm = tpm;
		}

		/// <inheritdoc />
		public GenerateKeyPairResponse HandleGenerateKeyPair(GenerateKeyPairRequest request)
		{
			// This runs before the try block, so a failure here, such as a null request, reaches
			// the caller instead of being turned into an error response.
			_hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(),
				request.CorrelationId);

			// The response is created before the try block so both catch clauses can fill it. It
			// carries the request's metadata correlation id so the caller can pair the reply with
			// its request.
			var response = new GenerateKeyPairResponse(request.Metadata.CorrelationId);
			try
			{
				// If this check throws, the general catch below reports it with an ExceptionBody
				// and no ReturnCode, and the TPM is never called.
				var keyAuth = request.Body.KeyAuth.NotNull(nameof(request.Body.KeyAuth));

				// The index is converted with ToUInt before the call. A conversion failure also
				// lands in the general catch.
				var keyPair = _tpm.GenerateKeyPair(request.Body.Index.ToUInt(), keyAuth);

				// These four fields are set only on success. After a failure they keep whatever
				// values the response constructor gave them.
				response.Body.PublicKey = keyPair.PublicKey;
				response.Body.PrivateKey = keyPair.PrivateKey;
				response.Body.PublicModulus = keyPair.PublicModulus;
				response.Body.PublicExponent = keyPair.PublicExponent;
			}
			catch (TpmException ex)
			{
				// This clause must come before catch (Exception), or the C# compiler rejects the
				// more specific clause as unreachable.
				_hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

				response.Body.ExceptionBody = new ExceptionBody
				{
					ExceptionType = ex.GetType().Name,
					ExceptionMessage = ex.Message
				};

				// The cast exposes the TPM's raw response code, so callers can tell device errors
				// apart from other failures.
				response.Body.ReturnCode = (uint)ex.RawResponse;
			}
			catch (Exception ex)
			{
				// For non-TPM failures, ReturnCode is left at the response's default value.
				_hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

				response.Body.ExceptionBody = new ExceptionBody
				{
					ExceptionType = ex.GetType().Name,
					ExceptionMessage = ex.Message
				};
			}

			// Only the response type is logged, not the object, so body contents such as key
			// material are not written by this call.
			_hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(),
				response.CorrelationId);
			return response;
		}

		/// <inheritdoc />
		public SignWithKeyResponse HandleSignWithKey(SignWithKeyRequest request)
		{
			_hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(),
				request.CorrelationId);

			var response = new SignWithKeyResponse(request.Metadata.CorrelationId);
			try
			{
				// All four inputs are checked before the TPM call, so one missing field means the
				// TPM is not touched at all.
				var keyAuth = request.Body.KeyAuth.NotNull(nameof(request.Body.KeyAuth));
				var publicKey = request.Body.PublicKey.NotNull(nameof(request.Body.PublicKey));
				var privateKey = request.Body.PrivateKey.NotNull(nameof(request.Body.PrivateKey));
				var dataBlob = request.Body.DataBlob.NotNull(nameof(request.Body.DataBlob));

				var signedDataBlob = _tpm.SignWithKey(
							request.Body.Index.ToUInt(),
							keyAuth,
							publicKey,
							privateKey,
							dataBlob);

				// This is the only result copied back. On failure, SignedDataBlob keeps its
				// default value.
				response.Body.SignedDataBlob = signedDataBlob;
			}
			catch (TpmException ex)
			{
				_hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

				response.Body.ExceptionBody = new ExceptionBody
				{
					ExceptionType = ex.GetType().Name,
					ExceptionMessage = ex.Message
				};

				// The raw TPM code is reported in the same way as in the other handlers.
				response.Body.ReturnCode = (uint)ex.RawResponse;
			}
			catch (Exception ex)
			{
				_hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

				response.Body.ExceptionBody = new ExceptionBody
				{
					ExceptionType = ex.GetType().Name,
					ExceptionMessage = ex.Message
				};
			}

			_hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}",
				response.GetType(), response.CorrelationId);
			return response;
		}

		/// <inheritdoc />
		public ClearAllKeysResponse HandleClearAllKeys(ClearAllKeysRequest request)
		{
			_hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(),
				request.CorrelationId);

			var response = new ClearAllKeysResponse(request.Metadata.CorrelationId);
			try
			{
				// Only the index is sent, with no authorization value and no other field of the
				// body.
				_tpm.ClearAllKeys(request.Body.Index.ToUInt());
			}
			catch (TpmException ex)
			{
				_hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

				response.Body.ExceptionBody = new ExceptionBody
				{
					ExceptionType = ex.GetType().Name,
					ExceptionMessage = ex.Message
				};

				response.Body.ReturnCode = (uint)ex.RawResponse;
			}
			catch (Exception ex)
			{
				_hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

				response.Body.ExceptionBody = new ExceptionBody
				{
					ExceptionType = ex.GetType().Name,
					ExceptionMessage = ex.Message
				};
			}

			_hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(),
				response.CorrelationId);
			return response;
		}

		/// <inheritdoc />
		public GetPublicKeyModResponse HandleGetPublicKeyMod(GetPublicKeyModRequest request)
		{
			_hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(),
				request.CorrelationId);

			var response = new GetPublicKeyModResponse(request.Metadata.CorrelationId);
			try
			{
				// Unlike the other handlers, PublicKey is not passed through NotNull, so a null
				// value reaches GetPublicKeyMod unchanged.
				response.Body.PublicModulus = _tpm.GetPublicKeyMod(request.Body.PublicKey);
			}
			catch (TpmException ex)
			{
				_hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

				response.Body.ExceptionBody = new ExceptionBody
				{
					ExceptionType = ex.GetType().Name,
					ExceptionMessage = ex.Message
				};

				// The TPM code is reported as in the other handlers; PublicModulus stays at its
				// default on any failure.
				response.Body.ReturnCode = (uint)ex.RawResponse;
			}
			catch (Exception ex)
			{
				_hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

				response.Body.ExceptionBody = new ExceptionBody
				{
					ExceptionType = ex.GetType().Name,
					ExceptionMessage = ex.Message
				};
			}

			_hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(),
				response.CorrelationId);
			return response;
		}

		/// <inheritdoc/>
		public ExtendPcrResponse HandleExtendPcr(ExtendPcrRequest request)
		{
			_hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(),
				request.CorrelationId);

			var response = new ExtendPcrResponse(request.Metadata.CorrelationId);
			try
			{
				// Only the index is passed; nothing else from the request body reaches the TPM
				// here.
				_tpm.ExtendPcr(request.Body.Index.ToUInt());
			}
			catch (TpmException ex)
			{
				_hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

				response.Body.ExceptionBody = new ExceptionBody
				{
					ExceptionType = ex.GetType().Name,
					ExceptionMessage = ex.Message
				};

				response.Body.ReturnCode = (uint)ex.RawResponse;
			}
			catch (Exception ex)
			{
				_hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

				response.Body.ExceptionBody = new ExceptionBody
				{
					ExceptionType = ex.GetType().Name,
					ExceptionMessage = ex.Message
				};
			}

			_hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(),
				response.CorrelationId);
			return response;
		}

		/// <inheritdoc />
		public SaveToNvResponse HandleSaveToNv(SaveToNvRequest request)
		{
			_hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(),
				request.CorrelationId);

			var response = new SaveToNvResponse(request.Metadata.CorrelationId);
			try
			{
				// Both the authorization value and the data are checked before the write, so a
				// missing value means no write is attempted.
				var keyAuth = request.Body.KeyAuth.NotNull(nameof(request.Body.KeyAuth));
				var data = request.Body.Data.NotNull(nameof(request.Body.Data));

				_tpm.SaveToNv(
						request.Body.Index.ToUInt(),
						keyAuth,
						data);
			}
			catch (TpmException ex)
			{
				_hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

				response.Body.ExceptionBody = new ExceptionBody
				{
					ExceptionType = ex.GetType().Name,
					ExceptionMessage = ex.Message
				};

				// A TPM failure during the write is reported with its raw code.
				response.Body.ReturnCode = (uint)ex.RawResponse;
			}
			catch (Exception ex)
			{
				_hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

				response.Body.ExceptionBody = new ExceptionBody
				{
					ExceptionType = ex.GetType().Name,
					ExceptionMessage = ex.Message
				};
			}

			_hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(),
				response.CorrelationId);
			return response;
		}

		/// <inheritdoc />
		public ReadFromNvResponse HandleReadFromNv(ReadFromNvRequest request)
		{
			_hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(),
				request.CorrelationId);

			var response = new ReadFromNvResponse(request.Metadata.CorrelationId);
			try
			{
				var data = _tpm.ReadFromNv(
						request.Body.Index.ToUInt());

				// The data is copied only when the read succeeds.
				response.Body.Data = data;
			}
			catch (TpmException ex)
			{
				_hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

				response.Body.ExceptionBody = new ExceptionBody
				{
					ExceptionType = ex.GetType().Name,
					ExceptionMessage = ex.Message
				};

				response.Body.ReturnCode = (uint)ex.RawResponse;
			}
			catch (Exception ex)
			{
				_hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

				response.Body.ExceptionBody = new ExceptionBody
				{
					ExceptionType = ex.GetType().Name,
					ExceptionMessage = ex.Message
				};
				// Only this handler sets a ReturnCode for non-TPM failures, using uint.MaxValue.
				// The other handlers leave it at its default in this case.
				response.Body.ReturnCode = uint.MaxValue;
			}


			_hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(),
				response.CorrelationId);
			return response;
		}

		/// <inheritdoc />
		public DeleteFromNvResponse HandleDeleteFromNv(DeleteFromNvRequest request)
		{
			_hostLogger.Debug("Handling {@Request} - CorrelationId: {CorrelationId}", request.GetType(),
				request.CorrelationId);

			var response = new DeleteFromNvResponse(request.Metadata.CorrelationId);
			try
			{
				// Deletion is keyed only by the converted index.
				_tpm.DeleteFromNv(request.Body.Index.ToUInt());
			}
			catch (TpmException ex)
			{
				_hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

				response.Body.ExceptionBody = new ExceptionBody
				{
					ExceptionType = ex.GetType().Name,
					ExceptionMessage = ex.Message
				};

				// The raw TPM code is reported as in the other handlers.
				response.Body.ReturnCode = (uint)ex.RawResponse;
			}
			catch (Exception ex)
			{
				_hostLogger.Debug(ex, "Error Handling {@Request}", request.GetType());

				response.Body.ExceptionBody = new ExceptionBody
				{
					ExceptionType = ex.GetType().Name,
					ExceptionMessage = ex.Message
				};
			}

			_hostLogger.Debug("Returning {@Response} - CorrelationId: {CorrelationId}", response.GetType(),
				response.CorrelationId);
			// The response is returned whether the delete succeeded or not. Callers should inspect
			// ExceptionBody and ReturnCode to tell the two apart.
			return response;
		}
	}
}

// Stand-in for Tpm2Lib's TpmException (the TPM library is not served): the error a TPM command fails with,
// carrying the TPM response code. Only the response codes that the TPM stand-in returns are listed.
using System;

namespace Tpm2Lib
{
    /// <summary>
    /// TPM 2.0 response codes.
    /// </summary>
    public enum TpmRc : uint
    {
        /// <summary>TPM_RC_SUCCESS.</summary>
        Success = 0,

        /// <summary>TPM_RC_HANDLE: the handle does not reference a loaded object or defined NV index.</summary>
        Handle = 0x18B,

        /// <summary>TPM_RC_AUTH_FAIL (on the first session): the auth value is wrong.</summary>
        AuthFail = 0x98E,

        /// <summary>TPM_RC_INTEGRITY (on the first parameter): the private blob fails its integrity check.</summary>
        Integrity = 0x9A2
    }

    /// <summary>
    /// A TPM command failed; <see cref="RawResponse"/> holds the TPM's response code.
    /// </summary>
    public class TpmException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TpmException"/> class.
        /// </summary>
        /// <param name="rawResponse">The TPM response code.</param>
        /// <param name="message">What failed.</param>
        public TpmException(TpmRc rawResponse, string message)
            : base($"{message} (TPM_RC 0x{(uint)rawResponse:X})")
        {
            RawResponse = rawResponse;
        }

        /// <summary>
        /// The TPM response code.
        /// </summary>
        public TpmRc RawResponse { get; }
    }
}

/*
 * Reply returning the generated key material as four byte arrays: public key, private key, public
 * modulus and public exponent.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    public sealed class GenerateKeyPairResponse : CorrelatedMessageBase<GenerateKeyPairResponseBody>
    {
        public static readonly Guid TypeId = new Guid("3F6B3920-01B7-471D-8A11-04A05EFDD96F");
        public GenerateKeyPairResponse() : base(default, default) { }
        public GenerateKeyPairResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GenerateKeyPairResponseBody : BaseResponseBody
    {
        /// <summary>
        /// All four arrays start null, so a reply can leave them unset and report a failure through
        /// ReturnCode or ExceptionBody instead.
        /// </summary>
        public byte[] PublicKey { get; set; }
        public byte[] PrivateKey { get; set; }
        public byte[] PublicModulus { get; set; }
        public byte[] PublicExponent { get; set; }
    }
}

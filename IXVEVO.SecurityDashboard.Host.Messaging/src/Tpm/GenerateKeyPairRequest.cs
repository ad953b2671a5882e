/*
 * Request message asking for a key pair under a HandleIndex, with KeyAuth bytes sent alongside.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    public sealed class GenerateKeyPairRequest : CorrelatedMessageBase<GenerateKeyPairRequestBody>
    {
        public static readonly Guid TypeId = new Guid("1E5BFFAF-88B2-457C-A23C-9FCFF604D2BC");
        public GenerateKeyPairRequest() : base(default, default) { }
        public GenerateKeyPairRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GenerateKeyPairRequestBody
    {
        public HandleIndex Index { get; set; }
        /// <summary>
        /// Null by default; the body holds the raw bytes exactly as the sender assigns them.
        /// </summary>
        public byte[] KeyAuth { get; set; }
    }
}

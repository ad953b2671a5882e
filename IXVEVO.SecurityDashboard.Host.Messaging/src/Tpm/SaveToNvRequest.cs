/*
 * Request message that writes Data to the NV location named by Index, sending KeyAuth bytes with
 * it.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    public sealed class SaveToNvRequest : CorrelatedMessageBase<SaveToNvRequestBody>
    {
        public static readonly Guid TypeId = new Guid("C0E668DD-23D1-4FE1-A7CE-A40057E1C8B2");
        public SaveToNvRequest() : base(default, default) { }
        public SaveToNvRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class SaveToNvRequestBody
    {
        public NvIndex Index { get; set; }
        /// <summary>
        /// Both byte arrays start null and are sent as the caller assigns them.
        /// </summary>
        public byte[] KeyAuth { get; set; }
        public byte[] Data { get; set; }
    }
}

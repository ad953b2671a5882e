/*
 * Request message naming one NvIndex to read from; the body has no length or offset field.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    public sealed class ReadFromNvRequest : CorrelatedMessageBase<ReadFromNvRequestBody>
    {
        public static readonly Guid TypeId = new Guid("04E8A312-36A6-403E-98A8-E0862B5A9B65");
        public ReadFromNvRequest() : base(default, default) { }
        /// <summary>
        /// Sets TypeId with the caller's correlation id; the parameterless form leaves both as
        /// Guid.Empty.
        /// </summary>
        public ReadFromNvRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class ReadFromNvRequestBody
    {
        public NvIndex Index { get; set; }
    }
}

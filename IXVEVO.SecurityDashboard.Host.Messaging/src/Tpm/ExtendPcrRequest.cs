/*
 * Request message carrying only a PcrIndex; the body holds no data to extend with, just the index.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    public sealed class ExtendPcrRequest : CorrelatedMessageBase<ExtendPcrRequestBody>
    {
        public static readonly Guid TypeId = new Guid("FE346BAF-C1C1-4A7C-A504-B7513C33A7CB");
        public ExtendPcrRequest() : base(default, default) { }
        /// <summary>
        /// Sets TypeId and the supplied correlation id on the base.
        /// </summary>
        public ExtendPcrRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class ExtendPcrRequestBody
    {
        public PcrIndex Index { get; set; }
    }
}

/*
 * Reply to a clear-keys request that adds nothing to the inherited exception description and
 * return code.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    public sealed class ClearAllKeysResponse : CorrelatedMessageBase<ClearAllKeysResponseBody>
    {
        public static readonly Guid TypeId = new Guid("EBAC699B-0C4B-4B08-B390-10300A4F27B4");
        public ClearAllKeysResponse() : base(default, default) { }
        /// <summary>
        /// Stamps TypeId together with the supplied correlation id.
        /// </summary>
        public ClearAllKeysResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class ClearAllKeysResponseBody : BaseResponseBody
    {
    }
}

/*
 * Reply to a key save, with no fields beyond the inherited exception description and return code.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Uefi
{
    public sealed class SaveKeyResponse : CorrelatedMessageBase<SaveKeyResponseBody>
    {
        public static readonly Guid TypeId = new Guid("DFB9CF52-A540-4357-9A13-062160AC3B4C");
        public SaveKeyResponse() : base(default, default) { }
        /// <summary>
        /// Stamps TypeId and the given correlation id.
        /// </summary>
        public SaveKeyResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class SaveKeyResponseBody : BaseResponseBody
    { }
}

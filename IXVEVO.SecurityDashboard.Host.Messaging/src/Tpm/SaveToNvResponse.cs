/*
 * Reply to a save-to-NV request, carrying only the inherited exception description and return
 * code.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    public sealed class SaveToNvResponse : CorrelatedMessageBase<SaveToNvResponseBody>
    {
        public static readonly Guid TypeId = new Guid("635C8901-3974-4BA0-99E4-3CEAECCCDD19");
        public SaveToNvResponse() : base(default, default) { }
        /// <summary>
        /// Stamps TypeId and the given correlation id.
        /// </summary>
        public SaveToNvResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class SaveToNvResponseBody : BaseResponseBody
    {
    }
}

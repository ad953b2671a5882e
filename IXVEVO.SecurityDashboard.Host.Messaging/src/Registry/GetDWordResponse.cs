/*
 * Reply carrying a 32-bit unsigned value together with the shared exception and return-code
 * fields.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Registry
{
    public sealed class GetDWordResponse : CorrelatedMessageBase<GetDWordResponseBody>
    {
        public static readonly Guid TypeId = new Guid("AF7FF010-7E8B-452D-8B22-CB1A1CB90B14");
        public GetDWordResponse() : base(default, default) { }
        public GetDWordResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetDWordResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Defaults to 0, the same as a genuine zero reading, so ReturnCode and ExceptionBody are
        /// what tell a failed read apart.
        /// </summary>
        public uint Value { get; set; }
    }
}

/*
 * Reply carrying a string value plus the shared exception and return-code fields.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Registry
{
    public sealed class GetStringResponse : CorrelatedMessageBase<GetStringResponseBody>
    {
        public static readonly Guid TypeId = new Guid("E9DA0C02-8F3B-49D1-A61F-00101672F088");
        public GetStringResponse() : base(default, default) { }
        public GetStringResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetStringResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Starts as an empty string, so an unset reply reads as empty text rather than null.
        /// </summary>
        public string Value { get; set; } = string.Empty;
    }
}

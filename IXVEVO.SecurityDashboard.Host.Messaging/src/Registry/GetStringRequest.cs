/*
 * Request message for a string value; the body is a plain ValueRequestBody with no extra fields.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Registry
{
    public sealed class GetStringRequest : CorrelatedMessageBase<GetStringRequestBody>
    {
        public static readonly Guid TypeId = new Guid("A310E1BA-5AEE-4517-9E9D-4704F003029C");
        /// <summary>
        /// In the parameterless form, TypeId and correlation id both stay Guid.Empty.
        /// </summary>
        public GetStringRequest() : base(default, default) { }
        public GetStringRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetStringRequestBody : ValueRequestBody
    {
    }
}

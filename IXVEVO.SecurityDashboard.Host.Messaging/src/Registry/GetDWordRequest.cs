/*
 * Request message for a 32-bit unsigned value; its body inherits everything from ValueRequestBody
 * and adds nothing.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Registry
{
    public sealed class GetDWordRequest : CorrelatedMessageBase<GetDWordRequestBody>
    {
        public static readonly Guid TypeId = new Guid("7F2995F7-C04F-4BF0-83B9-96CA1E45A5DC");
        /// <summary>
        /// Leaves type and correlation ids at Guid.Empty.
        /// </summary>
        public GetDWordRequest() : base(default, default) { }
        public GetDWordRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetDWordRequestBody : ValueRequestBody
    {
    }
}

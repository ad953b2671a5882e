/*
 * Request message with an empty body; sending its TypeId is the whole request.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Wmi
{
    public sealed class GetFeatureByteRequest : CorrelatedMessageBase<GetFeatureByteRequestBody>
    {
        public static readonly Guid TypeId = new Guid("21B507BC-D97F-4ECD-8A32-6EC817663CB5");
        public GetFeatureByteRequest() : base(default, default) { }
        /// <summary>
        /// Stamps TypeId with the supplied correlation id.
        /// </summary>
        public GetFeatureByteRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetFeatureByteRequestBody
    { }
}

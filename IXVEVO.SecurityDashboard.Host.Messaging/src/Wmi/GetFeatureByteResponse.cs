/*
 * Reply carrying the feature byte as text, plus the inherited exception description and return
 * code.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Wmi
{
    public sealed class GetFeatureByteResponse : CorrelatedMessageBase<GetFeatureByteResponseBody>
    {
        public static readonly Guid TypeId = new Guid("277CF11B-C5C7-417B-A6AC-5C84A9C5BDBD");
        public GetFeatureByteResponse() : base(default, default) { }
        public GetFeatureByteResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetFeatureByteResponseBody : BaseResponseBody
    {
        /// <summary>
        /// A string rather than a byte, and empty rather than null when unset.
        /// </summary>
        public string FeatureByte { get; set; } = string.Empty;
    }
}

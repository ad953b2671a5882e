/*
 * Defines the request to collect logs into bundles; its body is empty, so the request's type and
 * correlation id are all it conveys.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.LogCollection
{
    /// <summary>Collects the logs into bundles.</summary>
    public sealed class CollectBundleRequest : CorrelatedMessageBase<CollectBundleRequestBody>
    {
        public static readonly Guid TypeId = new Guid("D3F776D3-247C-4755-84FA-242EB1B4F14E");
        public CollectBundleRequest() : base(default, default) { }
        /// <summary>
        /// The correlation id links this request to the CollectBundleResponse that answers it.
        /// </summary>
        public CollectBundleRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class CollectBundleRequestBody
    { }
}

/*
 * Defines the reply to a bundle collection request, whose body lists the paths of the bundles
 * produced along with the base response fields.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;
using System.Collections.Generic;

namespace IXVEVO.SecurityDashboard.Host.Messaging.LogCollection
{
    /// <summary>Answers a <see cref="CollectBundleRequest"/> with the bundles' paths.</summary>
    public sealed class CollectBundleResponse : CorrelatedMessageBase<CollectBundleResponseBody>
    {
        public static readonly Guid TypeId = new Guid("39C5861A-EA53-468F-8A16-8976D6BEF328");
        public CollectBundleResponse() : base(default, default) { }
        public CollectBundleResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class CollectBundleResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Starts as an empty list, so a reply that names no bundles has an empty list rather than
        /// null unless someone sets it to null.
        /// </summary>
        public IList<string> Locations { get; set; } = new List<string>();
    }
}

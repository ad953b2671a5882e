/*
 * Defines the request to delete log bundles; its body names each bundle to delete, and the
 * correlation id pairs it with its DeleteBundleResponse.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;
using System.Collections.Generic;

namespace IXVEVO.SecurityDashboard.Host.Messaging.LogCollection
{
    /// <summary>Deletes log bundles.</summary>
    public sealed class DeleteBundleRequest : CorrelatedMessageBase<DeleteBundleRequestBody>
    {
        public static readonly Guid TypeId = new Guid("9659B5BA-F03E-4D57-B2B7-1112EC68744B");
        public DeleteBundleRequest() : base(default, default) { }
        public DeleteBundleRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class DeleteBundleRequestBody
    {
        /// <summary>
        /// Starts as an empty list, so a request built without setting it names no bundle at all.
        /// </summary>
        public IList<string> LogBundles { get; set; } = new List<string>();
    }
}

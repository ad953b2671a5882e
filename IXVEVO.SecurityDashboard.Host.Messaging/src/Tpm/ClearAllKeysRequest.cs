/*
 * Request message whose body carries one HandleIndex for a clear-keys operation.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    public sealed class ClearAllKeysRequest : CorrelatedMessageBase<ClearAllKeysRequestBody>
    {
        public static readonly Guid TypeId = new Guid("53A1C5C0-E51D-4979-874F-068263F727F0");
        /// <summary>
        /// The parameterless constructor leaves TypeId and correlation id as Guid.Empty; the other
        /// sets TypeId from the static field.
        /// </summary>
        public ClearAllKeysRequest() : base(default, default) { }
        public ClearAllKeysRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class ClearAllKeysRequestBody
    {
        public HandleIndex Index { get; set; }
    }
}

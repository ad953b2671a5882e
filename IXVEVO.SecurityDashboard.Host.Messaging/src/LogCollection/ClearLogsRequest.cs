/*
 * Defines the clear-logs request, whose body carries no data; the correlation id given to the
 * typed constructor pairs it with its ClearLogsResponse.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.LogCollection
{
    /// <summary>Deletes the log files.</summary>
    public sealed class ClearLogsRequest : CorrelatedMessageBase<ClearLogsRequestBody>
    {
        /// <summary>
        /// Only the correlation-id constructor stamps TypeId; the parameterless one passes default
        /// for both ids.
        /// </summary>
        public static readonly Guid TypeId = new Guid("5F1B8F24-DEB2-4908-AC9F-59045F959254");
        public ClearLogsRequest() : base(default, default) { }
        public ClearLogsRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class ClearLogsRequestBody
    { }
}

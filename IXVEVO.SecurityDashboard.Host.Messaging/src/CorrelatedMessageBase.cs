/*
 * Base for the message classes here: it fixes the metadata type to CorrelatedMessageMetadata and,
 * through the new() constraint, hands the base a freshly constructed empty TBody, so callers never
 * supply a body.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging
{
    public abstract class CorrelatedMessageBase<TBody> : CorrelatedMessage<CorrelatedMessageMetadata, TBody> where TBody : class, new()
    {
        protected CorrelatedMessageBase(Guid messageTypeId, Guid correlationId)
            : base(messageTypeId, correlationId, new TBody())
        {
        }
    }
}

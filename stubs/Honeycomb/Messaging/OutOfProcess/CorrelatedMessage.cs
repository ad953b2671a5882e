// Stand-in for the vendor SDK's out-of-process messages (IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess):
// a request or response that crosses the named pipe, a body with metadata naming its type and correlation.
using System;
using System.Text.Json.Serialization;

namespace IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess
{
    /// <summary>
    /// A message that crosses the pipe; a response carries the correlation id of its request.
    /// </summary>
    public interface ICorrelatedMessage
    {
        /// <summary>
        /// The message's type and correlation.
        /// </summary>
        CorrelatedMessageMetadata Metadata { get; }

        /// <summary>
        /// The id that pairs a response with its request.
        /// </summary>
        Guid CorrelationId { get; }
    }

    /// <summary>
    /// The type id and correlation id of a message.
    /// </summary>
    public class CorrelatedMessageMetadata
    {
        /// <summary>
        /// The message's type id.
        /// </summary>
        public Guid MessageTypeId { get; set; }

        /// <summary>
        /// The id that pairs a response with its request.
        /// </summary>
        public Guid CorrelationId { get; set; }
    }

    /// <summary>
    /// A correlated message with metadata of type <typeparamref name="TMetadata"/> and a body.
    /// </summary>
    public abstract class CorrelatedMessage<TMetadata, TBody> : ICorrelatedMessage
        where TMetadata : CorrelatedMessageMetadata, new()
        where TBody : class
    {
        /// <summary>
        /// Creates a message of <paramref name="messageTypeId"/> with the given correlation id and body.
        /// </summary>
        protected CorrelatedMessage(Guid messageTypeId, Guid correlationId, TBody body)
        {
            Metadata = new TMetadata { MessageTypeId = messageTypeId, CorrelationId = correlationId };
            Body = body;
        }

        /// <summary>
        /// The message's type and correlation; the transport sets it on a message it receives.
        /// </summary>
        [JsonInclude]
        public TMetadata Metadata { get; internal set; }

        CorrelatedMessageMetadata ICorrelatedMessage.Metadata => Metadata;

        /// <inheritdoc />
        [JsonIgnore]
        public Guid CorrelationId => Metadata.CorrelationId;

        /// <summary>
        /// The message body.
        /// </summary>
        public TBody Body { get; set; }
    }

    /// <summary>
    /// A correlated message with plain metadata.
    /// </summary>
    public abstract class CorrelatedMessage<TBody> : CorrelatedMessage<CorrelatedMessageMetadata, TBody>
        where TBody : class
    {
        /// <summary>
        /// Creates a message of <paramref name="messageTypeId"/> with the given correlation id and body.
        /// </summary>
        protected CorrelatedMessage(Guid messageTypeId, Guid correlationId, TBody body)
            : base(messageTypeId, correlationId, body)
        {
        }
    }
}

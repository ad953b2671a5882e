// Stand-in for the vendor SDK's pipe wire format (IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess): each message
// is a frame of a 4-byte little-endian length and that many bytes of UTF-8 JSON holding the message's type id,
// the correlation id and the message itself (System.Text.Json), or an error text in place of the message.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Honeycomb.Sdk.Win10.Messaging.OutOfProcess
{
    /// <summary>
    /// One message on the pipe; <see cref="Error"/> is set in place of <see cref="Message"/> when a request found no answer.
    /// </summary>
    internal sealed record PipeFrame(Guid TypeId, Guid CorrelationId, JsonElement? Message, string Error)
    {
        private const int MaxLength = 64 * 1024 * 1024;

        /// <summary>
        /// The frame carrying <paramref name="message"/> under <paramref name="correlationId"/>.
        /// </summary>
        public static PipeFrame For(ICorrelatedMessage message, Guid correlationId)
        {
            var typeId = TypeIdOf(message.GetType());
            return new PipeFrame(
                typeId == Guid.Empty ? message.Metadata.MessageTypeId : typeId,
                correlationId,
                JsonSerializer.SerializeToElement(message, message.GetType()),
                null);
        }

        /// <summary>
        /// The value of a message type's public static <c>TypeId</c> field, <see cref="Guid.Empty"/> when it has none.
        /// </summary>
        public static Guid TypeIdOf(Type messageType) =>
            messageType.GetField("TypeId", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) is Guid typeId
                ? typeId
                : Guid.Empty;

        /// <summary>
        /// Writes this frame to <paramref name="stream"/>.
        /// </summary>
        public async Task WriteAsync(Stream stream, CancellationToken cancellationToken)
        {
            var json = JsonSerializer.SerializeToUtf8Bytes(this);
            var buffer = new byte[sizeof(int) + json.Length];
            BinaryPrimitives.WriteInt32LittleEndian(buffer, json.Length);
            json.CopyTo(buffer, sizeof(int));
            await stream.WriteAsync(buffer, cancellationToken).ConfigureAwait(false);
            await stream.FlushAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads the next frame; null when the other end closed the pipe between frames.
        /// </summary>
        public static async Task<PipeFrame> ReadAsync(Stream stream, CancellationToken cancellationToken)
        {
            var header = new byte[sizeof(int)];
            var read = await stream.ReadAtLeastAsync(header, header.Length, false, cancellationToken).ConfigureAwait(false);
            if (read == 0)
            {
                return null;
            }

            if (read < header.Length)
            {
                throw new EndOfStreamException("The pipe closed inside a frame header.");
            }

            var length = BinaryPrimitives.ReadInt32LittleEndian(header);
            if (length <= 0 || length > MaxLength)
            {
                throw new InvalidDataException($"Frame length {length} is out of range.");
            }

            var body = new byte[length];
            await stream.ReadExactlyAsync(body, cancellationToken).ConfigureAwait(false);
            return JsonSerializer.Deserialize<PipeFrame>(body);
        }
    }
}

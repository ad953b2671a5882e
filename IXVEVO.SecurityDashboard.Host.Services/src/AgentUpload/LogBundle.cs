/*
 * Request payload for a single log upload. Foreground is always true, Type is always 2, and
 * CommandId stays 0 because nothing sets it.
 */
using System.Text.Json.Serialization;

namespace IXVEVO.SecurityDashboard.Host.Services.AgentUpload
{
    public class LogBundle
    {
        public LogBundle(string id, string path, string message)
        {
            Id = id;
            Path = path;
            Message = message;
        }

        /// <summary>
        /// Excluded from the JSON; AgentUploadService uses it as the value name under both the
        /// request key and the status key.
        /// </summary>
        [JsonIgnore]
        public string Id { get; }

        [JsonPropertyName("foreground")]
        public bool Foreground { get; } = true;
        [JsonPropertyName("type")]
        public int Type { get; } = 2;
        [JsonPropertyName("path")]
        public string Path { get; }
        [JsonPropertyName("message")]
        public string Message { get; }
        [JsonPropertyName("command_id")]
        public int CommandId { get; }
    }
}

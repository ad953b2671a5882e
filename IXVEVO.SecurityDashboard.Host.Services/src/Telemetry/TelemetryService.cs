/*
 * Records user-interface telemetry events in the registry. After Start it listens on the
 * in-process message queue for two kinds of console-opened messages. It turns each message into a
 * JSON record and stores it as a new value under the current user's telemetry key. Autofac calls
 * Start once the container is built; Start creates the subscription and moves the state to Ready,
 * and Dispose releases the subscription. Both message types go through one handler, which copies
 * the message fields into a TelemetryData object, serializes it with System.Text.Json and writes
 * it through the registry service.
 */
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Host.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Registry;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Registry;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace IXVEVO.SecurityDashboard.Host.Services.Telemetry
{
    /// <summary>
    /// Known class for autofac container to resolve properly registered Autofac Startable
    /// 1. Implements IStartable
    /// 2. Implements IDisposable
    /// </summary>
    public sealed class TelemetryService : IStartable, IDisposable
    {
        private readonly IHostLogger _hostLogger;

        private readonly IMessageQueue _messageQueue;

        private readonly IRegistryServiceLocal _registryService;

        /// <summary>
        /// Null until Start runs; Dispose uses a null-conditional call so disposing before Start
        /// does not fail.
        /// </summary>
        private MessageQueueSubscriber _messageQueueSubscriber;

        private State _state;

        public TelemetryService(IHostLogger hostLogger, IMessageQueue messageQueue, IRegistryServiceLocal registryService)
        {
            _hostLogger = hostLogger;
            _messageQueue = messageQueue;
            _registryService = registryService;
        }

        public void Start()
        {
            // Both subscriptions share HandleBaseTelemetryMessage, so the two message types are
            // told apart in the stored record only by the Source and Type values they carry.
            _messageQueueSubscriber = new MessageQueueSubscriber(_messageQueue).Subscribe<ConsoleOpenedFromTrayMessage>(
                    ConsoleOpenedFromTrayMessage.MessageTypeId,
                    HandleBaseTelemetryMessage)
                .Subscribe<ConsoleOpenedFromStartMenuMessage>(
                    ConsoleOpenedFromStartMenuMessage.MessageTypeId,
                    HandleBaseTelemetryMessage);

            this._state.Transition(State.States.Ready);
            this._hostLogger.Information("{@Startable} has been initialized.", this.GetType());
        }

        private void HandleBaseTelemetryMessage(BaseTelemetryMessage message)
        {
            _hostLogger.Information(
                "Handling telemetry message {@Message} - MessageId: {MessageId}",
                message.GetType(),
                message.TypeId);

            // Severity is fixed to Informational for every message, and Params keeps its empty
            // default, so it serializes as an empty object.
            var telemetryData = new TelemetryData()
            {
                Message = message.Message,
                UnixTimeMilliSeconds = message.Timestamp,
                Source = message.Source,
                Type = message.Type,
                Severity = Severity.Informational
            };

            // Any exception from serialization or the registry write is caught and logged here, so
            // it does not propagate out of the handler.
            try
            {
                SerializeAndSend(telemetryData);

                this._hostLogger.Information(
                    "Successfully handled telemetry message {@Message}",
                    message.GetType());
            }
            catch (Exception)
            {
                this._hostLogger.Error("Unable to handle telemetry message {@Message}", message.GetType());
            }
        }

        private void SerializeAndSend(TelemetryData telemetryData)
        {
            _hostLogger.Debug("Serialzing Telemetry Data for Event {ID}", telemetryData.Source);
            var serializedData = JsonSerializer.Serialize(telemetryData);

            if (serializedData == null)
            {
                return;
            }

            _hostLogger.Debug("Saving Telemetry Data for Event {ID}", telemetryData.Source);
            // Resolves to the per-user telemetry path, which includes the SID of the account the
            // service runs as, so events land under that account's profile key.
            var keyPath = KeyPathValidation.ToString(KeyPath.UserTelemetryPath);
            // A fresh GUID as the value name gives each event its own registry value instead of
            // overwriting the previous one.
            _registryService.SetValue(keyPath, Guid.NewGuid().ToString(), serializedData, RegistryValueKind.Unknown);
            _hostLogger.Debug("Successfully saved Telemetry Data for Event {ID}", telemetryData.Source);
        }

        public void Dispose()
        {
            // The subscriber is disposed only when BeginDispose reports a state earlier than
            // Disposing; EndDispose is called in either case.
            if (this._state.BeginDispose() < State.States.Disposing)
            {
                this._messageQueueSubscriber?.Dispose();
            }

            this._state.EndDispose();
        }

        /// <summary>
        /// Serialize is called with default options, so System.Text.Json writes these values as
        /// numbers: Informational appears as "severity":6.
        /// </summary>
        private enum Severity
        {
            Error = 3,
            Warning = 4,
            Informational = 6
        }

        private class TelemetryData
        {
            public TelemetryData() { }

            [JsonPropertyName("message")]
            public string Message { get; set; } = "";

            [JsonPropertyName("occurred_at")]
            public long UnixTimeMilliSeconds { get; set; }

            [JsonPropertyName("params")]
            public Dictionary<string, string> Params { get; set; } = new Dictionary<string, string>();

            /// <summary>
            /// The severity of the Telemetry Event.
            /// Valid inputs are:
            /// 6 - Informational
            /// 4 - Warning
            /// 3 - Error
            /// </summary>
            [JsonPropertyName("severity")]
            public Severity Severity { get; set; }

            /// <summary>
            /// The Source ID of the Telemetry Event.
            /// </summary>
            [JsonPropertyName("source")]
            public int Source { get; set; }

            /// <summary>
            /// The Event ID of the Telemetry event.
            /// </summary>
            [JsonPropertyName("type")]
            public int Type { get; set; }

            /// <summary>
            /// The version of Security Dashboard.
            /// </summary>
            [JsonPropertyName("version")]
            public string Version { get; set; } = GetNeoVersion();

            // Gets the file version of the executing assembly.
            private static string GetNeoVersion()
            {
                return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            }
        }
    }
}

/*
 * Reports whether logging is enabled for one module, pairing the module's SdkIdentifier with a
 * flag under a fixed type identifier.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public class ModuleLoggingEnabledStatusMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("D198D54D-19B8-4349-8F86-10C3324A0B47");

        /// <summary>
        /// An expression-bodied getter, so it returns the static identifier on each read rather
        /// than storing a copy per instance.
        /// </summary>
        public Guid TypeId => MessageTypeId;

        public ModuleLoggingEnabledStatusMessage(SdkIdentifier sdkIdentifier,
            bool isEnabled)
        {
            SdkIdentifier = sdkIdentifier;
            IsEnabled = isEnabled;
        }

        public SdkIdentifier SdkIdentifier { get; }
        public bool IsEnabled { get; }
    }
}

/*
 * Reports whether logging is unlocked for one module, pairing its SdkIdentifier with a flag under
 * a fixed type identifier.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class ModuleLoggingUnlockedStatusMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("071435E0-14B5-4CBF-8AEB-C60C5C6557C2");

        /// <summary>
        /// Returns the shared static identifier on every read, so all instances report the same
        /// TypeId.
        /// </summary>
        public Guid TypeId => MessageTypeId;

        public ModuleLoggingUnlockedStatusMessage(SdkIdentifier sdkIdentifier,
            bool isUnlocked)
        {
            SdkIdentifier = sdkIdentifier;
            IsUnlocked = isUnlocked;
        }

        public SdkIdentifier SdkIdentifier { get; }
        public bool IsUnlocked { get; }
    }
}

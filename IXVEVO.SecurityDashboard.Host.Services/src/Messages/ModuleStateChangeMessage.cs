/*
 * Describes one module's state transition by carrying both the previous and the current
 * ModuleState with its SdkIdentifier. Receivers can then react to the specific change, not only to
 * the new state.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class ModuleStateChangeMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("1F131389-7DAB-40C6-B829-0EB6CF53F370");

        public Guid TypeId => MessageTypeId;

        /// <summary>
        /// The argument order is identifier, previous state, then current state; swapping the two
        /// states reverses the reported transition.
        /// </summary>
        public ModuleStateChangeMessage(SdkIdentifier sdkIdentifier, ModuleState prevState, ModuleState currentState)
        {
            SdkIdentifier = sdkIdentifier;
            PrevState = prevState;
            CurrentState = currentState;
        }

        public ModuleState PrevState { get; }
        public ModuleState CurrentState { get; }
        public SdkIdentifier SdkIdentifier { get; }
    }
}

/*
 * Relays logging lock and enable changes for loaded modules onto the in-process message queue, but
 * only when the target module implements ILoggingModule. Both methods look the module up in the
 * loader's current list and publish nothing otherwise. A request for an unknown or non-logging
 * module is therefore dropped without error.
 */
using System.Linq;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Services;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public sealed class ModuleLoggingStatus : IModuleLoggingStatus
    {
        private readonly IMessageQueue _messageQueue;

        private readonly IModuleLoader _moduleLoader;

        public ModuleLoggingStatus(IMessageQueue messageQueue, IModuleLoader moduleLoader)
        {
            _messageQueue = messageQueue;
            _moduleLoader = moduleLoader;
        }

        public void UpdateUnlockedStatus(SdkIdentifier sdkIdentifier, bool isUnlocked)
        {
            // SingleOrDefault yields null for an unknown identifier, which fails the type test. It
            // throws if two loaded modules share the identifier.
            if (_moduleLoader.GetLoadedModules().SingleOrDefault(y => y.SdkIdentifier == sdkIdentifier) is ILoggingModule)
            {
                // Lock or unlock logging for specified module
                _messageQueue.Publish(new ModuleLoggingUnlockedStatusMessage(sdkIdentifier, isUnlocked));
            }
        }

        public void UpdateEnabledStatus(SdkIdentifier sdkIdentifier, bool isEnabled)
        {
            if (_moduleLoader.GetLoadedModules().SingleOrDefault(y => y.SdkIdentifier == sdkIdentifier) is ILoggingModule)
            {
                // Enable or disable logging for specified module
                _messageQueue.Publish(new ModuleLoggingEnabledStatusMessage(sdkIdentifier, isEnabled));
            }
        }
    }
}

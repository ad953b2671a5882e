/*
 * Sets the state of a loaded module that implements IStateModule and publishes a
 * ModuleStateChangeMessage carrying both the old and new states. An unknown identifier, a module
 * without state, or a request for the state the module already has changes nothing and publishes
 * nothing.
 */
using System.Linq;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Host.Services.Messages;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public sealed class ModuleUpdateState : IModuleUpdateState
    {
        private readonly IMessageQueue _messageQueue;

        private readonly IModuleLoader _moduleLoader;

        public ModuleUpdateState(IMessageQueue messageQueue, IModuleLoader moduleLoader)
        {
            _messageQueue = messageQueue;
            _moduleLoader = moduleLoader;
        }

        public void UpdateState(SdkIdentifier sdkIdentifier, ModuleState moduleState)
        {
            if (_moduleLoader.GetLoadedModules().SingleOrDefault(y => y.SdkIdentifier == sdkIdentifier) is IStateModule stateModule && stateModule.State != moduleState)
            {
                // The old value is captured before the assignment, since the message needs both
                // states.
                var oldState = stateModule.State;
                stateModule.State = moduleState;

                _messageQueue.Publish(new ModuleStateChangeMessage(sdkIdentifier, oldState, moduleState));
            }
        }
    }
}

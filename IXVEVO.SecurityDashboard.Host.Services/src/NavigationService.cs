/*
 * Turns module requests to show a console page or a settings tab into queue messages after
 * checking agent policy. Each request first requires the console window to be allowed, and the
 * Alerts page also requires alerts to be allowed. Refused requests are only logged at debug level.
 * When a request is allowed, a ShowMainWindowMessage is published before any page-specific
 * message.
 */
using System;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.Types;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.AgentPolicy;
using IXVEVO.SecurityDashboard.Host.Services.Messages;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public class NavigationService : INavigationService
    {
        private readonly IMessageQueue _messageQueue;

        private readonly IHostLogger _hostLogger;

        private readonly IAgentPolicy _agentPolicy;

        public NavigationService(
            IMessageQueue messageQueue,
            IHostLogger hostLogger,
            IAgentPolicy agentPolicy)
        {
            _messageQueue = messageQueue;
            _hostLogger = hostLogger;
            _agentPolicy = agentPolicy;
        }

        public void ShowConsoleWindowPage(ConsoleWindowPage consoleWindowPage)
        {
            if (!_agentPolicy.ShouldShowConsoleWindow())
            {
                _hostLogger.Debug("Console is hidden by policy - ignoring request to show it");
                return;
            }

            // Home has no policy check of its own beyond the console check above.
            if (consoleWindowPage == ConsoleWindowPage.Alerts
                && !_agentPolicy.ShouldShowAlerts())
            {
                _hostLogger.Debug("Alerts page is hidden by policy - ignoring request to show it");
                return;
            }

            // Force consistency of menu (visible/activated), so all modules can depend on navigation service consistently
            _messageQueue.Publish<ShowMainWindowMessage>();

            switch (consoleWindowPage)
            {
                case ConsoleWindowPage.Home:
                    _messageQueue.Publish<HomeMessage>();
                    break;

                case ConsoleWindowPage.Alerts:
                    _messageQueue.Publish<AlertsMessage>();
                    break;

                // An unsupported page still gets the ShowMainWindowMessage published above, so the
                // window is shown even though no page message follows.
                default:
                    _hostLogger.Debug("A module attempted to navigate to an unsupported page in ShowConsoleWindow");
                    break;
            }
        }

        public void ShowSettingsTab(SdkIdentifier sdkIdentifier)
        {
            if (!_agentPolicy.ShouldShowConsoleWindow())
            {
                _hostLogger.Debug("Console is hidden by policy - ignoring request to show settings tab");
                return;
            }

            // As with pages, the window is shown before the null check below, so a null identifier
            // still brings up the main window.
            _messageQueue.Publish<ShowMainWindowMessage>();

            if (sdkIdentifier != null)
            {
                // Only the identifier's Id travels in the message, not the SdkIdentifier itself.
                _messageQueue.Publish(new SettingsTabMessage(sdkIdentifier.Id));
            }
            else
            {
                _hostLogger.Debug("A module attempted to navigate to a null settings tab in ShowConsoleWindow");
            }
        }
    }
}

/*
 * Shows dialogs and child windows over the active window that the window manager configuration
 * returns. The message methods use the MahApps dialog manager and cast that window to MetroWindow,
 * so any other window type throws InvalidCastException. The input windows use the child window
 * manager with a full-window overlay and return the view's result. Every call awaits with
 * ConfigureAwait(false), so code after an await may not run on the UI thread.
 */
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow;
using IXVEVO.SecurityDashboard.Sdk.Services.ChildWindow;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.SimpleChildWindow;
using Stylet;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Host.Services.ChildWindow
{
    public sealed class ChildWindowService : IChildWindowService
    {
        private readonly IWindowManagerConfig _windowManagerConfig;

        public ChildWindowService(IWindowManagerConfig windowManagerConfig)
        {
            _windowManagerConfig = windowManagerConfig;
        }

        /// <summary>
        /// Returns only after the dialog has been shown. The caller disposes the returned
        /// controller to hide that same dialog on that same window.
        /// </summary>
        public async Task<System.IAsyncDisposable> ShowBusyWait(IChildWindowService.BusyWaitType busyWaitType)
        {
            var window = (MahApps.Metro.Controls.MetroWindow)_windowManagerConfig.GetActiveWindow();

            var dialog = new BusyWaitView(busyWaitType);

            await DialogManager.ShowMetroDialogAsync(window, dialog).ConfigureAwait(false);

            return new BusyWaitController(window, dialog);
        }

        /// <summary>
        /// Shows the title and message with the dialog manager's default buttons and returns the
        /// MessageDialogResult boxed as an object; ShowInformationMessage below does the same.
        /// </summary>
        public async Task<object> ShowErrorMessage(string title, string message)
        {
            return await DialogManager
                .ShowMessageAsync(
                    (MahApps.Metro.Controls.MetroWindow)_windowManagerConfig.GetActiveWindow(),
                    title,
                    message).ConfigureAwait(false);
        }

        public async Task<object> ShowInformationMessage(string title, string message)
        {
            return await DialogManager
                .ShowMessageAsync(
                    (MahApps.Metro.Controls.MetroWindow)_windowManagerConfig.GetActiveWindow(),
                    title,
                    message).ConfigureAwait(false);
        }

        public async Task<bool> ShowConfirmationMessage(string title, string message)
        {
            var setting = new MetroDialogSettings()
            {
                AffirmativeButtonText = Strings.YesButton,
                NegativeButtonText = Strings.NoButton
            };

            // True only when the user picks the affirmative button, labelled from
            // Strings.YesButton; any other result gives false.
            return await DialogManager
                .ShowMessageAsync(
                    (MahApps.Metro.Controls.MetroWindow)_windowManagerConfig.GetActiveWindow(),
                    title,
                    message,
                    MessageDialogStyle.AffirmativeAndNegative,
                    setting).ConfigureAwait(false) == MessageDialogResult.Affirmative;
        }

        /// <summary>
        /// attemptsRemaining is passed to the view, and the byte array the child window closes with
        /// is returned.
        /// </summary>
        public async Task<byte[]> ShowBiosPasswordWindow(uint attemptsRemaining)
        {
            return await ChildWindowManager.ShowChildWindowAsync<byte[]>(
                _windowManagerConfig.GetActiveWindow(),
                new BiosPasswordView(attemptsRemaining),
                ChildWindowManager.OverlayFillBehavior.FullWindow).ConfigureAwait(false);
        }

        /// <summary>
        /// Passes this service into the PinView, and the byte array the child window closes with is
        /// returned as it is.
        /// </summary>
        public async Task<byte[]> ShowPinWindow(bool isConfirmPin = true)
        {
            return await ChildWindowManager.ShowChildWindowAsync<byte[]>(
                _windowManagerConfig.GetActiveWindow(),
                new PinView(this, isConfirmPin),
                ChildWindowManager.OverlayFillBehavior.FullWindow).ConfigureAwait(false);
        }

        public async Task ShowForgotPinWindow()
        {
            await ChildWindowManager.ShowChildWindowAsync(
                _windowManagerConfig.GetActiveWindow(),
                new ForgotPinView(),
                ChildWindowManager.OverlayFillBehavior.FullWindow).ConfigureAwait(false);
        }
    }
}

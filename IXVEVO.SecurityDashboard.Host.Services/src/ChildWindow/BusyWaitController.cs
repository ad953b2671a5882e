/*
 * Hides a busy-wait dialog on disposal. The constructor rejects a null window or dialog and sets
 * its state to usable; DisposeAsync begins disposal, hides the dialog from the window, then ends
 * disposal.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.SecurityDashboard.Sdk.Services.ChildWindow;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Host.Services.ChildWindow
{
    public sealed class BusyWaitController : IBusyWaitController
    {
        private readonly MetroWindow _window;
        private readonly BaseMetroDialog _dialog;

        private State _state;

        public BusyWaitController(MetroWindow window, BaseMetroDialog dialog)
        {
            _window = window ?? throw new ArgumentNullException(nameof(window));
            _dialog = dialog ?? throw new ArgumentNullException(nameof(dialog));

            _state.Transition(StateTypes.USABLE);
        }

        public async ValueTask DisposeAsync()
        {
            // The dialog is hidden only when BeginDispose reports a state below UNUSABLE, and
            // EndDispose runs in either case.
            if (_state.BeginDispose() < StateTypes.UNUSABLE)
            {
                await DialogManager.HideMetroDialogAsync(_window, _dialog).ConfigureAwait(false);
            }

            _state.EndDispose();
        }
    }
}

/*
 * Contract for a view model that runs scripts, exposing bindable commands for playback and for
 * managing the script, plus flags that describe playback and busy state. Only the playing,
 * external playing and paused flags can be set through the interface, and every other member is
 * read-only.
 */
using System.Windows.Input;
using DortaTor.Csa.UI.ViewModels;

namespace DortaTor.Csa.Evaluation.UI.Interfaces
{
    public interface IScriptRunnerViewModel
    {
        TransactionCommandViewModel PlayCommand { get; }

        TransactionCommandViewModel PlayExternalCommand { get; }

        ICommand StopPlayCommand { get; }

        ICommand ContinuePlayCommand { get; }

        ICommand ClearCommand { get; }

        ICommand SaveCommand { get; }

        ICommand SaveAsCommand { get; }

        ICommand DeleteCommand { get; }

        bool IsEnabled { get; }

        bool IsPlaying { get; set; }

        bool IsPlayingExternal { get; set; }

        bool IsPlayPaused { get; set; }

        bool IsBusy { get; }

        bool IsIdle { get; }

        bool CanPlay { get; }

        bool CanPlayExternal { get; }

        bool CanStop { get; }
    }
}

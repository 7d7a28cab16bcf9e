/*
 * Extends ICommand with an awaitable ExecuteAsync that returns a Task.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace DortaTor.Csa.UI.Controls
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync(object parameter);
    }
}

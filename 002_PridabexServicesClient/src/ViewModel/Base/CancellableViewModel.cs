using System.Threading;
using System.Threading.Tasks;

namespace Pridabex.Services.Client.ViewModel.Base
{
    /// <summary>
    /// A view model with a running process that leaving the screen cancels through
    /// CancellationToken.
    /// </summary>
    internal abstract class CancellableViewModel : ViewModelBase, ICancellable
    {
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        public CancellationToken CancellationToken => _cts.Token;

        public bool IsCanceled => _cts.IsCancellationRequested;

        public virtual bool IsCancelable => true;

        public virtual Task<bool> QueryToCancel()
        {
            return Task.FromResult(true);
        }

        public void Cancel()
        {
            _cts.Cancel();
        }
    }
}

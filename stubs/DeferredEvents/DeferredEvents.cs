// Stand-in for the DeferredEvents library (not served by the package registry): event arguments
// whose handlers may take a deferral, and InvokeAsync, which waits for every deferral and rethrows
// the exception a handler passed to Complete.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DeferredEvents
{
    public class DeferredEventArgs : EventArgs
    {
        public static new DeferredEventArgs Empty => new DeferredEventArgs();

        private readonly List<EventDeferral> _deferrals = new List<EventDeferral>();

        public EventDeferral GetDeferral()
        {
            var deferral = new EventDeferral();
            lock (_deferrals)
                _deferrals.Add(deferral);
            return deferral;
        }

        internal Task WaitDeferralsAsync()
        {
            Task[] pending;
            lock (_deferrals)
                pending = _deferrals.Select(d => d.Task).ToArray();
            return Task.WhenAll(pending);
        }
    }

    public sealed class EventDeferral : IDisposable
    {
        private readonly TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();

        internal Task Task => _tcs.Task;

        public void Complete()
        {
            _tcs.TrySetResult(true);
        }

        /// <summary>
        /// Ends the deferral with a failure that InvokeAsync throws to the one who raised the event.
        /// </summary>
        public void Complete(Exception ex)
        {
            _tcs.TrySetException(ex);
        }

        public void Dispose()
        {
            Complete();
        }
    }

    public static class EventHandlerExtensions
    {
        /// <summary>
        /// Calls each handler, then waits until every deferral they took has completed. A deferral
        /// completed with an exception makes the returned task fail with that exception.
        /// </summary>
        public static async Task InvokeAsync<T>(this EventHandler<T> handler, object sender, T args) where T : DeferredEventArgs
        {
            if (handler == null)
                return;

            foreach (EventHandler<T> h in handler.GetInvocationList())
                h(sender, args);

            await args.WaitDeferralsAsync().ConfigureAwait(false);
        }
    }
}

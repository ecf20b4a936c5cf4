using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Pridabex.Services.Client.Service
{
    /// <summary>
    /// Runs a function on the thread that owns a window or control, directly when already on it.
    /// </summary>
    internal static class DispatcherExtensions
    {
        public static T CustomDispatch<T>(this DispatcherObject owner, Func<T> func)
        {
            if (owner.CheckAccess())
                return func();
            return owner.Dispatcher.Invoke(func);
        }

        public static Task CustomDispatchAsync(this DispatcherObject owner, Func<Task> func)
        {
            return owner.CustomDispatch(func);
        }

        public static Task<T> CustomDispatchAsync<T>(this DispatcherObject owner, Func<Task<T>> func)
        {
            return owner.CustomDispatch(func);
        }
    }
}

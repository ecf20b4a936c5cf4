using System;
using System.Windows.Threading;

namespace Pridabex.Windows
{
    /// <summary>
    /// Runs an action on the thread that owns a control or view: at once when already on it,
    /// otherwise through its Dispatcher, waiting for the action to finish.
    /// </summary>
    public static class DispatcherExtensions
    {
        public static void Dispatch(this DispatcherObject owner, Action action)
        {
            if (owner.CheckAccess())
                action();
            else
                owner.Dispatcher.Invoke(action);
        }

        public static void Dispatch<T>(this T owner, Action<T> action) where T : DispatcherObject
        {
            owner.Dispatch(() => action(owner));
        }

        public static void Dispatch<T, TArg>(this T owner, Action<T, TArg> action, TArg arg) where T : DispatcherObject
        {
            owner.Dispatch(() => action(owner, arg));
        }

        public static void Dispatch<T, TArg1, TArg2>(this T owner, Action<T, TArg1, TArg2> action, TArg1 arg1, TArg2 arg2) where T : DispatcherObject
        {
            owner.Dispatch(() => action(owner, arg1, arg2));
        }

        /// <summary>
        /// As Dispatch, but does nothing once the owner's Dispatcher is shutting down (the program
        /// is closing) or there is no owner.
        /// </summary>
        public static void TryDispatch(this DispatcherObject owner, Action action)
        {
            if (owner == null || owner.Dispatcher.HasShutdownStarted)
                return;
            owner.Dispatch(action);
        }
    }
}

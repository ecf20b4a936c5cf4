/*
 * Exposes one WPF routed command, LiberarCaja, which is created on first access and then reused.
 * The property getter passes its enum id to _EnsureCommand. That method builds a RoutedUICommand
 * from the text and name lookups, stores it in a static array slot indexed by the id's byte value,
 * and returns that stored instance on every later read.
 */
using System.Windows.Input;

namespace Pridabex.Windows.Input
{
    public static class CajaCommands
    {
        public static RoutedUICommand LiberarCaja
        {
            get
            {
                return CajaCommands._EnsureCommand(CajaCommands.CommandId.LiberarCaja);
            }
        }

        private static RoutedUICommand _EnsureCommand(CajaCommands.CommandId idCommand)
        {
            // The null check and the store run under the array's lock, so two threads reading the
            // property at once cannot each create and publish a different instance.
            lock (CajaCommands._internalCommands.SyncRoot)
            {
                if (CajaCommands._internalCommands[(byte)idCommand] == null)
                {
                    RoutedUICommand value = new RoutedUICommand(CajaCommands.GetUIText(idCommand), CajaCommands.GetPropertyName(idCommand), typeof(CajaCommands));
                    CajaCommands._internalCommands[(byte)idCommand] = value;
                }
            }
            return CajaCommands._internalCommands[(byte)idCommand];
        }

        private static string GetPropertyName(CajaCommands.CommandId commandid)
        {
            string result = string.Empty;
            if (commandid == CajaCommands.CommandId.LiberarCaja)
            {
                return "LiberarCaja";
            }
            return result;
        }

        private static string GetUIText(CajaCommands.CommandId commandid)
        {
            string result = string.Empty;
            if (commandid == CajaCommands.CommandId.LiberarCaja)
            {
                return "LiberarCaja";
            }
            return result;
        }

        private static RoutedUICommand[] _internalCommands = new RoutedUICommand[1];

        private enum CommandId : byte
        {
            LiberarCaja
        }
    }
}

/*
 * Supplies fourteen WPF routed commands, each built lazily on first access and cached for the life
 * of the process. Every public property passes its CommandId to _EnsureCommand. That method locks
 * the shared array, creates a RoutedUICommand from GetUIText and GetPropertyName when the slot is
 * empty, and returns the stored instance. The enum value doubles as the array index, so the enum,
 * the array length and both switch statements must be kept in step when a command is added.
 */
using System.Windows.Input;

namespace Pridabex.Windows.Input
{
    /// <summary>
    /// Holds only static members; the command objects it hands out live in _internalCommands.
    /// </summary>
    internal class CampaignCommands
    {
        /// <summary>
        /// After the first read, each property returns the same object, so code comparing commands
        /// by reference sees exactly one instance per id.
        /// </summary>
        public static RoutedUICommand NewCampaign
        {
            get
            {
                return _EnsureCommand(CampaignCommands.CommandId.NewCampaign);
            }
        }

        public static RoutedUICommand Ejecutar
        {
            get
            {
                return _EnsureCommand(CampaignCommands.CommandId.Ejecutar);
            }
        }
        public static RoutedUICommand Cancelar
        {
            get
            {
                return _EnsureCommand(CampaignCommands.CommandId.Cancelar);
            }
        }

        public static RoutedUICommand Eliminar
        {
            get
            {
                return _EnsureCommand(CampaignCommands.CommandId.Eliminar);
            }
        }

        public static RoutedUICommand BorrarListaClientes
        {
            get
            {
                return _EnsureCommand(CampaignCommands.CommandId.BorrarListaClientes);
            }
        }

        public static RoutedUICommand BorrarSeleccionClientes
        {
            get
            {
                return _EnsureCommand(CampaignCommands.CommandId.BorrarSeleccionClientes);
            }
        }

        public static RoutedUICommand ConfigurarListaClientes
        {
            get
            {
                return _EnsureCommand(CampaignCommands.CommandId.ConfigurarListaClientes);
            }
        }

        public static RoutedUICommand EditPlantilla
        {
            get
            {
                return _EnsureCommand(CampaignCommands.CommandId.EditPlantilla);
            }
        }

        public static RoutedUICommand AddParametro
        {
            get
            {
                return _EnsureCommand(CampaignCommands.CommandId.AddParametro);
            }
        }

        public static RoutedUICommand ShowAllClients
        {
            get
            {
                return _EnsureCommand(CampaignCommands.CommandId.ShowAllClients);
            }
        }

        public static RoutedUICommand ShowEmailClients
        {
            get
            {
                return _EnsureCommand(CampaignCommands.CommandId.ShowEmailClients);
            }
        }

        public static RoutedUICommand ShowTelephoneClients
        {
            get
            {
                return _EnsureCommand(CampaignCommands.CommandId.ShowTelephoneClients);
            }
        }

        public static RoutedUICommand ShowFacebookClients
        {
            get
            {
                return _EnsureCommand(CampaignCommands.CommandId.ShowFacebookClients);
            }
        }

        public static RoutedUICommand ShowTwitterClients
        {
            get
            {
                return _EnsureCommand(CampaignCommands.CommandId.ShowTwitterClients);
            }
        }

        /// <summary>
        /// Example: ShowTwitterClients has value 13, so it occupies slot 13 of the 14-element
        /// array; an id at or above the array length would throw IndexOutOfRangeException at the
        /// index expression.
        /// </summary>
        private static RoutedUICommand _EnsureCommand(CampaignCommands.CommandId idCommand)
        {
            // Locking around the check and the store keeps concurrent first reads from creating
            // two different instances for the same slot; the final read happens after the lock is
            // released and returns the value stored in the slot.
            lock (CampaignCommands._internalCommands.SyncRoot)
            {
                if (CampaignCommands._internalCommands[(byte)idCommand] == null)
                {
                    // The UI text becomes the command's Text and the property name its Name, with
                    // this class as the owner type; for every id, both lookups return the same
                    // string.
                    RoutedUICommand value = new RoutedUICommand(CampaignCommands.GetUIText(idCommand), CampaignCommands.GetPropertyName(idCommand), typeof(CampaignCommands));
                    CampaignCommands._internalCommands[(byte)idCommand] = value;
                }
            }
            return CampaignCommands._internalCommands[(byte)idCommand];
        }

        /// <summary>
        /// Maps each id to the name of its public property; an unrecognised id falls through to the
        /// empty string, which would then become the command's name.
        /// </summary>
        private static string GetPropertyName(CampaignCommands.CommandId commandid)
        {
            string result = string.Empty;
            switch (commandid)
            {
                case CampaignCommands.CommandId.NewCampaign:
                    return "NewCampaign";
                case CampaignCommands.CommandId.Ejecutar:
                    return "Ejecutar";
                case CampaignCommands.CommandId.Cancelar:
                    return "Cancelar";
                case CampaignCommands.CommandId.Eliminar:
                    return "Eliminar";
                case CampaignCommands.CommandId.BorrarListaClientes:
                    return "BorrarListaClientes";
                case CampaignCommands.CommandId.BorrarSeleccionClientes:
                    return "BorrarSeleccionClientes";
                case CampaignCommands.CommandId.ConfigurarListaClientes:
                    return "ConfigurarListaClientes";
                case CampaignCommands.CommandId.EditPlantilla:
                    return "EditPlantilla";
                case CampaignCommands.CommandId.AddParametro:
                    return "AddParametro";
                case CampaignCommands.CommandId.ShowAllClients:
                    return "ShowAllClients";
                case CampaignCommands.CommandId.ShowEmailClients:
                    return "ShowEmailClients";
                case CampaignCommands.CommandId.ShowTelephoneClients:
                    return "ShowTelephoneClients";
                case CampaignCommands.CommandId.ShowFacebookClients:
                    return "ShowFacebookClients";
                case CampaignCommands.CommandId.ShowTwitterClients:
                    return "ShowTwitterClients";
                default:
                    return result;
            }
        }

        /// <summary>
        /// Supplies the display text, returning the same identifier strings as GetPropertyName, so
        /// any UI showing the command's Text shows strings such as BorrarListaClientes; an unknown
        /// id yields the empty string.
        /// </summary>
        private static string GetUIText(CampaignCommands.CommandId commandid)
        {
            string result = string.Empty;
            switch (commandid)
            {
                case CampaignCommands.CommandId.NewCampaign:
                    return "NewCampaign";
                case CampaignCommands.CommandId.Ejecutar:
                    return "Ejecutar";
                case CampaignCommands.CommandId.Cancelar:
                    return "Cancelar";
                case CampaignCommands.CommandId.Eliminar:
                    return "Eliminar";
                case CampaignCommands.CommandId.BorrarListaClientes:
                    return "BorrarListaClientes";
                case CampaignCommands.CommandId.BorrarSeleccionClientes:
                    return "BorrarSeleccionClientes";
                case CampaignCommands.CommandId.ConfigurarListaClientes:
                    return "ConfigurarListaClientes";
                case CampaignCommands.CommandId.EditPlantilla:
                    return "EditPlantilla";
                case CampaignCommands.CommandId.AddParametro:
                    return "AddParametro";
                case CampaignCommands.CommandId.ShowAllClients:
                    return "ShowAllClients";
                case CampaignCommands.CommandId.ShowEmailClients:
                    return "ShowEmailClients";
                case CampaignCommands.CommandId.ShowTelephoneClients:
                    return "ShowTelephoneClients";
                case CampaignCommands.CommandId.ShowFacebookClients:
                    return "ShowFacebookClients";
                case CampaignCommands.CommandId.ShowTwitterClients:
                    return "ShowTwitterClients";
                default:
                    return result;
            }
        }
        /// <summary>
        /// One slot per CommandId value, null until that command is first requested; its length of
        /// 14 matches the enum's member count and must grow with it.
        /// </summary>
        private static RoutedUICommand[] _internalCommands = new RoutedUICommand[14];

        /// <summary>
        /// Uses byte as the underlying type with default numbering from 0, so values run from 0 to
        /// 13 and map directly to array slots; inserting a member in the middle renumbers every
        /// member after it.
        /// </summary>
        private enum CommandId : byte
        {
            NewCampaign,
            Ejecutar,
            Cancelar,
            Eliminar,
            BorrarListaClientes,
            BorrarSeleccionClientes,
            ConfigurarListaClientes,
            EditPlantilla,
            AddParametro,
            ShowAllClients,
            ShowEmailClients,
            ShowTelephoneClients,
            ShowFacebookClients,
            ShowTwitterClients
        }
    }
}

using System;
using System.Windows.Input;
using System.Windows;

namespace Pridabex.Windows.Input
{
    /// <summary>
    /// Supplier commands: viewing supplier order details, including the incoming-goods variant, and
    /// sending SMS or mail. Each getter hands back one cached instance.
    /// </summary>
    public static class ProveedorCommands
    {          

        /// <summary>
        /// 4 members give slots 0..3. The index is (byte)id, which is valid only while the members
        /// keep their default numbering.
        /// </summary>
        private static RoutedUICommand[] _internalCommands = new RoutedUICommand[System.Enum.GetValues(typeof(ProveedorCommands.CommandId)).Length];


        //Internal enumerator are used to keep track of each contextmenu item you add
        private enum CommandId: byte
        { 
            /// <summary>
            /// Order sets the slot indexes only. Add members without explicit values so the sizing
            /// from GetValues stays correct.
            /// </summary>
            ViewDetallesPedidoProveedor,
            ViewDetallesPedidoProveedorEntrada,
            EnviarSMS,
            EnviarMail
        }
             
        //Here we replicate commands in a similar way to routed commands: we use properties
        public static RoutedUICommand ViewDetallesPedidoProveedor
        {
            get
            {
                return _EnsureCommand(CommandId.ViewDetallesPedidoProveedor);
            }
        }  
        
        //Here we replicate commands in a similar way to routed commands: we use properties
        public static RoutedUICommand ViewDetallesPedidoProveedorEntrada
        {
            get
            {
                return _EnsureCommand(CommandId.ViewDetallesPedidoProveedorEntrada);
            }
        }     
        //Here we replicate commands in a similar way to routed commands: we use properties
        public static RoutedUICommand EnviarSMS
        {
            get
            {
                return _EnsureCommand(CommandId.EnviarSMS);
            }
        }
        
        //Here we replicate commands in a similar way to routed commands: we use properties
        public static RoutedUICommand EnviarMail
        {
            get
            {
                return _EnsureCommand(CommandId.EnviarMail);
            }
        } 



        //Ensure command is a private function that initializes each member of our internal commands
        //We use an internal enumerator to keep the code type-safe
        private static RoutedUICommand _EnsureCommand(CommandId idCommand)
        {
            // The lock makes check-and-create atomic, so concurrent first calls cannot store two
            // different instances for one id.
            lock (_internalCommands.SyncRoot)
            {
                if (_internalCommands[(byte)idCommand] == null)
                {
                    RoutedUICommand command = new RoutedUICommand(ProveedorCommands.GetUIText(idCommand), ProveedorCommands.GetPropertyName(idCommand), typeof(ProveedorCommands));                    
                    _internalCommands[(byte)idCommand] = command;                    
                }
            }           
            return _internalCommands[(byte)idCommand];
        }

        //GetPropertyName and GetUIText return text used for property identification and onscreen text rendering.
        private static string GetPropertyName(ProveedorCommands.CommandId commandid)
        {
            // Only returned for a value not declared in CommandId.
            string name = string.Empty;

            switch (commandid)
            {
                case CommandId.ViewDetallesPedidoProveedor: 
                    return "ViewDetallesPedidoProveedor";
                case CommandId.ViewDetallesPedidoProveedorEntrada: 
                    return "ViewDetallesPedidoProveedorEntrada";
                case CommandId.EnviarSMS: 
                    return "EnviarSMS"; 
                case CommandId.EnviarMail: 
                    return "EnviarMail";
                                          
            }
            return name;
        }

        private static string GetUIText(ProveedorCommands.CommandId commandid)
        {
            string name = string.Empty;

            switch (commandid)
            {
                // Text and Name are identical strings for every member.
                case CommandId.ViewDetallesPedidoProveedor: 
                    return "ViewDetallesPedidoProveedor";
                case CommandId.ViewDetallesPedidoProveedorEntrada: 
                    return "ViewDetallesPedidoProveedorEntrada";
                case CommandId.EnviarSMS: 
                    return "EnviarSMS";  
                case CommandId.EnviarMail:  
                    return "EnviarMail";                                      
                                      
            }
            return name;
        }      
    }    
}

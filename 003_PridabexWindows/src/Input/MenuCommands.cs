/*
 * Exposes twelve WPF RoutedUICommand objects as static properties, each created on its first read
 * and reused afterwards. Every getter passes its private CommandId member to _EnsureCommand. That
 * method uses the member's byte value as an index into the shared _internalCommands array. When
 * the slot is empty, it builds the command from GetUIText (shown text) and GetPropertyName
 * (command name), with MenuCommands as owner type. Later reads of a property return the instance
 * stored in its slot, so every caller gets one object per member, and properties can be read in
 * any order.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace Pridabex.Windows.Input
{
    public static class MenuCommands
    {         
        /// <summary>
        /// Sized from the enum's member count, 12 here. The members run from 0 to 11 with no gaps,
        /// so each byte value is a valid index, and adding a plain member to CommandId grows the
        /// array with it. Slots start null and _EnsureCommand fills them one at a time.
        /// </summary>
        private static RoutedUICommand[] _internalCommands = new RoutedUICommand[System.Enum.GetValues(typeof(MenuCommands.CommandId)).Length];


        //Internal enumerator are used to keep track of each contextmenu item you add
        private enum CommandId: byte
        { 
            /// <summary>
            /// Members take default values from 0 upward, so Cliente is 0 and Config is 11. These
            /// values are used as array indexes, so explicit values outside 0 to Length-1 would
            /// make _EnsureCommand index past the end of the array.
            /// </summary>
            Cliente,
            Venta,
            Consumo,
            Agenda,
            Caja,
            Empleado,
            Producto,
            Servicio,
            Proveedor,
            Pedido,
            Compra,
            Config
        }
        
        //Here we replicate commands in a similar way to routed commands: we use properties
        public static RoutedUICommand Cliente
        {
            get
            {
                // Every getter below has this shape and differs only in the CommandId it forwards.
                return _EnsureCommand(CommandId.Cliente);
            }
        }
        
        public static RoutedUICommand Venta
        {
            get
            {
                return _EnsureCommand(CommandId.Venta);
            }
        }
        
        public static RoutedUICommand Consumo
        {
            get
            {
                return _EnsureCommand(CommandId.Consumo);
            }
        } 
        
        public static RoutedUICommand Agenda
        {
            get
            {
                return _EnsureCommand(CommandId.Agenda);
            }
        } 
        
        public static RoutedUICommand Caja
        {
            get
            {
                return _EnsureCommand(CommandId.Caja);
            }
        } 
        
        public static RoutedUICommand Empleado
        {
            get
            {
                return _EnsureCommand(CommandId.Empleado);
            }
        } 
        
        public static RoutedUICommand Producto
        {
            get
            {
                return _EnsureCommand(CommandId.Producto);
            }
        }   
        
        public static RoutedUICommand Servicio
        {
            get
            {
                return _EnsureCommand(CommandId.Servicio);
            }
        }     

        public static RoutedUICommand Proveedor
        {
            get
            {
                return _EnsureCommand(CommandId.Proveedor);
            }
        }  
         
        public static RoutedUICommand Pedido
        {
            get
            {
                return _EnsureCommand(CommandId.Pedido);
            }
        }    
        
        public static RoutedUICommand Compra
        {
            get
            {
                return _EnsureCommand(CommandId.Compra);
            }
        }    
        
        public static RoutedUICommand Config
        {
            get
            {
                // Both helpers map Config to "Configuración", so this command's Text and Name are
                // "Configuración" rather than the property name.
                return _EnsureCommand(CommandId.Config);
            }
        }        

        //Ensure command is a private function that initializes each member of our internal commands
        //We use an internal enumerator to keep the code type-safe
        private static RoutedUICommand _EnsureCommand(CommandId idCommand)
        {
            // Locking the array's SyncRoot makes the null check and the store one step. Two
            // threads reading the same property for the first time therefore end with one stored
            // instance, not two competing ones.
            lock (_internalCommands.SyncRoot)
            {
                if (_internalCommands[(byte)idCommand] == null)
                {
                    // The constructor takes text first, then name, then owner type. Both helpers
                    // return the same string for every member, so for Venta this gives Text
                    // "Venta" and Name "Venta".
                    RoutedUICommand command = new RoutedUICommand(MenuCommands.GetUIText(idCommand), MenuCommands.GetPropertyName(idCommand), typeof(MenuCommands));                    
                    _internalCommands[(byte)idCommand] = command;                    
                }
            }           
            // This read is outside the lock. A filled slot is never set back to null, so it
            // returns the instance stored above or by an earlier call.
            return _internalCommands[(byte)idCommand];
        }

        //GetPropertyName and GetUIText return text used for property identification and onscreen text rendering.
        private static string GetPropertyName(MenuCommands.CommandId commandid)
        {
            // Stays empty only for a value with no case below; each of the twelve declared members
            // has a case.
            string name = string.Empty;

            switch (commandid)
            {
                case CommandId.Cliente: 
                    return "Cliente";
                case CommandId.Venta: 
                    return "Venta";
                case CommandId.Consumo: 
                    return "Consumo";
                case CommandId.Agenda: 
                    return "Agenda";
                case CommandId.Caja: 
                    return "Caja";
                case CommandId.Empleado: 
                    return "Empleado";
                case CommandId.Producto: 
                    return "Producto";
                case CommandId.Servicio: 
                    return "Servicio";
                case CommandId.Proveedor: 
                    return "Proveedor";
                case CommandId.Pedido: 
                    return "Pedido";
                case CommandId.Compra: 
                    return "Compra";
                case CommandId.Config: 
                    return "Configuración";
            }
            return name;
        }

        private static string GetUIText(MenuCommands.CommandId commandid)
        {
            string name = string.Empty;

            switch (commandid)
            {
                case CommandId.Cliente: 
                    return "Cliente";
                case CommandId.Venta: 
                    return "Venta";
                case CommandId.Consumo: 
                    return "Consumo";
                case CommandId.Agenda: 
                    return "Agenda";
                case CommandId.Caja: 
                    return "Caja";
                case CommandId.Empleado: 
                    return "Empleado";
                case CommandId.Producto: 
                    return "Producto";
                case CommandId.Servicio: 
                    return "Servicio";
                case CommandId.Proveedor: 
                    return "Proveedor";
                case CommandId.Pedido: 
                    return "Pedido";
                case CommandId.Compra: 
                    return "Compra";
                case CommandId.Config: 
                    return "Configuración";
            }
            // Like GetPropertyName, only a CommandId value that matches no declared member falls
            // through to this empty return.
            return name;
        }   
    }
}

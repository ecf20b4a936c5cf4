using System;
using System.Windows.Input;
using System.Windows;

namespace Pridabex.Windows.Input
{
    /// <summary>
    /// Commands for the forecast screens. All members are static, so an instance of this class
    /// holds no state.
    /// </summary>
    internal class PrevisionCommands
    {    
       /// <summary>
       /// Sized from the enum count: 4 members give slots 0..3, matching their default 0-based
       /// values.
       /// </summary>
       private static RoutedUICommand[] _internalCommands = new RoutedUICommand[System.Enum.GetValues(typeof(PrevisionCommands.CommandId)).Length];

        //Internal enumerator are used to keep track of each contextmenu item you add
        private enum CommandId: byte
        { 
            AddContenido,
            VerInforme,
            Importar,
            Exportar
        }        
      
        //Here we replicate commands in a similar way to routed commands: we use properties
        public static RoutedUICommand AddContenido
        {
            get
            {
                return _EnsureCommand(CommandId.AddContenido);
            }
        }

        //Here we replicate commands in a similar way to routed commands: we use properties
        public static RoutedUICommand VerInforme
        {
            get
            {
                return _EnsureCommand(CommandId.VerInforme);
            }
        }       

        //Here we replicate commands in a similar way to routed commands: we use properties
        public static RoutedUICommand Importar
        {
            get
            {
                return _EnsureCommand(CommandId.Importar);
            }
        }         

        //Here we replicate commands in a similar way to routed commands: we use properties
        public static RoutedUICommand Exportar
        {
            get
            {
                return _EnsureCommand(CommandId.Exportar);
            }
        }        

        //Ensure command is a private function that initializes each member of our private commands
        //We use an private enumerator to keep the code type-safe
        private static RoutedUICommand _EnsureCommand(CommandId idCommand)
        {
            // First access creates the command under the lock. Later calls reuse it, so bindings
            // registered earlier keep matching the same object.
            lock (_internalCommands.SyncRoot)
            {
                if (_internalCommands[(byte)idCommand] == null)
                {
                    RoutedUICommand command = new RoutedUICommand(PrevisionCommands.GetUIText(idCommand), PrevisionCommands.GetPropertyName(idCommand), typeof(PrevisionCommands));                    
                    _internalCommands[(byte)idCommand] = command;                    
                }
            }           
            return _internalCommands[(byte)idCommand];
        }         

        //GetPropertyName and GetUIText return text used for property identification and onscreen text rendering.
        private static string GetPropertyName(PrevisionCommands.CommandId commandid)
        {
            // Only returned for a value not declared in CommandId.
            string name = string.Empty;

            switch (commandid)
            {
                case CommandId.AddContenido: 
                    return "AddContenido";
                case CommandId.VerInforme: 
                    return "VerInforme";
                case CommandId.Importar: 
                    return "Importar";
                case CommandId.Exportar: 
                    return "Exportar";
            }
            return name;
        }

        private static string GetUIText(PrevisionCommands.CommandId commandid)
        {
            string name = string.Empty;

            switch (commandid)
            {
                case CommandId.AddContenido: 
                    // Text is the same as the Name. A MenuItem without its own Header takes the
                    // command's Text, so it will show this identifier.
                    return "AddContenido";

                case CommandId.VerInforme:  
                    return "VerInforme"; 
                case CommandId.Importar:  
                    return "Importar";  
                case CommandId.Exportar:  
                    return "Exportar";                      
            }
            return name;
        }     
    }    
}

using System;
using System.Windows.Input;
using System.Windows;

namespace Pridabex.Windows.Input
{    
    /// <summary>
    /// Holds a single command, AceptaServidor, which is built on first access and then cached.
    /// </summary>
    public static class ServidorCommands
    {
        /// <summary>
        /// One member, so the array has exactly one slot, at index 0.
        /// </summary>
        private static RoutedUICommand[] _internalCommands = new RoutedUICommand[System.Enum.GetValues(typeof(ServidorCommands.CommandId)).Length];
 
        //Internal enumerator are used to keep track of each contextmenu item you add
        private enum CommandId: byte
        { 
             AceptaServidor
        }
      
        //Here we replicate commands in a similar way to routed commands: we use properties
        public static RoutedUICommand AceptaServidor
        {
            get
            {
                return _EnsureCommand(CommandId.AceptaServidor);
            }
        }        

        //Ensure command is a private function that initializes each member of our private commands
        //We use an private enumerator to keep the code type-safe
        private static RoutedUICommand _EnsureCommand(CommandId idCommand)
        {
            // The lock keeps the first-time creation to a single instance even if two threads ask
            // at once.
            lock (_internalCommands.SyncRoot)
            {
                if (_internalCommands[(byte)idCommand] == null)
                {
                    RoutedUICommand command = new RoutedUICommand(ServidorCommands.GetUIText(idCommand), ServidorCommands.GetPropertyName(idCommand), typeof(ServidorCommands));                    
                    _internalCommands[(byte)idCommand] = command;                    
                }
            }           
            return _internalCommands[(byte)idCommand];
        }         

        //GetPropertyName and GetUIText return text used for property identification and onscreen text rendering.
        private static string GetPropertyName(ServidorCommands.CommandId commandid)
        {
            // Only returned for a value not declared in CommandId.
            string name = string.Empty;

            switch (commandid)
            {
                case CommandId.AceptaServidor: 
                    return "AceptaServidor"; 

            }
            return name;
        }

        private static string GetUIText(ServidorCommands.CommandId commandid)
        {
            string name = string.Empty;

            switch (commandid)
            {
                // Text and Name are the same string.
                case CommandId.AceptaServidor:  
                    return "AceptaServidor";                                

            }
            return name;
        }              
    }    
}

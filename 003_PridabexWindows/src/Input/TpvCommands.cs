/*
 * Offers twenty-one WPF RoutedUICommand objects as static properties, each created lazily on its
 * first read and returned as the same instance afterwards. A getter hands its CommandId member to
 * _EnsureCommand, which uses the member's byte value as an index into the shared _internalCommands
 * array. If that slot is null, it fills it with a RoutedUICommand whose text comes from GetUIText
 * and whose name comes from GetPropertyName, owned by TpvCommands. Unlike a zero-based enum,
 * CommandId here starts at 1, and the array length is a fixed 22 rather than derived from the
 * enum. No call order is required.
 */
using System.Windows.Input;
using System.Windows;

namespace Pridabex.Windows.Input
{
    public static class TpvCommands
    {
        /// <summary>
        /// Fixed at 22 rather than counted from the enum. CommandId runs from 1 (OpenCashDesk) to
        /// 21 (MailOrPrint), so the highest index used is 21 and slot 0 is never filled. A member
        /// valued 22 or more would make _EnsureCommand throw IndexOutOfRangeException when its
        /// property is read, so this length must stay greater than the largest member value.
        /// </summary>
        private static RoutedUICommand[] _internalCommands = new RoutedUICommand[22];
        
        
        //Internal enumerator are used to keep track of each contextmenu item you add
        private enum CommandId: byte
        { 
            /// <summary>
            /// Starting at 1 shifts every later member up by one: OutMoney is 2, OpenCashDrawer is
            /// 5 and MailOrPrint is 21. These numbers are used directly as array indexes.
            /// </summary>
            OpenCashDesk=1,
            OutMoney,
            InMoney,
            CashUp,
            OpenCashDrawer,
            CancelPedido,
            SendPedido,
            BajoStock,
            CreateCompra,
            FastTicketPago,
            TicketPago,
            TicketCancel,
            SearchInDiary,
            TicketsHistory,
            AceptCompra,
            PrintReportCaja,
            EnviarSMSCierre,
            RepetirPedido,
            ShowBonosPendientes,
            TicketDescuento,
            MailOrPrint                              
        }
        
        /// <summary>
        /// The properties are declared in a different order from the enum, which has no effect.
        /// Each property selects its slot by its CommandId value, not by its position in the class,
        /// so OpenCashDrawer always uses slot 5.
        /// </summary>
        public static RoutedUICommand OpenCashDrawer
        {
            get
            {
                return _EnsureCommand(CommandId.OpenCashDrawer);
            }
        }

        //Here we replicate commands in a similar way to routed commands: we use properties
        public static RoutedUICommand OpenCashDesk
        {
            get
            {
                // Uses slot 1, the lowest index any member of this enum takes.
                return _EnsureCommand(CommandId.OpenCashDesk);
            }
        }
        
        public static RoutedUICommand CashUp
        {
            get
            {
                // CashUp is value 4 even though its getter comes before those of OutMoney (2) and
                // InMoney (3).
                return _EnsureCommand(CommandId.CashUp);
            }
        } 

        public static RoutedUICommand OutMoney
        {
            get
            {
                return _EnsureCommand(CommandId.OutMoney);
            }
        } 
        
        public static RoutedUICommand InMoney
        {
            get
            {
                return _EnsureCommand(CommandId.InMoney);
            }
        }         

        public static RoutedUICommand CancelPedido
        {
            get
            {
                return _EnsureCommand(CommandId.CancelPedido);
            }
        }

        public static RoutedUICommand SendPedido
        {
            get
            {
                return _EnsureCommand(CommandId.SendPedido);
            }
        }        

        public static RoutedUICommand BajoStock
        {
            get
            {
                return _EnsureCommand(CommandId.BajoStock);
            }
        }          
        
        public static RoutedUICommand CreateCompra
        {
            get
            {
                return _EnsureCommand(CommandId.CreateCompra);
            }
        }        

        public static RoutedUICommand FastTicketPago
        {
            get
            {
                return _EnsureCommand(CommandId.FastTicketPago);
            }
        }    
        
        public static RoutedUICommand TicketPago
        {
            get
            {
                return _EnsureCommand(CommandId.TicketPago);
            }
        }    
        
        public static RoutedUICommand TicketCancel
        {
            get
            {
                return _EnsureCommand(CommandId.TicketCancel);
            }
        }         
        
        public static RoutedUICommand SearchInDiary
        {
            get
            {
                return _EnsureCommand(CommandId.SearchInDiary);
            }
        }  
        
        public static RoutedUICommand TicketsHistory
        {
            get
            {
                return _EnsureCommand(CommandId.TicketsHistory);
            }
        }  
        
        public static RoutedUICommand AceptCompra
        {
            get
            {
                return _EnsureCommand(CommandId.AceptCompra);
            }
        }  
        
        public static RoutedUICommand PrintReportCaja
        {
            get
            {
                return _EnsureCommand(CommandId.PrintReportCaja);
            }
        }    
        
        public static RoutedUICommand EnviarSMSCierre
        {
            get
            {
                return _EnsureCommand(CommandId.EnviarSMSCierre);
            }
        }     
        
        public static RoutedUICommand RepetirPedido
        {
            get
            {
                return _EnsureCommand(CommandId.RepetirPedido);
            }
        }
        
        public static RoutedUICommand ShowBonosPendientes
        {
            get
            {
                return _EnsureCommand(CommandId.ShowBonosPendientes);
            }
        }   
         
        public static RoutedUICommand TicketDescuento
        {
            get
            {
                return _EnsureCommand(CommandId.TicketDescuento);
            }
        }   
        
        public static RoutedUICommand MailOrPrint
        {
            get
            {
                // MailOrPrint is value 21, so it uses the last slot of the 22-element array.
                return _EnsureCommand(CommandId.MailOrPrint);
            }
        }         

        //Ensure command is a private function that initializes each member of our internal commands
        //We use an internal enumerator to keep the code type-safe
        private static RoutedUICommand _EnsureCommand(CommandId idCommand)
        {
            // Locking SyncRoot makes the null check and the store one step. Two threads first
            // reading the same property end up sharing one stored command instead of each keeping
            // its own.
            lock (_internalCommands.SyncRoot)
            {
                if (_internalCommands[(byte)idCommand] == null)
                {
                    // For TicketPago (value 11) this builds a command with Text and Name both
                    // "TicketPago" and stores it in slot 11. Every later read of TicketPago
                    // returns that same object.
                    RoutedUICommand command = new RoutedUICommand(TpvCommands.GetUIText(idCommand), TpvCommands.GetPropertyName(idCommand), typeof(TpvCommands));                    
                    _internalCommands[(byte)idCommand] = command;                    
                }
            }           
            // This read is outside the lock. A filled slot is never set back to null, so it
            // returns the instance just stored or one stored by an earlier call.
            return _internalCommands[(byte)idCommand];
        }

        //GetPropertyName and GetUIText return text used for property identification and onscreen text rendering.
        private static string GetPropertyName(TpvCommands.CommandId commandid)
        {
            // Kept only when no case below matches. All 21 declared members have a case, so only a
            // number cast to CommandId with no member, such as 0, reaches the empty return.
            string name = string.Empty;

            switch (commandid)
            {
                // The cases are listed in a different order from the enum, with CashUp before
                // OutMoney. A switch matches on value, so this order does not change any result.
                case CommandId.OpenCashDesk: 
                    return "OpenCashDesk";
                case CommandId.CashUp: 
                    return "CashUp";
                case CommandId.OutMoney: 
                    return "OutMoney";
                case CommandId.InMoney: 
                    return "InMoney";     
                case CommandId.OpenCashDrawer: 
                    return "OpenCashDrawer";                       
                case CommandId.CancelPedido: 
                    return "CancelPedido";    
                case CommandId.SendPedido: 
                    return "SendPedido";  
                case CommandId.BajoStock: 
                    return "BajoStock"; 
                case CommandId.CreateCompra: 
                    return "CreateCompra";
                case CommandId.FastTicketPago: 
                    return "FastTicketPago"; 
                case CommandId.TicketPago: 
                    return "TicketPago";  
                case CommandId.TicketCancel: 
                    return "TicketCancel";  
                case CommandId.SearchInDiary: 
                    return "SearchInDiary"; 
                case CommandId.TicketsHistory: 
                    return "TicketsHistory"; 
                case CommandId.AceptCompra: 
                    return "AceptCompra";
                case CommandId.PrintReportCaja: 
                    return "PrintReportCaja";
                case CommandId.EnviarSMSCierre: 
                    return "EnviarSMSCierre";
                case CommandId.RepetirPedido: 
                    return "RepetirPedido";  
                case CommandId.ShowBonosPendientes: 
                    return "ShowBonosPendientes";   
                case CommandId.TicketDescuento: 
                    return "TicketDescuento";  
                case CommandId.MailOrPrint: 
                    return "MailOrPrint";                                                                              
            }
            return name;
        }

        /// <summary>
        /// Returns the same string as GetPropertyName for every member, so each command's Text
        /// equals its Name.
        /// </summary>
        private static string GetUIText(TpvCommands.CommandId commandid)
        {
            string name = string.Empty;

            switch (commandid)
            {
                case CommandId.OpenCashDesk: 
                    return "OpenCashDesk";
                case CommandId.CashUp: 
                    return "CashUp";
                case CommandId.OutMoney: 
                    return "OutMoney"; 
                case CommandId.InMoney: 
                    return "InMoney";      
                case CommandId.OpenCashDrawer:  
                    return "OpenCashDrawer";                       
                case CommandId.CancelPedido:  
                    return "CancelPedido";  
                case CommandId.SendPedido:  
                    return "SendPedido";   
                case CommandId.BajoStock:  
                    return "BajoStock"; 
                case CommandId.CreateCompra:  
                    return "CreateCompra";   
                case CommandId.FastTicketPago:  
                    return "FastTicketPago";   
                case CommandId.TicketPago:  
                    return "TicketPago";   
                case CommandId.TicketCancel:  
                    return "TicketCancel";    
                case CommandId.SearchInDiary:  
                    return "SearchInDiary";  
                case CommandId.TicketsHistory:  
                    return "TicketsHistory"; 
                case CommandId.AceptCompra:  
                    return "AceptCompra";   
                case CommandId.PrintReportCaja:  
                    return "PrintReportCaja";   
                case CommandId.EnviarSMSCierre:  
                    return "EnviarSMSCierre"; 
                case CommandId.RepetirPedido:  
                    return "RepetirPedido";
                case CommandId.ShowBonosPendientes:  
                    return "ShowBonosPendientes";    
                case CommandId.TicketDescuento:  
                    return "TicketDescuento";   
                case CommandId.MailOrPrint:  
                    return "MailOrPrint";                                                                  
            }
            // Reached only by a value outside 1 to 21; for every declared member the switch has
            // already returned.
            return name;
        }   

    }    
}

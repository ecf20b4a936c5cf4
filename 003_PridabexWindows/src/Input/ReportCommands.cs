/*
 * Provides fourteen commands as static RoutedUICommand properties, each built lazily on first read
 * and reused afterwards. A getter passes its CommandId member to _EnsureCommand, which indexes the
 * shared _internalCommands array by the member's byte value. When that slot is null, it builds a
 * RoutedUICommand owned by ReportCommands from GetUIText (display text) and GetPropertyName
 * (name). Both helpers map every member to its own identifier, so a command's Text and Name are
 * equal. Properties can be read in any order.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace Pridabex.Windows.Input
{
    public static class ReportCommands
    {
        /// <summary>
        /// The length comes from Enum.GetValues, 14 here, matching members 0 to 13, so each byte
        /// value indexes a slot. The array grows with the enum when members are added without
        /// explicit values.
        /// </summary>
        private static RoutedUICommand[] _internalCommands = new RoutedUICommand[System.Enum.GetValues(typeof(ReportCommands.CommandId)).Length];


        //Internal enumerator are used to keep track of each contextmenu item you add
        private enum CommandId: byte
        { 
            /// <summary>
            /// By default numbering YearView is 0 and GoToLastRegister is 13. These numbers are
            /// array indexes, so new members must keep the run from 0 without gaps for
            /// _EnsureCommand to stay inside the array.
            /// </summary>
            YearView,
            TrimestreView,
            MonthView,
            FortnightView,
            WeekView,
            DayView,
            Next,
            Prev,      
            GetReport,
            GoBack,
            ChangeView,
            ExportToExcel,
            BackToStartView,
            GoToLastRegister  
        }
        
        //Here we replicate commands in a similar way to routed commands: we use properties
        public static RoutedUICommand YearView
        {
            get
            {
                // Every getter in this class repeats this shape and forwards only its own
                // CommandId.
                return _EnsureCommand(CommandId.YearView);
            }
        }
        
        public static RoutedUICommand TrimestreView
        {
            get
            {
                return _EnsureCommand(CommandId.TrimestreView);
            }
        }

        public static RoutedUICommand MonthView
        {
            get
            {
                return _EnsureCommand(CommandId.MonthView);
            }
        } 
        
        public static RoutedUICommand FortnightView
        {
            get
            {
                return _EnsureCommand(CommandId.FortnightView);
            }
        }         
        
        public static RoutedUICommand WeekView
        {
            get
            {
                return _EnsureCommand(CommandId.WeekView);
            }
        } 
        
        public static RoutedUICommand DayView
        {
            get
            {
                return _EnsureCommand(CommandId.DayView);
            }
        } 
        
        public static RoutedUICommand Next
        {
            get
            {
                return _EnsureCommand(CommandId.Next);
            }
        } 
        
        public static RoutedUICommand Prev
        {
            get
            {
                return _EnsureCommand(CommandId.Prev);
            }
        }         

        public static RoutedUICommand GetReport
        {
            get
            {
                return _EnsureCommand(CommandId.GetReport);
            }
        }  

        public static RoutedUICommand GoBack
        {
            get
            {
                return _EnsureCommand(CommandId.GoBack);
            }
        }  
         
        public static RoutedUICommand ChangeView
        {
            get
            {
                return _EnsureCommand(CommandId.ChangeView);
            }
        }  
         
        public static RoutedUICommand ExportToExcel
        {
            get
            {
                return _EnsureCommand(CommandId.ExportToExcel);
            }
        }         
        
        public static RoutedUICommand BackToStartView
        {
            get
            {
                return _EnsureCommand(CommandId.BackToStartView);
            }
        }                

        /// <summary>
        /// Declared as RoutedCommand although _EnsureCommand returns a RoutedUICommand. The object
        /// is the same RoutedUICommand instance, but callers see the base type and must cast it to
        /// read Text.
        /// </summary>
        public static RoutedCommand GoToLastRegister
        {
            get
            {
                return _EnsureCommand(CommandId.GoToLastRegister);
            }
        }         
        
        //Ensure command is a private function that initializes each member of our internal commands
        //We use an internal enumerator to keep the code type-safe
        private static RoutedUICommand _EnsureCommand(CommandId idCommand)
        {
            // Locking SyncRoot around the null check and the store means the first concurrent
            // reads of one property end up sharing a single stored instance.
            lock (_internalCommands.SyncRoot)
            {
                if (_internalCommands[(byte)idCommand] == null)
                {
                    // Text comes first and name second. For GetReport (value 8) this builds a
                    // command with Text "GetReport" and Name "GetReport", owned by ReportCommands,
                    // and stores it in slot 8.
                    RoutedUICommand command = new RoutedUICommand(ReportCommands.GetUIText(idCommand), ReportCommands.GetPropertyName(idCommand), typeof(ReportCommands));                    
                    _internalCommands[(byte)idCommand] = command;                    
                }
            }           
            // This read sits outside the lock. A filled slot is never cleared, so it returns the
            // instance stored above or by an earlier call.
            return _internalCommands[(byte)idCommand];
        }

        //GetPropertyName and GetUIText return text used for property identification and onscreen text rendering.
        private static string GetPropertyName(ReportCommands.CommandId commandid)
        {
            // Returned only when no case matches. Each of the fourteen declared members has a
            // case, so only a CommandId cast from an unlisted number reaches this value.
            string name = string.Empty;

            switch (commandid)
            {
                case CommandId.YearView: 
                    return "YearView";
                case CommandId.TrimestreView: 
                    return "TrimestreView";
                case CommandId.MonthView: 
                    return "MonthView";
                 case CommandId.FortnightView: 
                return "FortnightView";                    
                case CommandId.WeekView: 
                    return "WeekView";
                case CommandId.DayView: 
                    return "DayView"; 
                case CommandId.Next: 
                    return "Next";
                case CommandId.Prev: 
                    return "Prev";                                         
                case CommandId.GetReport: 
                    return "GetReport";
                case CommandId.GoBack: 
                    return "GoBack";
                case CommandId.ChangeView: 
                    return "ChangeView";
                case CommandId.ExportToExcel: 
                    return "ExportToExcel";
                case CommandId.BackToStartView: 
                    return "BackToStartView";
                case CommandId.GoToLastRegister: 
                    return "GoToLastRegister";
            }
            return name;
        }

        private static string GetUIText(ReportCommands.CommandId commandid)
        {
            string name = string.Empty;

            switch (commandid)
            {
                case CommandId.YearView: 
                    return "YearView";
                case CommandId.TrimestreView: 
                    return "TrimestreView";
                case CommandId.MonthView:  
                    return "MonthView";
                case CommandId.FortnightView:  
                    return "FortnightView";                    
                case CommandId.WeekView:  
                    return "WeekView";                      
                case CommandId.DayView:  
                    return "DayView";   
                case CommandId.Next:  
                    return "Next"; 
                case CommandId.Prev:  
                    return "Prev";                                              
                case CommandId.GetReport:  
                    return "GetReport";      
                case CommandId.GoBack:  
                    return "GoBack";   
                case CommandId.ChangeView:  
                    return "ChangeView";
                case CommandId.ExportToExcel:  
                    return "ExportToExcel";      
                case CommandId.BackToStartView:  
                    return "BackToStartView";  
                case CommandId.GoToLastRegister:  
                    return "GoToLastRegister";                     
            }
            // Mirrors GetPropertyName case for case, so it falls through to the empty string under
            // the same condition.
            return name;
        } 
    }    
}

/*
 * Builds WPF routed UI commands lazily for six groups of screens: diary, client, employee, edit,
 * help and item. Each group is a class with its own private enum, an array that caches commands,
 * and two switches that supply text and names. A public static property passes its enum member to
 * the class's ensure method. That method casts the member to a byte, uses it as an index into the
 * array, and on the first request builds a RoutedUICommand from the two switches' strings. Later
 * requests return the cached instance, so every array's length must cover the largest enum value
 * in its class.
 */
namespace Pridabex.Windows.Input
{
	using System.Windows.Input;

	//#################################################//
	public static class DiaryCommands
	{
		/// <summary>
		/// One cache slot per CommandId value, indexed by the enum's byte value. The 18 slots match
		/// the 18 enum members, 0 to 17. A new member needs a larger array, or the first read of
		/// its property throws IndexOutOfRangeException.
		/// </summary>
		private static RoutedUICommand[] _internalCommands = new RoutedUICommand[18];//Numero de comandos

		/// <summary>
		/// Each property only forwards its enum member. The command is created on the first read,
		/// and every later read of the same property returns that same instance.
		/// </summary>
		public static RoutedUICommand MonthView
		{
			get{ return _EnsureCommand(CommandId.MonthView); }
		}

		public static RoutedUICommand WeekView
		{
			get{ return _EnsureCommand(CommandId.WeekView); }
		}

		public static RoutedUICommand DayView
		{
			get{ return _EnsureCommand(CommandId.DayView); }
		}

		public static RoutedUICommand ResourceView
		{
			get{ return _EnsureCommand(CommandId.ResourceView); }
		}

		public static RoutedUICommand GoToday
		{
			get{ return _EnsureCommand(CommandId.GoToday); }
		}

        public static RoutedUICommand DeleteCita
        {
            get { return _EnsureCommand(CommandId.DeleteCita); }
        }

		public static RoutedUICommand AddCita
		{
			get{ return _EnsureCommand(CommandId.AddCita); }
		}

        public static RoutedUICommand EnviarSMSCita
        {
            get { return _EnsureCommand(CommandId.EnviarSmsCita); }
        }

        public static RoutedUICommand EnviarMailCita
        {
            get { return _EnsureCommand(CommandId.EnviarMailCita); }
        }

		public static RoutedUICommand AlterServices
		{
			get{ return _EnsureCommand(CommandId.AlterServices); }
		}

        public static RoutedUICommand GroupAppoinment
        {
            get { return _EnsureCommand(CommandId.GroupAppoinment); }
        }

        public static RoutedUICommand AlterEmployee
        {
            get { return _EnsureCommand(CommandId.AlterEmployee); }
        }

        public static RoutedUICommand CreateTicket
        {
            get { return _EnsureCommand(CommandId.CreateTicket); }
        }

        public static RoutedUICommand GoToCliente
        {
            get { return _EnsureCommand(CommandId.GoToCliente); }
        }

        public static RoutedUICommand CreateClient
        {
            get { return _EnsureCommand(CommandId.CreateClient); }
        }

        public static RoutedUICommand AbstentCustomer
        {
            get { return _EnsureCommand(CommandId.AbstentCustomer); }
        }

        public static RoutedUICommand Print
        {
            get { return _EnsureCommand(CommandId.Print); }
        }

        public static RoutedUICommand PrintDia
        {
            get { return _EnsureCommand(CommandId.PrintDia); }
        }
		
		/// <summary>
		/// The null check and the store happen under one lock on the array, and an array's SyncRoot
		/// is the array itself. Two threads reading a property for the first time therefore cannot
		/// both store a command in the same slot. The final read sits outside the lock because a
		/// filled slot is never cleared or replaced. For example, DayView has value 2, so its
		/// command lives in _internalCommands[2]. The owner type handed to each command here is
		/// TpvCommands.
		/// </summary>
		private static RoutedUICommand _EnsureCommand(CommandId idCommand)
		{
			lock (_internalCommands.SyncRoot)
			{
				if (_internalCommands[(byte)idCommand] == null)
				{
					// Text comes first and Name second. The RoutedCommand base constructor rejects
					// an empty name with an ArgumentException, so a member missing from
					// GetPropertyName would fail here on its first read.
					RoutedUICommand uiCommand = new RoutedUICommand(
						GetUIText(idCommand),
						GetPropertyName(idCommand),
						typeof(TpvCommands)
						);
					_internalCommands[(byte)idCommand] = uiCommand;
				}
			}
			return _internalCommands[(byte)idCommand];
		}

		/// <summary>
		/// Supplies the command's Name, which matches the public property's spelling. Every enum
		/// member has a case, so the empty UIString fallback is returned only for a byte value
		/// outside the enum.
		/// </summary>
		private static string GetPropertyName(CommandId commandid)
		{
			string UIString = string.Empty;
			switch (commandid)
			{
				case CommandId.MonthView:
					return "MonthView";

				case CommandId.WeekView:
					return "WeekView";

				case CommandId.DayView:
					return "DayView";

				case CommandId.ResourceView:
					return "ResourceView";

				case CommandId.GoToday:
					return "GoToday";

                case CommandId.DeleteCita:
                    return "DeleteCita";

				case CommandId.AddCita:
					return "AddCita";
					
				// The enum member is spelled EnviarSmsCita, but the string follows the public
				// property EnviarSMSCita.
				case CommandId.EnviarSmsCita:
                    return "EnviarSMSCita";

                case CommandId.EnviarMailCita:
                    return "EnviarMailCita";

				case CommandId.AlterServices:
					return "AlterServices";

                case CommandId.GroupAppoinment:
                    return "GroupAppoinment";

				case CommandId.AlterEmployee:
					return "AlterEmployee";

                case CommandId.CreateTicket:
                    return "CreateTicket";

                case CommandId.GoToCliente:
                    return "GoToCliente";

                case CommandId.CreateClient:
                    return "CreateClient";

                case CommandId.AbstentCustomer:
                    return "AbstentCustomer";

                case CommandId.Print:
                    return "Print";

                case CommandId.PrintDia:
                    return "PrintDia";
			}
			return UIString;
		}

		/// <summary>
		/// Supplies the Text argument, which WPF controls such as MenuItem can show when no header
		/// is set. It returns the same string as GetPropertyName for every member, so a change to
		/// one switch and not the other makes Text and Name differ for that command.
		/// </summary>
		private static string GetUIText(CommandId commandid)
		{
			string UIString = string.Empty;
			switch (commandid)
			{
				case CommandId.MonthView:
					return "MonthView";

				case CommandId.WeekView:
					return "WeekView";

				case CommandId.DayView:
					return "DayView";

				case CommandId.ResourceView:
					return "ResourceView";

				case CommandId.GoToday:
					return "GoToday";

                case CommandId.DeleteCita:
                    return "DeleteCita";

				case CommandId.AddCita:
					return "AddCita";
					
				case CommandId.EnviarSmsCita:
                    return "EnviarSMSCita";

                case CommandId.EnviarMailCita:
                    return "EnviarMailCita";

				case CommandId.AlterServices:
					return "AlterServices";

                case CommandId.GroupAppoinment:
                    return "GroupAppoinment";

				case CommandId.AlterEmployee:
					return "AlterEmployee";

                case CommandId.CreateTicket:
                    return "CreateTicket";

                case CommandId.GoToCliente:
                    return "GoToCliente";

                case CommandId.CreateClient:
                    return "CreateClient";

                case CommandId.AbstentCustomer:
                    return "AbstentCustomer";

                case CommandId.Print:
                    return "Print";

                case CommandId.PrintDia:
                    return "PrintDia";
			}
			return UIString;
		}

		/// <summary>
		/// Declaration order fixes each member's array index, and property order plays no part.
		/// GroupAppoinment is declared last, so it is index 17, even though its property sits right
		/// after AlterServices. Inserting a member in the middle shifts every later index up by
		/// one. This is harmless only because the cache is filled at run time and the indexes are
		/// never stored elsewhere.
		/// </summary>
		private enum CommandId : byte
		{
			MonthView,
			WeekView,
			DayView,
			ResourceView,
			GoToday,
            DeleteCita,
			AddCita,
            EnviarSmsCita,
            EnviarMailCita,
			AlterServices,
            AlterEmployee,
            CreateTicket,
            GoToCliente,
            CreateClient,
            AbstentCustomer,
            Print,
            PrintDia,
            GroupAppoinment
		}
	}
	//#################################################//

	//#################################################//
	public static class ClienteCommands
	{
		/// <summary>
		/// Fourteen slots for the fourteen members 0 to 13 of this class's CommandId. Disminuir,
		/// the last member, uses index 13.
		/// </summary>
		private static RoutedUICommand[] _internalCommands = new RoutedUICommand[14];//Numero de comandos
        
        /// <summary>
        /// ViewTicket is the first property here, but its enum value is 1. Property order and cache
        /// index are unrelated.
        /// </summary>
        public static RoutedUICommand ViewTicket
        {
            get{ return _EnsureCommand(CommandId.ViewTicket); }
        }

        public static RoutedUICommand DeleteFoto
        {
            get{ return _EnsureCommand(CommandId.DeleteFoto); }
        }

        public static RoutedUICommand ViewServiciosPendientes
        {
            get{ return _EnsureCommand(CommandId.ViewServiciosPendientes); }
        }

        public static RoutedUICommand EnviarSMS
        {
            get { return _EnsureCommand(CommandId.EnviarSms); }
        }

        public static RoutedUICommand EnviarEmail
        {
            get { return _EnsureCommand(CommandId.EnviarEmail); }
        }

        public static RoutedUICommand HistorialSaldo
        {
            get { return _EnsureCommand(CommandId.HistorialSaldo); }
        }

        public static RoutedUICommand HistorialPuntos
        {
            get { return _EnsureCommand(CommandId.HistorialPuntos); }
        }

        public static RoutedUICommand ProximasCitas
        {
            get { return _EnsureCommand(CommandId.ProximasCitas); }
        }

        public static RoutedUICommand LinkFacebook
        {
            get { return _EnsureCommand(CommandId.LinkFacebook); }
        }

        public static RoutedUICommand LinkTwitter
        {
            get { return _EnsureCommand(CommandId.LinkTwitter); }
        }

        public static RoutedUICommand Next
        {
            get { return _EnsureCommand(CommandId.Next); }
        }

        public static RoutedUICommand Back
        {
            get { return _EnsureCommand(CommandId.Back); }
        }

        public static RoutedUICommand Aumentar
        {
            get { return _EnsureCommand(CommandId.Aumentar); }
        }

        public static RoutedUICommand Disminuir
        {
            get { return _EnsureCommand(CommandId.Disminuir); }
        }
		
		/// <summary>
		/// Same lazy create-under-lock steps as the diary group. Each command here is registered
		/// with ClienteCommands as its owner type, and the instance is stored before the lock is
		/// released.
		/// </summary>
		private static RoutedUICommand _EnsureCommand(CommandId idCommand)
		{
			lock (_internalCommands.SyncRoot)
			{
				if (_internalCommands[(byte)idCommand] == null)
				{
					RoutedUICommand uiCommand = new RoutedUICommand(
						GetUIText(idCommand),
						GetPropertyName(idCommand),
						typeof(ClienteCommands)
						);
					_internalCommands[(byte)idCommand] = uiCommand;
				}
			}
			return _internalCommands[(byte)idCommand];
		}

		/// <summary>
		/// The cases are listed in a different order from the enum. A switch matches by value, so
		/// the order has no effect. What matters is that all fourteen members keep a case.
		/// </summary>
		private static string GetPropertyName(CommandId commandid)
		{
			string UIString = string.Empty;
			switch (commandid)
			{
				case CommandId.DeleteFoto:
					return "DeleteFoto";

                case CommandId.ViewTicket:
                    return "ViewTicket";
                
                case CommandId.ViewServiciosPendientes:
					return "ViewServiciosPendientes";
			
                case CommandId.EnviarSms:
					return "EnviarSMS";
            
                case CommandId.HistorialSaldo:
					return "HistorialSaldo";

                case CommandId.HistorialPuntos:
                    return "HistorialPuntos";

                case CommandId.ProximasCitas:
                    return "ProximasCitas";

                // EnviarEmail is value 7 even though its case comes after ProximasCitas and before
                // the two link cases. Each case is independent of its neighbours.
                case CommandId.EnviarEmail:
                    return "EnviarEmail";


                case CommandId.LinkFacebook:
                    return "LinkFacebook";

                case CommandId.LinkTwitter:
                    return "LinkTwitter";
                
                case CommandId.Next:
                    return "Next";

                case CommandId.Back:
                    return "Back";

                case CommandId.Aumentar:
                    return "Aumentar";

                case CommandId.Disminuir:
                    return "Disminuir";
			}
			return UIString;
		}

		/// <summary>
		/// Returns the label text for each of the fourteen members. The strings are identical to
		/// GetPropertyName, so EnviarSms yields "EnviarSMS" in both places.
		/// </summary>
		private static string GetUIText(CommandId commandid)
		{
			string UIString = string.Empty;
			switch (commandid)
			{
				case CommandId.DeleteFoto:
					return "DeleteFoto";

				case CommandId.ViewTicket:
					return "ViewTicket";

				case CommandId.ViewServiciosPendientes:
					return "ViewServiciosPendientes";
                
                case CommandId.EnviarSms:
                    return "EnviarSMS";

                case CommandId.HistorialSaldo:
                    return "HistorialSaldo";

                case CommandId.HistorialPuntos:
                    return "HistorialPuntos";

                case CommandId.ProximasCitas:
                    return "ProximasCitas";

                case CommandId.EnviarEmail:
                    return "EnviarEmail";


                case CommandId.LinkFacebook:
                    return "LinkFacebook";

                case CommandId.LinkTwitter:
                    return "LinkTwitter";

                case CommandId.Next:
                    return "Next";

                case CommandId.Back:
                    return "Back";

                case CommandId.Aumentar:
                    return "Aumentar";

                case CommandId.Disminuir:
                    return "Disminuir";
			}
			return UIString;
		}

		/// <summary>
		/// Members take values 0 to 13 in declaration order. DeleteFoto is 0 and ViewTicket is 1,
		/// the reverse of their property order.
		/// </summary>
		private enum CommandId : byte
		{
            DeleteFoto,
			ViewTicket,
            ViewServiciosPendientes,
            EnviarSms,
            HistorialSaldo,
            HistorialPuntos,
            ProximasCitas,
            EnviarEmail,
            LinkFacebook,
            LinkTwitter,
            Next,
            Back,
            Aumentar,
            Disminuir
		}
	}
	//#################################################//
	
	//#################################################//
	class EmpleadoCommands
	{
		/// <summary>
		/// The class has no access modifier and is not static, so it is visible only inside its
		/// assembly, though all its members are static. Ten slots cover members 0 to 9, and Color,
		/// the last member, is index 9.
		/// </summary>
		private static RoutedUICommand[] _internalCommands = new RoutedUICommand[10];//Numero de comandos
        
        public static RoutedUICommand CreatePago
        {
            get{ return _EnsureCommand(CommandId.CreatePago); }
        }


        public static RoutedUICommand EnviarSMS
        {
            get{ return _EnsureCommand(CommandId.EnviarSMS); }
        }

        public static RoutedUICommand EnviarMail
        {
            get { return _EnsureCommand(CommandId.EnviarMail); }
        }

        public static RoutedUICommand HistorialSaldo
        {
            get{ return _EnsureCommand(CommandId.HistorialSaldo); }
        }

        public static RoutedUICommand Next
        {
            get { return _EnsureCommand(CommandId.Next); }
        }

        public static RoutedUICommand Back
        {
            get { return _EnsureCommand(CommandId.Back); }
        }

        public static RoutedUICommand Aumentar
        {
            get { return _EnsureCommand(CommandId.Aumentar); }
        }

        public static RoutedUICommand Disminuir
        {
            get { return _EnsureCommand(CommandId.Disminuir); }
        }

        public static RoutedUICommand ResetPassword
        {
            get { return _EnsureCommand(CommandId.ResetPassword); }
        }

        public static RoutedUICommand color
        {
            get { return _EnsureCommand(CommandId.Color); }
        }
		
		/// <summary>
		/// Creates each employee command once, owned by EmpleadoCommands. A second read finds the
		/// slot already filled inside the lock and skips construction.
		/// </summary>
		private static RoutedUICommand _EnsureCommand(CommandId idCommand)
		{
			lock (_internalCommands.SyncRoot)
			{
				if (_internalCommands[(byte)idCommand] == null)
				{
					RoutedUICommand uiCommand = new RoutedUICommand(
						GetUIText(idCommand),
						GetPropertyName(idCommand),
						typeof(EmpleadoCommands)
						);
					_internalCommands[(byte)idCommand] = uiCommand;
				}
			}
			return _internalCommands[(byte)idCommand];
		}

		/// <summary>
		/// Returns the name for each of the ten members. The case order follows the enum, but only
		/// the values decide the match.
		/// </summary>
		private static string GetPropertyName(CommandId commandid)
		{
			string UIString = string.Empty;
			switch (commandid)
			{
                
				case CommandId.CreatePago:
					return "CreatePago";
			
                case CommandId.EnviarSMS:
					return "EnviarSMS";
            
                case CommandId.HistorialSaldo:
                    return "HistorialSaldo";

                case CommandId.EnviarMail:
                    return "EnviarMail";

                case CommandId.Next:
                    return "Next";

                case CommandId.Back:
                    return "Back";

                case CommandId.Aumentar:
                    return "Aumentar";

                case CommandId.Disminuir:
                    return "Disminuir";

                case CommandId.ResetPassword:
                    return "ResetPassword";

                case CommandId.Color:
                    return "Color";
			}
			return UIString;
		}
		
		/// <summary>
		/// Gives the same strings as GetPropertyName. For example, HistorialSaldo, value 2, yields
		/// "HistorialSaldo" as both Text and Name.
		/// </summary>
		private static string GetUIText(CommandId commandid)
		{
			string UIString = string.Empty;
			switch (commandid)
			{
                
				case CommandId.CreatePago:
					return "CreatePago";
			
                case CommandId.EnviarSMS:
					return "EnviarSMS";
            
                case CommandId.HistorialSaldo:
                    return "HistorialSaldo";

                case CommandId.EnviarMail:
                    return "EnviarMail";

                case CommandId.Next:
                    return "Next";

                case CommandId.Back:
                    return "Back";

                case CommandId.Aumentar:
                    return "Aumentar";

                case CommandId.Disminuir:
                    return "Disminuir";

                case CommandId.ResetPassword:
                    return "ResetPassword";

                case CommandId.Color:
                    return "Color";
			}
			return UIString;
		}
		
		/// <summary>
		/// CreatePago is 0 and Color is 9. The public property for Color is named color, and it
		/// maps here through CommandId.Color.
		/// </summary>
		private enum CommandId : byte
		{
            CreatePago,
            EnviarSMS,
            HistorialSaldo,
            EnviarMail,
            Next,
            Back,
            Aumentar,
            Disminuir,
            ResetPassword,
            Color
		}
	}
	//#################################################//
	
	//#################################################//
	public static class EditCommands
    {
        /// <summary>
        /// Eight slots, but only indexes 1 to 7 are used, because CommandId starts at 1. Slot 0
        /// stays null, since no property passes a value of 0.
        /// </summary>
        private static RoutedUICommand[] _internalCommands = new RoutedUICommand[8];//Numero de comandos

        public static RoutedUICommand NewElement
        {
            get { return _EnsureCommand(CommandId.NewElement); }
        }

        public static RoutedUICommand DeleteElement
        {
            get { return _EnsureCommand(CommandId.DeleteElement); }
        }

        public static RoutedUICommand CreateOrder
        {
            get { return _EnsureCommand(CommandId.CreateOrder); }
        }

        public static RoutedUICommand FastTicket
        {
            get { return _EnsureCommand(CommandId.FastTicket); }
        }

        public static RoutedUICommand CreateTicketCliente
        {
            get { return _EnsureCommand(CommandId.CreateTicketCliente); }
        }

        public static RoutedUICommand CreatePurchase
        {
            get { return _EnsureCommand(CommandId.CreatePurchase); }
        }

        public static RoutedUICommand SwitchSearchZone
        {
            get { return _EnsureCommand(CommandId.SwitchSearchZone); }
        }

        /// <summary>
        /// Same lazy pattern as the other groups. The owner type given to each edit command is
        /// TpvCommands.
        /// </summary>
        private static RoutedUICommand _EnsureCommand(CommandId idCommand)
        {
            lock (_internalCommands.SyncRoot)
            {
                if (_internalCommands[(byte)idCommand] == null)
                {
                    RoutedUICommand uiCommand = new RoutedUICommand(
                        GetUIText(idCommand),
                        GetPropertyName(idCommand),
                        typeof(TpvCommands)
                        );
                    _internalCommands[(byte)idCommand] = uiCommand;
                }
            }
            return _internalCommands[(byte)idCommand];
        }

        /// <summary>
        /// Seven cases, one per member. The order does not follow the enum values, which has no
        /// effect on matching.
        /// </summary>
        private static string GetPropertyName(CommandId commandid)
        {
            string UIString = string.Empty;
            switch (commandid)
            {
                case CommandId.NewElement:
                    return "NewElement";

                case CommandId.DeleteElement:
                    return "DeleteElement";

                case CommandId.SwitchSearchZone:
                    return "SwitchSearchZone";

                case CommandId.CreateOrder:
                    return "CreateOrder";

                case CommandId.CreatePurchase:
                    return "CreatePurchase";

                case CommandId.FastTicket:
                    return "FastTicket";

                case CommandId.CreateTicketCliente:
                    return "CreateTicketCliente";
            }
            return UIString;
        }

        /// <summary>
        /// Supplies the Text for each of the seven edit commands, using the same strings as
        /// GetPropertyName.
        /// </summary>
        private static string GetUIText(CommandId commandid)
        {
            string UIString = string.Empty;
            switch (commandid)
            {
                case CommandId.NewElement:
                    return "NewElement";

                case CommandId.DeleteElement:
                    return "DeleteElement";

                case CommandId.SwitchSearchZone:
                    return "SwitchSearchZone";

                case CommandId.CreateOrder:
                    return "CreateOrder";

                case CommandId.CreatePurchase:
                    return "CreatePurchase";

                case CommandId.FastTicket:
                    return "FastTicket";

                case CommandId.CreateTicketCliente:
                    return "CreateTicketCliente";
            }
            return UIString;
        }

        /// <summary>
        /// The explicit values 1 to 7 set the cache indexes directly. DeleteElement is listed last
        /// but its value is 7, the highest index the 8-element array allows. A member valued 8 or
        /// more would need a larger array.
        /// </summary>
        private enum CommandId : byte
        {
            NewElement = 1,
            SwitchSearchZone = 2,
            CreateOrder = 3,
            CreatePurchase = 4,
            FastTicket = 5,
            CreateTicketCliente = 6,
            DeleteElement = 7,
        }
    }
    //#################################################//
    
    
    //#################################################//
    public static class HelpCommands
    {
        /// <summary>
        /// Seven slots for GoBack through DownloadSupport, indexes 0 to 6. Because the field is
        /// readonly, this array, which is also the lock object, cannot be replaced.
        /// </summary>
        private static readonly RoutedUICommand[] InternalCommands = new RoutedUICommand[7];
        
        /// <summary>
        /// The properties in this class call EnsureCommand without the leading underscore. It does
        /// the same lookup as in the other groups.
        /// </summary>
        public static RoutedUICommand GoBack
        {
            get{ return EnsureCommand(CommandId.GoBack); }
        }

        public static RoutedUICommand VerAyuda
        {
            get{ return EnsureCommand(CommandId.VerAyuda); }
        }

        public static RoutedUICommand Contactar
        {
            get{ return EnsureCommand(CommandId.Contactar); }
        }

        public static RoutedUICommand Soporte
        {
            get{ return EnsureCommand(CommandId.Soporte); }
        }

        public static RoutedUICommand Videos
        {
            get{ return EnsureCommand(CommandId.Videos); }
        }

        public static RoutedUICommand PaginaWeb
        {
            get{ return EnsureCommand(CommandId.PaginaWeb); }
        }

        public static RoutedUICommand DownloadSupport
        {
            get{ return EnsureCommand(CommandId.DownloadSupport); }
        }
		
		/// <summary>
		/// Builds each help command lazily with HelpCommands as owner type. After that, later reads
		/// of GoBack, VerAyuda and the rest return the stored instance.
		/// </summary>
		private static RoutedUICommand EnsureCommand(CommandId idCommand)
		{
			lock (InternalCommands.SyncRoot)
			{
				if (InternalCommands[(byte)idCommand] == null)
				{
					var uiCommand = new RoutedUICommand(
                        GetUiText(idCommand),
						GetPropertyName(idCommand),
						typeof(HelpCommands));
					InternalCommands[(byte)idCommand] = uiCommand;
				}
			}
			return InternalCommands[(byte)idCommand];
		}

		/// <summary>
		/// Maps each of the seven members to its property's name. The empty uiString fallback
		/// applies only to a byte value outside the enum.
		/// </summary>
		private static string GetPropertyName(CommandId commandid)
		{
			string uiString = string.Empty;
			switch (commandid)
			{
				case CommandId.GoBack:
					return "GoBack";

				case CommandId.VerAyuda:
					return "VerAyuda";
				
                case CommandId.Contactar:
					return "Contactar";

                case CommandId.Soporte:
					return "Soporte";
					
				case CommandId.Videos:
					return "Videos";
					
				case CommandId.PaginaWeb:
					return "PaginaWeb";

                case CommandId.DownloadSupport:
                    return "DownloadSupport";
			}
			return uiString;
		}

		/// <summary>
		/// Supplies the Text for each help command, using the same strings as GetPropertyName.
		/// </summary>
		private static string GetUiText(CommandId commandid)
		{
	        string uiString = string.Empty;
			switch (commandid)
			{
				case CommandId.GoBack:
					return "GoBack";

				case CommandId.VerAyuda:
					return "VerAyuda";

                case CommandId.Contactar:
                    return "Contactar";

                case CommandId.Soporte:
                    return "Soporte";
					
				case CommandId.Videos:
					return "Videos";
					
				case CommandId.PaginaWeb:
					return "PaginaWeb";

                case CommandId.DownloadSupport:
                    return "DownloadSupport";
			}
			return uiString;
		}

        /// <summary>
        /// Values run 0 to 6 in declaration order. The trailing comma after DownloadSupport adds no
        /// member.
        /// </summary>
        private enum CommandId : byte
        {
            GoBack,
            VerAyuda,
            Contactar,
            Soporte,
            Videos,
            PaginaWeb,
            DownloadSupport,
        }
    }
    //#################################################//
    
    //#################################################//
	class ItemCommands
	{
		/// <summary>
		/// No access modifier and not static, so the class is visible only inside its assembly.
		/// Eleven slots cover members 0 to 10, and Delete, the last, is index 10.
		/// </summary>
		private static RoutedUICommand[] _internalCommands = new RoutedUICommand[11];//Numero de comandos
        
        public static RoutedUICommand ModificarPrecio
        {
            get{ return _EnsureCommand(CommandId.ModificarPrecio); }
        }

        public static RoutedUICommand Exportar
        {
            get{ return _EnsureCommand(CommandId.Exportar); }
        }

        public static RoutedUICommand ModificarAceptar
        {
            get{ return _EnsureCommand(CommandId.ModificarAceptar); }
        }

        public static RoutedUICommand ModificarCancelar
        {
            get{ return _EnsureCommand(CommandId.ModificarCancelar); }
        }

        public static RoutedUICommand ModificarVolver
        {
            get { return _EnsureCommand(CommandId.ModificarVolver); }
        }

        public static RoutedUICommand ViewTicket
        {
            get{ return _EnsureCommand(CommandId.ViewTicket); }
        }

        public static RoutedUICommand Next
        {
            get { return _EnsureCommand(CommandId.Next); }
        }

        public static RoutedUICommand Back
        {
            get { return _EnsureCommand(CommandId.Back); }
        }

        public static RoutedUICommand Aumentar
        {
            get { return _EnsureCommand(CommandId.Aumentar); }
        }

        public static RoutedUICommand Disminuir
        {
            get { return _EnsureCommand(CommandId.Disminuir); }
        }

        public static RoutedUICommand Delete
        {
            get{ return _EnsureCommand(CommandId.Delete); }
        }
		
		/// <summary>
		/// Creates each item command once under the array's lock, owned by ItemCommands, and
		/// returns the cached slot on every later call.
		/// </summary>
		private static RoutedUICommand _EnsureCommand(CommandId idCommand)
		{
			lock (_internalCommands.SyncRoot)
			{
				if (_internalCommands[(byte)idCommand] == null)
				{
					RoutedUICommand uiCommand = new RoutedUICommand(
						GetUIText(idCommand),
						GetPropertyName(idCommand),
						typeof(ItemCommands)
						);
					_internalCommands[(byte)idCommand] = uiCommand;
				}
			}
			return _internalCommands[(byte)idCommand];
		}

		/// <summary>
		/// Maps each of the eleven members to its property's name. ModificarVolver, value 4, yields
		/// "ModificarVolver".
		/// </summary>
		private static string GetPropertyName(CommandId commandid)
		{
			string UIString = string.Empty;
			switch (commandid)
			{
				case CommandId.ModificarPrecio:
					return "ModificarPrecio";

				case CommandId.Exportar:
					return "Exportar";
				
                case CommandId.ModificarAceptar:
					return "ModificarAceptar";

                case CommandId.ModificarCancelar:
					return "ModificarCancelar";
					
				case CommandId.ModificarVolver:
					return "ModificarVolver";
                
                case CommandId.ViewTicket:
                    return "ViewTicket";

                case CommandId.Next:
                    return "Next";

                case CommandId.Back:
                    return "Back";

                case CommandId.Aumentar:
                    return "Aumentar";

                case CommandId.Disminuir:
                    return "Disminuir";
                    
                case CommandId.Delete:
					return "Delete";
			}
			return UIString;
		}

		/// <summary>
		/// Returns the label text for each item command, the same string as its Name.
		/// </summary>
		private static string GetUIText(CommandId commandid)
		{
			string UIString = string.Empty;
			switch (commandid)
			{
				case CommandId.ModificarPrecio:
					return "ModificarPrecio";

				case CommandId.Exportar:
					return "Exportar";
				
                case CommandId.ModificarAceptar:
					return "ModificarAceptar";

                case CommandId.ModificarCancelar:
					return "ModificarCancelar";
					
				case CommandId.ModificarVolver:
					return "ModificarVolver";
                
                case CommandId.ViewTicket:
                    return "ViewTicket";

                case CommandId.Next:
                    return "Next";

                case CommandId.Back:
                    return "Back";

                case CommandId.Aumentar:
                    return "Aumentar";

                case CommandId.Disminuir:
                    return "Disminuir";

                case CommandId.Delete:
                    return "Delete";
            }
			return UIString;
		}
		
		/// <summary>
		/// Declaration order sets the indexes. ModificarPrecio is 0 and Delete is 10, so a member
		/// added before Delete shifts Delete to 11, which the 11-slot array cannot hold.
		/// </summary>
		private enum CommandId : byte
		{
            ModificarPrecio,
			Exportar,
            ModificarAceptar,
            ModificarCancelar,
			ModificarVolver,
            ViewTicket,
            Next,
            Back,
            Aumentar,
            Disminuir,
            Delete
		}
	}
    //#################################################//
}

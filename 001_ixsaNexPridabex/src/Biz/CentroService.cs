/*
 * Runs the salon's business operations on top of two data paths inherited from CommonService:
 * table classes named …RowDAL with Get, GetList, Insert, Update and Delete, and stored-procedure
 * wrappers in SPs. Most public methods check their input and then make one DAL or SPs call; a few
 * chain several. Creating an employee who is also a client, and recording a client balance
 * movement with its payments, each run inside one TransactionScope. Appointment edits first match
 * the incoming services against the stored ones, then recompute every service's times before
 * writing. Calendar lookups fall back to the default shift type whenever a date has no row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.DalCompact;
using NLog;
using ixsaNex.Pridabex.Biz.Entity;

namespace ixsaNex.Pridabex.Biz
{
	/// <summary>
	/// Declares no fields, so no state is kept between calls; each public method works only through
	/// the inherited DAL, SPs and Update members, and callers control the order of calls.
	/// </summary>
	public class CentroService : CommonService, ICentro
	{
		#region Empleado
		/// <summary>
		/// The out key is filled before anything is written, so it carries the generated ID even
		/// when an insert then throws.
		/// </summary>
		public void AddEmpleado(EmpleadoRow empleado, out EmpleadoRowKey empleadoKey)
		{
			empleadoKey = new EmpleadoRowKey();
            
			// A caller-supplied ID is kept; only Guid.Empty is replaced, so the same ID can be
			// prepared in advance and reused elsewhere.
			if (empleado.EmpleadoID == Guid.Empty)
			{
				empleado.EmpleadoID = Guid.NewGuid();
			}
			empleadoKey.EmpleadoID = empleado.EmpleadoID;
			// Zero is the unset value of the profile ID, so any employee created without a profile
			// gets profile 3.
			if (empleado.PerfilSeguridadID == 0)
			{
                empleado.PerfilSeguridadID = 3; //PerfilSeguridad_DAL.PerfilSeguridadID.Vendedor y 1 = Admin
			}
			// The client insert and the employee insert commit together; if either throws,
			// Complete is never reached and both are rolled back.
			using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required))
			{
				if (empleado.EsCliente == true)
				{
					// The client row reuses the employee's ID as ClienteID, so both records of the
					// same person share one key.
					ClienteRow clienteRow = new ClienteRow() {
						ClienteID = empleadoKey.EmpleadoID,
						Activo = empleado.Activo,
						Apellidos = empleado.Apellidos,
						Cp = empleado.Cp,
						Domicilio = empleado.Domicilio,
						Email = empleado.Email,
						Nif = empleado.Nif,
						Nombre = empleado.Nombre,
						Provincia = empleado.Provincia,
						Poblacion = empleado.Municipio,
						TelefonoFijo = empleado.TelefonoFijo,
						TelefonoMovil = empleado.TelefonoMovil
					};

					ClienteRowDAL.Insert(clienteRow);
				}
				// Any Password set by the caller is overwritten here with the result of
				// Utilities.EncryptPassword for an empty string.
				empleado.Password = Utilities.EncryptPassword("");
				EmpleadoRowDAL.Insert(empleado);

				ts.Complete();
			}
		}

		/// <summary>
		/// Builds the full employee in three reads: the base row from the DAL, then the weekly
		/// schedule and the commissions from SPs, both keyed by the EmpleadoID just loaded.
		/// </summary>
		public Empleado GetEmpleado(EmpleadoRowKey empleadoKey)
		{
			Empleado empl = new Empleado();
			EmpleadoRowDAL.Get(empleadoKey, empl);
			empl.Horario = SPs.GetEmpleadoHorarioByEmpleado(empl.EmpleadoID);
			empl.Comisiones = SPs.GetEmpleadoComisionByEmpleado(empl.EmpleadoID);

			return empl;
		}

		/// <summary>
		/// Dia must be 1 to 7 and start must not be after end; the new slot is then compared only
		/// with that employee's slots on the same Dia.
		/// </summary>
		public void AddEmpleadoHorario(EmpleadoHorarioRow empleadoHorario, out EmpleadoHorarioRowKey empleadoHorarioKey)
		{
			empleadoHorarioKey = new EmpleadoHorarioRowKey();
			if (empleadoHorario.Dia < 1 || empleadoHorario.Dia > 7)
			{
				throw new ArgumentException("El dia debe de estar comprendido entre 1 y 7", "Dia");
			}
			if (empleadoHorario.HoraInicio > empleadoHorario.HoraFin)
			{
				throw new ArgumentException("La hora inicial debe ser anterior a la final", "HoraInicio");
			}
			// All three tests use strict comparisons, so a slot that only touches an existing one
			// (9:00–12:00 next to 12:00–14:00) passes.
			foreach (EmpleadoHorarioRow hor in SPs.GetEmpleadoHorarioByEmpleado(empleadoHorario.EmpleadoID).Where(hor => hor.Dia == empleadoHorario.Dia))
			{
				// An existing slot that starts before and ends after the new one: 8:00–13:00
				// against a new 9:00–12:00 is rejected.
				if (hor.HoraInicio < empleadoHorario.HoraInicio && hor.HoraFin > empleadoHorario.HoraFin)
				{
					throw new ArgumentException("Existe un horario que se solapa con el que intenta introducir");
				}
				// Any existing slot that starts before the new end and ends after the new start:
				// 10:00–13:00 or 10:00–11:00 against a new 9:00–12:00 is rejected.
				if (hor.HoraInicio < empleadoHorario.HoraFin && hor.HoraFin > empleadoHorario.HoraInicio)
				{
					throw new ArgumentException("Existe un horario que se solapa con el que intenta introducir");
				}
				// An existing slot that starts before the new one and ends inside it: 8:00–10:00
				// against a new 9:00–12:00 is rejected.
				if (hor.HoraInicio < empleadoHorario.HoraInicio && hor.HoraFin > empleadoHorario.HoraInicio && hor.HoraFin < empleadoHorario.HoraFin)
				{
					throw new ArgumentException("Existe un horario que se solapa con el que intenta introducir");
				}
			}
			EmpleadoHorarioRowDAL.Insert(empleadoHorario);
			// The key is read from the row after Insert, which relies on the DAL writing the
			// generated ID back onto empleadoHorario.
			empleadoHorarioKey.EmpleadoHorarioID = empleadoHorario.EmpleadoHorarioID;
		}

		public void DeleteEmpleadoHorario(EmpleadoHorarioRowKey empleadoHorarioKey)
		{
			EmpleadoHorarioRowDAL.Delete(empleadoHorarioKey);
		}

		/// <summary>
		/// Both percentages must be strictly positive; zero is rejected as well as negatives, so a
		/// commission of zero cannot be stored.
		/// </summary>
		public void AddEmpleadoComision(EmpleadoComisionRow empleadoComision, out EmpleadoComisionRowKey empleadoComisionKey)
		{
			empleadoComisionKey = new EmpleadoComisionRowKey();
			if (empleadoComision.EmpleadoID == Guid.Empty)
			{
				throw new ArgumentException("Es necesario indicar el Empleado al que se introduce Comision", "EmpleadoID");
			}
			if (empleadoComision.PorcProducto <= 0)
			{
				throw new ArgumentException("El porcentaje de la Comisión debe ser mayor que 0", "Porcentaje Producto");
			}
			if (empleadoComision.PorcServicio <= 0)
			{
				throw new ArgumentException("El porcentaje de la Comisión debe ser mayor que 0", "Porcentaje Servicio");
			}
			EmpleadoComisionRowDAL.Insert(empleadoComision);
			empleadoComisionKey.EmpleadoComisionID = empleadoComision.EmpleadoComisionID;
		}

		public void DeleteEmpleadoComision(EmpleadoComisionRowKey empleadoComisionKey)
		{
			EmpleadoComisionRowDAL.Delete(empleadoComisionKey);
		}

		/// <summary>
		/// Every filter becomes a prefix pattern, for example "Gar" becomes "Gar%"; an empty filter
		/// becomes "%", which matches everything, so leaving a field blank does not restrict the
		/// search.
		/// </summary>
		public List<EmpleadoSearchResult> SearchEmpleado(
			string nombre,
			string apellidos,
			string telefonoFijo,
			string telefonoMovil,
			string nif,
			bool? activos,
			int page,
			int itemCount)
		{
			nombre = string.Format("{0}%", nombre);
			apellidos = string.Format("{0}%", apellidos);
			telefonoFijo = string.Format("{0}%", telefonoFijo);
			telefonoMovil = string.Format("{0}%", telefonoMovil);
			nif = string.Format("{0}%", nif);
			// SPs.SearchEmpleado takes nif before the two phone numbers, unlike this method's
			// parameter order, so keep the arguments in this order when editing.
			return SPs.SearchEmpleado(nombre, apellidos, nif, telefonoFijo, telefonoMovil, activos, page, itemCount);
		}

		public List<EmpleadoSearchResult> SearchEmpleadoByCode(string codigo)
		{
			return SPs.SearchEmpleadoByCode(codigo);
		}

		/// <summary>
		/// Loads every employee row and filters in memory: only rows with Activo true and Eliminado
		/// false are kept, projected to the lighter EmpleadoActivo shape.
		/// </summary>
		public List<ixsaNex.Pridabex.Data.Entities.EmpleadoActivo> GetEmpleadosActivos()
		{
			List<EmpleadoRow> empleadosList = new List<EmpleadoRow>();
			EmpleadoRowDAL.GetList(empleadosList);
			return empleadosList.Where(item => item.Activo == true && item.Eliminado == false).Select(item => new ixsaNex.Pridabex.Data.Entities.EmpleadoActivo() {
				EmpleadoID = item.EmpleadoID, Nombre = item.Nombre, Apellidos = item.Apellidos, Apodo = item.Apodo, Sexo = item.Sexo, Foto = item.Foto
			}).ToList();
		}

		public List<Empleado> GetEmpleados()
		{
			return SPs.GetEmpleados();
		}
		#endregion

		#region Recurso
		/// <summary>
		/// Obtiene los empleados junto con sus ID en la tabla Recurso que la aplicacion de recursos requiere
		/// </summary>
		/// <returns></returns>
		public List<RecursoRow> GetRecursos()
		{
			List<RecursoRow> itemsList;
			List<EmpleadoRow> empleadosList = new List<EmpleadoRow>();
			EmpleadoRowDAL.GetList(empleadosList);
			itemsList = empleadosList.Select(item => new RecursoRow() {
				Nombre = item.Nombre,
				RecursoID = item.EmpleadoID,
				RecursoTipoID = 1, // Empleado
				Activo = item.Activo
			}).ToList();
			List<CabinaRow> cabinasList = new List<CabinaRow>();
			CabinaRowDAL.GetList(cabinasList);
			itemsList.AddRange(cabinasList.Select(item => new RecursoRow() {
				Nombre = item.Nombre,
				RecursoID = item.CabinaID,
				RecursoTipoID = 2, // Cabina
				Activo = item.Activa
			}));
			return itemsList;
		}

		/// <summary>
		/// Obtiene los empleados activos junto con sus ID en la tabla Recurso que la aplicacion de recursos requiere
		/// </summary>
		/// <returns></returns>
		public List<RecursoRow> GetRecursosActivos()
		{
			List<RecursoRow> itemsList;
			List<EmpleadoRow> empleadosList = new List<EmpleadoRow>();
			EmpleadoRowDAL.GetList(empleadosList);
			itemsList = empleadosList.Where(item => item.Activo == true).Select(item => new RecursoRow() {
				Nombre = item.Nombre,
				RecursoID = item.EmpleadoID,
				RecursoTipoID = 1, // Empleado
				Activo = item.Activo
			}).ToList();
			List<CabinaRow> cabinasList = new List<CabinaRow>();
			CabinaRowDAL.GetList(cabinasList);
			itemsList.AddRange(cabinasList.Where(item => item.Activa == true).Select(item => new RecursoRow() {
				Nombre = item.Nombre,
				RecursoID = item.CabinaID,
				RecursoTipoID = 2, // Cabina
				Activo = item.Activa
			}));
			return itemsList;
		}
		#endregion Recurso

		#region Agenda
		/// <summary>
		/// Inserts the agenda row first, because each service row needs the AgendaID that the
		/// insert leaves on agendaEntrada.
		/// </summary>
		public void AddEntradaAgenda(AgendaRow agendaEntrada, List<AgendaServiciosRow> servicios, out AgendaRowKey agendaKey)
		{
			if (agendaEntrada.FechaInicio > agendaEntrada.FechaFin)
			{
				throw new ArgumentException("La hora inicial de la entrada no puede ser posterior a la final");
			}
			agendaKey = new AgendaRowKey();
			AgendaRowDAL.Insert(agendaEntrada);
			if (servicios != null)
			{
				foreach (AgendaServiciosRow serv in servicios)
				{
					// New service rows are built from only four fields of each item; EmpleadoID
					// always comes from the agenda's RecursoID, so any EmpleadoID on the passed
					// service is not used.
					AgendaServiciosRowDAL.Insert(new AgendaServiciosRow() {
						AgendaID = agendaEntrada.AgendaID,
						ServicioID = serv.ServicioID,
						HoraInicio = serv.HoraInicio,
						HoraFin = serv.HoraFin,
						EmpleadoID = agendaEntrada.RecursoID
					});
				}
			}
			agendaKey.AgendaID = agendaEntrada.AgendaID;
		}

		/// <summary>
		/// Writes one appointment per date in dates, all sharing the start time and duration of
		/// agendaEntrada and one CitaRecursivaID from SPs.GetLastCitaRecursivaID.
		/// </summary>
		public void AddEntradaAgenda(AgendaRow agendaEntrada, List<AgendaServiciosRow> servicios, List<DateTime> dates, out List<AgendaRowKey> agendaKeys)
		{
			agendaKeys = new List<AgendaRowKey>();
			int citaRecursivaID = SPs.GetLastCitaRecursivaID();
			AgendaRowKey agendaKey;
			// Time and length are captured before the loop because the loop rewrites FechaInicio
			// and FechaFin; for 10:30–11:15 this gives 10:30 and 45 minutes.
			TimeSpan timeOfDayStart = agendaEntrada.FechaInicio.TimeOfDay;
			TimeSpan diferenciaHoras = (agendaEntrada.FechaFin - agendaEntrada.FechaInicio);
			foreach (DateTime date in dates)
			{
                //Añade el mismo codigo unico para todas las citas recurrentes
				agendaEntrada.CitaRecursivaID = citaRecursivaID;
				// The date is taken as given and the start time is added to it, so dates are
				// expected at midnight; a Tuesday date gives Tuesday 10:30–11:15.
				agendaEntrada.FechaInicio = date.Add(timeOfDayStart);
				agendaEntrada.FechaFin = agendaEntrada.FechaInicio.Add(diferenciaHoras);
				// The same agendaEntrada object is reused for every date, so after the loop the
				// caller's row holds the values of the last date.
				AddEntradaAgenda(agendaEntrada, servicios, out agendaKey);
				agendaKeys.Add(agendaKey);
			}
		}

		/// <summary>
		/// Service rows are deleted before the agenda row they point to, one at a time, reusing a
		/// single key object.
		/// </summary>
		public void DeleteEntradaAgenda(AgendaRowKey agendaKey)
		{
			List<AgendaServiciosRow> serviciosList = GetServiciosByAgendaID(agendaKey);
			if (serviciosList.Count > 0)
			{
				AgendaServiciosRowKey agendaServiciosKey = new AgendaServiciosRowKey();
				foreach (AgendaServiciosRow servicio in serviciosList)
				{
					agendaServiciosKey.AgendaServicioID = servicio.AgendaServicioID;
					DeleteEntradaAgendaServicios(agendaServiciosKey);
				}
			}
			AgendaRowDAL.Delete(agendaKey);
		}

		public void DeleteEntradaAgendaServicios(AgendaServiciosRowKey agendaServiciosKey)
		{
			AgendaServiciosRowDAL.Delete(agendaServiciosKey);
		}

		public void InsertEntradaAgendaServicios(AgendaServiciosRow agendaServicios)
		{
			AgendaServiciosRowDAL.Insert(agendaServicios);
		}

		public void AddCabina(CabinaRow cabina, out CabinaRowKey cabinaKey)
		{
			cabinaKey = new CabinaRowKey();
			CabinaRowDAL.Insert(cabina);
			cabinaKey.CabinaID = cabina.CabinaID;
		}

		/// <summary>
		/// Obtiene todos los servicios del item de la agenda con la ID especificada en agendaID
		/// </summary>
		/// <param name="agendaID"></param>
		/// <returns></returns>
		public List<ServicioRow> GetServicioByAgendaID(int agendaID)
		{
			return SPs.GetServicioByAgendaID(agendaID);
		}

		/// <summary>
		/// Obtiene todos los datos de la tabla AgendaServicios que tienen en agendaID el valor de agendaKey.AgendaID
		/// </summary>
		/// <param name="agendaKey"></param>
		/// <returns></returns>
		public List<AgendaServiciosRow> GetServiciosByAgendaID(AgendaRowKey agendaKey)
		{
            return SPs.GetAgendaServiciosByAgendaID(agendaKey.AgendaID);
		}

		public CabinaRow GetCabina(CabinaRowKey cabinaKey)
		{
			CabinaRow cabinaRow = new CabinaRow();
			CabinaRowDAL.Get(cabinaKey, cabinaRow);
			return cabinaRow;
		}

		public List<AgendaRow> GetEntradasAgenda(EmpleadoRowKey empleadoKey, DateTime fechaInicial, DateTime fechaFin)
		{
			return SPs.GetEntradasAgenda(empleadoKey.EmpleadoID, fechaInicial, fechaFin);
		}

		/// <summary>
		/// Guid.Empty is treated as "any employee": null is then passed so the search is not
		/// limited to one employee.
		/// </summary>
		public List<AgendaRow> GetEntradasAgendaByServicioID(long? servicioID, EmpleadoRowKey empleadoKey, DateTime fechaInicial, DateTime fechaFin)
		{
			if (empleadoKey.EmpleadoID == new Guid("00000000-0000-0000-0000-000000000000"))
			{
				return SPs.GetEntradasAgendaByServicioID(servicioID, null, fechaInicial, fechaFin);
			}
			else
			{
				return SPs.GetEntradasAgendaByServicioID(servicioID, empleadoKey.EmpleadoID, fechaInicial, fechaFin);
			}
		}

        public List<ixsaNex.Pridabex.Biz.Entity.Agenda> GetEntradasAgendaMod(ixsaNex.Pridabex.Data.Entities.EmpleadoRowKey empleadoKey, DateTime fechaInicial, DateTime fechaFin)
        {
            return SPs.GetEntradasAgendaMod(empleadoKey.EmpleadoID, fechaInicial, fechaFin);
        }
		#endregion
		#region Empresa
		public void AddEmpresa(EmpresaRow empresa)
		{
			// The database is created with its company row, so saving the company updates it.
			EmpresaRowDAL.Update(empresa);
		}
		#endregion

		#region Empleado Saldo
		/// <summary>
		/// Devuelve un bool si un empleado tiene historia del saldo
		/// </summary>
		/// <param name="empleadoKey">EmpleadoKey del empleado</param>
		/// <returns>True si tiene historial</returns>
		public bool EmpleadoSaldo_HasHistory(EmpleadoRowKey empleadoKey)
		{
			if (empleadoKey == null)
			{
				throw new ArgumentException("empleadoKey");
			}
			//Comprobamos si el empleado tiene movimientos de Saldo
			return SPs.EmpleadoSaldoMovimiento_HasMovements(empleadoKey.EmpleadoID);
		}

		public List<EmpleadoSaldoHistory> GetEmpleadoSaldoHistory(EmpleadoRowKey empleadoKey, int elementsShow, int pageNum)
		{
			return SPs.GetEmpleadoSaldoMovimientoByEmpleado(empleadoKey.EmpleadoID, elementsShow, pageNum);
		}

		public List<EmpleadoSaldoHistory> GetEmpleadoSaldo(EmpleadoRowKey empleadoKey, DateTime fechaInicial)
		{
			return SPs.GetEmpleadoSaldoMovimiento(empleadoKey.EmpleadoID, fechaInicial);
		}

		public List<EmpleadoSaldoHistory> GetEmpleadoSaldoByDate(EmpleadoRowKey empleadoKey, DateTime fechaInicial, DateTime fechaFinal)
		{
			return SPs.GetEmpleadoSaldoMovimientoByDate(empleadoKey.EmpleadoID, fechaInicial, fechaFinal);
		}
		#endregion

        #region Cliente Saldo
        public bool ClienteSaldo_HasHistory (ClienteRowKey clienteKey)
        {
            if (clienteKey == null)
			{
				throw new ArgumentException("clienteKey");
			}
			//Comprobamos si el cliente tiene movimientos de Saldo, si no los tiene, no se puede alterar su Saldo
			return SPs.ClienteSaldoMovimiento_HasMovements(clienteKey.ClienteID);
        }

        public bool ClientePuntos_HasHistory (ClienteRowKey clienteKey)
        {
            if (clienteKey == null)
			{
				throw new ArgumentException("clienteKey");
			}
			//Comprobamos si el cliente tiene movimientos de Puntos
			return SPs.ClientePuntosMovimiento_HasMovements(clienteKey.ClienteID);
        }

        /// <summary>
        /// Loads the movement only to find its ClienteID, then asks SPs for the sum using both the
        /// movement ID and that client.
        /// </summary>
        public decimal ClienteSaldo_SumFromMov (ClienteSaldoMovimientoRowKey movKey)
        {
            ClienteSaldoMovimientoRow movRow = new ClienteSaldoMovimientoRow();
            ClienteSaldoMovimientoRowDAL.Get(movKey, movRow);
            return SPs.ClienteSaldo_SumFromMov(movKey.ClienteSaldoMovimientoID, movRow.ClienteID);
        }

		public List<ClienteSaldoHistory> GetClienteSaldo(ClienteRowKey clienteKey, DateTime fechaInicial)
		{
			return SPs.GetClienteSaldoMovimiento(clienteKey.ClienteID, fechaInicial);
		}

        public List<ClienteSaldoHistory> GetClienteSaldoMoviemientoByUniqueDate(DateTime fechaMovimiento)
        {
            return SPs.GetClienteSaldoMovimientoByUniqueDate(fechaMovimiento);
        }
		public List<ClientePuntosHistory> GetClientePuntos(ClienteRowKey clienteKey, DateTime fechaInicial)
		{
			return SPs.GetClientePuntos(clienteKey.ClienteID, fechaInicial);
		}

		public List<ClientePuntosHistory> GetLastClientePuntos(ClienteRowKey clienteKey, int top)
		{
			return SPs.GetLastClientePuntos(clienteKey.ClienteID, top);
		}
		#endregion
		#region Empleado Saldo Movimiento
		/// <summary>
		/// Reads the employee's current Saldo, subtracts Importe and writes the result through the
		/// inherited Update, then inserts the movement row; these steps run inside one transaction
		/// scope.
		/// </summary>
		public void AddEmpleadoSaldoMovimiento(EmpleadoSaldoMovimientoRow empleadoSaldoMovimiento, EmpleadoSaldoMovimientoRowKey empleadoSaldoMovimientoRowKey)
		{
			EmpleadoRow aux = new EmpleadoRow();

			using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required))
			{
				EmpleadoRowDAL.Get(new EmpleadoRowKey() { EmpleadoID = empleadoSaldoMovimiento.EmpleadoID }, aux);

				// Balance 100 with Importe 30 gives 70; a negative Importe of -30 gives 130.
				Update("Empleado", "saldo", aux.Saldo - empleadoSaldoMovimiento.Importe, "empleadoID", aux.EmpleadoID);

				if (empleadoSaldoMovimientoRowKey == null)
				{
					empleadoSaldoMovimientoRowKey = new EmpleadoSaldoMovimientoRowKey();
				}
				EmpleadoSaldoMovimientoRowDAL.Insert(empleadoSaldoMovimiento);
				empleadoSaldoMovimientoRowKey.EmpleadoSaldoMovimientoID = empleadoSaldoMovimiento.EmpleadoSaldoMovimientoID;

				ts.Complete();
			}
		}
		#endregion
		#region Cliente Saldo Movimiento
		/// <summary>
		/// When pagos is given, the payments net of change must equal minus the movement's Importe,
		/// then the balance change, the movement and its payments are written in one transaction.
		/// </summary>
		public void AddClienteSaldoMovimiento(ClienteSaldoMovimientoRow clienteSaldoMovimiento, List<ClienteSaldoMovimientoPagoRow> pagos, out ClienteSaldoMovimientoRowKey clienteSaldoMovimientoRowKey)
		{
			if (pagos != null)
			{
				// Payments of 60 with 10 of change net 50, which matches an Importe of -50; any
				// other total throws before anything is written. A null pagos list skips this
				// check, and an empty list only passes with an Importe of zero.
				if (pagos.Sum(p => p.Importe - p.Cambio) != -clienteSaldoMovimiento.Importe)
				{
					throw new ArgumentException("Importe no coincide con el total de Pagos");
				}
			}
			// The scope timeout is raised to 30 minutes; if anything below throws, Complete is
			// skipped and the balance, movement and payments are all rolled back.
			using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 30, 0)))
			{
				ClienteRow aux = new ClienteRow();
				ClienteRowDAL.Get(new ClienteRowKey() { ClienteID = clienteSaldoMovimiento.ClienteID }, aux);
				// Saldo minus Importe: a balance of 20 with Importe -50 becomes 70.
				Update("Cliente", "saldo", aux.Saldo - clienteSaldoMovimiento.Importe, "clienteID", aux.ClienteID);

				ClienteSaldoMovimientoRowDAL.Insert(clienteSaldoMovimiento);
				clienteSaldoMovimientoRowKey = new ClienteSaldoMovimientoRowKey();
				clienteSaldoMovimientoRowKey.ClienteSaldoMovimientoID = clienteSaldoMovimiento.ClienteSaldoMovimientoID;
				if (pagos != null)
				{
					foreach (ClienteSaldoMovimientoPagoRow pago in pagos)
					{
						// Each payment is linked to the movement through the ID the movement
						// insert just produced, so the movement must be inserted first.
						pago.ClienteSaldoMovimientoID = clienteSaldoMovimiento.ClienteSaldoMovimientoID;
						ClienteSaldoMovimientoPagoRowDAL.Insert(pago);
					}
					// The points that paid come off the client, as for a ticket paid with points.
					new VentaService().DescontarPuntosPagados(aux, pagos.Where(p => p.PagoTipoID == (int)EnumPago.PuntosFidelidad).Sum(p => p.Importe), null);
				}

				ts.Complete();
			}
		}

		/// <summary>
		/// Fills the movement from the DAL, then attaches its payment rows read through SPs with
		/// the same movement ID.
		/// </summary>
		public ClienteSaldoMovimiento GetClienteSaldoMovimiento(ClienteSaldoMovimientoRowKey clienteSaldoMovimientoRowKey)
		{
			var mov = new ClienteSaldoMovimiento();
			ClienteSaldoMovimientoRowDAL.Get(clienteSaldoMovimientoRowKey, mov);
			mov.Pagos = SPs.GetClienteSaldoMovimientoPagoBySaldoMovimiento(clienteSaldoMovimientoRowKey.ClienteSaldoMovimientoID);
			return mov;
		}
		#endregion
		#region Empleado Saldo Movimiento Concepto
		public void AddEmpleadoSaldoMovimientoConcepto(EmpleadoSaldoMovimientoConceptoRow empleadoSaldoMovimientoConcepto, EmpleadoSaldoMovimientoConceptoRowKey empleadoSaldoMovimientoConceptoRowKey)
		{
			if (empleadoSaldoMovimientoConceptoRowKey == null)
			{
				empleadoSaldoMovimientoConceptoRowKey = new EmpleadoSaldoMovimientoConceptoRowKey();
			}
			EmpleadoSaldoMovimientoConceptoRowDAL.Insert(empleadoSaldoMovimientoConcepto);
			empleadoSaldoMovimientoConceptoRowKey.EmpleadoSaldoMovimientoConceptoID = empleadoSaldoMovimientoConcepto.EmpleadoSaldoMovimientoConceptoID;
		}

		public void DeleteEmpleadoSaldoMovimientoConcepto(EmpleadoSaldoMovimientoConceptoRowKey empleadoSaldoMovimientoConceptoRowKey)
		{
			EmpleadoSaldoMovimientoConceptoRowDAL.Delete(empleadoSaldoMovimientoConceptoRowKey);
		}

		public EmpleadoSaldoMovimientoConceptoRow[] GetAllEmpleadoSaldoMovimientoConcepto()
		{
			List<EmpleadoSaldoMovimientoConceptoRow> conceptos = new List<EmpleadoSaldoMovimientoConceptoRow>();
			EmpleadoSaldoMovimientoConceptoRowDAL.GetList(conceptos);
			return conceptos.ToArray();
		}
		#endregion
		#region Calendario
		public void AddCalendario(CalendarioRow calendario)
		{
			CalendarioRowDAL.Insert(calendario);
		}

		public List<CalendarioRow> GetAllCalendario()
		{
			List<CalendarioRow> calendario = new List<CalendarioRow>();
			CalendarioRowDAL.GetList(calendario);
			return calendario;
		}

		public TipoHorarioRow GetTipoHorario(TipoHorarioRowKey tipoHorarioKey)
		{
			TipoHorarioRow tipoHorario = new TipoHorarioRow();
			TipoHorarioRowDAL.Get(tipoHorarioKey, tipoHorario);
			return tipoHorario;
		}

		public List<TipoHorarioRow> GetAlltipoHorario()
		{
			List<TipoHorarioRow> tipoHorarios = new List<TipoHorarioRow>();
			TipoHorarioRowDAL.GetList(tipoHorarios);
			return tipoHorarios;
		}

		/// <summary>
		/// Takes the first row SPs returns; if none is marked as default, the list indexer throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public TipoHorarioRow GetTipoHorarioPredeterminado()
		{
			return SPs.GetTipoHorarioPredeterminado()[0];
		}

		/// <summary>
		/// Indica si hay calendario laboral para la fecha; devuelve su TipoHorarioID o 0 si no lo hay
		/// </summary>
		/// <param name="calendarioRowKey"></param>
		public int ExistCalendario(CalendarioRowKey calendarioRowKey)
		{
			// Any exception from the lookup, not only a missing row, makes this return 0.
			CalendarioRow calendario = new CalendarioRow();
			try
			{
				CalendarioRowDAL.Get(calendarioRowKey, calendario);
				return calendario.TipoHorarioID;
			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// A stored date supplies its own shift type and description; otherwise the default shift
		/// type and an empty description are used, with the requested date kept.
		/// </summary>
		public ixsaNex.Pridabex.Data.Entities.Calendario GetCalendario(CalendarioRowKey calendarioRowKey)
		{
			ixsaNex.Pridabex.Data.Entities.Calendario calendario = new ixsaNex.Pridabex.Data.Entities.Calendario();

			TipoHorarioRow tipoHorario;
			CalendarioRow calendarioRow = new CalendarioRow();
			try
			{
				CalendarioRowDAL.Get(calendarioRowKey, calendarioRow);
				TipoHorarioRowKey tipoHorarioKey = new TipoHorarioRowKey() { TipoHorarioID = calendarioRow.TipoHorarioID };
				tipoHorario = GetTipoHorario(tipoHorarioKey);
				calendario.Fecha = calendarioRow.Fecha;
				calendario.CalendarioDescripcion = calendarioRow.Descripcion;
			}
			catch (ArgumentException)
			{
				//No se ha encontrado un registro de calendario
				tipoHorario = GetTipoHorarioPredeterminado();
				calendario.Fecha = calendarioRowKey.Fecha;
				calendario.CalendarioDescripcion = string.Empty;
			}
			// Both paths end with a shift-type row, so the hour fields are always copied from a
			// TipoHorarioRow.
			calendario.TipoHorarioID = tipoHorario.TipoHorarioID;
			calendario.TipoHorarioDescripcion = tipoHorario.Descripcion;
			calendario.HoraInicio1 = tipoHorario.HoraInicio1;
			calendario.HoraFin1 = tipoHorario.HoraFin1;
			calendario.HoraInicio2 = tipoHorario.HoraInicio2;
			calendario.HoraFin2 = tipoHorario.HoraFin2;

			return calendario;
		}

		/// <summary>
		/// Obtiene el calendario indicado en year
		/// </summary>
		/// <param name="year"></param>
		/// <returns></returns>
		public List<ixsaNex.Pridabex.Data.Entities.Calendario> GetCalendario(Int32 year)
		{
			List<ixsaNex.Pridabex.Data.Entities.Calendario> cal = SPs.GetCalendarioByYear(year);
			TipoHorarioRow defTipoHor = GetTipoHorarioPredeterminado();
			// The merge relies on SPs returning that year's dates in ascending order, one per day,
			// at midnight, so index i lines up with day d.
			DateTime d = new DateTime(year, 1, 1);
			int i = 0;
			//Recorremos cada dia del año
			do
			{
				if (cal.Count > i)
				{
					// Example: only Jan 3 is stored. Day Jan 1 at index 0 finds Jan 3, so a
					// default is inserted at 0; Jan 2 at index 1 does the same; Jan 3 at index 2
					// matches and is kept.
					if (!cal[i].Fecha.Equals(d))
					{
						//Añadimos fecha del dia que no tenia calendario
						ixsaNex.Pridabex.Data.Entities.Calendario calendario = new ixsaNex.Pridabex.Data.Entities.Calendario() {
							Fecha = d,
							CalendarioDescripcion = string.Empty,
							TipoHorarioID = defTipoHor.TipoHorarioID,
							TipoHorarioDescripcion = defTipoHor.Descripcion,
							HoraInicio1 = defTipoHor.HoraInicio1,
							HoraFin1 = defTipoHor.HoraFin1,
							HoraInicio2 = defTipoHor.HoraInicio2,
							HoraFin2 = defTipoHor.HoraFin2
						};
						cal.Insert(i, calendario);
					}
				}
				else
				{
					//Añadimos fecha del dia que no tenia calendario
					ixsaNex.Pridabex.Data.Entities.Calendario calendario = new ixsaNex.Pridabex.Data.Entities.Calendario() {
						Fecha = d,
						CalendarioDescripcion = string.Empty,
						TipoHorarioID = defTipoHor.TipoHorarioID,
						TipoHorarioDescripcion = defTipoHor.Descripcion,
						HoraInicio1 = defTipoHor.HoraInicio1,
						HoraFin1 = defTipoHor.HoraFin1,
						HoraInicio2 = defTipoHor.HoraInicio2,
						HoraFin2 = defTipoHor.HoraFin2
					};
					// Past the last stored row every remaining day is appended, for example Jan 4
					// through Dec 31 in the case above.
					cal.Add(calendario);
				}
				i++;
				d = d.AddDays(1);
			} while (d.Year == year);

			return cal;
		}

		/// <summary>
		/// Obtiene el calendario de x mes del año year
		/// </summary>
		/// <param name="year"></param>
		/// <param name="month"></param>
		/// <returns></returns>
		public List<ixsaNex.Pridabex.Data.Entities.Calendario> GetCalendario(Int32 year, Int32 month)
		{
			return SPs.GetCalendarioByMonth(year, month);
		}

		public void DeleteCalendario(CalendarioRowKey calendarioRowKey)
		{
			CalendarioRowDAL.Delete(calendarioRowKey);
		}

		public void AddTipoHorario(TipoHorarioRow tipoHorario)
		{
			TipoHorarioRowDAL.Insert(tipoHorario);
		}
		
		/// <summary>
		/// Returns false and deletes nothing while any calendar date still uses this shift type;
		/// true means the row was deleted.
		/// </summary>
		public bool DeleteTipoHorario(TipoHorarioRowKey tipoHorarioRowKey)
		{
			if (SPs.GetCalendarioByTipoHorario(tipoHorarioRowKey.TipoHorarioID).Count == 0)
			{
				TipoHorarioRowDAL.Delete(tipoHorarioRowKey);
				return true;
			}
			else
			{
				return false;
			}
		}

		#endregion
		#region Tarifa
		public TarifaRow GetTarifa(TarifaRowKey tarifaKey)
		{
			TarifaRow tarifa = new TarifaRow();
			TarifaRowDAL.Get(tarifaKey, tarifa);
			return tarifa;
		}

		#endregion
		#region Estadisticas
		/// <summary>
		/// Obtiene el número de citas que tiene un empleado entre las dos fechas
		/// </summary>
		/// <param name="empleadoKey"></param>
		/// <param name="fechaInicio"></param>
		/// <param name="fechaFin"></param>
		/// <returns></returns>
		public Int32 NumCitas(EmpleadoRowKey empleadoKey, DateTime fechaInicio, DateTime fechaFin)
		{
			Int32 numCitas = 0;
			// The count comes back through SPs' out parameter; the initial 0 is only the value
			// before that call.
			SPs.GetNumCitasByEmpleado(empleadoKey.EmpleadoID, fechaInicio, fechaFin, out numCitas);
			return numCitas;
		}
		#endregion
		#region Próximas Citas
		/// <summary>
		/// One SPs call per appointment loads its services, which are turned into a one-line and a
		/// multi-line text.
		/// </summary>
		public List<ProximasCitasRow> CitasByCliente(ClienteRowKey clienteKey, DateTime fechaInicio, DateTime fechaFin)
		{
			List<ProximasCitasRow> proximas = SPs.GetCitasByCliente(clienteKey.ClienteID, fechaInicio, fechaFin);
			//Buscamos los servicios de la cita que han sido guardados
			foreach (ProximasCitasRow item in proximas)
			{
				List<ServicioRow> servicios = SPs.GetServicioByAgendaID(item.AgendaID);
				// With no services both texts are "(Sin Servicios)"; otherwise the one-line text
				// starts empty and the multi-line text starts with the "Servicios:" header.
				string servicioNombre = servicios.Count > 0 ? string.Empty : "(Sin Servicios)";
				string serviciosNombre = servicios.Count > 0 ? "Servicios:\n" : "(Sin Servicios)";
				foreach (ServicioRow servicio in servicios)
				{
					// Only the one-line text is tested, and both get a separator together:
					// services Corte and Tinte give "Corte;Tinte" and "Servicios:\nCorte\nTinte".
					if (!string.IsNullOrEmpty(servicioNombre))
					{
						servicioNombre += ";";
						serviciosNombre += "\n";
					}
					servicioNombre += servicio.Nombre;
					serviciosNombre += servicio.Nombre;
				}
				item.NombreServicio = servicioNombre;
				item.NombresServicio = serviciosNombre;
			}
			return proximas;
		}
		#endregion
		#region Eliminado
		/// <summary>
		/// Tries a real delete first; if it throws for any reason, the row is kept and marked with
		/// eliminado = 1, which GetEmpleadosActivos then filters out.
		/// </summary>
		public void DeleteEmpleado(EmpleadoRowKey empleadoKey)
		{
			try
			{
				EmpleadoRowDAL.Delete(empleadoKey);
			}
			catch
			{
				Update("Empleado", "eliminado", (int)Utilities.TipoEliminado.DeleteBD, "empleadoID", empleadoKey.EmpleadoID);
			}
		}
		#endregion

		#region Servidores SMTP
		public ServidoresSMTPRow GetServidorSMTPByNombre(string nombreServidor)
		{
			return SPs.GetServidorSMTPByNombre(nombreServidor);
		}
		#endregion

		#region Listados

        /// <summary>
        /// Obtiene los listados
        /// </summary>
        /// <returns></returns>
		public List<ListadosRow> GetListados()
		{
            List<ListadosRow> listado = new List<ListadosRow>();
            ListadosRowDAL.GetList(listado);
			return listado;
		}
		public List<ListadoPropiedadRow> GetListadoPropiedadByListado(int listadoID)
		{
			return SPs.GetListadoPropiedadByListado(listadoID);
		}
		#endregion

		#region Exportar
		/// <summary>
		/// Obtiene los datos de tableName cuyas propiedades estan en properties. Si properties es * obtiene todas
		/// </summary>
		/// <param name="tableName"></param>
		/// <param name="properties"></param>
		/// <returns></returns>
		public DataSet DataExport(string tableName, string properties)
		{
			return SPs.DataExport(tableName, properties);
		}

		#endregion

        /// <summary>
        /// Establece y reinicia el Identity de impuestos, necesario porque pueden borrar impuestos por defecto
        /// generados al crear una empresa
        /// </summary>
        /// <param name="valorInicial"></param>
        public void SetImpuestoIDentity(int valorInicial)
        {
            SPs.SetImpuestoIDentity(valorInicial);
        }

        /// <summary>
        /// Obtiene los clientes que cumplen años en el dia de hoy
        /// </summary>
        /// <returns></returns>
        public List<ClienteSearchResult> GetClientesByCumpleaños()
        {
            return SPs.GetClientesByCumpleaños();
        }

        public Biz.Entity.Agenda GetAgendaById(ixsaNex.Pridabex.Data.Entities.AgendaRowKey key)
        {
            return SPs.GetAgendaByID(key);
        }


        /// <summary>
        /// Obtiene la AgendaRow de la fila que corresponde a las clave ark
        /// </summary>
        /// <param name="ark"></param>
        /// <returns></returns>
        public AgendaRow GetAgendaRowByID(AgendaRowKey ark)
        {
            AgendaRow arow = new AgendaRow();
            AgendaRowDAL.Get(ark, arow);
            return arow;
        }

        /// <summary>
        /// Obtiene una lista de AgendaRows
        /// </summary>
        /// <returns></returns>
        public IList GetAgendaRowList()
        {
            List<AgendaRow> alist = new List<AgendaRow>();
            AgendaRowDAL.GetList(alist);
            return alist;
        }

        /// <summary>
        /// Obtiene la lista Agendara u objejos necesarios para cada citaRecursivaID
        /// </summary>
        /// <param name="citaRecursivaID"></param>
        /// <returns></returns>
        public List<AgendaRow> GetCitasRecursivasByID(int citaRecursivaID)
        {
            return SPs.GetCitasRecursivasByID(citaRecursivaID);
        }

        /// <summary>
        /// Obtiene una lista de los empleados presentes
        /// </summary>
        /// <returns></returns>
        public List<EmpleadoRowKey> GetEmpleadosAsistencia()
        {
            return SPs.GetListaDeEmpleadosPresentes();
        }

        /// <summary>
        /// Comprueba si el empleado esta presente.
        /// Crea nueva fecha de entrada si se encuentra fuera
        /// Endita la fechad de salida si va a salir
        /// Crea una nueva Fecha de entrada si va a salir pero un dia despues 
        /// Si la fecha de entrada no cumple con el dia de hoy, se creará una nueva entrada
        /// y se actualizará la anterior, cerrando la anterior jornada
        /// Se le puede pasar el parámetro doOnlyIfOut para hacer que simplemente compruebe si se encuentra
        /// en la sede o no
        /// </summary>
        /// <param name="key"></param>
        /// <returns>TRUE si se le ha introducido la entrada, FALSE si se le ha introducido la salida</returns>
        public bool DoCheckInOut(EmpleadoRowKey key, bool doOnlyIfOut = false)
        {
            EmpleadoAsistenciaRow empleadoAsistenciaRow = GetLastCheckIn(key);
            //Si se encuentra que no hay una fila para este empleado o si detecta 
            //que esta fuera de la sede, entonces le delvolvemos null para que haga 
            //la entrada de los datos...
            if ((empleadoAsistenciaRow != null && empleadoAsistenciaRow.FechaSalida != null) || empleadoAsistenciaRow == null)
            {
                empleadoAsistenciaRow = null;
            }
            if (empleadoAsistenciaRow == null)
            {
                //Si es null es que no hay registro y hay que crear una nueva para añadir una nueva fecha de entrada
                empleadoAsistenciaRow = new EmpleadoAsistenciaRow() { EmpleadoID = key.EmpleadoID, FechaEntrada = DateTime.Now, FechaSalida = null};
                EmpleadoAsistenciaRowDAL.Insert(empleadoAsistenciaRow);
                return true;
            }
            else if (empleadoAsistenciaRow.FechaEntrada.Date == DateTime.Now.Date)
            {
                //Si entramos en esta opcion es que todavia no se debe realizar un cambio de dia
                //aqui habrá un update de la fecha de salida
                if (doOnlyIfOut) //En este caso nos devuelve un true para que el 
                    return true; //usuario se vuelva a quedar en el estado anterior

                empleadoAsistenciaRow.FechaSalida = DateTime.Now;
                EmpleadoAsistenciaRowDAL.Update(empleadoAsistenciaRow);
                return false;
            }
            else
            {
                //En esta ultima opcion el empleado a dado entrada pero no lo ha dado de baja al dia siguiente
                //nos vemos obligados a realizar un update en la anterior y poner que su fecha de salida
                //sea el comeinzo de el dia en el que realizo le primera entrada... 
                //Podria ser que estubiera casi en mutua.

                empleadoAsistenciaRow.FechaSalida = empleadoAsistenciaRow.FechaEntrada.Date;
                EmpleadoAsistenciaRowDAL.Update(empleadoAsistenciaRow);

                empleadoAsistenciaRow = new EmpleadoAsistenciaRow() { EmpleadoID = key.EmpleadoID, FechaEntrada = DateTime.Now, FechaSalida = null };
                EmpleadoAsistenciaRowDAL.Insert(empleadoAsistenciaRow);
                //Resultado por defecto.
                return true;
            }
        }

        /// <summary>
        /// Obtiene laultima fila insertada de la tabla de SYG_EmpleadoAsistencia que pertenezca a
        /// la clave de empleado que se le pasa en key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>      

        public EmpleadoAsistenciaRow GetLastCheckIn(EmpleadoRowKey key)
        {
            return EmpleadoAsistenciaRowDAL.GetLastRecord(key);
        }

        /// <summary>
        /// Obtiene la agenda de un empleado aceptando Guid.Empty para coger 
        /// todas las fechas sin filtrar empleados
        /// </summary>
        /// <param name="empleadoID"></param>
        /// <returns></returns>
        public List<AgendaRow> GetAgendaRowList(Guid empleadoID)
        {
            return SPs.GetAgendaRowList(empleadoID);
        }

        /// <summary>
        /// Actualiza una entrada de agenda
        /// Actualiza los servicios si le mandan otros setEntrada..
        /// </summary>
        /// <param name="key"></param>
        /// <param name="listServRow"></param>
        public void UpdateEntradaAgenda(AgendaRowKey key, List<AgendaServiciosRow> listServRow)
        {
            AgendaRow row = GetAgendaRowByID(key);
            List<AgendaServiciosRow> agendaServList = UpdateEntradaAgenda_ResolverServicios(key, listServRow);
            // Times are recalculated after resolving, so they cover exactly the services that will
            // be written, and FechaFin may grow before the agenda row is saved.
            UpdateEntradaAgenda_CalculaHora_InicioFin(row, agendaServList);
            foreach (AgendaServiciosRow r in agendaServList)
            {
                // A positive AgendaServicioID marks a row the resolver matched to a stored
                // service; rows left at 0 are inserted as passed, so they must already carry their
                // AgendaID.
                if (r.AgendaServicioID > 0)
                {
                    AgendaServiciosRowDAL.Update(r);
                }
                else
                {
                    InsertEntradaAgendaServicios(r);
                }
            }
            AgendaRowDAL.Update(row);
        }

        /// <summary>
        /// En este método se consultan la listas para saber que servicios se han borrado y cuales existen ya y 
        /// cuales han de actualizarse en la base de datos, ya que en la lista que introducimos en UpdateEntradaAgenda
        /// todos tienen id = 0, faltando los correspondientes a los que ya existen previamente en la fila correspondiete de la tabla
        /// </summary>
        /// <param name="key"></param>
        /// <param name="servicios"></param>
        private List<AgendaServiciosRow> UpdateEntradaAgenda_ResolverServicios(AgendaRowKey key, List<AgendaServiciosRow> servicios)
        {
            List<AgendaServiciosRow> agendaServList = GetServiciosByAgendaID(key);
            
            Consultas listsConsultas = UpdateEntradaAgenda_Consultas(servicios, agendaServList);

            // Stored services missing from the incoming list are deleted right away, before any
            // update or insert.
            if (listsConsultas.NoExisteEnListAdded.Count > 0)
            {
                AgendaServiciosRowKey asrk = new AgendaServiciosRowKey();
                foreach (AgendaServiciosRow sr in listsConsultas.NoExisteEnListAdded)
                {
                    asrk.AgendaServicioID = sr.AgendaServicioID;
                    DeleteEntradaAgendaServicios(asrk);
                }
            }

            foreach (AgendaServiciosRow item in listsConsultas.NoExistenEnDb)
            {
                servicios.FirstOrDefault(x => x.ServicioID == item.ServicioID).EmpleadoID = item.EmpleadoID;
            }

            // Only matched rows still at ID 0 need the stored ID; where several rows share a
            // ServicioID, FirstOrDefault picks the first one on each side.
            List<AgendaServiciosRow> aaddOrUpdate = listsConsultas.ExistenServiciosAdded.Where(x => x.AgendaServicioID == 0).ToList();
            if (aaddOrUpdate.Count > 0)
            {
                foreach (AgendaServiciosRow item in aaddOrUpdate)
                {
                    servicios.FirstOrDefault(x => x.ServicioID == item.ServicioID).AgendaServicioID = agendaServList.FirstOrDefault(x => x.ServicioID == item.ServicioID).AgendaServicioID;
                }
            }
            return servicios;
        }

        /// <summary>
        /// Splits the two lists by ServicioID into three sets: incoming rows already stored,
        /// incoming rows not stored, and stored rows no longer sent.
        /// </summary>
        private Consultas UpdateEntradaAgenda_Consultas(List<AgendaServiciosRow> serviciosAdded, List<AgendaServiciosRow> serviciosAgenda)
        {
            var existenServiciosAdded = serviciosAdded.Where(s => serviciosAgenda.Select(sa => sa.ServicioID).Contains(s.ServicioID)).ToList();

            var noExistenEnDb = serviciosAdded.Where(p => !existenServiciosAdded.Select(ex => ex.ServicioID).Contains(p.ServicioID)).ToList();

            var noExisteEnListAdded = serviciosAgenda.Where(p => !serviciosAdded.Select(ex => ex.ServicioID).Contains(p.ServicioID)).ToList();

            return new Consultas() { ExistenServiciosAdded = existenServiciosAdded, NoExistenEnDb = noExistenEnDb, NoExisteEnListAdded = noExisteEnListAdded };
        }

        /// <summary>
        /// Sets HoraInicio and HoraFin on each service, and for several services may lengthen the
        /// agenda's FechaFin; TiempoMedio and TiempoTransicion are DateTimes whose time of day is
        /// used as a duration.
        /// </summary>
        public void UpdateEntradaAgenda_CalculaHora_InicioFin(AgendaRow Sagenda, List<AgendaServiciosRow> servs)
        {
            CatalogoService cscs = new CatalogoService();
            TimeSpan resultadoTiempo = new TimeSpan();
            ServicioRowKey key = new ServicioRowKey();

            if (servs.Count == 0)
                return;
            // Solo hay un servicio para esa cita
            if (servs.Count == 1)
            {
                AgendaServiciosRow asr = servs.FirstOrDefault();
                ServicioRow sr = cscs.GetServicio(new ServicioRowKey() { ServicioID = asr.ServicioID });
                asr.HoraInicio = Sagenda.FechaInicio;
                asr.HoraFin = sr.TiempoMedio == null
                    ? Sagenda.FechaFin
                    : asr.HoraInicio.Add(((DateTime)sr.TiempoMedio).TimeOfDay);
            }
            else if (servs.Count > 1)
            {
                // Services run back to back in list order, each starting where the previous one
                // ended, transition included.
                foreach (AgendaServiciosRow asr in servs)
                {
                    key.ServicioID = asr.ServicioID;
                    ServicioRow sr = cscs.GetServicio(key);

                    asr.HoraInicio = Sagenda.FechaInicio.Add(resultadoTiempo);
                    // A service without TiempoMedio counts as 5 minutes.
                    resultadoTiempo = resultadoTiempo.Add(sr.TiempoMedio == null ? new TimeSpan(0, 5, 0) : ((DateTime)sr.TiempoMedio).TimeOfDay);

                    if (sr.TiempoTransicion != null)
                        resultadoTiempo = resultadoTiempo.Add(((DateTime)sr.TiempoTransicion).TimeOfDay);

                    // HoraFin includes the transition. For a 10:00 start, A of 30 minutes plus 10
                    // of transition runs 10:00–10:40, then B without TiempoMedio runs 10:40–10:45.
                    asr.HoraFin = Sagenda.FechaInicio.Add(resultadoTiempo);
                }

                // The total is raised to at least 15 minutes before it is compared with the
                // agenda's end.
                if (resultadoTiempo.TotalMinutes < 15)
                    resultadoTiempo = new TimeSpan(0, 15, 0);

                // The end is only ever extended: with a 10:45 total, a FechaFin of 10:30 becomes
                // 10:45, while 11:00 is kept.
                if (Sagenda.FechaFin <= Sagenda.FechaInicio.Add(resultadoTiempo))
                    Sagenda.FechaFin = Sagenda.FechaInicio.Add(resultadoTiempo);
            }
        }

        #region Vacaciones
        /// <summary>
        /// Obtiene un empleado/s y su vacación con la DEL DÍA/PROXIMA, se puede filtrar por empleado con 
        /// Guid.Empty para no filtrar.
        /// </summary>
        /// <param name="empleadoRowKey"></param>
        /// <returns></returns>
        public List<EmpleadoVacacion> GetNextVacacionByEmpleado(EmpleadoRowKey empleadoRowKey)
        {
            //Obtenemos todas las proximas vacaciones dentro de las proximas de la db, y miramos que sean del mismo empleado cogiendo la más cercana al dia actual
            List<EmpleadoVacacion> auxList = SPs.GetEmpleadoVacacionNextByEmpleado(empleadoRowKey == null ? Guid.Empty : empleadoRowKey.EmpleadoID);
            Guid auxID = Guid.Empty;
            int i = 0;
            // Keeps only the first row of each run of equal EmpleadoID, which relies on SPs
            // returning each employee's holidays together with the nearest first: [A v1, A v2, B
            // v3] becomes [A v1, B v3].
            while (auxList.Count > i)
            {
                if (auxID != auxList[i].EmpleadoID)
                {
                    auxID = auxList[i].EmpleadoID;
                    i++;
                    // i only advances when a row is kept; after RemoveAt the next row moves into
                    // position i and is checked against the same employee.
                    continue;
                }
                else
                    auxList.RemoveAt(i);
            }
            return auxList;
        }

        /// <summary>
        /// Añade una nueva fila a la tabla de EmpleadoVacaciones, actualmente no comprueba las fechas ya que pueden darse situaciones de 
        /// varias vacaciones solapadas
        /// </summary>
        /// <param name="empleado"></param>
        public void AddEmpleadoVacacion(EmpleadoVacacionRow empleado)
        {
            EmpleadoVacacionRowDAL.Insert(empleado);
        }

        /// <summary>
        /// Elimina la fila EmpleadoVacacion referenciada en empleado
        /// </summary>
        /// <param name="empleado"></param>
        public void DeleteEmpleadoVacacion(EmpleadoVacacionRowKey empleado)
        {
            EmpleadoVacacionRowDAL.Delete(empleado);
        }

        /// <summary>
        /// Obtiene una lista de Empleados que estaran disponibles en el dia indicado en fecha
        /// </summary>
        /// <param name="fecha"></param>
        /// <returns></returns>
        public List<EmpleadoRow> GetEmpleadoNoVacacionesByDay(DateTime fecha)
        {
            return SPs.GetEmpleadoNoVacacionesByDay(fecha);
        }

        /// <summary>
        /// Obtiene el historial de las vacaciones dentro del intervalo de las dos fechas
        /// </summary>
        /// <param name="fechaInicio"></param>
        /// <param name="fechaFin"></param>
        /// <returns></returns>
        public List<EmpleadoVacacionRow> GetHistorialVacaciones(DateTime fechaInicio, DateTime fechaFin)
        {
            return SPs.GetHistorialVacaciones(fechaInicio, fechaFin);
        }

        /// <summary>
        /// Obtiene una lista de todas las vacaciones que tiene un empleado entre el intervalo
        /// de las dos fechas
        /// </summary>
        /// <param name="empleadoID"></param>
        /// <param name="fechaInicio"></param>
        /// <param name="fechaFin"></param>
        /// <returns></returns>
        public List<EmpleadoVacacionRow> GetEmpleadoVacacionByEmployee(Guid empleadoID, DateTime fechaInicio, DateTime fechaFin)
        {
            return SPs.GetEmpleadoVacacionByEmployee(empleadoID, fechaInicio, fechaFin);
        }



        #endregion

        #region AgendaDia

        public List<AgendaRow> GetAgendaListDate(DateTime fechaInicio, DateTime fechaFin)
        {
            return SPs.GetAgendaRowListDate(fechaInicio, fechaFin);
        }
        #endregion
    }
}

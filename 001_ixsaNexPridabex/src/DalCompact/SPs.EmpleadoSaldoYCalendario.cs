/*
 * Reads salon data from the local SQL Server Compact database through raw SQL text commands run on
 * the shared DatabaseObj.Current connection object. Each static method builds one command, binds
 * its parameters, reads the rows by column position and maps them into row or entity objects. The
 * results are returned to the caller as lists, or as a bool or count. The methods are independent
 * of one another: they share no state apart from DatabaseObj.Current and can be called in any
 * order. Date ranges are computed in C# before binding, and nullable arguments are sent as
 * DBNull.Value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlTypes;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;
using System.Data.Common;
namespace ixsaNex.Pridabex.DalCompact
{
	/// <summary>
	/// Holds only static query methods. Each reader maps columns by ordinal, so the column order in
	/// each SELECT must stay in step with the GetXxx indexes that read it; reordering one without
	/// the other reads the wrong column or throws a cast exception.
	/// </summary>
	internal sealed partial class SPs
	{
        /// <summary>
        /// Método que retorna los movimientos de puntos de un ticket concreto que se le ha retirado o caducado los puntos
        /// </summary>
        /// <param name="ticketID">Identificador de ticket</param>
        /// <returns>Colección de movimientos de puntos</returns>
        public static List<ClientePuntosMovimientoRow> ClientePuntosMovimientoByTicketIdOrClienteIdYFecha(int? ticketID, Guid? clienteId, DateTime? fechaTicket, bool? movimientoPositivo)
        {
            List<ClientePuntosMovimientoRow> movimientos = new List<ClientePuntosMovimientoRow>();
            string condMovimientoPuntos = string.Empty;
            // The sign filter is a SQL fragment ending in "AND ", so it can be placed in front of
            // the fixed condition in either WHERE clause below. True keeps only gained points,
            // false keeps only removed or expired ones, and null leaves the fragment empty so both
            // signs are returned.
            if (movimientoPositivo.HasValue && movimientoPositivo.Value)
            {
                condMovimientoPuntos = "puntos > 0 AND ";
            }

            if (movimientoPositivo.HasValue && !movimientoPositivo.Value)
            {
                condMovimientoPuntos = "puntos < 0 AND ";
            }

            // Records whether the ticket lookup produced any row; it decides whether the
            // client-and-time fallback below runs at all.
            bool existeMovimientoTarjeta = false;
            
            // The first strategy matches movements stored with this ticket's ID. Results are
            // ordered by movement ID descending, so the highest ID comes first.
            if (ticketID.HasValue)
            {
                // Only the fixed sign fragment is formatted into the SQL text; the ticket ID
                // itself goes in as a typed parameter.
                DbCommand dboCommand = DatabaseObj.Current.GetSqlStringCommand(string.Format(@"SELECT
                        clientePuntosMovimientoID,
                        fechaHora, 
                        puntos,
                        clienteID,
                        ticketID,
                        IsPuntosCaducados
                    FROM 
                        clientePuntosMovimiento
                    WHERE 
                        {0} 
                        ticketID = @ticketID
                    ORDER BY 
                        clientePuntosMovimientoID desc", condMovimientoPuntos));

                DatabaseObj.Current.AddInParameter(dboCommand, "@ticketID", DbType.Int32, ticketID.Value);

                using (IDataReader rdr = DatabaseObj.Current.ExecuteReader(dboCommand))
                {
                    while (rdr.Read())
                    {
                        // The ticket column is nullable in the table, so it maps to int? instead
                        // of calling GetInt32 directly, which would throw on DBNull.
                        ClientePuntosMovimientoRow movimiento = new ClientePuntosMovimientoRow
                        {
                            ClientePuntosMovimientoID = rdr.GetInt32(0),
                            FechaHora = rdr.GetDateTime(1),
                            Puntos = rdr.GetDouble(2),
                            ClienteID = rdr.GetGuid(3),
                            TicketID = (!rdr.IsDBNull(4)) ? (int?)rdr.GetInt32(4) : (int?)null,
                            IsPuntosCaducados = rdr.GetBoolean(5)
                        };

                        movimientos.Add(movimiento);

                        // Set on every row read. It stays false when the query returns nothing,
                        // and that lets the fallback run.
                        existeMovimientoTarjeta = true;
                    }
                }
            }

            // The fallback needs both a client and a ticket time, and it runs only when the ticket
            // lookup was skipped or returned no rows. This means the two result sets are never
            // combined in one list.
            if (clienteId.HasValue && fechaTicket.HasValue)
            {
                if (!existeMovimientoTarjeta)
                {
                    DbCommand dboCommand = DatabaseObj.Current.GetSqlStringCommand(string.Format(@"SELECT
                        clientePuntosMovimientoID,
                        fechaHora, 
	                    puntos,
	                    clienteID,
                        ticketID,
                        IsPuntosCaducados
                    FROM 
                        clientePuntosMovimiento
                    WHERE 
                        {0}
                        clienteID = @clienteID AND
                        fechaHora BETWEEN @fechaInicial AND @fechaFinal
                    ORDER BY 
                        clientePuntosMovimientoID desc", condMovimientoPuntos));

                    DatabaseObj.Current.AddInParameter(dboCommand, "@clienteID", DbType.Guid, clienteId.Value);
                    // The window is two seconds on each side and BETWEEN is inclusive. For
                    // example, a ticket at 10:15:30 matches movements for that client stamped from
                    // 10:15:28 through 10:15:32.
                    DatabaseObj.Current.AddInParameter(dboCommand, "@fechaInicial", DbType.DateTime, fechaTicket.Value.AddSeconds(-2));
                    DatabaseObj.Current.AddInParameter(dboCommand, "@fechaFinal", DbType.DateTime, fechaTicket.Value.AddSeconds(2));

                    using (IDataReader rdr = DatabaseObj.Current.ExecuteReader(dboCommand))
                    {
                        while (rdr.Read())
                        {
                            ClientePuntosMovimientoRow movimiento = new ClientePuntosMovimientoRow
                            {
                                ClientePuntosMovimientoID = rdr.GetInt32(0),
                                FechaHora = rdr.GetDateTime(1),
                                Puntos = rdr.GetDouble(2),
                                ClienteID = rdr.GetGuid(3),
                                TicketID = (!rdr.IsDBNull(4)) ? (int?)rdr.GetInt32(4) : (int?)null,
                                IsPuntosCaducados = rdr.GetBoolean(5)
                            };

                            movimientos.Add(movimiento);
                        }
                    }
                }
            }

            // Returns an empty list, never null, when neither strategy applies or neither finds
            // rows.
            return movimientos;
        }

        /// <summary>
        /// Returns true when the employee has at least one balance movement. COUNT(*) always yields
        /// one row, and the scalar is cast directly to int.
        /// </summary>
        public static bool EmpleadoSaldoMovimiento_HasMovements(Guid empleadoID)
        {
            bool empleadoMovement = false;

            DbCommand dboCommand = DatabaseObj.Current.GetSqlStringCommand(
                    @"SELECT COUNT(*) FROM EmpleadoSaldoMovimiento WHERE empleadoID = @empleadoid");
            DatabaseObj.Current.AddInParameter(dboCommand, "@empleadoid", DbType.Guid, empleadoID);

            object result = DatabaseObj.Current.ExecuteScalar(dboCommand);

            // If the scalar comes back as DBNull, the method returns false.
            if (result != DBNull.Value)
            {
                empleadoMovement = ((int)result > 0) ? true : false;
            }

            return empleadoMovement;
        }

        /// <summary>
        /// Returns one page of balance movements joined to their concept name, numbered by movement
        /// ID and then time. The page number is zero-based: with a page size of 20, page 0 gives
        /// rows 1 to 20 and page 2 gives rows 41 to 60.
        /// </summary>
        public static List<EmpleadoSaldoHistory> GetEmpleadoSaldoMovimientoByEmpleado(Guid? empleadoID, int?  pageSize, int? pageNumber)
        {
            List<EmpleadoSaldoHistory> movimientos = new List<EmpleadoSaldoHistory>();

            DbCommand dboCommand = DatabaseObj.Current.GetSqlStringCommand(
@"
SELECT 
	empleadoSaldoMovimientoID,
	fechaHora,
	concepto,
	importe 
FROM 
	(
		SELECT 
			EmpleadoSaldoMovimiento.empleadoSaldoMovimientoID,
			EmpleadoSaldoMovimiento.fechaHora,
			EmpleadoSaldoMovimientoConcepto.nombre as concepto,
			EmpleadoSaldoMovimiento.importe, 
			ROW_NUMBER() OVER (
			ORDER BY 
				EmpleadoSaldoMovimiento.empleadoSaldoMovimientoID, 
				EmpleadoSaldoMovimiento.fechaHora
			) AS RowNumber 
		FROM 
			EmpleadoSaldoMovimiento INNER JOIN	
			EmpleadoSaldoMovimientoConcepto ON EmpleadoSaldoMovimientoConcepto.empleadoSaldoMovimientoConceptoID = EmpleadoSaldoMovimiento.empleadoSaldoMovimientoConceptoID
		WHERE
			EmpleadoSaldoMovimiento.empleadoID = COALESCE(@empleadoid, EmpleadoSaldoMovimiento.empleadoID)
	)t 
WHERE 	
	RowNumber BETWEEN @PageSize * @PageNumber + 1 AND 
	@PageSize * (@PageNumber + 1)");

            DatabaseObj.Current.AddInParameter(dboCommand, "@empleadoid", DbType.Guid, (empleadoID.HasValue) ? (object)empleadoID.Value : DBNull.Value);
            // A null page size or page number becomes NULL in the arithmetic, so the BETWEEN
            // bounds are NULL and no row qualifies. The result is then an empty list.
            DatabaseObj.Current.AddInParameter(dboCommand, "@PageSize", DbType.Int32, (pageSize.HasValue) ? (object)pageSize.Value : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dboCommand, "@PageNumber", DbType.Int32, (pageNumber.HasValue) ? (object)pageNumber.Value : DBNull.Value);

            using (IDataReader rdr = DatabaseObj.Current.ExecuteReader(dboCommand))
            {
                while (rdr.Read())
                {
                    EmpleadoSaldoHistory movimiento = new EmpleadoSaldoHistory
                    {
                        EmpleadoSaldoMovimientoID = rdr.GetInt32(0),
                        FechaHora = rdr.GetDateTime(1),
                        Concepto = rdr.GetString(2),
                        Importe = rdr.GetDecimal(3),                        
                    };

                    movimientos.Add(movimiento);
                }
            }

            return movimientos;
        }

		/// <summary>
		/// Lists the employee's balance movements from fechaInicial onward, oldest first. Movements
		/// with no stored ticket are given the ticket that the same employee created within the two
		/// seconds up to and including the movement's time.
		/// </summary>
		public static List<EmpleadoSaldoHistory> GetEmpleadoSaldoMovimiento(Guid? empleadoID, DateTime? fechaInicial)
		{
			List<EmpleadoSaldoHistory> movimientos = new List<EmpleadoSaldoHistory>();

			// The CASE prefers the ticket stored on the movement. The left join adds a ticket only
			// as a fallback, and keeps only the matching ticket with the lowest ID. For example, a
			// movement at 12:00:01 matches a ticket created at 12:00:02, because 12:00:01 lies
			// between 12:00:00 and 12:00:02.
			DbCommand dboCommand = DatabaseObj.Current.GetSqlStringCommand(@"
                        SELECT 
                            esm.empleadoSaldoMovimientoID,
                            esm.fechaHora,
                            esm.concepto,
                            esm.importe,
                            CASE WHEN esm.ticketID IS NULL 
                                THEN t.ticketID 
                                ELSE esm.ticketID 
                            END ticketID
                        FROM 
                            EmpleadoSaldoMovimiento esm left outer join
                            ticket t on (esm.ticketID IS NULL AND t.empleadoID = esm.empleadoID AND esm.fechaHora BETWEEN DATEADD(second, -2, t.fechaHoraCreacion) AND t.fechaHoraCreacion)
                        WHERE 
                            esm.empleadoID = @empleadoid and esm.fechaHora >= @fechaInicial 
                            AND (t.ticketID IS NULL OR NOT EXISTS (SELECT t2.ticketID FROM ticket t2 WHERE t2.empleadoID = esm.empleadoID AND esm.fechaHora BETWEEN DATEADD(second, -2, t2.fechaHoraCreacion) AND t2.fechaHoraCreacion AND t2.ticketID < t.ticketID))
                        ORDER BY esm.fechaHora");

			DatabaseObj.Current.AddInParameter(dboCommand, "@empleadoid", DbType.Guid, (empleadoID.HasValue) ? (object)empleadoID.Value : DBNull.Value);
			// A null fechaInicial makes the comparison NULL, so no movement qualifies and the list
			// is empty.
			DatabaseObj.Current.AddInParameter(dboCommand, "@fechaInicial", DbType.DateTime, (fechaInicial.HasValue) ? (object)fechaInicial.Value : DBNull.Value);

			using (IDataReader rdr = DatabaseObj.Current.ExecuteReader(dboCommand))
			{
				while (rdr.Read())
				{
					EmpleadoSaldoHistory movimiento = new EmpleadoSaldoHistory();

					movimiento.EmpleadoSaldoMovimientoID = rdr.GetInt32(0);
					movimiento.FechaHora = rdr.GetDateTime(1);
					movimiento.Concepto = rdr.GetString(2);
					movimiento.Importe = rdr.GetDecimal(3);

					// When neither a stored ticket nor a time-matched ticket exists, TicketID is
					// left at the value EmpleadoSaldoHistory gives it on construction.
					if (!rdr.IsDBNull(4))
					{
						movimiento.TicketID = rdr.GetInt32(4);
					}

					movimientos.Add(movimiento);
				}
			}
		 
			return movimientos;
		}

		/// <summary>
		/// Lists the employee's movements between the two dates, both ends inclusive, ordered by
		/// time. Only the ticket ID stored on the movement is read; no ticket is matched by time.
		/// </summary>
		public static List<EmpleadoSaldoHistory> GetEmpleadoSaldoMovimientoByDate(Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
		{
			List<EmpleadoSaldoHistory> movimientos = new List<EmpleadoSaldoHistory>();
				
			DbCommand dboCommand = DatabaseObj.Current.GetSqlStringCommand(@"SELECT empleadoSaldoMovimientoID,fechaHora,concepto,importe, ticketID 
                                                                    FROM 
                                                                    EmpleadoSaldoMovimiento 
                                                                    WHERE 
                                                                    empleadoID = @empleadoid 
                                                                    AND fechaHora BETWEEN @fechaInicial AND @fechaFinal
                                                                    ORDER BY fechaHora");
            
            DatabaseObj.Current.AddInParameter(dboCommand, "@empleadoid", DbType.Guid, (empleadoID.HasValue) ? (object)empleadoID.Value : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dboCommand, "@fechaInicial", DbType.DateTime, (fechaInicial.HasValue) ? (object)fechaInicial.Value : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dboCommand, "@fechaFinal", DbType.DateTime, (fechaFinal.HasValue) ? (object)fechaFinal.Value : DBNull.Value);

            using (IDataReader rdr = DatabaseObj.Current.ExecuteReader(dboCommand))
            {
                while (rdr.Read())
                {
                    // Unlike GetEmpleadoSaldoMovimiento, a missing ticket ID is mapped to 0 here,
                    // so callers reading this list see 0 rather than an unset value.
                    EmpleadoSaldoHistory movimiento = new EmpleadoSaldoHistory
                    {
                        EmpleadoSaldoMovimientoID = rdr.GetInt32(0),
                        FechaHora = rdr.GetDateTime(1),
                        Concepto = rdr.GetString(2),
                        Importe = rdr.GetDecimal(3),
                        TicketID = (rdr.IsDBNull(4))?0:rdr.GetInt32(4)
                    };

                    movimientos.Add(movimiento);
                }
            }

            return movimientos;
		}
		
		/// <summary>
		/// Returns every schedule type flagged as the default. The result is a list, so it can be
		/// empty or hold more than one row, depending on the data.
		/// </summary>
		public static List<TipoHorarioRow> GetTipoHorarioPredeterminado()
		{	
			List<TipoHorarioRow> result = new List<TipoHorarioRow>();
				
			DbCommand dboCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT tipoHorarioID, descripcion, horaInicio1, horaFin1, horaInicio2, horaFin2, predeterminado FROM TipoHorario WHERE predeterminado = 1");
					
			using (IDataReader rdr = DatabaseObj.Current.ExecuteReader(dboCommand))
			{
				while (rdr.Read())
				{
					// Start and end hours are read as strings. The second pair of hours can be
					// NULL and is then mapped to null.
					TipoHorarioRow tipoHorario = new TipoHorarioRow
					{
						TipoHorarioID = rdr.GetInt32(0),
                        Descripcion = (!rdr.IsDBNull(1)) ? rdr.GetString(1) : null,
                        HoraInicio1 = (!rdr.IsDBNull(2)) ? rdr.GetString(2) : null,
                        HoraFin1 = (!rdr.IsDBNull(3)) ? rdr.GetString(3) : null,
                        HoraInicio2 = (!rdr.IsDBNull(4)) ? rdr.GetString(4) : null,
                        HoraFin2 = (!rdr.IsDBNull(5)) ? rdr.GetString(5) : null,
						Predeterminado = rdr.GetBoolean(6)
					};

					result.Add(tipoHorario);
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Returns the calendar days of one year, each joined to its schedule type's hours. The
		/// range runs from January 1 at 00:00:00 to December 31 at 23:59:59.
		/// </summary>
		public static List<Calendario> GetCalendarioByYear(int? year)
		{
			List<Calendario> result = new List<Calendario>();
			
			// Convert.ToInt32 turns a null year into 0. The later AddMonths would then move the
			// date before year 1 and throw, so callers must pass a year.
			int yearint = Convert.ToInt32(year);
			DateTime fechaInicial = new DateTime(1900, 01, 01);
            // The year is reached by adding whole months to 1900-01-01. For 2024 that is (2024 -
            // 1900) * 12 = 1488 months, which gives 2024-01-01. One year minus one second then
            // gives 2024-12-31 23:59:59.
            fechaInicial = fechaInicial.AddMonths((yearint - 1900) * 12);
            DateTime fechaFinal = fechaInicial.AddYears(1).AddSeconds(-1);
					
			// The inner join returns only days whose tipoHorarioID exists in TipoHorario. Results
			// are ordered by date.
			DbCommand dboCommand = DatabaseObj.Current.GetSqlStringCommand(@" SELECT Calendario.fecha, Calendario.descripcion AS calendarioDescripcion,TipoHorario.tipoHorarioID,TipoHorario.descripcion AS tipoHorarioDescripcion,TipoHorario.horaInicio1,TipoHorario.horaFin1,TipoHorario.horaInicio2,TipoHorario.horaFin2,Calendario.automatico FROM Calendario
					INNER JOIN TipoHorario ON Calendario.tipoHorarioID = TipoHorario.tipoHorarioID WHERE fecha BETWEEN @fechaInicio AND @fechaFin ORDER BY fecha");
					
			DatabaseObj.Current.AddInParameter(dboCommand, "@year", DbType.Int32, (year.HasValue) ? (object)year.Value : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dboCommand, "@fechaInicio", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dboCommand, "@fechaFin", DbType.DateTime, fechaFinal);
					
			using (IDataReader rdr = DatabaseObj.Current.ExecuteReader(dboCommand))
			{
				while (rdr.Read())
				{
					Calendario movimiento = new Calendario
					{
						Fecha = rdr.GetDateTime(0),
						CalendarioDescripcion = (!rdr.IsDBNull(1)) ? rdr.GetString(1) : null,
						TipoHorarioID = rdr.GetInt32(2),
						TipoHorarioDescripcion = (!rdr.IsDBNull(3)) ? rdr.GetString(3) : null,
                        HoraInicio1 = (!rdr.IsDBNull(4)) ? rdr.GetString(4) : null,
                        HoraFin1 = (!rdr.IsDBNull(5)) ? rdr.GetString(5) : null,
                        HoraInicio2 = (!rdr.IsDBNull(6)) ? rdr.GetString(6) : null,
                        HoraFin2 = (!rdr.IsDBNull(7)) ? rdr.GetString(7) : null,
						Automatico = rdr.GetBoolean(8)
					};

					result.Add(movimiento);
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Reads calendar days joined to their schedule hours, starting from the first day of the
		/// given month. Year and month are both converted with Convert.ToInt32, so null for either
		/// becomes 0.
		/// </summary>
		public static List<Calendario> GetCalendarioByMonth(int? year, int? month)
		{
			List<Calendario> result = new List<Calendario>();
			
			int yearint = Convert.ToInt32(year);
			int monthint = Convert.ToInt32(month);
			
			DateTime fechaInicio = new DateTime(1900, 01, 01);
            // The start date is built by adding month offsets to 1900-01-01. For year 2024, month
            // 3 that is 124 * 12 + 3 - 1 = 1490 months, which gives 2024-03-01.
            fechaInicio = fechaInicio.AddMonths((yearint - 1900) * 12 + monthint - 1);
            DateTime fechaFin = fechaInicio.AddMonths(1).AddSeconds(-1);
										
			DbCommand dboCommand = DatabaseObj.Current.GetSqlStringCommand(@" SELECT Calendario.fecha,Calendario.descripcion AS calendarioDescripcion,TipoHorario.tipoHorarioID, TipoHorario.descripcion AS tipoHorarioDescripcion,TipoHorario.horaInicio1,TipoHorario.horaFin1,TipoHorario.horaInicio2,TipoHorario.horaFin2, Calendario.automatico FROM Calendario
					INNER JOIN TipoHorario ON Calendario.tipoHorarioID = TipoHorario.tipoHorarioID WHERE fecha BETWEEN @fechaInicio AND @fechaFin ORDER BY fecha");
			
			DatabaseObj.Current.AddInParameter(dboCommand, "@year", DbType.Int32, (year.HasValue) ? (object)year.Value : DBNull.Value);
			DatabaseObj.Current.AddInParameter(dboCommand, "@month", DbType.Int32, (month.HasValue) ? (object)month.Value : DBNull.Value);
            DatabaseObj.Current.AddInParameter(dboCommand, "@fechaInicio", DbType.DateTime, fechaInicio);
            DatabaseObj.Current.AddInParameter(dboCommand, "@fechaFin", DbType.DateTime, fechaFin);
								
			using (IDataReader rdr = DatabaseObj.Current.ExecuteReader(dboCommand))
			{
				while (rdr.Read())
				{
					Calendario movimiento = new Calendario
					{
						Fecha = rdr.GetDateTime(0),
						CalendarioDescripcion = (!rdr.IsDBNull(1)) ? rdr.GetString(1) : null,
						TipoHorarioID = rdr.GetInt32(2),
						TipoHorarioDescripcion = (!rdr.IsDBNull(3)) ? rdr.GetString(3) : null,
                        HoraInicio1 = (!rdr.IsDBNull(4)) ? rdr.GetString(4) : null,
                        HoraFin1 = (!rdr.IsDBNull(5)) ? rdr.GetString(5) : null,
                        HoraInicio2 = (!rdr.IsDBNull(6)) ? rdr.GetString(6) : null,
                        HoraFin2 = (!rdr.IsDBNull(7)) ? rdr.GetString(7) : null,
						Automatico = rdr.GetBoolean(8)
					};

					result.Add(movimiento);
				}
			}
			
			return result;
		}		
		
		/// <summary>
		/// COALESCE compares the column with itself when the argument is null, so every row whose
		/// tipoHorarioID is not NULL is returned. When a value is passed, only that schedule type's
		/// days are returned.
		/// </summary>
		public static List<CalendarioRow> GetCalendarioByTipoHorario(int? tipoHorarioID)
		{
			List<CalendarioRow> result = new List<CalendarioRow>();
				
			DbCommand dboCommand = DatabaseObj.Current.GetSqlStringCommand(@"SELECT fecha,tipoHorarioID,descripcion,automatico FROM Calendario
									WHERE	tipoHorarioID = COALESCE(@tipoHorarioID, tipoHorarioID)");
					
			DatabaseObj.Current.AddInParameter(dboCommand, "@tipoHorarioID", DbType.Int32, (tipoHorarioID.HasValue) ? (object)tipoHorarioID.Value : DBNull.Value);
					
			using (IDataReader rdr = DatabaseObj.Current.ExecuteReader(dboCommand))
			{
				while (rdr.Read())
				{
					CalendarioRow movimiento = new CalendarioRow
					{						
						Fecha = rdr.GetDateTime(0),
						TipoHorarioID = rdr.GetInt32(1),
                        Descripcion = (!rdr.IsDBNull(2)) ? rdr.GetString(2) : null,
						Automatico = rdr.GetBoolean(3)
					};

					result.Add(movimiento);
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Returns holidays whose start is strictly later than the database server's current time,
		/// so a holiday already in progress is left out. A null employee ID selects every employee.
		/// Results are sorted by employee, then by start date.
		/// </summary>
		public static List<EmpleadoVacacion> GetEmpleadoVacacionNextByEmpleado(Guid? empleadoID)
		{
			List<EmpleadoVacacion> result = new List<EmpleadoVacacion>();
				
			DbCommand dboCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT EmpleadoVacacion.empleadoVacacionID,EmpleadoVacacion.empleadoID,EmpleadoVacacion.fecha,EmpleadoVacacion.fecha FROM	EmpleadoVacacion WHERE EmpleadoVacacion.fecha > GETDATE() AND EmpleadoVacacion.empleadoID = COALESCE(@empleadoid, EmpleadoVacacion.empleadoID) ORDER BY EmpleadoVacacion.empleadoID,EmpleadoVacacion.fecha");
					
			DatabaseObj.Current.AddInParameter(dboCommand, "@empleadoid", DbType.Guid, (empleadoID.HasValue) ? (object)empleadoID.Value : DBNull.Value);
					
			using (IDataReader rdr = DatabaseObj.Current.ExecuteReader(dboCommand))
			{
				while (rdr.Read())
				{
					EmpleadoVacacion movimiento = new EmpleadoVacacion
					{
						EmpleadoVacacionID = rdr.GetInt32(0),
						EmpleadoID = rdr.GetGuid(1),
						FechaInicio = rdr.GetDateTime(2),
						FechaFin = rdr.GetDateTime(3)
					};

					result.Add(movimiento);
				}
			}
			
			return result;
		}

		/// <summary>
		/// Returns the price rows of one item, or, when itemID is null, every row whose itemID is
		/// not NULL. The COALESCE works the same way as in GetCalendarioByTipoHorario.
		/// </summary>
		public static List<ItemTarifaRow> GetItemTarifaByItem(long? itemID)
		{
			List<ItemTarifaRow> result = new List<ItemTarifaRow>();
			
			DbCommand dboCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT itemTarifaID,itemID,tarifaID,pvp FROM ItemTarifa WHERE itemID = COALESCE(@itemID, itemID)");
			
			DatabaseObj.Current.AddInParameter(dboCommand, "@itemID", DbType.Int64, (itemID.HasValue) ? (object)itemID.Value : DBNull.Value);
					
			using (IDataReader rdr = DatabaseObj.Current.ExecuteReader(dboCommand))
			{
				while (rdr.Read())
				{
					ItemTarifaRow movimiento = new ItemTarifaRow
					{
						ItemTarifaID = rdr.GetInt32(0),
						ItemID = rdr.GetInt64(1),
						TarifaID = rdr.GetInt32(2),
						Pvp = rdr.GetDecimal(3)
					};

					result.Add(movimiento);
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Counts the employee's appointments that overlap the range and returns the count through
		/// num. Agenda rows are matched on recursoID. The count is read into a scratch AgendaRow
		/// and then copied to num.
		/// </summary>
		public static void GetNumCitasByEmpleado(Guid empleadoID, DateTime fechaInicial, DateTime fechaFinal, out int num)
		{	
			num = 0;
			AgendaRow result = new AgendaRow();
				
			// The one-second shifts keep an appointment that only touches a boundary from
			// counting. For a range of 10:00 to 11:00, a 9:00 to 10:00 appointment is not counted:
			// 9:00:01 and 9:59:59 both fall outside the range, and it does not cover the whole
			// range. An appointment from 9:00 to 12:00 is counted through the third condition.
			DbCommand dboCommand = DatabaseObj.Current.GetSqlStringCommand(@"SELECT COUNT(agendaID) FROM Agenda WHERE recursoID = @empleadoid AND
					(DATEADD(second, 1, fechaInicio) BETWEEN @fechaInicial and @fechaFinal OR DATEADD(second, -1, fechaFin) BETWEEN @fechaInicial and @fechaFinal OR (fechaInicio <= @fechaInicial AND fechaFin >= @fechaFinal))");
					
			DatabaseObj.Current.AddInParameter(dboCommand, "@empleadoid", DbType.Guid, empleadoID);
            DatabaseObj.Current.AddInParameter(dboCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dboCommand, "@fechaFinal", DbType.DateTime, fechaFinal);
					
			using (IDataReader rdr = DatabaseObj.Current.ExecuteReader(dboCommand))
			{
				// COUNT always returns exactly one row, so the loop assigns once. num is set to 0
				// at the start so that it has a value before any call that could throw.
				while (rdr.Read())
				{
					result.AgendaID = rdr.GetInt32(0);
				}
			}

			num = result.AgendaID;
		}

        /// <summary>
        /// Returns the client's appointments that start within the range, both ends inclusive,
        /// ordered by start time, with the client, employee and service names added.
        /// </summary>
        public static List<ProximasCitasRow> GetCitasByCliente(Guid clienteID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<ProximasCitasRow> result = new List<ProximasCitasRow>();

            // The inner join to Cliente drops appointments with no matching client. The left joins
            // keep appointments that have no employee or service, and those names are then NULL.
            DbCommand dboCommand = DatabaseObj.Current.GetSqlStringCommand(@"SELECT A.agendaID, A.fechaInicio, E.nombre, A.clienteID, S.Nombre, A.Observaciones, C.Nombre, C.Apellidos FROM 
                                                                    Cliente C JOIN Agenda A ON C.clienteID = A.clienteID
                                                                    left outer join Empleado E ON E.empleadoid=A.recursoID 
                                                                    left outer join Servicio S ON S.servicioID=A.servicioID 
                                                                    WHERE A.clienteID = @clienteID AND A.fechaInicio BETWEEN @fechaInicial AND @fechaFinal
                                                                    ORDER BY fechaInicio");

            DatabaseObj.Current.AddInParameter(dboCommand, "@clienteID", DbType.Guid, clienteID);
            DatabaseObj.Current.AddInParameter(dboCommand, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(dboCommand, "@fechaFinal", DbType.DateTime, fechaFinal);

            using (IDataReader rdr = DatabaseObj.Current.ExecuteReader(dboCommand))
            {
                while (rdr.Read())
                {
                    // Employee and service names become null when missing, while the comment and
                    // the client name become empty strings. The client name is first name and
                    // surnames joined by a space, for example "Ana" and "Ruiz" give "Ana Ruiz".
                    ProximasCitasRow rowCita = new ProximasCitasRow()
                    {
                        AgendaID = rdr.GetInt32(0),
                        FechaInicio = rdr.GetDateTime(1),
                        NombreEmpleado = (!rdr.IsDBNull(2)) ? rdr.GetString(2) : null,
                        ClienteID = rdr.GetGuid(3),
                        NombreServicio = (!rdr.IsDBNull(4)) ? rdr.GetString(4) : null,
                        Comentario = (!rdr.IsDBNull(5)) ? rdr.GetString(5) : string.Empty,
                        NombreCliente = (!rdr.IsDBNull(6)) ? rdr.GetString(6) + " " + rdr.GetString(7) : string.Empty
                    };

                    result.Add(rowCita);
                }
            }

            return result;
        }
	}
}

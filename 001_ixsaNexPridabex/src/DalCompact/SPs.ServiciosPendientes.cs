/*
 * Runs fixed SQL queries against the salon database and turns each result row into a list item or
 * a single count. Every method follows the same path: build a text command on the shared
 * DatabaseObj.Current, attach its parameters, run it, and copy columns by position into new
 * objects until the reader is exhausted. Prepaid pack rows in ClienteServicioBono drive most
 * queries. In those queries, pending uses are the sum of bought uses minus the sum of uses made,
 * and the earliest expiry is reported. No state is kept between calls, so the methods can be
 * called in any order.
 */
using System;
using System.Collections.Generic;

using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.DalCompact;
using System.Data;
using System.Data.Common;
using ixsaNex.Pridabex.Data;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
    /// <summary>
    /// Holds only static query methods, each opening and disposing its own reader, so no instance
    /// state takes part.
    /// </summary>
    internal sealed partial class SPs
    {
        /// <summary>
        /// Obtiene los servicios pendientes
        /// </summary>
        public static List<ServicioPendiente> GetServiciosPendientes()
        {
            List<ServicioPendiente> servicios = new List<ServicioPendiente>();

            // Groups pack rows per client and service. Only packs that still have uses left and
            // either have no expiry or expire later than now are summed. Take one client with two
            // packs for the same service: one has 10 uses with 3 made, the other 5 uses with 5
            // made. The second pack is filtered out, so the row shows 7 pending. MIN ignores null
            // expiries, so the date is null only when no counted pack has one. Rows are sorted by
            // client first name, then surname.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT DISTINCT Cliente.clienteID,Cliente.nombre,Cliente.apellidos,Servicio.servicioID,Servicio.nombre,(SUM(ClienteServicioBono.numUsos) - SUM(ClienteServicioBono.numUsosRealizados)) as numUsosPendientes,MIN(ClienteServicioBono.fechaCaducidad) as fechaCaducidad
FROM Servicio
INNER JOIN
	ClienteServicioBono ON ClienteServicioBono.servicioID = Servicio.servicioID
INNER JOIN
	Cliente ON Cliente.clienteID = ClienteServicioBono.clienteID
WHERE
	ClienteServicioBono.numUsos > ClienteServicioBono.numUsosRealizados AND
	(ClienteServicioBono.fechaCaducidad IS NULL OR
	ClienteServicioBono.fechaCaducidad > GETDATE())
GROUP BY Cliente.clienteID,Cliente.nombre,Cliente.apellidos,Servicio.servicioID,Servicio.nombre
ORDER BY Cliente.nombre, Cliente.apellidos");

            // The using block disposes the reader when the loop ends or when mapping a row throws.
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // Columns are read by position, so they must stay in SELECT order: client id,
                    // first name, surname, service id, service name, pending uses, expiry. The
                    // display name joins first name and surname with one space.
                    ServicioPendiente servicio = new ServicioPendiente
                    {
                        ClienteID = reader.GetGuid(0),
                        Cliente = reader.GetString(1) + " " + reader.GetString(2),
                        ServicioID = reader.GetInt64(3),
                        Nombre = reader.GetString(4),
                        NumUsosPendientes = reader.IsDBNull(5) ? (int?)null : reader.GetInt32(5),
                        FechaCaducidad = reader.IsDBNull(6) ? (DateTime?)null : reader.GetDateTime(6)
                    };

                    servicios.Add(servicio);
                }
            }

            return servicios;
        }

        /// <summary>
        /// Obtiene una lista de clientes
        /// </summary>
        public static List<ClienteRow> GetClientesProcedencias(int idProcedencia, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<ClienteRow> clientes = new List<ClienteRow>();

            // Selects the client columns that ClienteRowDAL.Read maps, filtered by the referral
            // source id and the creation date. With no ORDER BY, rows come back in whatever order
            // the database returns them.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT clienteID, nombre, apellidos, nif, fechaNacimiento, telefonoFijo, telefonoMovil, email, domicilio, poblacion, cp, provincia, saldo, deseaComunicacion,
                    observaciones, accesoWeb, porcDescuentoProducto, porcDescuentoServicio, puntos, codigo, activo, eliminado, sexo, FacebookID, FacebookLinked, FacebookInvitation,
                    TwitterID, TwitterLinked, TwitterInvitation, LimiteCredito, FechaCreacion, Puntuacion, ClienteGrupoID, enviarEmail, enviarSMS, clienteProcedenciaID,
                    fechaActualizacionPuntos, recomendadoPor FROM Cliente 
                    WHERE  Cliente.clienteProcedenciaID = @idProcedencia AND Cliente.FechaCreacion BETWEEN @fechaInicial AND @fechaFinal");

            DatabaseObj.Current.AddInParameter(cmd, "@idProcedencia", DbType.Int32, idProcedencia);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, fechaInicial.Date);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", DbType.DateTime, fechaFinal.Date.AddDays(1).AddSeconds(-1));

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    ClienteRow cliente = new ClienteRow();
                    // ClienteRowDAL.Read fills a fresh row from the reader's current record, so
                    // each list entry is a separate object.
                    ClienteRowDAL.Read(cliente, reader);

                    clientes.Add(cliente);
                }
            }

            return clientes;
        }

        /// <summary>
        /// Obtiene una lista de cita no presentada
        /// </summary>
        public static List<AgendaRow> GetNoPresentado(DateTime fechaInicial, DateTime fechaFinal)
        {
            List<AgendaRow> citas = new List<AgendaRow>();

            // An appointment counts as a no-show when no ticket is linked to it. It must also lie
            // wholly inside the range: it starts at or after midnight of the first day and ends no
            // later than the last second of the final day.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"
            SELECT * 
            FROM Agenda 
            WHERE Agenda.fechaInicio >= @fechaInicial AND Agenda.fechaFin <= @fechaFinal AND Agenda.ticketID IS NULL ");

            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", DbType.DateTime, fechaInicial.Date);
            // Moves the end to 23:59:59 of fechaFinal's day. A call with fechaFinal on day D at
            // 15:00 therefore still includes an appointment ending at 20:00 on D. Any time of day
            // on fechaInicial is dropped back to midnight.
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", DbType.DateTime, fechaFinal.Date.AddDays(1).AddSeconds(-1));

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    AgendaRow cita = new AgendaRow();
                    // SELECT * means AgendaRowDAL.Read receives whatever columns Agenda has.
                    AgendaRowDAL.Read(cita, reader);

                    citas.Add(cita);
                }
            }

            return citas;
        }

        /// <summary>
        /// Obtiene una lista de clientes
        /// </summary>
        public static List<ClienteRow> GetClientesMorosos()
        {
            List<ClienteRow> clientes = new List<ClienteRow>();

            // A negative balance marks a client as owing money, so a zero balance is left out.
            // Rows are ordered by first name only.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT clienteID, nombre, apellidos, nif, fechaNacimiento, telefonoFijo, telefonoMovil, email, domicilio, poblacion, cp, provincia, saldo, deseaComunicacion, observaciones, accesoWeb, porcDescuentoProducto, porcDescuentoServicio, puntos, codigo, activo, eliminado, sexo, FacebookID, FacebookLinked, FacebookInvitation, TwitterID, TwitterLinked, TwitterInvitation, LimiteCredito, FechaCreacion, Puntuacion, ClienteGrupoID, enviarEmail, enviarSMS, clienteProcedenciaID, fechaActualizacionPuntos, recomendadoPor FROM Cliente WHERE Cliente.saldo < 0 ORDER BY Cliente.nombre");

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    ClienteRow cliente = new ClienteRow();
                    ClienteRowDAL.Read(cliente, reader);

                    clientes.Add(cliente);
                }
            }

            return clientes;
        }

        /// <summary>
        /// Obtiene los servicios pendientes por cliente
        /// </summary>
        public static List<ClienteServicioPendiente> GetServiciosPendientesByCliente(Guid? clienteID)
        {
            List<ClienteServicioPendiente> servicios = new List<ClienteServicioPendiente>();
            
            // Two halves are joined by UNION. The first covers non-generic packs, where the
            // service sits on the pack row itself. The second covers generic packs, whose services
            // come from BonoLinea.servicioID1, so each pack line repeats the pack row. For
            // example, a generic pack of 10 uses with 4 made that lists services A and B gives 6
            // pending for A and 6 for B. Both halves leave out deleted services, used-up packs and
            // expired packs. UNION drops rows equal in every column, but a service found in both
            // halves with different counts appears twice.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
                          ClienteServicioBono.servicioID,Servicio.nombre,SUM(ClienteServicioBono.numUsos) as numUsos,
                          (SUM(ClienteServicioBono.numUsos) - SUM(ClienteServicioBono.numUsosRealizados)) as numUsosPendientes,
                          MIN(ClienteServicioBono.fechaCaducidad) as fechaCaducidad 
                    FROM 
                          ClienteServicioBono INNER JOIN Servicio ON ClienteServicioBono.servicioID = Servicio.servicioID INNER JOIN Bono ON 
                          ClienteServicioBono.bonoID = Bono.bonoID
                    WHERE 
                        ClienteServicioBono.numUsos > ClienteServicioBono.numUsosRealizados AND Bono.generico = '0' AND Servicio.eliminado = '0' 
                        AND (ClienteServicioBono.fechaCaducidad IS NULL OR ClienteServicioBono.fechaCaducidad > GETDATE()) AND 
                        ClienteServicioBono.clienteID = @clienteID GROUP BY ClienteServicioBono.servicioID,Servicio.nombre
                    UNION
                    SELECT
                        BonoLinea.servicioID1,Servicio.nombre,SUM(ClienteServicioBono.numUsos) as numUsos,
                        (SUM(ClienteServicioBono.numUsos) - SUM(ClienteServicioBono.numUsosRealizados)) as numUsosPendientes,
                        MIN(ClienteServicioBono.fechaCaducidad) as fechaCaducidad 
                    FROM 
                        ClienteServicioBono INNER JOIN Bono ON ClienteServicioBono.bonoID = Bono.bonoID
                        INNER JOIN BonoLinea ON ClienteServicioBono.bonoID = BonoLinea.bonoID INNER JOIN Servicio ON BonoLinea.servicioID1 =
                        Servicio.servicioID
                    WHERE 
                        ClienteServicioBono.numUsos > ClienteServicioBono.numUsosRealizados AND Bono.generico = '1' AND Servicio.eliminado = '0'
                        AND (ClienteServicioBono.fechaCaducidad IS NULL OR ClienteServicioBono.fechaCaducidad > GETDATE()) AND 
                        ClienteServicioBono.clienteID = @clienteID 
                    GROUP BY 
                        BonoLinea.servicioID1,Servicio.nombre");

            // A null clienteID is sent as DBNull. Since clienteID = NULL is never true in SQL, the
            // query then returns an empty list.
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid, clienteID.HasValue ? (object)clienteID.Value : DBNull.Value);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // Column 2 holds the total bought uses, column 3 the pending uses and column 4
                    // the earliest expiry.
                    ClienteServicioPendiente servicio = new ClienteServicioPendiente
                    {
                        ServicioID = reader.GetInt64(0),
                        Nombre = reader.GetString(1),
                        NumUsos = reader.IsDBNull(2) ? (int?)null : reader.GetInt32(2),
                        NumUsosPendientes = reader.IsDBNull(3) ? (int?)null : reader.GetInt32(3),
                        FechaCaducidad = reader.IsDBNull(4) ? (DateTime?)null : reader.GetDateTime(4)
                    };

                    servicios.Add(servicio);
                }
            }

            return servicios;
        }

        /// <summary>
        /// Obtiene los servicios pendientes por cliente
        /// </summary>
        public static List<ClienteServicioPendiente> GetAllServiciosPendientesByCliente(Guid? clienteID)
        {
            List<ClienteServicioPendiente> servicios = new List<ClienteServicioPendiente>();

            // Unlike GetServiciosPendientesByCliente, this query has no generic/non-generic split,
            // no deleted-service filter and no check that uses remain. Fully used packs therefore
            // still appear, with zero pending, as long as they have not expired. The LEFT OUTER
            // JOIN keeps pack rows whose service is null or not found, and all such rows for the
            // client fall into one group.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT ClienteServicioBono.servicioID,Servicio.nombre,SUM(ClienteServicioBono.numUsos) as numUsos,(SUM(ClienteServicioBono.numUsos) - SUM(ClienteServicioBono.numUsosRealizados)) as numUsosPendientes,MIN(ClienteServicioBono.fechaCaducidad) as fechaCaducidad FROM ClienteServicioBono LEFT OUTER JOIN Servicio ON ClienteServicioBono.servicioID = Servicio.servicioID WHERE (ClienteServicioBono.fechaCaducidad IS NULL OR ClienteServicioBono.fechaCaducidad > GETDATE()) AND ClienteServicioBono.clienteID = @clienteID GROUP BY ClienteServicioBono.servicioID,Servicio.nombre");
           
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid, clienteID.HasValue ? (object)clienteID.Value : DBNull.Value);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // Rows from that group yield a null ServicioID and an empty Nombre. The id is
                    // read as a 64-bit value and narrowed to int.
                    ClienteServicioPendiente servicio = new ClienteServicioPendiente
                    {
                        ServicioID = reader.IsDBNull(0) ? (int?)null : (int)reader.GetInt64(0),
                        Nombre = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                        NumUsos = reader.IsDBNull(2) ? (int?)null : reader.GetInt32(2),
                        NumUsosPendientes = reader.IsDBNull(3) ? (int?)null : reader.GetInt32(3),
                        FechaCaducidad = reader.IsDBNull(4) ? (DateTime?)null : reader.GetDateTime(4)
                    };

                    servicios.Add(servicio);
                }
            }

            return servicios;
        }

        /// <summary>
        /// Obtiene los usos de bonometro de un ticket identificado
        /// </summary>
        public static int GetUsedSessionBondInTicket(int ticketID)
        {
            // Counts the pack rows reached through the ticket's lines that have more than zero
            // uses made. COUNT(*) yields 0, not an empty result, when nothing matches.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT COUNT(*)
                    FROM 
	                    ClienteServicioBono
		                    INNER JOIN TicketLinea ON ClienteServicioBono.TicketLineaID = TicketLinea.TicketLineaID
		                    INNER JOIN Ticket ON TicketLinea.TicketID = Ticket.TicketID
                    WHERE 
	                    Ticket.TicketID = @ticketid AND ClienteServicioBono.numUsosRealizados > 0");
            DatabaseObj.Current.AddInParameter(cmd, "@ticketid", DbType.Int32, ticketID);

            return (DatabaseObj.Current.ExecuteScalar(cmd) as int?).Value;
        }

        /// <summary>
        /// Returns every pack row whose TicketLineaID equals the given line, in database order,
        /// with all eight stored columns. An id with no match gives an empty list.
        /// </summary>
        public static List<ClienteServicioBonoRow> GetSessionBondInTicketLine(int ticketLineID)
        {
            List<ClienteServicioBonoRow> clienteServicioBonos = new List<ClienteServicioBonoRow>();
            
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT ClienteServicioBonoID, ClienteID, ServicioID, BonoID, NumUsos, NumUsosRealizados, FechaCaducidad, TicketLineaID
                    FROM 
	                    ClienteServicioBono
                    WHERE 
	                    ClienteServicioBono.TicketLineaID = @ticketlineaid");
            DatabaseObj.Current.AddInParameter(cmd, "@ticketlineaid", DbType.Int32, ticketLineID);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // ServicioID, FechaCaducidad and TicketLineaID may be null and are checked
                    // first. The other columns are read directly.
                    ClienteServicioBonoRow clienteServicioBono = new ClienteServicioBonoRow
                    {
                        ClienteServicioBonoID = reader.GetInt32(0),
                        ClienteID = reader.GetGuid(1),
                        ServicioID = reader.IsDBNull(2) ? (long?)null : reader.GetInt64(2),
                        BonoID = reader.GetInt64(3),
                        NumUsos = reader.GetInt32(4),
                        NumUsosRealizados = reader.GetInt32(5),
                        FechaCaducidad = reader.IsDBNull(6) ? (DateTime?)null : reader.GetDateTime(6),
                        TicketLineaID = reader.IsDBNull(7) ? (int?)null : reader.GetInt32(7)
                    };

                    clienteServicioBonos.Add(clienteServicioBono);
                }
            }

            return clienteServicioBonos;
        }

        /// <summary>
        /// Obtiene los servicios pendientes por cliente y bono
        /// </summary>
        public static List<ClienteServicioPendiente> GetServiciosPendientesByBono(Guid? clienteID, long? bonoID)
        {
            // Guid.Empty is treated like no client, so both become DBNull below.
            if (clienteID == Guid.Empty) clienteID = null;

            List<ClienteServicioPendiente> servicios = new List<ClienteServicioPendiente>();
            
            // Same two-part shape as GetServiciosPendientesByCliente, but limited to one pack
            // through @bonoID. When no client is given, COALESCE(@clienteID, clienteID) compares
            // the column with itself. The sums then run across every client holding that pack, so
            // two clients with 3 and 2 uses left give one row showing 5.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT                                     
                          servicio.servicioID,
                          Servicio.nombre,
                          (SUM(ClienteServicioBono.numUsos) - SUM(ClienteServicioBono.numUsosRealizados)) as numUsosPendientes,
                          MIN(ClienteServicioBono.fechaCaducidad) as fechaCaducidad 
                    FROM 
                          ClienteServicioBono INNER JOIN 
                          Servicio ON ClienteServicioBono.servicioID = Servicio.servicioID INNER JOIN
                          Bono ON Bono.bonoID = ClienteServicioBono.bonoID
                    WHERE 
                          Bono.generico = 0 AND
                          ClienteServicioBono.numUsos > ClienteServicioBono.numUsosRealizados AND 
                          (ClienteServicioBono.fechaCaducidad IS NULL OR ClienteServicioBono.fechaCaducidad > GETDATE()) AND 
                          ClienteServicioBono.bonoID = @bonoID AND Servicio.eliminado = '0' AND
                          ClienteServicioBono.clienteID = COALESCE(@clienteID, ClienteServicioBono.clienteID)
                    GROUP BY     
                          Servicio.servicioID,
                          Servicio.nombre
                    UNION
                    SELECT                             
                          servicio.servicioID,
                          servicio.nombre,
                          (SUM(ClienteServicioBono.numUsos) - SUM(ClienteServicioBono.numUsosRealizados)) as numUsosPendientes,
                          MIN(ClienteServicioBono.fechaCaducidad) as fechaCaducidad 
                    FROM
                          ClienteServicioBono INNER JOIN 
                          Bono ON Bono.bonoID = ClienteServicioBono.bonoID INNER JOIN
                          BonoLinea ON ClienteServicioBono.bonoID = BonoLinea.bonoID INNER JOIN Servicio ON
                          BonoLinea.servicioID1 = Servicio.servicioID       
                    WHERE 
                          Bono.generico = 1 AND
                          ClienteServicioBono.numUsos > ClienteServicioBono.numUsosRealizados AND 
                          (ClienteServicioBono.fechaCaducidad IS NULL OR ClienteServicioBono.fechaCaducidad > GETDATE()) AND 
                          ClienteServicioBono.bonoID = @bonoID AND Servicio.eliminado = '0' AND
                          ClienteServicioBono.clienteID = COALESCE(@clienteID, ClienteServicioBono.clienteID) 
                    GROUP BY 
                          servicio.servicioID,
                          servicio.nombre");

            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid, clienteID.HasValue ? (object)clienteID.Value : DBNull.Value);
            // A null bonoID makes bonoID = NULL false for every row, so the result is empty.
            DatabaseObj.Current.AddInParameter(cmd, "@bonoID", DbType.Int64, bonoID.HasValue ? (object)bonoID.Value : DBNull.Value);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // This query selects no total-uses column, so NumUsos is not assigned and the
                    // reader indexes shift down by one.
                    ClienteServicioPendiente servicio = new ClienteServicioPendiente
                    {
                        ServicioID = reader.GetInt64(0),
                        Nombre = reader.GetString(1),
                        NumUsosPendientes = reader.IsDBNull(2) ? (int?)null : reader.GetInt32(2),
                        FechaCaducidad = reader.IsDBNull(3) ? (DateTime?)null : reader.GetDateTime(3)
                    };

                    servicios.Add(servicio);
                }
            }

            return servicios;
        }

        /// <summary>
        /// Obtiene los bonos pendientes por cliente
        /// </summary>
        public static List<ClienteServicioPendiente> GetBonosPendientesByCliente(Guid? clienteID)
        {
            List<ClienteServicioPendiente> servicios = new List<ClienteServicioPendiente>();
            
            // Groups by pack instead of by service and counts only non-generic packs. Pending uses
            // and the earliest expiry cover all of the client's rows for each pack that still have
            // uses left and have not expired.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT ClienteServicioBono.bonoID,
                                                            Bono.nombre,
                                                            (SUM(ClienteServicioBono.numUsos) - SUM(ClienteServicioBono.numUsosRealizados)) as numUsosPendientes,
                                                            MIN(ClienteServicioBono.fechaCaducidad) as fechaCaducidad 
                                                            FROM ClienteServicioBono 
                                                            INNER JOIN Bono ON ClienteServicioBono.bonoID = Bono.bonoID 
                                                            WHERE ClienteServicioBono.numUsos > ClienteServicioBono.numUsosRealizados 
                                                            AND (ClienteServicioBono.fechaCaducidad IS NULL OR ClienteServicioBono.fechaCaducidad > GETDATE()) 
                                                            AND ClienteServicioBono.clienteID = @clienteID AND Bono.generico = 0 GROUP BY 
                                                            ClienteServicioBono.bonoID,Bono.nombre");

            // As in the other per-client queries, a null clienteID matches no rows and yields an
            // empty list.
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid, clienteID.HasValue ? (object)clienteID.Value : DBNull.Value);

            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // ServicioID receives the pack id and Nombre the pack name, so callers see
                    // packs through the same ClienteServicioPendiente shape used for services.
                    ClienteServicioPendiente servicio = new ClienteServicioPendiente
                    {
                        ServicioID = reader.GetInt64(0),
                        Nombre = reader.GetString(1),
                        NumUsosPendientes = reader.IsDBNull(2) ? (int?)null : reader.GetInt32(2),
                        FechaCaducidad = reader.IsDBNull(3) ? (DateTime?)null : reader.GetDateTime(3)
                    };

                    servicios.Add(servicio);
                }
            }

            return servicios;
        }
    }
}

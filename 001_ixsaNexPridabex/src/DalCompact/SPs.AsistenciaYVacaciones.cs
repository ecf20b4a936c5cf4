/*
 * Runs fixed SQL against the compact database through DatabaseObj.Current and turns the rows into
 * entity lists or a flag: a voucher check for a service, attendance history and who is still
 * clocked in, staff not on holiday on a given day, holiday days over a range, quote lines, diary
 * entries by resource or by date span, and a clean-up of null supplier references. Every method
 * builds its own command, binds its parameters by name and reads through a using-scoped reader
 * that is closed before the list is returned. No state is kept between calls, so the methods can
 * be called in any order.
 */
using System;
using System.Collections.Generic;
using ixsaNex.Pridabex.Data;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;
using System.Data.Common;

namespace ixsaNex.Pridabex.DalCompact
{
    internal sealed partial class SPs
    {
        #region Servicio

        /// <summary>
        /// Comprueba si el número de usos es mayor que el número de usos realizados cuando el bono es generico  
        /// </summary>
        /// <param name="servicioKey"></param>
        /// <returns></returns>
        static public bool checkNumUsosIsBiggerThanNumUsosRealizadosWhenBonoIsGeneric(ServicioRowKey servicioKey)
        {
            bool retVal = false;
            // The join pulls every line of each bono that contains the service. It keeps only
            // generic bonos whose customer assignment (ClienteServicioBono) still has uses left,
            // groups by that assignment, and HAVING keeps the groups with a single joined row.
            // Example: a generic bono whose only line is this service, sold with numUsos 5 and
            // numUsosRealizados 3, gives one group of count 1 and passes; a bono with two lines
            // gives count 2 and is dropped.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
                       COUNT(*)
                   FROM 
                       BonoLinea AS bl INNER JOIN Servicio AS s ON bl.servicioID1 = s.servicioID INNER JOIN Bono AS b ON bl.bonoID = b.bonoID 
                       INNER JOIN ClienteServicioBono AS c ON bl.bonoID = c.bonoID 
                   WHERE 
                       bl.bonoID IN (SELECT BonoLinea.bonoID FROM BonoLinea WHERE BonoLinea.servicioID1 = 
                   @servicioID)AND s.eliminado = '0'  AND b.generico = '1' AND c.numUsos > c.numUsosRealizados 
                   GROUP BY 
                       c.clienteServicioBonoID HAVING COUNT(*)<2");

            DatabaseObj.Current.AddInParameter(cmd, "@servicioID", System.Data.DbType.Int64, servicioKey.ServicioID);

            using (System.Data.IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                // Only the first row is read; the result is true when any group survived, and
                // false when the query returns no rows.
                if (reader.Read() && reader.GetInt32(0) < 2) retVal = true;
            }

            return retVal;
        }

        #endregion

        #region Asistencia Empleados

        /// <summary>
        /// Obtiene historial Asistencia por empleados desglosado para estadísticas 
        /// </summary>
        /// <param name="empleadoID"></param>
        /// <param name="fechaInicial"></param>
        /// <param name="fechaFinal"></param>
        /// <returns></returns>
        public static List<HistorialAsistencia> GetHistorialAsistenciasPorEmpleadoDesglosado(Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            List<HistorialAsistencia> retList = new List<HistorialAsistencia>();

            // BETWEEN includes both ends and compares full date-times, so a fechaFinal of 31 May
            // 00:00 leaves out entries clocked in later that day.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT empleadoID, fechaEntrada, fechaSalida   FROM  EmpleadoAsistencia
                WHERE fechaEntrada BETWEEN @fechaInicial AND @fechaFinal AND (@empleadoid IS NULL OR empleadoID = @empleadoid)");

            DatabaseObj.Current.AddInParameter(cmd, "@empleadoid", System.Data.DbType.Guid, empleadoID.HasValue ? (object)empleadoID.Value : System.DBNull.Value);
            // A null date goes in as DBNull, and BETWEEN against NULL matches nothing, so the list
            // comes back empty.
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", System.Data.DbType.DateTime, fechaInicial.HasValue ? (object)fechaInicial.Value : System.DBNull.Value);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", System.Data.DbType.DateTime, fechaFinal.HasValue ? (object)fechaFinal.Value : System.DBNull.Value);

            using (System.Data.IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // A null fechaSalida marks a shift still open, which is the same rule
                    // GetListaDeEmpleadosPresentes uses for presence, so HoraSalida stays null for
                    // such a shift.
                    HistorialAsistencia item = new HistorialAsistencia()
                    {
                        EmpleadoID = reader.GetGuid(0),
                        HoraEntrada =reader.GetDateTime(1),
                        HoraSalida = reader.IsDBNull(2) ? (DateTime?)null : reader.GetDateTime(2)
                    };
                  
                    retList.Add(item);
                }
            }


            return retList;
        }

        #endregion

        #region Asistencia

        /// <summary>
        /// Obtiene la lista de empleados presentes
        /// </summary>
        /// <returns></returns>
        internal static List<EmpleadoRowKey> GetListaDeEmpleadosPresentes()
        {
            List<EmpleadoRowKey> retList = new List<EmpleadoRowKey>();

            // Presence is any attendance row with no exit time; no grouping is done, so an
            // employee with two open rows is listed twice.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT empleadoID   FROM  EmpleadoAsistencia
                WHERE fechaSalida is NULL ");

            using (System.Data.IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    EmpleadoRowKey item = new EmpleadoRowKey()
                    {
                        EmpleadoID = reader.GetGuid(0)
                    };

                    retList.Add(item);
                }
            }


            return retList;
        }
        #endregion

        #region Vacaciones

        /// <summary>
        /// Obtiene la lista de empleados que no estan de vacaciones para la fecha indicada
        /// </summary>
        /// <param name="fecha">Empleados que no estan de vacaciones</param>
        /// <returns></returns>
        internal static List<EmpleadoRow> GetEmpleadoNoVacacionesByDay(DateTime fecha)
        {
            List<EmpleadoRow> retList = new List<EmpleadoRow>();

            // Only active, non-deleted employees are returned, and an employee is left out when a
            // holiday row exists whose fecha equals the day exactly. This column list is what
            // EmpleadoRowDAL.Read receives, so any change to it must match that reader.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT empleadoID, nombre, apellidos, apodo, nif, numSegSocial, fechaNacimiento, telefonoFijo, telefonoMovil, email, domicilio, municipio, cp, provincia, foto, esCliente, perfilSeguridadID, password, saldo, codigo, sexo, activo, eliminado, color FROM Empleado 
            WHERE activo = 1 AND eliminado = 0 AND  NOT EXISTS 
            (SELECT fecha FROM EmpleadoVacacion
            WHERE EmpleadoVacacion.empleadoID = Empleado.empleadoID AND EmpleadoVacacion.fecha = @fecha)");

            // Dropping the time part lets a call made at 16:30 on 3 May match a holiday stored as
            // 3 May 00:00; a holiday stored with a time of day would never match.
            DatabaseObj.Current.AddInParameter(cmd, "@fecha", System.Data.DbType.DateTime, fecha.Date);

            using (System.Data.IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    EmpleadoRow item = new EmpleadoRow();

                    EmpleadoRowDAL.Read(item, reader);

                    retList.Add(item);
                }
            }


            return retList;
        }

        /// <summary>
        /// Obtiene la lista de dias de vacaciones para un empleado y un periodo determinado
        /// </summary>        
        /// <param name="empleadoID">Si es empleado seleccionado o todos los empleados</param>
        /// <param name="fechaInicio">Fecha de inicio del periodo</param>
        /// <param name="fechaFin">Fecha de fin del periodo</param>
        /// <returns></returns>
        internal static List<EmpleadoVacacionRow> GetEmpleadoVacacionByEmployee(Guid empleadoID, DateTime fechaInicio, DateTime fechaFin)
        {
            List<EmpleadoVacacionRow> retList = new List<EmpleadoVacacionRow>();

            // Unlike GetEmpleadoNoVacacionesByDay, the bounds keep their time part and BETWEEN
            // includes both ends. So 1 June 00:00 to 30 June 00:00 returns the holidays stored at
            // midnight on both of those days, and rows come back in date order.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT EmpleadoVacacionID, EmpleadoID, Fecha FROM EmpleadoVacacion
                WHERE empleadoID = @empleadoID AND Fecha BETWEEN @fechaInicio AND @fechaFin
                ORDER BY Fecha");

            DatabaseObj.Current.AddInParameter(cmd, "@empleadoID", System.Data.DbType.Guid, empleadoID);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicio", System.Data.DbType.DateTime, fechaInicio);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFin", System.Data.DbType.DateTime, fechaFin);

            using (System.Data.IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    EmpleadoVacacionRow item = new EmpleadoVacacionRow()
                    {
                        EmpleadoVacacionID = reader.GetInt32(0),
                        EmpleadoID = reader.GetGuid(1),
                        Fecha = reader.GetDateTime(2),
                    };
                    retList.Add(item);
                }
            }


            return retList;
        }

        /// <summary>
        /// Obtiene la lista de dias de vacaciones para un periodo determinado
        /// </summary>
        /// <param name="fechaInicio">Fecha de inicio del periodo</param>
        /// <param name="fechaFin">Fecha de fin del periodo</param>
        /// <returns></returns>
        internal static List<EmpleadoVacacionRow> GetHistorialVacaciones(DateTime fechaInicio, DateTime fechaFin)
        {
            List<EmpleadoVacacionRow> retList = new List<EmpleadoVacacionRow>();

            // Uses the same range rule as GetEmpleadoVacacionByEmployee but covers every employee,
            // including inactive or deleted ones, because Empleado is not joined. Days shared by
            // several employees come in no set order among themselves.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT EmpleadoVacacionID, EmpleadoID, Fecha FROM EmpleadoVacacion
                WHERE Fecha BETWEEN @fechaInicio AND @fechaFin
                ORDER BY Fecha");

            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicio", System.Data.DbType.DateTime, fechaInicio);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFin", System.Data.DbType.DateTime, fechaFin);

            using (System.Data.IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    EmpleadoVacacionRow item = new EmpleadoVacacionRow()
                    {
                        EmpleadoVacacionID = reader.GetInt32(0),
                        EmpleadoID = reader.GetGuid(1),
                        Fecha = reader.GetDateTime(2),
                    };

                    retList.Add(item);
                }
            }


            return retList;
        }
        #endregion

        #region Presupuesto

        /// <summary>
        /// Returns every line of one quote as PresupuestoLinea entities; an unknown presupuestoID
        /// gives an empty list.
        /// </summary>
        static public List<PresupuestoLinea> GetPresupuestoLineas(int presupuestoID)
        {
            List<PresupuestoLinea> lineList = new List<PresupuestoLinea>();
            // There is no ORDER BY, so lines come back in whatever order the engine returns them;
            // each row is filled by PresupuestoLineaRowDAL.Read from these twelve columns.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT presupuestoLineaID, presupuestoID, cantidad, bonificacion, descuento, totalLinea, totalImpuesto, porcImpuesto, pvp, productoID, servicioID, bonoID 
                    FROM PresupuestoLinea WHERE [presupuestoID] = @presupuestoID");

            DatabaseObj.Current.AddInParameter(cmd, "@presupuestoID", System.Data.DbType.Int32, presupuestoID);

            using (System.Data.IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    PresupuestoLinea item = new PresupuestoLinea();
                    PresupuestoLineaRowDAL.Read(item, reader);

                    lineList.Add(item);
                }
            }

            return lineList;
        }
        #endregion

        #region Agenda
        /// <summary>
        /// Obtiene la lista de agenda de un empleado
        /// </summary>
        /// <param name="empleadoID"></param>
        /// <returns></returns>
        static internal List<AgendaRow> GetAgendaRowList(Guid empleadoID)
        {
            List<AgendaRow> retList = new List<AgendaRow>();

            // SELECT * hands AgendaRowDAL.Read whatever columns Agenda currently has, in table
            // order. The employee key is matched against recursoID and no date filter is applied,
            // so the whole diary of that resource is loaded.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT * FROM Agenda 
            WHERE  recursoID = @empleadoID");

            DatabaseObj.Current.AddInParameter(cmd, "@empleadoID", System.Data.DbType.Guid, empleadoID);

            using (System.Data.IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    AgendaRow item = new AgendaRow();
                    AgendaRowDAL.Read(item, reader);

                    retList.Add(item);
                }
            }


            return retList;
        }
        /// <summary>
        /// Obtiene la agenda en las fechas indicadas
        /// </summary>
        /// <param name="fechaInicio">Fecha Inicio </param>
        /// <param name="fechaFin"> Fecha Fin</param>
        /// <returns></returns>
        static internal List<AgendaRow> GetAgendaRowListDate(DateTime fechaInicio, DateTime fechaFin)
        {
            List<AgendaRow> retList = new List<AgendaRow>();

            // Only entries lying wholly inside the span are returned. Both bounds are cut to
            // midnight, so for 1 to 10 March an entry must start at or after 1 March 00:00 and end
            // no later than 10 March 00:00, and an entry that overlaps either bound is left out.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT * FROM Agenda 
             WHERE Agenda.fechaInicio >= @fechaInicial AND Agenda.fechaFin <= @fechaFinal");

            DatabaseObj.Current.AddInParameter(cmd, "@fechaInicial", System.Data.DbType.DateTime, fechaInicio.Date);
            DatabaseObj.Current.AddInParameter(cmd, "@fechaFinal", System.Data.DbType.DateTime, fechaFin.Date);

            using (System.Data.IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    AgendaRow item = new AgendaRow();
                    AgendaRowDAL.Read(item, reader);

                    retList.Add(item);
                }
            }


            return retList;
        }
        #endregion

        #region ProveedorProducto

        /// <summary>
        /// Actualiza la referencia de las columnas que la tendran en null
        /// </summary>
        internal static void UpdateProveedorProductoReference()
        {
            // Turns every null referencia into an empty string; rows that already hold a value are
            // untouched, so running it again changes nothing.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"UPDATE ProveedorProducto 
                SET referencia = ''
                WHERE referencia IS NULL");

            DatabaseObj.Current.ExecuteReader(cmd).Dispose();

        }
        #endregion
    }

  
}

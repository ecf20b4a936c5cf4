/*
 * Builds the next sequential document codes and runs the read queries of the point-of-sale store,
 * all as SQL strings against the shared DatabaseObj.Current database. Every code generator follows
 * one pattern. It reads an optional prefix from a system parameter through SistemaService, finds
 * the highest numeric suffix already stored for the year, and formats that suffix plus one into a
 * code that starts with the year. SQL parses that suffix as the text after the last of the first
 * three slashes, so stored codes and the formats written here must stay compatible. The search and
 * history methods map reader columns by position into result rows, and every method opens and
 * disposes its own reader or command.
 */
namespace ixsaNex.Pridabex.DalCompact 
{
    using ixsaNex.Pridabex.Biz;
    using System;
    using System.Data;
    using System.Data.Common;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using System.Collections.Generic;
    using ixsaNex.Pridabex.Biz.Data;
    using System.Data.SqlServerCe;
    using ixsaNex.Pridabex.Data.Entities;

    /// <summary>
    /// Contiene los Stored Procedures
    /// </summary>
    internal sealed partial class SPs
    {
        /// <summary>
        /// Obtine el ultimo idcodebono
        /// </summary>
        public static void GetMaxCodeBono(long id, out long idresult)
        {
            // An out parameter must be assigned on every path; 0 stays the result if no row is
            // read, and COALESCE already returns 0 when no item matches.
            idresult = 0;

            // Matches items whose id, written in decimal, has exactly 13 digits and starts with
            // 77, and leaves out @id itself; for example 7700000000005 qualifies while the
            // 12-digit 770000000005 does not.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(@"
SELECT 
	COALESCE(MAX(itemID), 0) 
FROM Item 
WHERE (LEN(CAST(itemID AS nvarchar)) = 13) AND (CAST(itemID AS nvarchar) LIKE '77%') AND (itemID <> @id)");
            
            DatabaseObj.Current.AddInParameter(dbCommand, "@id", DbType.Int64, id);
          
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(dbCommand))
            {
                // The aggregate returns a single row, so the loop assigns idresult once.
                while(dataReader.Read())
                    idresult = dataReader.GetInt64(0);
            }
        }

        /// <summary>
        /// Calcula el codigo del siguiente ticket
        /// </summary>
        public static void GetNextTicketCode(out string ticketCode)
        {
            ticketCode = string.Empty;
            DateTime fechahoraUltTicket = new DateTime();
            int ultCodeDesordenadoPorFecha = 0;
            string codigosuc = string.Empty;

            //1. Obtenemos codigo de Sucursal (si no implementado, ponemos vacio)
            SistemaService servicio = new SistemaService();
            // A failed read of parameter 64 is swallowed and the prefix is left empty. A non-empty
            // value gets a trailing slash, so value A yields codes like YYYY/A/n and an empty
            // value yields YYYY/n.
            try
            {
                ParametroSistemaRow _parametroSistemaRow = servicio.GetParametroSistema(64);
                codigosuc = string.IsNullOrEmpty(_parametroSistemaRow.Valor) ? "" : _parametroSistemaRow.Valor + "/";
            }
            catch
            {
                codigosuc = string.Empty;
            }

            //2. Obtenemos la fecha y hora del ultimo ticket
            DbCommand cmdUltFechaHoraTicket = DatabaseObj.Current.GetSqlStringCommand(
                @"SELECT COALESCE(MAX(Ticket.fechaHora), GETDATE()) FROM Ticket WHERE Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND Ticket.ticketOriginalID IS NULL");
            // Only closed, non-cancelled tickets without a ticketOriginalID count. When there is
            // none, COALESCE returns the server's current time, so .Value never meets a null.
            fechahoraUltTicket = (DatabaseObj.Current.ExecuteScalar(cmdUltFechaHoraTicket) as DateTime?).Value;

            //3. Si año del ultimo ticket es diferente al año actual, devolvemos el primer codigo del año actual
            if (System.DateTime.Now.Year != fechahoraUltTicket.Year)
            {
                // Numbering restarts at 1 each calendar year: if the newest counted ticket belongs
                // to an earlier year, no suffix is looked up.
                ticketCode = string.Format("{0}/{1}{2}", System.DateTime.Now.Year, codigosuc, "1");
                return;
            }

            //4. incrementamos el último ticket.
            ultCodeDesordenadoPorFecha = 0;
            // Only tickets stamped exactly at the newest fechaHora are examined, and the largest
            // numeric suffix among them is taken. CHARINDEX returns 0 for a missing slash, so the
            // greatest of the first three positions is the last slash. Trace for YYYY/A/15: the
            // positions are 5, 7 and 0, so the last slash is 7. SUBSTRING then starts at 8 with
            // length 9 - 7 = 2 and gives 15, so the next code ends in 16.
            DbCommand cmdUltTicketDesordenado = DatabaseObj.Current.GetSqlStringCommand(
                @"
SELECT
	COALESCE(MAX(CAST(
		SUBSTRING(	A2.ticketCode, 
					A2.lastIndexOf + 1, 
					LEN(A2.ticketCode) - A2.lastIndexOf) 
	AS int)), 0) lastCode
FROM
	(
		SELECT
			A.TicketCode,
			CASE
				WHEN A.primero >= A.segundo AND A.primero >= A.tercero THEN A.primero
				WHEN A.segundo >= A.primero AND A.segundo >= A.tercero THEN A.segundo
				ELSE A.tercero
			END lastIndexOf
		FROM
			(
				SELECT
					T.ticketCode,
					CHARINDEX('/',T.ticketCode) primero,
					CHARINDEX('/',T.ticketCode, CHARINDEX('/',T.ticketCode)+1) segundo,
					CHARINDEX('/',T.ticketCode, CHARINDEX('/',T.ticketCode, CHARINDEX('/',T.ticketCode)+1)+1) tercero
				FROM
					Ticket T
				WHERE 
					T.fechaHora = @fechahoraUltTicket AND
					T.cerrado = 1 AND T.cancelado = 0 AND T.ticketOriginalID IS NULL
			) A
	) A2
                ");
            DatabaseObj.Current.AddInParameter(cmdUltTicketDesordenado, "@fechahoraUltTicket", DbType.DateTime, fechahoraUltTicket);
            // COALESCE turns the no-match case into 0, so the next number is 1. Every matched code
            // must end in digits after its last counted slash, or the CAST to int raises an error.
            ultCodeDesordenadoPorFecha = (DatabaseObj.Current.ExecuteScalar(cmdUltTicketDesordenado) as int?).Value;
            ticketCode = string.Format("{0}/{1}{2}", System.DateTime.Now.Year, codigosuc, ultCodeDesordenadoPorFecha + 1);
        }

        /// <summary>
        /// Calcula el codigo del siguiente ticket cancelado
        /// </summary>
        public static void GetNextTicketCodeCancelado(out string ticketCode)
        {
            ticketCode = string.Empty;
            DateTime fechahoraUltTicket = new DateTime();
            int ultCodeDesordenadoPorFecha = 0;
            string codigosuc = string.Empty, codigoserie = string.Empty;

            //1. Obtenemos codigo de Sucursal (si no implementado, ponemos vacio)
            SistemaService servicio = new SistemaService();

            // Unlike GetNextTicketCode, this prefix gets no trailing slash, because the series is
            // appended straight after it.
            try
            {
                ParametroSistemaRow _parametroSistemaRow = servicio.GetParametroSistema(64);
                codigosuc = string.IsNullOrEmpty(_parametroSistemaRow.Valor) ? "" : _parametroSistemaRow.Valor;
            }
            catch
            {
                codigosuc = string.Empty;
            }

            //2. Obtenemos codigo de serie (si no existe parametro => 'R')
            try
            {
                // The series comes from parameter 65 and falls back to R when the value is empty
                // or the read throws.
                ParametroSistemaRow _parametroSistemaRow = servicio.GetParametroSistema(65);
                codigoserie = string.IsNullOrEmpty(_parametroSistemaRow.Valor) ? "R" : _parametroSistemaRow.Valor;
            }
            catch
            {
                codigoserie = "R";
            }

            //3. Obtenemos la fecha y hora del ultimo ticket
            DbCommand cmdUltFechaHoraTicket = DatabaseObj.Current.GetSqlStringCommand(
                @"SELECT COALESCE(MAX(Ticket.fechaHora), GETDATE()) FROM Ticket WHERE Ticket.cerrado = 1 AND Ticket.cancelado = 0 AND Ticket.ticketOriginalID IS NOT NULL");
            // Counts only tickets that do carry a ticketOriginalID, so this sequence runs
            // separately from the plain ticket sequence.
            fechahoraUltTicket = (DatabaseObj.Current.ExecuteScalar(cmdUltFechaHoraTicket) as DateTime?).Value;

            //4. Si año del ultimo ticket es diferente al año actual, devolvemos el primer codigo del año actual
            if (System.DateTime.Now.Year != fechahoraUltTicket.Year)
            {
                // With prefix A and the default series, the first code of a year is YYYY/AR/1;
                // with an empty prefix it is YYYY/R/1.
                ticketCode = string.Format("{0}/{1}{2}/{3}", System.DateTime.Now.Year, codigosuc, codigoserie, "1");
                return;
            }

            //5. calculamos incremento ultimo codigo ticket.
            ultCodeDesordenadoPorFecha = 0;
            // Uses the same suffix extraction as the plain ticket query, limited to rows with a
            // ticketOriginalID. For YYYY/AR/7 the slashes sit at 5 and 8, so the suffix is 7 and
            // the next code ends in 8.
            DbCommand cmdUltTicketDesordenado = DatabaseObj.Current.GetSqlStringCommand(
                @"
SELECT
	COALESCE(MAX(CAST(
		SUBSTRING(	A2.ticketCode, 
					A2.lastIndexOf + 1, 
					LEN(A2.ticketCode) - A2.lastIndexOf) 
	AS int)), 0) lastCode
FROM
	(
		SELECT
			A.TicketCode,
			CASE
				WHEN A.primero >= A.segundo AND A.primero >= A.tercero THEN A.primero
				WHEN A.segundo >= A.primero AND A.segundo >= A.tercero THEN A.segundo
				ELSE A.tercero
			END lastIndexOf
		FROM
			(
				SELECT
					T.ticketCode,
					CHARINDEX('/',T.ticketCode) primero,
					CHARINDEX('/',T.ticketCode, CHARINDEX('/',T.ticketCode)+1) segundo,
					CHARINDEX('/',T.ticketCode, CHARINDEX('/',T.ticketCode, CHARINDEX('/',T.ticketCode)+1)+1) tercero
				FROM
					Ticket T
				WHERE 
					T.fechaHora = @fechahoraUltTicket AND
					T.cerrado = 1 AND T.cancelado = 0 AND T.ticketOriginalID IS NOT NULL
			) A
	) A2
                ");
            DatabaseObj.Current.AddInParameter(cmdUltTicketDesordenado, "@fechahoraUltTicket", DbType.DateTime, fechahoraUltTicket);
            ultCodeDesordenadoPorFecha = (DatabaseObj.Current.ExecuteScalar(cmdUltTicketDesordenado) as int?).Value;
            ticketCode = string.Format("{0}/{1}{2}/{3}", System.DateTime.Now.Year, codigosuc, codigoserie, ultCodeDesordenadoPorFecha + 1);
        }

        /// <summary>
        /// calcula el codigo de la siguiente factura
        /// </summary>
        public static string GetNextFacturaCode(DateTime fecha)
        {
            string facturaCode = string.Empty;
            int ultCodeDesordenadoPorFecha = 0;
            string codigosuc = string.Empty;

            //1. Obtenemos codigo de Sucursal (si no implementado, ponemos vacio)
            SistemaService servicio = new SistemaService();
            // Same prefix rule as GetNextTicketCode: parameter 64 plus a trailing slash, or
            // nothing when the value is empty or the read fails.
            try
            {
                ParametroSistemaRow _parametroSistemaRow = servicio.GetParametroSistema(64);
                codigosuc = string.IsNullOrEmpty(_parametroSistemaRow.Valor) ? "" : _parametroSistemaRow.Valor + "/";
            }
            catch
            {
                codigosuc = string.Empty;
            }

            ultCodeDesordenadoPorFecha = 0;
            // The window runs from 1 January of fecha's year to the same instant a year later, and
            // BETWEEN includes both ends. No separate year check is needed here: an empty window
            // gives 0, so the first invoice of a year becomes number 1.
            DbCommand cmdUltFacturaDesordenado = DatabaseObj.Current.GetSqlStringCommand(
                @"
SELECT
	COALESCE(MAX(CAST(
		SUBSTRING(	A2.facturaCode, 
					A2.lastIndexOf + 1, 
					LEN(A2.facturaCode) - A2.lastIndexOf) 
	AS int)), 0) lastCode
FROM
	(
		SELECT
			A.facturaCode,
			CASE
				WHEN A.primero >= A.segundo AND A.primero >= A.tercero THEN A.primero
				WHEN A.segundo >= A.primero AND A.segundo >= A.tercero THEN A.segundo
				ELSE A.tercero
			END lastIndexOf
		FROM
			(
				SELECT
					F.facturaCode,
					CHARINDEX('/',F.facturaCode) primero,
					CHARINDEX('/',F.facturaCode, CHARINDEX('/',F.facturaCode)+1) segundo,
					CHARINDEX('/',F.facturaCode, CHARINDEX('/',F.facturaCode, CHARINDEX('/',F.facturaCode)+1)+1) tercero
				FROM
					Factura F
				WHERE 
					F.fechaHora between @fechahora and DATEADD(year, 1, @fechahora)
			) A
	) A2
                ");
            // Only the year of fecha is used; its day and time do not narrow the window.
            DatabaseObj.Current.AddInParameter(cmdUltFacturaDesordenado, "@fechahora", DbType.DateTime, new DateTime(fecha.Year, 1, 1));
            ultCodeDesordenadoPorFecha = (DatabaseObj.Current.ExecuteScalar(cmdUltFacturaDesordenado) as int?).Value;
            // The counter is padded to at least four digits. With prefix A and a stored maximum of
            // 15, the result is F, the year, then /A/0016; a maximum of 9999 gives 10000 without
            // truncation.
            facturaCode = string.Format("F{0}/{1}{2}", fecha.Year, codigosuc, (ultCodeDesordenadoPorFecha + 1).ToString("0000"));

            return facturaCode;
        }

        /// <summary>
        /// calcula el codigo del siguiente presupuesto
        /// </summary>
        public static string GetNextPresupuestoCode(DateTime fecha)
        {
            string presupuestoCode = string.Empty;
            int ultCodeDesordenadoPorFecha = 0;
            string codigosuc = string.Empty;

            //1. Obtenemos codigo de Sucursal (si no implementado, ponemos vacio)
            SistemaService servicio = new SistemaService();
            // Quotes read their prefix from parameter 105 rather than 64, so their prefix is set
            // separately from tickets and invoices.
            try
            {
                ParametroSistemaRow _parametroSistemaRow = servicio.GetParametroSistema((int)Parameters.SeriePresupuesto);
                codigosuc = string.IsNullOrEmpty(_parametroSistemaRow.Valor) ? string.Empty : _parametroSistemaRow.Valor + "/";
            }
            catch
            {
                codigosuc = string.Empty;
            }

            ultCodeDesordenadoPorFecha = 0;
            // Same suffix parsing as the invoice query, over Presupuesto rows whose fecha falls in
            // the inclusive one-year window that starts on 1 January of fecha's year.
            DbCommand cmdUltFacturaDesordenado = DatabaseObj.Current.GetSqlStringCommand(
                @"
                    SELECT
	                    COALESCE(MAX(CAST(
		                    SUBSTRING(	A2.presupuestoCode, 
					                    A2.lastIndexOf + 1, 
					                    LEN(A2.presupuestoCode) - A2.lastIndexOf) 
	                    AS int)), 0) lastCode
                    FROM
	                    (
		                    SELECT
			                    A.presupuestoCode,
			                    CASE
				                    WHEN A.primero >= A.segundo AND A.primero >= A.tercero THEN A.primero
				                    WHEN A.segundo >= A.primero AND A.segundo >= A.tercero THEN A.segundo
				                    ELSE A.tercero
			                    END lastIndexOf
		                    FROM
			                    (
				                    SELECT
					                    P.presupuestoCode,
					                    CHARINDEX('/',P.presupuestoCode) primero,
					                    CHARINDEX('/',P.presupuestoCode, CHARINDEX('/',P.presupuestoCode)+1) segundo,
					                    CHARINDEX('/',P.presupuestoCode, CHARINDEX('/',P.presupuestoCode, CHARINDEX('/',P.presupuestoCode)+1)+1) tercero
				                    FROM
					                    Presupuesto P
				                    WHERE 
					                    P.fecha between @fecha and DATEADD(year, 1, @fecha)
			                    ) A
	                    ) A2
                                    ");
            DatabaseObj.Current.AddInParameter(cmdUltFacturaDesordenado, "@fecha", DbType.DateTime, new DateTime(fecha.Year, 1, 1));
            ultCodeDesordenadoPorFecha = (DatabaseObj.Current.ExecuteScalar(cmdUltFacturaDesordenado) as int?).Value;
            // Quote codes start with P and are padded to four digits. With an empty prefix and no
            // quotes that year, the result is P, the year, then /0001.
            presupuestoCode = string.Format("P{0}/{1}{2}", fecha.Year, codigosuc, (ultCodeDesordenadoPorFecha + 1).ToString("0000"));

            return presupuestoCode;
        }

        /// <summary>
        /// Busqueda avanzada de facturas
        /// </summary>
        public static List<FacturaSearchResult> SearchFactura(string nombreCliente, string nifCliente, string facturaCode,
            DateTime fechaInicial, DateTime fechaFinal)
        {
            List<FacturaSearchResult> list = new List<FacturaSearchResult>();
            // Each text filter is a substring match, so an empty string disables it, while rows
            // holding NULL in a filtered column never satisfy LIKE and are left out. The date
            // range is inclusive. The employee name gets a space before apellidos only when
            // apellidos is not empty.
            DbCommand cmdSearch = DatabaseObj.Current.GetSqlStringCommand(
                @"SELECT
	                    F.facturaID,
	                    F.FacturaCode,
	                    F.FechaHora,
	                    F.Total,
	                    F.ClienteNombreApellidos,
                        F.ClienteNif,
	                    E.nombre + CASE WHEN E.apellidos = '' THEN '' ELSE ' ' + E.apellidos END Empleado
                    FROM
	                    Factura F INNER JOIN
	                    Empleado E ON E.empleadoID = F.empleadoID
                    WHERE
	                    F.fechaHora between @fechainicial AND @fechafinal AND
	                    F.ClienteNombreApellidos LIKE N'%' + @nombrecliente + N'%' AND
	                    F.ClienteNif LIKE N'%' + @nifcliente + N'%' AND
	                    F.FacturaCode LIKE N'%' + @facturacode + N'%' 
                    ORDER BY 
                        F.FechaHora desc,
	                    F.FacturaCode desc");
            DatabaseObj.Current.AddInParameter(cmdSearch, "@nombrecliente", DbType.String, nombreCliente);
            DatabaseObj.Current.AddInParameter(cmdSearch, "@nifcliente", DbType.String, nifCliente);
            DatabaseObj.Current.AddInParameter(cmdSearch, "@facturaCode", DbType.String, facturaCode);
            DatabaseObj.Current.AddInParameter(cmdSearch, "@fechainicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(cmdSearch, "@fechafinal", DbType.DateTime, fechaFinal);

            // Columns are read by their position in the SELECT list, so reordering the query means
            // changing these ordinals. Results come newest first, with ties ordered by code
            // descending.
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(cmdSearch))
            {
                while (dataReader.Read())
                {
                    FacturaSearchResult fsr = new FacturaSearchResult()
                    {
                        FacturaID = dataReader.GetInt32(0),
                        FacturaCode = dataReader.GetString(1),
                        FechaHora = dataReader.GetDateTime(2),
                        Total = dataReader.GetDecimal(3),
                        Cliente = dataReader.GetString(4),
                        ClienteNif = dataReader.GetString(5),
                        Empleado = dataReader.GetString(6)
                    };

                    list.Add(fsr);
                }
            }

            return list;
        }

        /// <summary>
        /// Searches quotes joined to their client. Each filter is switched off by passing its
        /// neutral value, which the SQL turns into a self-comparison.
        /// </summary>
        public static List<PresupuestoSearchResult> SearchPresupuesto(Guid clienteID, string presupuestoCode,
            DateTime? fechaInicial, DateTime? fechaFinal)
        {
            List<PresupuestoSearchResult> list = new List<PresupuestoSearchResult>();
            // When a parameter is DBNull, COALESCE(@p, column) compares the column with itself, so
            // the condition holds for every non-null value. The code filter is an exact match, not
            // a LIKE as in SearchFactura.
            DbCommand cmdSearchPresupuesto = DatabaseObj.Current.GetSqlStringCommand(
                @"SELECT
	                    P.presupuestoID,
	                    P.PresupuestoCode,
	                    P.Fecha,
	                    P.Total,
                        C.ClienteID,
	                    C.nombre + CASE WHEN C.apellidos = '' THEN '' ELSE ' ' + C.apellidos END ClienteNombre
                    FROM
	                    Presupuesto P INNER JOIN
	                    Cliente C ON C.clienteID = P.clienteID
                    WHERE
	                    P.Fecha >= COALESCE(@fechainicial, P.Fecha) AND
	                    P.Fecha <= COALESCE(@fechafinal, P.Fecha) AND
                        P.PresupuestoCode = COALESCE(@presupuestoCode, P.PresupuestoCode) AND
                        P.clienteID = COALESCE(@clienteID, P.ClienteID)
                    ORDER BY 
                        P.Fecha desc");

            // A missing date is first replaced by DateTime.MinValue. The binding below maps that
            // value to DBNull, so a null date and an explicit MinValue both mean no bound.
            if (!fechaInicial.HasValue)
                fechaInicial = DateTime.MinValue;

            if (!fechaFinal.HasValue)
                fechaFinal = DateTime.MinValue;

            // Guid.Empty stands for any client and a null or empty code for any code; both bind as
            // DBNull.
            DatabaseObj.Current.AddInParameter(cmdSearchPresupuesto, "@clienteID", DbType.Guid, clienteID == Guid.Empty ? DBNull.Value : (object)clienteID);
            DatabaseObj.Current.AddInParameter(cmdSearchPresupuesto, "@presupuestoCode", DbType.String, string.IsNullOrEmpty(presupuestoCode) ? DBNull.Value : (object)presupuestoCode);
            DatabaseObj.Current.AddInParameter(cmdSearchPresupuesto, "@fechainicial", DbType.DateTime, (!fechaInicial.HasValue || fechaInicial.Value == DateTime.MinValue) ? DBNull.Value : (object)fechaInicial);
            DatabaseObj.Current.AddInParameter(cmdSearchPresupuesto, "@fechafinal", DbType.DateTime, (!fechaFinal.HasValue || fechaFinal.Value == DateTime.MinValue) ? DBNull.Value : (object)fechaFinal);

            // Ordinals follow the SELECT list; rows arrive ordered by fecha, newest first.
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(cmdSearchPresupuesto))
            {
                while (dataReader.Read())
                {
                    PresupuestoSearchResult fsr = new PresupuestoSearchResult()
                    {
                        PresupuestoID = dataReader.GetInt32(0),
                        PresupuestoCode = dataReader.GetString(1),
                        Fecha = dataReader.GetDateTime(2),
                        Total = dataReader.GetDecimal(3),
                        ClienteID = dataReader.GetGuid(4),
                        NombreCliente = dataReader.GetString(5),
                    };

                    list.Add(fsr);
                }
            }

            return list;
        }

        /// <summary>
        /// Obtiene la última fecha de las facturas.
        /// </summary>
        public static DateTime GetLastDateFromFactura(int year)
        {
            // The window is 1 January of year through one year later, inclusive; MAX yields NULL
            // when no invoice falls in it.
            DbCommand getFecha = DatabaseObj.Current.GetSqlStringCommand("SELECT MAX(fechaHora) FROM Factura WHERE fechaHora between @fechahora and DATEADD(year, 1, @fechahora)");
            DatabaseObj.Current.AddInParameter(getFecha, "@fechahora", DbType.DateTime, new DateTime(year, 1, 1));

            var fechaValue = DatabaseObj.Current.ExecuteScalar(getFecha) as DateTime?;
            // With no invoice in that window, the method returns midnight of 1 January of year.
            if (!fechaValue.HasValue)
                return new DateTime(year, 1, 1);

            return (DatabaseObj.Current.ExecuteScalar(getFecha) as DateTime?).Value;
        }

        /// <summary>
        /// Obtiene el ticket code desde fra
        /// </summary>
        public static string GetTicketCodeFromFacturaLinea(FacturaLineaRowKey facturaLineaKey)
        {
            // Follows the invoice line to its ticket line and then to that line's ticket.
            DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(
                @"
                    SELECT 
                        T.ticketCode 
                    FROM 
                        FacturaLinea FL INNER JOIN 
                        TicketLinea TL ON FL.ticketLineaID = TL.ticketLineaID INNER JOIN
                        Ticket T ON TL.ticketID = T.ticketID
                    WHERE FL.FacturaLineaID = @facturalineaid");

            DatabaseObj.Current.AddInParameter(dbCommand, "@facturalineaid", DbType.Int32, facturaLineaKey.FacturaLineaID);

            // ExecuteScalar gives null when no row comes back, for instance when the line has no
            // linked ticket line and the inner join drops it. The as cast then yields null instead
            // of throwing.
            return DatabaseObj.Current.ExecuteScalar(dbCommand) as string;
        }

        public static void GetNumGerentes(out int num)
        {
            num = 0;
            // Counts employees with perfilSeguridadID 1 that have eliminado = 0 and activo = 1.
            DbCommand getSPDCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT COUNT(*) FROM Empleado WHERE Empleado.perfilSeguridadID = 1 AND eliminado = 0 AND activo = 1");
            // COUNT(*) always returns exactly one integer row, so the direct cast never sees null.
            num = (int)DatabaseObj.Current.ExecuteScalar(getSPDCommand);
        }


        /// <summary>
        /// Obtiene el ultimo histórico de caja
        /// </summary>
        public static List<CajaHistoricoRow> GetUltimoHistoricoCaja(int? cajaID)
        {
            List<CajaHistoricoRow> resultList = new List<CajaHistoricoRow>();
            int caja = 0;
            // A null or zero cajaID means no register was given, and the value written by
            // GetCajaID is used instead.
            if (!cajaID.HasValue || cajaID.Value == 0)
            {
                GetCajaID(out caja);
            }
            else
            {
                caja = cajaID.Value;
            }
            // TOP(1) with fechaInicio descending keeps only the newest entry of that register, so
            // the list holds zero or one row.
            DbCommand getSPDCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT TOP(1) * FROM cajaHistorico WHERE cajaHistorico.cajaID = @cajaID ORDER BY cajaHistorico.fechaInicio DESC");
            DatabaseObj.Current.AddInParameter(getSPDCommand, "@cajaID", DbType.Int32, caja);
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(getSPDCommand))
            {
                while (dataReader.Read())
                {
                    // SELECT * is read by position, so these ordinals depend on the column order
                    // of the cajaHistorico table. The first five columns are read without a null
                    // check and must hold values.
                    CajaHistoricoRow fsr = new CajaHistoricoRow()
                    {
                        CajaHistoricoID = dataReader.GetInt32(0),
                        CajaID = dataReader.GetInt32(1),
                        EmpleadoInicioID = dataReader.GetGuid(2),
                        FechaInicio = dataReader.GetDateTime(3),
                        FondoCajaInicio = dataReader.GetDecimal(4),
                    };

                    // Columns 5 to 14 are nullable properties on the row, and each maps DBNull to
                    // null.
                    if (!dataReader.IsDBNull(5))
                        fsr.FechaCierre = dataReader.GetDateTime(5);
                    else
                        fsr.FechaCierre = null;
                    if (!dataReader.IsDBNull(6))
                        fsr.EmpleadoCierreID = dataReader.GetGuid(6);
                    else
                        fsr.EmpleadoCierreID = null;
                    if (!dataReader.IsDBNull(7))
                        fsr.TotalVentas = dataReader.GetDecimal(7);
                    else
                        fsr.TotalVentas = null;
                    if (!dataReader.IsDBNull(8))
                        fsr.TotalTarjeta = dataReader.GetDecimal(8);
                    else
                        fsr.TotalTarjeta = null;
                    if (!dataReader.IsDBNull(9))
                        fsr.TotalEfectivo = dataReader.GetDecimal(9);
                    else
                        fsr.TotalEfectivo = null;
                    if (!dataReader.IsDBNull(10))
                        fsr.TotalSaldos = dataReader.GetDecimal(10);
                    else
                        fsr.TotalSaldos = null;
                    if (!dataReader.IsDBNull(11))
                        fsr.TotalCaja = dataReader.GetDecimal(11);
                    else
                        fsr.TotalCaja = null;
                    if (!dataReader.IsDBNull(12))
                        fsr.FondoCajaCierre = dataReader.GetDecimal(12);
                    else
                        fsr.FondoCajaCierre = null;
                    if (!dataReader.IsDBNull(13))
                        fsr.TotalInvitaciones = dataReader.GetDecimal(13);
                    else
                        fsr.TotalInvitaciones = null;
                    if (!dataReader.IsDBNull(14))
                        fsr.TotalPuntos = dataReader.GetDecimal(14);
                    else
                        fsr.TotalPuntos = null;

                    resultList.Add(fsr);
                }
            }

            return resultList;
        }


        /// <summary>
        /// Lists cash drawer openings from from to to, both ends included, in ascending time order,
        /// each with its opening type name and employee.
        /// </summary>
        public static List<CajaHistoricoApertura> GetUltimoHistoricoAperturaCaja(DateTime from, DateTime? to)
        {
            List<CajaHistoricoApertura> resultList = new List<CajaHistoricoApertura>();

            // The LEFT JOIN keeps openings that have no matching employee, and DISTINCT merges
            // rows that are identical in all four selected values.
            DbCommand consultaapertura = DatabaseObj.Current.GetSqlStringCommand(@"SELECT DISTINCT aperturaCajonHistorico.fechaHora, aperturaCajonTipo.nombre, empleado.nombre, empleado.apellidos 
                        FROM aperturaCajonHistorico 
                        JOIN aperturaCajonTipo ON aperturaCajonHistorico.aperturaCajonTipoID = aperturaCajonTipo.AperturaCajonTipoID 
                        LEFT JOIN empleado ON aperturaCajonHistorico.empleadoID = empleado.empleadoID 
                        WHERE aperturaCajonHistorico.fechaHora >= @inicio 
                        AND aperturaCajonHistorico.fechaHora <= COALESCE(@fin, aperturaCajonHistorico.fechaHora)
                        ORDER BY aperturaCajonHistorico.fechaHora");
            DatabaseObj.Current.AddInParameter(consultaapertura, "@inicio", DbType.DateTime, from);
            DatabaseObj.Current.AddInParameter(consultaapertura, "@fin", DbType.DateTime, to.HasValue ? (object)to.Value : DBNull.Value);
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(consultaapertura))
            {
                while (dataReader.Read())
                {
                    CajaHistoricoApertura fsr = new CajaHistoricoApertura()
                    {
                        FechaMov = dataReader.GetDateTime(0),
                        Descripcion = dataReader.GetString(1),
                        Empleado = !dataReader.IsDBNull(2) ? dataReader.GetString(2) : ""
                    };

                    // Name and surname are always joined with one space, so an opening without an
                    // employee gets a single space, and a name with a missing surname ends in a
                    // trailing space.
                    fsr.Empleado = fsr.Empleado + @" " + (!dataReader.IsDBNull(3) ? dataReader.GetString(3) : "");

                    resultList.Add(fsr);
                }
            }

            return resultList;
        }
    }
}

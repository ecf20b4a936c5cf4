/*
 * Checks the data-access layer against a real SQL Server Compact database. Each test opens a
 * TestDatabase in a using block, writes rows through the RowDAL classes or the SPs helpers, and
 * asserts what comes back. Two static helpers build the rows. NuevoCliente gives a client with a
 * fixed creation time, and Vender writes one closed ticket with a line and a payment. The tests
 * cover type round trips, null handling, the text, union, sort and date forms of the SQL, and the
 * error a duplicate key raises.
 */
using System;
using System.Data.SqlServerCe;
using System.Linq;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.DalCompact;
using ixsaNex.Pridabex.Data.Entities;
using Xunit;

namespace Pridabex.Tests
{
    // The data access of 001 on a fresh database made by DBCEManager.Init: the DAL runs its SQL as
    // written for SQL Server Compact and reads the values back as the types it casts them to.
    public class DataAccessTests
    {
        /// <summary>
        /// Builds a client with a new random ID and a creation time with whole seconds, so an exact
        /// comparison after a round trip does not depend on how finely the database stores time.
        /// The row is only built here; callers decide whether to insert it.
        /// </summary>
        static ClienteRow NuevoCliente(string nombre, string apellidos)
        {
            return new ClienteRow { ClienteID = Guid.NewGuid(), Nombre = nombre, Apellidos = apellidos, Activo = true, FechaCreacion = new DateTime(2024, 3, 5, 10, 30, 15) };
        }

        /// <summary>
        /// Writes one closed ticket for the given time and total, with a single line and a single
        /// payment of the whole total. Every call uses fresh random client and employee IDs, so
        /// tickets never share them.
        /// </summary>
        static void Vender(DateTime cuando, decimal total, string codigo = "T")
        {
            var ticket = new TicketRow { CajaID = 1, ClienteID = Guid.NewGuid(), EmpleadoID = Guid.NewGuid(), FechaHora = cuando, FechaHoraCreacion = cuando, Total = total, Cerrado = true, TicketCode = codigo };
            // TicketID is not set above. The line and the payment below take whatever value Insert
            // leaves in it, so this insert must come first.
            TicketRowDAL.Insert(ticket);
            // The tax is 21% of the total; for example, 10.50 gives 2.205.
            TicketLineaRowDAL.Insert(new TicketLineaRow { TicketID = ticket.TicketID, EmpleadoID = ticket.EmpleadoID, Cantidad = 1, Pvp = total, TotalLinea = total, TotalImpuesto = total * 0.21m });
            // The daily report in DateFormsOfTheDialectRun counts these payments under
            // pagoEfectivo, as that test asserts.
            TicketPagoRowDAL.Insert(new TicketPagoRow { TicketID = ticket.TicketID, PagoTipoID = 2, Importe = total });
        }

        [Fact]
        public void InitMakesADatabaseThatTheDataAccessWritesAndReadsBack()
        {
            using (new TestDatabase())
            {
                // Init stores the running version through the DAL, and GetVersion reads it back.
                var actualizacion = new Actualizacion();
                Assert.Equal(actualizacion.VersionAplicacion, actualizacion.GetVersion());

                var cliente = NuevoCliente("Ana", "Ruiz");
                // Each value set here has a different column type (decimal, floating point, bit,
                // uniqueidentifier), so the reads below check the cast for each.
                cliente.Saldo = 12.35m;
                cliente.Puntos = 7.5;
                cliente.Sexo = true;
                cliente.RecomendadoPor = Guid.NewGuid();
                ClienteRowDAL.Insert(cliente);

                var leido = new ClienteRow();
                // Get fills the instance passed to it, so leido starts empty and every asserted
                // value comes from the database.
                ClienteRowDAL.Get(new ClienteRowKey { ClienteID = cliente.ClienteID }, leido);
                Assert.Equal(cliente.ClienteID, leido.ClienteID);
                Assert.Equal("Ruiz", leido.Apellidos);
                Assert.Equal(12.35m, leido.Saldo);
                Assert.Equal(7.5, leido.Puntos);
                Assert.True(leido.Sexo);
                // This equality needs the seconds to be stored; NuevoCliente gives a time with no
                // fractional part.
                Assert.Equal(cliente.FechaCreacion, leido.FechaCreacion);
                Assert.Equal(cliente.RecomendadoPor, leido.RecomendadoPor);
                // FechaNacimiento is never set, so a database NULL must come back as null and not
                // as a default date.
                Assert.Null(leido.FechaNacimiento);
            }
        }

        [Fact]
        public void AVoucherSavedWithoutSaleOrderKeepsNoSaleOrder()
        {
            using (new TestDatabase())
            {
                var bono = new BonoRow { BonoID = 9000001, Nombre = "Bono 5 cortes", Pvp = 80m, ImpuestoID = 1, DepartamentoID = 1, BonoPeriodoID = 4, Activo = true };
                BonoRowDAL.Insert(bono);
                // Update runs straight after Insert with OrdenVenta still unset, and the read
                // below checks that the stored value stays null.
                BonoRowDAL.Update(bono);

                var leido = new BonoRow();
                BonoRowDAL.Get(new BonoRowKey { BonoID = bono.BonoID }, leido);
                Assert.Null(leido.OrdenVenta);
            }
        }

        [Fact]
        public void TextFormsOfTheDialectRun()
        {
            using (new TestDatabase())
            {
                // The first client's apellidos "Ruiz" sorts before the second's "Ruiz Gómez",
                // which fixes the order the assertions expect.
                ClienteRowDAL.Insert(NuevoCliente("Ana", "Ruiz"));
                var bea = NuevoCliente("Bea", "Ruiz Gómez");
                bea.Codigo = "123";
                ClienteRowDAL.Insert(bea);

                // nombre + ' ' + apellidos LIKE '%' + @term + '%' without regard to case (accented
                // letters too), and TOP (n) keeps the first n in apellidos order.
                Assert.Equal(new[] { "Ana", "Bea" }, SPs.SearchClienteByTerm("ruiz", 0).Select(c => c.Nombre));
                // With a limit of 1, only the first in apellidos order comes back. A limit of 0
                // above returned both clients.
                Assert.Equal("Ana", SPs.SearchClienteByTerm("RUIZ", 1).Single().Nombre);
                // Only the second client matches, because the term spans its name, the space and
                // the start of its apellidos.
                Assert.Equal("Bea", SPs.SearchClienteByTerm("bea ruiz", 0).Single().Nombre);
                Assert.Equal("Bea", SPs.SearchClienteByTerm("GÓMEZ", 0).Single().Nombre);
                // CONVERT(nvarchar(30), codigo) LIKE @term
                Assert.Equal("Bea", SPs.SearchClienteByTerm("123", 0).Single().Nombre);

                // The next ticket code follows the number after the last '/' of the newest codes:
                // CHARINDEX from a start position, LEN, SUBSTRING and CAST.
                DateTime hoy = DateTime.Now.Date;
                // Both tickets are dated today, so neither is newer than the other. The numbers 9
                // and 10 also sort differently as text and as numbers.
                Vender(hoy, 1m, hoy.Year + "/A/9");
                Vender(hoy, 1m, hoy.Year + "/A/10");
                string codigo;
                SPs.GetNextTicketCode(out codigo);
                // The expected code keeps only the year and the next number, 10 + 1 = 11. The
                // middle part of the stored codes is not carried over.
                Assert.Equal(hoy.Year + "/11", codigo);
            }
        }

        [Fact]
        public void UnionAndSortFormsOfTheDialectRun()
        {
            using (new TestDatabase())
            {
                // IN ((SELECT ...) UNION (SELECT ...)): the categories that the items of a department use.
                foreach (var categoria in new[] { new CategoriaRow { DepartamentoID = 1, Nombre = "Color" }, new CategoriaRow { DepartamentoID = 2, Nombre = "Uñas" } })
                {
                    // Insert must fill CategoriaID, because the product below reuses it both as
                    // its own ID and as its category.
                    CategoriaRowDAL.Insert(categoria);
                    ProductoRowDAL.Insert(new ProductoRow { ProductoID = categoria.CategoriaID, MarcaID = Guid.NewGuid(), Nombre = categoria.Nombre, ImpuestoCompraID = 1, ImpuestoVentaID = 1,
                                                            DepartamentoID = categoria.DepartamentoID.Value, CategoriaID = categoria.CategoriaID, Activo = true });
                }
                // Only department 1 has an item using "Color", so the union for that department
                // yields that one category.
                Assert.Equal("Color", SPs.GetCategoriaByDepartamento(1).Single().Nombre);

                // ORDER BY a column of both joined tables sorts by the one of the select list.
                var cliente = NuevoCliente("Ana", "Ruiz");
                // The client is built only for its ID and is never inserted.
                var mechas = new FichaTecnicoConceptoRow { Nombre = "Mechas", Automatico = true };
                // "Tinte" is inserted before "Mechas" and has no value for the client. It is still
                // expected first, with a null Valor, so concepts without a client row come back
                // too.
                FichaTecnicoConceptoRowDAL.Insert(new FichaTecnicoConceptoRow { Nombre = "Tinte", Automatico = true });
                FichaTecnicoConceptoRowDAL.Insert(mechas);
                ClienteFichaTecnicoRowDAL.Insert(new ClienteFichaTecnicoRow { ClienteID = cliente.ClienteID, FichaTecnicoConceptoID = mechas.FichaTecnicoConceptoID, Concepto = "Mechas", Valor = "5.1" });
                var ficha = SPs.GetClienteFichaTecnicoByCliente(cliente.ClienteID);
                Assert.Equal(new[] { "Tinte", "Mechas" }, ficha.Select(f => f.Concepto));
                Assert.Equal(new[] { null, "5.1" }, ficha.Select(f => f.Valor));
            }
        }

        [Fact]
        public void DateFormsOfTheDialectRun()
        {
            using (new TestDatabase())
            {
                // One client and one resource are shared by all three appointments, so the counts
                // below see all of them.
                Guid cliente = Guid.NewGuid(), empleado = Guid.NewGuid();
                foreach (var inicio in new[] { new DateTime(2024, 3, 4, 9, 0, 0), new DateTime(2024, 3, 20, 10, 30, 0), new DateTime(2024, 4, 2, 12, 0, 0) })
                    AgendaRowDAL.Insert(new AgendaRow { FechaInicio = inicio, FechaFin = inicio.AddHours(1), ClienteID = cliente, RecursoID = empleado });

                // DATEPART(year/month, ...) groups the appointments by month.
                var meses = SPHistory.GetAssistanceClienteInformeByMonth(cliente, new DateTime(2024, 1, 1), new DateTime(2024, 12, 31));
                // There are two appointments in March (the 4th and the 20th) and one in April (the
                // 2nd), returned in month order.
                Assert.Equal(new[] { 2, 1 }, meses.Select(m => m.AssistanceCount));
                // Each month row carries the first day of its month as its date.
                Assert.Equal(new DateTime(2024, 4, 1), meses[1].FechaHora.Value);

                // DATEADD(second, ±1, ...): an appointment that only touches the range is not counted.
                int citas;
                // The 09:00–10:00 appointment ends exactly at the 10:00 start of the range, so the
                // count is 0.
                SPs.GetNumCitasByEmpleado(empleado, new DateTime(2024, 3, 4, 10, 0, 0), new DateTime(2024, 3, 4, 11, 0, 0), out citas);
                Assert.Equal(0, citas);
                // The 10:30–11:30 appointment overlaps 11:00–12:00 for half an hour, so it counts.
                SPs.GetNumCitasByEmpleado(empleado, new DateTime(2024, 3, 20, 11, 0, 0), new DateTime(2024, 3, 20, 12, 0, 0), out citas);
                Assert.Equal(1, citas);

                // CONVERT(datetime, CONVERT(nvarchar, fechaHora, 103), 103) groups the tickets by
                // day, and the money sums come back as decimals.
                Vender(new DateTime(2024, 3, 4, 9, 15, 0), 10.50m);
                // The 4th gets two tickets at different times, which must fall into one day group:
                // 10.50 + 4.25 = 14.75.
                Vender(new DateTime(2024, 3, 4, 18, 40, 0), 4.25m);
                Vender(new DateTime(2024, 3, 5, 11, 0, 0), 7m);
                // The 5th forms a second group from its single ticket of 7.
                var dias = SPs.GetTicketsAgrupadosInformeByDate(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));
                Assert.Equal(new[] { new DateTime(2024, 3, 4), new DateTime(2024, 3, 5) }, dias.Select(d => d.day));
                Assert.Equal(2, dias[0].numTicket);
                Assert.Equal(14.75m, dias[0].total);
                // pagoEfectivo equals the day total because every Vender payment uses the same
                // payment type.
                Assert.Equal(14.75m, dias[0].pagoEfectivo);
            }
        }

        [Fact]
        public void AFailedStatementRaisesSqlCeExceptionNamingTheConstraint()
        {
            using (new TestDatabase())
            {
                var cliente = NuevoCliente("Ana", "Ruiz");
                // The second insert below reuses the same ClienteID, which breaks the primary key.
                ClienteRowDAL.Insert(cliente);

                // Callers tell a duplicate key by NativeError 25016 and the constraint name.
                var ex = Assert.Throws<SqlCeException>(() => ClienteRowDAL.Insert(cliente));
                Assert.Equal(25016, ex.NativeError);
                Assert.Contains("Constraint name = PK_clienteID", ex.Message);
            }
        }
    }
}

/*
 * Runs the campaign, company and points services end to end on a TestDatabase, through the same
 * Biz calls the screens make. Mail goes to the local one-message SMTP server set up by
 * NotificationTests.CuentaDeCorreo, whose task yields the raw message. Background work is awaited
 * in two ways: by polling the campaign state, or by waiting on a Completed event, each with a
 * 30-second limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.DalCompact;
using ixsaNex.Pridabex.Data.Entities;
using Xunit;

namespace Pridabex.Tests
{
    // Marketing and configuration jobs, each on a fresh database: a campaign launched to the
    // clients its selector chose is mailed by the campaign daemon, the company data is saved and
    // read back behind the licence check, and the points of every client expire.
    public class MarketingConfigTests
    {
        [Fact]
        public void LaunchedCampaignIsMailedToTheClientsItsSelectorChose()
        {
            using (new TestDatabase())
            {
                // The server must be listening and the account stored before the launch. This call
                // writes system parameters, so it comes first and inside the TestDatabase.
                var recibido = NotificationTests.CuentaDeCorreo();

                var venta = new VentaService();
                ClienteRowKey ana, luis;
                // Both clients have an address and accept e-mail, so only the selector below
                // decides who receives the message.
                venta.AddCliente(new ClienteRow { Nombre = "ANA", Apellidos = "GARCIA", Email = "ana@example.com", EnviarEmail = true, Activo = true }, out ana);
                venta.AddCliente(new ClienteRow { Nombre = "LUIS", Apellidos = "PEREZ", Email = "luis@example.com", EnviarEmail = true, Activo = true }, out luis);

                var campaigns = new CampaignService();
                CampaignRowKey key;
                campaigns.AddCampaign(new CampaignRow { Nombre = "VERANO", CampaignEstadoID = 1, MedioID = 1, PlantillaXML = "<p>Hola {c:nombre}</p>", Fechacreacion = DateTime.Now }, out key);

                // The client selector: a query with a parameter chooses the clients to add.
                var elegidos = campaigns.ExecuteSelector("SELECT clienteID FROM Cliente WHERE email = @email",
                    new List<SelectorParametro> { new SelectorParametro("@email", "Email", "nvarchar", "ana@example.com") });
                // The selector returns only the client whose address matches the parameter. Those
                // IDs become the campaign's customers.
                campaigns.AddRangeCustomers(key, elegidos.Select(c => new ClienteRowKey { ClienteID = c.ClienteID }).ToList());
                // Adding customers moves the campaign from state 1, as created, to state 2.
                Assert.Equal((short?)2, campaigns.GetCampaign(key).CampaignEstadoID);

                campaigns.LaunchCampaign(key);

                // Result blocks until the one-message server has received the mail sent by the
                // campaign daemon.
                string mensaje = recibido.Result;
                Assert.Contains("To: ana@example.com", mensaje);
                // The {c:nombre} field is filled from the stored name "ANA", and the mail is
                // expected to say "Ana", so the name is recased on the way.
                Assert.Contains("Hola Ana", NotificationTests.Cuerpo(mensaje));
                // The daemon finishes after the mail goes out. The test polls the campaign state
                // for up to 30 seconds until it reaches 4.
                Assert.True(SpinWait.SpinUntil(() => campaigns.GetCampaign(key).CampaignEstadoID == 4, TimeSpan.FromSeconds(30)));
                // Exactly one customer has an execution date and no error flag, and it is the
                // selected client.
                Assert.Equal(ana.ClienteID, campaigns.GetCustomersList(key).Single(c => c.FechaEjecucion.HasValue && c.HuboError != true).ClienteID);
            }
        }

        [Fact]
        public void RepairCampaignOfTheFailedClientsStartsWithoutMedioInEdition()
        {
            using (new TestDatabase())
            {
                ClienteRowKey ana;
                // This client has no e-mail address.
                new VentaService().AddCliente(new ClienteRow { Nombre = "ANA", Apellidos = "GARCIA", Activo = true }, out ana);
                var campaigns = new CampaignService();
                CampaignRowKey origen, reparar;
                campaigns.AddCampaign(new CampaignRow { Nombre = "VERANO", CampaignEstadoID = 1, MedioID = 1, PlantillaXML = "<p>Hola</p>", Fechacreacion = DateTime.Now }, out origen);
                campaigns.AddRangeCustomers(origen, new List<ClienteRowKey> { ana });

                // "Repetir errores" (CampaignToolCommands) with the clients whose send failed.
                campaigns.CreateCampaignErrors(origen, campaigns.GetCustomersList(origen), out reparar);

                // The repair campaign is a new campaign under its own key, holding the clients
                // passed in. Its medium is empty and its state is 1.
                var nueva = campaigns.GetCampaign(reparar);
                Assert.Null(nueva.MedioID);
                Assert.Equal((short?)1, nueva.CampaignEstadoID);
                Assert.Equal(ana.ClienteID, campaigns.GetCustomersList(reparar).Single().ClienteID);
            }
        }

        [Fact]
        public void CompanyIsSavedAndAKeyNotMadeForItIsRefused()
        {
            using (new TestDatabase())
            {
                var sistema = new SistemaService();
                // GetEmpresa returns a row even on a fresh database, and the test fills it in.
                var empresa = sistema.GetEmpresa();
                empresa.Nombre = "PELUQUERIA ANA";
                empresa.Cif = "B12345678";
                empresa.Direccion = "MAYOR 1";

                // The company page saves through Centro.AddEmpresa and reads through GetEmpresa.
                new CentroService().AddEmpresa(empresa);
                // The read goes through a separate service instance, so the name comes back from
                // the database.
                Assert.Equal("PELUQUERIA ANA", sistema.GetEmpresa().Nombre);

                var licensing = new LicensingService();
                // The key has a valid form (CDKey accepts it), so Register fails on the check
                // against the company, not on parsing.
                Assert.False(licensing.Register(sistema.GetEmpresa(), "ABCDE-12345-FGHJK-67890-LMNPQ"));
                // A refused registration leaves the licence invalid.
                Assert.False(licensing.IsValid());
            }
        }

        [Fact]
        public void PointsOlderThanTheValidityExpireForEveryClient()
        {
            using (new TestDatabase())
            {
                // The system parameter is written before the batch starts, so the batch sees the
                // new value.
                new CommonService().Update("ParametroSistema", "valor", "12", "parametroSistemaID", 73);
                var venta = new VentaService();
                ClienteRowKey antiguo, reciente;
                // The first client has 30 points from two movements: 20 from two years ago and 10
                // from yesterday. The second client has 10 from yesterday.
                venta.AddCliente(new ClienteRow { Nombre = "ANA", Apellidos = "GARCIA", Puntos = 30, Activo = true }, out antiguo);
                venta.AddCliente(new ClienteRow { Nombre = "LUIS", Apellidos = "PEREZ", Puntos = 10, Activo = true }, out reciente);
                ClientePuntosMovimientoRowDAL.Insert(new ClientePuntosMovimientoRow { ClienteID = antiguo.ClienteID, FechaHora = DateTime.Now.AddYears(-2), Puntos = 20 });
                ClientePuntosMovimientoRowDAL.Insert(new ClientePuntosMovimientoRow { ClienteID = antiguo.ClienteID, FechaHora = DateTime.Now.AddDays(-1), Puntos = 10 });
                ClientePuntosMovimientoRowDAL.Insert(new ClientePuntosMovimientoRow { ClienteID = reciente.ClienteID, FechaHora = DateTime.Now.AddDays(-1), Puntos = 10 });

                // The batch the points page starts (ActualizarCaducidadPuntosClientesViewModel).
                var caducar = new CaducarPuntosClientes(false, false);
                var fin = new ManualResetEventSlim();
                // The handler is attached before the batch starts, so a fast completion still sets
                // the event.
                caducar.Completed += (s, e) => fin.Set();
                // BeginUpdatePoints runs in the background and returns at once; Wait gives it up
                // to 30 seconds.
                caducar.BeginUpdatePoints();
                Assert.True(fin.Wait(TimeSpan.FromSeconds(30)));

                Assert.False(caducar.IsCanceled);
                // Only the 20 two-year-old points expire: 30 − 20 = 10 for the first client, while
                // the second keeps its 10.
                Assert.Equal(10, venta.GetCliente(antiguo).Puntos);
                Assert.Equal(10, venta.GetCliente(reciente).Puntos);
            }
        }
    }
}

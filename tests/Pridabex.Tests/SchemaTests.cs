using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Biz.Install;
using ixsaNex.Pridabex.DalCompact;
using ixsaNex.Pridabex.Data.Entities;
using Xunit;

namespace Pridabex.Tests
{
    // The install scripts (dbschemaCE, systemdataCE): a fresh database holds every table the data
    // access reads and the rows the program reads by id.
    public class SchemaTests
    {
        [Fact]
        public void EveryTableAnswersItsListOrSearchOnAFreshDatabase()
        {
            using (new TestDatabase())
            {
                var fallos = new List<string>();
                foreach (Type dal in typeof(ClienteRowDAL).Assembly.GetTypes().Where(t => t.Namespace == "ixsaNex.Pridabex.DalCompact"))
                {
                    MethodInfo getList = dal.GetMethod("GetList", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(IList) }, null);
                    try
                    {
                        if (getList != null)
                            getList.Invoke(null, new object[] { new ArrayList() });
                    }
                    catch (TargetInvocationException e)
                    {
                        fallos.Add(dal.Name + ": " + e.InnerException.Message);
                    }
                }
                Assert.Empty(fallos);

                // Tables that have no list of their own are read by these searches.
                Assert.Empty(SPsCampaign.SearchCampaign(null, null, null));
                Assert.Empty(SPs.Recurso_GetListBy_RecursoTipo(1));
                Assert.Empty(SPs.GetEmpleadoVacacionNextByEmpleado(null));
                Assert.Empty(SPs.GetUltimoHistoricoAperturaCaja(DateTime.Today));
                Assert.Null(SPs.GetServidorSMTPByNombre("gmail").NombreServidor);
            }
        }

        [Fact]
        public void SeededRowsReadBackThroughTheCodeThatReadsThem()
        {
            using (new TestDatabase())
            {
                Assert.Equal(default(PuntosModo), ParameterManager.GetParametro<PuntosModo>(Parameters.PuntosModo));
                Assert.Equal(1m, ParameterManager.GetParametro<decimal>(Parameters.ConversionMonedas));
                Assert.False(ParameterManager.GetParametro<bool>(Parameters.PuntosPermiteDecimales));

                // No licence key (id 5) is stored for the seeded company, and the 2.12 hotfix row
                // of the export fields is already there.
                Assert.False(new LicensingService().IsValid());
                Assert.False(DBHelper.CheckDbForListadoPropiedadField());
                Assert.Contains(SPs.GetListadoPropiedadByListado(1), p => p.NombrePropiedadTabla == "valor");

                // The seeded manager signs in with the empty password new employees get.
                Assert.True(new SecurityService().Login(new EmpleadoRowKey { EmpleadoID = new Guid("825011d8-e8c7-4615-b270-dfb450c9782b") }, ""));

                // The cancelled state of orders, the company phone of the forecast report, the
                // observations of the technical sheet and the client origins.
                Assert.Contains(new CompraService().GetAllPedidoProveedorEstado(), e => e.PedidoProveedorEstadoID == 4);
                Assert.True(ForecastFileManager.CreatePrevision("Previsión"));
                Assert.Equal(string.Empty, ForecastReport.GetEmpresaPrevision("Previsión").Telefono);
                Assert.Equal(10, new VentaService().GetClienteFichaTecnicoObservacionByCliente(new ClienteRowKey { ClienteID = Guid.NewGuid() }).FichaTecnicoConceptoID);
                Assert.NotEmpty(new VentaService().GetClienteProcedencias());
            }
        }

        [Fact]
        public void ClienteRowIsUpdatedAndDeleted()
        {
            using (new TestDatabase())
            {
                var cliente = new ClienteRow { ClienteID = Guid.NewGuid(), Nombre = "Ana", Activo = true, FechaCreacion = DateTime.Today, Saldo = 5m };
                ClienteRowDAL.Insert(cliente);

                cliente.Nombre = "Ana María";
                cliente.Saldo = null;
                ClienteRowDAL.Update(cliente);
                var leido = new ClienteRow();
                ClienteRowDAL.Get(new ClienteRowKey { ClienteID = cliente.ClienteID }, leido);
                Assert.Equal("Ana María", leido.Nombre);
                Assert.Null(leido.Saldo);
                Assert.Equal(string.Empty, leido.Nif);

                ClienteRowDAL.Delete(new ClienteRowKey { ClienteID = cliente.ClienteID });
                Assert.Throws<ArgumentException>(() => ClienteRowDAL.Get(new ClienteRowKey { ClienteID = cliente.ClienteID }, new ClienteRow()));
            }
        }
    }
}

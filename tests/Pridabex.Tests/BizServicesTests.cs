/*
 * Runs the system, security, points and employee services against a fresh TestDatabase per test.
 * The tests cover creating and upgrading the database, login and password change, expiry of
 * loyalty points, backup and restore, and the rule that keeps one manager. Rows are seeded through
 * the DAL classes or the services, then read back the same way to check what was stored. The
 * constructor sets the thread culture before every test, since xUnit builds a new instance for
 * each one.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.DalCompact;
using ixsaNex.Pridabex.Data.Entities;
using Xunit;

namespace Pridabex.Tests
{
    // The system, security and employee services of 001 on a fresh database, called as the
    // program's Service class calls them.
    public class BizServicesTests
    {
        public BizServicesTests()
        {
            // The program runs in the user's culture (a specific one, as the sales sync needs).
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("es-ES");
        }

        /// <summary>
        /// Overwrites the stored client version in the first Actualizacion row, which decides what
        /// InitSystem does next. That row must exist, since an empty list makes filas[0] throw.
        /// </summary>
        static void VersionGuardada(string version)
        {
            var filas = new System.Collections.Generic.List<ActualizacionRow>();
            ActualizacionRowDAL.GetList(filas);
            filas[0].VersionCliente = version;
            ActualizacionRowDAL.Update(filas[0]);
        }

        [Fact]
        public void InitSystemCreatesTheDatabaseInAnEmptyDataFolder()
        {
            using (var db = new TestDatabase())
            {
                // Removes every file in the data folder, database included, so InitSystem starts
                // from nothing.
                foreach (var f in Directory.GetFiles(Consts.COMMON_DATABASE_APP_DATA))
                    File.Delete(f);

                var sistema = new SistemaService();
                sistema.InitSystem();

                Assert.True(File.Exists(DBCEManager.GetDbFilePath));
                // A newly created database is stamped with the running version at once, leaving no
                // upgrade to do.
                Assert.Equal(new Actualizacion().VersionAplicacion, new Actualizacion().GetVersion());
                Assert.NotNull(sistema.GetEmpresa());
                Assert.False(sistema.IsForecastDatabase);
            }
        }

        [Fact]
        public void InitSystemUpdatesAnOlderDatabaseOrStopsAtTheVersionGate()
        {
            using (new TestDatabase())
            {
                var sistema = new SistemaService();
                Version app = new Actualizacion().VersionAplicacion;

                // Needs the running major version to be at least 2, since Version rejects negative
                // parts.
                VersionGuardada(new Version(app.Major - 2, 0, 0, 0).ToString());
                Assert.Throws<VersionObsoleteException>(() => sistema.InitSystem());

                // A key of the previous major version does not validate with this version's seed.
                VersionGuardada(new Version(app.Major - 1, 12, 0, 0).ToString());
                // The key goes into system parameter row 5 through the generic column update.
                sistema.Update("ParametroSistema", "valor", "ABCDE-12345-FGHJK-67890-LMNPQ", "parametroSistemaID", 5);
                Assert.Throws<VersionMismatchException>(() => sistema.InitSystem());

                // Without a licence the update runs and stamps the running version.
                sistema.Update("ParametroSistema", "valor", string.Empty, "parametroSistemaID", 5);
                // Each step rewrites the stored version or the licence before calling InitSystem
                // again, so the three outcomes come in order from the same database.
                sistema.InitSystem();
                Assert.Equal(app, new Actualizacion().GetVersion());
            }
        }

        [Fact]
        public void LoginChecksThePasswordAndChangePasswordNeedsTheOldOne()
        {
            using (new TestDatabase())
            {
                var empleado = new EmpleadoRow { EmpleadoID = Guid.NewGuid(), Nombre = "Eva", Apellidos = "Gil", PerfilSeguridadID = 2, Activo = true };
                EmpleadoRowKey key;
                new CentroService().AddEmpleado(empleado, out key);
                var seguridad = new SecurityService();

                // A new employee starts with an empty password, so "" logs in and any other text
                // fails.
                Assert.True(seguridad.Login(key, ""));
                Assert.False(seguridad.Login(key, "otra"));

                // A wrong old password returns false and leaves the password as it was.
                Assert.False(seguridad.ChangePassword(key, "otra", "nueva"));
                Assert.True(seguridad.ChangePassword(key, "", "nueva"));
                Assert.True(seguridad.Login(key, "nueva"));
                Assert.False(seguridad.Login(key, ""));
            }
        }

        [Fact]
        public void PointsEarnedBeforeTheValidityAndNotSpentExpireAndComeBackOnRecalculation()
        {
            using (new TestDatabase())
            {
                var cliente = new ClienteRow { ClienteID = Guid.NewGuid(), Nombre = "Ana", Apellidos = "Ruiz", Activo = true, FechaCreacion = DateTime.Now, Puntos = 25 };
                ClienteRowDAL.Insert(cliente);
                Action<int, double> movimiento = (meses, puntos) => ClientePuntosMovimientoRowDAL.Insert(
                    new ClientePuntosMovimientoRow { ClienteID = cliente.ClienteID, FechaHora = DateTime.Now.AddMonths(-meses), Puntos = puntos });
                movimiento(14, 20);   // earned long ago
                movimiento(13, -5);   // spent: taken from those 20
                movimiento(1, 10);    // earned recently

                var sistema = new SistemaService();
                // Worked example with a 12-month validity: 20 points earned 14 months ago, less
                // the 5 spent from them 13 months ago, leaves 15 old points to expire, and 25 - 15
                // = 10, the recent points.
                sistema.CaducarPuntosByCliente(cliente, 12, false, false);
                Assert.Equal(10, cliente.Puntos);
                var leido = new ClienteRow();
                // Read back from the database to show the new balance was saved, not only set on
                // the object passed in.
                ClienteRowDAL.Get(new ClienteRowKey { ClienteID = cliente.ClienteID }, leido);
                Assert.Equal(10, leido.Puntos);

                // Already expired points do not expire twice, and a client done today is skipped.
                sistema.CaducarPuntosByCliente(cliente, 12, false, false);
                Assert.Equal(10, cliente.Puntos);
                sistema.CaducarPuntosByCliente(cliente, 1, true, false);
                Assert.Equal(10, cliente.Puntos);

                // With no expiry any more, recalculation gives the expired points back.
                sistema.CaducarPuntosByCliente(cliente, 0, false, true);
                // 10 + 15 = 25, the balance the client was created with.
                Assert.Equal(25, cliente.Puntos);
            }
        }

        [Fact]
        public void BackupAndRestoreBringBackTheSavedDatabase()
        {
            using (new TestDatabase())
            {
                var sistema = new SistemaService();
                var cliente = new ClienteRow { ClienteID = Guid.NewGuid(), Nombre = "Copia", Apellidos = "Guardada", Activo = true, FechaCreacion = DateTime.Now };
                ClienteRowDAL.Insert(cliente);

                Assert.True(sistema.BackUp(true));
                // BackUp(true) must leave exactly one file matching PRIDABEX_2*.sdf in the backup
                // folder; Single fails on none or several.
                string copia = Directory.GetFiles(Consts.COMMON_BACKUP_APP_DATA, "PRIDABEX_2*.sdf").Single();

                // The client is deleted after the copy was made, so finding it again shows the
                // restore brought back the saved database.
                new VentaService().DeleteCliente(new ClienteRowKey { ClienteID = cliente.ClienteID });
                sistema.RestoreBackup(copia);

                var leido = new ClienteRow();
                ClienteRowDAL.Get(new ClienteRowKey { ClienteID = cliente.ClienteID }, leido);
                Assert.Equal("Guardada", leido.Apellidos);
            }
        }

        [Fact]
        public void TheLastManagerCannotLoseTheProfile()
        {
            using (new TestDatabase())
            {
                // The new database has one manager; a second one can be demoted while he stays.
                EmpleadoRowKey otro;
                new CentroService().AddEmpleado(new EmpleadoRow { EmpleadoID = Guid.NewGuid(), Nombre = "G", Apellidos = "G", PerfilSeguridadID = 1, Activo = true }, out otro);
                var comun = new SistemaService();
                Assert.True(comun.Update("Empleado", "perfilSeguridadID", 2, "empleadoID", otro.EmpleadoID));

                // Single works only because the demotion above left exactly one employee with
                // profile 1.
                var gerente = new CentroService().GetEmpleados().Single(e => e.PerfilSeguridadID == 1);
                // Demoting and deactivating the last manager both throw, and GetNumGerentes shows
                // neither change was stored.
                Assert.Throws<MinGerenteConstraintException>(() => comun.Update("Empleado", "perfilSeguridadID", 2, "empleadoID", gerente.EmpleadoID));
                Assert.Throws<MinGerenteConstraintException>(() => comun.Update("Empleado", "activo", false, "empleadoID", gerente.EmpleadoID));
                int gerentes;
                SPs.GetNumGerentes(out gerentes);
                Assert.Equal(1, gerentes);
            }
        }
    }
}

/*
 * Tests of the Windows layer's settings and login, each on a fresh database. Values set on one
 * Parameters object are read back by a second one, and by the business layer under their own
 * parameter ids. Logins go through Security against the password stored with SecurityService, and
 * the signed-in profile decides what the user may do.
 */
using System;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Source;
using Xunit;
using Parameters = Pridabex.Windows.Parameters;

namespace Pridabex.Tests
{
    // The rules of the start path that run without WPF: the settings that Parameters.Default
    // keeps, and the login that the main window's buttons run through Security.
    public class ShellTests
    {
        [Fact]
        public void SettingsAreSavedAndReadBackWhereTheBusinessLayerReadsThem()
        {
            using (new TestDatabase())
            {
                var parameters = new Parameters();
                parameters.ImpresoraTickets = "TM-T20";
                parameters.HoraFin = new TimeSpan(20, 30, 0);
                parameters.SerieTicket = "A";
                parameters.ComisionarIva = true;

                // The values are checked on a second instance, not on the one that set them.
                var reread = new Parameters();
                Assert.Equal("TM-T20", reread.ImpresoraTickets);
                Assert.Equal(new TimeSpan(20, 30, 0), reread.HoraFin);
                Assert.Equal("A", reread.SerieTicket);
                Assert.True(reread.ComisionarIva);
                // The ticket numbering and the commissions read the same rows under their own ids.
                Assert.Equal("A", new SistemaService().GetParametroSistema(64).Valor);
                Assert.True(ParameterManager.GetParametro<bool>(ixsaNex.Pridabex.Biz.Parameters.ComisionarIva));
            }
        }

        [Fact]
        public void AnEmployeeLogsInOnlyWithTheirPasswordAndGetsTheRightsOfTheirProfile()
        {
            using (new TestDatabase())
            {
                EmpleadoRowKey key;
                new CentroService().AddEmpleado(new EmpleadoRow
                {
                    Nombre = "Ana",
                    Apellidos = "Gil",
                    PerfilSeguridadID = (int)SecurityProfile.Empleado,
                    Activo = true
                }, out key);
                // A new employee starts with the empty password, so the change is made from empty
                // to 1234.
                Assert.True(new SecurityService().ChangePassword(key, string.Empty, "1234"));

                // A wrong password leaves no one logged in.
                Assert.False(Security.DoLogin(key, "4321"));
                Assert.False(Security.IsEmpleadoLogged);

                Assert.True(Security.DoLogin(key, "1234"));
                Assert.Equal(key.EmpleadoID, Security.Current.EmpleadoID);
                Assert.Equal(SecurityProfile.Empleado, Security.CurrentProfile);
                Assert.True(Security.IsUserAllowTo(SecurityPermission.Venta));
                // The Empleado profile may sell but may not use the cash box.
                Assert.False(Security.IsUserAllowTo(SecurityPermission.Caja));

                Security.Logout();
                Assert.False(Security.IsEmpleadoLogged);
            }
        }

        [Fact]
        public void AStoredPasswordWithAccentsDecryptsToTheSameText()
        {
            // Round trip of a text with an accented letter.
            Assert.Equal("Contraseña", Security.Decrypt(Security.Encrypt("Contraseña")));
        }
    }
}

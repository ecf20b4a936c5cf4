/*
 * Records a payment against an employee's balance as a negative balance movement, optionally also
 * posting a cash-register movement and opening the drawer. The constructor loads the XAML, stores
 * the employee ID and decides whether the cash-linked button shows. Both buttons reach AddPago,
 * differing only in its flag, and only when the entered amount is positive.
 */
using System;
using System.Windows;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Source;
using EmpleadoEntity = ixsaNex.Pridabex.Data.Entities.Empleado;

namespace Pridabex.Windows
{
    public partial class EmpleadoMovimiento
    {
        private readonly Guid _empleadoID;

        public EmpleadoMovimiento(Guid empleadoID)
        {
            InitializeComponent();
            _empleadoID = empleadoID;
            // Runs after InitializeComponent because it sets btnPagoCaja's visibility.
            CheckPagoCaja();
        }

        private void CheckPagoCaja()
        {
            CajaRowKey cajaKey = null;
            CajaHistoricoRow ultimoHistorico = Service.Venta.GetUltimoCajaHistorico(cajaKey);
            // Shown only when the latest cash history record exists and has no closing date;
            // otherwise it is hidden rather than collapsed, so its layout space is kept.
            btnPagoCaja.Visibility = ultimoHistorico != null && !ultimoHistorico.FechaCierre.HasValue
                ? Visibility.Visible
                : Visibility.Hidden;
        }

        private void BtnPagoClick(object sender, RoutedEventArgs e)
        {
            // Zero or negative amounts do nothing and leave the dialog open.
            if (txtImporte.Value > decimal.Zero)
            {
                AddPago(false);
            }
        }

        private void BtnPagoCajaClick(object sender, RoutedEventArgs e)
        {
            if (txtImporte.Value > decimal.Zero)
            {
                AddPago(true);
            }
        }

        private void AddPago(bool crearMovCaja)
        {
            // Importe is negated, so entering 20 stores -20, and the cash movement later copies
            // that same negative value.
            var movimiento = new EmpleadoSaldoMovimientoRow
            {
                EmpleadoSaldoMovimientoConceptoID = 4,
                EmpleadoID = _empleadoID,
                FechaHora = DateTime.Now,
                Importe = -txtImporte.Value,
                Concepto = txtConcepto.Text
            };
            var movimientoKey = new EmpleadoSaldoMovimientoRowKey();
            Service.Centro.AddEmpleadoSaldoMovimiento(movimiento, movimientoKey);

            if (crearMovCaja)
            {
                var cajaMovimiento = new CajaMovimientoRow
                {
                    CajaID = 1,
                    CajaMovimientoConceptoID = 6
                };
                var empleadoKey = new EmpleadoRowKey { EmpleadoID = _empleadoID };
                EmpleadoEntity empleado = Service.Centro.GetEmpleado(empleadoKey);
                cajaMovimiento.Concepto = string.Format("{0} --> {1}", empleado.Nombre, movimiento.Concepto);
                cajaMovimiento.EmpleadoID = Security.Current.EmpleadoID;
                cajaMovimiento.Fecha = DateTime.Now;
                cajaMovimiento.Importe = movimiento.Importe;

                CajaMovimientoRowKey cajaMovimientoKey;
                Service.Venta.AddCajaMovimiento(cajaMovimiento, out cajaMovimientoKey);

                EmpleadoRowKey sinEmpleado = null;
                Print.AbrirCajon(cajaMovimientoKey.CajaMovimientoID, TipoAperturaCajon.MovimientoSaldoEmpleado, sinEmpleado);
            }

            // Setting DialogResult closes the dialog, with false after either kind of payment.
            DialogResult = false;
        }
    }
}

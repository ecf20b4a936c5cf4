/*
 * Ids of seeded rows that the services name: PagoTipo rows (1 saldo de cliente, 2 efectivo,
 * 3 invitación, 4 tarjeta, 5 otros, 6 puntos, 7 segunda moneda, as the SQL and the payment screens
 * use them) and EmpleadoSaldoMovimientoConcepto 2, the commissions on sales.
 */
namespace ixsaNex.Pridabex.Biz
{
    public enum PagosTipos
    {
        Efectivo = 2,
        Tarjeta = 4,
    }

    public enum EnumPago
    {
        SaldoCliente = 1,
        Efectivo = 2,
        Invitacion = 3,
        TarjetaDebito = 4,
        PuntosFidelidad = 6,
        TarjetaPuntos = 8,
    }

    public enum EmpleadoSaldoMovimientoConcepto
    {
        VentasCorrientes = 2,
    }
}

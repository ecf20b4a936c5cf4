namespace Pridabex.Windows.Source
{
    /// <summary>
    /// Reason a cash drawer was opened. The number is stored as AperturaCajonHistorico's
    /// aperturaCajonTipoID, so the values must match the AperturaCajonTipo rows.
    /// </summary>
    public enum TipoAperturaCajon
    {
        AperturaGenerica = 1,
        VentaRapida = 2,
        VentaConPagoDetallado = 3,
        APeticionDesdePantallaVentas = 4,
        APeticionDesdePantallaCaja = 5,
        APeticionDesdePantallaPago = 6,
        APeticionDesdePantallaConfiguracion = 7,
        MovimientoDeCaja = 8,
        MovimientoSaldoCliente = 9,
        MovimientoSaldoEmpleado = 10,
        RecuentoFinal = 11
    }
}

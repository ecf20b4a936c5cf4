namespace Pridabex.Windows.Source
{
    /// <summary>
    /// Payment types of a ticket. The numbers are the PagoTipo ids stored in TicketPago.pagoTipoID
    /// and used by the stored queries (1 credit, 2 cash, 3 invitation, 4 card, 5 cheque, 6 points).
    /// </summary>
    public enum TipoPago
    {
        Credito = 1,
        Efectivo = 2,
        Invitacion = 3,
        Tarjeta = 4,
        Talon = 5,
        Puntos = 6,
        SegundaMoneda = 7
    }
}

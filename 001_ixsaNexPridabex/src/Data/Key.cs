namespace ixsaNex.Pridabex.Data
{
    /// <summary>
    /// Payment methods of the account payment dialog, valued by the position of their tab, so a
    /// selected tab index compares directly with them.
    /// </summary>
    public enum Key
    {
        Pago_Efectivo = 0,
        Pago_Tarjeta = 1,
        Pago_Otros = 2,
        Pago_Invitacion = 4
    }
}

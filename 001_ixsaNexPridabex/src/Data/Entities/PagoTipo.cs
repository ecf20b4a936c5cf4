/*
 * Ids of the PagoTipo rows that VentaService names when it compares payments.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    public enum PagoTipo
    {
        Invitacion = 3,
        Puntos = 6,
    }
}

/*
 * Names the permissions checked by Security.IsUserAllowTo; the values are implicit, so Agenda is 0
 * and each later member is one more, and inserting a member renumbers those after it.
 */
namespace Pridabex.Windows.Source
{
    /// <summary>
    /// The screens and actions that Security.IsUserAllowTo grants by profile.
    /// </summary>
    public enum SecurityPermission
    {
        Agenda,
        Almacen,
        Bono,
        Caja,
        Campaign,
        Cliente,
        Compra,
        Consumo,
        Descuentos,
        Empleado,
        Empresa,
        EstablecerPrecio,
        Facturacion,
        Familias,
        Informes,
        ModificarEmpleado,
        Pedido,
        Presupuesto,
        Previsiones,
        Producto,
        Proveedor,
        Servicio,
        Venta
    }
}

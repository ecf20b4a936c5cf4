namespace Pridabex.Windows.Controller
{
    /// <summary>
    /// Which percentage of a commission group is meant: the one on products or on services.
    /// </summary>
    public enum TipoPorcentajeComision
    {
        Producto,
        Servicio
    }
}

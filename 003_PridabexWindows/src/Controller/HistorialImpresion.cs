namespace Pridabex.Windows.Controller
{
    /// <summary>
    /// Holds values only; Total is set on its own here and is never computed from the three other
    /// totals.
    /// </summary>
    public class HistorialImpresion
    {
        public decimal Total { get; set; }
        /// <summary>
        /// String properties stay null until assigned, while the decimal totals start at zero.
        /// </summary>
        public string NombreMes { get; set; }
        public decimal TotalProductos { get; set; }
        public decimal TotalServicios { get; set; }
        public decimal TotalBonos { get; set; }
        public string Nombre { get; set; }
        public string Empleado { get; set; }
    }
}

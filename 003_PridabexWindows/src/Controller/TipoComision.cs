namespace Pridabex.Windows.Controller
{
    /// <summary>
    /// Commission group of an employee: the general one or the one of each department.
    /// </summary>
    public enum TipoComision
    {
        General,
        Peluqueria,
        Estetica
    }
}

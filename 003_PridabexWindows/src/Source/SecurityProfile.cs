namespace Pridabex.Windows.Source
{
    /// <summary>
    /// Security profiles; each value is the PerfilSeguridadID of that profile's row.
    /// </summary>
    public enum SecurityProfile
    {
        Gerente = 1,
        Encargado = 2,
        Empleado = 3,
        Alumno = 4,
        EmpleadoControlCaja = 5
    }
}

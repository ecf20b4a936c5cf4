namespace Pridabex.Windows.ViewModel
{
    /// <summary>
    /// Departments of products, services and bonos, as stored in departamentoID.
    /// </summary>
    public enum DepartamentoType
    {
        Peluqueria = 1,
        Estetica = 2
    }
}

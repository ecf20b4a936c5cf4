namespace Pridabex.Windows
{
    /// <summary>
    /// Validity period of a bono. The numbers are the BonoPeriodo ids stored in Bono.bonoPeriodoID.
    /// </summary>
    public enum BonoPeriodo
    {
        Semana = 1,
        Quincena = 2,
        Mes = 3,
        SinCaducidad = 4,
        Año = 5
    }
}

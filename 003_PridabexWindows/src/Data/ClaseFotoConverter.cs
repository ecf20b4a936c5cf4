namespace Pridabex.Windows.Data
{
    /// <summary>
    /// The photo of a subfamily (ClaseRow); CategoriaFotoConverter reads both kinds of row.
    /// </summary>
    public class ClaseFotoConverter : CategoriaFotoConverter
    {
    }
}

namespace Pridabex.Windows
{
    /// <summary>
    /// Entrada de un menú lateral (Configuración, Almacén) leída de su XML: la página que abre en
    /// el Frame, su título y su icono.
    /// </summary>
    public class ItemMenu
    {
        public string Page { get; set; }

        public string Title { get; set; }

        public string Image { get; set; }
    }
}

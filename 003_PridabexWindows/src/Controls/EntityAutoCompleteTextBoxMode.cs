namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// What an EntityAutoCompleteTextBox looks up.
    /// </summary>
    public enum EntityAutoCompleteTextBoxMode
    {
        Cliente,
        Servicio
    }
}

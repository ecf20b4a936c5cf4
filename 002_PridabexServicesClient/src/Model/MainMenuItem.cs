namespace Pridabex.Services.Client.Model
{
    public enum MainMenuItemType
    {
        GoDashBoard,
        Profile,
        CloseSession,
        UnlinkDevice,
        ShoppingHistory,
        AsPerson
    }

    /// <summary>
    /// One entry of the side menu; the menu command receives its Type.
    /// </summary>
    public class MainMenuItem
    {
        public MainMenuItem(MainMenuItemType type)
        {
            Type = type;
        }

        public MainMenuItemType Type { get; }
    }
}

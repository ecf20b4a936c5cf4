/*
 * Screen-state enums: the home state, which accounts are logged in, and label or combo display.
 */
namespace Pridabex.Services.Client.Model
{
    public enum HomeStates
    {
        Init
    }

    public enum DashBoardLogStates
    {
        NoneLogged,
        PersonLogged,
        DeviceLogged,
        BothLogged
    }

    public enum ShowControls
    {
        OnlyLabel,
        OnlyCombo
    }
}

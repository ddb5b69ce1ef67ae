// Stand-in for the CCWin skin library's enums (see Skin_Color.cs).
namespace CCWin.SkinClass
{
    public enum ControlState
    {
        Normal
    }

    public enum RoundStyle
    {
        All
    }
}

// Stand-in for the CCWin skin library's enums (see Skin_Color.cs).
namespace CCWin.SkinClass
{
    public enum ControlState
    {
        Normal,
        Hover,
        Pressed,
        Focused
    }

    public enum RoundStyle
    {
        None,
        All,
        Left,
        Right,
        Top,
        Bottom
    }
}

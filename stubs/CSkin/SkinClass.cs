// Stand-in for the outside CSkin (CCWin) skin library, written from this project's callers.
// The enums of CCWin.SkinClass that the designers set.
namespace CCWin.SkinClass
{
    public enum ControlState { Normal, Hover, Pressed, Focused }

    public enum RoundStyle { None, All }
}

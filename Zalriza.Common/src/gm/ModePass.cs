/*
 * Two-valued passing mode, by value (1) or by reference (2); with no zero member,
 * default(ModePass) is neither of them.
 */
namespace Zalriza.Common.gm
{
    public enum ModePass
    {
        ByValue=1,
        ByRef=2,

    }
}

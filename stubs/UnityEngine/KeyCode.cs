// Stand-in for UnityEngine's KeyCode (the engine is not on this machine): the keys src asks about.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        A = 97,
        D = 100,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        O = 111,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Menu = 319,
        JoystickButton0 = 330
    }
}

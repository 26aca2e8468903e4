using UnityEngine;

namespace norvaLin
{
    /// <summary>
    /// Marks the object that reads several HID pads for the test players. TestPlayer holds a
    /// reference to it but calls nothing on it; its input is read through the keyboard path.
    /// </summary>
    public class HidMultiPlayer : MonoBehaviour
    {
    }
}

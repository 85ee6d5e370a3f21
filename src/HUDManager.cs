using UnityEngine;

namespace SiegeSong
{
    /// <summary>
    /// The HUD, whose root UIWrapper is hidden during a screen capture.
    /// </summary>
    public class HUDManager : MonoBehaviour
    {
        public GameObject UIWrapper;
    }
}

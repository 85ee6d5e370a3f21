using UnityEngine;

namespace SiegeSong
{
    /// <summary>
    /// The object whose Camera the player looks through.
    /// </summary>
    public class CameraManager : MonoBehaviour
    {
        public GameObject ActiveCamera;
    }
}

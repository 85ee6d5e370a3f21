using UnityEngine;

namespace SiegeSong
{
    /// <summary>
    /// Marks an item template that can be equipped.
    /// </summary>
    public class Equipable : MonoBehaviour
    {
    }
}

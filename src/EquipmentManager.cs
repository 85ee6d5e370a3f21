using System.Collections.Generic;
using UnityEngine;

namespace SiegeSong
{
    /// <summary>
    /// The items an actor has equipped.
    /// </summary>
    public class EquipmentManager : MonoBehaviour
    {
        public List<GameObject> EquippedItems;

        public void AddEquipmentToSlots(GameObject item)
        {
            EquippedItems.Add(item);
        }
    }
}

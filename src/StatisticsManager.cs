using System.Collections.Generic;
using UnityEngine;

namespace SiegeSong
{
    /// <summary>
    /// Keeps an actor's statistics current with the actor each frame, so that a save writes them
    /// as they stand.
    /// </summary>
    public class StatisticsManager : MonoBehaviour
    {
        public Statistics Stats;
        public InventoryManager Inventory;

        void Update()
        {
            Vector3 position = transform.position;
            Vector3 rotation = transform.eulerAngles;
            Stats.LocationX = position.x;
            Stats.LocationY = position.y;
            Stats.LocationZ = position.z;
            Stats.RotationX = rotation.x;
            Stats.RotationY = rotation.y;
            Stats.RotationZ = rotation.z;
            Stats.InventoryItemIDs = new List<int>(Inventory.ItemIDs);
            Stats.InventoryItemQuantities = new List<int>(Inventory.ItemQuantities);
            Stats.ActiveInventoryItemIDs = new List<int>(Inventory.ApparrelManager.CurrentlyActiveIDs);
        }
    }
}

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
            Stats.LocationX = transform.position.x;
            Stats.LocationY = transform.position.y;
            Stats.LocationZ = transform.position.z;
            Stats.RotationX = transform.eulerAngles.x;
            Stats.RotationY = transform.eulerAngles.y;
            Stats.RotationZ = transform.eulerAngles.z;
            Stats.InventoryItemIDs = new List<int>(Inventory.ItemIDs);
            Stats.InventoryItemQuantities = new List<int>(Inventory.ItemQuantities);
            Stats.ActiveInventoryItemIDs = new List<int>(Inventory.ApparrelManager.CurrentlyActiveIDs);
        }
    }
}

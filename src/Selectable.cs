using UnityEngine;

namespace SiegeSong
{
    /// <summary>
    /// What the Selector shows of a world object, and what the player's interaction does to it.
    /// </summary>
    public class Selectable : MonoBehaviour
    {
        public string InstanceID;
        public string DroppableKey;
        public string StationKey;
        public string ArchitectureKey;
        public string Name;
        public string Interaction;
        public Sprite Icon;
        public bool Danger;
        public int ItemID;

        /// <summary>
        /// A droppable is taken: its item goes into the inventory and the object leaves the world.
        /// Stations and architecture are only shown.
        /// </summary>
        public void Activate(InventoryManager inventory)
        {
            if (string.IsNullOrEmpty(DroppableKey)) {
                return;
            }
            inventory.SelectedItemID = ItemID;
            inventory.SelectedAmount = 1;
            inventory.AddItem();
            inventory.SelectedItemID = 0;
            inventory.SelectedAmount = 0;
            InstanceManager instanceManager = FindObjectOfType<InstanceManager>();
            int index = instanceManager.WorldObjectInstances.IndexOf(gameObject);
            instanceManager.WorldObjectInstances.RemoveAt(index);
            instanceManager.WorldObjectInstanceIDs.RemoveAt(index);
            Destroy(gameObject);
        }
    }
}

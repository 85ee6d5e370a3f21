using System.Collections.Generic;
using UnityEngine;

namespace SiegeSong
{
    /// <summary>
    /// The items an actor holds, as parallel lists of item IDs and quantities, added through the
    /// selection fields. Item templates are the children of ItemDefinitionsContainer, each named
    /// by its item ID.
    /// </summary>
    public class InventoryManager : MonoBehaviour
    {
        public int SelectedItemID;
        public int SelectedAmount;
        public int SelectedItemIndex;
        public EquipmentManager EquipmentManager;
        public ApparrelManager ApparrelManager;
        public GameObject ItemDefinitionsContainer;
        public List<int> ItemIDs;
        public List<int> ItemQuantities;

        public void AddItem()
        {
            int index = ItemIDs.IndexOf(SelectedItemID);
            if (index >= 0) {
                ItemQuantities[index] += SelectedAmount;
            }
            else {
                ItemIDs.Add(SelectedItemID);
                ItemQuantities.Add(SelectedAmount);
            }
        }

        /// <summary>
        /// Returns the item template of that ID, or null when there is none.
        /// </summary>
        public GameObject GetItemByID(int id)
        {
            for (int i = 0; i < ItemDefinitionsContainer.transform.childCount; i++) {
                if (ItemDefinitionsContainer.transform.GetChild(i).name == id.ToString()) {
                    return ItemDefinitionsContainer.transform.GetChild(i).gameObject;
                }
            }
            return null;
        }
    }
}

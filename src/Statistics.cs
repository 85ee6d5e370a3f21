using System;
using System.Collections.Generic;

namespace SiegeSong
{
    /// <summary>
    /// An actor as saved: who it is, its species template, its pose and its inventory, the item
    /// IDs and quantities being parallel lists.
    /// </summary>
    [Serializable]
    public class Statistics
    {
        public string ActorInstanceID;
        public string FirstName;
        public string LastName;
        public int Level;
        public string SpeciesKey;
        public bool IsPlayer;
        public float LocationX;
        public float LocationY;
        public float LocationZ;
        public float RotationX;
        public float RotationY;
        public float RotationZ;
        public List<int> InventoryItemIDs = new List<int>();
        public List<int> InventoryItemQuantities = new List<int>();
        public List<int> ActiveInventoryItemIDs = new List<int>();
    }
}

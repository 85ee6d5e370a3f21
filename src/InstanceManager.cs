/*
 * Creates actor and world-object instances by cloning named definition children, gives each a
 * letter ID and keeps them in lists for lookup and clearing. Each kind has two parallel lists,
 * objects and IDs, that must stay index-aligned: entry i of one belongs to entry i of the other,
 * and the lookups depend on that. IDs come from per-kind counters through the Generate methods.
 * ClearAndUnload destroys everything and empties the lists before a new set is created.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SiegeSong;

namespace SiegeSong
{
    public class InstanceManager : MonoBehaviour
    {

        public GameObject SpeciesDefinitionsContainer;
        public GameObject ActorInstanceContainer;

        public string CurrentPlayerActorInstanceID;

        /// <summary>
        /// Parallel to ActorInstanceIDs; add to both together.
        /// </summary>
        public List<GameObject> ActorInstances;
        public List<string> ActorInstanceIDs;

        public string PlayerAgentKey = "PlayerAgent";
        private int MaxActorInstanceIDLength = 5;


        public GameObject DroppableDefinitionContainer;
        public GameObject ArchitectureDefinitionContainer;
        public GameObject StationDefinitionContainer;
        public GameObject WorldObjectInstanceContainer;

        public List<GameObject> WorldObjectInstances;
        public List<string> WorldObjectInstanceIDs;

        private int MaxWorldObjectInstanceIDLength = 6;
        /// <summary>
        /// These counters drive the Generate methods; each call adds one before formatting, so the
        /// first ID is built from 1.
        /// </summary>
        private int LastGeneratedWorldObjectInstanceIndex = 0;
        private int LastGeneratedActorInstanceIndex = 0;

        void Start()
        {
        }

        void Update()
        {
        }

        public KeyValuePair<String, GameObject> InstantiateWorldObject(WorldObject worldObject)
        {
            string key = "";
            GameObject keyContainer;
            GameObject InstantiatedObject = null;
            // The ID is taken before the definition is looked up, so the counter advances on every
            // call.
            string InstanceID = this.GenerateWorldObjectInstanceID();
            // The definition kind is chosen by precedence: station key, then architecture key,
            // then droppable key. The same choice decides which key is written to the Selectable
            // below.
            if (!string.IsNullOrEmpty(worldObject.StationKey)) {
                keyContainer = StationDefinitionContainer;
                key = worldObject.StationKey;
            }
            else if (!string.IsNullOrEmpty(worldObject.ArchitectureKey)) {
                keyContainer = ArchitectureDefinitionContainer;
                key = worldObject.ArchitectureKey;
            }
            else {
                keyContainer = DroppableDefinitionContainer;
                key = worldObject.DroppableKey;
            }
            // The scan does not stop at a match, so with duplicate names the last matching child
            // is cloned; a child named after the key must exist, since the lines below use the
            // clone.
            for (int i = 0; i < keyContainer.transform.childCount; i++) {
                Transform child = keyContainer.transform.GetChild(i);
                if (child.gameObject.name == key) {
                    InstantiatedObject = Instantiate(child).gameObject;
                }
            }
            InstantiatedObject.transform.eulerAngles = new Vector3(worldObject.RotationX, worldObject.RotationY, worldObject.RotationZ);
            InstantiatedObject.transform.position = new Vector3(worldObject.PositionX, worldObject.PositionY, worldObject.PositionZ);
            // Falls back to the key when there is no friendly name, e.g. key Crate and ID CAAAAA
            // give Crate_CAAAAA.
            InstantiatedObject.name = (string.IsNullOrEmpty(worldObject.FriendlyName) ? key : worldObject.FriendlyName) + "_" + InstanceID;
            InstantiatedObject.transform.parent = WorldObjectInstanceContainer.transform;
            InstantiatedObject.active = true;
            // The Selectable may sit on the clone or on any child; it carries the instance ID that
            // SaveGameFile reads back.
            InstantiatedObject.GetComponentInChildren<Selectable>().InstanceID = InstanceID;
            if (!string.IsNullOrEmpty(worldObject.StationKey)) {
                InstantiatedObject.GetComponentInChildren<Selectable>().StationKey = worldObject.StationKey;
            }
            else if (!string.IsNullOrEmpty(worldObject.ArchitectureKey)) {
                InstantiatedObject.GetComponentInChildren<Selectable>().ArchitectureKey = worldObject.ArchitectureKey;
            }
            else {
                InstantiatedObject.GetComponentInChildren<Selectable>().DroppableKey = worldObject.DroppableKey;
            }
            WorldObjectInstances.Add(InstantiatedObject);
            WorldObjectInstanceIDs.Add(InstanceID);

            return new KeyValuePair<string, GameObject>(InstanceID, InstantiatedObject);
        }

        public KeyValuePair<String, GameObject> InstantiateActor(Statistics stats)
        {
            // Matched by SpeciesKey with the same last-match scan as world objects; a definition
            // with that name must exist.
            GameObject newSpecies = null;
            for (int i = 0; i < SpeciesDefinitionsContainer.transform.childCount; i++) {
                Transform SpeciesDefinitionsChild = SpeciesDefinitionsContainer.transform.GetChild(i);
                if (SpeciesDefinitionsChild.gameObject.name == stats.SpeciesKey) {
                    newSpecies = Instantiate(SpeciesDefinitionsChild).gameObject;
                }
            }

            // A StatisticsManager is added if the definition lacks one, and a placeholder
            // Statistics fills an empty Stats until the given stats replace it below.
            if (newSpecies.GetComponent<StatisticsManager>() == null) {
                newSpecies.AddComponent<StatisticsManager>();
            }
            StatisticsManager StatsManager = newSpecies.GetComponent<StatisticsManager>();
            if (StatsManager.Stats == null) {
                StatsManager.Stats = new Statistics();
            }
            if (!newSpecies.active) {
                newSpecies.active = true;
            }
            // Only player actors get their child named PlayerAgentKey switched on; other actors
            // keep it as the definition has it.
            if (stats.IsPlayer) {
                for (int i = 0; i < newSpecies.transform.childCount; i++) {
                    Debug.Log(newSpecies.transform.GetChild(i).name);
                    if (newSpecies.transform.GetChild(i).name == PlayerAgentKey) {
                        newSpecies.transform.GetChild(i).gameObject.active = true;
                    }
                }
            }
            StatsManager.Stats = stats;
            newSpecies.transform.eulerAngles = new Vector3(stats.RotationX, stats.RotationY, stats.RotationZ);
            newSpecies.transform.position = new Vector3(stats.LocationX, stats.LocationY, stats.LocationZ);
            newSpecies.transform.parent = ActorInstanceContainer.transform;

            // InventoryItemIDs and InventoryItemQuantities are parallel lists. AddItem takes its
            // input from the Selected fields, which are zeroed after each item so no selection is
            // left behind.
            for (int i = 0; i < stats.InventoryItemIDs.Count; i++) {
                StatsManager.Inventory.SelectedItemID = stats.InventoryItemIDs[i];
                StatsManager.Inventory.SelectedAmount = stats.InventoryItemQuantities[i];
                StatsManager.Inventory.AddItem();
                StatsManager.Inventory.SelectedItemID = 0;
                StatsManager.Inventory.SelectedAmount = 0;
                StatsManager.Inventory.SelectedItemIndex = 0;
            }

            // Only active items with an Equipable component go into equipment slots, but every
            // active ID is handed to the apparel manager.
            foreach (int ID in stats.ActiveInventoryItemIDs) {
                if (StatsManager.Inventory.GetItemByID(ID).GetComponent<Equipable>() != null) {
                    StatsManager.Inventory.EquipmentManager.AddEquipmentToSlots(StatsManager.Inventory.GetItemByID(ID));
                }
            }
            StatsManager.Inventory.ApparrelManager.CurrentlyActiveIDs = stats.ActiveInventoryItemIDs.ToArray();
            StatsManager.Inventory.ApparrelManager.UpdateApparrel();

            // A fresh ID replaces whatever ActorInstanceID the stats carried, so actor IDs after a
            // load come from this manager's counter, not from the file.
            StatsManager.Stats.ActorInstanceID = this.GenerateActorInstanceID();
            newSpecies.name = StatsManager.Stats.FirstName + " " + StatsManager.Stats.LastName;
            ActorInstances.Add(newSpecies);
            ActorInstanceIDs.Add(StatsManager.Stats.ActorInstanceID);

            return new KeyValuePair<string, GameObject>(StatsManager.Stats.ActorInstanceID, newSpecies);
        }

        public void ClearAndUnload()
        {
            // Objects are deactivated first because Destroy takes effect at the end of the frame;
            // deactivating hides them at once.
            for (int i = 0; i < this.ActorInstances.Count; i++) {
                this.ActorInstances[i].active = false;
                GameObject.Destroy(this.ActorInstances[i]);
            }

            for (int i = 0; i < this.WorldObjectInstances.Count; i++) {
                this.WorldObjectInstances[i].active = false;
                GameObject.Destroy(this.WorldObjectInstances[i]);
            }

            // Only the actor counter restarts; LastGeneratedWorldObjectInstanceIndex is kept, so
            // world object IDs go on counting across loads.
            this.LastGeneratedActorInstanceIndex = 0;
            this.CurrentPlayerActorInstanceID = "";
            this.ActorInstances = new List<GameObject>();
            this.ActorInstanceIDs = new List<string>();
            this.WorldObjectInstances = new List<GameObject>();
            this.WorldObjectInstanceIDs = new List<string>();
        }

        /// <summary>
        /// Each decimal digit d of the counter becomes the letter at index d of BCDEFGHIJK, and the
        /// rest is padded with A up to six characters. For example, 12 gives CDAAAA and 10 gives
        /// CBAAAA; digits past the sixth are dropped.
        /// </summary>
        public string GenerateWorldObjectInstanceID()
        {
            this.LastGeneratedWorldObjectInstanceIndex += 1;
            string iString = LastGeneratedWorldObjectInstanceIndex.ToString();
            string output = "";
            for (int i = 0; i < MaxWorldObjectInstanceIDLength; i++) {
                if (i >= iString.Length) {
                    output += "A";
                }
                else {
                    output += "BCDEFGHIJK"[int.Parse(iString[i].ToString())];
                }
            }
            return output;
        }

        /// <summary>
        /// Same encoding as world object IDs but five characters long: 12 gives CDAAA and 7 gives
        /// IAAAA.
        /// </summary>
        public string GenerateActorInstanceID()
        {
            this.LastGeneratedActorInstanceIndex += 1;
            string iString = LastGeneratedActorInstanceIndex.ToString();
            string output = "";
            for (int i = 0; i < MaxActorInstanceIDLength; i++) {
                if (i >= iString.Length) {
                    output += "A";
                }
                else {
                    output += "BCDEFGHIJK"[int.Parse(iString[i].ToString())];
                }
            }
            return output;
        }

        /// <summary>
        /// Linear, case-insensitive match on the parallel ID list; returns null when no ID matches.
        /// </summary>
        public GameObject GetWorldObjectInstanceByID(string instanceID)
        {
            for (int i = 0; i < WorldObjectInstances.Count; i++) {
                if (WorldObjectInstanceIDs[i].ToLower() == instanceID.ToLower()) {
                    return WorldObjectInstances[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same case-insensitive scan over the actor lists; null when absent.
        /// </summary>
        public GameObject GetActorInstanceByID(string instanceID)
        {
            for (int i = 0; i < ActorInstances.Count; i++) {
                if (ActorInstanceIDs[i].ToLower() == instanceID.ToLower()) {
                    return ActorInstances[i];
                }
            }
            return null;
        }
    }
}

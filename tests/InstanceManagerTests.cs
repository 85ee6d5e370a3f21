/*
 * Tests how the instance manager spawns world objects and actors, how it hands out instance IDs
 * and how it resets. A world object is built from a WorldObject record, and only one of its keys
 * is kept: a station key wins over an architecture key, and an architecture key wins over a
 * droppable key. An actor is built from a Statistics record, whose items and player flag decide
 * what it equips and whether it gets a selector. Actors and world objects each draw IDs from a
 * counter of their own, and clearing restarts only the actor counter.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace SiegeSong.Tests
{
    /// <summary>
    /// The example scene has already spawned four world objects, CAAAAA to FAAAAA.
    /// </summary>
    public class InstanceManagerTests : SceneTest
    {
        [Fact]
        public void SpawnsAWorldObjectFromTheTemplateOfItsKey()
        {
            Assert.Equal("Apple", Scene.Instances.WorldObjectInstances[0].GetComponent<Selectable>().DroppableKey);

            // The four objects already in the scene hold CAAAAA to FAAAAA, so the next ID is
            // GAAAAA.
            KeyValuePair<string, GameObject> forge = Scene.Instances.InstantiateWorldObject(new WorldObject { StationKey = "Forge", ArchitectureKey = "Wall", DroppableKey = "Apple", PositionX = 1, PositionY = 2, PositionZ = 3, RotationY = 90 });
            Selectable selectable = forge.Value.GetComponent<Selectable>();
            Assert.Equal("GAAAAA", forge.Key);
            // The name is the kept key, followed by an underscore and the ID.
            Assert.Equal("Forge_GAAAAA", forge.Value.name);
            // Once the station key is kept, the architecture and droppable keys on the spawned
            // object are null, and a forge counts as dangerous.
            Assert.Equal(new object[] { "GAAAAA", "Forge", null, null, true }, new object[] { selectable.InstanceID, selectable.StationKey, selectable.ArchitectureKey, selectable.DroppableKey, selectable.Danger });
            Near(1, 2, 3, forge.Value.transform.position);
            Near(0, 90, 0, forge.Value.transform.eulerAngles);
            // Lookup by ID ignores case, since lowercase "gaaaaa" finds GAAAAA.
            Assert.Same(forge.Value, Scene.Instances.GetWorldObjectInstanceByID("gaaaaa"));

            // This record has no station key, so the wall template is used. FriendlyName replaces
            // the key in the object's name.
            KeyValuePair<string, GameObject> wall = Scene.Instances.InstantiateWorldObject(new WorldObject { ArchitectureKey = "Wall", DroppableKey = "Apple", FriendlyName = "Old Wall" });
            Assert.Equal("Old Wall_HAAAAA", wall.Value.name);
            Assert.Equal(new[] { "Wall", null }, new[] { wall.Value.GetComponent<Selectable>().ArchitectureKey, wall.Value.GetComponent<Selectable>().DroppableKey });
        }

        [Fact]
        public void SpawnsAnActorFromItsStatistics()
        {
            // The given ActorInstanceID is thrown away; the new ID is written back into this same
            // record.
            Statistics stats = new Statistics { ActorInstanceID = "KKKKK", FirstName = "Ada", LastName = "Vell", SpeciesKey = "_Human", LocationX = 4, RotationY = 180, InventoryItemIDs = { 3, 5 }, InventoryItemQuantities = { 1, 4 }, ActiveInventoryItemIDs = { 3 } };
            KeyValuePair<string, GameObject> actor = Scene.Instances.InstantiateActor(stats);
            InventoryManager inventory = actor.Value.GetComponent<StatisticsManager>().Inventory;
            Assert.Equal("CAAAA", actor.Key);
            Assert.Equal("CAAAA", stats.ActorInstanceID);
            Assert.Equal("Ada Vell", actor.Value.name);
            Near(4, 0, 0, actor.Value.transform.position);
            Near(0, 180, 0, actor.Value.transform.eulerAngles);
            Assert.Equal(new[] { 3, 5 }, inventory.ItemIDs);
            Assert.Equal(new[] { 1, 4 }, inventory.ItemQuantities);
            // Item 3 is in the active list, so it is equipped under the name "3". It also turns on
            // the first apparel child.
            Assert.Equal("3", inventory.EquipmentManager.EquippedItems.Single().name);
            Assert.True(inventory.ApparrelManager.transform.GetChild(0).gameObject.active);
            // Only a player actor gets a Selector in its children.
            Assert.Null(actor.Value.GetComponentInChildren<Selector>());

            KeyValuePair<string, GameObject> player = Scene.Instances.InstantiateActor(new Statistics { SpeciesKey = "_Human", IsPlayer = true });
            Assert.Equal("DAAAA", player.Key);
            Assert.Empty(player.Value.GetComponent<StatisticsManager>().Inventory.ItemIDs);
            Assert.False(player.Value.GetComponent<StatisticsManager>().Inventory.ApparrelManager.transform.GetChild(0).gameObject.active);
            Assert.NotNull(player.Value.GetComponentInChildren<Selector>());
        }

        [Fact]
        public void ClearAndUnloadRemovesEveryInstanceAndRestartsOnlyTheActorIDs()
        {
            // A new game comes first, so that there are actors and world objects to clear.
            Scene.Loader.RunNewGameSetup();
            Scene.Instances.ClearAndUnload();
            Scene.Wait(1);
            Assert.Empty(Scene.Instances.ActorInstances.Concat(Scene.Instances.WorldObjectInstances));
            Assert.Empty(Scene.Instances.ActorInstanceIDs.Concat(Scene.Instances.WorldObjectInstanceIDs));
            Assert.Equal("", Scene.Instances.CurrentPlayerActorInstanceID);
            Assert.Equal(0, Scene.Instances.ActorInstanceContainer.transform.childCount + Scene.Instances.WorldObjectInstanceContainer.transform.childCount);
            // The actor counter starts over at CAAAA. The world-object counter goes on, so its
            // next ID is still GAAAAA.
            Assert.Equal("CAAAA", Scene.Instances.GenerateActorInstanceID());
            Assert.Equal("GAAAAA", Scene.Instances.GenerateWorldObjectInstanceID());
        }

        [Fact]
        public void InstanceIDsSpellTheCounterInLettersPaddedWithA()
        {
            // These loops draw nine actor IDs and seven world-object IDs and spawn nothing. The
            // asserted next IDs show the counters once a second letter is in use.
            for (int i = 1; i < 10; i++) {
                Scene.Instances.GenerateActorInstanceID();
            }
            Assert.Equal("CBAAA", Scene.Instances.GenerateActorInstanceID());
            for (int i = 5; i < 12; i++) {
                Scene.Instances.GenerateWorldObjectInstanceID();
            }
            Assert.Equal("CDAAAA", Scene.Instances.GenerateWorldObjectInstanceID());
        }
    }
}

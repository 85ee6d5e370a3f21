/*
 * Runs the save-file loader through starting a new game, saving, listing saves and loading, and
 * checks what each step leaves in the scene and on disk. A new game spawns the player from fixed
 * start data and hooks the player tracker and the selector to that player. Each save without a
 * path gets the next number and writes three files; a save with a path writes over that save.
 * Loading clears the scene and rebuilds actors, world objects and the calendar from the file,
 * throwing away changes made after the save.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace SiegeSong.Tests
{
    public class SaveFileLoaderTests : SceneTest
    {
        [Fact]
        public void NewGameSpawnsThePlayerAtTheStart()
        {
            Scene.Loader.RunNewGameSetup();
            // One step lets the setup finish before the player is read.
            Scene.Wait(1);
            GameObject player = Scene.Runtime.PlayerActorInstance;
            Statistics stats = player.GetComponent<StatisticsManager>().Stats;
            InventoryManager inventory = player.GetComponent<StatisticsManager>().Inventory;
            Assert.Equal("_Human", stats.SpeciesKey);
            Assert.True(stats.IsPlayer);
            Near(106.97924f, 60.59519f, 292.30295f, player.transform.position);
            Near(7.244431f, 291.97443f, 2.71987f, player.transform.eulerAngles);
            Assert.Equal(new[] { 3 }, stats.InventoryItemIDs);
            Assert.Equal(new[] { 1 }, stats.InventoryItemQuantities);
            Assert.Equal(new[] { 3 }, stats.ActiveInventoryItemIDs);
            Assert.Equal("3", inventory.EquipmentManager.EquippedItems.Single().name);
            Assert.True(inventory.ApparrelManager.transform.GetChild(0).gameObject.active);
            Assert.Same(player, Scene.Instances.ActorInstances.Single());
            Assert.Equal(stats.ActorInstanceID, Scene.Instances.CurrentPlayerActorInstanceID);
            // The player tracker is parented to the player, and the selector works on the player's
            // inventory.
            Assert.Same(player.transform, Scene.Loader.PlayerTracker.transform.parent);
            Assert.Same(inventory, Scene.Selector.Inventory);
            Calendar calendar = Scene.Runtime.Calendar;
            // The new game starts in year 1136, on day 1, at 09:31.
            Assert.Equal(new[] { 1136, 1, 9, 31 }, new[] { calendar.Year, calendar.Day, calendar.Hour, calendar.Minute });
        }

        [Fact]
        public void SavingNumbersNewSavesAndRewritesAGivenPath()
        {
            Scene.Loader.RunNewGameSetup();
            // Each save without a path gets the next number: the second save gets suffix 00002,
            // and its title has a leading "  - ".
            Scene.Save();
            Scene.Save();
            Assert.Equal("00002", Scene.Loader.ActiveSaveFileMeta.FileNameSuffix);
            Assert.Equal("  - Save Game 2", Scene.Loader.ActiveSaveFileMeta.Title);
            foreach (string name in new[] { "__00001", "__00002" }) {
                foreach (string extension in new[] { ".ssng", ".sngm", ".png" }) {
                    // Every save writes three files, named "__" plus its suffix, with the
                    // extensions .ssng, .sngm and .png.
                    Assert.True(File.Exists(Path.Combine(SaveFolder, name + extension)), name + extension);
                }
            }

            string path = Path.Combine(SaveFolder, "__00001");
            // Sixty minutes later the clock reads 10:31. Saving to the first save's path writes
            // the new hour into that file, and no third save is made.
            Scene.Wait(60);
            Scene.Save(path);
            Assert.Equal(10, JsonUtility.FromJson<SaveFile>(File.ReadAllText(path + ".ssng")).Hour);
            Assert.Equal(2, Directory.GetFiles(SaveFolder, "*.sngm").Length);
        }

        [Fact]
        public void ListingReadsEverySaveAndCreatesTheFolderOnTheFirstRun()
        {
            // Listing saves after the folder is deleted returns nothing and creates the folder
            // again.
            Directory.Delete(SaveFolder);
            Assert.Empty(Scene.Loader.GetSaveFilesMetaData());
            Assert.True(Directory.Exists(SaveFolder));
            Scene.Loader.RunNewGameSetup();
            Scene.Save();
            Scene.Save();
            // The titles are sorted because the listing order is not checked.
            Assert.Equal(new[] { "  - Save Game 1", "  - Save Game 2" }, Scene.Loader.GetSaveFilesMetaData().Select(meta => meta.Title).OrderBy(title => title));
        }

        [Fact]
        public void LoadingRestoresASavedGame()
        {
            Scene.Loader.RunNewGameSetup();
            Scene.Instances.InstantiateActor(new Statistics { FirstName = "Ada", LastName = "Vell", SpeciesKey = "_Human", LocationX = 4 });
            // Looking straight ahead and using takes the apple before the save. Changes after the
            // save (300 minutes and a second take) should be undone by loading.
            Scene.Look(0, 0);
            Scene.Use();
            Scene.Runtime.PlayerActorInstance.transform.position = new Vector3(100, 60, 290);
            Scene.Save();
            string path = Scene.Loader.ActiveSaveFileLocation;
            Scene.Wait(300);
            Scene.Look(0, 90);
            Scene.Use();

            Scene.Load(path);
            Scene.Wait(1);
            GameObject player = Scene.Instances.ActorInstances[0];
            InventoryManager inventory = player.GetComponent<StatisticsManager>().Inventory;
            // The player has no first or last name, so its name is the single space that joins the
            // two.
            Assert.Equal(new[] { " ", "Ada Vell" }, Scene.Instances.ActorInstances.Select(actor => actor.name));
            Assert.Equal(2, Scene.Instances.ActorInstanceContainer.transform.childCount);
            Near(4, 0, 0, Scene.Instances.ActorInstances[1].transform.position);
            Assert.Same(player, Scene.Runtime.PlayerActorInstance);
            Assert.Equal(Scene.Instances.ActorInstanceIDs[0], Scene.Instances.CurrentPlayerActorInstanceID);
            Assert.Same(player.transform, Scene.Loader.PlayerTracker.transform.parent);
            Assert.Same(inventory, Scene.Selector.Inventory);
            Near(100, 60, 290, player.transform.position);
            Assert.Equal(new[] { 3, 5 }, inventory.ItemIDs);
            // The quantities are those at save time. The second take after the save is gone.
            Assert.Equal(new[] { 1, 1 }, inventory.ItemQuantities);
            Assert.True(inventory.ApparrelManager.transform.GetChild(0).gameObject.active);
            // The three world objects left at save time are spawned again with new IDs starting at
            // GAAAAA, because clearing does not restart the world-object counter.
            Assert.Equal(new[] { "Apple_GAAAAA", "Forge_HAAAAA", "Wall_IAAAAA" }, Scene.Instances.WorldObjectInstances.Select(worldObject => worldObject.name));
            Calendar calendar = Scene.Runtime.Calendar;
            // The saved time is restored, not the time 300 minutes later.
            Assert.Equal(new[] { 1136, 1, 9, 34 }, new[] { calendar.Year, calendar.Day, calendar.Hour, calendar.Minute });
        }

        [Fact]
        public void InGameDateUsesATwelveHourClock()
        {
            Scene.Loader.RunNewGameSetup();
            foreach (string date in new[] { "10:00AM 1/00/1136", "12:00PM 1/00/1136", "03:00PM 1/00/1136" }) {
                // Turns the 12-hour label into a 24-hour hour: 03:00PM gives 3 + 12 = 15, and
                // 12:00PM stays 12.
                int hour = int.Parse(date.Substring(0, 2)) + (date.Contains("PM") && !date.StartsWith("12") ? 12 : 0);
                // The clock is set to one minute before the hour, yet the date shows the whole
                // hour, so one minute passes before the save reads the date.
                Scene.Runtime.Calendar.SetDateTime(59, hour - 1, 1, 1136);
                Scene.Save();
                Assert.Equal(date, Scene.Loader.ActiveSaveFileMeta.InGameDate);
            }
        }
    }
}

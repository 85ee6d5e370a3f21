/*
 * Saves and restores a game as JSON files in a folder under the persistent data path, and sets up
 * a fresh game. Each save is three files sharing one base path: .ssng holds the SaveFile with
 * actors, world objects and clock, .sngm holds the MetaData listed by GetSaveFilesMetaData, and
 * .png holds a screenshot. TakeTemporaryScreenCapture must finish writing _Temp.png before
 * SaveGameFile, which moves it beside the save. Loading drops RuntimeManager references, clears
 * InstanceManager and rebuilds every instance from the file, while new-game setup builds the
 * player alone; both call PopulateReferences once the player exists.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SiegeSong;
using System.IO;
using System.Linq;
using UnityEngine.UI;

namespace SiegeSong
{
    public class SaveFileLoader : MonoBehaviour
    {
        public GameObject PlayerTracker;
        public InstanceManager InstanceManager;
        public RuntimeManager RuntimeManager;
        /// <summary>
        /// Base path without extension; LoadGameFile reads from it and a numbered save sets it.
        /// </summary>
        public SaveFile ActiveSaveFile;
        public MetaData ActiveSaveFileMeta;
        public string ActiveSaveFileLocation;

        /// <summary>
        /// Spawn pose for a new game, applied in RunNewGameSetup.
        /// </summary>
        float StartingPositionX = 106.97924f;
        float StartingPositionY = 60.59519f;
        float StartingPositionZ = 292.30295f;

        float StartingRotationX = 7.244431f;
        float StartingRotationY = 291.97443f;
        float StartingRotationZ = 2.71987f;

        /// <summary>
        /// Parallel arrays: entry i of the IDs goes with entry i of the quantities. The active IDs
        /// are equipped and passed to the apparel manager.
        /// </summary>
        int[] StartingPlayerInventoryItemIDs = { 3 };
        int[] StartingPlayerInventoryItemQuantities = { 1 };
        int[] StartingPlayerActiveInventoryItemIDs = { 3 };

        int StartingMinute = 30;
        int StartingHour = 9;
        int StartingDay = 1;
        int StartingYear = 1136;

        /// <summary>
        /// Cached so the capture coroutine does not allocate a new wait object on each run.
        /// </summary>
        WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

        string defaultPlayerSpeciesKey = "_Human";
        public string DirectoryName = "SaveGameData";

        public MetaData[] GetSaveFilesMetaData()
        {
            // Paths are built with forward slashes turned into backslashes, and the save folder is
            // created on first use.
            if (!Directory.Exists(Application.persistentDataPath.Replace("/", "\\") + "\\" + DirectoryName + "\\")) {
                Directory.CreateDirectory(Application.persistentDataPath.Replace("/", "\\") + "\\" + DirectoryName + "\\");
            }

            List<MetaData> MetaDatas = new List<MetaData>();
            foreach (string i in Directory.GetFiles(Application.persistentDataPath.Replace("/", "\\") + "\\" + DirectoryName + "\\")) {
                // Only .sngm files are read and parsed as MetaData, so the list holds one entry
                // per save and no .ssng file is opened.
                if (i.EndsWith(".sngm")) {
                    MetaData newMetaData = JsonUtility.FromJson<MetaData>(File.ReadAllText(i));
                    MetaDatas.Add(newMetaData);
                }
            }


            return MetaDatas.ToArray();
        }

        public void SaveGameFile(string overwrittenFilePath = "")
        {
            if (!Directory.Exists(Application.persistentDataPath.Replace("/", "\\") + "\\" + DirectoryName + "\\")) {
                Directory.CreateDirectory(Application.persistentDataPath.Replace("/", "\\") + "\\" + DirectoryName + "\\");
            }

            // Both objects are reused across saves once created, so metadata fields not set below
            // keep their earlier values.
            if (ActiveSaveFileMeta == null) {
                ActiveSaveFileMeta = new MetaData();
            }

            if (ActiveSaveFile == null) {
                ActiveSaveFile = new SaveFile();
            }

            string PlayerName = "";

            List<Statistics> ActorStats = new List<Statistics>();
            for (int i = 0; i < InstanceManager.ActorInstances.Count; i++) {
                GameObject ActorInstance = InstanceManager.ActorInstances[i];
                // Every actor's statistics are saved; the metadata is taken from the player's.
                StatisticsManager StatManager = ActorInstance.GetComponent<StatisticsManager>();
                ActorStats.Add(StatManager.Stats);
                // If no ID matches the current player, PlayerName stays empty and the metadata
                // keeps its previous player fields.
                if (InstanceManager.ActorInstanceIDs[i] == InstanceManager.CurrentPlayerActorInstanceID) {
                    PlayerName = StatManager.Stats.FirstName + " " + StatManager.Stats.LastName;
                    ActiveSaveFileMeta.PlayerFullName = PlayerName;
                    ActiveSaveFileMeta.PlayerLevel = StatManager.Stats.Level;
                    ActiveSaveFileMeta.PlayerActiveQuestFriendlyName = "None";
                }
            }
            ActiveSaveFile.Actors = ActorStats;

            List<WorldObject> Objects = new List<WorldObject>();
            foreach (GameObject Object in InstanceManager.WorldObjectInstances) {
                WorldObject newWorldObject = new WorldObject();
                // The Selectable is read from each instance's root object, so it has to sit there
                // for the keys and ID to be saved.
                newWorldObject.WorldObjectInstanceID = Object.GetComponent<Selectable>().InstanceID;
                newWorldObject.FriendlyName = Object.GetComponent<Selectable>().Name;
                newWorldObject.PositionX = Object.transform.position.x;
                newWorldObject.PositionY = Object.transform.position.y;
                newWorldObject.PositionZ = Object.transform.position.z;
                newWorldObject.RotationX = Object.transform.eulerAngles.x;
                newWorldObject.RotationY = Object.transform.eulerAngles.y;
                newWorldObject.RotationZ = Object.transform.eulerAngles.z;
                newWorldObject.DroppableKey = Object.GetComponent<Selectable>().DroppableKey;
                newWorldObject.StationKey = Object.GetComponent<Selectable>().StationKey;
                newWorldObject.ArchitectureKey = Object.GetComponent<Selectable>().ArchitectureKey;
                Objects.Add(newWorldObject);
            }
            ActiveSaveFile.WorldObjects = Objects;

            ActiveSaveFileMeta.ScreenWidth = Screen.width;
            ActiveSaveFileMeta.ScreenHeight = Screen.height;

            DateTime Time = DateTime.Now;
            // Hours up to 12 are printed as is (13:05 never reaches this branch), later hours have
            // 12 subtracted, e.g. 15:07 becomes "03:07PM"; 12:xx takes the first branch and reads
            // "PM".
            ActiveSaveFileMeta.LastPlayedOn = string.Format("{0} {1}/{2}/{3}",
            (Time.Hour <= 12 ? Time.Hour.ToString("D2") + ":" + Time.Minute.ToString("D2") + (Time.Hour >= 12 ? "PM" : "AM") : (Time.Hour - (Time.Hour == 12 ? 0 : 12)).ToString("D2") + ":" + Time.Minute.ToString("D2") + (Time.Hour > 12 ? "PM" : "AM")),
            Time.Day.ToString("D2"),
            Time.Month.ToString("D2"),
            Time.Year);

            // Same format using the in-game calendar, except that the day is not padded: hour 9,
            // minute 30, day 1, month 0 and year 1136 give 09:30AM 1/00/1136.
            ActiveSaveFileMeta.InGameDate = string.Format("{0} {1}/{2}/{3}",
            (this.RuntimeManager.Calendar.Hour <= 12 ? this.RuntimeManager.Calendar.Hour.ToString("D2") + ":" + this.RuntimeManager.Calendar.Minute.ToString("D2") + (this.RuntimeManager.Calendar.Hour >= 12 ? "PM" : "AM") : (this.RuntimeManager.Calendar.Hour - (this.RuntimeManager.Calendar.Hour == 12 ? 0 : 12)).ToString("D2") + ":" + this.RuntimeManager.Calendar.Minute.ToString("D2") + (this.RuntimeManager.Calendar.Hour > 12 ? "PM" : "AM")),
            this.RuntimeManager.Calendar.Day,
            this.RuntimeManager.Calendar.Month.ToString("D2"),
            this.RuntimeManager.Calendar.Year);

            // Month is not stored; only year, day, hour and minute go into the save.
            ActiveSaveFile.Year = this.RuntimeManager.Calendar.Year;
            ActiveSaveFile.Day = this.RuntimeManager.Calendar.Day;
            ActiveSaveFile.Minute = this.RuntimeManager.Calendar.Minute;
            ActiveSaveFile.Hour = this.RuntimeManager.Calendar.Hour;

            // Overwriting writes all three files at the given base path and leaves
            // ActiveSaveFileLocation, title and suffix as they were.
            if (!string.IsNullOrWhiteSpace(overwrittenFilePath)) {
                OutputScreenCapture(overwrittenFilePath.Replace("/", "\\") + ".png");
                File.WriteAllText(overwrittenFilePath.Replace("/", "\\") + ".ssng", JsonUtility.ToJson(ActiveSaveFile));
                File.WriteAllText(overwrittenFilePath.Replace("/", "\\") + ".sngm", JsonUtility.ToJson(ActiveSaveFileMeta));
            }
            else {
                ActiveSaveFileLocation = Application.persistentDataPath + "/" + DirectoryName + "/" + ActiveSaveFileMeta.PlayerFullName.Replace(" ", "_");
                string FileNameSuffix = "00001";
                int FileIndex = 1;
                // Finds the first free number by probing .sngm files: with _00001 and _00002
                // present, FileIndex ends at 3, the suffix is 00003 and the title reads Save Game
                // 3.
                while (File.Exists(Application.persistentDataPath.Replace("/", "\\") + "\\" + DirectoryName + "\\" + ActiveSaveFileMeta.PlayerFullName.Replace(" ", "_") + "_" + FileNameSuffix + ".sngm")) {
                    FileIndex++;
                    FileNameSuffix = FileIndex.ToString("D5");
                }
                ActiveSaveFileMeta.FileNameSuffix = FileNameSuffix;

                ActiveSaveFileLocation = Application.persistentDataPath + "/" + DirectoryName + "/" + ActiveSaveFileMeta.PlayerFullName.Replace(" ", "_") + "_" + FileNameSuffix;
                // The screenshot is moved in before the JSON is written; without _Temp.png the
                // move throws and no save files are written.
                OutputScreenCapture(ActiveSaveFileLocation.Replace("/", "\\") + ".png");
                ActiveSaveFileMeta.Title = string.Format("{0} - Save Game {1}", PlayerName, FileIndex);
                File.WriteAllText(ActiveSaveFileLocation.Replace("/", "\\") + ".ssng", JsonUtility.ToJson(ActiveSaveFile));
                File.WriteAllText(ActiveSaveFileLocation.Replace("/", "\\") + ".sngm", JsonUtility.ToJson(ActiveSaveFileMeta));
            }
        }

        public void LoadGameFile()
        {
            // References are dropped before instances are destroyed and repopulated only after all
            // new instances exist.
            this.RuntimeManager.DePopulateReferences();

            this.InstanceManager.ClearAndUnload();

            // ActiveSaveFileLocation must already hold the base path of the save to load.
            ActiveSaveFile = JsonUtility.FromJson<SaveFile>(File.ReadAllText(ActiveSaveFileLocation.Replace("/", "\\") + ".ssng"));

            foreach (Statistics SavedActor in ActiveSaveFile.Actors) {
                KeyValuePair<string, GameObject> newActorInstance = this.InstanceManager.InstantiateActor(SavedActor);
                Debug.Log("-------------");
                Debug.Log("-------------");
                Debug.Log("-------------");
                Debug.Log(SavedActor.IsPlayer);
                Debug.Log("-------------");
                Debug.Log("-------------");
                Debug.Log("-------------");
                // The player gets the PlayerTracker and becomes the current player under its newly
                // generated ID; if several actors are marked as player, the last one wins.
                if (SavedActor.IsPlayer) {
                    this.PlayerTracker.transform.parent = newActorInstance.Value.transform;
                    this.RuntimeManager.PlayerActorInstance = newActorInstance.Value;
                    this.InstanceManager.CurrentPlayerActorInstanceID = newActorInstance.Key;
                }
            }

            foreach (WorldObject SavedWorldObject in ActiveSaveFile.WorldObjects) {
                this.InstanceManager.InstantiateWorldObject(SavedWorldObject);
            }

            // Calendar.SetDateTime sets Day and Year directly; hour and minute reach the calendar
            // through its Update.
            this.RuntimeManager.Calendar.SetDateTime(ActiveSaveFile.Minute, ActiveSaveFile.Hour, ActiveSaveFile.Day, ActiveSaveFile.Year);
            this.RuntimeManager.PopulateReferences();
        }

        public void RunNewGameSetup()
        {
            this.ActiveSaveFile = new SaveFile();

            GameObject NewPlayerActorObject = null;

            for (int i = 0; i < InstanceManager.SpeciesDefinitionsContainer.transform.childCount; i++) {
                Transform SpeciesDefinitionsChild = InstanceManager.SpeciesDefinitionsContainer.transform.GetChild(i);
                if (SpeciesDefinitionsChild.gameObject.name == defaultPlayerSpeciesKey) {
                    NewPlayerActorObject = Instantiate(SpeciesDefinitionsChild).gameObject;
                }
            }

            // The player is built here rather than through InstantiateActor, so the species
            // definition must already carry a StatisticsManager.
            StatisticsManager StatsManager = NewPlayerActorObject.GetComponent<StatisticsManager>();
            StatsManager.Stats = new Statistics();
            StatsManager.Stats.SpeciesKey = defaultPlayerSpeciesKey;
            StatsManager.Stats.IsPlayer = true;
            // The PlayerTracker and starting pose are applied only inside the match, so they take
            // effect only when a child named PlayerAgentKey exists.
            for (int i = 0; i < NewPlayerActorObject.transform.childCount; i++) {
                Transform child = NewPlayerActorObject.transform.GetChild(i);
                if (child.gameObject.name == InstanceManager.PlayerAgentKey) {
                    child.gameObject.active = true;
                    PlayerTracker.transform.parent = NewPlayerActorObject.transform;
                    NewPlayerActorObject.transform.position = new Vector3(StartingPositionX, StartingPositionY, StartingPositionZ);
                    NewPlayerActorObject.transform.eulerAngles = new Vector3(StartingRotationX, StartingRotationY, StartingRotationZ);
                }
            }

            // Same item loop as InstantiateActor: the Selected fields feed AddItem and are zeroed
            // after each item.
            for (int i = 0; i < StartingPlayerInventoryItemIDs.Length; i++) {
                StatsManager.Inventory.SelectedItemID = StartingPlayerInventoryItemIDs[i];
                StatsManager.Inventory.SelectedAmount = StartingPlayerInventoryItemQuantities[i];
                StatsManager.Inventory.AddItem();
                StatsManager.Inventory.SelectedItemID = 0;
                StatsManager.Inventory.SelectedAmount = 0;
                StatsManager.Inventory.SelectedItemIndex = 0;
            }

            foreach (int ID in StartingPlayerActiveInventoryItemIDs) {
                if (StatsManager.Inventory.GetItemByID(ID).GetComponent<Equipable>() != null) {
                    StatsManager.Inventory.EquipmentManager.AddEquipmentToSlots(StatsManager.Inventory.GetItemByID(ID));
                }
            }
            StatsManager.Inventory.ApparrelManager.CurrentlyActiveIDs = StartingPlayerActiveInventoryItemIDs;
            StatsManager.Inventory.ApparrelManager.UpdateApparrel();

            StatsManager.Stats.ActorInstanceID = this.InstanceManager.GenerateActorInstanceID();
            NewPlayerActorObject.name = StatsManager.Stats.FirstName + " " + StatsManager.Stats.LastName;
            InstanceManager.ActorInstances.Add(NewPlayerActorObject);
            InstanceManager.ActorInstanceIDs.Add(StatsManager.Stats.ActorInstanceID);

            // The player is registered in both parallel lists and marked as current so that a
            // later save finds its metadata.
            InstanceManager.CurrentPlayerActorInstanceID = StatsManager.Stats.ActorInstanceID;
            RuntimeManager.PlayerActorInstance = NewPlayerActorObject;
            NewPlayerActorObject.transform.parent = InstanceManager.ActorInstanceContainer.transform;
            NewPlayerActorObject.active = true;
            RuntimeManager.PopulateReferences();
            RuntimeManager.Calendar.SetDateTime(StartingMinute, StartingHour, StartingDay, StartingYear);
        }

        /// <summary>
        /// Moves _Temp.png to the given path, first deleting any file already there because
        /// File.Move does not overwrite. An empty path just discards the temporary image, and the
        /// final Delete does nothing after a move because File.Delete does not throw for a missing
        /// file.
        /// </summary>
        public void OutputScreenCapture(string savedCaptureOutputFilePath = "")
        {
            if (!string.IsNullOrWhiteSpace(savedCaptureOutputFilePath)) {
                if (File.Exists(savedCaptureOutputFilePath.Replace("/", "\\"))) {
                    File.Delete(savedCaptureOutputFilePath.Replace("/", "\\"));
                }
                File.Move(Application.persistentDataPath.Replace("/", "\\") + "\\" + DirectoryName + "\\_Temp.png", savedCaptureOutputFilePath.Replace("/", "\\"));
            }
            File.Delete(Application.persistentDataPath.Replace("/", "\\") + "\\" + DirectoryName + "\\_Temp.png");
        }

        /// <summary>
        /// This is a coroutine and has to be started with StartCoroutine. It hides the HUD, renders
        /// the active camera into a screen-sized render texture, waits for the end of the frame,
        /// reads the texture back and writes it as PNG to _Temp.png. The camera's earlier target
        /// and the HUD are then restored and both textures destroyed.
        /// </summary>
        public IEnumerator TakeTemporaryScreenCapture()
        {
            Camera camera = this.RuntimeManager.PlayerActorInstance.GetComponentInChildren<CameraManager>().ActiveCamera.GetComponentInChildren<Camera>();
            RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 16);
            RenderTexture oldTargetTexture = camera.targetTexture;
            this.RuntimeManager.PlayerActorInstance.GetComponentInChildren<HUDManager>().UIWrapper.active = false;
            camera.targetTexture = renderTexture;
            camera.Render();
            Texture2D renderedTexture = new Texture2D(Screen.width, Screen.height);
            yield return waitForEndOfFrame;
            // ReadPixels reads from RenderTexture.active, so the render texture is made active
            // just for the read.
            RenderTexture.active = renderTexture;
            renderedTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            RenderTexture.active = null;
            camera.targetTexture = oldTargetTexture;
            byte[] byte_Array = renderedTexture.EncodeToPNG();
            Destroy(renderTexture);
            Destroy(renderedTexture);
            this.RuntimeManager.PlayerActorInstance.GetComponentInChildren<HUDManager>().UIWrapper.active = true;
            File.WriteAllBytes(Application.persistentDataPath.Replace("/", "\\") + "\\" + DirectoryName + "\\_Temp.png", byte_Array);
        }

        void Start()
        {
        }

        void Update()
        {
        }
    }
}

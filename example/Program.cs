/*
 * Builds a small world by hand and drives it from standard input. The constructor fills an
 * instance manager with inactive templates, among them a human species carrying inventory,
 * statistics, equipment, apparel and a player agent with camera, selector and HUD. It then places
 * four world objects and wires a save file loader to both managers. Main lists the saves, then
 * passes each non-blank line to Run, whose first word picks a command. In this file frames run
 * only through Wait, which use and save also call.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeSong
{
    /// <summary>
    /// Plays the engine's part: builds what the game's scene and templates would hold, then turns
    /// each line of standard input into the frames, menu choices and input that the game passes
    /// to its scripts.
    /// </summary>
    public class Scene
    {
        public RuntimeManager Runtime;
        public InstanceManager Instances;
        public SaveFileLoader Loader;

        public Scene()
        {
            // Clearing the engine's object list, waiting coroutines and pending destructions first
            // means a second Scene in one process does not run or find the first one's objects in
            // later frames or through FindObjectOfType.
            Engine.Reset();
            new GameObject("EnviroSky").AddComponent<EnviroSky>();
            Runtime = new GameObject("RuntimeManager").AddComponent<RuntimeManager>();
            Runtime.Calendar = Runtime.gameObject.AddComponent<Calendar>();

            Instances = new GameObject("InstanceManager").AddComponent<InstanceManager>();
            Instances.SpeciesDefinitionsContainer = Child(Instances.gameObject, "Species");
            Instances.ActorInstanceContainer = Child(Instances.gameObject, "Actors");
            Instances.DroppableDefinitionContainer = Child(Instances.gameObject, "Droppables");
            Instances.ArchitectureDefinitionContainer = Child(Instances.gameObject, "Architecture");
            Instances.StationDefinitionContainer = Child(Instances.gameObject, "Stations");
            Instances.WorldObjectInstanceContainer = Child(Instances.gameObject, "WorldObjects");

            // The species template and several objects below start inactive, so their behaviours
            // get no Start or Update and their colliders are never raycast; copies made by
            // Instantiate keep each object's own active flag.
            GameObject human = Child(Instances.SpeciesDefinitionsContainer, "_Human", false);
            InventoryManager inventory = human.AddComponent<InventoryManager>();
            human.AddComponent<StatisticsManager>().Inventory = inventory;
            inventory.EquipmentManager = human.AddComponent<EquipmentManager>();
            inventory.ItemDefinitionsContainer = Child(human, "Items", false);
            // Item templates are matched by name, so "3" and "5" are item IDs: 3 is equipable, and
            // 5 is the ItemID the apple template hands out, so taking an apple adds one of item 5
            // through Selectable.Activate.
            Child(inventory.ItemDefinitionsContainer, "3").AddComponent<Equipable>();
            Child(inventory.ItemDefinitionsContainer, "5");
            inventory.ApparrelManager = Child(human, "Apparel").AddComponent<ApparrelManager>();
            // UpdateApparrel parses every child name of the apparel object as an int, so each
            // piece must be named by a numeric item ID; piece 3 starts hidden.
            Child(inventory.ApparrelManager.gameObject, "3", false);

            // Scene.Selector finds this agent's Selector only once the agent and all its parents
            // are active in the player instance, because GetComponentInChildren skips inactive
            // objects.
            GameObject agent = Child(human, "PlayerAgent", false);
            CameraManager cameraManager = agent.AddComponent<CameraManager>();
            cameraManager.ActiveCamera = Child(agent, "Camera");
            // Every object so far sits at the origin, so this puts the camera 1.7 above its agent,
            // an offset that copies carry with them.
            cameraManager.ActiveCamera.transform.position = new Vector3(0, 1.7f, 0);
            cameraManager.ActiveCamera.AddComponent<Camera>();
            Selector selector = agent.AddComponent<Selector>();
            HUDManager hud = agent.AddComponent<HUDManager>();
            hud.UIWrapper = Child(agent, "UIWrapper");
            selector.TightSelectorText = Child(hud.UIWrapper, "TightSelectorText").AddComponent<Text>();
            selector.TightSelectorIcon = Child(hud.UIWrapper, "TightSelectorIcon").AddComponent<Image>();
            selector.DefaultIcon = new Sprite { name = "Default" };

            Template(Instances.DroppableDefinitionContainer, "Apple", "Take", false).ItemID = 5;
            Template(Instances.ArchitectureDefinitionContainer, "Wall", "Inspect", false);
            Template(Instances.StationDefinitionContainer, "Forge", "Use", true);

            // The world around the starting position, each object 1.5 from the player's eyes.
            Instances.InstantiateWorldObject(new WorldObject { DroppableKey = "Apple", PositionX = 107f, PositionY = 62.3f, PositionZ = 293.8f });
            // The four sit 1.5 from (107, 62.3, 292.3) along +z, +x, -x and -z. From there at
            // pitch 0, yaw 0 faces the plain apple, 90 the red apple, 270 the forge and 180 the
            // wall. Each 0.5-radius sphere is hit 1.0 away.
            Instances.InstantiateWorldObject(new WorldObject { DroppableKey = "Apple", FriendlyName = "Red Apple", PositionX = 108.5f, PositionY = 62.3f, PositionZ = 292.3f });
            Instances.InstantiateWorldObject(new WorldObject { StationKey = "Forge", PositionX = 105.5f, PositionY = 62.3f, PositionZ = 292.3f });
            Instances.InstantiateWorldObject(new WorldObject { ArchitectureKey = "Wall", PositionX = 107f, PositionY = 62.3f, PositionZ = 290.8f });

            Loader = new GameObject("SaveFileLoader").AddComponent<SaveFileLoader>();
            Loader.InstanceManager = Instances;
            Loader.RuntimeManager = Runtime;
            Loader.PlayerTracker = Child(Loader.gameObject, "PlayerTracker");
        }

        /// <summary>
        /// Setting transform.parent keeps the world pose, so a new child stays at the world origin
        /// rather than at its parent; every parent here is at the origin when its children are
        /// made.
        /// </summary>
        static GameObject Child(GameObject parent, string name, bool active = true)
        {
            GameObject child = new GameObject(name);
            child.transform.parent = parent.transform;
            child.active = active;
            return child;
        }

        static Selectable Template(GameObject container, string key, string interaction, bool danger)
        {
            GameObject template = Child(container, key, false);
            template.AddComponent<SphereCollider>();
            Selectable selectable = template.AddComponent<Selectable>();
            selectable.Name = key;
            selectable.Interaction = interaction;
            selectable.Danger = danger;
            selectable.Icon = new Sprite { name = key };
            return selectable;
        }

        /// <summary>
        /// Looked up from the current player on every use, so it follows a player replaced by new
        /// or load; it needs PlayerActorInstance set, which State checks before using it.
        /// </summary>
        public Selector Selector => Runtime.PlayerActorInstance.GetComponentInChildren<Selector>();

        public void Wait(int frames)
        {
            for (int i = 0; i < frames; i++) {
                Engine.RunFrame();
            }
        }

        public void List()
        {
            foreach (MetaData meta in Loader.GetSaveFilesMetaData()) {
                Console.WriteLine("{0} | {1} | level {2} | {3} | {4} | {5}", meta.Title, meta.PlayerFullName, meta.PlayerLevel, meta.LastPlayedOn, meta.InGameDate, meta.FileNameSuffix);
            }
        }

        public void Save(string path = "")
        {
            // StartCoroutine runs the capture to its first yield, and the frame from Wait(1)
            // resumes it at that frame's end, so the steps after the yield finish before the game
            // file is written.
            Loader.StartCoroutine(Loader.TakeTemporaryScreenCapture());
            Wait(1);
            Loader.SaveGameFile(path);
            Console.WriteLine("saved " + (path == "" ? Loader.ActiveSaveFileLocation : path));
        }

        public void Load(string path)
        {
            Loader.ActiveSaveFileLocation = path;
            Loader.LoadGameFile();
        }

        public void Look(float pitch, float yaw)
        {
            // Sets only the camera's world rotation in degrees and keeps its position: x pitches
            // down and y turns right, so look 0 90 points its forward along +x.
            Selector.CameraManager.ActiveCamera.transform.eulerAngles = new Vector3(pitch, yaw, 0);
        }

        public void Use()
        {
            Selector.InteractInputNewState = true;
            Wait(1);
            Selector.InteractInputNewState = false;
            Wait(1);
        }

        public void State()
        {
            Calendar calendar = Runtime.Calendar;
            Console.WriteLine("year {0} month {1} day {2} weekday {3} {4:D2}:{5:D2}", calendar.Year, calendar.Month, calendar.Day, calendar.WeekDay, calendar.Hour, calendar.Minute);
            for (int i = 0; i < Instances.ActorInstances.Count; i++) {
                GameObject actor = Instances.ActorInstances[i];
                InventoryManager inventory = actor.GetComponent<StatisticsManager>().Inventory;
                // Item IDs and quantities pair up by index, so IDs [5, 3] with quantities [2, 1]
                // print as "5 x2, 3 x1".
                Console.WriteLine("actor {0} '{1}' at {2} turned {3} holds [{4}] wears [{5}] equips [{6}]", Instances.ActorInstanceIDs[i], actor.name, actor.transform.position, actor.transform.eulerAngles,
                    string.Join(", ", inventory.ItemIDs.Select((id, index) => id + " x" + inventory.ItemQuantities[index])),
                    string.Join(", ", inventory.ApparrelManager.CurrentlyActiveIDs),
                    string.Join(", ", inventory.EquipmentManager.EquippedItems.Select(item => item.name)));
            }
            for (int i = 0; i < Instances.WorldObjectInstances.Count; i++) {
                Console.WriteLine("object {0} '{1}' at {2}", Instances.WorldObjectInstanceIDs[i], Instances.WorldObjectInstances[i].name, Instances.WorldObjectInstances[i].transform.position);
            }
            if (Runtime.PlayerActorInstance != null) {
                Console.WriteLine("selector '{0}' {1}", Selector.TightSelectorText.text, Selector.TightSelectorText.color);
            }
        }

        public void Run(string[] words)
        {
            // Main never passes an empty array, so words[0] exists; arguments are read by
            // position, and int.Parse and float.Parse use the current culture's number format.
            switch (words[0]) {
                case "new": Loader.RunNewGameSetup(); break;
                case "wait": Wait(int.Parse(words[1])); break;
                case "list": List(); break;
                case "save": Save(words.Length > 1 ? words[1] : ""); break;
                case "load": Load(words[1]); break;
                case "look": Look(float.Parse(words[1]), float.Parse(words[2])); break;
                case "use": Use(); break;
                case "state": State(); break;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
        }

        static void Main()
        {
            Scene scene = new Scene();
            scene.List();
            string line;
            while ((line = Console.ReadLine()) != null) {
                // RemoveEmptyEntries drops the gaps from repeated spaces, so an all-space line
                // gives no words and is neither echoed nor run.
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0) {
                    Console.WriteLine("> " + line);
                    scene.Run(words);
                }
            }
        }
    }
}

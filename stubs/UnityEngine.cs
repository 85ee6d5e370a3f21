// Stand-in for the Unity engine, which is not rebuilt here: only the members that the game's
// scripts, the example and the tests call, written from those callers. A frame runs when
// Engine.RunFrame is called; nothing is drawn, and the camera reads back a blank screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using N = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        internal Object Clone() => (Object)MemberwiseClone();

        /// <summary>
        /// Copies the whole hierarchy of the original at its world pose; fields that point into
        /// that hierarchy point at the copies, and lists and arrays are new.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var copies = new Dictionary<object, object>();
            GameObject copy = source.Copy(copies);
            copy.transform.SetWorld(source.transform.position.n, source.transform.rotation);
            foreach (Component component in copies.Values.OfType<Component>()) {
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType) {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        field.SetValue(component, Remap(field.GetValue(component), copies));
                    }
                }
            }
            return (T)copies[original];
        }

        static object Remap(object value, Dictionary<object, object> copies)
        {
            if (value != null && copies.TryGetValue(value, out object copy)) {
                return copy;
            }
            if (value is Array array) {
                Array newArray = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++) {
                    newArray.SetValue(Remap(array.GetValue(i), copies), i);
                }
                return newArray;
            }
            if (value is IList list && value.GetType().IsGenericType) {
                IList newList = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) {
                    newList.Add(Remap(item, copies));
                }
                return newList;
            }
            return value;
        }

        /// <summary>
        /// A game object and what is under it leave the scene at the end of the frame; a texture
        /// holds nothing to free.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Destroying a component or any object other than a GameObject does nothing in this
            // stub, unlike Unity, which removes the component at the end of the frame.
            if (obj is GameObject gameObject) {
                Engine.destroyed.Add(gameObject);
            }
        }

        public static T FindObjectOfType<T>() => GameObject.Active<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public bool active = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            all.Add(this);
        }

        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal static IEnumerable<T> Active<T>() => all.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>();

        /// <summary>Public lists and arrays start empty, as the engine's serializer leaves them.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            foreach (FieldInfo field in typeof(T).GetFields().Where(f => f.GetValue(component) == null)) {
                if (field.FieldType.IsArray) {
                    field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                }
                else if (typeof(IList).IsAssignableFrom(field.FieldType)) {
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
                }
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Active objects only: this one first, then its children depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) {
                return default(T);
            }
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++) {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        internal GameObject Copy(Dictionary<object, object> copies)
        {
            // The copy keeps the original's name unchanged, unlike Unity, which appends (Clone) to
            // the name of an instantiated root object.
            GameObject copy = new GameObject(name) { active = active };
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            foreach (Component component in components) {
                Component clone = (Component)component.Clone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour) {
                    behaviour.started = false;
                }
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in transform.children) {
                GameObject childCopy = child.gameObject.Copy(copies);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        internal void Remove()
        {
            all.Remove(this);
            transform.parent?.children.Remove(transform);
            foreach (Transform child in transform.children.ToList()) {
                child.gameObject.Remove();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the coroutine to its first yield; it resumes at the end of the frame.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) {
                Engine.waiting.Add(routine);
            }
        }

        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    /// <summary>
    /// Local pose relative to the parent, so that children move and turn with it. Euler angles
    /// are applied z, then x, then y, in degrees: x pitches down and y turns right.
    /// </summary>
    public class Transform : Component
    {
        internal Vector3 localPosition;
        internal N.Quaternion localRotation = N.Quaternion.Identity;
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        internal N.Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;

        public Vector3 position {
            get => parent == null ? localPosition : new Vector3(parent.position.n + N.Vector3.Transform(localPosition.n, parent.rotation));
            set => SetWorld(value.n, rotation);
        }

        public Vector3 eulerAngles {
            get {
                N.Quaternion worldRotation = rotation;
                N.Vector3 right = N.Vector3.Transform(N.Vector3.UnitX, worldRotation);
                N.Vector3 up = N.Vector3.Transform(N.Vector3.UnitY, worldRotation);
                N.Vector3 ahead = N.Vector3.Transform(N.Vector3.UnitZ, worldRotation);
                return new Vector3(Degrees(Math.Asin(Math.Max(-1, Math.Min(1, -ahead.Y)))), Degrees(Math.Atan2(ahead.X, ahead.Z)), Degrees(Math.Atan2(right.Y, up.Y)));
            }
            set => SetWorld(position.n, N.Quaternion.CreateFromYawPitchRoll(value.y * (float)Math.PI / 180, value.x * (float)Math.PI / 180, value.z * (float)Math.PI / 180));
        }

        public Vector3 forward => new Vector3(N.Vector3.Transform(N.Vector3.UnitZ, rotation));

        /// <summary>Setting the parent keeps the world pose.</summary>
        public Transform parent {
            get => parentTransform;
            set {
                N.Vector3 worldPosition = position.n;
                N.Quaternion worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                SetWorld(worldPosition, worldRotation);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        internal void SetWorld(N.Vector3 worldPosition, N.Quaternion worldRotation)
        {
            N.Quaternion inverse = parent == null ? N.Quaternion.Identity : N.Quaternion.Inverse(parent.rotation);
            localPosition = new Vector3(N.Vector3.Transform(worldPosition - (parent == null ? N.Vector3.Zero : parent.position.n), inverse));
            localRotation = inverse * worldRotation;
        }

        static float Degrees(double radians) => (float)((radians * 180 / Math.PI + 360) % 360);
    }

    /// <summary>Runs the frames that the engine would run.</summary>
    public static class Engine
    {
        internal static List<IEnumerator> waiting = new List<IEnumerator>();
        internal static List<GameObject> destroyed = new List<GameObject>();

        /// <summary>
        /// Start once on each enabled behaviour of an active object, then Update, then the
        /// coroutines waiting for the end of the frame, then destroyed objects leave.
        /// </summary>
        public static void RunFrame()
        {
            List<MonoBehaviour> behaviours = GameObject.Active<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started)) {
                behaviour.started = true;
                // Only Start and Update are ever called here; Awake, OnEnable, LateUpdate and
                // FixedUpdate never run, unlike in Unity.
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy)) {
                behaviour.Call("Update");
            }
            List<IEnumerator> resumed = waiting;
            waiting = new List<IEnumerator>();
            // Every waiting coroutine resumes once at the end of each frame whatever it yielded,
            // unlike Unity, where a null yield resumes after the next Update and WaitForSeconds
            // waits for time to pass.
            foreach (IEnumerator routine in resumed.Where(r => r.MoveNext())) {
                waiting.Add(routine);
            }
            foreach (GameObject gameObject in destroyed) {
                gameObject.Remove();
            }
            destroyed.Clear();
        }

        /// <summary>Empties the scene, as loading a new one does.</summary>
        public static void Reset()
        {
            GameObject.all.Clear();
            waiting.Clear();
            destroyed.Clear();
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }

        internal N.Vector3 n => new N.Vector3(x, y, z);

        public static float Distance(Vector3 a, Vector3 b) => N.Vector3.Distance(a.n, b.n);

        public override string ToString() => string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1, 0, 0);
        public static Color white => new Color(1, 1, 1);

        public override string ToString() => string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { }
    }

    public class Sprite : Object { }

    public class SerializeField : Attribute { }

    public class WaitForEndOfFrame { }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 320 by 180, unlike Unity, which reports the current window
        /// or display size.
        /// </summary>
        public static int width => 320;
        public static int height => 180;
    }

    public static class Application
    {
        /// <summary>PERSISTENT_DATA_PATH when set, else a folder in the user's home.</summary>
        public static string persistentDataPath => Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "game");
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;

        /// <summary>
        /// Render draws nothing, unlike Unity, which renders the camera into its target texture.
        /// </summary>
        public void Render() { }
    }

    public class RenderTexture : Object
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth) { }
    }

    public class Texture2D : Object
    {
        int width, height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// ReadPixels ignores its arguments and copies nothing, unlike Unity, which reads from the
        /// active render target, so EncodeToPNG always encodes a blank bitmap of the texture's
        /// size.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public byte[] EncodeToPNG()
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (MemoryStream stream = new MemoryStream()) {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }

    public class SphereCollider : Component
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Transform transform;
    }

    public static class Physics
    {
        /// <summary>The nearest sphere along the ray; a sphere that holds the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            float nearest = float.MaxValue;
            N.Vector3 ray = N.Vector3.Normalize(direction.n);
            // Only SphereCollider components on active objects are tested, centred on their
            // transform's position, with no distance limit or layer mask; Unity tests every
            // collider type.
            foreach (SphereCollider sphere in GameObject.Active<SphereCollider>()) {
                N.Vector3 toCentre = sphere.transform.position.n - origin.n;
                float along = N.Vector3.Dot(toCentre, ray);
                float offsetSquared = toCentre.LengthSquared() - along * along;
                float radiusSquared = sphere.radius * sphere.radius;
                if (toCentre.LengthSquared() <= radiusSquared || along < 0 || offsetSquared > radiusSquared) {
                    continue;
                }
                float distance = along - (float)Math.Sqrt(radiusSquared - offsetSquared);
                if (distance < nearest) {
                    nearest = distance;
                    hitInfo.point = new Vector3(origin.n + ray * distance);
                    hitInfo.transform = sphere.transform;
                }
            }
            return nearest < float.MaxValue;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
        public Color color;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

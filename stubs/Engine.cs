// Stand-in for the Unity engine's player loop, scene loading and serializer, and for its static
// services (SceneManager, Time, Input, Debug, PlayerPrefs). `Engine` also holds the entries that
// stand in for the editor and the player, which Unity has no API for: AddLevel (a scene file),
// MakePrefab, Set (a serialized field as a scene sets it), Press (a key), Frame and Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static bool building;
        internal static string activeScene = "";
        static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool inFrame;
        static string pendingLoad;

        #region Stand-in entries
        /// <summary>Registers the code that builds a level, as its scene file would.</summary>
        public static void AddLevel(string name, Action build) => levels[name] = build;

        /// <summary>Keeps a hierarchy out of the level as a prefab: it never wakes or updates.</summary>
        public static GameObject MakePrefab(GameObject root)
        {
            root.prefab = true;
            return root;
        }

        /// <summary>Sets a serialized field by name, private ones too, as a scene file does.</summary>
        public static T Set<T>(this T target, string field, object value) where T : class
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, Fields);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return target;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Presses a key for the next frame.</summary>
        public static void Press(KeyCode key) => Input.next.Add(key);

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>One frame, with one fixed step.</summary>
        public static void Frame()
        {
            inFrame = true;
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Input.down.Clear();
            Input.down.UnionWith(Input.next);
            Input.next.Clear();
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
            {
                if (Ready(behaviour) && !behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            // FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
            // times a frame depending on the time that has passed.
            SendAll("FixedUpdate");
            Physics2D.Step();
            SendAll("Update");
            RunRoutines(false);
            RunRoutines(true);
            destroyQueue.ForEach(Kill);
            destroyQueue.Clear();
            inFrame = false;
            if (pendingLoad != null)
            {
                string name = pendingLoad;
                pendingLoad = null;
                Load(name);
            }
        }

        /// <summary>A new run: every object goes, and the clock, keys, prefs and physics start over.</summary>
        public static void Reset()
        {
            objects.ToList().ForEach(Kill);
            routines.Clear();
            destroyQueue.Clear();
            levels.Clear();
            Input.next.Clear();
            Input.down.Clear();
            PlayerPrefs.prefs.Clear();
            Physics2D.Clear();
            Time.time = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            activeScene = "";
            inFrame = false;
            pendingLoad = null;
        }
        #endregion

        #region Scenes
        internal static void LoadScene(string name)
        {
            if (inFrame)
            {
                pendingLoad = name;
            }
            else
            {
                Load(name);
            }
        }

        static void Load(string name)
        {
            objects.Where(o => !o.transform.root.gameObject.kept).ToList().ForEach(Kill);
            activeScene = name;
            building = true;
            levels[name]();
            building = false;
            foreach (GameObject gameObject in objects.Where(o => !o.transform.root.gameObject.prefab).ToList())
            {
                gameObject.components.ToList().ForEach(Wake);
            }
        }

        internal static IEnumerable<T> Live<T>() => objects
            .Where(o => o.activeInHierarchy && !o.transform.root.gameObject.prefab)
            .SelectMany(o => o.components).OfType<T>().ToList();

        static void Kill(Object target)
        {
            if (target.destroyed)
            {
                return;
            }
            if (target is GameObject gameObject)
            {
                gameObject.transform.children.ToList().ForEach(child => Kill(child.owner));
                gameObject.components.OfType<MonoBehaviour>().Where(b => b.awake).ToList().ForEach(b => Send(b, "OnDestroy"));
                gameObject.transform.parentTransform?.children.Remove(gameObject.transform);
                gameObject.components.ForEach(component => component.destroyed = true);
                objects.Remove(gameObject);
            }
            else if (target is Component component)
            {
                component.owner.components.Remove(component);
            }
            target.destroyed = true;
        }
        #endregion

        #region Messages
        internal static void Wake(Component component)
        {
            if (component is MonoBehaviour behaviour && !behaviour.awake)
            {
                behaviour.awake = true;
                Send(behaviour, "Awake");
                if (behaviour.enabled)
                {
                    Send(behaviour, "OnEnable");
                }
            }
        }

        internal static bool Ready(MonoBehaviour behaviour) =>
            behaviour && behaviour.awake && behaviour.enabled && behaviour.owner.activeInHierarchy;

        static void SendAll(string message)
        {
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
            {
                if (Ready(behaviour) && behaviour.started)
                {
                    Send(behaviour, message);
                }
            }
        }

        /// <summary>Calls a message by name, as Unity does: private ones and those of base types too.</summary>
        internal static void Send(MonoBehaviour behaviour, string message, object argument = null)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(Fields).FirstOrDefault(m => m.Name == message);
                }
                messages[(type, message)] = method;
            }
            // With DoNotWrapExceptions, an exception thrown by a message escapes Frame and cuts
            // the rest of that frame short, whereas Unity logs it and goes on calling the other
            // scripts.
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null,
                method.GetParameters().Length == 0 ? null : new[] { argument }, null);
        }
        #endregion

        #region Coroutines
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public bool done;
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine routine)
        {
            routine.frame = Time.frameCount;
            routine.done = !routine.body.MoveNext();
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Routine routine in routines.ToList())
            {
                if (routine.done || !routine.owner || !routine.owner.owner.activeInHierarchy)
                {
                    routine.done = true;
                    continue;
                }
                object wait = routine.body.Current;
                bool due = endOfFrame
                    ? wait is WaitForEndOfFrame
                    : !(wait is WaitForEndOfFrame) && routine.frame < Time.frameCount
                        && (!(wait is WaitForSeconds seconds) || Time.time >= seconds.until);
                if (due)
                {
                    Step(routine);
                }
            }
            routines.RemoveAll(routine => routine.done);
        }
        #endregion

        #region Serialization
        static bool Serialized(FieldInfo field) => !field.IsStatic && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute))
            && (field.IsPublic || field.IsDefined(typeof(SerializeField)));

        static bool SerializableClass(Type type) => type.IsClass && type != typeof(string)
            && !typeof(Delegate).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(Fields).Where(Serialized))
                {
                    yield return field;
                }
            }
        }

        /// <summary>A null serialized List or [Serializable] class gets a new empty instance.</summary>
        internal static void Initialize(Component component)
        {
            foreach (FieldInfo field in SerializedFields(component.GetType()))
            {
                Type type = field.FieldType;
                if (field.GetValue(component) == null && (SerializableClass(type)
                    || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    field.SetValue(component, Activator.CreateInstance(type));
                }
            }
        }

        /// <summary>
        /// Copies the whole hierarchy into the level; a reference to an object inside it points at
        /// its copy. The copy wakes at once.
        /// </summary>
        internal static T Copy<T>(T original) where T : Object
        {
            GameObject root = (original as GameObject) ?? (original as Component).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            CopyTree(root, null, copies);
            ((GameObject)copies[root]).name = root.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in copies.Where(p => p.Key is Component))
            {
                CopyFields(pair.Key, pair.Value, copies);
            }
            copies.Values.OfType<Component>().ToList().ForEach(Wake);
            return (T)copies[original];
        }

        static void CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            copy.transform.SetParent(parent);
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.components.Skip(1))
            {
                Component clone = (Component)Activator.CreateInstance(component.GetType());
                clone.owner = copy;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            source.transform.children.ForEach(child => CopyTree(child.owner, copy.transform, copies));
        }

        static void CopyFields(object source, object copy, Dictionary<Object, Object> copies)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                field.SetValue(copy, CopyValue(field.GetValue(source), copies));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object target)
            {
                return copies.TryGetValue(target, out Object copy) ? copy : target;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, copies));
                }
                return copy;
            }
            if (value != null && SerializableClass(value.GetType()))
            {
                object copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, copies);
                return copy;
            }
            return value;
        }
        #endregion
    }

    /// <summary>
    /// Here deltaTime is the fixed step times timeScale in every callback, whereas Unity's Update
    /// sees the measured frame time.
    /// </summary>
    public static class Time
    {
        public static float timeScale = 1;

        /// <summary>One fixed step of 0.02 s a frame, scaled.</summary>
        public static float deltaTime => 0.02f * timeScale;

        public static float time { get; internal set; }

        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> next = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool anyKeyDown => down.Count > 0;

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, string> prefs = new Dictionary<string, string>();

        public static bool HasKey(string key) => prefs.ContainsKey(key);

        public static string GetString(string key) => prefs.TryGetValue(key, out string value) ? value : "";

        public static void SetString(string key, string value) => prefs[key] = value;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// The name is a writable field here, while Unity's Scene exposes it as a read-only property.
    /// </summary>
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>Called during a frame, the load takes place at that frame's end.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}

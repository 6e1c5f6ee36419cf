// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform. The engine's part behind them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>An object that is null or destroyed converts to false, as in Unity.</summary>
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static T Instantiate<T>(T original) where T : Object => Engine.Copy(original);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Engine.Copy(original);
            Transform transform = (copy as GameObject)?.transform ?? (copy as Component).transform;
            transform.position = position;
            transform.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj) => Engine.destroyQueue.Add(obj);

        public static void DontDestroyOnLoad(Object target) =>
            ((target as GameObject)?.transform ?? (target as Component).transform).root.gameObject.kept = true;

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live<T>().ToArray();

        internal void Check()
        {
            if (destroyed)
            {
                throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
            }
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool active = true, prefab, kept;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform
        {
            get { Check(); return (Transform)components[0]; }
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only flips the flag and sends neither OnEnable nor OnDisable, unlike Unity's SetActive.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public bool CompareTag(string value) => tag == value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { owner = this };
            Engine.Initialize(component);
            components.Add(component);
            if (!Engine.building && !transform.root.gameObject.prefab)
            {
                Engine.Wake(component);
            }
            return component;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { Check(); return owner; }
        }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.components.OfType<T>().ToArray();

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so setting it sends no OnEnable or OnDisable, unlike Unity's enabled
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;

        /// <summary>
        /// Returns nothing, where Unity's StartCoroutine returns a Coroutine handle.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);

        public void StopAllCoroutines() => Engine.routines.FindAll(r => r.owner == this).ForEach(r => r.done = true);

        /// <summary>
        /// Runs as a coroutine, so StopAllCoroutines also ends it here, unlike Unity, where
        /// CancelInvoke is what stops InvokeRepeating.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) => StartCoroutine(Repeat(methodName, time, repeatRate));

        IEnumerator Repeat(string methodName, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            while (true)
            {
                Engine.Send(this, methodName);
                yield return new WaitForSeconds(repeatRate);
            }
        }
    }

    public class YieldInstruction { }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float until;

        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
    }

    /// <summary>
    /// World position is the parent's position plus localPosition: children are not turned or
    /// scaled with their parent.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 local;
        [SerializeField] internal Vector3 scale = Vector3.one;
        [SerializeField] internal Quaternion turn;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => local; set => local = value; }

        public Vector3 position
        {
            get => parentTransform == null ? local : parentTransform.position + local;
            set => local = parentTransform == null ? value : value - parentTransform.position;
        }

        public Quaternion rotation { get => turn; set => turn = value; }

        public Vector3 eulerAngles { get => turn.eulerAngles; set => turn.eulerAngles = value; }

        public Vector3 localScale { get => scale; set => scale = value; }

        public Transform parent { get => parentTransform; set => SetParent(value); }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public int childCount => children.Count;

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = world;
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Matches only a direct child's name, whereas Unity's Find also takes a path through
        /// descendants.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(child => child.gameObject.name == childName);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }
}

// Stand-in for Unity's rendering, animation and sound (UnityEngine), kept as data: nothing is drawn;
// a sound that plays is reported with Debug.Log.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Shader : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader) { name = shader?.name; }

        public void SetColor(string name, Color value) => properties[name] = value;

        public void SetFloat(string name, float value) => properties[name] = value;

        public float GetFloat(string name) => (float)properties[name];
    }

    public class Renderer : Behaviour
    {
        public Material material;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
    }

    public class LineRenderer : Renderer
    {
        public float widthMultiplier = 1;
        [SerializeField] List<Vector3> positions = new List<Vector3>();

        public int positionCount
        {
            get => positions.Count;
            set
            {
                while (positions.Count < value) positions.Add(Vector3.zero);
                positions.RemoveRange(value, positions.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public Vector3 GetPosition(int index) => positions[index];
    }

    /// <summary>
    /// The level gives the states with their lengths (AddState; the first is the entry state) and
    /// which trigger leads to which state (AddTransition).
    /// </summary>
    public class Animator : Behaviour
    {
        public float speed = 1;
        [SerializeField] Dictionary<string, float> lengths = new Dictionary<string, float>();
        [SerializeField] Dictionary<string, string> transitions = new Dictionary<string, string>();
        [SerializeField] string state;

        public void AddState(string name, float length)
        {
            lengths[name] = length;
            state = state ?? name;
        }

        public void AddTransition(string trigger, string toState) => transitions[trigger] = toState;

        public void Play(string stateName) => state = stateName;

        /// <summary>
        /// The layer and normalized time are ignored here; Unity starts the state at that point on
        /// that layer.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) => state = stateName;

        /// <summary>
        /// The trigger switches the state at once from whatever state is current, where Unity takes
        /// a transition only out of a state that has one for it; an unmatched trigger is dropped
        /// here, while Unity keeps it set until used.
        /// </summary>
        public void SetTrigger(string name)
        {
            if (transitions.TryGetValue(name, out string next))
            {
                state = next;
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo(state, state != null && lengths.TryGetValue(state, out float length) ? length : 0);
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        public readonly float length;

        internal AnimatorStateInfo(string state, float length) { this.state = state; this.length = length; }

        public bool IsName(string name) => name == state;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log("[sound] " + clip.name);
    }
}

// Stand-in for SFPolygon, the soft-shadow caster: a behaviour that the boxes switch off. No shadows are cast.
using UnityEngine;

public class SFPolygon : MonoBehaviour { }

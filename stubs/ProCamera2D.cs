// Stand-in for the ProCamera2D camera package: its list of camera targets and the two extensions
// that the game switches, as behaviours. Nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class CameraTarget
    {
        public Transform TargetTransform;
    }

    public class ProCamera2D : MonoBehaviour
    {
        private static ProCamera2D _instance;
        public List<CameraTarget> CameraTargets = new List<CameraTarget>();

        public static ProCamera2D Instance
        {
            get
            {
                if (!_instance)
                {
                    _instance = FindObjectOfType<ProCamera2D>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The influences, duration and offset are ignored here, whereas ProCamera2D uses them in
        /// how the camera follows the target.
        /// </summary>
        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f, float duration = 0f, Vector2 targetOffset = default(Vector2))
        {
            CameraTarget target = new CameraTarget { TargetTransform = targetTransform };
            CameraTargets.Add(target);
            return target;
        }

        public CameraTarget GetCameraTarget(Transform targetTransform) => CameraTargets.Find(target => target.TargetTransform == targetTransform);

        public void RemoveAllCameraTargets(float duration = 0f) => CameraTargets.Clear();
    }

    public class ProCamera2DZoomToFitTargets : MonoBehaviour { }

    public class ProCamera2DTriggerZoom : MonoBehaviour
    {
        public float TargetZoom;
        public float ZoomSmoothness;
        public float ResetSizeSmoothness;
    }
}

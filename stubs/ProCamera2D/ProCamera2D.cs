// Stand-in for ProCamera2D and its zoom-to-fit extension (Com.LuisPedroFonseca.ProCamera2D), for running the game's scripts without Unity.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class CameraTarget
    {
        public Transform TargetTransform;
        public float TargetInfluenceH = 1f;
        public float TargetInfluenceV = 1f;
        public Vector2 TargetOffset;
    }

    public class ProCamera2D : MonoBehaviour
    {
        public List<CameraTarget> CameraTargets = new List<CameraTarget>();
        private float startSize;

        protected virtual void Awake()
        {
            var cam = GetComponent<Camera>();
            if (cam != null) startSize = cam.orthographicSize;
        }

        /// <summary>The duration is accepted; the target counts at once.</summary>
        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH, float targetInfluenceV, float duration, Vector2 targetOffset)
        {
            var target = new CameraTarget { TargetTransform = targetTransform, TargetInfluenceH = targetInfluenceH, TargetInfluenceV = targetInfluenceV, TargetOffset = targetOffset };
            CameraTargets.Add(target);
            return target;
        }

        public void RemoveAllCameraTargets()
        {
            CameraTargets.Clear();
        }

        /// <summary>
        /// Centres on the targets (each axis weighted by its influence, offsets added) and, with
        /// resetSize, gives the camera back the orthographic size it started with.
        /// </summary>
        public void Reset(bool centerOnTargets = true, bool resetSize = true)
        {
            if (centerOnTargets)
            {
                float x = 0f, y = 0f, h = 0f, v = 0f;
                foreach (var target in CameraTargets)
                {
                    var p = target.TargetTransform.position;
                    x += (p.x + target.TargetOffset.x) * target.TargetInfluenceH;
                    y += (p.y + target.TargetOffset.y) * target.TargetInfluenceV;
                    h += target.TargetInfluenceH;
                    v += target.TargetInfluenceV;
                }
                var pos = transform.position;
                MoveCameraInstantlyToPosition(new Vector2(h > 0f ? x / h : pos.x, v > 0f ? y / v : pos.y));
            }
            var cam = GetComponent<Camera>();
            if (resetSize && cam != null && startSize > 0f) cam.orthographicSize = startSize;
        }

        /// <summary>Moves this object there, keeping its z.</summary>
        public void MoveCameraInstantlyToPosition(Vector2 cameraPos)
        {
            transform.position = new Vector3(cameraPos.x, cameraPos.y, transform.position.z);
        }
    }

    public class ProCamera2DZoomToFitTargets : MonoBehaviour
    {
    }
}

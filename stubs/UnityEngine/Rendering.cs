// Stand-in for Unity's rendering components: nothing is drawn; they keep the state the game sets (cameras, canvases,
// renderers, particle systems, materials, sprites) and the camera maps world points to the viewport.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (var c in Engine.AllObjects<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>
        /// The projection here is always orthographic, even when orthographic is false, whereas
        /// Unity uses a perspective projection for such a camera.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class Material : Object
    {
        /// <summary>
        /// Empty in this stub, so the offset is dropped, unlike Unity, which sets it on the
        /// material.
        /// </summary>
        public void SetTextureOffset(string propertyName, Vector2 value)
        {
        }
    }

    public class Sprite : Object { }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingLayerID;
        public int sortingOrder;
        public Material sharedMaterial = new Material();
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        public float startWidth = 1f, widthMultiplier = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        Vector3[] positions = new Vector3[2];

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public int clearCount;

        /// <summary>
        /// Only counts calls in this stub; Unity's Clear removes the trail's points.
        /// </summary>
        public void Clear() { clearCount++; }
    }

    public enum ParticleSystemStopAction
    {
        None,
        Disable
    }

    /// <summary>Plays when its object wakes (play on awake) and on Play(); with the Disable stop action it deactivates
    /// its object when its duration has run. A Behaviour here only so that the engine wakes and ticks it.</summary>
    public class ParticleSystem : Behaviour
    {
        public float rateOverDistanceValue;
        public float duration = 5f;
        public ParticleSystemStopAction stopAction;
        float playedAt;

        void OnEnable() { Play(); }

        public void Play() { playedAt = Time.time; }

        void Update()
        {
            if (stopAction == ParticleSystemStopAction.Disable && Time.time >= playedAt + duration) gameObject.SetActive(false);
        }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve rateOverDistance
            {
                get { return new MinMaxCurve(system.rateOverDistanceValue); }
                set { system.rateOverDistanceValue = value.constant; }
            }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
        }
    }
}

// Stand-in for Unity's rendering, animation, audio, camera, physics and video components: plain
// holders of the values the scripts set. Nothing is drawn, played or simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// The material is one shared object, and sharedMaterial returns the same instance, unlike
        /// Unity, where reading material gives the renderer its own copy of the shared material.
        /// </summary>
        public Material material { get; set; } = new Material();
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get; set; } = new[] { new Material() };
        public Material[] sharedMaterials { get => materials; set => materials = value; }
        /// <summary>
        /// The bounds are taken from the transform's position and lossyScale, not from a mesh or
        /// sprite as in Unity; a renderer at (2, 0, 0) with scale (4, 1, 1) gives bounds from x 0
        /// to 4.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// isVisible here means only enabled and in an active hierarchy, while in Unity it means
        /// that some camera sees the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public bool receiveShadows { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer
    {
        public float maxParticleSize { get; set; } = 0.5f;
        public float minParticleSize { get; set; }
    }

    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3 }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
        public static AmbientMode ambientMode { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static Material skybox { get; set; }
    }

    public static class DynamicGI
    {
        public static void UpdateEnvironment() { }
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    /// <summary>The immediate-mode debug GUI: what each frame's OnGUI draws is kept as text, and a button is pressed by its label.</summary>
    public static class GUI
    {
        /// <summary>The labels and buttons drawn in the last frame.</summary>
        public static List<string> Drawn = new List<string>();
        internal static List<string> drawing = new List<string>();
        /// <summary>The label of the button that the next frame's OnGUI finds pressed.</summary>
        public static string Pressed;

        public static void Label(Rect position, string text) => drawing.Add("[gui label] " + text);
        public static void Label(Rect position, string text, GUIStyle style) => Label(position, text);

        public static bool Button(Rect position, string text)
        {
            drawing.Add("[gui button] " + text);
            if (Pressed != text) return false;
            Pressed = null;
            return true;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; } = new Mesh();
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; } = new Mesh();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> points = new List<Vector3>();
        public int positionCount { get => points.Count; set { while (points.Count < value) points.Add(Vector3.zero); if (points.Count > value) points.RemoveRange(value, points.Count - value); } }
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
        /// <summary>
        /// This call replaces all points, so positionCount becomes the array's length; Unity's
        /// SetPositions writes into the existing points and leaves positionCount unchanged.
        /// </summary>
        public void SetPositions(Vector3[] positions) { points.Clear(); points.AddRange(positions); }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; }
        public void Clear() { }
    }

    public class Cloth : Component
    {
        public bool enabled { get; set; } = true;
    }

    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1;
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        static Camera mainCamera;
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (c.CompareTag("MainCamera")) return c;
                // When no camera is tagged MainCamera, this stub falls back to the first camera it
                // finds, unlike Unity, which returns null when no enabled camera carries that tag.
                if (mainCamera != null && mainCamera.gameObject.activeInHierarchy) return mainCamera;
                foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (mainCamera == null) mainCamera = c;
                return mainCamera;
            }
        }
        /// <summary>
        /// current is always the main camera here, while in Unity it is the camera that is
        /// rendering at that moment and null outside rendering.
        /// </summary>
        public static Camera current => main;
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>();
        public float fieldOfView { get; set; } = 60;
        public float orthographicSize { get; set; } = 5;
        public bool orthographic { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public float depth { get; set; }
        public float aspect => (float)Screen.width / Screen.height;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public RenderTexture targetTexture { get; set; }
        public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;
        public void ResetProjectionMatrix() => projectionMatrix = Matrix4x4.identity;

        /// <summary>
        /// These conversions ignore fieldOfView and projection and use 100 pixels per world unit
        /// around the centre of the screen, so on an 800 by 600 screen a point one unit to the
        /// camera's right lands at x 500, y 300.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 l = transform.InverseTransformPoint(p); return new Vector3(l.x * 100 + Screen.width / 2f, l.y * 100 + Screen.height / 2f, l.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.TransformPoint(new Vector3((p.x - Screen.width / 2f) / 100, (p.y - Screen.height / 2f) / 100, p.z));
        public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        /// <summary>
        /// The ray always runs along the camera's forward axis, as an orthographic camera's would,
        /// while a perspective camera in Unity casts it from the camera through the point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.forward);
        public Ray ViewportPointToRay(Vector3 p) => ScreenPointToRay(new Vector3(p.x * Screen.width, p.y * Screen.height, 0));
        public void Render() { }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2 }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
        public Color color { get; set; } = Color.white;
        public LightType type { get; set; }
        public float range { get; set; } = 10;
    }

    public class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying => playing;
        public bool isStopped => !playing;
        public bool isPaused { get; private set; }
        public bool isEmitting => playing;
        public int particleCount => 0;
        public float time { get; set; }
        public MainModule main { get; } = new MainModule();
        public EmissionModule emission { get; } = new EmissionModule();
        public void Play() { playing = true; isPaused = false; }
        public void Play(bool withChildren) => Play();
        public void Stop() => playing = false;
        public void Stop(bool withChildren) => Stop();
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => Stop();
        /// <summary>
        /// A paused system reports isStopped as true here, because pausing clears the same flag
        /// that Stop clears, unlike Unity, where a paused system is neither playing nor stopped.
        /// </summary>
        public void Pause() { isPaused = true; playing = false; }
        public void Pause(bool withChildren) => Pause();
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }

        public class MainModule
        {
            public float duration { get; set; } = 1f;
            public bool loop { get; set; }
            public MinMaxGradient startColor { get; set; }
            public MinMaxCurve startSize { get; set; }
            public MinMaxCurve startLifetime { get; set; }
            public MinMaxCurve startSpeed { get; set; }
            public float simulationSpeed { get; set; } = 1f;
            public bool playOnAwake { get; set; }
            public MinMaxCurve gravityModifier { get; set; }
        }

        public class EmissionModule
        {
            public bool enabled { get; set; } = true;
            public MinMaxCurve rateOverTime { get; set; }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public bool isPlaying => playing;
        /// <summary>
        /// Once started, isPlaying stays true until Stop or Pause, because no clip time passes; in
        /// Unity it turns false when a clip that does not loop ends. PlayDelayed starts at once,
        /// and PlayOneShot neither plays nor changes isPlaying.
        /// </summary>
        public void Play() { playing = clip != null; time = 0; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public void UnPause() => playing = clip != null;
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float time;
        internal string stateName;
        public float normalizedTime => time;
        public float length => 1f;
        public int shortNameHash => hash;
        public int fullPathHash => hash;
        public bool loop => false;
        public bool IsName(string name) => stateName == name;
        public bool IsTag(string tag) => false;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    /// <summary>Holds parameters and the state last played; a played state reaches its end after one second of game time.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state = "";
        float stateStart;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized => true;
        public int layerCount => 1;

        public void Play(string stateName) => Play(stateName, 0, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; stateStart = Time.time - normalizedTime; }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { state = stateNameHash.ToString(); stateStart = Time.time - normalizedTime; }
        public void CrossFade(string stateName, float duration) => Play(stateName);
        public void CrossFade(string stateName, float duration, int layer) => Play(stateName);
        public void CrossFadeInFixedTime(string stateName, float duration) => Play(stateName);
        /// <summary>
        /// SetTrigger also plays a state named after the trigger in this stub, unlike Unity, where
        /// a trigger only sets a parameter and the controller's transitions choose the next state.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; Play(name); }
        public void SetTrigger(int id) => SetTrigger(id.ToString());
        public void ResetTrigger(string name) => parameters.Remove(name);
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetBool(int id, bool value) => parameters[id.ToString()] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetLayerWeight(int layer, float weight) { }
        public void Rebind() { state = ""; }
        public void StopPlayback() { }
        public void StartPlayback() { }
        public void Update(float deltaTime) { }
        /// <summary>
        /// The hash comes from string.GetHashCode, which in .NET can differ from one run to the
        /// next, unlike Unity's fixed hash; Play with a hash stores the number as the state name,
        /// so IsName then matches only that number written as text.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();

        /// <summary>
        /// normalizedTime is seconds since Play multiplied by speed, measured against a length
        /// fixed at 1, so at speed 2 a state counts as finished after half a second; Unity divides
        /// by the length of the state's clip.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) =>
            new AnimatorStateInfo { hash = StringToHash(state), stateName = state, time = (Time.time - stateStart) * speed };

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => default;

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layer) => new[] { new AnimatorClipInfo { clip = new AnimationClip { name = state }, weight = 1 } };

        public bool IsInTransition(int layer) => false;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public class Animation : Behaviour, System.Collections.IEnumerable
    {
        bool playing;
        public AnimationClip clip { get; set; }
        public bool isPlaying => playing;
        public bool playAutomatically { get; set; } = true;
        public bool Play() { playing = true; return true; }
        public bool Play(string animation) { playing = true; return true; }
        public void Stop() => playing = false;
        public void Stop(string name) => playing = false;
        public bool IsPlaying(string name) => playing;
        public void CrossFade(string animation) => playing = true;
        public System.Collections.IEnumerator GetEnumerator() { yield break; }
    }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Vector3 normal { get; set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector2 point { get; set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public class CapsuleCollider : Collider { }

    public class MeshCollider : Collider { }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D { }

    public class Collision
    {
        public Collider collider { get; set; }
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1;
        /// <summary>
        /// Forces are ignored and gravity is never applied, because this stub simulates no motion;
        /// only MovePosition and MoveRotation move the body, and they set the transform at once.
        /// </summary>
        public void AddForce(Vector3 force) { }
        public void AddForce(Vector3 force, ForceMode mode) { }
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, -1);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, -1);

        /// <summary>The nearest enabled collider of an active object on a layer of the mask that the ray meets (each collider as its box).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float nearest = maxDistance;
            foreach (Collider c in Engine.AllObjects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled))
            {
                (Vector3 centre, Vector3 half) = Box(c);
                if (Entry(ray, centre - half, centre + half, out float distance) && distance <= nearest)
                {
                    nearest = distance;
                    hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(distance), distance = distance };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>Where the ray enters the box (slab test), if it does ahead of its origin.</summary>
        static bool Entry(Ray ray, Vector3 min, Vector3 max, out float distance)
        {
            // With near starting at 0, a ray whose origin lies inside a box hits that box at
            // distance 0, while Unity's Raycast does not report colliders that contain the ray's
            // origin.
            float near = 0, far = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float origin = ray.origin[axis], direction = ray.direction[axis];
                if (Math.Abs(direction) < 1e-6f)
                {
                    if (origin < min[axis] || origin > max[axis]) { distance = 0; return false; }
                    continue;
                }
                float t1 = (min[axis] - origin) / direction, t2 = (max[axis] - origin) / direction;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }
        /// <summary>
        /// These overloads, RaycastAll and OverlapSphere always report nothing in this stub, unlike
        /// Unity, which tests them against the scene's colliders.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => false;
        public static RaycastHit[] RaycastAll(Ray ray) => new RaycastHit[0];
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => new RaycastHit[0];
        public static Collider[] OverlapSphere(Vector3 position, float radius) => new Collider[0];

        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// The trigger contacts of one fixed step: a trigger collider and a collider with a Rigidbody
        /// (on it or above it), both on active objects, that start or stop overlapping at their
        /// transforms' positions with their sizes get OnTriggerEnter or OnTriggerExit on both sides.
        /// </summary>
        internal static void Step(IEnumerable<GameObject> objects)
        {
            List<Collider> live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();
            Rigidbody[] bodies = live.Select(c => c.GetComponentInParent<Rigidbody>()).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if ((a.isTrigger || b.isTrigger) && (bodies[i] != null || bodies[j] != null) && bodies[i] != bodies[j] && Overlap(a, b)) now.Add((a, b));
                }
            HashSet<Collider> alive = new HashSet<Collider>(live);
            HashSet<(Collider, Collider)> before = touching;
            touching = now;
            foreach ((Collider a, Collider b) in now) if (!before.Contains((a, b))) Contact("OnTriggerEnter", a, b);
            foreach ((Collider a, Collider b) in before)
                if (!now.Contains((a, b)) && alive.Contains(a) && alive.Contains(b)) Contact("OnTriggerExit", a, b);
        }

        static void Contact(string message, Collider a, Collider b)
        {
            a.gameObject.SendMessage(message, b);
            b.gameObject.SendMessage(message, a);
        }

        static bool Overlap(Collider a, Collider b)
        {
            (Vector3 centreA, Vector3 halfA) = Box(a);
            (Vector3 centreB, Vector3 halfB) = Box(b);
            return Math.Abs(centreA.x - centreB.x) < halfA.x + halfB.x && Math.Abs(centreA.y - centreB.y) < halfA.y + halfB.y
                && Math.Abs(centreA.z - centreB.z) < halfA.z + halfB.z;
        }

        /// <summary>The collider's world centre and half extents (a sphere as its enclosing box).</summary>
        static (Vector3, Vector3) Box(Collider c)
        {
            Vector3 scale = c.transform.lossyScale, size = c is BoxCollider box ? box.size : c is SphereCollider sphere ? Vector3.one * sphere.radius * 2 : Vector3.one;
            Vector3 half = Vector3.Scale(size, scale) * 0.5f;
            return (c.transform.TransformPoint(c is BoxCollider b ? b.center : Vector3.zero), new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z)));
        }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => default;
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => default;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        /// <summary>
        /// GetMask and NameToLayer always give 0 here, unlike Unity, which looks up the named
        /// layers; a mask of 0 makes the layer-filtered Raycast above find nothing.
        /// </summary>
        public static int GetMask(params string[] layerNames) => 0;
        public static int NameToLayer(string layerName) => 0;
        public static string LayerToName(int layer) => "Default";
    }

    public class WebCamTexture : Texture
    {
        bool playing;
        public WebCamTexture() { width = 640; height = 480; }
        public WebCamTexture(string deviceName) : this() { this.deviceName = deviceName; }
        public WebCamTexture(int requestedWidth, int requestedHeight) : this() { width = requestedWidth; height = requestedHeight; }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) : this(requestedWidth, requestedHeight) { this.deviceName = deviceName; }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) : this(deviceName, requestedWidth, requestedHeight) { }
        public string deviceName { get; set; } = "";
        public bool isPlaying => playing;
        public bool didUpdateThisFrame => playing;
        public int videoRotationAngle => 0;
        public bool videoVerticallyMirrored => false;
        public float requestedFPS { get; set; }
        public int requestedWidth { get; set; }
        public int requestedHeight { get; set; }

        /// <summary>What the camera stand-in sees: the picture file that the setting GAME_CAMERA_PICTURE names, else blank frames.</summary>
        Texture2D picture;

        /// <summary>
        /// The stub always lists one rear camera named Camera, unlike Unity, which lists the
        /// device's real cameras.
        /// </summary>
        public static WebCamDevice[] devices => new[] { new WebCamDevice("Camera", false) };

        public void Play()
        {
            playing = true;
            string file = Environment.GetEnvironmentVariable("GAME_CAMERA_PICTURE");
            if (picture != null || string.IsNullOrEmpty(file) || !System.IO.File.Exists(file)) return;
            picture = new Texture2D(2, 2);
            picture.LoadImage(System.IO.File.ReadAllBytes(file));
            width = picture.width;
            height = picture.height;
        }

        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public Color32[] GetPixels32() => picture != null ? picture.GetPixels32() : new Color32[width * height];
        public Color[] GetPixels() => Array.ConvertAll(GetPixels32(), c => (Color)c);
    }

    public struct WebCamDevice
    {
        public WebCamDevice(string name, bool front) { this.name = name; isFrontFacing = front; }
        public string name { get; }
        public bool isFrontFacing { get; }
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
    }
}

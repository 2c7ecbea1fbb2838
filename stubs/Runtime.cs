// Stand-in for the rest of Unity that src/ calls (time, input, sound, animation, cameras, the
// agent, scenes, UI text), written for running src/ without the engine. It is not Unity: see
// ../shared/unity-stand-in.md.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        const float frameLength = 1 / 60f;
        static double now, sinceLoad;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get; private set; }
        public static float time { get { return (float)now; } }
        public static float timeSinceLevelLoad { get { return (float)sinceLoad; } internal set { sinceLoad = value; } }

        /// <summary>
        /// Every frame lasts a fixed 1/60 second scaled by timeScale, unlike Unity, which measures
        /// each frame's real length.
        /// </summary>
        internal static void Advance()
        {
            deltaTime = frameLength * timeScale;
            now += deltaTime;
            sinceLoad += deltaTime;
        }
    }

    public enum KeyCode { Space, Escape, LeftControl, RightControl, Z, Mouse0, Mouse1 }
    public enum CursorLockMode { None, Locked }
    public enum AudioRolloffMode { Linear }

    // The host sets each frame's axes and held keys; a key is down on the frame it is first held.
    public static class Input
    {
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) {
                held.Add(key);
            }
            else {
                // Released between frames: the next press goes down again.
                held.Remove(key);
                heldBefore.Remove(key);
            }
        }

        public static void ResetInputAxes()
        {
            axes.Clear();
            held.Clear();
            heldBefore.Clear();
        }

        internal static void EndFrame() { heldBefore = new HashSet<KeyCode>(held); }

        public static float GetAxis(string axisName) { return axes.GetValueOrDefault(axisName); }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !heldBefore.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        /// <summary>
        /// Only "Jump", bound to Space, is known here and any other name gives false, whereas Unity
        /// reads the buttons set up in its Input Manager.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return buttonName == "Jump" && GetKeyDown(KeyCode.Space); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// Draws nothing, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        public static event Action quitting;
        public static void Quit() { quitting?.Invoke(); }

        // Runs one frame of the loaded scene; the host calls it in place of the engine's loop.
        public static void Step() { Engine.Frame(); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Gives the first Camera found whatever its tag, unlike Unity, which looks for an enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        /// <summary>
        /// Only writes a log line and sets no trigger, unlike Unity's Animator.
        /// </summary>
        public void SetTrigger(string name) { Debug.Log($"{this.name} animation: {name}"); }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, spatialBlend, maxDistance = 500, minDistance = 1;
        public bool loop;
        public AudioRolloffMode rolloffMode;

        /// <summary>
        /// Plays nothing and only logs the object and clip names, unlike Unity.
        /// </summary>
        public void Play() { Debug.Log($"{name} sound: {clip?.name}"); }
    }

    public class AnimationCurve
    {
    }

    public class HideInInspector : Attribute { }
    public class SelectionBaseAttribute : Attribute { }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }
}

namespace UnityEngine.AI
{
    // Walks straight to its destination; there is no navigation mesh.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 velocity { get; private set; }
        Vector3? destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        void Update()
        {
            if (destination == null) return;
            var to = destination.Value - transform.position;
            bool arrives = to.magnitude <= speed * Time.deltaTime;
            velocity = arrives ? Vector3.zero : to.normalized * speed;
            transform.position = arrives ? destination.Value : transform.position + velocity * Time.deltaTime;
            if (new Vector3(to.x, 0, to.z).sqrMagnitude > 0) transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0, to.z), Vector3.up);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        internal static List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static int active = -1, pending = -1;

        // The host registers the scenes in build order; the same name again replaces its builder.
        public static void AddScene(string name, Action build)
        {
            int i = scenes.FindIndex(s => s.name == name);
            if (i < 0) scenes.Add((name, build));
            else scenes[i] = (name, build);
        }

        public static int sceneCountInBuildSettings { get { return scenes.Count; } }
        public static Scene GetActiveScene() { return new Scene { buildIndex = active, name = scenes[active].name }; }
        public static void LoadScene(int sceneBuildIndex) { pending = sceneBuildIndex; }
        public static void LoadScene(string sceneName) { pending = scenes.FindIndex(s => s.name == sceneName); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}

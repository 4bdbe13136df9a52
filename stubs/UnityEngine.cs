// Stand-in for the Unity engine: only the members that src/ and example/Host.cs call. Nothing is
// rendered or heard; example/Host.cs builds the scenes, runs the frames and moves Time on.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o)
        {
            return o != null && !(o is Component c ? c.gameObject : o).destroyed;
        }

        public static void Destroy(Object obj)
        {
            // Destroys at once and handles only GameObjects, and the object's children stay live.
            // Unity also destroys components, waits until the end of the frame, and destroys the
            // children too.
            GameObject gameObject = (GameObject)obj;
            gameObject.destroyed = true;
            GameObject.live.Remove(gameObject);
            gameObject.transform.SetParent(null);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }

        public static GameObject Instantiate(GameObject original)
        {
            // Copies only name, tag, position and scale, not the components or children that
            // Unity's clone copies.
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.tag = original.tag;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            return copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject gameObject in GameObject.live.ToArray())
            {
                found.AddRange(gameObject.components.FindAll(c => c is T).ConvertAll(c => (T)(Object)c));
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        static List<(MonoBehaviour owner, IEnumerator routine, float until)> routines = new();

        public void StartCoroutine(IEnumerator routine)
        {
            Continue(this, routine);
        }

        static void Continue(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                WaitForSeconds wait = routine.Current as WaitForSeconds;
                routines.Add((owner, routine, Time.time + (wait == null ? 0 : wait.seconds)));
            }
        }

        // The host calls this after each frame's Updates: a routine whose wait is over goes on to
        // its next yield, and one whose object is destroyed is dropped. Times are compared to a
        // millisecond, as frames of 1/60 s added up in floats drift by less than that.
        internal static void RunCoroutines()
        {
            foreach (var entry in routines.ToArray())
            {
                if (!entry.owner || Time.time + 0.001f >= entry.until)
                {
                    routines.Remove(entry);
                    if (entry.owner)
                    {
                        Continue(entry.owner, entry.routine);
                    }
                }
            }
        }

        public static void print(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> live = new();
        internal List<Component> components = new();
        internal bool kept;
        public string tag = "Untagged";
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            live.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value)
        {
            // Only records the flag: the host still sends Updates to its behaviours, and Find and
            // FindObjectsOfType still return it, whereas Unity skips inactive objects in all
            // three.
            activeSelf = value;
        }

        public static GameObject Find(string name)
        {
            return live.Find(g => g.name == name);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake is not called here, unlike Unity, which calls it as the component is added;
            // the host sends Awake only on a scene load.
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)components.Find(c => c is T);
        }
    }

    public class Transform : Component, IEnumerable
    {
        /// <summary>
        /// A field, so x and y can be assigned on their own, which Unity's localPosition property
        /// does not allow.
        /// </summary>
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        Transform parent;
        List<Transform> children = new();

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public int GetSiblingIndex()
        {
            return parent.children.IndexOf(this);
        }

        public void SetParent(Transform newParent)
        {
            // Keeps localPosition unchanged, whereas Unity's SetParent keeps the world position by
            // default and changes localPosition.
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }

        // A copy, so a child may be destroyed while its parent is walked.
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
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
    }

    public static class Mathf
    {
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float Clamp(float value, float min, float max)
        {
            return Math.Clamp(value, min, max);
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Time
    {
        public static float time;
        public static float timeScale = 1;
    }

    public static class Input
    {
        internal static bool mouseUp;

        public static bool GetMouseButtonUp(int button)
        {
            // The button number is ignored, whereas Unity reports each mouse button separately.
            return mouseUp;
        }
    }

    public static class Application
    {
        public static int targetFrameRate;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live in memory only and are lost on exit, whereas Unity saves them.
        /// </summary>
        static Dictionary<string, int> values = new();

        public static int GetInt(string key, int defaultValue)
        {
            return values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    // A device: it hears the samples the host puts in, 44100 a second of Time.time from Start on,
    // each recording starting again at the first sample.
    public static class Microphone
    {
        internal static float[] samples = new float[0];
        internal static AudioClip recording;
        static float startTime;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            startTime = Time.time;
            recording = new AudioClip { name = "Microphone" };
            return recording;
        }

        public static int GetPosition(string deviceName)
        {
            return Math.Max(1, (int)((Time.time - startTime) * 44100));
        }

        public static bool IsRecording(string deviceName)
        {
            return recording != null;
        }
    }

    // Playing prints the clip's name, as nothing is heard here.
    public class AudioSource : Component
    {
        public AudioClip clip;
        bool playing;

        public void Play()
        {
            playing = true;
            Console.WriteLine("sound: " + clip.name);
        }

        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("sound: " + clip.name);
        }

        // The last samples the microphone heard, when it is this source's playing clip.
        public void GetOutputData(float[] samples, int channel)
        {
            int end = Microphone.GetPosition(null);
            for (int i = 0; i < samples.Length; i++)
            {
                int heard = end - samples.Length + i;
                bool audible = playing && clip == Microphone.recording && heard >= 0 && heard < Microphone.samples.Length;
                samples[i] = audible ? Microphone.samples[heard] : 0;
            }
        }
    }

    public static class Social
    {
        public static ISocialPlatform Active;

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Slider : Component
    {
        public float value;
    }
}

namespace UnityEngine.SceneManagement
{
    // The host loads the requested scene at the end of the frame.
    public static class SceneManager
    {
        internal static string requested;

        public static void LoadScene(string sceneName)
        {
            requested = sceneName;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportScore(long score, string board, Action<bool> callback);

        void ShowLeaderboardUI();
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // Only imported by the scripts.
    public class GameCenterPlatform
    {
    }
}

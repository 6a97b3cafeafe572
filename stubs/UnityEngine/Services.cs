// Stand-in for the Unity engine: time, input, saved prefs, the device and the hosting page, the web,
// and the plain components whose values nothing draws, plays or animates here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at one sixtieth of a second in this stub, unlike Unity, where it is the measured
        /// time of the last frame; smoothDeltaTime is fixed the same way.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static float smoothDeltaTime => 1f / 60;
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Array.IndexOf(Engine.keys, key) >= 0;
        /// <summary>
        /// Only the left button can be pressed in this stub; Unity also reports the right and
        /// middle buttons as 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && GetKeyDown(KeyCode.Mouse0);
    }

    /// <summary>
    /// Kept in memory for the process.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) ? (int)v : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) ? (string)v : defaultValue;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static void DeleteKey(string key) => prefs.Remove(key);
        public static void DeleteAll() => prefs.Clear();
    }

    /// <summary>
    /// What the game asks of the device or of the hosting page is printed.
    /// </summary>
    public static class Application
    {
        public static string bundleIdentifier = "";

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        public static void ExternalCall(string functionName, params object[] args) =>
            Console.WriteLine($"ExternalCall: {functionName}({string.Join(", ", args)})");
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    /// <summary>
    /// A real HTTP POST of the form, done before the coroutine that yields it resumes.
    /// </summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });
        public readonly string text;
        public readonly string error;

        public WWW(string url, WWWForm form)
        {
            try
            {
                using HttpResponseMessage response = client.Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) });
                text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                if (!response.IsSuccessStatusCode) error = $"{(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>Length in seconds of the current state's clip, as the scene sets it.</summary>
        public float stateLength = 1;
        public string state;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        /// <summary>
        /// The layer and normalized time are ignored in this stub, while Unity starts the state on
        /// that layer at that point of its clip.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) => state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = stateLength };
    }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors[name];
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public Material material;
    }

    public class ParticleSystem : Component
    {
        public Color startColor;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        // Nothing is heard here.
        public void Play() { }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    /// <summary>
    /// Nothing is drawn: the matrix, the colour and the last cube drawn are kept.
    /// </summary>
    public static class Gizmos
    {
        public static Matrix4x4 matrix;
        public static Color color;
        public static Vector3 cubeCenter, cubeSize;

        public static void DrawCube(Vector3 center, Vector3 size)
        {
            cubeCenter = center;
            cubeSize = size;
        }
    }
}

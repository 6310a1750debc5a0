// Stand-in for Unity's input, preferences, camera, screen, application, console, audio, animation,
// particles, sprites, text meshes and JsonUtility. Sounds, URLs and ads print a console line.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode { Mouse0 = 323 }

    public static class Input
    {
        static bool down, up;
        static readonly HashSet<string> keys = new HashSet<string>();
        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }

        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        /// <summary>
        /// Only Mouse0 is known here; every other key gives false, unlike Unity, which tracks all
        /// keys.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Mouse0 && down;
        public static bool GetKeyUp(KeyCode key) => key == KeyCode.Mouse0 && up;
        public static bool GetKey(string name) => keys.Contains(name);

        /// <summary>For the host: a press (true) or release (false) of the mouse, seen for one frame.</summary>
        public static void Mouse(bool pressed)
        {
            if (pressed) down = true; else up = true;
        }

        /// <summary>For the host: holds or lets go of a key by name.</summary>
        public static void Hold(string key, bool held)
        {
            if (held) keys.Add(key); else keys.Remove(key);
        }

        internal static void EndFrame() => down = up = false;

        internal static void Clear()
        {
            EndFrame();
            keys.Clear();
            mousePosition = acceleration = Vector3.zero;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory here and are lost when the process ends, while Unity stores
        /// them persistently.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key) => values.TryGetValue(key, out object v) && v is int i ? i : 0;
        public static string GetString(string key) => values.TryGetValue(key, out object v) && v is string s ? s : "";
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Color backgroundColor;

        public static Camera main
        {
            get
            {
                foreach (GameObject o in Engine.objects)
                    if (o.tag == "MainCamera" && o.activeInHierarchy && o.GetComponent<Camera>() is Camera c) return c;
                return null;
            }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is always 1080 by 1920 here, unlike Unity, which reports the device's real
        /// resolution.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout;
    }

    public enum RuntimePlatform { Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>
        /// Version and platform are fixed values here, not the built player's settings.
        /// </summary>
        public static string version => "1.0";
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate;
        public static void OpenURL(string url) => Engine.Print("[url] " + url);
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; } =
            Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print(message?.ToString());
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, even for a clip that would have ended, and no sound is
        /// played.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volume) => Engine.Print("[sound] " + clip?.name);
    }

    public class Animator : Behaviour
    {
        /// <summary>The name of the state last played.</summary>
        public string state { get; private set; }
        public void Play(string stateName, int layer = -1, float normalizedTime = 0) => state = stateName;
    }

    public class ParticleSystem : Component
    {
        public int plays { get; private set; }
        public void Play() => plays++;
    }

    public class Texture2D : Object
    {
        public int width, height;
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// The rect and pivot are ignored.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class GUIText : Behaviour
    {
        public string text;
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
    }

    public static class Canvas
    {
        public static void ForceUpdateCanvases() { }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}

// Stand-in for Unity's application, logging, screen, camera, input and plain asset types, and the EventSystems
// types (UIBehaviour, EventSystem, BaseInputModule) (stubs/Unity).
// Folders and the screen are settings the host sets; there is no window or device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>The folder of the program's data; Resources/ lies under it.</summary>
        public static string dataPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');

        public static string persistentDataPath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Program");

        public static string streamingAssetsPath { get; set; } = dataPath + "/StreamingAssets";

        public static bool isPlaying => true;

        /// <summary>Ends the host's frame loop after the current frame.</summary>
        public static void Quit() => Host.quitRequested = true;

        internal static void Log(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);

        public static void LogWarning(object message) => Write(message, LogType.Warning);

        public static void LogError(object message) => Write(message, LogType.Error);

        public static void LogException(Exception exception) => Write(exception, LogType.Exception);

        private static void Write(object message, LogType type)
        {
            var text = message?.ToString() ?? "Null";
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(type == LogType.Log ? text : $"{type}: {text}");
            Application.Log(text, type);
        }
    }

    public static class Resources
    {
        /// <summary>Loads a file of Resources/ under the data path; its extension is left out of the path.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder))
            {
                return null;
            }
            var file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
            if (file == null || !typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            return (T)(Object)new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text))
        {
        }

        public TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] bytes => _bytes;

        /// <summary>Binary content (any NUL byte) reads as empty text, the mark of a binary asset.</summary>
        public string text => Array.IndexOf(_bytes, (byte)0) < 0 ? Encoding.UTF8.GetString(_bytes) : "";

        public override string ToString() => text;
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static bool fullScreen { get; set; }

        /// <summary>The display's own resolution, a setting of the host; a full-screen window leaves it as it is.</summary>
        public static Resolution currentResolution { get; set; } = new Resolution { width = 1080, height = 1920, refreshRate = 60 };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Input
    {
        public static bool simulateMouseWithTouches { get; set; } = true;
    }

    public static class SortingLayer
    {
        /// <summary>The project's sorting layers, in order; a setting.</summary>
        public static List<string> layers = new List<string> { "Default", "UI" };

        public static int NameToID(string name) => layers.IndexOf(name) < 0 ? 0 : layers.IndexOf(name);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Host.Components.OfType<Camera>().FirstOrDefault(c => c.isOn && c.tag == "MainCamera");

        public float aspect => Screen.width / (float)Screen.height;

        /// <summary>Orthographic projection: the screen's centre is the camera's position.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var p = transform.position;
            var halfHeight = orthographicSize;
            var halfWidth = halfHeight * aspect;
            return new Vector3(p.x + (position.x / Screen.width * 2 - 1) * halfWidth,
                p.y + (position.y / Screen.height * 2 - 1) * halfHeight, p.z + position.z);
        }
    }

    public class Shader : Object
    {
        /// <summary>Shaders built into the player; a setting.</summary>
        public static List<Shader> builtin = new List<Shader>();

        public static Shader Find(string name) => builtin.FirstOrDefault(s => s.name == name);
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        protected Color32[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        /// <summary>Rows from the bottom, as Unity lays them.</summary>
        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != pixels.Length)
            {
                throw new ArgumentException("Array size must match the texture's width * height");
            }
            colors.CopyTo(pixels, 0);
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;

        public Color GetPixel(int x, int y) => pixels[y * width + x];

        public void Apply()
        {
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }

        public int pixelDragThreshold = 10;

        protected void OnEnable() => current = this;
    }

    public abstract class BaseInputModule : UIBehaviour
    {
    }
}

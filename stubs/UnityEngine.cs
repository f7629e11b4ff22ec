// Stand-in for the Unity engine, a host these machines lack: only the members that src/ and the
// example call. MonoBehaviour.StepFrame runs a frame's Start calls, coroutines and WWW run at once.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Only a GameObject can be cloned here; Unity also takes a component and returns the
        /// copy's component.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            var copy = ((GameObject)original).copy(null);
            copy.name += "(Clone)";
            return copy;
        }

        // Sees only the objects active in the hierarchy, so not the prefabs under an inactive holder.
        public static T FindObjectOfType<T>() where T : Object
        {
            return GameObject.sObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        // Destroys a GameObject with its children, calling OnDestroy on their behaviours.
        public static void Destroy(Object obj)
        {
            // The object goes at once, where Unity waits for the end of the frame; a component
            // cannot be passed here, though Unity destroys it alone.
            var go = (GameObject)obj;
            if (!GameObject.sObjects.Remove(go))
            {
                return;
            }
            foreach (var child in go.transform.children.ToArray())
            {
                Destroy(child.gameObject);
            }
            foreach (var behaviour in go.mComponents.OfType<MonoBehaviour>())
            {
                behaviour.call("OnDestroy");
            }
        }

        internal Object copyObject() => (Object)MemberwiseClone();

        // False for null and for what was destroyed, as in the engine.
        public static implicit operator bool(Object obj) => obj != null && GameObject.sObjects.Contains(obj as GameObject ?? ((Component)obj).gameObject);
    }

    public class GameObject : Object
    {
        internal static List<GameObject> sObjects = new List<GameObject>();
        internal List<Component> mComponents = new List<Component>();
        private bool mActive = true;
        public string name;

        /// <summary>
        /// Behaviours are made without Awake, which Unity calls as each is added to an active
        /// object.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sObjects.Add(this);
            AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (var type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public Transform transform => (Transform)mComponents[0];

        public bool activeSelf => mActive;

        public bool activeInHierarchy => mActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject Find(string name) => sObjects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            mComponents.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>() => mComponents.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        // The object's own components first, then each child's in order.
        public T[] GetComponentsInChildren<T>() => mComponents.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        /// <summary>
        /// Only the flag changes: Unity would also call OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) => mActive = value;

        internal GameObject copy(Transform parent)
        {
            var copy = (GameObject)copyObject();
            sObjects.Add(copy);
            copy.mComponents = mComponents.Select(c => (Component)c.copyObject()).ToList();
            foreach (var component in copy.mComponents)
            {
                component.gameObject = copy;
            }
            copy.transform.children = new List<Transform>();
            copy.transform.parent = parent;
            foreach (var child in transform.children)
            {
                child.gameObject.copy(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform mParent;
        public Vector3 localScale = new Vector3(1, 1);

        public Transform parent
        {
            get { return mParent; }
            set
            {
                mParent?.children.Remove(this);
                mParent = value;
                value?.children.Add(this);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }

    public class MonoBehaviour : Component
    {
        private bool mStarted;

        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
            }
        }

        internal void call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);

        // Steps a frame: Start once for each active behaviour, those that a Start creates included.
        public static void StepFrame()
        {
            MonoBehaviour next;
            while ((next = GameObject.sObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.mComponents.OfType<MonoBehaviour>()).FirstOrDefault(b => !b.mStarted)) != null)
            {
                next.mStarted = true;
                next.call("Start");
            }
        }
    }

    public class Canvas : Component
    {
        public RenderMode renderMode;
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float this[int index] => index == 0 ? x : y;
    }

    public struct Vector3
    {
        public static readonly Vector3 zero = new Vector3(0, 0);
        public float x, y;

        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Rect
    {
        /// <summary>
        /// The arguments are dropped, where Unity's Rect keeps its position and size.
        /// </summary>
        public Rect(float x, float y, float width, float height)
        {
        }
    }

    public class Sprite
    {
        public Texture2D texture;

        /// <summary>
        /// rect and pivot are ignored and the sprite keeps only the texture; Unity cuts the sprite
        /// to rect around pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture };
        }
    }

    public class Texture2D
    {
        private readonly byte[] mPng;

        internal Texture2D(byte[] png) => mPng = png;

        // A PNG holds its width and height big-endian at bytes 16 and 20, in the IHDR chunk.
        public int width => BinaryPrimitives.ReadInt32BigEndian(mPng.AsSpan(16));

        public int height => BinaryPrimitives.ReadInt32BigEndian(mPng.AsSpan(20));

        public byte[] EncodeToPNG() => mPng;
    }

    // Fetches http(s) and file:// URLs at once; a failure sets error and leaves no text or texture.
    public class WWW
    {
        private static readonly HttpClient sClient = new HttpClient();
        private byte[] mBytes;
        public string error;

        public WWW(string url)
        {
            try
            {
                mBytes = url.StartsWith("file://") ? File.ReadAllBytes(url.Substring(7)) : sClient.GetByteArrayAsync(url).Result;
            }
            catch (Exception ex)
            {
                error = ex.GetBaseException().Message;
            }
        }

        public bool isDone => true;

        public string text => mBytes == null ? string.Empty : Encoding.UTF8.GetString(mBytes);

        public Texture2D texture => mBytes == null ? null : new Texture2D(mBytes);
    }

    public class WaitForEndOfFrame
    {
    }

    // Keeps its values in PlayerPrefs.json under persistentDataPath, so they outlive a run.
    public static class PlayerPrefs
    {
        private static string path => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, string> load() => File.Exists(path) ? LitJson.JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();

        private static void set(string key, string value)
        {
            var prefs = load();
            prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(path, LitJson.JsonMapper.ToJson(prefs));
        }

        public static string GetString(string key) => load().TryGetValue(key, out var value) ? value : string.Empty;

        public static void SetString(string key, string value) => set(key, value);

        public static int GetInt(string key) => int.TryParse(GetString(key), out var value) ? value : 0;

        public static void SetInt(string key, int value) => set(key, value.ToString());
    }

    public static class Application
    {
        // The folder that the app may write: data/ under the folder a run starts in, unless set.
        public static string persistentDataPath = Path.GetFullPath("data");

        /// <summary>
        /// Only prints the URL, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception.Message);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Button : Component
    {
        public ButtonClickedEvent onClick;

        // A struct, so that a copied button keeps its own listeners.
        public struct ButtonClickedEvent
        {
            private Action mCalls;

            public void AddListener(Action call) => mCalls += call;

            public void Invoke() => mCalls?.Invoke();
        }
    }

    public class CanvasScaler : Component
    {
        public ScaleMode uiScaleMode;

        public enum ScaleMode
        {
            ScaleWithScreenSize
        }
    }

    public class GraphicRaycaster : Component
    {
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Component
    {
    }

    public class StandaloneInputModule : Component
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Leaves the scene empty: every object is destroyed.
        public static void LoadScene(string sceneName)
        {
            // sceneName is not used and the objects go at once; Unity loads that scene's own
            // objects in the next frame.
            foreach (var go in GameObject.sObjects.ToArray())
            {
                Object.Destroy(go);
            }
        }
    }
}

namespace UnityEngine.iOS
{
    public static class Device
    {
        /// <summary>
        /// Only logs, where Unity asks iOS for its review prompt.
        /// </summary>
        public static void RequestStoreReview() => Debug.Log("RequestStoreReview: the platform's review prompt was asked for");
    }
}

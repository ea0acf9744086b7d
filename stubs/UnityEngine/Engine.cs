// A stand-in for the Unity engine: objects, components, the frame loop and scene loading, only as
// far as the game's scripts and the console example use them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Copies a GameObject with its children and components. Fields that point inside the
        // original point at the copy's own parts; references to outside things stay.
        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<object, object>();
            GameObject copy = Clone(original, map);
            foreach (var (from, to) in map)
            {
                if (from is not Component || from is Transform)
                {
                    continue;
                }
                for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(from);
                        if (v == null || v is Object || v is string || v.GetType().IsValueType)
                        {
                            f.SetValue(to, v != null && map.TryGetValue(v, out object own) ? own : v);
                        }
                    }
                }
            }
            return copy;
        }

        static GameObject Clone(GameObject original, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            copy.transform.position = original.transform.position;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Skip(1))
            {
                map[c] = copy.Add((Component)Activator.CreateInstance(c.GetType()));
            }
            foreach (Transform child in original.transform.children)
            {
                Clone(child.gameObject, map).transform.parent = copy.transform;
            }
            return copy;
        }

        // Removes a GameObject and its children at the end of the frame.
        public static void Destroy(Object obj)
        {
            Engine.destroying.Add((GameObject)obj);
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        bool active = true;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Add(new Transform());
            Engine.scene?.Add(this);
        }

        public bool activeSelf => active;

        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
        }

        internal Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T());
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        // An active object of the loaded scene, whose parents are all active too.
        public static GameObject Find(string name)
        {
            return Engine.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        Transform up;
        internal List<Transform> children = new List<Transform>();
        public Vector3 position;

        public Transform parent
        {
            get { return up; }
            set
            {
                up?.children.Remove(this);
                up = value;
                up?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // A direct child by name, inactive ones too.
        public Transform Find(string name)
        {
            return children.FirstOrDefault(c => c.gameObject.name == name);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        // Calls the named method once that many seconds of game time have passed.
        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Engine.clock + time));
        }

        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1;
    }

    // Not part of the engine's API: the frame call that the example and the tests drive it with.
    public static class Engine
    {
        // The loaded scene's objects; null until the first scene is loaded, so what is made
        // before that (the card prefab) stays out of every scene.
        internal static List<GameObject> scene;
        internal static List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static List<GameObject> destroying = new List<GameObject>();
        internal static float clock;

        // Runs one frame that took the given real seconds.
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            clock += Time.deltaTime;
            List<MonoBehaviour> live = scene?.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList() ?? [];
            foreach (MonoBehaviour b in live.Where(b => !b.awoken))
            {
                b.awoken = true;
                b.Call("Awake");
            }
            foreach (MonoBehaviour b in live.Where(b => !b.started))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (MonoBehaviour b in live)
            {
                b.Call("Update");
            }
            foreach (var i in invokes.Where(i => i.due <= clock).ToList())
            {
                invokes.Remove(i);
                if (scene.Contains(i.target.gameObject))
                {
                    i.target.Call(i.method);
                }
            }
            foreach (GameObject g in destroying)
            {
                g.transform.parent = null;
                Drop(g);
            }
            destroying.Clear();
            if (SceneManager.next != null)
            {
                scene = new List<GameObject>();
                SceneManager.loaded = SceneManager.next;
                SceneManager.next = null;
                SceneManager.scenes[SceneManager.loaded]();
            }
        }

        static void Drop(GameObject g)
        {
            scene.Remove(g);
            foreach (Transform child in g.transform.children)
            {
                Drop(child.gameObject);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Each scene's content by name, built by the example: scenes are not files here.
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static string loaded;
        internal static string next;

        // Drops the loaded scene's objects and builds the named scene at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            if (!scenes.ContainsKey(sceneName))
            {
                throw new ArgumentException("no scene named " + sceneName);
            }
            next = sceneName;
        }
    }
}

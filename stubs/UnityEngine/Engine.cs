// Stand-in for the Unity engine's player loop and scene loading (UnityEngine.SceneManagement).
// Engine is the host's side of it, not a Unity type: the host registers the scenes, built in code,
// steps the frames, makes prefabs and sets serialized fields as Unity's scene loading does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float until;
            public bool endOfFrame, realtime;
        }

        internal static readonly List<GameObject> live = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string sceneName, pendingScene;
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static int frame;
        private static float fixedTime, realTime;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Destroys every object and coroutine and sets the clocks back, as a new start.</summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in live.ToArray()) Kill(gameObject);
            routines.Clear();
            pendingDestroy.Clear();
            sceneName = pendingScene = null;
            frame = 0;
            fixedTime = realTime = Time.time = 0;
            Time.timeScale = 1;
        }

        /// <summary>A prefab: kept outside the scenes, it gets no messages and is only copied.</summary>
        public static GameObject Asset(GameObject gameObject)
        {
            gameObject.asset = gameObject.kept = true;
            return gameObject;
        }

        /// <summary>Sets a field, private or serialized, as Unity's scene loading does.</summary>
        public static void Set(object target, string field, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, Members);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>One frame: a scene load asked for, Start, fixed steps with physics, Update,
        /// coroutines, then the end of the frame with its destroys.</summary>
        public static void Step(float seconds)
        {
            frame++;
            if (pendingScene != null)
            {
                sceneName = pendingScene;
                pendingScene = null;
                foreach (GameObject gameObject in live.Where(g => !g.transform.root.gameObject.kept).ToArray()) Kill(gameObject);
                scenes[sceneName]();
            }
            Time.unscaledDeltaTime = seconds;
            realTime += seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;

            StartAll();
            for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
            {
                Broadcast("FixedUpdate");
                // Bodies only move by velocity times the step. Unlike Unity's 2D physics, there is
                // no gravity, drag, rotation or collision detection.
                foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>().Where(b => b.simulated))
                    body.transform.position = body.transform.position + (Vector3)(body.velocity * Time.fixedDeltaTime);
            }
            StartAll();
            // LateUpdate, OnEnable and OnDisable are never sent, unlike Unity.
            Broadcast("Update");
            Resume(r => !r.endOfFrame && r.frame < frame && (r.realtime ? realTime : Time.time) >= r.until);
            Resume(r => r.endOfFrame);

            Object[] doomed = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object obj in doomed)
            {
                if (obj is GameObject gameObject) Kill(gameObject);
                else Drop((Component)obj);
            }
        }

        /// <summary>The enabled behaviours on active objects, as they are when the call comes.</summary>
        private static IEnumerable<MonoBehaviour> Behaviours() =>
            live.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray()
                .Where(b => b && b.enabled && b.gameObject.activeInHierarchy);

        private static void StartAll()
        {
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours()) Send(behaviour, message);
        }

        /// <summary>Calls a message method, private ones too, by reflection; an exception is logged
        /// and the frame goes on, as in Unity.</summary>
        internal static void Send(MonoBehaviour behaviour, string message, object value = null)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType) method = t.GetMethod(message, Members);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            Guard(() => method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value }));
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Debug.LogError($"{cause.GetType().Name}: {cause.Message}");
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Advance(routine);
        }

        private static void Advance(Routine routine)
        {
            bool more = false;
            Guard(() => more = routine.body.MoveNext());
            if (!more)
            {
                routines.Remove(routine);
                return;
            }
            object current = routine.body.Current;
            routine.frame = frame;
            routine.endOfFrame = current is WaitForEndOfFrame;
            routine.realtime = current is WaitForSecondsRealtime;
            // Any other yielded value, a nested routine included, waits one frame, where Unity
            // would wait for that routine to finish.
            routine.until = current is WaitForSecondsRealtime real ? realTime + real.seconds : Time.time + (current is WaitForSeconds wait ? wait.seconds : 0);
        }

        internal static void StopCoroutines(MonoBehaviour owner) => routines.RemoveAll(r => r.owner == owner);

        /// <summary>Resumes the routines that are due; those of destroyed or inactive objects stop.</summary>
        private static void Resume(Func<Routine, bool> due)
        {
            foreach (Routine routine in routines.ToArray())
            {
                if (!routine.owner || !routine.owner.gameObject.activeInHierarchy) routines.Remove(routine);
                else if (routines.Contains(routine) && due(routine)) Advance(routine);
            }
        }

        private static void Kill(GameObject gameObject)
        {
            if (gameObject.destroyed) return;
            foreach (Transform child in gameObject.transform.children.ToArray()) Kill(child.gameObject);
            foreach (Component component in gameObject.components.ToArray()) Drop(component);
            gameObject.destroyed = true;
            gameObject.transform.parent = null;
            live.Remove(gameObject);
        }

        private static void Drop(Component component)
        {
            if (component.destroyed) return;
            // OnDestroy is sent to every MonoBehaviour, including those on objects that were never
            // active, which Unity skips.
            if (component is MonoBehaviour behaviour) Send(behaviour, "OnDestroy");
            component.destroyed = true;
            component.gameObject.components.Remove(component);
        }

        /// <summary>Instantiate: copies the object with its children and components into the current
        /// scene; serialized fields are copied, references inside the copy pointing at the copies.</summary>
        internal static T Copy<T>(T original) where T : Object
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = Clone(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component from) CopyFields(from, pair.Value, map);
            foreach (MonoBehaviour behaviour in copy.GetComponentsInChildren<MonoBehaviour>()) Send(behaviour, "Awake");
            return (T)map[original];
        }

        private static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                Component copied = (Component)Activator.CreateInstance(component.GetType());
                copied.gameObject = copy;
                copy.components.Add(copied);
                map[component] = copied;
            }
            foreach (Transform child in source.transform.children) Clone(child.gameObject, map).transform.parent = copy.transform;
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Object); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(Members))
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        field.SetValue(to, Remap(field.GetValue(from), map));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj && map.TryGetValue(obj, out Object copy)) return copy;
            // Lists and plain class values are shared with the original, while Unity's Instantiate
            // gives the copy its own.
            if (!(value is Array array)) return value;
            Array copied = (Array)array.Clone();
            for (int i = 0; i < copied.Length; i++) copied.SetValue(Remap(copied.GetValue(i), map), i);
            return copied;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Loads the scene that the host registered under that name, at the start of the
        /// next frame; every object not kept by DontDestroyOnLoad is destroyed.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;

        public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
    }
}

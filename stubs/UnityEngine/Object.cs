// Stand-in for Unity's engine objects (UnityEngine.Object, GameObject, Component, MonoBehaviour):
// the scene graph, the script life cycle and SendMessage, run frame by frame by UnityHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class HideInInspector : Attribute { }

    /// <summary>Base of every engine object: false, and equal to null, once destroyed.</summary>
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) => UnityHost.toDestroy.Add(obj);
        public static void DestroyObject(Object obj) => Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? ((Component)target).gameObject;
            // Any object is marked here, while Unity keeps only root objects this way and warns
            // otherwise; since LoadLevel here spares only marked root objects, a mark on a child
            // does nothing.
            g.keptOnLoad = true;
        }

        /// <summary>
        /// Clones the object with its children and components. Public fields are copied, and
        /// references into the cloned hierarchy point at the clones; then the clone wakes up.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = Clone(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(pair.Key);
                        // Every public field is copied, [NonSerialized] ones too, and private
                        // [SerializeField] fields are not; Unity copies serialized fields, private
                        // [SerializeField] ones included, and skips [NonSerialized] ones.
                        f.SetValue(pair.Value, v is Object o && map.ContainsKey(o) ? map[o] : v);
                    }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            UnityHost.Refresh(copy);
            return map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { activeSelf = source.activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            // Only local position and scale are copied; Unity's clone also keeps each child's
            // local rotation.
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            foreach (var c in source.components.Where(c => !(c is Transform)))
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var child in source.transform.children)
                Clone(child.gameObject, map).transform.SetParentLocal(copy.transform);
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            UnityHost.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;
        public Renderer renderer => GetComponent<Renderer>();
        public AudioSource audio => GetComponent<AudioSource>();

        public void SetActive(bool value)
        {
            activeSelf = value;
            UnityHost.Refresh(this);
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        /// <summary>A TextMesh brings its renderer along, as Unity's RequireComponent does.</summary>
        public T AddComponent<T>() where T : Component
        {
            if (typeof(T) == typeof(TextMesh) && !renderer)
                Attach(new Renderer());
            var c = (T)Attach(Activator.CreateInstance<T>());
            UnityHost.Refresh(this);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && c);
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && c);
        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        /// <summary>
        /// Inactive children are searched too, while Unity's GetComponentInChildren&lt;T&gt;()
        /// skips inactive objects unless asked to include them.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.children.Select(t => t.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c);

        public static GameObject Find(string name) =>
            UnityHost.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        /// <summary>
        /// Calls the named method, whatever its access, on every script of the object: the form
        /// that takes the value, else the one without parameters. A returned IEnumerator runs as
        /// a coroutine.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            // Scripts get the message even when the object is inactive; Unity sends no messages to
            // inactive objects.
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo m = MonoBehaviour.FindMethod(b.GetType(), methodName, p => p.Length == 1 && value != null && p[0].ParameterType.IsInstanceOfType(value))
                    ?? MonoBehaviour.FindMethod(b.GetType(), methodName, p => p.Length == 0);
                if (m == null)
                    continue;
                received = true;
                b.Invoke(m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Renderer renderer => gameObject.renderer;
        public AudioSource audio => gameObject.audio;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
    }

    /// <summary>
    /// A script: Awake, OnEnable, Start, Update, OnDisable and OnDestroy are found by name and
    /// called as Unity does; coroutines run until the script is destroyed or deactivated.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal bool awoken, enabledState, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The routine starts even on an inactive object; Unity logs an error there and does
            // not start it.
            var c = new Coroutine { owner = this, routine = routine };
            UnityHost.coroutines.Add(c);
            c.Step();
            return c;
        }

        public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);

        internal static MethodInfo FindMethod(Type type, string name, Func<ParameterInfo[], bool> fits)
        {
            for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && fits(m.GetParameters()))
                        return m;
            return null;
        }

        internal void Message(string name)
        {
            MethodInfo m = FindMethod(GetType(), name, p => p.Length == 0);
            if (m != null)
                Invoke(m, null);
        }

        /// <summary>An exception is logged, as Unity does, and the frame goes on.</summary>
        internal void Invoke(MethodInfo m, object[] args)
        {
            try
            {
                if (m.Invoke(this, args) is IEnumerator routine)
                    StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running routine and what it waits for.</summary>
    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        object waitFor;
        float resumeTime;
        int steppedFrame;

        /// <summary>Never in the frame it last ran, as a routine resumes after the Updates.</summary>
        internal bool Ready => UnityHost.frameCount > steppedFrame &&
            (waitFor is Coroutine c ? c.done : waitFor is WWW w ? w.isDone : Time.time >= resumeTime);

        internal void Step()
        {
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                done = true;
            }
            steppedFrame = UnityHost.frameCount;
            waitFor = done ? null : routine.Current;
            resumeTime = waitFor is WaitForSeconds w ? Time.time + w.seconds : 0;
            if (done)
                UnityHost.coroutines.Remove(this);
        }
    }
}

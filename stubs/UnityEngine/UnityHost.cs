// Stand-in for the Unity player loop, for the host alone: it runs one frame at a time, holds the
// scene builder of each level name, and resets the engine between tests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class UnityHost
    {
        /// <summary>The seconds that Time.time advances each frame.</summary>
        public const float frameTime = 0.02f;

        /// <summary>Set by Application.Quit.</summary>
        public static bool quit;

        internal static int frameCount;
        /// <summary>The live game objects: Kill takes a destroyed one out, with its destroyed components.</summary>
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static bool building;

        /// <summary>The builder creates the level's objects; they wake once it has wired them all.</summary>
        public static void RegisterScene(string level, Action builder) => scenes[level] = builder;

        internal static void Build(string level)
        {
            building = true;
            try
            {
                if (scenes.TryGetValue(level, out Action builder))
                    builder();
            }
            finally
            {
                building = false;
            }
            foreach (var g in objects.Where(g => g.transform.parent == null).ToArray())
                Refresh(g);
        }

        /// <summary>
        /// One frame: pending destructions, Start for new scripts, Update, the coroutines that are
        /// due, the asynchronous loads, then the destructions asked for during the frame.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            DestroyPending();
            foreach (var op in loads)
                op.progress = 1;
            foreach (var b in Scripts().Where(b => !b.started))
                if (b && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    b.Message("Start");
                }
            foreach (var b in Scripts().Where(b => b.started))
                if (b && b.gameObject.activeInHierarchy)
                    b.Message("Update");
            foreach (var c in coroutines.ToArray())
                if (coroutines.Contains(c) && c.Ready)
                    c.Step();
            foreach (var op in loads.Where(op => op.startFrame < frameCount).ToArray())
            {
                loads.Remove(op);
                Application.LoadLevel(op.level);
            }
            DestroyPending();
            Time.time += frameTime;
        }

        static MonoBehaviour[] Scripts() => objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();

        static void DestroyPending()
        {
            var pending = toDestroy.ToArray();
            toDestroy.Clear();
            foreach (var o in pending)
                Kill(o);
        }

        /// <summary>Wakes, enables or disables the scripts of the object and its children to match its state.</summary>
        internal static void Refresh(GameObject g)
        {
            if (building)
                return;
            bool active = g.activeInHierarchy;
            foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
            {
                if (active && !b.awoken && b)
                {
                    b.awoken = true;
                    b.Message("Awake");
                }
                if (active != b.enabledState && b)
                {
                    b.enabledState = active;
                    if (!active)
                        coroutines.RemoveAll(c => c.owner == b);
                    b.Message(active ? "OnEnable" : "OnDisable");
                }
            }
            foreach (var child in g.transform.children.ToArray())
                Refresh(child.gameObject);
        }

        /// <summary>Destroys at once, calling OnDisable and OnDestroy; a game object takes its children along.</summary>
        internal static void Kill(Object o)
        {
            if (!o)
                return;
            if (o is GameObject g)
            {
                foreach (var child in g.transform.children.ToArray())
                    Kill(child.gameObject);
                foreach (var c in g.components.ToArray())
                    Kill(c);
                g.transform.SetParentLocal(null);
                objects.Remove(g);
            }
            else if (o is MonoBehaviour b)
            {
                coroutines.RemoveAll(c => c.owner == b);
                if (b.enabledState)
                    b.Message("OnDisable");
                if (b.awoken)
                    b.Message("OnDestroy");
                b.gameObject.components.Remove(b);
            }
            else if (o is Component c && !(c is Transform))
                c.gameObject.components.Remove(c);
            o.destroyed = true;
        }

        /// <summary>Destroys every object and clears the engine's state, the registered scenes aside.</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToArray())
                Kill(g);
            toDestroy.Clear();
            coroutines.Clear();
            loads.Clear();
            PlayerPrefs.Forget();
            Application.loadedLevelName = "";
            Time.time = 0;
            quit = false;
        }
    }
}

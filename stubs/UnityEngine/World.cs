// Engine stand-in (not Unity's code): what Unity's player loop keeps: the live objects, their
// scenes, the messages (Awake, OnEnable, Start, ...) and the delayed destroys.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class World
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        /// <summary>Above zero while a scene or a clone is being built: its messages wait until it is whole.</summary>
        internal static int s_building;
        internal static SceneData s_buildingScene;

        internal static IEnumerable<GameObject> Objects() { return s_objects.Where(g => !g.m_destroyed).ToArray(); }

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
            go.m_scene = s_buildingScene ?? Scenes.Active();
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            // ScriptableObject types always give an empty result in this stub, unlike Unity, whose
            // FindObjectsOfType also returns loaded ScriptableObject instances.
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return Enumerable.Empty<Object>();
            if (type == typeof(GameObject)) return Objects().Where(g => g.activeInHierarchy).Cast<Object>();
            return Objects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)))
                .Cast<Object>();
        }

        #region ROOTS AND SCENES
        internal static void LeaveRoot(GameObject go) { }

        internal static void BecomeRoot(GameObject go)
        {
            if (go.m_scene == null) go.m_scene = Scenes.Active();
        }

        /// <summary>
        /// Root order is the order in which objects were created, and LeaveRoot and BecomeRoot
        /// never move an object. In Unity, by contrast, an object detached from its parent goes
        /// last among its scene's roots.
        /// </summary>
        internal static int RootIndex(GameObject go)
        {
            return s_objects.Where(g => !g.m_destroyed && g.transform.parent == null && g.m_scene == go.m_scene).ToList().IndexOf(go);
        }

        internal static GameObject[] RootsOf(SceneData scene)
        {
            return s_objects.Where(g => !g.m_destroyed && g.transform.parent == null && g.m_scene == scene).ToArray();
        }

        internal static void KeepAcrossLoads(GameObject root) { root.m_scene = Scenes.DontDestroy(); }
        #endregion

        #region MESSAGES
        /// <summary>The first method of that name up the class chain that takes no argument, or
        /// one when an argument is given; null if none.</summary>
        internal static MethodInfo FindMethod(Type type, string name, bool withArgument)
        {
            string key = type.FullName + ":" + name + ":" + withArgument;
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == (withArgument ? 1 : 0));
            if (found == null && withArgument) found = FindMethod(type, name, false);
            s_methods[key] = found;
            return found;
        }

        /// <summary>Calls a message by name, as Unity does; an exception is logged, not thrown.</summary>
        internal static bool CallByName(object target, string name, object value)
        {
            MethodInfo m = FindMethod(target.GetType(), name, value != null);
            if (m == null) return false;
            Invoke(target, m, value);
            return true;
        }

        internal static object CallReturning(object target, string name, object value)
        {
            MethodInfo m = FindMethod(target.GetType(), name, value != null);
            return m == null ? null : Invoke(target, m, value);
        }

        static object Invoke(object target, MethodInfo m, object value)
        {
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
                // Only a Start that returns an enumerator is run as a coroutine. Any other message
                // that returns one is invoked, but its enumerator is not started, unlike Unity,
                // where messages such as OnCollisionEnter may also be coroutines.
                if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mb && m.Name == "Start")
                    mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static void Message(Component c, string name)
        {
            if (c is MonoBehaviour && !c.m_destroyed) CallByName(c, name, null);
        }
        #endregion

        #region ACTIVATION
        static void Activate(Component c)
        {
            if (c.m_destroyed) return;
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                Message(c, "Awake");
            }
            if (!c.m_live && !c.m_destroyed && (!(c is Behaviour b) || b.enabled) && c.gameObject.activeInHierarchy)
            {
                c.m_live = true;
                c.OnEngineEnable();
                Message(c, "OnEnable");
            }
        }

        static void Deactivate(Component c)
        {
            if (!c.m_live) return;
            c.m_live = false;
            Message(c, "OnDisable");
            c.OnEngineDisable();
        }

        internal static void ComponentAdded(Component c)
        {
            if (s_building == 0 && c.gameObject.activeInHierarchy) Activate(c);
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (s_building > 0) return;
            if (enabled) Activate(b);
            else Deactivate(b);
        }

        /// <summary>Runs the messages of a branch whose activeInHierarchy has just changed.</summary>
        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (s_building > 0) return;
            if (nowActive) ActivateBranch(go);
            else
                foreach (GameObject g in go.Hierarchy(true).ToArray())
                    foreach (Component c in g.m_components.ToArray())
                    {
                        Deactivate(c);
                        if (c is MonoBehaviour mb) Scheduler.Stop(mb, r => true);
                    }
        }

        internal static void ActivateBranch(GameObject go)
        {
            foreach (GameObject g in go.Hierarchy(false).ToArray())
                foreach (Component c in g.m_components.ToArray())
                    if (g.activeInHierarchy) Activate(c);
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            return s_objects.ToArray().SelectMany(g => g.m_components.ToArray()).OfType<MonoBehaviour>().Where(mb => mb.m_live && !mb.m_destroyed);
        }

        /// <summary>Start, before the first Update of each live behaviour; again for what a Start creates.</summary>
        internal static void RunStarts()
        {
            for (int round = 0; round < 16; round++)
            {
                MonoBehaviour[] pending = LiveBehaviours().Where(mb => !mb.m_started).ToArray();
                if (pending.Length == 0) return;
                foreach (MonoBehaviour mb in pending)
                    if (mb.m_live && !mb.m_started)
                    {
                        mb.m_started = true;
                        Message(mb, "Start");
                    }
            }
        }

        internal static void Broadcast(string message, object value = null)
        {
            foreach (MonoBehaviour mb in LiveBehaviours().Where(b => b.m_started).ToArray())
                if (mb.m_live && !mb.m_destroyed)
                    if (value == null) Message(mb, message);
                    else CallByName(mb, message, value);
        }
        #endregion

        #region DESTROY
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        internal static void ProcessDestroys()
        {
            var due = s_pendingDestroy.Where(p => p.Value <= Time.time).ToArray();
            foreach (var p in due)
            {
                s_pendingDestroy.Remove(p);
                if (!p.Key.m_destroyed) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                GameObject[] branch = go.Hierarchy(true).ToArray();
                foreach (GameObject g in branch)
                    foreach (Component c in g.m_components.ToArray()) Deactivate(c);
                foreach (GameObject g in branch)
                    foreach (Component c in g.m_components.ToArray()) Forget(c);
                foreach (GameObject g in branch)
                {
                    g.m_destroyed = true;
                    s_objects.Remove(g);
                }
                if (go.transform.parent != null) go.transform.parent.m_children.Remove(go.transform);
            }
            else if (obj is Transform t)
                DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                Deactivate(c);
                Forget(c);
                c.gameObject.m_components.Remove(c);
            }
            else
            {
                obj.m_destroyed = true;
                CallByName(obj, "OnDestroy", null);
            }
        }

        static void Forget(Component c)
        {
            if (c.m_awoken) Message(c, "OnDestroy");
            c.m_destroyed = true;
            if (c is MonoBehaviour mb)
            {
                Scheduler.Stop(mb, r => true);
                Scheduler.CancelInvoke(mb, null);
            }
        }

        /// <summary>Everything gone, for a new start (tests).</summary>
        internal static void Clear()
        {
            foreach (GameObject g in s_objects.Where(g => g.transform.parent == null).ToArray())
                if (!g.m_destroyed) DestroyNow(g);
            s_objects.Clear();
            s_pendingDestroy.Clear();
            s_building = 0;
            s_buildingScene = null;
        }
        #endregion
    }
}

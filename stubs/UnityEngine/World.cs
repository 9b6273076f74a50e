// Stand-in for the Unity engine's player loop, scenes, messages, coroutines and object lifetime, for running the game's scripts without Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs a frame loop over scenes of root game objects and their behaviours. Step advances time,
    /// loads any requested scene, sends Start, Update and LateUpdate to live behaviours, ticks
    /// invokes and coroutines, sends OnGUI and then performs due destroys. Activate, Deactivate and
    /// DestroyNow send Awake, OnEnable, OnDisable and OnDestroy as objects are added, moved or
    /// removed. Reset clears all of this shared static state.
    /// </summary>
    internal sealed class SceneData
    {
        public string name;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    internal class InvokeEntry
    {
        public MonoBehaviour owner;
        public string methodName;
        public double due;
        public float rate;
    }

    internal static class World
    {
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData activeScene, ddolScene;
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly List<GameObject> everyObject = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        internal static bool buildingPrefab, cloning, inStep;
        internal static string pendingLoad;
        internal static double time;
        internal static float deltaTime;
        internal static int frameCount;
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        internal static void Reset()
        {
            foreach (var go in everyObject)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            everyObject.Clear();
            scenes.Clear();
            builders.Clear();
            resources.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            pendingLoad = null;
            ddolScene = null;
            activeScene = new SceneData { name = "Untitled" };
            scenes.Add(activeScene);
            time = 0;
            deltaTime = 0f;
            frameCount = 0;
            buildingPrefab = cloning = inStep = false;
        }

        static World() { Reset(); }

        // ---- hierarchy and scenes ----

        internal static void Register(GameObject go)
        {
            everyObject.Add(go);
            if (cloning) return;
            if (buildingPrefab) go.prefab = true;
            else AddRoot(go, activeScene, false);
        }

        internal static void RemoveRoot(GameObject go)
        {
            if (go.sceneData != null) go.sceneData.roots.Remove(go);
            go.sceneData = null;
            go.prefab = false;
        }

        internal static void AddRoot(GameObject go, SceneData scene, bool prefab)
        {
            go.sceneData = scene;
            go.prefab = prefab;
            if (scene != null) scene.roots.Add(go);
        }

        internal static IEnumerable<GameObject> LoadedRoots()
        {
            return scenes.Concat(ddolScene == null ? new SceneData[0] : new[] { ddolScene }).SelectMany(s => s.roots).ToList();
        }

        internal static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToList())
                foreach (var g in Subtree(child.gameObject)) yield return g;
        }

        internal static IEnumerable<MonoBehaviour> LiveBehaviours(GameObject go)
        {
            return Subtree(go).Where(g => g.IsLive).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        static List<MonoBehaviour> AllLiveBehaviours()
        {
            return LoadedRoots().SelectMany(LiveBehaviours).ToList();
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in LoadedRoots().SelectMany(Subtree).Where(g => g.activeInHierarchy).ToList())
            {
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToList()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if ((object)go == null) return;
            var root = go.transform.root.gameObject;
            if (root.sceneData == null || root.sceneData == ddolScene) return;
            if (ddolScene == null) ddolScene = new SceneData { name = "DontDestroyOnLoad" };
            RemoveRoot(root);
            AddRoot(root, ddolScene, false);
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = type.FullName + "." + name + "/" + paramCount;
            if (methodCache.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition);
            methodCache[key] = found;
            return found;
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m, params object[] args)
        {
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        internal static void Message(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return;
            var result = Call(mb, m);
            // Any message that returns an IEnumerator runs as a coroutine here, Awake and Update
            // included; Unity allows this for Start but logs an error for Awake and Update.
            if (result is IEnumerator e) StartCoroutine(mb, e, name);
        }

        internal static void SendMessage(GameObject[] targets, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var go in targets)
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                {
                    var m1 = FindMethod(mb.GetType(), name, 1);
                    if (m1 != null && (value == null ? !m1.GetParameters()[0].ParameterType.IsValueType : m1.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                    {
                        received = true;
                        Call(mb, m1, value);
                        continue;
                    }
                    var m0 = FindMethod(mb.GetType(), name, 0);
                    if (m0 != null)
                    {
                        received = true;
                        Call(mb, m0);
                    }
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- lifecycle ----

        internal static Component AddComponent(GameObject go, Type type, bool lifecycle)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t, lifecycle);
            if (type == typeof(RectTransform)) return MakeRectTransform(go);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            Serializer.InitializeFields(c, 0);
            if (lifecycle && c is MonoBehaviour mb && go.IsLive)
            {
                mb.awoken = true;
                Message(mb, "Awake");
                if (mb.enabledFlag && go.IsLive && !mb.destroyed)
                {
                    mb.onEnableCalled = true;
                    Message(mb, "OnEnable");
                }
            }
            return c;
        }

        internal static RectTransform MakeRectTransform(GameObject go)
        {
            if (go.transform is RectTransform rt) return rt;
            var old = go.transform;
            rt = new RectTransform { gameObject = go, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            rt.parentTransform = old.parentTransform;
            if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rt;
            rt.children.AddRange(old.children);
            foreach (var child in rt.children) child.parentTransform = rt;
            go.components[go.components.IndexOf(old)] = rt;
            go.transform = rt;
            return rt;
        }

        internal static void Activate(GameObject root)
        {
            foreach (var go in Subtree(root).ToList())
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (!go.IsLive || mb.destroyed) continue;
                    if (!mb.awoken)
                    {
                        mb.awoken = true;
                        Message(mb, "Awake");
                    }
                    if (mb.enabledFlag && !mb.onEnableCalled && go.IsLive && !mb.destroyed)
                    {
                        mb.onEnableCalled = true;
                        Message(mb, "OnEnable");
                    }
                }
        }

        /// <summary>Disables, and ends the coroutines of, those of the given behaviours that are no longer live.</summary>
        internal static void Deactivate(IEnumerable<MonoBehaviour> wasLive)
        {
            foreach (var mb in wasLive)
            {
                if (mb.gameObject.IsLive) continue;
                StopCoroutines(c => c.owner == mb);
                if (!mb.onEnableCalled) continue;
                mb.onEnableCalled = false;
                Message(mb, "OnDisable");
            }
        }

        internal static void SetEnabledState(MonoBehaviour mb, bool value)
        {
            if (value == mb.onEnableCalled) return;
            mb.onEnableCalled = value;
            Message(mb, value ? "OnEnable" : "OnDisable");
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, time + t));
        }

        static bool PendingDestroy(MonoBehaviour mb)
        {
            foreach (var entry in destroyQueue)
            {
                if (entry.Value > time) continue;
                if (ReferenceEquals(entry.Key, mb)) return true;
                if (entry.Key is GameObject g)
                    for (var t = mb.transform; t != null; t = t.parentTransform)
                        if (ReferenceEquals(t.gameObject, g)) return true;
            }
            return false;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var subtree = Subtree(go).ToList();
                foreach (var mb in subtree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                    EndBehaviour(mb);
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                else RemoveRoot(go);
                foreach (var g in subtree)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                }
            }
            else if (obj is Component c)
            {
                // A Transform is left in place with no message, where Unity logs an error saying a
                // Transform cannot be destroyed.
                if (c is Transform) return;
                if (c is MonoBehaviour mb) EndBehaviour(mb);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void EndBehaviour(MonoBehaviour mb)
        {
            if (mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Message(mb, "OnDisable");
            }
            if (mb.awoken) Message(mb, "OnDestroy");
            StopCoroutines(c => c.owner == mb);
            invokes.RemoveAll(i => i.owner == mb);
        }

        // ---- instantiation ----

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (original is Component comp)
            {
                var copy = (GameObject)Instantiate(comp.gameObject, position, rotation, parent);
                return copy.components[comp.gameObject.components.IndexOf(comp)];
            }
            if (!(original is GameObject source)) return Serializer.CloneAsset(original);
            var map = new Dictionary<object, object>();
            GameObject clone;
            cloning = true;
            try { clone = CloneHierarchy(source, map); }
            finally { cloning = false; }
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) Serializer.CopyFields(c, pair.Value, map);
            clone.name = source.name + "(Clone)";
            if (parent != null)
            {
                clone.transform.parentTransform = parent;
                parent.children.Add(clone.transform);
            }
            else AddRoot(clone, buildingPrefab ? null : activeScene, buildingPrefab);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            if (clone.IsLive) Activate(clone);
            return clone;
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelfFlag = source.activeSelfFlag };
            map[source] = go;
            if (source.transform is RectTransform srt) MakeRectTransform(go).sizeDelta = srt.sizeDelta;
            var t = go.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            map[source.transform] = t;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneHierarchy(child.gameObject, map);
                childCopy.transform.parentTransform = t;
                t.children.Add(childCopy.transform);
            }
            return go;
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName, lastFrame = frameCount };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (var co in coroutines.Where(c => match(c)).ToList())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutines(c => c == co);
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) StopCoroutines(c => c == co);
                    continue;
                }
                if (top is CustomYieldInstruction) return;
                switch (top.Current)
                {
                    case WaitForSeconds w: co.resumeAt = time + w.seconds; return;
                    case Coroutine other: co.waitFor = other; return;
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    // Any other yielded value, null included, resumes the coroutine on the next
                    // frame; in Unity a WaitForEndOfFrame resumes it later in the same frame.
                    default: return;
                }
            }
        }

        static void TickCoroutines()
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || co.lastFrame == frameCount || !co.owner.gameObject.IsLive) continue;
                if (co.resumeAt >= 0 && time < co.resumeAt - 1e-6) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                co.resumeAt = -1;
                co.waitFor = null;
                co.lastFrame = frameCount;
                Advance(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float t, float rate)
        {
            invokes.Add(new InvokeEntry { owner = owner, methodName = name, due = time + t, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string name)
        {
            invokes.RemoveAll(i => i.owner == owner && (name == null || i.methodName == name));
        }

        static void TickInvokes()
        {
            foreach (var entry in invokes.ToList())
            {
                if (!invokes.Contains(entry) || entry.due > time + 1e-6 || !entry.owner.gameObject.IsLive) continue;
                if (entry.rate > 0f) entry.due += entry.rate;
                else invokes.Remove(entry);
                var m = FindMethod(entry.owner.GetType(), entry.methodName, 0);
                if (m != null) Call(entry.owner, m);
                else Debug.LogError("Trying to Invoke method: " + entry.owner.GetType().Name + "." + entry.methodName + " couldn't be called.");
            }
        }

        // ---- the frame ----

        internal static void Step(float dt)
        {
            inStep = true;
            try
            {
                frameCount++;
                deltaTime = dt;
                time += dt;
                Input.NextFrame();
                if (pendingLoad != null) LoadNow(TakePendingLoad());
                RunStarts();
                // Only Update, LateUpdate and OnGUI are sent each frame, with OnGUI sent once;
                // Unity also sends FixedUpdate on its fixed timestep and calls OnGUI once for each
                // GUI event, several times a frame.
                CallAll("Update");
                TickInvokes();
                TickCoroutines();
                CallAll("LateUpdate");
                EngineHost.GuiLabels.Clear();
                CallAll("OnGUI");
                foreach (var entry in destroyQueue.Where(e => e.Value <= time + 1e-6).ToList())
                {
                    destroyQueue.Remove(entry);
                    if (!entry.Key.destroyed) DestroyNow(entry.Key);
                }
                if (pendingLoad != null) LoadNow(TakePendingLoad());
            }
            finally { inStep = false; }
        }

        static string TakePendingLoad()
        {
            var name = pendingLoad;
            pendingLoad = null;
            return name;
        }

        static void RunStarts()
        {
            while (true)
            {
                var pending = AllLiveBehaviours().Where(mb => mb.enabledFlag && mb.awoken && !mb.started && !PendingDestroy(mb)).ToList();
                if (pending.Count == 0) return;
                foreach (var mb in pending)
                {
                    if (mb.started || mb.destroyed || !mb.enabledFlag || !mb.gameObject.IsLive) continue;
                    mb.started = true;
                    Message(mb, "Start");
                }
            }
        }

        static void CallAll(string message)
        {
            foreach (var mb in AllLiveBehaviours())
                if (mb.enabledFlag && mb.started && !mb.destroyed && mb.gameObject.IsLive && !PendingDestroy(mb))
                    Message(mb, message);
        }

        internal static void LoadNow(string name)
        {
            if (!builders.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var root in scenes.SelectMany(s => s.roots).ToList()) DestroyNow(root);
            scenes.Clear();
            activeScene = new SceneData { name = name };
            scenes.Add(activeScene);
            build();
        }
    }
}

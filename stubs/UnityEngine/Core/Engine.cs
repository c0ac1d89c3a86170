// Stand-in for the Unity 4.6 player loop: messages by reflection, coroutines, Invoke, destroys, level loads and the frame order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> pending = new List<MonoBehaviour>();
        internal static List<AudioSource> waking = new List<AudioSource>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal class Invocation { public MonoBehaviour target; public string method; public float at, repeat; }
        internal static List<Invocation> invokes = new List<Invocation>();
        static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        internal static string levelToLoad;
        static float fixedAccumulator;

        internal static void Clear()
        {
            // the old world ends as on quit: its behaviours get OnDisable and OnDestroy
            foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); pending.Clear(); waking.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            levelToLoad = null; fixedAccumulator = 0f;
        }

        internal static IEnumerable<T> Components<T>() where T : Component
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.isDestroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is T t && !c.isDestroyed) yield return t;
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static MethodInfo Find(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                MethodInfo none = null;
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethod) continue;
                    int n = m.GetParameters().Length;
                    if (n == 1 && withArg) { found = m; break; }
                    if (n == 0) none = m;
                }
                found = found ?? none;
            }
            methods[key] = found;
            return found;
        }

        internal static object Call(MonoBehaviour target, string name, object arg, bool startCoroutine)
        {
            MethodInfo m = Find(target.GetType(), name, arg != null);
            if (m == null) return null;
            object result = null;
            try { result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Host.Exception(e.InnerException, target, name); return null; }
            if (startCoroutine && result is IEnumerator e2 && m.ReturnType == typeof(IEnumerator)) return StartCoroutine(target, e2, name);
            return result;
        }

        internal static void Message(Component target, string method, object arg) { Message(target, method, arg, true); }
        internal static void Message(Component target, string method, object arg, bool coroutine)
        {
            if (target is MonoBehaviour mb && !mb.isDestroyed) Call(mb, method, arg, coroutine);
        }
        internal static void Message(GameObject target, string method, object arg)
        {
            foreach (Component c in target.components.ToArray()) Message(c, method, arg);
        }
        static void Broadcast(string method, object arg = null)
        {
            foreach (MonoBehaviour mb in Components<MonoBehaviour>())
                if (mb.enabled && mb.awoken && !mb.isDestroyed && mb.gameObject.activeInHierarchy) Call(mb, method, arg, true);
        }

        // ---- life cycle ----
        static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken || mb.isDestroyed) return;
            mb.awoken = true;
            Call(mb, "Awake", null, true);
            if (mb.enabled && !mb.isDestroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null, true);
        }
        internal static void ProcessPending()
        {
            // new sources wake once; one in an inactive object wakes when it is activated
            foreach (AudioSource s in waking) if (!s.woken && !s.isDestroyed && s.gameObject.activeInHierarchy) s.Wake();
            waking.Clear();
            while (pending.Count > 0)
            {
                MonoBehaviour[] batch = pending.ToArray();
                pending.Clear();
                foreach (MonoBehaviour mb in batch) mb.loaded = true;
                foreach (MonoBehaviour mb in batch)
                    if (!mb.isDestroyed && mb.gameObject.activeInHierarchy) Awaken(mb);
            }
        }
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (nowActive && c is AudioSource s) s.Wake();
                if (!(c is MonoBehaviour mb) || !mb.loaded || mb.isDestroyed) continue;
                if (nowActive) { if (!mb.awoken) Awaken(mb); else if (mb.enabled) Call(mb, "OnEnable", null, true); }
                else
                {
                    if (mb.awoken && mb.enabled) Call(mb, "OnDisable", null, true);
                    StopCoroutines(mb, co => true);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
        }
        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Components<MonoBehaviour>())
                if (mb.awoken && !mb.started && mb.enabled && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Call(mb, "Start", null, true);
                }
        }
        static void Each(string method)
        {
            foreach (MonoBehaviour mb in Components<MonoBehaviour>())
                if (mb.started && mb.enabled && !mb.isDestroyed && mb.gameObject.activeInHierarchy && Find(mb.GetType(), method, false) != null)
                    Call(mb, method, null, false);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine { owner = owner, methodName = methodName, root = routine, frame = Time.frameCount };
            co.stack.Push(routine);
            // An inactive owner gets back a coroutine already marked done that never runs, while
            // Unity refuses the same call and logs an error.
            if (!owner.gameObject.activeInHierarchy) { co.done = true; return co; }
            coroutines.Add(co);
            Step(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (co.owner == owner && which(co)) { co.done = true; coroutines.Remove(co); }
        }
        static void Step(Coroutine co)
        {
            co.waitFor = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Host.Exception(e, co.owner, co.methodName); more = false; co.stack.Clear(); }
                if (!more)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                co.waitFor = y ?? "frame";
                return;
            }
        }
        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.waitFor != null && ready(co)) Step(co);
        }
        static bool ReadyInUpdate(Coroutine co)
        {
            object w = co.waitFor;
            if (w is WaitForFixedUpdate || w is WaitForEndOfFrame) return false;
            if (co.frame == Time.frameCount && !(w is Coroutine)) return false; // started in this frame's Update: resumes next frame
            if (w is WaitForSeconds) return Time.time >= co.resumeAt;
            if (w is Coroutine inner) return inner.done;
            return true;
        }

        internal static void Invoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { target = target, method = method, at = Time.time + time, repeat = repeat });
        }
        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.at > Time.time || !invokes.Contains(i)) continue;
                if (i.target.isDestroyed) { invokes.Remove(i); continue; }
                if (!i.target.gameObject.activeInHierarchy) continue;
                if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
                Call(i.target, i.method, null, true);
            }
        }

        // ---- destroy ----
        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            if (obj is GameObject || obj is Component) destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            else obj.isDestroyed = true;
        }
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.isDestroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
                go.transform.SetParent(null, false);
                go.isDestroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable", null, false);
                    if (mb.awoken) Call(mb, "OnDestroy", null, false);
                    StopCoroutines(mb, co => true);
                    invokes.RemoveAll(i => i.target == mb);
                    pending.Remove(mb);
                }
                c.isDestroyed = true;
                if (!(c is Transform)) c.gameObject.components.Remove(c);
            }
            else obj.isDestroyed = true;
        }
        static void RunDestroys()
        {
            foreach (var d in destroys.ToArray())
                if (d.Value <= Time.time) { destroys.Remove(d); DestroyNow(d.Key); }
        }

        // ---- instantiate ----
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!(original is GameObject) && !(original is Component))
            {
                // Other objects, such as a Material, get a member-wise copy, so their reference
                // fields still point at the original's data, whereas Unity's Instantiate makes an
                // independent copy.
                Object copy = (Object)Clone.Shallow(original);
                copy.isDestroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = position ?? source.transform.position;
            root.transform.localRotation = rotation ?? source.transform.rotation;
            foreach (var pair in map)
                if (pair.Key is Component c) Clone.CopyFields(c, (Component)pair.Value, map);
            foreach (var pair in map) if (pair.Value is AudioSource s && s.gameObject.activeInHierarchy) s.Wake();
            var created = new List<MonoBehaviour>();
            foreach (var pair in map) if (pair.Value is MonoBehaviour mb) { pending.Remove(mb); mb.loaded = true; created.Add(mb); }
            foreach (MonoBehaviour mb in created)
                if (!mb.isDestroyed && mb.gameObject.activeInHierarchy) Awaken(mb);
            return map[original];
        }
        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name);
            map[src] = go;
            go.tag = src.tag; go.layer = src.layer;
            if (!src.activeSelf) go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            Transform st = src.transform, t = go.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            map[st] = t;
            foreach (Component c in src.components)
                if (!(c is Transform) && !c.isDestroyed) map[c] = go.AddComponent(c.GetType());
            foreach (Transform child in st.children) CloneTree(child.gameObject, t, map);
            return go;
        }

        // ---- the frame ----
        internal static void Frame(float dt)
        {
            ProcessPending();
            RunStarts();
            Time.Advance(dt);
            float step = Time.fixedDeltaTime;
            fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime, frameTime = Time.time;
            Time.time = Time.fixedTime;
            while (fixedAccumulator >= step && step > 0f)
            {
                fixedAccumulator -= step;
                Time.fixedTime += step;
                Time.time = Time.fixedTime;
                Time.deltaTime = step;
                Each("FixedUpdate");
                Physics.Simulate(step);
                Resume(co => co.waitFor is WaitForFixedUpdate);
            }
            Time.deltaTime = frameDelta; Time.time = frameTime;
            Each("Update");
            RunInvokes();
            Resume(ReadyInUpdate);
            AudioSource.AdvanceAll(Time.unscaledDeltaTime);
            ParticleSystem.SimulateAll(Time.deltaTime);
            Each("LateUpdate");
            foreach (Camera c in Components<Camera>()) if (c.enabled) Each("OnRenderObject"); // after each camera renders the scene
            // Only MouseDown, when the left button went down this frame, and Repaint reach OnGUI;
            // Unity also delivers events such as MouseUp, MouseDrag and KeyDown.
            foreach (EventType e in Input.GetMouseButtonDown(0) ? new[] { EventType.MouseDown, EventType.Repaint } : new[] { EventType.Repaint })
            {
                Event.current = new Event { type = EventType.Layout }; Each("OnGUI"); // OnGUI runs once for each event, each after a layout pass
                Event.current = new Event { type = e }; Each("OnGUI");
            }
            Event.current = null;
            Resume(co => co.waitFor is WaitForEndOfFrame);
            // Destroys fall due only here, after LateUpdate, OnGUI and end-of-frame coroutines, so
            // destroyed objects still take part in those; Unity completes a Destroy after the
            // current Update loop, before rendering.
            RunDestroys();
            if (levelToLoad != null) LoadNow();
            Input.EndFrame();
        }

        internal static void LoadNow()
        {
            string name = levelToLoad;
            levelToLoad = null;
            foreach (GameObject go in objects.ToArray())
                if (!go.isDestroyed && go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
            Application.loadedLevelName = name;
            Application.loadedLevel = Host.scenes.FindIndex(s => s.Key == name);
            Host.scenes[Application.loadedLevel].Value();
            ProcessPending();
            Application.isLoadingLevel = false;
            Broadcast("OnLevelWasLoaded", Application.loadedLevel);
        }
        internal static void Quit() { Broadcast("OnApplicationQuit"); }
    }

    // Field copies for Instantiate: what Unity serializes (public or [SerializeField] fields), references inside the clone remapped.
    internal static class Clone
    {
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        internal static object Shallow(object o) { return memberwise.Invoke(o, null); }

        static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(flags))
                    if (all || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly))
                        yield return f;
        }
        internal static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Transform) return;
            if (src is Behaviour b) ((Behaviour)dst)._enabled = b._enabled;
            bool engine = !(src is MonoBehaviour);
            foreach (FieldInfo f in Fields(src.GetType(), engine))
                f.SetValue(dst, Remap(f.GetValue(src), map, engine, 0));
        }
        static object Remap(object v, Dictionary<Object, Object> map, bool engine, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Array a)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(a.GetValue(i), map, engine, depth + 1), i);
                return copy;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) list.Add(Remap(e, map, engine, depth + 1));
                return list;
            }
            if (!engine && !t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false) && depth < 7)
            {
                object copy = Shallow(v);
                foreach (FieldInfo f in Fields(t, false)) f.SetValue(copy, Remap(f.GetValue(v), map, engine, depth + 1));
                return copy;
            }
            // Any other reference, such as an instance of a class without [Serializable], is
            // shared with the original, while Unity's Instantiate leaves such a field with the
            // value the clone's own initializer gives.
            return v;
        }
    }
}

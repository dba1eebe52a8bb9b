// Stand-in for the Unity player: the frame loop, coroutines, delayed calls, input, pause/quit and a text dump of the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static bool buildingPrefab;
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Errors logged by the game (Debug.LogError and exceptions thrown in its calls).</summary>
        public static readonly List<string> errors = new List<string>();

        /// <summary>Empties the scene and the clock.</summary>
        public static void Reset()
        {
            roots.Clear(); coroutines.Clear(); timers.Clear(); errors.Clear();
            Time.time = 0; Time.frameCount = 0;
        }

        internal static IEnumerable<Transform> Subtree(Transform t)
        {
            yield return t;
            foreach (Transform c in t.children.ToArray())
                foreach (Transform d in Subtree(c)) yield return d;
        }
        internal static IEnumerable<GameObject> AllObjects()
        {
            return roots.ToArray().SelectMany(r => Subtree(r.transform)).Select(t => t.gameObject);
        }
        internal static IEnumerable<Component> Components() { return AllObjects().SelectMany(g => g.components.ToArray()); }
        internal static string PathOf(GameObject g) { return g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name; }

        internal static void Call(object target, MethodInfo m, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
        static void Message(Component c, string method, params object[] args)
        {
            MethodInfo m = c.GetType().GetMethod(method, Any, null, args.Select(a => a.GetType()).ToArray(), null);
            if (m != null) Call(c, m, args);
        }

        internal static void Awake(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            if (!mb.awoken) { mb.awoken = true; Message(mb, "Awake"); }
            if (mb.enabled) Message(mb, "OnEnable");
        }
        internal static void Activate(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (Component c in g.components.ToArray()) Awake(c);
            foreach (Transform child in g.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void Later(float t, Action action) { timers.Add(new KeyValuePair<float, Action>(Time.time + t, action)); }
        /// <summary>
        /// Sends no OnDisable or OnDestroy, unlike Unity when an object is destroyed, and the
        /// object leaves the scene at once.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            GameObject g = obj as GameObject;
            obj.destroyed = true;
            if (obj is Component) ((Component)obj).gameObject.components.Remove((Component)obj);
            if (ReferenceEquals(g, null)) return;
            foreach (Transform t in Subtree(g.transform).ToList())
            {
                t.gameObject.destroyed = true;
                foreach (Component c in t.gameObject.components) c.destroyed = true;
            }
            if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
            roots.Remove(g);
        }

        internal static GameObject Clone(GameObject src)
        {
            var map = new Dictionary<Object, Object>();
            bool was = buildingPrefab;
            buildingPrefab = true;
            GameObject copy = CopyTree(src, map);
            buildingPrefab = was;
            foreach (var pair in map)
                if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            foreach (Transform t in Subtree(copy.transform)) t.gameObject.isPrefab = false;
            roots.Add(copy);
            Activate(copy);
            return copy;
        }
        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name) { tag = src.tag };
            if (!src.activeSelf) dst.SetActive(false);
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (Component c in src.components.Skip(1)) map[c] = dst.AddComponent(c.GetType());
            foreach (Transform child in src.transform.children) CopyTree(child.gameObject, map).transform.SetParent(dst.transform, false);
            return dst;
        }
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool engine = src.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Any | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || t == typeof(Transform) && f.FieldType != typeof(Vector3) && f.FieldType != typeof(Quaternion)) continue;
                    if (!engine && (f.IsNotSerialized || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    f.SetValue(dst, Map(f.GetValue(src), map));
                }
        }
        /// <summary>
        /// Lists and other class-typed values pass through unchanged, so clone and source share
        /// them, where Unity's Instantiate gives the clone its own serialized copies; only arrays
        /// and UnityEvents are copied here.
        /// </summary>
        static object Map(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            if (o != null) return map.ContainsKey(o) ? map[o] : o;
            Array a = v as Array;
            if (a != null)
            {
                Array b = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) b.SetValue(Map(a.GetValue(i), map), i);
                return b;
            }
            var e = v as Events.UnityEventBase;
            if (e != null)
            {
                var copy = (Events.UnityEventBase)Activator.CreateInstance(v.GetType());
                foreach (var call in e.persistent) copy.persistent.Add(new KeyValuePair<GameObject, string>((GameObject)Map(call.Key, map), call.Value));
                return copy;
            }
            return v;
        }

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Step(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator) { co.stack.Push((IEnumerator)cur); continue; }
                WaitForSeconds w = cur as WaitForSeconds;
                co.wait = w != null ? (object)(Time.time + w.seconds) : cur;
                return;
            }
        }
        static bool Ready(object wait)
        {
            if (wait is float) return Time.time >= (float)wait - 1e-4f;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            if (wait is CustomYieldInstruction) return !((CustomYieldInstruction)wait).keepWaiting;
            return true;
        }
        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) co.done = true;
                if (!co.done && Ready(co.wait)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return Components().OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken).ToList();
        }
        static bool Live(MonoBehaviour b) { return b && b.enabled && b.gameObject.activeInHierarchy; }

        /// <summary>One frame: Start, Update, coroutines, rendering, delayed calls and destroys.</summary>
        public static void Frame()
        {
            // No FixedUpdate or LateUpdate is ever sent, unlike Unity's player loop.
            WWW.WaitAll();
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Starts();
            foreach (MonoBehaviour b in Behaviours()) if (b.started && Live(b)) Message(b, "Update");
            RunCoroutines();
            // The camera component's own enabled flag is not checked; Unity sends OnPostRender
            // only for cameras that render.
            foreach (Camera cam in Components().OfType<Camera>().Where(c => c.gameObject.activeInHierarchy).ToList())
                ToAll(cam.gameObject, "OnPostRender");
            foreach (var timer in timers.Where(x => x.Key <= Time.time + 1e-4f).ToList()) { timers.Remove(timer); timer.Value(); }
        }
        /// <summary>Start for each live behaviour not yet started: before the frame's Update, and before input.</summary>
        static void Starts()
        {
            foreach (MonoBehaviour b in Behaviours())
                if (!b.started && Live(b))
                {
                    b.started = true;
                    MethodInfo m = b.GetType().GetMethod("Start", Any, null, Type.EmptyTypes, null);
                    if (m != null && m.ReturnType == typeof(IEnumerator)) b.StartCoroutine((IEnumerator)m.Invoke(b, null));
                    else if (m != null) Call(b, m, null);
                }
        }
        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        /// <summary>Runs frames until the condition holds; false when maxFrames pass first.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Frame(); }
            return condition();
        }

        static GameObject Target(string name)
        {
            Starts();
            GameObject g = GameObject.Find(name);
            if (g == null) Debug.Log("[host] no active object " + name);
            return g;
        }
        static void ToAll(GameObject g, string method, params object[] args)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) if (Live(b)) Message(b, method, args);
        }

        /// <summary>A finger press on a collider: OnMouseDown, then a frame with the button held (OnMouseOver).</summary>
        public static bool Tap(string name)
        {
            GameObject g = Target(name);
            if (g == null) return false;
            Input.down = Input.held = true;
            ToAll(g, "OnMouseDown");
            ToAll(g, "OnMouseOver");
            Frame();
            // The press ends without OnMouseUp or OnMouseUpAsButton, which Unity would send on
            // release.
            Input.down = Input.held = false;
            return true;
        }

        /// <summary>A UI click: OnPointerClick on the object's handlers, then Button.onClick when interactable.</summary>
        public static bool Click(string name)
        {
            GameObject g = Target(name);
            if (g == null) return false;
            var data = new PointerEventData { clickCount = 1 };
            // Only handlers on the named object itself are called; Unity passes a click up to the
            // nearest parent that has a handler.
            foreach (IPointerClickHandler h in g.components.OfType<IPointerClickHandler>().ToList())
                if (!(h is MonoBehaviour) || Live((MonoBehaviour)h)) h.OnPointerClick(data);
            return true;
        }

        /// <summary>Typed text into an InputField, ended as if by the return key.</summary>
        public static bool TypeText(string name, string text)
        {
            GameObject g = Target(name);
            InputField f = g == null ? null : g.GetComponent<InputField>() ?? g.GetComponentInChildren<InputField>();
            if (f == null) return false;
            f.text = text;
            f.onEndEdit.Invoke(text);
            return true;
        }

        public static bool Send(string name, string method, string arg = null)
        {
            GameObject g = Target(name);
            if (g == null) return false;
            g.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
            return true;
        }

        static void Everyone(string method, params object[] args)
        {
            foreach (GameObject g in AllObjects().ToList()) ToAll(g, method, args);
        }
        public static void Pause() { Everyone("OnApplicationPause", true); }
        public static void Resume() { Everyone("OnApplicationPause", false); }
        public static void Quit() { Everyone("OnApplicationQuit"); }

        /// <summary>The active objects as an indented tree with their texts and sprites.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (GameObject r in roots.ToArray()) Dump(r.transform, 0, sb);
            return sb.ToString();
        }
        static void Dump(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy) return;
            sb.Append(new string(' ', depth * 2)).Append(t.gameObject.name);
            foreach (Component c in t.gameObject.components)
            {
                if (c is Behaviour && !((Behaviour)c).enabled || c is Renderer && !((Renderer)c).enabled) continue;
                string text = c is Text ? ((Text)c).text : c is TextMesh ? ((TextMesh)c).text : null;
                Sprite sprite = c is Image ? ((Image)c).sprite : c is SpriteRenderer ? ((SpriteRenderer)c).sprite : null;
                if (!string.IsNullOrEmpty(text)) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
                if (sprite != null) sb.Append(" [").Append(sprite.name).Append(']');
                if (c is Button && !((Button)c).interactable) sb.Append(" (disabled)");
            }
            sb.AppendLine();
            foreach (Transform c in t.children.ToArray()) Dump(c, depth + 1, sb);
        }
    }
}

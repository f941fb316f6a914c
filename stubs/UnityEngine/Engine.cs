// Stand-in for the Unity player loop, the part of the engine a host drives: scene loading, frames on a
// fixed-step clock, magic methods by name, coroutines, Invoke, end-of-frame Destroy, Instantiate with
// references remapped inside the copy, and the UnitySendMessage queue.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameTime = 1f / 30f;
        public static bool QuitRequested;

        private static bool _loading;
        private static List<GameObject> _objects = new List<GameObject>();
        private static List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static List<GameObject> _toDestroy = new List<GameObject>();
        private static List<Coroutine> _routines = new List<Coroutine>();
        private static List<(MonoBehaviour owner, string method, float at, float rate)> _invokes = new List<(MonoBehaviour, string, float, float)>();
        private static readonly ConcurrentQueue<Action> _messages = new ConcurrentQueue<Action>();
        private static readonly List<Task> _pending = new List<Task>();
        private static readonly Dictionary<Type, int> _orders = new Dictionary<Type, int>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Destroys everything at once and restarts the clock: a fresh player.</summary>
        public static void Reset()
        {
            foreach (var g in _objects.Where(o => o.transform.parent == null).ToList())
            {
                DestroyNow(g);
            }
            _objects = new List<GameObject>();
            _behaviours = new List<MonoBehaviour>();
            _toDestroy = new List<GameObject>();
            _routines = new List<Coroutine>();
            _invokes.Clear();
            while (_messages.TryDequeue(out _))
            {
            }
            DG.Tweening.DOTween.KillAll();
            Time.time = 0f;
            Time.frameCount = 0;
            Input.Reset();
            QuitRequested = false;
        }

        /// <summary>
        /// Builds a scene as the editor saved it: nothing wakes while it is built; then every Awake and
        /// OnEnable runs, lowest DefaultExecutionOrder first.
        /// </summary>
        public static void LoadScene(Action build)
        {
            _loading = true;
            try
            {
                build();
            }
            finally
            {
                _loading = false;
            }
            foreach (var mb in Ordered(_behaviours.ToList()))
            {
                if (mb.gameObject.activeInHierarchy && !mb._destroyed)
                {
                    Wake(mb);
                }
            }
        }

        /// <summary>Takes a built object out of the scene, as a prefab asset.</summary>
        public static void MakePrefab(GameObject go)
        {
            go._isAsset = true;
            go.transform.SetParent(null, false);
        }

        /// <summary>Hands a message to an object by name, delivered on a later frame (UnitySendMessage).</summary>
        public static void SendMessage(string objectName, string method, string message)
        {
            _messages.Enqueue(() => GameObject.Find(objectName)?.SendMessage(method, message));
        }

        /// <summary>Outside work (a request, a process); each frame waits for it before going on.</summary>
        public static void AddPending(Task task)
        {
            lock (_pending)
            {
                _pending.Add(task);
            }
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Task[] pending;
            lock (_pending)
            {
                pending = _pending.ToArray();
                _pending.Clear();
            }
            Task.WaitAll(pending.Select(t => t.ContinueWith(_ => { })).ToArray(), TimeSpan.FromSeconds(30));

            Time.frameCount++;
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;

            var list = Ordered(_behaviours.Where(b => b.isActiveAndEnabled).ToList());
            foreach (var mb in list)
            {
                if (mb.isActiveAndEnabled && !mb._started)
                {
                    mb._started = true;
                    var result = Call(mb, "Start");
                    if (result is IEnumerator e)
                    {
                        mb.StartCoroutine(e);
                    }
                }
            }
            foreach (var mb in list)
            {
                if (mb.isActiveAndEnabled)
                {
                    Call(mb, "Update");
                }
            }

            foreach (var inv in _invokes.ToList())
            {
                int index = _invokes.IndexOf(inv);
                if (index < 0 || inv.at > Time.time || inv.owner == null || !inv.owner.gameObject.activeInHierarchy)
                {
                    continue;
                }
                _invokes[index] = (inv.owner, inv.method, inv.at + inv.rate, inv.rate);
                Call(inv.owner, inv.method);
            }

            foreach (var r in _routines.ToList())
            {
                if (!r.done && r.steppedFrame != Time.frameCount && Ready(r))
                {
                    Step(r);
                }
            }
            _routines.RemoveAll(r => r.done);

            DG.Tweening.DOTween.Update(FrameTime);

            int count = _messages.Count;
            for (int i = 0; i < count && _messages.TryDequeue(out var message); i++)
            {
                message();
            }

            var destroy = _toDestroy;
            _toDestroy = new List<GameObject>();
            foreach (var o in destroy)
            {
                DestroyNow(o);
            }
        }

        private static List<MonoBehaviour> Ordered(List<MonoBehaviour> list)
        {
            return list.OrderBy(b => ExecutionOrder(b.GetType())).ToList();
        }

        private static int ExecutionOrder(Type type)
        {
            if (!_orders.TryGetValue(type, out var order))
            {
                _orders[type] = order = type.GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;
            }
            return order;
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return _objects.Where(g => !g._destroyed).ToList();
        }

        internal static void Register(GameObject go)
        {
            _objects.Add(go);
        }

        /// <summary>Calls a magic method by name, private ones of base classes too.</summary>
        internal static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            var key = (mb.GetType(), name);
            if (!_methods.TryGetValue(key, out var method))
            {
                for (var t = mb.GetType(); t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                _methods[key] = method;
            }
            if (method == null || mb._destroyed)
            {
                return null;
            }
            try
            {
                return method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { args.FirstOrDefault() });
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, an exception in a script is logged and the loop goes on.
                Debug.LogError(e.InnerException.ToString());
                return null;
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb._awoken)
            {
                mb._awoken = true;
                Call(mb, "Awake");
            }
            if (mb._enabled && !mb._onEnabled && mb.gameObject.activeInHierarchy && !mb._destroyed)
            {
                mb._onEnabled = true;
                Call(mb, "OnEnable");
            }
        }

        private static void Sleep(MonoBehaviour mb)
        {
            if (mb._onEnabled)
            {
                mb._onEnabled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                _behaviours.Add(mb);
                if (!_loading && c.gameObject.activeInHierarchy)
                {
                    Wake(mb);
                }
            }
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (_loading || go.activeInHierarchy == wasActive)
            {
                return;
            }
            foreach (var mb in go.AllComponents().OfType<MonoBehaviour>().ToList())
            {
                if (mb.gameObject.activeInHierarchy)
                {
                    Wake(mb);
                }
                else
                {
                    Sleep(mb);
                    StopCoroutines(mb);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && !_loading && mb.gameObject.activeInHierarchy)
            {
                if (mb._enabled)
                {
                    Wake(mb);
                }
                else
                {
                    Sleep(mb);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Coroutine { owner = owner };
            r.stack.Push(routine);
            _routines.Add(r);
            Step(r);
            return r;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            _routines.Where(r => ReferenceEquals(r.owner, owner)).ToList().ForEach(r => r.done = true);
        }

        private static bool Ready(Coroutine r)
        {
            if (r.owner == null)
            {
                r.done = true;
                return false;
            }
            switch (r.wait)
            {
                case WaitForSeconds _:
                    return Time.time >= r.resumeAt;
                case CustomYieldInstruction c:
                    return !c.keepWaiting;
                default:
                    return true;
            }
        }

        private static void Step(Coroutine r)
        {
            r.steppedFrame = Time.frameCount;
            while (!r.done && r.stack.Count > 0)
            {
                var top = r.stack.Peek();
                if (!top.MoveNext())
                {
                    r.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                r.wait = top.Current;
                if (r.wait is WaitForSeconds w)
                {
                    r.resumeAt = Time.time + w.seconds;
                }
                return;
            }
            r.done = true;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float rate)
        {
            _invokes.Add((owner, method, Time.time + time, rate));
        }

        internal static void CancelInvoke(MonoBehaviour owner)
        {
            _invokes.RemoveAll(i => ReferenceEquals(i.owner, owner));
        }

        internal static void Destroy(GameObject obj)
        {
            if (!(obj is null) && !obj._destroyed && !_toDestroy.Contains(obj))
            {
                _toDestroy.Add(obj);
            }
        }

        private static void DestroyNow(GameObject go)
        {
            if (go._destroyed)
            {
                return;
            }
            var components = go.AllComponents().ToList();
            foreach (var mb in components.OfType<MonoBehaviour>())
            {
                Sleep(mb);
            }
            foreach (var mb in components.OfType<MonoBehaviour>())
            {
                if (mb._awoken)
                {
                    Call(mb, "OnDestroy");
                }
                mb._destroyed = true;
                _behaviours.Remove(mb);
                StopCoroutines(mb);
                CancelInvoke(mb);
            }
            components.ForEach(c => c._destroyed = true);
            foreach (var g in go.Subtree().ToList())
            {
                g._destroyed = true;
                _objects.Remove(g);
            }
            go.transform._parent?._children.Remove(go.transform);
        }

        /// <summary>
        /// Copies a hierarchy: public and [SerializeField] fields are copied, and references to objects
        /// inside the original point at their copies. The copy wakes once it is whole.
        /// </summary>
        internal static GameObject Instantiate(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            bool loading = _loading;
            _loading = true;
            GameObject copy;
            try
            {
                copy = Clone(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.Where(p => p.Key is Component).ToList())
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            finally
            {
                _loading = loading;
            }
            copy.transform.SetParent(parent, false);
            copy._isAsset = false;
            if (!_loading && copy.activeInHierarchy)
            {
                copy.AllComponents().OfType<MonoBehaviour>().Where(b => b.gameObject.activeInHierarchy).ToList().ForEach(Wake);
            }
            return copy;
        }

        private static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go._activeSelf = source._activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source._components.Skip(1))
            {
                map[c] = go.AddComponent(c.GetType());
            }
            foreach (var child in source.transform._children)
            {
                Clone(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null || f.Name == "_enabled")
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Events.UnityEvent e:
                    return e.CopyFor(map);
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        array.SetValue(CopyValue(a.GetValue(i), map), i);
                    }
                    return array;
                default:
                    return value;
            }
        }
    }
}

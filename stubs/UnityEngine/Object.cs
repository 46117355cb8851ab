// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform, RectTransform) and its frame loop. Not the engine: a plain
// host with only the members the library calls, doing plain real work. EngineLoop.Step is the one
// added call; it stands for the engine running a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string _name = string.Empty;

        public virtual string name { get { return _name; } set { _name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Gives the bare name, while Unity's ToString adds the type in parentheses, as in "Canvas
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = GameObject.CloneTree(source, map);
            clone.transform.localPosition = source.transform.position;
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                Engine.CopyFields(pair.Key, pair.Value, map);
            }
            clone.SetActive(source.activeSelf);
            // The clone keeps the source's name, while Unity's Instantiate appends "(Clone)".
            return (T)map[original];
        }

        public static void Destroy(Object o)
        {
            // Destroys at once, while Unity's Destroy waits until the end of the current frame, so
            // in Unity the object still compares as live until then.
            if (o == null)
            {
                return;
            }
            var go = o as GameObject;
            if (go == null)
            {
                ((Component)o).gameObject.RemoveComponent((Component)o);
                return;
            }
            var tree = go.Tree().ToList();
            foreach (var g in tree)
            {
                g.destroyed = true;
            }
            go.transform.SetParent(null);
            foreach (var g in tree)
            {
                foreach (var c in g.components.Skip(1).ToList())
                {
                    g.RemoveComponent(c);
                }
                GameObject.all.Remove(g);
            }
        }

        public static void DestroyObject(Object o) { Destroy(o); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type type) { m_Type0 = type; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool _activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            all.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            _activeSelf = value;
            Engine.Refresh(this);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            if (type == typeof(RectTransform))
            {
                var rt = new RectTransform { gameObject = this };
                rt.TakeOver(transform);
                components[0] = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.Refresh(this, c);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            c.destroyed = true;
            Engine.Refresh(this, c);
            components.Remove(c);
        }

        public static GameObject Find(string path)
        {
            var names = path.TrimStart('/').Split(new[] { '/' }, 2);
            // Only root objects match the first name here, while Unity's Find without a slash
            // searches active objects at any depth.
            var root = all.FirstOrDefault(g => g.transform.parent == null && g.name == names[0] && g.activeInHierarchy);
            if (root == null || names.Length == 1)
            {
                return root;
            }
            var t = root.transform.Find(names[1]);
            return t != null ? t.gameObject : null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Engine.Send(components.ToList(), methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Engine.Send(Tree().SelectMany(g => g.components).ToList(), methodName, null) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
            {
                foreach (var g in child.gameObject.Tree())
                {
                    yield return g;
                }
            }
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name);
            clone._activeSelf = false;
            map[source] = clone;
            foreach (var c in source.components)
            {
                Component copy = c is Transform ? clone.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is RectTransform && !(copy is RectTransform))
                {
                    copy = clone.AddComponent(typeof(RectTransform));
                }
                if (!(c is Transform))
                {
                    copy.gameObject = clone;
                    clone.components.Add(copy);
                }
                map[c] = copy;
            }
            clone.transform.CopyFrom(source.transform);
            foreach (var child in source.transform.children)
            {
                var childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParent(clone.transform, false);
                childClone._activeSelf = child.gameObject._activeSelf;
            }
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage(methodName, options); }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; Engine.Refresh(gameObject, this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Starts even on an inactive object, while Unity refuses and logs an error in that
            // case.
            var co = new Coroutine(this, routine);
            if (co.Resume())
            {
                Engine.coroutines.Add(co);
            }
            return co;
        }
    }

    public sealed class Coroutine
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Alive { get { return owner != null && owner.gameObject.activeInHierarchy; } }

        // runs to the next yield; false once the routine is over
        internal bool Resume()
        {
            var until = waitFor as WaitUntil;
            if (until != null && !until.predicate())
            {
                return true;
            }
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                var nested = top.Current as IEnumerator;
                if (nested != null)
                {
                    stack.Push(nested);
                    continue;
                }
                // Any value other than an unmet WaitUntil or a nested IEnumerator, a Coroutine
                // included, resumes on the next frame, while Unity waits for a yielded coroutine
                // to finish.
                waitFor = top.Current;
                return true;
            }
            return false;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        private Vector3 _eulerAngles;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            // World position is the parent's position plus the local one, ignoring the rotation
            // and scale that Unity applies.
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Vector3 eulerAngles
        {
            get { return _eulerAngles; }
            set { _eulerAngles = new Vector3(Mathf.Repeat(value.x, 360), Mathf.Repeat(value.y, 360), Mathf.Repeat(value.z, 360)); }
        }

        public Transform parent { get { return _parent; } }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (_parent != null)
            {
                _parent.children.Remove(this);
            }
            _parent = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
            }
            Engine.Refresh(gameObject);
        }

        public void SetAsLastSibling()
        {
            if (_parent != null)
            {
                _parent.children.Remove(this);
                _parent.children.Add(this);
            }
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var n in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == n);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        internal virtual void CopyFrom(Transform source)
        {
            localPosition = source.localPosition;
            localScale = source.localScale;
            _eulerAngles = source._eulerAngles;
        }

        internal void TakeOver(Transform old)
        {
            CopyFrom(old);
            _parent = old._parent;
            if (_parent != null)
            {
                _parent.children[_parent.children.IndexOf(old)] = this;
            }
            children.AddRange(old.children);
            foreach (var c in children)
            {
                c._parent = this;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            // anchoredPosition is just localPosition, and rect is sizeDelta centred on the object;
            // in Unity that holds only with anchors together and the pivot at the centre, the
            // defaults.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

        /// <summary>
        /// Corners follow Unity's order, bottom-left then clockwise, but with no rotation or scale
        /// applied.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            Vector3 p = position;
            Rect r = rect;
            corners[0] = p + new Vector3(r.xMin, r.yMin, 0);
            corners[1] = p + new Vector3(r.xMin, r.yMax, 0);
            corners[2] = p + new Vector3(r.xMax, r.yMax, 0);
            corners[3] = p + new Vector3(r.xMax, r.yMin, 0);
        }

        internal override void CopyFrom(Transform source)
        {
            base.CopyFrom(source);
            var rt = source as RectTransform;
            if (rt != null)
            {
                sizeDelta = rt.sizeDelta;
            }
        }
    }

    // For an overlay canvas: the camera is null and a screen point is a world point.
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = (Vector2)screenPoint - (Vector2)rect.position;
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return worldPoint;
        }
    }

    /// <summary>The engine's frame loop, played by the host: one Step is one frame.</summary>
    public static class EngineLoop
    {
        public static void Step(float seconds)
        {
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += seconds;
            var behaviours = GameObject.all.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            var waiting = Engine.coroutines.ToList();
            foreach (var b in behaviours.Where(b => b.live && !b.started))
            {
                b.started = true;
                Engine.Call(b, "Start");
            }
            // Only Start and Update run here, while Unity also calls FixedUpdate and LateUpdate.
            foreach (var b in behaviours.Where(b => b.live && b.started))
            {
                Engine.Call(b, "Update");
            }
            foreach (var co in waiting)
            {
                if (!co.Alive || !Engine.Guard(co.Resume))
                {
                    Engine.coroutines.Remove(co);
                }
            }
        }
    }

    internal static class Engine
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Brings every behaviour of the object's tree (or the one given) to the state that the hierarchy asks:
        // Awake once when first active, then OnEnable; OnDisable when it stops being active and enabled; OnDestroy.
        internal static void Refresh(GameObject go, Component only = null)
        {
            foreach (var g in only != null ? new[] { go } : go.Tree().ToArray())
            {
                foreach (var b in (only != null ? new[] { only } : g.components.ToArray()).OfType<MonoBehaviour>())
                {
                    if (g.activeInHierarchy && !b.destroyed && !b.awoken)
                    {
                        b.awoken = true;
                        Call(b, "Awake");
                    }
                    if (g.activeInHierarchy && !b.destroyed && b.enabled && !b.live)
                    {
                        b.live = true;
                        Call(b, "OnEnable");
                    }
                    else if (b.live && !(g.activeInHierarchy && !b.destroyed && b.enabled))
                    {
                        b.live = false;
                        Call(b, "OnDisable");
                    }
                    if ((b.destroyed || g.destroyed) && b.awoken)
                    {
                        b.awoken = false;
                        Call(b, "OnDestroy");
                    }
                }
            }
        }

        internal static MethodInfo Find(Type type, string name)
        {
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var m = type.GetMethods(Members).FirstOrDefault(x => x.Name == name);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        internal static void Call(object target, string name)
        {
            var m = Find(target.GetType(), name);
            if (m != null)
            {
                Guard(() => m.Invoke(target, null) == null);
            }
        }

        // As the engine does, an exception in a script is logged and the frame goes on.
        internal static bool Guard(Func<bool> action)
        {
            try
            {
                return action();
            }
            catch (Exception e)
            {
                var inner = e is TargetInvocationException ? e.InnerException : e;
                Debug.LogException(inner);
                return false;
            }
        }

        internal static bool Send(List<Component> targets, string name, object value)
        {
            bool received = false;
            foreach (var c in targets.OfType<MonoBehaviour>())
            {
                var m = Find(c.GetType(), name);
                if (m != null && !c.destroyed)
                {
                    received = true;
                    var args = m.GetParameters().Length == 0 ? null : new[] { value };
                    Guard(() => m.Invoke(c, args) == null);
                }
            }
            return received;
        }

        // Instantiate: the clone's fields as the engine serializes them; references into the tree go to their clones.
        internal static void CopyFields(Object source, Object clone, Dictionary<Object, Object> map)
        {
            bool engineType = source.GetType().Assembly == typeof(Object).Assembly;
            for (var t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Members))
                {
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType);
                    if (engineType || serialized)
                    {
                        f.SetValue(clone, Map(f.GetValue(source), map));
                    }
                }
            }
            if (source is Behaviour)
            {
                ((Behaviour)clone).enabled = ((Behaviour)source).enabled;
            }
        }

        private static bool Serializable(Type t)
        {
            if (t.IsArray)
            {
                return Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            // A class that is not an Object, array or List counts as unserialized, so such a field
            // keeps the clone's default, while Unity copies fields of Serializable classes.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t);
        }

        private static object Map(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (o is not null)
            {
                return map.TryGetValue(o, out Object clone) ? clone : o;
            }
            if (value is Events.UnityEventBase)
            {
                // A UnityEvent comes back new and empty, while Unity keeps the persistent
                // listeners saved with the original.
                return Activator.CreateInstance(value.GetType());
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Map(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                {
                    copy.Add(Map(item, map));
                }
                return copy;
            }
            return value;
        }
    }
}

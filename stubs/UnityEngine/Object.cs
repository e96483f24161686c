// Stand-in for UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject:
// fake null for destroyed objects, deferred Destroy, Instantiate as a deep clone, lifecycle messages.
#pragma warning disable CS0660, CS0661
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
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        /// <summary>
        /// Gives only the name, unlike the engine, which appends the type in brackets, as in
        /// "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of the target's hierarchy even when the target is a child, unlike the
            // engine, which keeps only root objects and warns for others.
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                Cloner.CopyFields(so, copy, null);
                copy.name = so.name + "(Clone)";
                return (T)(Object)copy;
            }
            GameObject sourceObject = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject clone = Cloner.Clone(sourceObject, parent, out var map);
            if (original is GameObject) return (T)(Object)clone;
            return (T)map[original];
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var c in Engine.components)
            {
                if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy) return t;
            }
            return null;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            // Names the new instance after its type, unlike the engine, where an instance made
            // this way has an empty name.
            so.name = typeof(T).Name;
            return so;
        }
    }

    public sealed class GameObject : Object
    {
        internal Transform transformComponent;
        internal readonly List<Component> componentList = new List<Component>();
        internal bool active = true;
        internal bool keptOnLoad;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Any(t => Engine.NeedsRectTransform(t));
            transformComponent = rect ? new RectTransform() : new Transform();
            transformComponent.owner = this;
            componentList.Add(transformComponent);
            Engine.AddRoot(this);
            foreach (var t in components)
            {
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
            }
        }

        public Transform transform => transformComponent;
        public GameObject gameObject => this;
        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transformComponent; t != null; t = t.parentTransform)
                {
                    if (!t.owner.active) return false;
                }
                return !destroyed;
            }
        }

        /// <summary>
        /// Any string is accepted as a tag here, unlike the engine, which throws for a tag not
        /// defined in the project.
        /// </summary>
        public string tag { get => tagName; set => tagName = value; }
        /// <summary>
        /// Any int is stored, unlike the engine, which rejects layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool CompareTag(string t) => tagName == t;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool before = activeInHierarchy;
            active = value;
            bool after = activeInHierarchy;
            if (before && !after) Engine.Deactivate(this);
            else if (!before && after) Engine.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.type) == null) AddComponent(req.type);
            }
            if (Engine.NeedsRectTransform(type) && !(transformComponent is RectTransform)) Engine.MakeRectTransform(this);
            if (type == typeof(RectTransform)) return transformComponent;
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            componentList.Add(c);
            Engine.Register(c);
            if (activeInHierarchy) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in componentList)
            {
                if (c is T t && !c.destroyed) return t;
            }
            return default;
        }

        public Component GetComponent(Type type) => componentList.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) return;
            foreach (var c in go.componentList)
            {
                if (c is T t && !c.destroyed) result.Add(t);
            }
            foreach (var child in go.transformComponent.children.ToList()) Collect(child.owner, includeInactive, result);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken, started, enabledCalled;

        public GameObject gameObject => owner;
        public Transform transform => owner.transformComponent;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; set => owner.tag = value; }

        public bool CompareTag(string t) => owner.CompareTag(t);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);

        internal virtual bool IsEnabled => true;
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (owner != null && owner.activeInHierarchy && awoken)
                {
                    if (value) Engine.Wake(this);
                    else Engine.DisableComponent(this);
                }
            }
        }

        internal override bool IsEnabled => enabledValue;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        public void StopAllCoroutines()
        {
            foreach (var c in coroutines.ToList()) c.Stop();
            coroutines.Clear();
        }
    }

    /// <summary>Copies the serialized state of an object tree, as the engine's Instantiate does.</summary>
    static class Cloner
    {
        public static GameObject Clone(GameObject source, Transform parent, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            bool wasLoading = Engine.loading;
            Engine.loading = true;
            GameObject root;
            try
            {
                root = CloneTree(source, map, pairs);
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
                foreach (var (from, to) in pairs) CopyFields(from, to, map);
            }
            finally
            {
                Engine.loading = wasLoading;
            }
            if (!wasLoading && root.activeInHierarchy) Engine.Activate(root);
            return root;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.active = source.active;
            map[source] = copy;
            source.transform.CopyTo(copy.transform);
            map[source.transform] = copy.transform;
            foreach (var c in source.componentList.Where(c => !(c is Transform) && !c.destroyed).ToList())
            {
                var existing = copy.componentList.FirstOrDefault(x => x.GetType() == c.GetType() && !map.ContainsValue(x));
                var cc = existing ?? copy.AddComponent(c.GetType());
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (var child in source.transform.children.ToList())
            {
                var childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        public static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Copies every instance field that is public, marked SerializeField or
                    // declared in this assembly. Unlike the engine, public fields of types it does
                    // not serialize, such as dictionaries, are copied too.
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.DeclaringType.Assembly == typeof(Object).Assembly;
                    if (!serialized || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), true)) continue;
                    if (f.DeclaringType.Assembly == typeof(Object).Assembly && (f.Name == "owner" || f.Name == "awoken" || f.Name == "started"
                        || f.Name == "enabledCalled" || f.Name == "destroyed")) continue;
                    if (t == typeof(MonoBehaviour) || typeof(Transform).IsAssignableFrom(t)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map != null && map.TryGetValue(o, out var m) ? m : o;
            if (value is Events.UnityEvent e) return e.Copy();
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Any other reference, such as an instance of a [Serializable] class, is shared by
            // original and clone, unlike the engine, which gives the clone its own copy.
            return value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}

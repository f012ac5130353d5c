// Stand-in for Unity (UnityEngine): objects, components, the transform hierarchy and Instantiate.
// Not the engine: it holds the state that the game's scripts read and write, in one process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Object, GameObject, Component and Transform. Each new GameObject adds
    /// itself to Engine.objects. Null checks treat destroyed objects as null. Instantiate
    /// deep-copies a hierarchy and remaps references that point inside it. Transform derives world
    /// position and rotation by walking up its parents.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { }

    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (IsNull(a) && IsNull(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Gives only the name, while Unity's ToString adds the type in parentheses.
        /// </summary>
        public override string ToString() => name;

        public static void Destroy(Object obj, float t = 0) => Engine.Destroy(obj, t);

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Clone(original, null, t => { t.position = position; t.rotation = rotation; });

        static T Clone<T>(T original, Transform parent, Action<Transform> place) where T : Object
        {
            // Only a GameObject or a Component can be cloned here, while Unity's Instantiate also
            // copies other Objects such as a ScriptableObject.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, false);
            place?.Invoke(copy.transform);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields(pair.Key, pair.Value, map);
            Engine.AwakeHierarchy(copy);
            return (T)map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeSelfValue = source.activeSelf;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (Transform child in source.transform.children)
                CloneHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        // Copies the fields Unity serializes: public or [SerializeField], of serializable types.
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && Serializable(f.FieldType))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        /// <summary>
        /// Any struct counts as serializable here, while Unity copies a custom struct only when it
        /// carries [Serializable].
        /// </summary>
        static bool Serializable(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType
            || typeof(Object).IsAssignableFrom(t) || (t.IsArray && Serializable(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]))
            || (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t));

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string or ValueType: return value;
                case Array a:
                    Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list:
                    var copy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list) copy.Add(CopyValue(item, map));
                    return copy;
                default:
                    object instance = Activator.CreateInstance(value.GetType());
                    CopyFields(value, instance, map);
                    return instance;
            }
        }
    }

    public class ScriptableObject : Object { }
    public class Texture2D : Object { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true, isPrefab;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.objects.Add(this);
            foreach (Type type in components.Where(c => c != typeof(RectTransform))) AddComponent(type);
        }

        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        // Part of the running scene: not a prefab, not destroyed.
        internal bool InScene => !destroyed && !transform.root.gameObject.isPrefab;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            if (value) Engine.AwakeHierarchy(this);
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            Component component = Attach((Component)Activator.CreateInstance(type));
            Engine.Awake(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, found);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.GetComponent<T>() is T found) return found;
            return default;
        }

        /// <summary>
        /// Compares whole names only, while Unity's Find also reads a name with slashes as a path
        /// down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.ActiveObjects.FirstOrDefault(o => o.name == name);
        /// <summary>
        /// A tag that is not defined just finds nothing in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.ActiveObjects.FirstOrDefault(o => o.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.ActiveObjects.Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        /// <summary>
        /// Setting this only stores the flag, while in Unity it also calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class Transform : Component
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentValue; set => SetParent(value); }
        public Transform root => parentValue == null ? this : parentValue.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Looks only at direct children by name, while Unity's Transform.Find also accepts a
        /// slash-separated path.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
        /// <summary>
        /// A root object reports 0 here and ignores SetSiblingIndex, while Unity orders root
        /// objects within their scene.
        /// </summary>
        public int GetSiblingIndex() => parentValue == null ? 0 : parentValue.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(Math.Min(index, parentValue.children.Count), this);
        }

        /// <summary>
        /// With worldPositionStays the stub keeps world position and rotation but leaves localScale
        /// unchanged, while Unity also adjusts the scale.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            parentValue?.children.Remove(this);
            parentValue = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) { position = p; rotation = r; }
        }

        // A UI root under a 3D object stays in screen space, as a screen-space canvas does.
        Transform space => this is RectTransform && !(parentValue is RectTransform) ? null : parentValue;
        Vector3 lossyScale => space == null ? localScale : Vector3.Scale(space.lossyScale, localScale);
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Vector3.Scale(Quaternion.Inverse(rotation) * (p - position), lossyScale.Inverse());
        internal Vector3 InverseTransformVector(Vector3 v) => Vector3.Scale(Quaternion.Inverse(rotation) * v, lossyScale.Inverse());

        public Vector3 position
        {
            get => space == null ? localPosition : space.TransformPoint(localPosition);
            set => localPosition = space == null ? value : space.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => space == null ? localRotation : space.rotation * localRotation;
            set => localRotation = space == null ? value : Quaternion.Inverse(space.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
        public void Translate(Vector3 translation) => position += rotation * translation;
    }

    public class RectTransform : Transform { }
}

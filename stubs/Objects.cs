// Stand-in for the Unity engine's UnityEngine namespace: Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject, Transform and RectTransform, with Instantiate and Destroy.
// Not the engine; just enough for the game's scripts to run in a console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

/// <summary>
/// Imitates Unity's object model in plain memory: each GameObject keeps its Transform at the front
/// of its component list, parent links form the hierarchy, and root objects sit in the player
/// loop's root list. A destroyed flag, which the player loop sets, is what makes an object read as
/// null. Activation changes, enabling and added behaviours report to the player loop, which sends
/// the life-cycle messages. Instantiate builds a detached copy of the whole tree, copies fields by
/// reflection while remapping references that point inside the tree, and then attaches and
/// activates the copy.
/// </summary>
public class Object
{
    [NonSerialized] string objectName = "";
    [NonSerialized] internal bool destroyed;

    public virtual string name { get => objectName; set => objectName = value; }

    // A destroyed object compares equal to null, as in Unity.
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (IsNull(a) && IsNull(b));
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);
    public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
    public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
    public override string ToString() => $"{name} ({GetType().Name})";
    static bool IsNull(Object o) => o is null || o.destroyed;

    public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null, false, default, default);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent, false, default, default);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Instantiate(original, null, true, position, rotation);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Cloner.Instantiate(original, parent, true, position, rotation);

    // Takes effect at the end of the frame.
    public static void Destroy(Object obj) => PlayerLoop.QueueDestroy(obj);
}

public class ScriptableObject : Object
{
    /// <summary>
    /// Unlike Unity, which sends Awake and OnEnable to a new ScriptableObject, this stub only
    /// constructs the instance, and no message reaches it.
    /// </summary>
    public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
}

public sealed class GameObject : Object
{
    [NonSerialized] internal readonly List<Component> components = new();
    [NonSerialized] internal Transform tr;
    [NonSerialized] internal bool active = true;

    public GameObject(string name) : this(name, false, true) { }

    public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, true)
    {
        foreach (Type type in components)
            if (!typeof(Transform).IsAssignableFrom(type))
                AddComponent(type);
    }

    // A detached object is not in the scene yet (Instantiate attaches it after copying).
    internal GameObject(string name, bool rect, bool inScene)
    {
        this.name = name;
        tr = rect ? new RectTransform() : new Transform();
        tr.go = this;
        components.Add(tr);
        if (inScene)
            PlayerLoop.roots.Add(this);
    }

    public Transform transform => tr;
    public bool activeSelf => active;
    public bool activeInHierarchy => active && !destroyed && (tr.parentT is null || tr.parentT.go.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (active == value)
            return;
        bool was = activeInHierarchy;
        active = value;
        PlayerLoop.HierarchyChanged(this, was);
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

    // Depth first, self first; inactive objects only when asked.
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        List<T> found = new();
        void Collect(GameObject go)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.tr.children)
                Collect(child.go);
        }
        Collect(this);
        return found.ToArray();
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        if (typeof(Transform).IsAssignableFrom(type))
        {
            // As in Unity, adding a RectTransform turns the object's Transform into one.
            if (type == typeof(RectTransform) && tr is not RectTransform)
            {
                RectTransform rect = new RectTransform { go = this };
                rect.TakeOver(tr);
                components[0] = tr = rect;
            }
            return tr;
        }
        Component c = (Component)Activator.CreateInstance(type, true);
        c.go = this;
        components.Add(c);
        if (c is MonoBehaviour b && activeInHierarchy)
            PlayerLoop.Wake(b);
        return c;
    }
}

public class Component : Object
{
    [NonSerialized] internal GameObject go;

    public GameObject gameObject => go;
    public Transform transform => go.tr;
    public override string name { get => go.name; set => go.name = value; }

    public T GetComponent<T>() => go.GetComponent<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

    // Self first, then up the parents.
    public T GetComponentInParent<T>()
    {
        // Unity's GetComponentInParent without arguments skips inactive objects, but this walk
        // checks every parent whether it is active or not.
        for (Transform t = go.tr; t is not null; t = t.parentT)
            if (t.go.GetComponent<T>() is T found)
                return found;
        return default;
    }
}

public class Behaviour : Component
{
    bool isEnabled = true;

    public bool enabled
    {
        get => isEnabled;
        set
        {
            if (isEnabled == value)
                return;
            isEnabled = value;
            if (this is MonoBehaviour b)
                PlayerLoop.EnabledChanged(b);
        }
    }

    public bool isActiveAndEnabled => isEnabled && go != null && go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    // awoken: Awake ran; live: OnEnable ran and OnDisable has not since.
    [NonSerialized] internal bool awoken, live, started, startQueued;
}

// World position = parent's world position + local position; the parents' rotation and scale
// are ignored for positions. World rotation is the chain of local rotations.
public class Transform : Component
{
    [NonSerialized] internal Transform parentT;
    [NonSerialized] internal readonly List<Transform> children = new();

    internal Transform() { }

    public Transform parent => parentT;
    public int childCount => children.Count;
    /// <summary>
    /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity throws
    /// a UnityException.
    /// </summary>
    public Transform GetChild(int index) => children[index];

    public Vector3 localPosition { get; set; }
    public Vector3 localScale { get; set; } = Vector3.one;
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value.x, value.y, value.z); }

    public Vector3 position
    {
        get => parentT is null ? localPosition : parentT.position + localPosition;
        set => localPosition = parentT is null ? value : value - parentT.position;
    }

    public Quaternion rotation
    {
        get => parentT is null ? localRotation : parentT.rotation * localRotation;
        set => localRotation = parentT is null ? value : parentT.rotation.Inverse() * value;
    }

    public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation *= Quaternion.Euler(xAngle, yAngle, zAngle);

    public void SetParent(Transform parent, bool worldPositionStays = true)
    {
        if (ReferenceEquals(parent, parentT))
            return;
        Vector3 worldPos = position;
        Quaternion worldRot = rotation;
        bool was = go.activeInHierarchy;
        Detach();
        Attach(parent);
        if (worldPositionStays)
        {
            position = worldPos;
            rotation = worldRot;
        }
        PlayerLoop.HierarchyChanged(go, was);
    }

    internal void Detach()
    {
        if (parentT is null)
            PlayerLoop.roots.Remove(go);
        else
            parentT.children.Remove(this);
        parentT = null;
    }

    internal void Attach(Transform parent)
    {
        parentT = parent;
        if (parent is null)
            PlayerLoop.roots.Add(go);
        else
            parent.children.Add(this);
    }

    // Used when a RectTransform replaces a plain Transform in place.
    internal void TakeOver(Transform old)
    {
        (localPosition, localRotation, localScale, parentT) = (old.localPosition, old.localRotation, old.localScale, old.parentT);
        children.AddRange(old.children);
        children.ForEach(child => child.parentT = this);
        if (parentT is not null)
            parentT.children[parentT.children.IndexOf(old)] = this;
    }
}

// Anchors and pivot are the centre: anchoredPosition is localPosition's x and y.
public sealed class RectTransform : Transform
{
    public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }

    public Vector2 sizeDelta { get; set; }
    public Rect rect => new(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
}

// Instantiate's deep copy: fields are copied the way Unity serializes them.
static class Cloner
{
    static readonly Assembly Engine = typeof(Object).Assembly;
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    internal static T Instantiate<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
    {
        // Unity can instantiate any Object, ScriptableObjects included, but this stub accepts only
        // GameObjects and components and throws for anything else.
        GameObject source = original as GameObject ?? (original as Component)?.go
            ?? throw new NotSupportedException("Instantiate supports GameObjects and components only");
        Dictionary<Object, Object> map = new(ReferenceEqualityComparer.Instance);
        List<(Component from, Component to)> pairs = new();
        GameObject copy = CopyTree(source, map, pairs);
        copy.name = source.name + "(Clone)";
        foreach ((Component from, Component to) in pairs)
            CopyFields(from, to, map, 0);

        // No parent given: a root at the original's world placement.
        if (parent is null && !place)
            (place, position, rotation) = (true, source.tr.position, source.tr.rotation);
        copy.tr.Attach(parent);
        if (place)
            (copy.tr.position, copy.tr.rotation) = (position, rotation);
        if (copy.activeInHierarchy)
            PlayerLoop.Activate(copy);
        return (T)map[original];
    }

    static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
    {
        GameObject go = new(source.name, source.tr is RectTransform, false) { active = source.active };
        map[source] = go;
        map[source.tr] = go.tr;
        pairs.Add((source.tr, go.tr));
        foreach (Component c in source.components.Where(c => c is not Transform))
        {
            Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
            copy.go = go;
            go.components.Add(copy);
            map[c] = copy;
            pairs.Add((c, copy));
        }
        foreach (Transform child in source.tr.children)
        {
            Transform childCopy = CopyTree(child.go, map, pairs).tr;
            childCopy.parentT = go.tr;
            go.tr.children.Add(childCopy);
        }
        return go;
    }

    // Stand-in fields are copied unless [NonSerialized]; game fields only when public or
    // [SerializeField], and of a type Unity serializes.
    static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
    {
        for (Type type = from.GetType(); type != null && type != typeof(object); type = type.BaseType)
        {
            bool engine = type.Assembly == Engine;
            foreach (FieldInfo f in type.GetFields(Fields))
            {
                if (f.IsDefined(typeof(NonSerializedAttribute)))
                    continue;
                if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType)))
                    continue;
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
            }
        }
    }

    static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
    {
        switch (value)
        {
            case null:
                return null;
            case Object o:
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            case Events.UnityEventBase e:
                // Unity's Instantiate carries a UnityEvent's persistent listeners over to the
                // copy, but this stub makes a new instance of the same type through its
                // constructor and copies no listeners.
                return Activator.CreateInstance(e.GetType(), true);
            case Array array:
                Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    arrayCopy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return arrayCopy;
        }
        Type type = value.GetType();
        if (IsList(type))
        {
            IList list = (IList)Activator.CreateInstance(type);
            foreach (object item in (IList)value)
                list.Add(CopyValue(item, map, depth));
            return list;
        }
        if (IsPlainSerializable(type) && depth < 10)
        {
            // A struct arrives boxed (already a copy); a class gets a fresh instance.
            object copy = type.IsValueType ? value : CreatePlain(type);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }
        return value;
    }

    static object CreatePlain(Type type) =>
        type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(type, true)
            : RuntimeHelpers.GetUninitializedObject(type);

    static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

    static bool IsPlainSerializable(Type t) =>
        t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsPrimitive && !t.IsEnum
        && t.Assembly != Engine && (t.Namespace == null || !t.Namespace.StartsWith("System"));

    static bool Serializable(Type t) =>
        t.IsPrimitive || t.IsEnum || t == typeof(string)
        || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)
        || (t.IsValueType && t.Assembly == Engine)
        || (t.IsArray && t.GetArrayRank() == 1 && Serializable(t.GetElementType()))
        || (IsList(t) && Serializable(t.GetGenericArguments()[0]))
        || IsPlainSerializable(t);
}

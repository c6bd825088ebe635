// Stand-in for the engine's object model (not the real engine): Object, GameObject, Component,
// Behaviour, MonoBehaviour with its messages and coroutines, and the serialising Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
#pragma warning disable SYSLIB0050 // [Serializable]/[NonSerialized] flags are what the engine's serialiser reads

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

public class Object
{
    string _name = "";
    internal bool destroyed;
    public virtual string name { get => _name; set => _name = value; }
    internal static bool Dead(Object o) => (object)o == null || o.destroyed;
    public static implicit operator bool(Object o) => !Dead(o);
    public static bool operator ==(Object a, Object b)
    {
        bool an = (object)a == null, bn = (object)b == null;
        return an && bn || (an ? b.destroyed : bn ? a.destroyed : ReferenceEquals(a, b));
    }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => ReferenceEquals(this, o);
    public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

    public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, (position, rotation));
    public static void Destroy(Object obj, float t = 0) { if (obj) EngineHost.destroyQueue.Add((obj, Time.now + t)); }
    public static void DontDestroyOnLoad(Object target)
    {
        // The root of the given object's hierarchy is marked to survive loads, even when a child
        // is passed. Unity keeps only root GameObjects this way and logs a warning for a non-root
        // object.
        var g = target as GameObject ?? (target as Component)?.gameObject;
        if (g) g.transform.root.gameObject.keep = true;
    }
    public static T FindObjectOfType<T>() where T : Object { var a = FindObjectsOfType<T>(); return a.Length > 0 ? a[0] : null; }
    public static T[] FindObjectsOfType<T>() where T : Object
    {
        var r = new List<T>();
        foreach (var g in EngineHost.objects.ToArray())
            if (g.activeInHierarchy) { if (g is T gt) r.Add(gt); foreach (var c in g.comps) if (c is T t) r.Add(t); }
        return r.ToArray();
    }

    internal static void DestroyNow(Object o, bool callbacks)
    {
        if (Dead(o)) return;
        if (o is GameObject g)
        {
            if (callbacks && g.activeInHierarchy) GameObject.Deactivated(g);
            Kill(g, callbacks);
            g.transform.parentT?.children.Remove(g.transform);
        }
        else if (o is Component c)
        {
            // Destroying a Transform is silently ignored here, whereas Unity logs an error saying
            // a Transform cannot be destroyed.
            if (c is Transform) return;
            if (c is MonoBehaviour mb) { EngineHost.StopAll(mb); if (callbacks) { EngineHost.Disable(mb); if (mb.awoken) EngineHost.Call(mb, "OnDestroy"); } }
            c.destroyed = true; c.gameObject.comps.Remove(c);
        }
        else o.destroyed = true;
    }
    static void Kill(GameObject g, bool callbacks)
    {
        foreach (var ch in g.transform.children.ToArray()) Kill(ch.gameObject, callbacks);
        foreach (var c in g.comps.ToArray())
            if (c is MonoBehaviour mb) { EngineHost.StopAll(mb); if (callbacks && mb.awoken) EngineHost.Call(mb, "OnDestroy"); }
        foreach (var c in g.comps) c.destroyed = true;
        g.destroyed = true; EngineHost.objects.Remove(g);
    }

    // Instantiate: copies the hierarchy, then the serialised fields, remapping references inside it.
    static T Clone<T>(T orig, Transform parent, (Vector3, Quaternion)? at) where T : Object
    {
        if (Dead(orig)) throw new ArgumentException("The Object you want to instantiate is null.");
        var src = orig as GameObject ?? (orig as Component)?.gameObject;
        // An Object that is neither a GameObject nor a Component is copied shallowly, so its
        // reference fields such as lists are shared with the original. Unity's Instantiate copies
        // the serialised fields of such an asset into new values.
        if (src == null) { var o = (Object)orig.MemberwiseClone(); o.name = orig.name + "(Clone)"; return (T)o; }
        var map = new Dictionary<Object, Object>();
        var root = CloneGo(src, map, null);
        foreach (var kv in map) if (kv.Key is Component) CopyFields(kv.Key, kv.Value, kv.Key.GetType(), map, 0);
        root.name = src.name + "(Clone)";
        Transform rt = root.transform, st = src.transform;
        if (parent != null) { rt.parentT = parent; parent.children.Add(rt); }
        else { rt.lp = st.position; rt.lr = st.rotation; }
        if (at.HasValue) { rt.position = at.Value.Item1; rt.rotation = at.Value.Item2; }
        if (root.activeInHierarchy) GameObject.Activated(root);
        return (T)map[orig];
    }
    static GameObject CloneGo(GameObject s, Dictionary<Object, Object> map, Transform parent)
    {
        var g = new GameObject(s.name, s.transform is RectTransform) { layer = s.layer, tag = s.tag, activeSelf0 = s.activeSelf0 };
        Transform st = s.transform, gt = g.transform;
        map[s] = g; map[st] = gt;
        gt.lp = st.lp; gt.lr = st.lr; gt.ls = st.ls;
        if (parent != null) { gt.parentT = parent; parent.children.Add(gt); }
        foreach (var c in s.comps) if (!(c is Transform)) map[c] = g.AddRaw(c.GetType());
        foreach (var ch in st.children) CloneGo(ch.gameObject, map, gt);
        return g;
    }
    static void CopyFields(object src, object dst, Type t, Dictionary<Object, Object> map, int depth)
    {
        foreach (var f in SerialisedFields(t, typeof(object)))
            f.SetValue(dst, Copy(f.GetValue(src), map, depth));
    }
    // The fields the serialiser keeps: public or [SerializeField], not [NonSerialized] or readonly, of a serialisable type.
    static IEnumerable<FieldInfo> SerialisedFields(Type t, Type stop)
    {
        for (; t != null && t != stop; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Ser(f.FieldType))
                    yield return f;
    }
    static bool Ser(Type t)
    {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
        if (t.IsArray) return t.GetArrayRank() == 1 && Ser(t.GetElementType());
        if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Ser(t.GetGenericArguments()[0]);
        if (t.Assembly == typeof(Object).Assembly) return t.IsValueType || S(t);
        return S(t) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
    }
    static bool S(Type t) => (t.Attributes & TypeAttributes.Serializable) != 0;
    // The serialiser gives every serialised list or array field an empty one, never null.
    internal static void EmptyLists(object c)
    {
        foreach (var f in SerialisedFields(c.GetType(), typeof(MonoBehaviour)))
            if ((f.FieldType.IsArray || f.FieldType.IsGenericType) && f.GetValue(c) == null)
                f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
    }
    static object Copy(object v, Dictionary<Object, Object> map, int depth)
    {
        if (v == null) return null;
        if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
        var t = v.GetType();
        if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
        if (v is Array a)
        {
            var n = Array.CreateInstance(t.GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth), i);
            return n;
        }
        if (v is IList l) { var n = (IList)Activator.CreateInstance(t); foreach (var e in l) n.Add(Copy(e, map, depth)); return n; }
        if (depth > 10) return null;
        var c = !t.IsValueType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        CopyFields(v, c, t, map, depth + 1);
        return c;
    }
}

public sealed class GameObject : Object
{
    internal readonly List<Component> comps = new List<Component>();
    internal bool activeSelf0 = true, asset, keep;
    public Transform transform { get; }
    public int layer;
    public string tag = "Untagged";
    public GameObject(string name) : this(name, false) { }
    public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
    {
        foreach (var t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
    }
    internal GameObject(string name, bool rect)
    {
        this.name = name;
        transform = rect ? new RectTransform() : new Transform();
        transform.go = this; comps.Add(transform);
        EngineHost.objects.Add(this);
    }
    public GameObject gameObject => this;
    public bool activeSelf => activeSelf0;
    public bool activeInHierarchy => !destroyed && activeSelf0 && (transform.parentT == null ? !asset : transform.parentT.go.activeInHierarchy);
    bool ActiveChain => activeSelf0 && (transform.parentT == null || transform.parentT.go.ActiveChain);
    public void SetActive(bool value)
    {
        if (activeSelf0 == value) return;
        bool was = activeInHierarchy; activeSelf0 = value; bool now = activeInHierarchy;
        if (was && !now) Deactivated(this); else if (!was && now) Activated(this);
    }
    static void Walk(GameObject g, Action<MonoBehaviour> f)
    {
        foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) f(mb);
        foreach (var ch in g.transform.children.ToArray()) if (ch.go.activeSelf0) Walk(ch.go, f);
    }
    internal static void Activated(GameObject g) => Walk(g, EngineHost.Enable);
    internal static void Deactivated(GameObject g) => Walk(g, mb => { EngineHost.StopAll(mb); EngineHost.Disable(mb); });

    internal Component AddRaw(Type t)
    {
        var c = (Component)Activator.CreateInstance(t, true);
        c.go = this; comps.Add(c);
        if (c is MonoBehaviour mb) { EngineHost.behaviours.Add(mb); EmptyLists(mb); }
        return c;
    }
    public Component AddComponent(Type t)
    {
        var c = AddRaw(t);
        if (c is MonoBehaviour mb && activeInHierarchy) EngineHost.Enable(mb);
        return c;
    }
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
    public T GetComponentInChildren<T>(bool includeInactive = false) { var a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default; }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var r = new List<T>();
        if (includeInactive || ActiveChain) Collect(this, includeInactive, r);
        return r.ToArray();
    }
    static void Collect<T>(GameObject g, bool all, List<T> r)
    {
        foreach (var c in g.comps) if (c is T t) r.Add(t);
        foreach (var ch in g.transform.children) if (all || ch.go.activeSelf0) Collect(ch.go, all, r);
    }
    public T GetComponentInParent<T>()
    {
        for (var t = transform; t != null; t = t.parentT) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
        return default;
    }
    public void SendMessage(string methodName, object value = null)
    {
        if (!activeInHierarchy) return;
        bool found = false;
        foreach (var c in comps.ToArray())
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
            MethodInfo best = null;
            for (var t = c.GetType(); t != null && best == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == methodName && m.GetParameters().Length <= 1 && (best == null || m.GetParameters().Length == (value == null ? 0 : 1))) best = m;
            if (best == null) continue;
            found = true;
            var ps = best.GetParameters(); object a = value;
            // A string argument is parsed into an enum or converted to a numeric or other
            // parameter type. Unity's SendMessage does no such parsing, so a mismatched argument
            // type fails there.
            if (ps.Length == 1 && a is string s && ps[0].ParameterType != typeof(string) && ps[0].ParameterType != typeof(object))
                a = ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, s) : Convert.ChangeType(s, ps[0].ParameterType, CultureInfo.InvariantCulture);
            else if (ps.Length == 1 && a == null && ps[0].ParameterType.IsValueType) a = Activator.CreateInstance(ps[0].ParameterType);
            var r = EngineHost.Invoke(best, mb, ps.Length == 0 ? null : new[] { a });
            if (r is IEnumerator e) mb.StartCoroutine(e);
        }
        if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }
    /// <summary>
    /// Only exact names of active objects are matched. Unlike Unity's GameObject.Find, a path with
    /// '/' separators is not walked through the hierarchy.
    /// </summary>
    public static GameObject Find(string name)
    {
        foreach (var g in EngineHost.objects) if (g.name == name && g.activeInHierarchy) return g;
        return null;
    }
}

public class Component : Object
{
    internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go.transform;
    /// <summary>
    /// Only the getter is overridden, so assigning name on a component sets the component's own
    /// unused field. In Unity, setting a component's name renames its GameObject.
    /// </summary>
    public override string name => go.name;
    public T GetComponent<T>() => go.GetComponent<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
}

public class Behaviour : Component
{
    [SerializeField] internal bool m_Enabled = true;
    public bool enabled
    {
        get => m_Enabled;
        set
        {
            if (m_Enabled == value) return;
            m_Enabled = value;
            if (!(this is MonoBehaviour mb) || !go.activeInHierarchy) return;
            if (value) EngineHost.Enable(mb); else EngineHost.Disable(mb);
        }
    }
    public bool isActiveAndEnabled => m_Enabled && !destroyed && go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, live, started;
    public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCo(this, routine);
    public void StopCoroutine(IEnumerator routine) { foreach (var c in EngineHost.coroutines) if (c.owner == this && c.root == routine) c.done = true; }
    public static void print(object message) => Debug.Log(message);
}

public class YieldInstruction { }
public sealed class WaitForEndOfFrame : YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
public abstract class CustomYieldInstruction : YieldInstruction, IEnumerator
{
    public abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;
    public virtual void Reset() { }
}
public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner; internal IEnumerator root;
    internal readonly List<IEnumerator> stack = new List<IEnumerator>();
    internal double until = -1; internal bool eof, done; internal Coroutine wait; internal int frame;
}

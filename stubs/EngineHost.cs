// Stand-in for the engine's player loop (not the real engine): the host registers scene builders,
// loads them and advances frames; Start/Update, coroutines, tweens and end-of-frame work run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public static class EngineHost
{
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
    static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
    static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    static bool building;
    internal static bool endOfFrame;
    static int queued = -1;

    public static void RegisterScene(string name, Action build) => scenes.Add((name, build));
    public static void LoadScene(string name)
    {
        int i = scenes.FindIndex(s => s.name == name);
        if (i < 0) throw new ArgumentException("Scene '" + name + "' is not registered");
        LoadScene(i);
    }
    public static void LoadScene(int index)
    {
        foreach (var g in objects.ToArray())
            if (!g.destroyed && g.transform.parentT == null && !g.asset && !g.keep) Object.DestroyNow(g, true);
        Application.loadedLevelName = scenes[index].name;
        building = true;
        try { scenes[index].build(); }
        finally { building = false; }
        var seen = new HashSet<MonoBehaviour>();
        foreach (var mb in pending.ToArray()) if (seen.Add(mb) && !mb.destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
        pending.Clear();
    }
    internal static void QueueLoad(int index)
    {
        if (index < 0 || index >= scenes.Count) Debug.LogError("Level couldn't be loaded because it has not been added to the build settings.");
        else queued = index;
    }
    internal static void QueueLoad(string name) => QueueLoad(scenes.FindIndex(s => s.name == name));

    public static T AsPrefab<T>(T obj) where T : Object
    {
        var g = obj as GameObject ?? (obj as Component).gameObject;
        bool was = g.activeInHierarchy; g.asset = true;
        if (was) GameObject.Deactivated(g);
        return obj;
    }

    /// <summary>
    /// Only Start, Update, LateUpdate and coroutine steps run in a frame. Unlike Unity's player
    /// loop, there is no FixedUpdate, physics step, OnGUI or rendering callback.
    /// </summary>
    public static void Frame(float dt)
    {
        Time.frameCount++;
        Time.deltaTime = dt * Time.timeScale;
        Time.now += Time.deltaTime; Time.realNow += dt;
        foreach (var mb in behaviours.ToArray())
            if (mb.awoken && !mb.started && mb.isActiveAndEnabled)
            {
                mb.started = true;
                if (Call(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
            }
        Each("Update");
        foreach (var c in coroutines.ToArray())
            if (!c.done && !c.eof && c.frame != Time.frameCount && (c.until < 0 || Time.now >= c.until) && (c.wait == null || c.wait.done)) Step(c);
        DG.Tweening.DOTween.ManualTick(Time.deltaTime, dt);
        Each("LateUpdate");
        endOfFrame = true;
        foreach (var c in coroutines.ToArray()) if (!c.done && c.eof) Step(c);
        endOfFrame = false;
        coroutines.RemoveAll(c => c.done);
        foreach (var d in destroyQueue.ToArray())
            if (d.at <= Time.now) { destroyQueue.Remove(d); Object.DestroyNow(d.obj, true); }
        behaviours.RemoveAll(b => b.destroyed);
        if (queued >= 0) { int i = queued; queued = -1; LoadScene(i); }
        Input.EndFrame();
    }
    static void Each(string message)
    {
        foreach (var mb in behaviours.ToArray()) if (mb.started && mb.isActiveAndEnabled) Call(mb, message);
    }
    public static void Run(float seconds, float dt = 1 / 60f)
    {
        double end = Time.realNow + seconds - 1e-6;
        while (Time.realNow < end) Frame(dt);
    }

    public static void Reset()
    {
        foreach (var g in objects.ToArray()) Object.DestroyNow(g, false);
        objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear(); pending.Clear(); scenes.Clear();
        queued = -1; building = false;
        Resources.assets.Clear();
        DG.Tweening.DOTween.KillAll();
        NotificationCenter.Reset();
        Time.now = Time.realNow = 0; Time.frameCount = 0; Time.timeScale = 1; Time.deltaTime = 0;
        Input.Clear(); Social.Reset();
        Application.loadedLevelName = "";
    }

    // Messages: Awake/OnEnable (deferred while a scene builder runs), called by reflection.
    internal static void Enable(MonoBehaviour mb)
    {
        if (building) { pending.Add(mb); return; }
        if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
        if (!mb.destroyed && !mb.live && mb.isActiveAndEnabled) { mb.live = true; Call(mb, "OnEnable"); }
    }
    internal static void Disable(MonoBehaviour mb) { if (mb.live) { mb.live = false; Call(mb, "OnDisable"); } }
    internal static object Call(MonoBehaviour mb, string name)
    {
        var t = mb.GetType();
        if (!methods.TryGetValue((t, name), out var m))
        {
            for (var b = t; b != null && m == null; b = b.BaseType)
                m = b.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            methods[(t, name)] = m;
        }
        return m == null ? null : Invoke(m, mb, null);
    }
    internal static object Invoke(MethodInfo m, object target, object[] args)
    {
        try { return m.Invoke(target, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
    }

    // Coroutines: each keeps a stack of nested enumerators and what it waits for.
    internal static Coroutine StartCo(MonoBehaviour mb, IEnumerator routine)
    {
        if (routine == null) throw new NullReferenceException("routine is null");
        if (!mb.gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
            return null;
        }
        var c = new Coroutine { owner = mb, root = routine };
        c.stack.Add(routine); coroutines.Add(c);
        Step(c);
        return c;
    }
    internal static void StopAll(MonoBehaviour mb) { foreach (var c in coroutines) if (c.owner == (object)mb) c.done = true; }
    static void Step(Coroutine c)
    {
        c.frame = Time.frameCount; c.eof = false; c.until = -1; c.wait = null;
        while (true)
        {
            var e = c.stack[c.stack.Count - 1];
            bool more;
            try { more = e.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
            if (c.done) return;
            if (!more)
            {
                c.stack.RemoveAt(c.stack.Count - 1);
                if (c.stack.Count == 0) { c.done = true; return; }
                continue;
            }
            switch (e.Current)
            {
                case IEnumerator inner: c.stack.Add(inner); continue;
                case WaitForSeconds w: c.until = Time.now + w.seconds; return;
                case WaitForEndOfFrame _: c.eof = true; return;
                case Coroutine other when !other.done: c.wait = other; return;
                case Coroutine _: continue;
                default: return;
            }
        }
    }
}

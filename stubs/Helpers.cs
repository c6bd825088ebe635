// Stand-ins for small outside helper scripts (notification center, real-time wait, persistent singleton)
// and for the phone platform's store, game services and ads (not the originals).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotificationCenter
{
    static NotificationCenter defaultCenter;
    public static NotificationCenter DefaultCenter { get { return defaultCenter ?? (defaultCenter = new NotificationCenter()); } }
    public static void Reset() { defaultCenter = null; }

    readonly Dictionary<string, List<Component>> observers = new Dictionary<string, List<Component>>();

    public void AddObserver(Component observer, string name)
    {
        List<Component> list;
        if (!observers.TryGetValue(name, out list)) observers[name] = list = new List<Component>();
        if (!list.Contains(observer)) list.Add(observer);
    }

    public void PostNotification(Component sender, string name, Hashtable data)
    {
        List<Component> list;
        if (!observers.TryGetValue(name, out list)) return;
        list.RemoveAll(o => !o);
        Notification n = new Notification(data);
        foreach (Component o in list.ToArray())
            if (o) o.gameObject.SendMessage(name, n);
    }

    public class Notification
    {
        public Hashtable data;
        public Notification(Hashtable data) { this.data = data; }
    }
}

public static class CoroutineUtil
{
    public static IEnumerator WaitForRealSeconds(float time)
    {
        float end = Time.realtimeSinceStartup + time;
        while (Time.realtimeSinceStartup < end) yield return null;
    }
}

public class PersistentSingleton<T> : MonoBehaviour where T : Component
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (!instance) instance = FindObjectOfType<T>();
            if (!instance)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                instance = go.AddComponent<T>();
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (!instance) instance = this as T;
        if (ReferenceEquals(instance, this)) DontDestroyOnLoad(gameObject);
        else Destroy(gameObject);
    }
}

public static class PlatformServices
{
    public static bool paidAnswerForTests;
    /// <summary>
    /// SignIn always reports success, and Purchase reports whatever paidAnswerForTests holds. Both
    /// invoke the callback at once, inside the call, whereas a real platform sign-in or purchase
    /// completes later, once the user has responded. IsRewardedVideoReady below is fixed at false.
    /// </summary>
    public static void SignIn(Action<bool> done) { done(true); }
    public static void Purchase(string sku, Action<bool> done) { done(paidAnswerForTests); }
    public static bool IsRewardedVideoReady() { return false; }
}

// Stand-in for the engine's Transform and RectTransform (not the real engine): a plain hierarchy
// of local position, rotation and scale with world values worked out through the parents.
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
    internal Vector3 lp, ls = Vector3.one;
    internal Quaternion lr = Quaternion.identity;
    internal Transform parentT;
    internal readonly List<Transform> children = new List<Transform>();
    internal Transform() { }

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 position { get => parentT == null ? lp : parentT.TransformPoint(lp); set => lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
    public Quaternion rotation { get => parentT == null ? lr : parentT.rotation * lr; set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);

    public Vector3 TransformPoint(Vector3 p)
    {
        p = lp + lr * Vector3.Scale(ls, p);
        return parentT == null ? p : parentT.TransformPoint(p);
    }
    public Vector3 InverseTransformPoint(Vector3 p)
    {
        if (parentT != null) p = parentT.InverseTransformPoint(p);
        p = Quaternion.Inverse(lr) * (p - lp);
        return new Vector3(D(p.x, ls.x), D(p.y, ls.y), D(p.z, ls.z));
    }
    static float D(float a, float b) => b == 0 ? 0 : a / b;

    public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers); // in local space, as the engine's default

    public Transform parent { get => parentT; set => SetParent(value, true); }
    public void SetParent(Transform p, bool worldPositionStays = true)
    {
        if (p == null) p = null; // a destroyed parent counts as none
        for (var a = p; a != null; a = a.parentT) if (a == this) return;
        bool was = go.activeInHierarchy;
        Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
        parentT?.children.Remove(this);
        parentT = p; p?.children.Add(this);
        if (worldPositionStays)
        {
            position = wp; rotation = wr;
            var ps = p == null ? Vector3.one : p.lossyScale;
            ls = new Vector3(D(ws.x, ps.x), D(ws.y, ps.y), D(ws.z, ps.z));
        }
        bool now = go.activeInHierarchy;
        if (was && !now) GameObject.Deactivated(go); else if (!was && now) GameObject.Activated(go);
    }
    public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public Transform Find(string n)
    {
        var t = this;
        foreach (var part in n.Split('/'))
        {
            Transform f = null;
            foreach (var c in t.children) if (c.go.name == part) { f = c; break; }
            if (f == null) return null;
            t = f;
        }
        return t;
    }
    List<Transform> Siblings()
    {
        if (parentT != null) return parentT.children;
        var r = new List<Transform>();
        foreach (var g in EngineHost.objects) if (g.transform.parentT == null) r.Add(g.transform);
        return r;
    }
    public int GetSiblingIndex() => Siblings().IndexOf(this);
    public void SetSiblingIndex(int index)
    {
        // Leaves a root object's order unchanged in this stub, whereas Unity also reorders root
        // objects within their scene.
        if (parentT == null) return;
        var s = parentT.children; s.Remove(this); s.Insert(Mathf.Clamp(index, 0, s.Count), this);
    }
}

public class RectTransform : Transform
{
    public Vector2 sizeDelta = new Vector2(100, 100);
    internal RectTransform() { }
    /// <summary>
    /// Write-only here and copied straight into the local x and y with no anchors or pivot; Unity's
    /// anchoredPosition can be read and is measured from the anchors.
    /// </summary>
    public Vector2 anchoredPosition { set => lp = new Vector3(value.x, value.y, lp.z); }
}

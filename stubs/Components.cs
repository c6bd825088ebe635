// Stand-in for the engine's built-in components and assets (not the real engine): camera, physics
// raycasts against box colliders, renderers, materials, textures, audio, animation, particles.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine;

public class Camera : Behaviour
{
    public bool orthographic;
    public float orthographicSize = 5, fieldOfView = 60, nearClipPlane = 0.3f;
    /// <summary>
    /// aspect is read-only in this stub and always follows the screen, unlike Unity, where it can
    /// be set.
    /// </summary>
    public float aspect => Screen.width / (float)Screen.height;
    public static Camera main
    {
        get
        {
            foreach (var g in EngineHost.objects)
                if (g.tag == "MainCamera" && g.activeInHierarchy) { var c = g.GetComponent<Camera>(); if (c != null && c.enabled) return c; }
            return null;
        }
    }
    // Camera space: x right, y up, z forward; half sizes of the view at distance 1 (or absolute when orthographic).
    Vector2 Half() { float h = orthographic ? orthographicSize : MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2); return new Vector2(h * aspect, h); }
    public Ray ScreenPointToRay(Vector3 p)
    {
        var h = Half(); float nx = 2 * p.x / Screen.width - 1, ny = 2 * p.y / Screen.height - 1;
        var t = transform; var rot = t.rotation;
        if (orthographic) return new Ray(t.position + rot * new Vector3(nx * h.x, ny * h.y, nearClipPlane), rot * Vector3.forward);
        var d = new Vector3(nx * h.x, ny * h.y, 1);
        return new Ray(t.position + rot * (d * nearClipPlane), rot * d);
    }
    public Vector3 WorldToScreenPoint(Vector3 w)
    {
        var h = Half(); var l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
        float k = orthographic ? 1 : l.z;
        return new Vector3((l.x / (k * h.x) + 1) / 2 * Screen.width, (l.y / (k * h.y) + 1) / 2 * Screen.height, l.z);
    }
}

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask m) => m.value;
    public static implicit operator LayerMask(int v) => new LayerMask { value = v };
}

public struct RaycastHit
{
    public Vector3 point; public Collider collider;
}

public static class Physics
{
    public const int DefaultRaycastLayers = -5;
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
    {
        hitInfo = default;
        float best = maxDistance; bool any = false;
        foreach (var g in EngineHost.objects)
        {
            if (!g.activeInHierarchy || (layerMask & (1 << g.layer)) == 0) continue;
            // Only BoxCollider is tested in this stub; Unity's Physics.Raycast hits every kind of
            // 3D collider.
            foreach (var c in g.comps)
                if (c is BoxCollider b && b.enabled && b.Hit(ray, out float d) && d <= best)
                { best = d; any = true; hitInfo = new RaycastHit { point = ray.GetPoint(d), collider = b }; }
        }
        return any;
    }
}

public class Collider : Component
{
    public bool enabled = true;
    // World axis-aligned box around a local box.
    internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
    {
        var b = new Bounds(t.TransformPoint(center), Vector3.zero);
        for (int i = 0; i < 8; i++)
            b.Encapsulate(t.TransformPoint(center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f))));
        return b;
    }
}

public class BoxCollider : Collider
{
    public Vector3 center, size = Vector3.one;
    // The ray in the box's local space (affine, so the ray parameter stays the world distance).
    internal bool Hit(Ray r, out float dist)
    {
        Vector3 o = transform.InverseTransformPoint(r.origin), d = transform.InverseTransformPoint(r.origin + r.direction) - o;
        Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
        float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
        dist = 0;
        for (int i = 0; i < 3; i++)
        {
            float oi = o[i], di = d[i], l = lo[i], h = hi[i];
            if (MathF.Abs(di) < 1e-9f) { if (oi < l || oi > h) return false; continue; }
            float t1 = (l - oi) / di, t2 = (h - oi) / di;
            tmin = MathF.Max(tmin, MathF.Min(t1, t2)); tmax = MathF.Min(tmax, MathF.Max(t1, t2));
        }
        dist = tmin;
        return tmin <= tmax && tmin >= 0;
    }
}

public class Collider2D : Behaviour { public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero); }
public class BoxCollider2D : Collider2D
{
    public Vector2 size = Vector2.one;
    public override Bounds bounds => Collider.WorldBox(transform, Vector3.zero, new Vector3(size.x, size.y, 0));
}

public class Renderer : Component
{
    public bool enabled = true;
    public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);
    [SerializeField] Material m_Material;
    bool owned;
    // Like the engine: the first read of material gives this renderer its own copy.
    public Material material
    {
        get { if (!owned) { m_Material = m_Material == null ? new Material("Default-Material") : new Material(m_Material); owned = true; } return m_Material; }
    }
    public Bounds bounds => Collider.WorldBox(transform, localBounds.center, localBounds.size);
}
public class MeshRenderer : Renderer { }
public class SpriteRenderer : Renderer { public Color color = Color.white; public Sprite sprite; }

public class Material : Object
{
    public Color color = Color.white;
    public Texture mainTexture;
    public Material(string name) { this.name = name; }
    public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
}

public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
public class Texture : Object { public int width, height; }
public class Texture2D : Texture
{
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
    /// <summary>
    /// format and mipChain are ignored in this stub.
    /// </summary>
    public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
    // The frame is only whole at its end: the engine reports a read from anywhere else.
    public void ReadPixels(Rect source, int destX, int destY)
    {
        // No pixels are copied here, unlike Unity, which reads the frame buffer into the texture.
        if (!EngineHost.endOfFrame) Debug.LogError("ReadPixels was called to read pixels from system frame buffer, while not inside drawing frame.");
    }
    /// <summary>
    /// Apply does nothing in this stub, unlike Unity, which uploads pixel changes to the GPU.
    /// </summary>
    public void Apply() { }
    // The stand-in draws nothing: a valid PNG of black RGB pixels.
    public byte[] EncodeToPNG()
    {
        var raw = new MemoryStream();
        using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
        {
            var row = new byte[1 + 3 * width];
            for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
        }
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        var hdr = new byte[13]; BE(hdr, 0, (uint)width); BE(hdr, 4, (uint)height); hdr[8] = 8; hdr[9] = 2;
        Chunk(png, "IHDR", hdr); Chunk(png, "IDAT", raw.ToArray()); Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }
    static void BE(byte[] b, int i, uint v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
    static void Chunk(Stream s, string type, byte[] data)
    {
        var b = new byte[12 + data.Length];
        BE(b, 0, (uint)data.Length);
        for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
        data.CopyTo(b, 8);
        uint crc = 0xFFFFFFFF;
        for (int i = 4; i < 8 + data.Length; i++)
        {
            crc ^= b[i];
            for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
        }
        BE(b, 8 + data.Length, ~crc);
        s.Write(b, 0, b.Length);
    }
}
public class Mesh : Object { }
public class Sprite : Object { }

public class AudioClip : Object { }
public class AudioSource : Behaviour
{
    public AudioClip clip; public float volume = 1; public bool loop;
    public bool isPlaying { get; private set; }
    /// <summary>
    /// Play only sets isPlaying here and makes no sound; in Unity, isPlaying turns false when a
    /// non-looping clip ends, but here it stays true.
    /// </summary>
    public void Play() => isPlaying = clip != null;
    /// <summary>
    /// PlayOneShot and PlayClipAtPoint make no sound in this stub, unlike Unity.
    /// </summary>
    public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
    public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1) { }
}
public class AudioListener : Behaviour { public static float volume { get; set; } = 1; }

public class Animation : Behaviour
{
    public string playing;
    /// <summary>
    /// Play always returns true in this stub; Unity returns false when no clip of that name exists.
    /// </summary>
    public bool Play(string animation) { playing = animation; return true; }
}
public class Animator : Behaviour
{
    /// <summary>
    /// SetTrigger does nothing in this stub, so no animator state ever changes.
    /// </summary>
    public void SetTrigger(string name) { }
}
public class ParticleSystem : Component { public float emissionRate = 10; }

public static class QualitySettings
{
    static int level = 3;
    public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
    public static int GetQualityLevel() => level;
}

public class Canvas : Behaviour { }
public class CanvasGroup : Behaviour { public float alpha = 1; public bool interactable = true; }

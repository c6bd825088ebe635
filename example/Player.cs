/*
 * Runs a text script against the engine one line at a time. Run echoes and splits each line, and
 * Do dispatches on its first word, advancing EngineHost by frames of Step length while Input is
 * set by hand to press the mouse and keys. Any exception, whether thrown by a command or logged by
 * game code, ends up as an "Exception: " line on standard error, which the wrapped error writer
 * counts so that Failed can report on the run. Find and Show look up objects by name, inactive
 * ones included, and print their state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// Plays typed commands on the stand-in's loop, one a line (see README: load, wait, send, touch, drag, key, show).
public class Player {
	/// <summary>
	/// Seconds per simulated frame; wait, key and Hold all advance time in these steps.
	/// </summary>
	public const float Step = 1 / 60f;
	// Exceptions the game's code raised: the loop logs them (Debug.LogException, to standard error).
	public static int Exceptions;
	public bool Failed => Exceptions > 0;
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	/// <summary>
	/// Passes all error output through unchanged, and counts only a whole string handed to Write or
	/// WriteLine that begins with "Exception: ".
	/// </summary>
	class ErrWatch : TextWriter {
		readonly TextWriter inner;
		public ErrWatch(TextWriter w) { inner = w; }
		public override Encoding Encoding => inner.Encoding;
		public override void Write(char c) => inner.Write(c);
		public override void Write(string s) { if (s != null && s.StartsWith("Exception: ")) Exceptions++; inner.Write(s); }
		public override void WriteLine(string s) { Write(s); inner.WriteLine(); }
	}

	public Player() {
		// Wraps only once, so a second Player does not stack writers and count each exception
		// twice.
		if (!(Console.Error is ErrWatch)) Console.SetError(new ErrWatch(Console.Error));
	}

	public void Run(string line) {
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return;
		Console.WriteLine("> " + line);
		// At most four fields, and the last keeps the rest of the line, so "send Obj Say hello
		// there" passes "hello there" as one argument.
		string[] a = line.Split(new[] { ' ', '\t' }, 4, StringSplitOptions.RemoveEmptyEntries);
		try {
			// A missing field, a bad number or a failing command lands here and is counted like
			// any exception, and the script's later lines still run.
			Do(a);
		} catch (Exception e) {
			Console.Error.WriteLine("Exception: " + e);
		}
	}

	/// <summary>
	/// Invariant culture, so "0.5" parses the same under any system locale.
	/// </summary>
	static float F(string s) => float.Parse(s, Inv);
	static float Opt(string[] a, int i, float d) => a.Length > i ? F(a[i]) : d;
	static void Frame() => EngineHost.Frame(Step);

	void Do(string[] a) {
		switch (a[0]) {
		case "load":
			// A number loads a scene by build index; anything else loads it by scene name.
			if (int.TryParse(a[1], out int n)) EngineHost.LoadScene(n); else EngineHost.LoadScene(a[1]);
			break;
		case "wait":
			EngineHost.Run(F(a[1]), Step);
			break;
		case "send":
			GameObject g = Find(a[1]) ?? throw new ArgumentException("no object " + a[1]);
			object arg = null;
			// The argument is typed by trying int, then float, then text: "3" gives int 3, "2.5"
			// gives a float and "on" gives the string; with no fourth field the message gets null.
			if (a.Length > 3) arg = int.TryParse(a[3], NumberStyles.Integer, Inv, out int i) ? i : float.TryParse(a[3], NumberStyles.Float, Inv, out float f) ? (object)f : a[3];
			g.SendMessage(a[2], arg);
			break;
		case "touch":
			BChessGameController c = BChessGameController.Instance;
			// Cell coordinates, fractions allowed, become a world point, and the lambda reprojects
			// it through gameCamera every frame, so a moving camera is followed.
			Vector3 w = c.chessBoardBase.GetWorld2DPositionForCellPosition(F(a[1]), F(a[2]));
			Hold(t => c.gameCamera.WorldToScreenPoint(w), Opt(a, 3, 0.5f));
			break;
		case "drag":
			// The four-way split leaves the end point and the time glued into the last field;
			// joining and splitting again gives them all, so "drag 0 0 100 50 1" yields d = 0, 0,
			// 100, 50, 1.
			string[] d = string.Join(" ", a, 1, a.Length - 1).Split(' ', StringSplitOptions.RemoveEmptyEntries);
			Vector3 s = new Vector3(F(d[0]), F(d[1])), e = new Vector3(F(d[2]), F(d[3]));
			// A straight screen-space line from start to end over the hold, 0.5 s unless a fifth
			// number is given.
			Hold(t => s + (e - s) * t, Opt(d, 4, 0.5f));
			break;
		case "key":
			KeyCode k = Enum.Parse<KeyCode>(a[1]);
			Input.SetKey(k, true);
			EngineHost.Run(F(a[2]), Step);
			Input.SetKey(k, false);
			// One frame after release, so the key-up is seen.
			Frame();
			break;
		case "show":
			Show(Find(a[1]), a[1]);
			break;
		default:
			throw new ArgumentException("unknown command " + a[0]);
		}
	}

	// Finger down, moved to where(t) every frame (t from 0 to 1), lifted, then one more frame.
	static void Hold(Func<float, Vector3> where, float seconds) {
		// The position is set before the press, so the first pressed frame already sees the start
		// point.
		Input.mousePosition = where(0);
		Input.SetMouseButton(0, true);
		// The small margin keeps float drift from adding a frame: with seconds 0.5 the loop runs
		// 30 frames, t from 0 to 29/60.
		for (float t = 0; t < seconds - 1e-4f; t += Step) {
			Input.mousePosition = where(seconds > 0 ? t / seconds : 1);
			Frame();
		}
		Input.mousePosition = where(1);
		Input.SetMouseButton(0, false);
		Frame();
	}

	// Every object in the scene, inactive ones included (below the roots of the active ones).
	static IEnumerable<Transform> All() {
		HashSet<Transform> roots = new HashSet<Transform>();
		// FindObjectsOfType returns active objects only; their roots, with duplicates removed by
		// the set, are where the walk starts.
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>()) roots.Add(t.root);
		Stack<Transform> st = new Stack<Transform>(roots);
		while (st.Count > 0) {
			Transform t = st.Pop();
			yield return t;
			// Children are pushed in reverse so they pop in hierarchy order, giving a depth-first
			// walk that includes inactive children.
			for (int i = t.childCount - 1; i >= 0; i--) st.Push(t.GetChild(i));
		}
	}

	// GameObject.Find, else any object of that name, else one whose name starts with it (clones "X(Clone)").
	public static GameObject Find(string name) {
		GameObject g = GameObject.Find(name);
		if (g) return g;
		Transform pre = null;
		foreach (Transform t in All()) {
			if (t.name == name) return t.gameObject;
			// Only the first prefix match is kept, and the walk goes on, because an exact name
			// found later still wins.
			if (!pre && t.name.StartsWith(name)) pre = t;
		}
		return pre ? pre.gameObject : null;
	}

	static string V(Vector3 v) => string.Format(Inv, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z);

	static void Show(GameObject g, string name) {
		if (!g) { Console.WriteLine(name + ": not found"); return; }
		Transform tr = g.transform;
		StringBuilder sb = new StringBuilder(g.name + ": " + (g.activeInHierarchy ? "active" : "inactive") + " pos " + V(tr.position) + " rot " + V(tr.eulerAngles) + " scale " + V(tr.localScale));
		CanvasGroup cg = g.GetComponent<CanvasGroup>();
		Graphic gr = g.GetComponent<Graphic>();
		// A CanvasGroup's alpha is preferred over the Graphic colour's alpha.
		if (cg) sb.Append(string.Format(Inv, " alpha {0:0.##}", cg.alpha));
		else if (gr) sb.Append(string.Format(Inv, " alpha {0:0.##}", gr.color.a));
		Button b = g.GetComponent<Button>();
		if (b) sb.Append(b.interactable && b.enabled ? " interactable" : " not interactable");
		AudioSource au = g.GetComponent<AudioSource>();
		if (au && au.isPlaying) sb.Append(" playing " + au.clip.name + string.Format(Inv, " volume {0:0.##}", au.volume));
		Camera cam = Camera.main;
		// A screen position is given only for objects outside any Canvas, and only when
		// Camera.main exists.
		if (cam && !g.GetComponentInParent<Canvas>()) sb.Append(" screen " + V(cam.WorldToScreenPoint(tr.position)));
		if (Time.timeScale != 1) sb.Append(string.Format(Inv, " (time scale {0:0.##})", Time.timeScale));
		Console.WriteLine(sb);
		// Every Text or TMP_Text in the object and its children, inactive ones included, is
		// printed, marked "(hidden)" when not active in the hierarchy.
		foreach (Component c in g.GetComponentsInChildren<Component>(true)) {
			string s = c is Text x ? x.text : c is TMP_Text m ? m.text : null;
			if (s != null) Console.WriteLine("  " + c.name + (c.gameObject.activeInHierarchy ? "" : " (hidden)") + ": \"" + s + "\"");
		}
	}
}

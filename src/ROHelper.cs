/*
 * Static helpers used by the game's scripts. They shuffle a copy of a list, play a clip scaled by
 * the effect setting, and fade sprite groups and UI images. They also convert bounds into a
 * transform's space and find the root canvas size.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public static class ROHelper {
	public static List<T> Shuffle<T>(List<T> list){
		// Fisher-Yates shuffle on a copy, so the caller's list keeps its order; the int form of
		// Random.Range excludes its upper bound, hence i + 1.
		List<T> res = new List<T>(list);
		for(int i = res.Count - 1; i > 0; i--){
			int j = Random.Range(0, i + 1);
			T t = res[i];
			res[i] = res[j];
			res[j] = t;
		}
		return res;
	}

	public static void PlayClipAtPoint(AudioClip clip, Vector3 pos, float volume){
		if(clip){
			// effectOn holds 1 or 0, so turning effects off plays the clip at volume 0.
			AudioSource.PlayClipAtPoint(clip, pos, volume * PlayerPrefs.GetInt("effectOn", 1));
		}
	}

	public static void ROFade(SpriteRendererGroup group, float alpha, float duration){
		if(!group){
			return;
		}
		foreach(SpriteRenderer sr in group.Renderers){
			SpriteRenderer r = sr;
			Color end = r.color;
			end.a = alpha;
			DOTween.To(() => r.color, c => r.color = c, end, duration);
		}
	}

	// World bounds seen from t's local space: the eight corners brought in, then enclosed.
	public static Bounds InverseTransformBounds(Transform t, Bounds b){
		Vector3 mi = b.min, ma = b.max;
		Bounds res = new Bounds(t.InverseTransformPoint(mi), Vector3.zero);
		for(int i = 1; i < 8; i++){
			// Bits 0, 1 and 2 of i choose min or max on x, y and z; corner 0 (all min) already
			// seeded the bounds above.
			Vector3 corner = new Vector3((i & 1) == 0 ? mi.x : ma.x, (i & 2) == 0 ? mi.y : ma.y, (i & 4) == 0 ? mi.z : ma.z);
			res.Encapsulate(t.InverseTransformPoint(corner));
		}
		return res;
	}

	public static Vector2 GetUIRootCanvasSize(Transform t){
		Canvas root = null;
		// The walk goes on to the top, so the outermost Canvas wins, not the nearest one.
		for(Transform p = t; p != null; p = p.parent){
			if(p.GetComponent<Canvas>()){
				root = p.GetComponent<Canvas>();
			}
		}
		if(!root){
			// With no canvas above t, the screen's pixel size is used instead.
			return new Vector2(Screen.width, Screen.height);
		}
		return root.GetComponent<RectTransform>().sizeDelta;
	}

	public static void ChangeAlpha(Image image, float alpha){
		Color c = image.color;
		c.a = alpha;
		image.color = c;
	}
}

using UnityEngine;

// Groups the SpriteRenderers under this object so ROHelper.ROFade can fade them together.
public class SpriteRendererGroup : MonoBehaviour {
	public SpriteRenderer[] Renderers {
		get { return GetComponentsInChildren<SpriteRenderer>(true); }
	}
}

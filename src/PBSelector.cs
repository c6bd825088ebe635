using UnityEngine;
using UnityEngine.UI;

// The step preview's selection box and the hint bar below it.
public class PBSelector : MonoBehaviour {
	public Image selectorImage;
	public Transform hintImage;
}

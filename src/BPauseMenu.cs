using UnityEngine;

// Marks the pause layer; BUIController drives it.
public class BPauseMenu : MonoBehaviour {
}

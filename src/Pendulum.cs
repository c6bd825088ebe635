/*
 * Swings the pivot's z angle between 90 and −90 degrees on a sine curve, starting at 90; a full
 * swing there and back takes 2π/speed seconds.
 */
using UnityEngine;

public class Pendulum : MonoBehaviour {
    public Transform pivot;
	private float fTimer;
	private Vector3 v3T = Vector3.zero;
	public float speed = 0.5f;
	private float startAngle = 90.0f;
	private float endAngle = -90.0f;
	void Update () {
		float a = (Mathf.Sin(fTimer * speed -  Mathf.PI/2) + 1) / 2;
		v3T.Set(0.0f, 0.0f, Mathf.Lerp(startAngle, endAngle, a));
		pivot.eulerAngles = v3T;
		fTimer += Time.deltaTime;
	}
}

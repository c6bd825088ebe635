/*
 * Lays out a vertical column of dot instances centred on the column's origin and records how many
 * it built, which PBStepPreview reads for sizing and labels.
 */
using UnityEngine;
using System.Collections.Generic;

public class PBStepSingle : MonoBehaviour {
	public Transform singleDotPrefab;
	public List<Transform> dots = new List<Transform>();

	public float intervalY = 0.5f;
	public float originalScale = 2f;
	public int numberOfDots = 1;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetupDots(int num){
		// For 3 dots and intervalY 0.5, middleY is 1, so the dots land at 0.5, 0 and -0.5, top to
		// bottom.
		float middleY = (num-1) * intervalY;
		for(int i = 0; i < num; i++){
			var t = GameObject.Instantiate(singleDotPrefab);
			t.gameObject.SetActive(true);
			t.SetParent(transform);
			t.localPosition = new Vector3(0f, middleY/2f - i * intervalY, 0f);
			t.transform.localScale = Vector3.one * originalScale;
			dots.Add(t);
		}
		numberOfDots = num;
	}
}

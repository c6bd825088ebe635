/*
 * Pulses the black overlay from startLocalScale up to fullLocalScale and back, once per random
 * interval drawn from timerMinMax, until stopped is set.
 */
using UnityEngine;
using DG.Tweening;

public class PBTargetEffect : MonoBehaviour {
	public SpriteRenderer blackOverlay;
	public Vector2 timerMinMax;
	private float timer;
	public bool stopped = false;
	public Vector3 fullLocalScale;
	public Vector3 startLocalScale;
	public float scaleUpTime = 0.4f;
	public float scaleDownTime = 0.4f;
	public float targetEmitRate = 1f;
	public ParticleSystem par;
	public int matchState = -1;



	public SpriteRenderer bottomImage;

	public SpriteRenderer bottomIconImage;

	public Color matchedColor;
	
	public Color notMatchedColor;

	public SpriteRenderer tarTopImage; 

	// Use this for initialization
	void Start () {
		timer = Random.Range(timerMinMax.x, timerMinMax.y);
	}
	
	// Update is called once per frame
	void Update () {

		if(stopped){
			return;
		}
		// If timerMinMax draws zero or less, this check fails and no pulse ever fires; with (2, 4)
		// a pulse comes every 2 to 4 seconds.
		if(timer > 0f){
			timer -= Time.deltaTime;
			if(timer <= 0f){
				StartAnimation();
				timer = Random.Range(timerMinMax.x, timerMinMax.y);
			}
		}
	}
	public void StartAnimation(){
		// Resetting the scale first makes each pulse start from the same size even if the previous
		// shrink is unfinished.
		blackOverlay.transform.localScale = startLocalScale;
		blackOverlay.transform.DOScale(fullLocalScale, scaleUpTime).OnComplete(() => {
			blackOverlay.transform.DOScale(startLocalScale, scaleDownTime);
		});
		
	}
}

/*
 * Drives one tappable box: it starts low and bobs forever, and Jump and GoUp stop the bob, run a
 * one-off move, then restart it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class PBTapObject : MonoBehaviour {
	public bool isUp;
	private bool isJumping;
	public Tweener loopMoving;
	// Use this for initialization
	void Start () {
		// isJumping begins true, so Jump does nothing until GoUp has cleared it.
		isJumping = true;
		var p =  transform.localPosition;
		p.y = -0.8f;
		transform.localPosition = p;
		loopMoving = transform.DOLocalMoveY(0.2f, 2f).SetRelative(true).SetLoops(-1, LoopType.Yoyo).SetDelay(Random.Range(0.1f, 0.8f));
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void Jump(){
		StartCoroutine(IEJump());
	}
	/// <summary>
	/// Rises 2 units while stretching y by 1.3 over 0.3s, holds, drops back 2 units to the saved
	/// scale, then restarts the bob with a fresh random delay.
	/// </summary>
	public IEnumerator IEJump(){
		if(!isJumping){
			isJumping = true;
			loopMoving.Kill();
			yield return new WaitForSeconds(0.01f);
			Vector3 scale = transform.localScale;
			transform.DOLocalMoveY(2f, 0.3f).SetEase(Ease.InBack).SetRelative(true);
			transform.DOScale(new Vector3(scale.x, scale.y * 1.3f, scale.z), 0.3f);
			yield return new WaitForSeconds(0.9f);
			transform.DOLocalMoveY(-2f, 0.3f).SetEase(Ease.OutBack).SetRelative(true);;
			transform.DOScale(new Vector3(scale.x, scale.y, scale.z), 0.3f);
			yield return new WaitForSeconds(0.3f);
			isJumping = false;
			loopMoving = transform.DOLocalMoveY(0.2f, 2f).SetRelative(true).SetLoops(-1, LoopType.Yoyo).SetDelay(Random.Range(0.1f, 0.8f));
		}
	}
	/// <summary>
	/// The rise is relative, so each call lifts the box 1 unit higher; CameraChanged only calls it
	/// on boxes whose isUp is still false.
	/// </summary>
	public void GoUp(){
		isUp = true;
		isJumping = false;
		loopMoving.Kill();
		transform.DOLocalMoveY(1f, 0.3f).SetEase(Ease.InBack).SetRelative(true)
			.OnComplete(() => {
			loopMoving = transform.DOLocalMoveY(0.2f, 2f).SetRelative(true).SetLoops(-1, LoopType.Yoyo).SetDelay(Random.Range(0.1f, 0.8f));
		});
	}
}

/*
 * Same style as PBStyle2 except that the next button's collider is turned off during setup and
 * turned back on only when the end animation plays, so the button can't be tapped before then.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PBStyle3 : PBStyle2 {
	
	
	void Awake(){
	}

	public override void SetupStyle(){
		nextButton.GetComponent<tk2dButton>().targetObject = BChessGameController.Instance.gameObject;
		
		if(shouldBloom){
			//camera bloom on
			BChessGameController.Instance.bloomEffect.enabled = true;
		}
		
		BChessGameController.Instance.snowingParticle.gameObject.SetActive(false);
		//Color setup
		BChessGameController.Instance.chessBoardBase.chessboardTrasform.GetComponent<MeshRenderer>().material.color = boardColor;
		
		// Collects the tap boxes, then disables the next button's collider right after the log.
		style2Boxes = new List<PBTapObject>(BChessGameController.Instance.rootAnimator.transform.GetComponentsInChildren<PBTapObject>());
		print("getting style2Boxes" + style2Boxes.Count);
		
		//default to forbidden
		nextButton.GetComponent<BoxCollider>().enabled = false;
	}
	//  after tapped, invoked
	public override void CameraChanged(){
		
		//reset the targets
		int numberOfBoxesToRaise = Random.Range(0, 3);
		
		// Reads the boxes from the controller's style2 field, not from this instance's own list.
		List<PBTapObject> boxes = new List<PBTapObject>(BChessGameController.Instance.style2.style2Boxes);
		boxes = ROHelper.Shuffle(boxes);
		boxes.RemoveAll(x => x.isUp);
		
		if(numberOfBoxesToRaise > 0){
			for(int i =0; i < numberOfBoxesToRaise; i++){
				if(boxes.Count > i){
					boxes[i].GoUp();
				}
			}
		}
	}
	
	public override void ModifyTopMaterial(Material m){
		m.mainTexture = style2TextureForTops;
	}
	
	public override void ModifyBottomMaterial(Material m){
	}
	
	public override void OnGameSuccess(){
		//turn the restart button to face the camera
		Vector3 camDir = BUIController.Instance.camPan.transform.rotation.eulerAngles;
		//end button always face the camera
		Vector3 originalAngles = nextButton.rotation.eulerAngles;
		nextButton.rotation = Quaternion.Euler(new Vector3(originalAngles.x, camDir.y+45f, originalAngles.z));
	}
	
	public override void ShowEndAnimation(){
		style2TreeAnimation.gameObject.SetActive(true);
			style2TreeAnimation.Play(animationName);
		// Re-enables tapping on the next button only once the tree animation has started.
		nextButton.GetComponent<BoxCollider>().enabled = true;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

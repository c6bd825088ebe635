/*
 * Visual style for a level: SetupStyle turns on bloom if asked, hides the snow, tints the board
 * and collects every PBTapObject under the root animator. After each camera change up to two
 * random lowered boxes are raised. Material hooks, the success handler and the end animation are
 * virtual so PBStyle3 can override them.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PBStyle2 : MonoBehaviour {
	public Transform nextButton;
	public GameObject style2BlastEffectPrefab;
	public Animation style2TreeAnimation;
	public Texture2D style2TextureForTops;

	//self management
	public List<PBTapObject> style2Boxes;
	public Color bottomImageMatchedColor;
	public Color bottomImageNotMatchedColor;
	public Color boardColor = new Color(0.5529412f, 0.5529412f, 0.5529412f, 1f);

	public bool shouldBloom = true;
	public string animationName = "treeGrow";
	void Awake(){
	}
	
	public virtual void SetupStyle(){
		// Sends the next button's taps to the controller's game object.
		nextButton.GetComponent<tk2dButton>().targetObject = BChessGameController.Instance.gameObject;
		
		if(shouldBloom){
			//camera bloom on
			BChessGameController.Instance.bloomEffect.enabled = true;
		}
		
		BChessGameController.Instance.snowingParticle.gameObject.SetActive(false);
		//Color setup
		BChessGameController.Instance.chessBoardBase.chessboardTrasform.GetComponent<MeshRenderer>().material.color = boardColor;
		
		// CameraChanged works on the list held by the controller's style2 field, so that instance
		// must have run SetupStyle first.
		style2Boxes = new List<PBTapObject>(BChessGameController.Instance.rootAnimator.transform.GetComponentsInChildren<PBTapObject>());
		print("getting style2Boxes" + style2Boxes.Count);
	}
	//  after tapped, invoked
	public virtual void CameraChanged(){
		
		//reset the targets
		int numberOfBoxesToRaise = Random.Range(0, 3);
		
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
	
	public virtual void ModifyTopMaterial(Material m){
		m.mainTexture = style2TextureForTops;
	}

	public virtual void ModifyBottomMaterial(Material m){
	}

	public virtual void OnGameSuccess(){
		//turn the restart button to face the camera
		Vector3 camDir = BUIController.Instance.camPan.transform.rotation.eulerAngles;
		//end button always face the camera
		Vector3 originalAngles = nextButton.rotation.eulerAngles;
		// Keeps the button's x and z tilt but sets its yaw to the camera's yaw plus 45 degrees so
		// it faces the viewer.
		nextButton.rotation = Quaternion.Euler(new Vector3(originalAngles.x, camDir.y+45f, originalAngles.z));
	}

	public virtual void ShowEndAnimation(){
		style2TreeAnimation.gameObject.SetActive(true);
		style2TreeAnimation.Play(animationName);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

using UnityEngine;

// On the camera rig. A drag that starts off the board's touch plane turns the rig about world Y;
// a tap on a PBTapObject makes it jump.
public class BCameraPan : MonoBehaviour {
	public bool canPan;
	public bool isPanning;
	public float degreesPerPixel = 0.3f;
	public float tapMaxMove = 8f;
	bool pressed;
	bool startedOffBoard;
	Vector3 pressPos;
	Vector3 lastPos;

	void Update(){
		BChessGameController game = BChessGameController.Instance;
		Vector3 mouse = Input.mousePosition;
		RaycastHit hit;
		// isPanning stays true through the release frame so the board ignores that release
		if(isPanning && !pressed){
			isPanning = false;
		}
		if(Input.GetMouseButtonDown(0)){
			pressed = true;
			pressPos = lastPos = mouse;
			startedOffBoard = game && !Physics.Raycast(game.gameCamera.ScreenPointToRay(mouse), out hit, 100f, game.touchLayerMask);
		}else if(pressed && Input.GetMouseButton(0)){
			if(canPan && startedOffBoard && (isPanning || Mathf.Abs(mouse.x - pressPos.x) > tapMaxMove)){
				isPanning = true;
				transform.rotation = Quaternion.Euler(0f, (mouse.x - lastPos.x) * degreesPerPixel, 0f) * transform.rotation;
			}
			lastPos = mouse;
		}
		if(pressed && Input.GetMouseButtonUp(0)){
			pressed = false;
			if(isPanning){
				if(game && game.style2){
					game.style2.CameraChanged();
				}
			}else if(game && (mouse - pressPos).magnitude <= tapMaxMove
				&& Physics.Raycast(game.gameCamera.ScreenPointToRay(mouse), out hit, 1000f, -1)){
				PBTapObject tapObject = hit.collider.GetComponent<PBTapObject>();
				if(tapObject){
					tapObject.Jump();
				}
			}
		}
	}
}

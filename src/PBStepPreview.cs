/*
 * Builds a horizontal row of step columns, one for each entry in the controller's
 * grabBoxWidthSequence, each showing that entry's count as dots. Setup must run first, because
 * SelectToIndex and IEMo index into the steps list it fills. SelectToIndex moves the shared
 * selector over one column, resizes its highlight to that column's height, puts the hint image
 * under it, dims the other columns and writes localized step text. IEShowAnimation blocks board
 * placement and camera panning, shows the row centred, slides it back to its layout spot, then
 * restores the controls and fades in the pause and replay buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class PBStepPreview : MonoBehaviour {
	public PBStepSingle stepPrefab;
	public	List<PBStepSingle>	 steps = new List<PBStepSingle>();
	public float distanceX = 1f;

	public RectTransform leftLine;
	public RectTransform rightLine;

	public PBSelector selector;

	public CanvasGroup tutGroup;
	public UnityEngine.UI.Text hintText;

	public CanvasGroup seqBG;

	// Use this for initialization
	void Start () {
	
	}

	public void Setup(){
		int total = BChessGameController.Instance.grabBoxWidthSequence.Count;
		// Columns are spaced evenly and centred on the local origin: with 5 entries and distanceX
		// 1, totalWidth is 4 and the columns sit at -2, -1, 0, 1, 2.
		float totalWidth = distanceX * (total - 1);
		for(int i =  0; i < total; i++){
			int numOfCubes =  BChessGameController.Instance.grabBoxWidthSequence[i];
			PBStepSingle stepColumn = GameObject.Instantiate(stepPrefab);
			stepColumn.gameObject.SetActive(true);
			stepColumn.transform.SetParent(transform);
			stepColumn.transform.localPosition = new Vector3(-totalWidth/2f + i * distanceX, 0f, 0f);
			stepColumn.transform.localScale = Vector3.one;
			stepColumn.SetupDots(numOfCubes);
			steps.Add(stepColumn);
		}

		// The two lines sit 20 units outside the outermost columns, so they frame the row at any
		// count.
		leftLine.anchoredPosition = new Vector2(-totalWidth/2f - 20f, 0f);
		rightLine.anchoredPosition = new Vector2(totalWidth/2f+20f, 0f);
	}

	private float maxY;

	/// <summary>
	/// Ping-pongs the selection over indices 0 to 4, holding each for two seconds:
	/// 0,1,2,3,4,3,2,1,0,1 and so on until the coroutine is stopped, so steps needs at least five
	/// entries.
	/// </summary>
	public IEnumerator IEMo(){
		int i = 0;
		bool up = true;
		while(true){
			SelectToIndex(i);
			yield return new WaitForSeconds(2f);
			if(up){
				i++;
			}else{
				i--;
			}
			if(i == 4){
				up = false;
			}
			if(i == 0){
				up = true;
			}
		}
	}
	

	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// An index of -1 only fades out the tutorial group if it is active and returns before touching
	/// the selector; any other index must be valid in steps.
	/// </summary>
	public void SelectToIndex(int index){
		if(index == -1){
			if(tutGroup.gameObject.activeSelf){
				tutGroup.DOFade(0f, 1f);
			}
			return;
		}
		selector.transform.DOMove(steps[index].transform.position, 0.3f);
		int numDots = steps[index].numberOfDots;
		// One interval of padding is added above and below the dots: 3 dots with intervalY 0.5
		// span 1.0, and the highlight is 0.5 * 5 = 2.5.
		float height = steps[index].intervalY * (numDots + 2);

		RectTransform rtf = selector.selectorImage.GetComponent<RectTransform>();
		Vector2 newSize = rtf.sizeDelta;
		// Dividing by the image's own y scale makes the rendered height match height after
		// scaling.
		newSize.y = height / rtf.localScale.y;
		selector.selectorImage.GetComponent<RectTransform>().DOSizeDelta(newSize, 0.4f);


		//set the correct pos
		float hintBarPosY = -15.4f;
		// Keeps the hint below the highlight's bottom edge: a height of 2.5 gives -15.4 - 1.25 =
		// -16.65.
		hintBarPosY -= height / 2f;
		Vector3 pos = selector.hintImage.localPosition;
		pos.y = hintBarPosY;
		selector.hintImage.DOLocalMove(pos, 0.4f);

		// Dots in the selected column turn black and every other dot turns white at 60% alpha, so
		// the previous selection is cleared in the same pass.
		for(int i = 0; i < steps.Count; i++){
			PBStepSingle ps = steps[i];
			for(int j = 0; j < ps.dots.Count; j++){
				Transform t = ps.dots[j];
				if(i == index){
					t.GetComponent<UnityEngine.UI.Image>().DOColor(Color.black, 0.4f);
				}else{
					Color c = Color.white; c.a = 0.6f;
					t.GetComponent<UnityEngine.UI.Image>().DOColor(c, 0.4f);
				}
			}
		}

		string step = Lean.Localization.LeanLocalization.GetTranslationText("CURRENT STEP");
		// The last index uses the final-step label; a count above one takes the plural cube key,
		// so the text reads like "label: 3 CUBES" after translation.
		if(index == steps.Count-1){
			step = Lean.Localization.LeanLocalization.GetTranslationText("FINAL STEP");
		}
		if(steps[index].numberOfDots> 1 ){
			hintText.text = step + ": " + steps[index].numberOfDots + " " + Lean.Localization.LeanLocalization.GetTranslationText("CUBES");
		}else{
			hintText.text = step + ": " + steps[index].numberOfDots + " " + Lean.Localization.LeanLocalization.GetTranslationText("CUBE");
		}
	}

	/// <summary>
	/// Like IEShowAnimation, but moves and fades the parent instead: pp is this object's position
	/// in the grandparent's space, so subtracting it from the parent's local position brings this
	/// object to the grandparent's origin before sliding back to originalPos.
	/// </summary>
	public IEnumerator IEShowAnimationx(){
		BChessGameController.Instance.canPlaceBoard = false;
		BUIController.Instance.camPan.canPan = false;		
		Vector3 originalPos = transform.parent.localPosition;
		transform.parent.GetComponent<CanvasGroup>().alpha = 0;
		Vector3 pp = transform.parent.parent.InverseTransformPoint(transform.position);
		transform.parent.localPosition = transform.parent.localPosition - pp;
		transform.parent.GetComponent<CanvasGroup>().DOFade(1, 0.4f);
		
		yield return new WaitForSeconds(1.5f);
		ROAudioData.Instance.PlaySoundAfterDelay(ROAudioData.Instance.woosh, 0.2f);
		transform.parent.DOLocalMove(originalPos, 0.5f);
		yield return new WaitForSeconds(0.1f);
		yield return null;
		BUIController.Instance.pauseButton.gameObject.SetActive(true);
		Color c = BUIController.Instance.pauseButton.image.color;
		c.a = 0f;
		BUIController.Instance.pauseButton.image.color  = c;
		
		BUIController.Instance.pauseButton.image.DOFade(1f, 0.3f);
		BUIController.Instance.replayButton.gameObject.SetActive(true);
		Color c2 = BUIController.Instance.replayButton.image.color;
		c2.a = 0f;
		BUIController.Instance.replayButton.image.color = c2;
		BUIController.Instance.replayButton.image.DOFade(1f, 0.3f);
		
		yield return new WaitForSeconds(1.3f);
		BUIController.Instance.camPan.canPan = true;
		BChessGameController.Instance.canPlaceBoard = true;

				BUIController.Instance.menuButton.enabled = true;
	}
	/// <summary>
	/// Placement and panning stay off for 1.5 + 0.8 seconds, and the buttons only become
	/// interactable 1.1 seconds later, right before the progress and replay indexes are set.
	/// </summary>
	public IEnumerator IEShowAnimation(){
		BChessGameController.Instance.canPlaceBoard = false;
		BUIController.Instance.camPan.canPan = false;

		leftLine.GetComponent<CanvasGroup>().alpha = 0f;
		rightLine.GetComponent<CanvasGroup>().alpha = 0f;


		seqBG.gameObject.SetActive(true);

		Vector3 originalPos = transform.localPosition;
		seqBG.alpha = 0;
		seqBG.DOFade(1, 0.4f);

		transform.GetComponent<CanvasGroup>().alpha = 0;
		// pp is this object's position in the parent's space; subtracting it moves the object onto
		// the parent's origin, and it is then lowered by maxY/2.
		Vector3 pp = transform.parent.InverseTransformPoint(transform.position);
		transform.localPosition = transform.localPosition - pp;
		Vector3 ps = transform.localPosition;
		ps.y -= maxY/2;
		transform.localPosition = ps;
		transform.GetComponent<CanvasGroup>().DOFade(1, 0.4f);

		yield return new WaitForSeconds(1.5f);
		ROAudioData.Instance.PlaySoundAfterDelay(ROAudioData.Instance.woosh, 0.2f);
		transform.DOLocalMove(originalPos, 0.5f);

		seqBG.DOFade(0, 0.4f);


		yield return new WaitForSeconds(0.8f);
		BUIController.Instance.camPan.canPan = true;
		BChessGameController.Instance.canPlaceBoard = true;
		
		BUIController.Instance.menuButton.enabled = true;


		// Alpha is forced to zero before fading so the button fades in from invisible whatever its
		// earlier state.
		BUIController.Instance.pauseButton.gameObject.SetActive(true);
		Color c = BUIController.Instance.pauseButton.image.color;
		c.a = 0f;
		BUIController.Instance.pauseButton.image.color = c;
		BUIController.Instance.pauseButton.image.DOFade(1f, 0.3f);

		leftLine.GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
		rightLine.GetComponent<CanvasGroup>().DOFade(1f, 0.3f);

		BUIController.Instance.replayButton.gameObject.SetActive(true);
		Color c2 = BUIController.Instance.replayButton.image.color;
		c2.a = 0f;
		BUIController.Instance.replayButton.image.color = c2;
		BUIController.Instance.replayButton.image.DOFade(1f, 0.3f);

		leftLine.GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
		rightLine.GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
		
		yield return new WaitForSeconds(1.1f);
		BUIController.Instance.pauseButton.interactable = true;
		BUIController.Instance.replayButton.interactable = true;		
		BUIController.Instance.SetProgressAndReplayIndexes();
	}
}

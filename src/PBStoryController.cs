using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class PBStoryController : MonoBehaviour {
	public UnityEngine.UI.Image dialogBackground;
	public UnityEngine.UI.Text  dialogText;
	public UnityEngine.UI.Image nextIndicator;
	public UnityEngine.UI.Button nextButton;
	public Animator animator;
	public Animation anim;

	public CanvasGroup dialogPanel;
	public UnityEngine.UI.Text loadingText;
	public bool loadingTextUp = true;
	public float  loadingTextTimer = 0.5f;
	// Use this for initialization
	void Start () {

		if(Random.Range(0, 2) < 1){
			animator.SetTrigger("ss");
		}

		StartUmengAnalytics();
		gpLogin();
	}

	public void gpLogin(){

	}

	public IEnumerator IEStartLogin(){

		yield return new WaitForSeconds(1f);
	}

	public void StartUmengAnalytics(){
		#if UNITY_ANDROID
		//友盟统计
		string _umeng_key_android = "YOUR_UMENG_APP_KEY";
		Umeng.Analytics.StartWithAppKeyAndChannelId(_umeng_key_android, "google play");
		Umeng.Analytics.SetLogEnabled(false);
		#endif 
	}
	
	// Update is called once per frame
	void Update () {
		if(isTappingToProgress){
			if(Input.GetMouseButton(0)){
				Time.timeScale = 0.5f;
			}else{
				Time.timeScale = 0f;
			}
		}

		if(loadingText.IsActive()){
			loadingTextTimer -= Time.deltaTime;
			if(loadingTextTimer <= 0f){
				if(loadingTextUp){
					loadingText.text += ".";
					if(loadingText.text.Length > 4){
						loadingTextUp = false;
					}
				}else{
					loadingText.text = loadingText.text.Remove(loadingText.text.Length - 1);
					if(loadingText.text.Length <= 0){
						loadingTextUp = true;
					}
				}
				loadingTextTimer = 0.5f;
			}
		}
	}

	public void HideDialogPanel(){
		dialogPanel.DOFade(0, 0.3f);
	}
	public void ShowDialogPanel(){
		dialogPanel.gameObject.SetActive(true);
		dialogPanel.alpha = 0f;
		dialogPanel.DOFade(1, 0.3f);
		dialogText.text = string.Empty;
		nextIndicator.gameObject.SetActive(false);
		nextButton.gameObject.SetActive(false);
	}
	public void ShowDialog(string dia){
		StartCoroutine(IEShowDialog(dia));
	}
	public IEnumerator IEShowDialog(string dia){
		nextIndicator.DOKill();
		nextIndicator.transform.localPosition = new Vector3(0f, -81f, 0f);
		nextIndicator.gameObject.SetActive(false);
		nextButton.gameObject.SetActive(false);
		Time.timeScale = 0f;
		loadingText.gameObject.SetActive(false);
		dialogText.DOFade(0f, 0.3f).SetUpdate(UpdateType.Normal, true);
		yield return CoroutineUtil.WaitForRealSeconds(0.3f);
		dialogText.text = dia;
		yield return CoroutineUtil.WaitForRealSeconds(0.1f);
		dialogText.DOFade(1f, 0.3f).SetUpdate(UpdateType.Normal, true);
		yield return CoroutineUtil.WaitForRealSeconds(2f);
		nextIndicator.gameObject.SetActive(true);
		nextIndicator.DOFade(1, 0f);
		nextIndicator.transform.DOLocalMoveY(10f, 0.5f).SetRelative(true).SetLoops(-1, LoopType.Yoyo).SetUpdate(UpdateType.Normal, true);
		yield return CoroutineUtil.WaitForRealSeconds(0.3f);
		nextButton.gameObject.SetActive(true);
	}
	public void StoryNextButtonTapped(){
		nextIndicator.DOKill();
		dialogText.DOFade(0f, 0.3f).SetUpdate(UpdateType.Normal, true);
		Time.timeScale = 1f;
		nextIndicator.gameObject.SetActive(false);
		nextButton.gameObject.SetActive(false);
	}
	public bool isTappingToProgress = false;

	public void StartToTapProgress(){
		isTappingToProgress = true;
		Time.timeScale = 0f;
	}

	public void StopToTapProgress(){
		isTappingToProgress = false;
		Time.timeScale = 1f;
	}

	public void Over(){
		Time.timeScale = 1f;
		Application.LoadLevel("menu");
	}
	public void adjustQualitySettings(){
	}
}

/*
 * Loads a popup prefab from Resources, puts it under a canvas and fills in its title and text. It
 * shows the cancel button only for the confirm-or-cancel type and stores the caller's callback.
 * The four public Create methods all do the same thing, and the path picks the prefab. Tapping
 * either button destroys the popup and then reports the choice to the callback, while the static
 * isShowingPopout flag tracks whether a popup is up.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

// On each popup prefab. The popup's confirm and cancel buttons call ConfirmButtonTapped / CancelButtonTapped.
public class ROPopoutController : MonoBehaviour {
	public enum PopoutWindowAlertType { ConfrimOrCancel, ConfrimMessage }
	public enum PopoutWindowAlertActionType { OnConfirm, OnCancel }

	public const string defaultAlertPath = "Windows/PopoutAlert";
	public static bool isShowingPopout = false;

	public Text titleText;
	public Text contentText;
	public Button cancelButton;

	Action<ROPopoutController, PopoutWindowAlertActionType> callback;

	public static ROPopoutController CreatePopoutAlert(string title, string content, PopoutWindowAlertType type, Action<ROPopoutController, PopoutWindowAlertActionType> callback, string path){
		return Create(title, content, type, callback, path);
	}

	public static ROPopoutController CreatePurchasePopoutAlert(string title, string content, PopoutWindowAlertType type, Action<ROPopoutController, PopoutWindowAlertActionType> callback, string path){
		return Create(title, content, type, callback, path);
	}

	public static ROPopoutController CreatePurchaseSuccessPopoutAlert(string title, string content, PopoutWindowAlertType type, Action<ROPopoutController, PopoutWindowAlertActionType> callback, string path){
		return Create(title, content, type, callback, path);
	}

	public static ROPopoutController CreateWatchVideoPopoutAlert(string title, string content, PopoutWindowAlertType type, Action<ROPopoutController, PopoutWindowAlertActionType> callback, string path){
		return Create(title, content, type, callback, path);
	}

	static ROPopoutController Create(string title, string content, PopoutWindowAlertType type, Action<ROPopoutController, PopoutWindowAlertActionType> callback, string path){
		// A null or empty path falls back to the default alert prefab.
		GameObject prefab = Resources.Load<GameObject>(string.IsNullOrEmpty(path) ? defaultAlertPath : path);
		GameObject go = Instantiate(prefab);
		go.SetActive(true);
		// FindObjectOfType returns any one active Canvas; when there is none, the popup stays at
		// the scene root.
		Canvas canvas = FindObjectOfType<Canvas>();
		if(canvas){
			go.transform.SetParent(canvas.transform, false);
		}
		ROPopoutController popout = go.GetComponent<ROPopoutController>();
		// An empty title or content leaves the prefab's own text in place.
		if(!string.IsNullOrEmpty(title) && popout.titleText){
			popout.titleText.text = title;
		}
		if(!string.IsNullOrEmpty(content) && popout.contentText){
			popout.contentText.text = content;
		}
		if(popout.cancelButton){
			popout.cancelButton.gameObject.SetActive(type == PopoutWindowAlertType.ConfrimOrCancel);
		}
		popout.callback = callback;
		isShowingPopout = true;
		return popout;
	}

	public void ConfirmButtonTapped(){
		Close(PopoutWindowAlertActionType.OnConfirm);
	}

	public void CancelButtonTapped(){
		Close(PopoutWindowAlertActionType.OnCancel);
	}

	// Closes before answering, so a popup the callback opens stays marked as showing.
	void Close(PopoutWindowAlertActionType action){
		isShowingPopout = false;
		// Destroy takes effect at the end of the frame, so the callback below still runs on a live
		// object and receives this popup.
		Destroy(gameObject);
		if(callback != null){
			callback(this, action);
		}
	}
}

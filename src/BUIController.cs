/*
 * Runs the in-game UI of a chessboard level. It sets up the level title on start and switches
 * between the game and pause layers with DOTween fades. It stores the music and effect switches in
 * PlayerPrefs and passes step-back and reset taps to BChessGameController before refreshing the
 * step buttons. Every scene change first fades the black overlay in, and the load runs in that
 * tween's completion callback. The intro coroutines lock board placement and camera panning,
 * animate the camera and title, and unlock right away only for a replay; both then clear
 * BLogicController's isReplaying flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System.Collections;
using DG.Tweening;
using TMPro;
using Lean.Localization;

//UGUI控件界面控件
public class BUIController : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so other scripts can use it from their Start onward; if several instances
    /// wake, the last one wins.
    /// </summary>
    public static BUIController Instance;
    public Button stepBackButton;
    public Button resetBackButton;
    public Button saveLevelButton;
    public Image stepBackShowingIcon;
    public Transform gameUILayer;
    public Transform pauseUILayer;
    public Transform failedUI;
    public Transform failedShareUI;
    public Transform successUI;
    public Transform successShareUI;
    public Text levelText;
    public TextMeshProUGUI pauseLayerLevelText;
    public Transform musicButton;
    public Transform soundButton;
    public Image overlayBlack;
    private const string SKU = "unlock_levels";
    private const string STORE_SKU = "unlock_levels";
    public Text titleText;
    public Image titleBackground;
    public Transform titleTransform;
    public Transform grabRotater;
    public BCameraPan camPan;
    public Button pauseButton;
    public Button replayButton;
    public TextMeshPro levelTextMesh;
    public Transform blackOverlay;
    public Button menuButton;
    public Transform stepTut;
    public Canvas rootCanvas;
    public bool showStartAnimation = true;
    public GameObject Hint;
    private void Awake () {
        Instance = this;
    }

    // Use this for initialization
    void Start () {
        // CurrentLevel is zero-based, so index 4 shows as "5", which the padding below turns into
        // "05"; index 11 shows "12" unpadded.
        levelTextMesh.text = (BLogicController.Instance.CurrentLevel () + 1) + "";
        if (levelTextMesh.text.Length < 2) {
            levelTextMesh.text = "0" + levelTextMesh.text;
        }

        // The localized "LEVEL" word plus the padded number, such as "LEVEL - 05", is copied
        // unchanged to the pause layer.
        titleText.text = LeanLocalization.GetTranslationText("LEVEL") + " - " + levelTextMesh.text;

        pauseLayerLevelText.text = titleText.text;

        // The observed notification name is the same as the public PlayButtonSound method below.
        NotificationCenter.DefaultCenter.AddObserver (this, "PlayButtonSound");

        // Cleared on every scene start; createWatchVideoPopout reads it to decide whether
        // cancelling or a missing video returns to the menu.
        BLogicController.Instance.isGameFinished = false;
    }

    public void PlayButtonSound () {
        ROAudioData.Instance.PlaySound (ROAudioData.Instance.buttonSound);
    }

    public void PauseButtoTapped () {
        // A second tap while the pause layer is already showing does nothing, so fades are never
        // stacked.
        if (pauseUILayer.gameObject.activeSelf) {
            return;
        }

        // The game layer is deactivated, and the pause group made interactable, only when the 0.3
        // s fade ends, so pause buttons can't be pressed mid-transition.
        gameUILayer.GetComponent<CanvasGroup> ().DOFade (0, 0.3f).OnComplete (() => {
            pauseUILayer.GetComponent<CanvasGroup> ().interactable = true;
            gameUILayer.gameObject.SetActive (false);
        });

        // CanvasGroup alpha does not affect sprite renderers, so the SpriteRendererGroup on the
        // same layer is faded over the same 0.3 s.
        ROHelper.ROFade(gameUILayer.GetComponent<SpriteRendererGroup>(), 0, 0.3f);

        // Activated and forced to alpha 0 before the 0.7 s fade to 1, so it always appears from
        // transparent whatever alpha it was left with.
        pauseUILayer.gameObject.SetActive (true);
        pauseUILayer.GetComponent<CanvasGroup> ().alpha = 0f;
        pauseUILayer.GetComponent<CanvasGroup> ().DOFade (1, 0.7f);

        BPauseMenu pauseMenu = pauseUILayer.GetComponent<BPauseMenu> ();
        
        // Refreshes the toggle icons so the pause menu shows the stored settings.
        UpdateMusicAndSoundButtons ();
    }

    public void PauseButtoDismissTapped () {
        // Ignored while the game layer is active, which covers both "not paused" and "pause fade
        // still running".
        if (gameUILayer.gameObject.activeSelf) {
            return;
        }
        
        StartCoroutine (IEPauseButtoDismissTapped ());
    }
    
    /// <summary>
    /// Reverses the pause transition: the pause layer fades out over 0.7 s and is deactivated on
    /// completion, while the game layer is reactivated at once and fades in over 0.3 s. The tweens
    /// run on their own after the single yielded frame.
    /// </summary>
    public IEnumerator IEPauseButtoDismissTapped () {
        BPauseMenu pauseMenu = pauseUILayer.GetComponent<BPauseMenu> ();
        pauseUILayer.GetComponent<CanvasGroup> ().DOFade (0, 0.7f).OnComplete (() => {
            pauseUILayer.gameObject.SetActive (false);
        });

        gameUILayer.gameObject.SetActive (true);
        gameUILayer.GetComponent<CanvasGroup> ().alpha = 0f;
        gameUILayer.GetComponent<CanvasGroup> ().DOFade (1, 0.3f);

        ROHelper.ROFade(gameUILayer.GetComponent<SpriteRendererGroup>(), 1, 0.3f);
        yield return null;
    }

    /// <summary>
    /// Yes leads to the menu scene; No only hides the Hint object.
    /// </summary>
    public void OnClickYes () {
        MenuButtonTapped ();
    }
    public void OnClickNo () {
        Hint.SetActive (false);
    }

    /// <summary>
    /// Clears goBackToMenu and loads build index 0 once the overlay is fully black after 0.8 s;
    /// MenuButtonTapped differs only by setting the flag true and loading the scene named "menu".
    /// </summary>
    public void HomeButtonTapped () {
        BLogicController.Instance.goBackToMenu = false;

        blackOverlay.gameObject.SetActive (true);
        // Starting from transparent black makes the fade always run the full 0 to 1 range.
        blackOverlay.GetComponent<Image> ().color = new Color (0f, 0f, 0f, 0f);
        blackOverlay.GetComponent<Image> ().DOFade (1f, 0.8f).OnComplete (() => {
            Application.LoadLevel (0);
        });
    }

    public void MenuButtonTapped () {
        BLogicController.Instance.goBackToMenu = true;

        blackOverlay.gameObject.SetActive (true);
        blackOverlay.GetComponent<Image> ().color = new Color (0f, 0f, 0f, 0f);
        blackOverlay.GetComponent<Image> ().DOFade (1f, 0.8f).OnComplete (() => {
            Application.LoadLevel ("menu");
        });
    }

    public void MusicButtonTapped () {
        // An unsaved key counts as 1 (on); a tap turns 1 into 0 and any other value into 1.
        int musicOn = PlayerPrefs.GetInt ("musicOn", 1);
        if (musicOn == 1) {
            musicOn = 0;
        } else {
            musicOn = 1;
        }

        PlayerPrefs.SetInt ("musicOn", musicOn);

        UpdateMusicAndSoundButtons ();
    }

    /// <summary>
    /// Applies the stored settings: a value of 1 gives volume 1 and a fully opaque icon, any other
    /// value mutes the source and dims the icon to alpha 0.3. Only alpha is changed, so the icon
    /// keeps its tint.
    /// </summary>
    public void UpdateMusicAndSoundButtons () {
        int musicOn = PlayerPrefs.GetInt ("musicOn", 1);
        int effectOn = PlayerPrefs.GetInt ("effectOn", 1);
        if (musicOn == 1) {
            ROAudioData.Instance.backgroundMusic.volume = 1;

            Color c = musicButton.GetComponent<Image> ().color;
            c.a = 1f;
            musicButton.GetComponent<Image> ().color = c;
        } else {
            ROAudioData.Instance.backgroundMusic.volume = 0;

            Color c = musicButton.GetComponent<Image> ().color;
            c.a = 0.3f;
            musicButton.GetComponent<Image> ().color = c;
        }

        if (effectOn == 1) {
            ROAudioData.Instance.effectSource.volume = 1;
            Color c = soundButton.GetComponent<Image> ().color;
            c.a = 1f;
            soundButton.GetComponent<Image> ().color = c;
        } else {
            ROAudioData.Instance.effectSource.volume = 0;
            Color c = soundButton.GetComponent<Image> ().color;
            c.a = 0.3f;
            soundButton.GetComponent<Image> ().color = c;
        }

        // Also refreshes BLogicController's own method of the same name.
        BLogicController.Instance.UpdateMusicAndSoundButtons ();
    }

    public void SoundButtonTapped () {
        // Same flip as for music, on the "effectOn" key.
        int effectOn = PlayerPrefs.GetInt ("effectOn", 1);
        if (effectOn == 1) {
            effectOn = 0;
        } else {
            effectOn = 1;
        }

        PlayerPrefs.SetInt ("effectOn", effectOn);

        UpdateMusicAndSoundButtons ();
    }

    // Update is called once per frame
    void Update () {

    }

    public void ResetButtonTapped () {
        BChessGameController controller = BChessGameController.Instance;
        // The step must run before UpdateStepButtons, which reads currentGrabbingBoxIndex after
        // the change.
        controller.StepGoToFirst ();
        StartCoroutine (IEShowStepBackAnimation ());

        UpdateStepButtons ();
    }

    public void StepBackButtonTapped () {
        BChessGameController controller = BChessGameController.Instance;
        controller.StepGoBack ();
        StartCoroutine (IEShowStepBackAnimation ());

        UpdateStepButtons ();
    }

    /// <summary>
    /// The icon fades in over 0.3 s, holds 0.5 s and fades out over 0.2 s, about 1 s in all, then
    /// is hidden.
    /// </summary>
    public IEnumerator IEShowStepBackAnimation () {
        stepBackShowingIcon.gameObject.SetActive (true);
        stepBackShowingIcon.color = new Color (1f, 1f, 1f, 0f);

        yield return stepBackShowingIcon.DOFade (1f, 0.3f).WaitForCompletion ();

        yield return new WaitForSeconds (0.5f);

        yield return stepBackShowingIcon.DOFade (0f, 0.2f).WaitForCompletion ();

        stepBackShowingIcon.gameObject.SetActive (false);
    }

    public void UpdateStepButtons () {
        BChessGameController controller = BChessGameController.Instance;
        // An index above zero means there is a move to undo; at zero both step-back and reset are
        // disabled.
        if (controller.currentGrabbingBoxIndex > 0) {
            stepBackButton.interactable = true;
            resetBackButton.interactable = true;
        } else {
            stepBackButton.interactable = false;
            resetBackButton.interactable = false;
        }
    }

    /// <summary>
    /// Hides play controls and tutorials, then fades the failed panel in from alpha 0 over 1 s.
    /// </summary>
    public void ShowFailedUI () {
        pauseButton.gameObject.SetActive (false);
        replayButton.gameObject.SetActive (false);
        stepTut.gameObject.SetActive (false);
        BChessGameController.Instance.tutLayer.gameObject.SetActive (false);
        failedUI.gameObject.SetActive (true);
        failedUI.GetComponent<CanvasGroup> ().alpha = 0f;
        failedUI.GetComponent<CanvasGroup> ().DOFade (1f, 1f);

        // The block preview moves under the pause layer's parent at that layer's index plus 6; in
        // UGUI later siblings draw on top, so it renders above the pause layer. The replay button
        // gets the same index within its current parent.
        BChessGameController.Instance.blockPreview.transform.parent = pauseUILayer.parent;
        BChessGameController.Instance.blockPreview.transform.SetSiblingIndex (pauseUILayer.GetSiblingIndex () + 6);
        replayButton.transform.SetSiblingIndex (pauseUILayer.GetSiblingIndex () + 6);

        // Only the preview's two side lines fade out, over 0.5 s.
        BChessGameController.Instance.blockPreview.leftLine.GetComponent<Image> ().DOFade (0, 0.5f);
        BChessGameController.Instance.blockPreview.rightLine.GetChild (0).GetComponent<Image> ().DOFade (0, 0.5f);
    }

    public void showSuccessShareUI () {
        // The guard keeps a repeated call from restarting the fade.
        if (!successShareUI.gameObject.activeSelf) {
            successShareUI.gameObject.SetActive (true);
            successShareUI.GetComponent<CanvasGroup> ().alpha = 0f;
            successShareUI.GetComponent<CanvasGroup> ().DOFade (1f, 0.5f);
        }
    }

    public void ShowSuccessUI () {
        // GameSuccess has already raised "lastLevel" to this level + 1 when this level was the latest.
        if (BLogicController.Instance.CurrentLatestLevel () <= BLogicController.Instance.CurrentLevel () + 1) {
            // For the final level, index totalLevelNum − 1, the stored latest level stays at that
            // index instead of pointing past the end. With 100 levels, finishing index 99 stores
            // 99 and finishing index 50 stores 51. The leaderboard then gets the one-based level
            // number.
            if (BLogicController.Instance.CurrentLevel () == BLogicController.totalLevelNum - 1) {
                BLogicController.Instance.SetCurrentLatestLevel (BLogicController.Instance.CurrentLevel ());
            } else {
                BLogicController.Instance.SetCurrentLatestLevel (BLogicController.Instance.CurrentLevel () + 1);
            }

            //report score to Google Game Service leaderboard
            Social.ReportScore (BLogicController.Instance.CurrentLevel () + 1, BLogicController.GetGPLeaderboardID_Levels (), success => {
            });

        }

        // Fades the preview's whole parent group, and panning is locked so the camera stays put on
        // the success screen.
        BChessGameController.Instance.blockPreview.transform.parent.GetComponent<CanvasGroup> ().DOFade (0f, 0.3f);

        camPan.canPan = false;

        BChessGameController.Instance.tutLayer.gameObject.SetActive (false);
    }
    public void checkRateGame () {
    }

    public void RetryButtonTapped () {
        // The purchase popout appears only when all four hold: retry-purchase is on, the level is
        // at or past the pay start level, chapterUnlocked is still 0 (its default), and the level
        // is at or past the latest unlocked one. Otherwise the board scene reloads.
        if (BLogicController.Instance.GetIFRetryPopPurchase () &&
            BLogicController.Instance.CurrentLevel () >= BLogicController.Instance.GetStartPayLevel () &&
            PlayerPrefs.GetInt ("chapterUnlocked", 0) == 0 &&
            BLogicController.Instance.CurrentLevel () >= BLogicController.Instance.CurrentLatestLevel ()) {
            BLogicController.Instance.isReplaying = true;
            Instance.createPurchasePopout ();
        } else {
            BLogicController.Instance.isReplaying = true;

            blackOverlay.gameObject.SetActive (true);
            blackOverlay.GetComponent<Image> ().color = new Color (0f, 0f, 0f, 0f);
            // Reloading "chessboard" with isReplaying true sends the intro coroutines down their
            // replay branch, which restores placement and panning at once.
            blackOverlay.GetComponent<Image> ().DOFade (1f, 0.8f).OnComplete (() => {
                Application.LoadLevel ("chessboard");
            });
        }
    }

    //debug index
    public void DEBUG_PassLevelButtonTapped () {
        BChessGameController.Instance.DEBUG_QUICK_PASS_LEVEL ();
    }

    public void DEBUG_SetQuailityShadowDis500 () {
        QualitySettings.SetQualityLevel (6);
    }

    public void DEBUG_SetQuailityShadowDis700 () {
        QualitySettings.SetQualityLevel (7);
    }

    public void DEBUG_SetQuailityShadowDis1000 () {
        QualitySettings.SetQualityLevel (8);
    }

    public void DEBUG_SetQuailityShadowDis300 () {
        QualitySettings.SetQualityLevel (9);
    }

    public void SaveLevelButtonTapped () {

    }

    /// <summary>
    /// Intro after a level load. It locks input, refreshes the ground and starts the lift animation
    /// unless this is a replay or a tutorial. Then it shows the title, raises the camera rig and
    /// hides the game UI after one frame. Next the title fades in over 0.8 s, a 1 s wait follows,
    /// the sound plays and the overlay fades out over 2 s while the rig descends. The title fades
    /// after the 2.4 s wait, and the tutorial or the grab-rotater pop and game UI fade-in follow.
    /// </summary>
    public IEnumerator IEStartAnimation () {
        BChessGameController.Instance.canPlaceBoard = false;
        Instance.camPan.canPan = false;
        camPan.canPan = false;

        BChessGameController.Instance.RefreshGroundTopSize ();

        if (!BLogicController.Instance.isReplaying && !BChessGameController.Instance.isInTut) {
            BChessGameController.Instance.blockPreview.StartCoroutine (BChessGameController.Instance.IEGameStartLiftBlocksAnimation ());
        }

        titleTransform.gameObject.SetActive (true);
        titleText.color = new Color (1, 1, 1, 0);

        // The camera's parent starts 20 units up, and the 3 s DOLocalMove below brings it back to
        // zero, giving a descent.
        BChessGameController.Instance.gameCamera.transform.parent.localPosition = new Vector3 (0, 20f, 0);

        yield return new WaitForEndOfFrame ();

        gameUILayer.GetComponent<CanvasGroup> ().alpha = 0;

        yield return titleText.DOFade (1f, 0.8f).WaitForCompletion ();

        yield return new WaitForSeconds (1f);

        ROAudioData.Instance.PlaySound (ROAudioData.Instance.intoGameSound);
        
        overlayBlack.DOFade (0f, 2f);

        // Boards whose wh is below 7 get orthographic size 32, all others 22.26; a larger size
        // shows more of the world.
        float camOthSize = 22.26f;
        if (BChessGameController.Instance.chessBoardBase.wh < 7) {
            camOthSize = 32f;
        }

        //simple animation currently, use Did if need a more fluient animation
        BChessGameController.Instance.gameCamera.transform.parent.DOLocalMove (Vector3.zero, 3f);
        BChessGameController.Instance.gameCamera.orthographicSize = camOthSize;


        // The 2.4 s wait lets most of the 3 s camera move finish before the title fades.
        yield return new WaitForSeconds (1f * 2.4f);

        titleText.DOFade (0, 0.8f);
        titleBackground.DOFade (0, 0.8f);

        BChessGameController.Instance.blockPreview.tutGroup.gameObject.SetActive(false);

        if (BChessGameController.Instance.isInTut) {
            BChessGameController.Instance.StartTut ();
        } else {
            yield return new WaitForSeconds (0.4f * 1f);
            Vector3 sc = grabRotater.transform.localScale;

            // Doubled scale tweened back to the original over 0.4 s makes the rotater pop in.
            grabRotater.transform.localScale = sc * 2;
            grabRotater.transform.DOScale (sc, 0.4f);

            yield return new WaitForSeconds (0.6f * 1f);

            gameUILayer.GetComponent<CanvasGroup> ().DOFade (1, 0.6f);

            // The menu stays disabled during the first-play drop animation; only the replay branch
            // here re-enables it.
            menuButton.enabled = false;

            Vector2 size = ROHelper.GetUIRootCanvasSize (BChessGameController.Instance.blockPreview.transform);

            //回放关卡的情况
            if (BLogicController.Instance.isReplaying) {
                // A replay unlocks placement, panning and the menu immediately and restores the
                // overlay order; a first play keeps everything locked and starts the drop and
                // preview coroutines on blockPreview.
                BChessGameController.Instance.canPlaceBoard = true;
                Instance.camPan.canPan = true;
                camPan.canPan = true;
                menuButton.enabled = true;


                SetProgressAndReplayIndexes ();
            } else {
                //首次过关

                pauseButton.gameObject.SetActive (false);
                replayButton.gameObject.SetActive (false);

                BChessGameController.Instance.canPlaceBoard = false;
                Instance.camPan.canPan = false;
                camPan.canPan = false;


                BChessGameController.Instance.blockPreview.StartCoroutine (BChessGameController.Instance.IEGameStartDropBlocksAnimation ());

                //显示积木剩余
                BChessGameController.Instance.blockPreview.StartCoroutine (BChessGameController.Instance.blockPreview.IEShowAnimation ());

            }
        }

        // Reached after every branch, including the tutorial one, so the next load counts as a
        // first play unless a caller sets the flag again.
        BLogicController.Instance.isReplaying = false;
    }

    /// <summary>
    /// Moves the preview and the replay button under the root canvas, keeping their world
    /// positions, and inserts each just before the pause layer. Each insert reads the pause layer's
    /// index at that moment, so both end up drawn beneath it.
    /// </summary>
    public void SetProgressAndReplayIndexes () {
        //显示积木剩余
        BChessGameController.Instance.blockPreview.transform.SetParent (rootCanvas.transform, true);
        BChessGameController.Instance.blockPreview.transform.SetSiblingIndex (pauseUILayer.GetSiblingIndex () - 1);

        replayButton.transform.SetParent (rootCanvas.transform, true);
        replayButton.transform.SetSiblingIndex (pauseUILayer.GetSiblingIndex () - 1);

        //判定是否到了最后会显示剩余积木
        if (BLogicController.Instance.CurrentLevel () < 9) {
            BChessGameController.Instance.blockPreview.tutGroup.gameObject.SetActive (true);

            BChessGameController.Instance.blockPreview.tutGroup.alpha = 0;
            BChessGameController.Instance.blockPreview.tutGroup.DOFade (1f, 0.6f);
        } else {
            BChessGameController.Instance.blockPreview.tutGroup.gameObject.SetActive (false);
        }
    }

    /// <summary>
    /// Shorter intro for a restart, with no lift or drop animations. The camera rig starts at zero,
    /// the title fades in over 0.5 s, a 0.6 s wait follows and the overlay fades out over 0.8 s.
    /// Only the replay branch unlocks input and makes the pause and replay buttons interactable
    /// again.
    /// </summary>
    public IEnumerator IERestartAnimation () {
        BChessGameController.Instance.canPlaceBoard = false;
        Instance.camPan.canPan = false;
        camPan.canPan = false;

        BChessGameController.Instance.RefreshGroundTopSize ();

        BChessGameController.Instance.blockPreview.tutGroup.gameObject.SetActive(false);

        titleTransform.gameObject.SetActive (true);
        titleText.color = new Color (1, 1, 1, 0);

        BChessGameController.Instance.gameCamera.transform.parent.localPosition = new Vector3 (0, 0, 0f);

        yield return new WaitForEndOfFrame ();
        
        gameUILayer.GetComponent<CanvasGroup> ().alpha = 0;

        yield return titleText.DOFade (1f, 0.5f).WaitForCompletion ();

        yield return new WaitForSeconds (1f * 0.6f);

        ROAudioData.Instance.PlaySound (ROAudioData.Instance.intoGameSound);
        
        overlayBlack.DOFade (0f, 0.8f);

        float camOthSize = 22.26f;
        if (BChessGameController.Instance.chessBoardBase.wh < 7) {
            camOthSize = 32f;
        }

        //simple animation currently, use Did if need a more fluient animation
        BChessGameController.Instance.gameCamera.orthographicSize = camOthSize;

        titleText.DOFade (0, 0.5f);
        titleBackground.DOFade (0, 0.5f);

        if (BChessGameController.Instance.isInTut) {
            BChessGameController.Instance.StartTut ();
        } else {
            yield return new WaitForSeconds (1f * 0.2f);
            Vector3 sc = grabRotater.transform.localScale;

            grabRotater.transform.localScale = sc * 2;
            grabRotater.transform.DOScale (sc, 0.4f);

            yield return new WaitForSeconds (0.4f * 1.5f);

            gameUILayer.GetComponent<CanvasGroup> ().DOFade (1, 0.6f);

            menuButton.enabled = false;

            Vector2 size = ROHelper.GetUIRootCanvasSize (BChessGameController.Instance.blockPreview.transform);

            //回放关卡的情况
            if (BLogicController.Instance.isReplaying) {
                BChessGameController.Instance.canPlaceBoard = true;
                Instance.camPan.canPan = true;
                camPan.canPan = true;
                menuButton.enabled = true;
                Instance.pauseButton.interactable = true;
                Instance.replayButton.interactable = true;

                Instance.SetProgressAndReplayIndexes ();
            }
        }

        BLogicController.Instance.isReplaying = false;
    }

    public void createPurchasePopout () {
        // Empty title and message strings, with the popout window path as the last argument;
        // confirm calls buyChapter and cancel does nothing.
        ROPopoutController.CreatePurchasePopoutAlert (string.Empty, string.Empty, ROPopoutController.PopoutWindowAlertType.ConfrimOrCancel, delegate (ROPopoutController source, ROPopoutController.PopoutWindowAlertActionType actionType) {
            if (actionType == ROPopoutController.PopoutWindowAlertActionType.OnConfirm) {
                buyChapter ();
            } else if (actionType == ROPopoutController.PopoutWindowAlertActionType.OnCancel) {
            }
        }, "Windows/PopoutConfirmPurchase");
    }

    public void createWatchVideoPopout () {
        // With no video available, the game leaves for the menu only when it is finished.
        // Otherwise, zero or fewer remaining watches make confirm open the purchase popout, and
        // one or more make it call watchVideo. Cancel in both cases goes to the menu once the game
        // is finished.
        if (BLogicController.Instance.isVideoAvailable ()) {
            int watchTimes = BLogicController.Instance.GetRemainWatchVideoTimes ();
            if (watchTimes <= 0) {
                ROPopoutController.CreateWatchVideoPopoutAlert (string.Empty, string.Empty, ROPopoutController.PopoutWindowAlertType.ConfrimOrCancel, delegate (ROPopoutController source, ROPopoutController.PopoutWindowAlertActionType actionType) {
                    if (actionType == ROPopoutController.PopoutWindowAlertActionType.OnConfirm) {
                        createPurchasePopout ();
                    } else if (actionType == ROPopoutController.PopoutWindowAlertActionType.OnCancel) {
                        if (BLogicController.Instance.isGameFinished) {
                            Application.LoadLevel ("menu");
                        }
                    }
                }, "Windows/PopoutConfirmWatchVideo");
            } else {
                ROPopoutController.CreateWatchVideoPopoutAlert (string.Empty, string.Empty, ROPopoutController.PopoutWindowAlertType.ConfrimOrCancel, delegate (ROPopoutController source, ROPopoutController.PopoutWindowAlertActionType actionType) {
                    if (actionType == ROPopoutController.PopoutWindowAlertActionType.OnConfirm) {
                        watchVideo ();
                    } else if (actionType == ROPopoutController.PopoutWindowAlertActionType.OnCancel) {
                        if (BLogicController.Instance.isGameFinished) {
                            Application.LoadLevel ("menu");
                        }
                    }
                }, "Windows/PopoutConfirmWatchVideo");
            }
        } else if(BLogicController.Instance.isGameFinished){
            Application.LoadLevel ("menu");
        }
    }

    public void buyChapter () {
        // Hands the SKU to the native bridge; the purchase outcome is not handled in this method.
        PersistentSingleton<RONativeBridge>.Instance.buyProduct(SKU);
    }



    public void buySuccess () {
        // Once chapterUnlocked is 1, RetryButtonTapped skips the purchase popout.
        PlayerPrefs.SetInt ("chapterUnlocked", 1);

        string successString = BLogicController.GetTranslation ("PURCHASE_SUCCESS");

        // The home controller exists only in some scenes, so its button is refreshed only when an
        // instance is present.
        if (PBHomeController.Instance != null) {
            PBHomeController.Instance.refreshUpgradeButton ();
        }

        // Shows the localized success text in a message popout whose confirm does nothing further.
        ROPopoutController.CreatePurchaseSuccessPopoutAlert (string.Empty, successString, ROPopoutController.PopoutWindowAlertType.ConfrimMessage, delegate (ROPopoutController source, ROPopoutController.PopoutWindowAlertActionType actionType) {
            if (actionType == ROPopoutController.PopoutWindowAlertActionType.OnConfirm) {
            }
        }, "Windows/PopoutConfirmUpgradeSuccess");
    }

    public void watchVideo () {
    }

    public void watchVideoSuccessCallback () {
        // An unset count reads as 0, so the first watch stores 1.
        PlayerPrefs.SetInt ("todayWatchTimes", PlayerPrefs.GetInt ("todayWatchTimes") + 1);

        // The flag is set before the reload so the board scene can read it when it loads.
        BLogicController.Instance.loadLevelFromLevelIndex = true;
        Application.LoadLevel ("chessboard");
    }

    //视频播放失败的警告框
    public void watchVideoFailCallback () {
    }
}

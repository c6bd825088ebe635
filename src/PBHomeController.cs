/*
 * Runs the home screen. On start it fades out a black cover, plays the "normal" music, sets the
 * upgrade button from the saved "chapterUnlocked" flag and may ask the native bridge to log in.
 * IEStart fades the home widgets and slides the level menu from menuStartPos to menuEndPos, opened
 * on the page that holds the current level. IEBackHome reverses this. The info panel fades in and
 * out while the upgrade controls fade the opposite way. A purchase goes through a confirm popout
 * and then the native bridge; buySuccess saves the unlock and refreshes the button through the
 * static Instance set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using Lean.Localization;
using TMPro;

public class PBHomeController : MonoBehaviour
{

	public Image circleImage;
	public Text titleText;
	public Text titleSubText;
	public Image settingsButton;
	public CanvasGroup homeGroup;
	public Transform board;
	public Transform block;
	public Transform levels;
	public static bool isLogin = false;
	public Image backButton;
	public Vector3 menuStartPos;
	public Vector3 menuEndPos;
	public Button startButton;
	public CanvasGroup infoCanvas;
	public CanvasGroup blackOverLayer;
	public Button weiboButton;
    public Animator logoAnim;
    public Sprite logoFirstSp;
	public static PBHomeController Instance = null;

	private const string SKU = "unlock_levels";
	private const string STORE_SKU = "sku";
	private const string googlePublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	private static System.Action<bool> authComplete = null;
	private static System.Action<ROPopoutController, ROPopoutController.PopoutWindowAlertActionType> productPurchased = null;

    public Image UpgradeImage;
    public Button UpgradeButton;
    public Sprite[] upgradeSps;
    public Text upgradeText;

	void Awake()
	{
		// Each Awake overwrites this, so buySuccess refreshes the most recently awakened
		// controller.
		Instance = this;
	}
		
	// Use this for initialization
	void Start()
	{
		// The cover starts fully opaque and active, fades over 0.4 seconds, and is deactivated
		// only in the tween's completion callback.
		blackOverLayer.gameObject.SetActive(true);
		blackOverLayer.alpha = 1.0f;
		blackOverLayer.DOFade(0.0f, 0.4f).OnComplete(() =>
		{
 
					blackOverLayer.gameObject.SetActive(false);
		});

        if (LeanLocalization.CurrentLanguage == "Chinese" || LeanLocalization.CurrentLanguage == "ChineseT")
        {
            weiboButton.gameObject.SetActive(false);
        }
        else
        {
            weiboButton.gameObject.SetActive(false);
        }

        ROAudioData.Instance.PlayMusic("normal");

        refreshUpgradeButton();
        StartCoroutine(IEStartLogin());
        // A missing "login" key reads as 0, so the native login is requested until something
        // stores a non-zero value.
        if (PlayerPrefs.GetInt("login", 0) == 0)
        {
            PersistentSingleton<RONativeBridge>.Instance.Login();
        }
        // When the flag is set, the home screen goes straight into level selection instead of
        // waiting for a tap.
        if (BLogicController.Instance.goBackToMenu)
        {
            StartButtonTapped();
        }
    }

    public void checkIfPurchased()
    {
    }

	public void refreshUpgradeButton()
	{
		// Only the value 1 counts as unlocked: the button is disabled, upgradeSps[1] is used and
		// the text turns white. Any other value, including a missing key, shows the purchasable
		// state with upgradeSps[0], so the array needs at least two sprites.
		if (PlayerPrefs.GetInt("chapterUnlocked", 0) == 1)
		{
            UpgradeButton.enabled = false;
            UpgradeImage.sprite = upgradeSps[1];
            upgradeText.text = BLogicController.GetTranslation("UPGRADE_TEXT");
            upgradeText.color = new Color32(255,255,255, 255);
		}
		else
		{
            UpgradeButton.enabled = true;
            UpgradeImage.sprite = upgradeSps[0];
            upgradeText.text = BLogicController.GetTranslation("PURCHASE_TEXT");
            upgradeText.color = new Color32(0, 0, 0, 255);
		}
	}

	public IEnumerator IEStartLogin()
	{
        // After a 0.3 second delay this clears firstTimeEnterGame; nothing else happens here.
        yield return new WaitForSeconds(0.3f);
		if (BLogicController.Instance.firstTimeEnterGame)
		{
			
			BLogicController.Instance.firstTimeEnterGame = false;
		}


	}

	public void PlaySound(AudioClip au)
	{
		ROHelper.PlayClipAtPoint(au, transform.position, 1.0f);
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void StartButtonTapped()
	{

		StartCoroutine(IEStart());
	}

	public void BackButtonTapped()
	{
		StartCoroutine(IEBackHome());
	}

	public IEnumerator IEStart()
	{
		startButton.gameObject.SetActive(false);
		circleImage.DOFade(0.0f, 0.3f);
		settingsButton.DOFade(0.0f, 0.3f);
		UpgradeImage.DOFade(0.0f, 0.3f);
		upgradeText.DOFade(0.0f, 0.3f);
		backButton.gameObject.SetActive(true);

		levels.position = menuStartPos;
		levels.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.3f);
		ROAudioData.Instance.PlaySound(ROAudioData.Instance.woosh);

		// The +1 treats CurrentLevel as zero-based. With 20 levels per page and level 25:
		// ceil(26/20)-1 = 1. With 60 levels in total, the last page is ceil(60/20)-1 = 2, so the
		// result is min(1, 2) = 1.
		int page = Mathf.Min(Mathf.CeilToInt((BLogicController.Instance.CurrentLevel() + 1) / (float)PBLevelMenu.levelsPerPage) - 1, Mathf.CeilToInt(BLogicController.totalLevelNum / (float)PBLevelMenu.levelsPerPage) - 1);
		levels.GetComponent<PBLevelMenu>().currentPageIndex = page;
		levels.GetComponent<PBLevelMenu>().UpdatePage();
		// The center box takes the style of the page's first level, minus one.
		levels.GetComponent<PBLevelMenu>().ChangeCenterBox(BLogicController.Instance.GetStyleForLevel(page * PBLevelMenu.levelsPerPage) - 1);

		CanvasGroup vc = levels.GetComponent<PBLevelMenu>().indicator.GetComponent<CanvasGroup>();
		vc.alpha = 0f;
		DOTween.To(() => vc.alpha, x => vc.alpha = x, 1.0f, 0.5f);

		// Placed at menuStartPos again right before the slide, so the tween always starts from the
		// same point.
		levels.position = menuStartPos;
		levels.DOMove(menuEndPos, 0.6f).SetEase(Ease.OutBack);

        // The wait matches the 0.6 second slide. The 0.3 second fades are finished by then, so the
        // home widgets can be hidden.
        yield return new WaitForSeconds(0.6f);
		settingsButton.gameObject.SetActive(false);
        UpgradeImage.gameObject.SetActive(false);
        upgradeText.gameObject.SetActive(false);


		backButton.DOFade(1.0f, 0.2f);

		string logoTitle = LeanLocalization.GetTranslationText("SELECT LEVEL LOGO");
		titleText.DOText(logoTitle, 0.3f);
		titleSubText.DOText(string.Empty, 0.3f);
    }

	public IEnumerator IEBackHome()
	{
		// The three 0.7 second waits total 2.1 seconds, so the 0.9 second slide ends before levels
		// is deactivated. The start button comes back only at the end.
		levels.GetComponent<PBLevelMenu>().ChangeCenterBox(0);
		circleImage.DOFade(1.0f, 0.7f);
		backButton.DOFade(0.0f, 0.7f);
        CanvasGroup vc = levels.GetComponent<PBLevelMenu>().indicator.GetComponent<CanvasGroup>();
        DOTween.To(() => vc.alpha, x => vc.alpha = x, 0.0f, 0.5f);
		levels.DOMove(menuStartPos, 0.9f).SetEase(Ease.OutBack);
		yield return new WaitForSeconds(0.7f);
		backButton.gameObject.SetActive(false);
		settingsButton.gameObject.SetActive(true);
		settingsButton.DOFade(1.0f, 0.5f);
        UpgradeImage.gameObject.SetActive(true);
        upgradeText.gameObject.SetActive(true);
        UpgradeImage.DOFade(1.0f, 0.5f);
        upgradeText.DOFade(1.0f, 0.5f);
		string logoTitle = LeanLocalization.GetTranslationText("PUZZLE BLOCKS LOGO");
		titleText.DOText(logoTitle, 0.7f);
		yield return new WaitForSeconds(0.7f);
		titleSubText.DOText("PUZZLE BLOCKS", 0.7f);
		yield return new WaitForSeconds(0.7f);
		startButton.gameObject.SetActive(true);
		levels.gameObject.SetActive(false);
	}

	public void InfoButtonTapped()
	{
		infoCanvas.gameObject.SetActive(true);
		infoCanvas.alpha = 0f;
        UpgradeImage.DOFade(0.0f, 0.4f);
        upgradeText.DOFade(0.0f, 0.4f);
        logoAnim.transform.GetComponent<SpriteRenderer>().sprite = logoFirstSp;
		// The logo animator starts, and the upgrade controls are deactivated, only once the panel
		// is fully visible.
		infoCanvas.DOFade(1.0f, 0.4f).OnComplete(()=> {
            logoAnim.enabled = true;
            UpgradeImage.gameObject.SetActive(false);
            upgradeText.gameObject.SetActive(false);
        });
	}
	public void InfoBackButtonTapped()
	{
        // The animator is stopped and the first logo sprite restored, so the next opening starts
        // from the same frame.
        logoAnim.enabled = false;
        logoAnim.transform.GetComponent<SpriteRenderer>().sprite = logoFirstSp;
        infoCanvas.DOFade(0.0f, 0.4f).OnComplete(() =>
        {
            infoCanvas.gameObject.SetActive(false);
            UpgradeImage.gameObject.SetActive(true);
            upgradeText.gameObject.SetActive(true);
            UpgradeImage.DOFade(1.0f, 0.5f);
            upgradeText.DOFade(1.0f, 0.5f);
		});
	}
    
	public void RateButtonTapped()
	{
	}

	public void WeiboButtonTapped()
	{
		Application.OpenURL("http://weibo.com/1234567890");
	}

	public void TwitterButtonTapped()
	{
		Application.OpenURL("https://twitter.com/samplegamesteam");
	}

	public void FacebookButtonTapped()
	{
		Application.OpenURL("https://www.facebook.com/samplegamesteam");
	}

	public void LeaderboardButtonTapped()
	{
		if (Social.localUser.authenticated)
		{
		}
		else
		{
			// Authenticate reports through this callback; the log after the call runs without
			// waiting for it.
			Social.localUser.Authenticate(delegate (bool success)
			{
				Debug.Log("PlayGamesPlatform login end." + success);
				if (success)
				{
					Debug.Log("Log In Success.");
				}
				else
				{
					Debug.Log("Log In Failed.");
				}
			});
			Debug.Log("PlayGamesPlatform login end.");

		}
	}

	public void upgradeButtonTapped()
	{
		createPurchasePopout();
	}
	//Popout
	public void createPurchasePopout()
	{
		{
			// Only OnConfirm leads to buyChapter; any other action from the popout does nothing
			// here.
			ROPopoutController.CreatePurchasePopoutAlert(string.Empty, string.Empty, ROPopoutController.PopoutWindowAlertType.ConfrimOrCancel, (a, b) =>
			{
				if (b == ROPopoutController.PopoutWindowAlertActionType.OnConfirm)
				{
					buyChapter();
				}
			}, "Windows/PopoutConfirmPurchase");
		}
	}
	public void buyChapter()
	{
		
		// This only starts the purchase; the unlock is stored by buySuccess.
		PersistentSingleton<RONativeBridge>.Instance.buyProduct(SKU);
	}

	public void buySuccess() {
		// The flag is written before refreshUpgradeButton runs, so the refresh shows the unlocked
		// state.
		PlayerPrefs.SetInt("chapterUnlocked", 1);

		string temp = BLogicController.GetTranslation("PURCHASE_SUCCESS");
        // The refresh goes through the static Instance rather than this object, and is skipped
        // when no controller has awoken.
        if (Instance != null)
        {
            Instance.refreshUpgradeButton();
        }
        // The confirm callback takes no action, so this popout only informs the player.
        ROPopoutController.CreatePurchaseSuccessPopoutAlert(string.Empty, temp, ROPopoutController.PopoutWindowAlertType.ConfrimMessage, (a, b) =>
			{
				if (b == ROPopoutController.PopoutWindowAlertActionType.OnConfirm)
				{
				}
			}, "Windows/PopoutConfirmUpgradeSuccess");
	}
}

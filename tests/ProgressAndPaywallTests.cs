/*
 * Checks the level progress rules and the paid-level purchase flow by calling game methods
 * directly, with no command player. Each test starts from Fresh, which resets the engine and gives
 * it a new saved-data folder. BuildMenu builds only what the level pages touch, and Frame advances
 * the engine so calls that show popups or load scenes take effect. The paid answer is switched on
 * in try/finally so it never carries over to other tests.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProgressAndPaywallTests {
	static void Fresh() {
		EngineHost.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "pb-progress-" + Guid.NewGuid().ToString("N"));
		PlatformServices.paidAnswerForTests = false;
		ROPopoutController.isShowingPopout = false;
	}

	static void Frame() {
		// One frame at 60 per second, enough for a tap's popup or scene load to take effect.
		EngineHost.Frame(1 / 60f);
	}

	static T Make<T>(string name) where T : Component {
		return new GameObject(name).AddComponent<T>();
	}

	// The menu scene's parts the level pages need: the home controller (its Start not run), the
	// level panel with eight buttons, and the two purchase popups.
	static PBLevelMenu BuildMenu() {
		// Empty scene builders let these scenes load without any content.
		EngineHost.RegisterScene("menu", () => { });
		EngineHost.RegisterScene("chessboard", () => { });
		EngineHost.LoadScene("menu");
		foreach (string path in new[] { "Windows/PopoutConfirmPurchase", "Windows/PopoutConfirmUpgradeSuccess" }) {
			// Popups are created from these resource paths, so they are registered before any tap
			// can open one.
			Resources.Register(path, EngineHost.AsPrefab(Make<ROPopoutController>(path)).gameObject);
		}
		PBHomeController home = Make<PBHomeController>("home");
		// Disabled so the home controller's Start doesn't run, leaving the level page chosen by
		// the test.
		home.enabled = false;
		home.UpgradeButton = Make<Button>("upgrade");
		home.UpgradeImage = Make<Image>("upgradeImage");
		home.upgradeText = Make<Text>("upgradeText");
		home.upgradeSps = new Sprite[2];
		PBLevelMenu menu = Make<PBLevelMenu>("levels");
		// Eight buttons make one page, and each has a child Text because the menu writes the level
		// number through GetComponentInChildren.
		for (int i = 0; i < 8; i++) {
			Button b = Make<Button>("level" + i);
			Make<Text>("text").transform.SetParent(b.transform);
			menu.levelButtons.Add(b);
		}
		return menu;
	}

	static ROPopoutController Popup() {
		return UnityEngine.Object.FindObjectOfType<ROPopoutController>();
	}

	[Fact]
	public void LatestLevelSharesGameSuccessKeyAndStylesFollowPages() {
		Fresh();
		BLogicController logic = BLogicController.Instance;
		Assert.Equal(0, logic.CurrentLatestLevel());
		// The latest level is stored under "lastLevel", the same key the game writes when a level
		// is won, so either writer is seen by CurrentLatestLevel.
		logic.SetCurrentLatestLevel(5);
		Assert.Equal(5, PlayerPrefs.GetInt("lastLevel", 0));
		PlayerPrefs.SetInt("lastLevel", 12); // what GameSuccess writes after level 12
		Assert.Equal(12, logic.CurrentLatestLevel());
		for (int level = 0; level < 48; level++) {
			// the page PBHomeController.IEStart opens for the level
			int page = Mathf.Min(Mathf.CeilToInt((level + 1) / 8.0f) - 1, Mathf.CeilToInt(BLogicController.totalLevelNum / 8.0f) - 1);
			// The style is the page number plus one, with the page capped at the last page that
			// totalLevelNum allows.
			Assert.Equal(page + 1, logic.GetStyleForLevel(level));
		}
		logic.SetCurrentLevel(15);
		// Level index 15 is the last one on page 1, so it has style 2 and is where the style ends;
		// index 16 starts page 2 with style 3.
		Assert.Equal(2, logic.GetCurrentStyle());
		Assert.True(logic.ShouldShowStyleEnd());
		logic.SetCurrentLevel(16);
		Assert.Equal(3, logic.GetCurrentStyle());
		Assert.False(logic.ShouldShowStyleEnd());
	}

	[Fact]
	public void PaidLevelOpensThePurchaseAndPlaysOnceBought() {
		Fresh();
		PBLevelMenu menu = BuildMenu();
		BLogicController logic = BLogicController.Instance;
		logic.SetCurrentLatestLevel(17);
		menu.currentPageIndex = 2;
		// Page 2 starts at index 16, so button 1 is index 17, equal to the latest level.
		menu.LevelButtonTapped(1); // level index 17, paid and not bought: the purchase popup
		Frame();
		Assert.True(ROPopoutController.isShowingPopout);
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.NotEqual(17, logic.CurrentLevel());

		PlatformServices.paidAnswerForTests = true;
		try {
			Popup().ConfirmButtonTapped();
		} finally {
			PlatformServices.paidAnswerForTests = false;
		}
		Frame();
		Assert.Equal(1, PlayerPrefs.GetInt("chapterUnlocked", 0));
		// Closing the success popup before tapping again, so no popup is left open when the level
		// button is pressed.
		Popup().ConfirmButtonTapped(); // the success popup
		Frame();
		menu.LevelButtonTapped(1);
		Frame();
		Assert.Equal("chessboard", Application.loadedLevelName);
		Assert.Equal(17, logic.CurrentLevel());
	}
}

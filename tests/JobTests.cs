/*
 * Drives the game's scenes frame by frame through text commands such as load, wait, send, key and
 * drag, then checks the resulting objects, prefs, audio and timing. JobTest gives each test fresh
 * engine state, its own saved-data folder and captured console output. Play runs a batch of
 * commands and returns only the output printed during that batch, so a test can run several
 * batches and check each one separately. The constructor's resets must come before the first Play,
 * because the store answer, popup flag and exception count are static and otherwise carry over
 * from test to test.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game's jobs played as a player plays them: the example's scenes and command player on the
// stand-in's loop. Every Play fails the test when the game's code logged an exception.
public abstract class JobTest : IDisposable {
	/// <summary>
	/// One command player serves every Play in a test, so a scene loaded in one batch is still
	/// there for the next.
	/// </summary>
	readonly Player player = new Player();
	/// <summary>
	/// Receives everything the game writes to Console once the constructor redirects it, and Play
	/// slices it by length.
	/// </summary>
	readonly StringWriter log = new StringWriter();
	/// <summary>
	/// Captured before redirection so Dispose can restore the real console output.
	/// </summary>
	readonly TextWriter stdout = Console.Out;
	/// <summary>
	/// A unique folder per test, so saved data from one test never shows up in another.
	/// </summary>
	readonly string data = Path.Combine(Path.GetTempPath(), "pb-jobs-" + Guid.NewGuid().ToString("N"));

	/// <summary>
	/// Fixed seed and zeroed counters make every run repeat exactly, and registering scenes before
	/// any load lets "load menu" and the others resolve.
	/// </summary>
	protected JobTest() {
		EngineHost.Reset();
		Application.persistentDataPath = data;
		PlatformServices.paidAnswerForTests = false;
		ROPopoutController.isShowingPopout = false;
		UnityEngine.Random.seed = 1;
		Player.Exceptions = 0;
		Scenes.RegisterAll();
		Console.SetOut(log);
	}
	/// <summary>
	/// Restores the console first, so later tests and the runner print normally, then removes the
	/// folder and everything in it.
	/// </summary>
	public void Dispose() {
		Console.SetOut(stdout);
		Directory.Delete(data, true);
	}

	// Runs the command lines and returns what the game printed meanwhile.
	protected string Play(params string[] lines) {
		// Remembering the length before running lets the returned text cover only this batch; for
		// example, a second Play returns none of the first batch's output.
		int from = log.GetStringBuilder().Length;
		foreach (string l in lines) player.Run(l);
		Assert.Equal(0, Player.Exceptions);
		// Carriage returns are stripped so Contains and Equal checks match the same way on every
		// platform.
		return log.ToString().Substring(from).Replace("\r", "");
	}
	protected static void Prefs(string key, int v) { PlayerPrefs.SetInt(key, v); }
	protected static int Pref(string key) { return PlayerPrefs.GetInt(key, 0); }
	protected static T Get<T>(string name) where T : Component { return Player.Find(name).GetComponent<T>(); }
	/// <summary>
	/// False both when nothing has that name and when the object or one of its parents is inactive.
	/// </summary>
	protected static bool On(string name) { GameObject g = Player.Find(name); return g && g.activeInHierarchy; }
	protected static string Txt(string name) { return Get<Text>(name).text; }
	protected static ROPopoutController Popup() { return UnityEngine.Object.FindObjectOfType<ROPopoutController>(); }
	protected static string Scene { get { return Application.loadedLevelName; } }
	/// <summary>
	/// Waits half a second for the home screen's fade, taps Start, then waits for the level pages
	/// to slide in.
	/// </summary>
	protected string ToLevelPages() { return Play("load menu", "wait 0.5", "send Home StartButtonTapped", "wait 1.5"); }
}

public class MenuJobTests : JobTest {
	[Fact]
	public void HomeScreenFadesInPlaysMusicShowsUpgradeStateAndSignsIn() {
		Play("load menu", "wait 0.1");
		Assert.True(On("BlackOverLayer"));
		// The login pref is already set 0.1s after loading, before the fade ends.
		Assert.Equal(1, Pref("login"));
		Play("wait 0.5");
		Assert.False(On("BlackOverLayer"));
		AudioSource music = ROAudioData.Instance.backgroundMusic;
		Assert.True(music.isPlaying);
		Assert.Equal("normal", music.clip.name);
		Assert.Equal("UNLOCK ALL LEVELS", Txt("UpgradeText"));
		Assert.True(Get<Button>("Upgrade").enabled);
		Assert.True(On("Start"));
		Assert.False(On("Levels"));
		// Setting the unlock pref and reloading shows the home screen reading it when it starts.
		Prefs("chapterUnlocked", 1);
		Play("load menu", "wait 0.5");
		Assert.Equal("ALL LEVELS UNLOCKED", Txt("UpgradeText"));
		Assert.False(Get<Button>("Upgrade").enabled);
	}

	[Fact]
	public void StartOpensTheCurrentLevelsPageAndBackReturnsHome() {
		Prefs("currentLevel", 10);
		Prefs("lastLevel", 12);
		ToLevelPages();
		PBLevelMenu m = Get<PBLevelMenu>("Levels");
		Assert.True(On("Levels") && On("Back") && On("CenterBox2"));
		Assert.False(On("Start") || On("CenterBox1"));
		Assert.Equal(1, m.currentPageIndex);
		Assert.Equal("9", m.levelButtons[0].GetComponentInChildren<Text>().text);
		Assert.True(m.levelButtons[4].interactable); // level 13 is the latest reached
		Assert.False(m.levelButtons[5].interactable);
		Assert.Equal(Vector3.zero, m.transform.position);
		Assert.Equal("SELECT LEVEL", Txt("Title"));
		Play("send Home BackButtonTapped", "wait 3");
		Assert.False(On("Levels") || On("Back"));
		Assert.True(On("Start"));
		Assert.Equal("PUZZLE BLOCKS", Txt("Title"));
		Assert.Equal("PUZZLE BLOCKS", Txt("SubTitle"));
	}

	[Fact]
	public void LevelButtonsPlayUnlockedLevelsAndPaidOnesAskToBuy() {
		Prefs("lastLevel", 17);
		ToLevelPages();
		// Level index 0 opens page 0, so two Next taps reach page 2, where button 2 is index 18,
		// above the latest level 17.
		Play("send Levels NextPageTapped", "send Levels NextPageTapped", "send Levels LevelButtonTapped 2", "wait 0.2");
		Assert.Equal(2, Get<PBLevelMenu>("Levels").currentPageIndex);
		Assert.Equal("menu", Scene); // level 19: locked
		Assert.False(Popup());
		Play("send Levels LevelButtonTapped 0", "wait 0.2"); // level 17: paid, not bought
		Assert.True(ROPopoutController.isShowingPopout);
		Assert.Equal("menu", Scene);
		// Going back to page 1 makes button 3 index 11, a free level within reach, so the
		// chessboard loads with that index stored as the current level.
		Play("send PopoutConfirmPurchase CancelButtonTapped", "send Levels PrevPageTapped", "send Levels LevelButtonTapped 3", "wait 0.2");
		Assert.Equal("chessboard", Scene);
		Assert.Equal(11, Pref("currentLevel"));
		Assert.True(BLogicController.Instance.loadLevelFromLevelIndex);
	}

	[Fact]
	public void InfoPanelOpensAndCloses() {
		Play("load menu", "wait 0.5", "send Home InfoButtonTapped", "wait 0.5");
		Assert.True(On("Info"));
		Assert.Equal(1f, Get<CanvasGroup>("Info").alpha);
		Assert.True(Get<Animator>("Logo").enabled);
		Assert.False(On("UpgradeText"));
		Play("send Home InfoBackButtonTapped", "wait 0.5");
		Assert.False(On("Info"));
		Assert.False(Get<Animator>("Logo").enabled);
		Assert.True(On("UpgradeText"));
	}

	[Fact]
	public void UpgradeStaysLockedUntilThePurchaseIsPaid() {
		Play("load menu", "wait 0.5", "send Home upgradeButtonTapped", "wait 0.1");
		Assert.Equal("UNLOCK ALL LEVELS", Popup().titleText.text);
		Play("send PopoutConfirmPurchase ConfirmButtonTapped", "wait 0.1"); // the store answers not paid
		Assert.False(Popup());
		Assert.Equal(0, Pref("chapterUnlocked"));
		Assert.Equal("UNLOCK ALL LEVELS", Txt("UpgradeText"));
		PlatformServices.paidAnswerForTests = true;
		// The paid answer is reset in finally so a failed assertion inside Play cannot leave it on
		// for later tests.
		try {
			Play("send Home upgradeButtonTapped", "wait 0.1", "send PopoutConfirmPurchase ConfirmButtonTapped", "wait 0.1");
		} finally {
			PlatformServices.paidAnswerForTests = false;
		}
		Assert.Equal(1, Pref("chapterUnlocked"));
		Assert.Equal("All levels are unlocked. Thank you!", Popup().contentText.text);
		Assert.Equal("ALL LEVELS UNLOCKED", Txt("UpgradeText"));
		Assert.False(Get<Button>("Upgrade").enabled);
	}

	[Fact]
	public void SocialLinksPrintTheirAddressesAndLeaderboardSignsIn() {
		Play("load menu", "wait 0.5");
		Assert.False(Social.localUser.authenticated);
		// The game prints each link it opens, so the Play output is what the assertions check.
		string o = Play("send Home TwitterButtonTapped", "send Home FacebookButtonTapped", "send Home WeiboButtonTapped", "send Home LeaderboardButtonTapped");
		Assert.Contains("OpenURL: https://twitter.com/samplegamesteam", o);
		Assert.Contains("OpenURL: https://www.facebook.com/samplegamesteam", o);
		Assert.Contains("OpenURL: http://weibo.com/1234567890", o);
		// Tapping the leaderboard signs the local user in, which was not signed in before the tap.
		Assert.True(Social.localUser.authenticated);
	}

	[Fact]
	public void MenuButtonReturnsToTheLevelPagesAndHomeButtonToTheHomeScreen() {
		Prefs("currentLevel", 2);
		Prefs("lastLevel", 3);
		// Current level 2 puts page 0 on screen on the way back, and button 1 (index 1) is within
		// latest level 3, so the later tap starts a level.
		Play("load chessboard", "wait 1", "send UI MenuButtonTapped", "wait 0.5");
		Assert.Equal("chessboard", Scene); // the fade to black first
		Play("wait 2");
		Assert.Equal("menu", Scene);
		Assert.True(On("Levels"));
		Assert.False(On("Start"));
		Play("send Levels LevelButtonTapped 1", "wait 1", "send UI HomeButtonTapped", "wait 2");
		Assert.Equal("menu", Scene);
		Assert.False(On("Levels"));
		Assert.True(On("Start"));
	}
}

public class StoryAndStandAloneJobTests : JobTest {
	[Fact]
	public void StoryShowsDialogSlowsTimeWhilePressedCyclesDotsAndEnds() {
		// The loading dots grow to five and then shrink, so the counts checked depend on the exact
		// times waited.
		Play("load story", "wait 1.25");
		Assert.Equal("..", Txt("Loading"));
		Play("wait 1.5");
		Assert.Equal(".....", Txt("Loading"));
		Play("wait 1"); // one dot less a tick on the way down
		Assert.Equal("...", Txt("Loading"));
		Play("send Story ShowDialogPanel", "wait 0.4", "send Story ShowDialog Hello there", "wait 0.5");
		Assert.Equal(1f, Get<CanvasGroup>("DialogPanel").alpha);
		// The game stops while the dialog is shown and runs again once Next is tapped.
		Assert.Equal(0f, Time.timeScale);
		Assert.False(On("Loading") || On("StoryNext"));
		Assert.Equal("Hello there", Txt("DialogText"));
		Play("wait 2.5");
		Assert.True(On("NextIndicator") && On("StoryNext"));
		Play("send Story StoryNextButtonTapped", "wait 0.1");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(On("StoryNext"));
		// From here game time runs only while the screen is pressed, and at half speed: one second
		// held gives about half a second, and one second without a press gives none.
		Play("send Story StartToTapProgress");
		float t = Time.time;
		Play("drag 100 100 100 100 1"); // held for a second: half speed
		Assert.InRange(Time.time - t, 0.45f, 0.55f);
		t = Time.time;
		Play("wait 1");
		Assert.Equal(t, Time.time);
		// Ending the story restores normal time before the menu loads.
		Play("send Story StopToTapProgress", "send Story Over", "wait 0.1");
		Assert.Equal("menu", Scene);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void PendulumSwingsBetweenPlusAndMinusNinety() {
		Play("load ship", "wait 0.02");
		Transform pivot = Player.Find("Pivot").transform;
		// eulerAngles reports 0 to 360, so the swing to -90 reads as 270.
		Assert.InRange(pivot.eulerAngles.z, 89.5f, 90.5f);
		Play("wait 6.26"); // half a period (2 pi / speed 0.5)
		Assert.InRange(pivot.eulerAngles.z, 269.5f, 270.5f);
		Play("wait 3.14");
		// Shifting by 180 maps the angle to -180..180, so an angle near zero passes whether it is
		// just above 0 or just below 360.
		Assert.InRange((pivot.eulerAngles.z + 180) % 360 - 180, -2f, 2f);
		Play("wait 3.14");
		Assert.InRange(pivot.eulerAngles.z, 89.5f, 90.5f);
	}

	[Fact]
	public void ShipFliesTurnsWithArrowKeysAndWrapsAround() {
		Play("load ship", "wait 1");
		Transform ship = Player.Find("Ship").transform;
		// After one second the ship is about 4 units along x, which the turn and wrap checks below
		// rely on.
		Assert.InRange(ship.position.x, 3.9f, 4.1f);
		Play("key LeftArrow 1"); // a quarter turn on an arc of radius 4 / (pi / 2)
		Assert.InRange(ship.eulerAngles.z, 89f, 91f);
		// A quarter turn over four units of arc has radius 4 / (pi / 2), about 2.55, which is both
		// the height reached and the x added.
		Assert.InRange(ship.position.y, 2.4f, 2.7f);
		Play("wait 1"); // past the top edge (y 6) it comes back at the bottom one
		// Another four units upward takes y from about 2.55 to about 6.55, past the top edge at 6,
		// so the ship reappears at about -5.45 while x stays near 6.55.
		Assert.InRange(ship.position.y, -6f, -5f);
		Assert.InRange(ship.position.x, 6.4f, 6.8f);
		Play("key RightArrow 1");
		Assert.InRange((ship.eulerAngles.z + 180) % 360 - 180, -1f, 1f);
	}
}

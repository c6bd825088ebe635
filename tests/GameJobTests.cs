/*
 * Plays the chessboard scene through JobTest's script commands and checks what a player sees and
 * what gets saved, from a level's intro through pushes, wins, failures, undo and the next-level
 * and paywall flow. Level saves the chosen level, loads the scene and waits out the intro. Tests
 * then send edge-cell touches, drags and UI messages, and read the outcome through the controller
 * singleton and the x,y lists that Blocks and Targets print.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game scene's jobs on the example's levels (Scenes.Levels; cells x, y from the bottom left).
public class GameJobTests : JobTest {
	/// <summary>
	/// Read anew on each use, since a retry or a next level replaces the controller, as the NotSame
	/// asserts show.
	/// </summary>
	static BChessGameController G { get { return BChessGameController.Instance; } }
	/// <summary>
	/// Used as the count of pushes made: refused and tutorial-rejected pushes leave it unchanged.
	/// </summary>
	static int Steps { get { return G.currentGrabbingBoxIndex; } }
	static Transform Rig { get { return G.gameCamera.transform.parent; } }

	// Level n (from 0) as the saved current level, loaded and played past its intro.
	string Level(int n) {
		Prefs("currentLevel", n);
		// Math.Max keeps a higher saved lastLevel, so playing an earlier level never lowers
		// progress.
		Prefs("lastLevel", Math.Max(n, Pref("lastLevel")));
		// The 11-second wait outlasts the intro: at 0.1 s the title test still sees the lifted
		// preview, and after 11 s the dropped board.
		return Play("load chessboard", "wait 11");
	}
	static string Blocks() { return string.Join(" ", G.blocks.ConvertAll(b => b.Position.x + "," + b.Position.y)); }
	static List<PBTargetEffect> Effects() { return G.hintObjects.ConvertAll(h => h.tarEffect.GetComponent<PBTargetEffect>()); }
	/// <summary>
	/// A 1 after the = means a block covers the target, as 4,0=1 once block 0 slides onto 4,0.
	/// </summary>
	static string Targets() { return string.Join(" ", G.hintObjects.ConvertAll(h => h.Position.x + "," + h.Position.y + "=" + h.tarEffect.GetComponent<PBTargetEffect>().matchState)); }

	[Fact]
	public void LevelStartsWithBoardPreviewStyleTitleAndIntro() {
		Prefs("currentLevel", 2);
		Play("load chessboard", "wait 0.1");
		Assert.True(On("Title"));
		// Level index 2 shows as LEVEL - 03, counting from one.
		Assert.Equal("LEVEL - 03", Txt("TitleText"));
		Assert.Equal(new Vector3(0, 20, 0), Rig.localPosition);
		Assert.All(G.blocks, b => Assert.True(b.transform.localPosition.y >= 8)); // lifted
		// The preview holds one dot count per step, 3 then 1, and the hint names the current 3.
		Assert.Equal(new[] { 3, 1 }, G.blockPreview.steps.ConvertAll(s => s.dots.Count));
		Assert.Equal("CURRENT STEP: 3 CUBES", Txt("HintText"));
		Assert.NotNull(Get<Kirnu.OceanWaver>("StyleOcean").mesh);
		Assert.Equal(new Vector3(2.41195f, 23.88639f, 2.41196f), Player.Find("Style1").transform.localScale);
		Assert.Null(G.style2);
		Play("wait 11");
		Assert.Equal("0,0 2,4 2,1", Blocks());
		Assert.Equal("4,0=0 2,2=0", Targets());
		Assert.All(G.blocks, b => Assert.Equal(0f, b.transform.localPosition.y, 3)); // dropped
		Assert.Equal(Vector3.zero, Rig.localPosition);
		Assert.Equal(32f, G.gameCamera.orthographicSize);
		Assert.True(G.canPlaceBoard && Get<Button>("Pause").interactable);
		Assert.False(On("Tutorial"));
	}

	[Fact]
	public void PushFromAnEdgeSlidesTheTouchedBlocksAndMovesThePreviewOn() {
		Level(2);
		string o = Play("touch 2 3", "wait 1"); // an inner cell: no push
		Assert.DoesNotContain("step is", o);
		Assert.Equal(0, Steps);
		o = Play("touch -1 0", "wait 1"); // 3 cubes from the left: only A, the nearest, slides
		Assert.Equal("4,0 2,4 2,1", Blocks());
		Assert.Equal(1, Steps);
		// Two rows of the printout: row 1 with block 2 at x=2, over row 0 with block 0 now at x=4.
		Assert.Contains(". . 2 . .\n. . . . 0\n", o);
		Assert.Equal("FINAL STEP: 1 CUBE", Txt("HintText"));
		Assert.Equal("4,0=1 2,2=0", Targets());
		Play("touch -1 0", "wait 0.4"); // A stands at the wall: nothing moves, a red flash
		Assert.True(PBCameraEffectController.Instance.chromaticEffect.enabled);
		Play("wait 1");
		Assert.Equal("4,0 2,4 2,1", Blocks());
		Assert.Equal(1, Steps);
		Assert.True(G.canPlaceBoard);
	}

	[Fact]
	public void CoveringEveryTargetWinsAndSavesProgressAndScreenshot() {
		Level(1);
		// Level 1 is won in two pushes, from the left of row 3 and from the right of row 0.
		string o = Play("touch -1 3", "wait 1", "touch 4 0", "wait 2");
		Assert.Equal("3,3 0,0", Blocks());
		Assert.True(G.currentGameFinished);
		Assert.DoesNotContain("ReadPixels", o); // the screenshot is read from a whole frame
		Assert.Equal(2, Pref("lastLevel")); // saved as the success sequence starts
		byte[] png = File.ReadAllBytes(BLogicController.Instance.screenShotPath);
		// Every PNG file starts with 0x89 followed by the letters P, N and G.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png[0..4]);
		Play("wait 6");
		Assert.Equal("gameSucess2", G.rootAnimator.playing);
		Assert.Equal(45f, G.nextButton.eulerAngles.y, 2);
		Assert.All(G.blocks, b => Assert.Equal(3.612f, b.transform.localPosition.y, 2));
		Assert.True(BLogicController.Instance.isGameFinished);
		// The Social stub keeps the highest score reported per board, here 2.
		Assert.Equal(2, Social.BestScore(BLogicController.GetGPLeaderboardID_Levels()));
	}

	[Fact]
	public void UsingEveryStepWithATargetLeftShowsTheFailedScreen() {
		Level(1);
		Play("touch 3 -1", "wait 1", "touch -1 3", "wait 1.5");
		Assert.Equal("2,3 3,3", Blocks());
		// Time runs at 0.3 while the failure plays out and is back at 1 once the Failed screen is
		// fully shown.
		Assert.Equal(0.3f, Time.timeScale);
		Play("wait 3");
		Assert.True(On("Failed"));
		Assert.Equal(1f, Get<CanvasGroup>("Failed").alpha);
		Assert.False(On("Pause"));
		Assert.Equal(1f, Time.timeScale);
		Play("send UI StepBackButtonTapped", "wait 0.5"); // the game is over: no undo
		Assert.Equal("2,3 3,3", Blocks());
		Assert.Equal(2, Steps);
	}

	[Fact]
	public void StepBackUndoesOnePushAndResetUndoesAll() {
		Level(4);
		Play("send UI StepBackButtonTapped", "wait 0.1"); // nothing to undo
		Assert.Equal(0, Steps);
		Assert.Equal("0,0 3,6 3,3", Blocks());
		Play("touch -1 0", "wait 1", "touch 7 3", "wait 1");
		// The push from the left of row 0 sends block 0 to 6,0, and the push from the right of row
		// 3 sends block 2 from 3,3 to 0,3.
		Assert.Equal("6,0 3,6 0,3", Blocks());
		Assert.Equal(2, Steps);
		Assert.True(Get<Button>("StepBack").interactable);
		Play("send UI StepBackButtonTapped", "wait 0.2");
		// One undo reverts only the later push.
		Assert.Equal("6,0 3,6 3,3", Blocks());
		Assert.Equal(1, Steps);
		Assert.True(On("StepBackIcon"));
		Play("touch 7 3", "wait 1", "send UI ResetButtonTapped", "wait 1.2");
		// Reset after another push restores the level's start, with no steps and Reset disabled.
		Assert.Equal("0,0 3,6 3,3", Blocks());
		Assert.Equal(0, Steps);
		Assert.False(Get<Button>("Reset").interactable);
		Assert.False(On("StepBackIcon"));
	}

	[Fact]
	public void PauseBlocksTouchesAndTheSoundTogglesAreSavedAndApplied() {
		Level(1);
		Play("send UI PauseButtoTapped", "wait 1");
		Assert.True(On("PauseLayer"));
		Assert.False(On("GameUI"));
		Play("touch -1 3", "wait 1"); // paused: no push
		Assert.Equal(0, Steps);
		Play("send UI MusicButtonTapped", "send UI SoundButtonTapped");
		// Both toggles work while paused and are saved as 0.
		Assert.Equal(0, Pref("musicOn") + Pref("effectOn"));
		Assert.Equal(0f, ROAudioData.Instance.backgroundMusic.volume);
		Assert.Equal(0f, ROAudioData.Instance.effectSource.volume);
		Assert.Equal(0.3f, Get<Image>("Music").color.a, 3);
		Assert.Equal(0f, Get<SpriteRenderer>("Frame").color.a);
		Play("send UI PauseButtoDismissTapped", "wait 1");
		Assert.False(On("PauseLayer"));
		Assert.True(On("GameUI"));
		Assert.Equal(1f, Get<SpriteRenderer>("Frame").color.a);
		// Only music comes back on, so the listener plays while the effect source stays at 0; the
		// touch after dismissing counts as a step.
		Play("send UI MusicButtonTapped", "touch -1 3", "wait 1");
		Assert.Equal(1, Pref("musicOn"));
		Assert.Equal(1f, ROAudioData.Instance.backgroundMusic.volume);
		Assert.Equal(1f, AudioListener.volume); // effects stay off, the music is heard
		Assert.Equal(0f, ROAudioData.Instance.effectSource.volume);
		Assert.Equal(1, Steps);
	}

	[Fact]
	public void RetryReplaysTheLevelOrAsksToBuyAtThePaywall() {
		Level(1);
		Play("touch -1 3", "wait 1");
		BChessGameController before = G;
		Play("send UI RetryButtonTapped", "wait 1");
		Assert.NotSame(before, G);
		// The fresh controller starts level 1 over at 0,3 3,0, undoing the earlier push.
		Assert.Equal("0,3 3,0", Blocks());
		Assert.Equal(0, Steps);
		Assert.Equal(Vector3.zero, Rig.localPosition); // the replay's short intro
		Play("wait 3");
		Assert.True(G.canPlaceBoard && Get<Button>("Pause").interactable);
		// Retrying level index 16 opens the unlock offer instead and keeps the same controller.
		Level(16);
		before = G;
		Play("send UI RetryButtonTapped", "wait 1.5");
		Assert.Equal("UNLOCK ALL LEVELS", Popup().titleText.text);
		Assert.Same(before, G);
	}

	[Fact]
	public void NextLevelSignsInFirstAndStopsAtPopupsThePaywallAndTheEnd() {
		Level(1);
		Play("send UI DEBUG_PassLevelButtonTapped", "wait 6");
		BChessGameController before = G;
		Play("send NextButton Click", "wait 1.5"); // not signed in: signs in only
		Assert.Equal(1, Pref("login"));
		Assert.Same(before, G);
		Play("send UI createPurchasePopout", "send NextButton Click", "wait 1.5"); // a popup shows
		Assert.Same(before, G);
		// With the popup closed, the third click loads level index 2, titled LEVEL - 03.
		Play("send PopoutConfirmPurchase CancelButtonTapped", "send NextButton Click", "wait 1.5");
		Assert.NotSame(before, G);
		Assert.Equal(2, Pref("currentLevel"));
		Assert.Equal("LEVEL - 03", Txt("TitleText"));
		Prefs("currentLevel", 15);
		Prefs("lastLevel", 16);
		Play("load chessboard", "wait 1", "send NextButton Click", "wait 1.5");
		Assert.Equal("UNLOCK ALL LEVELS", Popup().titleText.text);
		// The click moves currentLevel to 16 and shows the unlock offer.
		Assert.Equal(16, Pref("currentLevel"));
		Prefs("currentLevel", 39);
		Play("send PopoutConfirmPurchase CancelButtonTapped", "load chessboard", "wait 1", "send NextButton Click", "wait 1.5");
		// Index 39 has no next level: an alert shows, and confirming it returns to the menu scene.
		Assert.Equal("Congratulations!", Popup().titleText.text);
		Assert.Equal("chessboard", Scene);
		Play("send PopoutAlert ConfirmButtonTapped", "wait 0.1");
		Assert.Equal("menu", Scene);
	}

	[Fact]
	public void FirstLevelFromTheLevelPagesTeachesThePushes() {
		ToLevelPages();
		Play("send Levels LevelButtonTapped 0", "wait 8");
		Assert.True(G.isInTut && On("PushFromRight"));
		Play("touch -1 0", "wait 1"); // not the push asked for: thrown away, no step
		Assert.Equal("0,0 2,0 1,2", Blocks());
		Assert.Equal(0, Steps);
		Assert.True(On("PushFromRight"));
		// The push from the right of row 0 stops the block from 2,0 at 1,0, against the block at
		// 0,0.
		Play("touch 3 0", "wait 1");
		Assert.Equal("0,0 1,0 1,2", Blocks());
		Assert.True(On("PushFromBottom") && !On("PushFromRight"));
		Play("touch 1 -1", "wait 6");
		Assert.Equal("0,0 1,1 1,2", Blocks());
		Assert.False(On("Tutorial") || G.isInTut);
		Assert.Equal(1, Pref("lastLevel"));
	}

	[Fact]
	public void StyleLevelsRaiseBoxesAfterAPanTapJumpsAndEndAnimationPlays() {
		Level(15);
		PBStyle2 st = G.style2;
		Assert.IsType<PBStyle3>(st);
		Assert.True(G.bloomEffect.enabled);
		Assert.False(On("Snow") || On("Ocean"));
		Assert.Equal(st.boardColor, G.chessBoardBase.chessboardTrasform.GetComponent<MeshRenderer>().material.color);
		Assert.False(st.nextButton.GetComponent<BoxCollider>().enabled);
		// Pans with horizontal drags, at most six, until some box reports isUp.
		for (int i = 0; i < 6 && !st.style2Boxes.Exists(b => b.isUp); i++) Play("drag 40 700 300 700", "wait 0.5");
		Assert.NotEqual(0f, Rig.eulerAngles.y);
		PBTapObject box = st.style2Boxes.Find(b => b.isUp);
		Play("wait 2");
		// The tap aims one unit above the raised box, turned into screen coordinates by the game
		// camera.
		Vector3 s = G.gameCamera.WorldToScreenPoint(box.transform.position + Vector3.up);
		float y = box.transform.position.y;
		// Invariant formatting keeps a decimal point in the drag numbers whatever the current
		// culture.
		Play(FormattableString.Invariant($"drag {s.x} {s.y} {s.x} {s.y} 0.1"), "wait 0.4");
		Assert.True(box.transform.position.y > y + 1.5f);
		Play("send UI DEBUG_PassLevelButtonTapped", "wait 8");
		Assert.True(On("Tree"));
		Assert.Equal("treeGrow", Get<Animation>("Tree").playing);
		Assert.True(st.nextButton.GetComponent<BoxCollider>().enabled);
	}

	// The largest pulse scale of each target's overlay over the next seconds.
	float[] Pulses(float seconds) {
		List<PBTargetEffect> fx = Effects();
		float[] max = new float[fx.Count];
		// Samples every 0.05 s of game time; covered targets are expected to stay at exactly 1,
		// and uncovered ones to pass 1.2.
		for (float t = 0; t < seconds; t += 0.05f) {
			Play("wait 0.05");
			for (int i = 0; i < max.Length; i++) max[i] = Math.Max(max[i], fx[i].blackOverlay.transform.localScale.x);
		}
		return max;
	}

	[Fact]
	public void TargetMarkersPulseUntilCovered() {
		Level(3);
		Assert.All(Pulses(3.5f), m => Assert.True(m > 1.2f));
		Play("touch -1 5", "wait 1"); // the two-cell block covers two targets
		Assert.Equal("5,2=0 4,5=1 5,5=1", Targets());
		float[] m2 = Pulses(4);
		Assert.True(m2[0] > 1.2f);
		// m2[1..] skips target 0 at 5,2, the one left uncovered, which keeps pulsing.
		Assert.Equal(new[] { 1f, 1f }, m2[1..]);
		List<PBTargetEffect> fx = Effects();
		Assert.True(fx[1].stopped && fx[2].stopped && !fx[0].stopped);
		Assert.Equal(0f, fx[1].par.emissionRate);
		Assert.Equal(fx[1].matchedColor, fx[1].bottomImage.color);
		Assert.Equal(fx[0].notMatchedColor, fx[0].bottomImage.color);
	}

	[Fact]
	public void DebugButtonsPassTheLevelAndSetQuality() {
		Play("load chessboard", "wait 11", "send UI DEBUG_PassLevelButtonTapped", "wait 6");
		// These are level 0's blocks, as in FirstLevelFromTheLevelPagesTeachesThePushes.
		Assert.Equal("0,0 2,0 1,2", Blocks()); // nothing pushed
		Assert.Equal(1, Pref("lastLevel"));
		Assert.Equal("gameSuccess", G.rootAnimator.playing);
		Assert.True(BLogicController.Instance.isGameFinished);
		string[] names = { "500", "700", "1000", "300" };
		for (int i = 0; i < 4; i++) {
			Play("send UI DEBUG_SetQuailityShadowDis" + names[i]);
			// The buttons 500, 700, 1000 and 300, in that order, are expected to select quality
			// levels 6 to 9.
			Assert.Equal(6 + i, QualitySettings.GetQualityLevel());
		}
	}

	[Fact]
	public void InGamePurchaseAndWatchVideoPopups() {
		Level(1);
		Play("send UI createWatchVideoPopout", "wait 0.1"); // no video and the game goes on: nothing
		Assert.False(Popup());
		Assert.Equal("chessboard", Scene);
		Play("send UI createPurchasePopout", "touch -1 3", "wait 1"); // the board ignores touches under a popup
		Assert.Equal(0, Steps);
		Play("send PopoutConfirmPurchase ConfirmButtonTapped", "wait 0.1");
		Assert.False(Popup());
		Assert.Equal(0, Pref("chapterUnlocked"));
		PlatformServices.paidAnswerForTests = true;
		try {
			Play("send UI createPurchasePopout", "send PopoutConfirmPurchase ConfirmButtonTapped", "wait 0.1");
		} finally {
			// Runs in finally so a throw above cannot leave the paid answer on for later tests.
			PlatformServices.paidAnswerForTests = false;
		}
		Assert.Equal(1, Pref("chapterUnlocked"));
		Assert.Equal("All levels are unlocked. Thank you!", Popup().contentText.text);
		// With every level unlocked and the level passed, the watch-video request ends on the menu
		// scene.
		Play("send PopoutConfirmUpgradeSuccess ConfirmButtonTapped", "send UI DEBUG_PassLevelButtonTapped", "wait 6", "send UI createWatchVideoPopout", "wait 0.1");
		Assert.Equal("menu", Scene);
	}
}

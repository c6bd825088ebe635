/*
 * Keeps the current level and the furthest level reached in PlayerPrefs, and maps levels to styles
 * of eight. It also exposes purchase and video settings that are set in the inspector. Sound
 * volumes come from the musicOn and effectOn keys and are applied to ROAudioData's sources.
 * Translations and the leaderboard ID are passed through as statics.
 */
using UnityEngine;
using Lean.Localization;

// Game-wide progress and settings, kept across scene loads.
public class BLogicController : PersistentSingleton<BLogicController> {
	/// <summary>
	/// totalLevelNum is static but not const, so it can be reassigned; PBLevelMenu's page count and
	/// ShouldShowStyleEnd both read it.
	/// </summary>
	public static int totalLevelNum = 40;
	public const int levelsPerStyle = 8;
	public const int styleCount = 5;
	public static string leaderboardIDLevels = "leaderboard_levels";

	public bool loadLevelFromLevelIndex;
	public bool isReplaying;
	public bool isGameFinished;
	public bool goBackToMenu;
	public bool firstTimeEnterGame = true;
	public string screenShotPath;

	//settings
	public int startPayLevel = 16;
	public bool retryPopPurchase = true;
	public bool nextPopPurchase = true;
	public int dailyWatchVideoTimes = 3;

	public int CurrentLevel(){
		return PlayerPrefs.GetInt("currentLevel", 0);
	}

	public void SetCurrentLevel(int level){
		PlayerPrefs.SetInt("currentLevel", level);
	}

	// "lastLevel" is the furthest level reached; GameSuccess writes the same key.
	public int CurrentLatestLevel(){
		return PlayerPrefs.GetInt("lastLevel", 0);
	}

	public void SetCurrentLatestLevel(int level){
		PlayerPrefs.SetInt("lastLevel", level);
	}

	// One style a page of eight levels: levels 0-7 are style 1, 8-15 style 2 ... up to style 5.
	public int GetStyleForLevel(int level){
		// The clamp keeps levels past 39 at style 5 (level 45 gives 45/8 + 1 = 6, clamped to 5),
		// and keeps negative levels at style 1.
		return Mathf.Clamp(level / levelsPerStyle + 1, 1, styleCount);
	}

	public int GetCurrentStyle(){
		return GetStyleForLevel(CurrentLevel());
	}

	public bool ShouldShowStyleEnd(){
		int level = CurrentLevel();
		// True on the last level of each style (7, 15, 23, ...) and on the game's last level; with
		// 40 levels, level 39 meets both tests.
		return level % levelsPerStyle == levelsPerStyle - 1 || level == totalLevelNum - 1;
	}

	public int GetStartPayLevel(){
		return startPayLevel;
	}

	public bool GetIFRetryPopPurchase(){
		return retryPopPurchase;
	}

	public bool GetIFNextPopPurchase(){
		return nextPopPurchase;
	}

	public bool isVideoAvailable(){
		return PlatformServices.IsRewardedVideoReady();
	}

	public int GetRemainWatchVideoTimes(){
		// The result drops below zero once more than dailyWatchVideoTimes views are counted under
		// todayWatchTimes.
		return dailyWatchVideoTimes - PlayerPrefs.GetInt("todayWatchTimes", 0);
	}

	public void UpdateMusicAndSoundButtons(){
		if(ROAudioData.Instance && ROAudioData.Instance.backgroundMusic){
			// The prefs hold 1 or 0, which become full volume or silence; effectSource is not
			// null-checked because ROAudioData's Awake adds one when it is missing.
			ROAudioData.Instance.backgroundMusic.volume = PlayerPrefs.GetInt("musicOn", 1);
		}
		if(ROAudioData.Instance){
			ROAudioData.Instance.effectSource.volume = PlayerPrefs.GetInt("effectOn", 1);
		}
	}

	public static string GetTranslation(string key){
		return LeanLocalization.GetTranslationText(key);
	}

	public static string GetGPLeaderboardID_Levels(){
		return leaderboardIDLevels;
	}
}

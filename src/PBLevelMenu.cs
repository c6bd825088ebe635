/*
 * Shows one page of eight level buttons at a time, numbered from one, and enables only levels up
 * to the furthest reached. A page change clamps to the page count, refreshes the buttons and page
 * dots, and switches the center box to that page's style. Tapping a level stores it on
 * BLogicController and loads the chessboard scene, or opens a purchase popup instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// The menu's level pages. Each level button's click sends "LevelButtonTapped" with its index on the page (0-7).
public class PBLevelMenu : MonoBehaviour {
	public const int levelsPerPage = 8;
	public int currentPageIndex;
	public Transform indicator;
	public List<Button> levelButtons = new List<Button>();
	public List<Transform> centerBoxes = new List<Transform>();

	int PageCount(){
		// 40 levels at 8 per page gives 5 pages; 41 would give 6, because the float division is
		// rounded up.
		return Mathf.CeilToInt(BLogicController.totalLevelNum / (float)levelsPerPage);
	}

	public void UpdatePage(){
		int latest = BLogicController.Instance.CurrentLatestLevel();
		for(int i = 0; i < levelButtons.Count; i++){
			int level = currentPageIndex * levelsPerPage + i;
			Button b = levelButtons[i];
			Text t = b.GetComponentInChildren<Text>(true);
			if(t){
				t.text = (level + 1) + "";
			}
			b.interactable = level <= latest;
		}
		// the indicator's children are the page dots: the current one full, the others dim
		if(indicator){
			for(int i = 0; i < indicator.childCount; i++){
				Image dot = indicator.GetChild(i).GetComponent<Image>();
				if(dot){
					ROHelper.ChangeAlpha(dot, i == currentPageIndex ? 1f : 0.3f);
				}
			}
		}
	}

	public void ChangeCenterBox(int index){
		for(int i = 0; i < centerBoxes.Count; i++){
			centerBoxes[i].gameObject.SetActive(i == index);
		}
	}

	public void NextPageTapped(){
		ChangePage(currentPageIndex + 1);
	}

	public void PrevPageTapped(){
		ChangePage(currentPageIndex - 1);
	}

	void ChangePage(int page){
		// Because of the clamp, next on the last page or previous on the first leaves the page and
		// the boxes unchanged.
		page = Mathf.Clamp(page, 0, PageCount() - 1);
		if(page == currentPageIndex){
			return;
		}
		currentPageIndex = page;
		UpdatePage();
		// Page 2 starts at level 16, which is style 3, so center box index 2 is shown.
		ChangeCenterBox(BLogicController.Instance.GetStyleForLevel(page * levelsPerPage) - 1);
	}

	public void LevelButtonTapped(int indexOnPage){
		int level = currentPageIndex * levelsPerPage + indexOnPage;
		BLogicController logic = BLogicController.Instance;
		if(level > logic.CurrentLatestLevel()){
			return;
		}
		// From startPayLevel (16 by default) on, play needs chapterUnlocked to be nonzero;
		// otherwise the purchase popup opens and the level does not load.
		if(level >= logic.GetStartPayLevel() && PlayerPrefs.GetInt("chapterUnlocked", 0) == 0){
			PBHomeController.Instance.createPurchasePopout();
			return;
		}
		logic.SetCurrentLevel(level);
		logic.loadLevelFromLevelIndex = true;
		Application.LoadLevel("chessboard");
	}
}

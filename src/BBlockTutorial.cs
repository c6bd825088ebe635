using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

// The first level's lesson: push from the right (ToLeft); after a block lands on (1,0), push from
// below (ToTop). State 7 waits for that push; 130 marks a push the controller threw away.
public class BBlockTutorial : MonoBehaviour {
    public int tutState;
    public bool isInWrongStep;
    public GameObject pushFromRightHint;
    public GameObject pushFromBottomHint;

    public void StartTut() {
        tutState = 7;
        isInWrongStep = false;
        ShowHint();
        // BUIController's tutorial branch leaves placing off; the lesson needs pushes.
        BChessGameController.Instance.canPlaceBoard = true;
    }

    public void WrongStep() {
        isInWrongStep = true;
        tutState = 7;
        ShowHint();
    }

    public void StepDone() {
        if (tutState == 130) {
            tutState = 7;
            ShowHint();
            return;
        }
        tutState = 0;
        pushFromRightHint.SetActive(false);
        pushFromBottomHint.SetActive(false);
        BChessGameController.Instance.isInTut = false;
        gameObject.SetActive(false);
        BChessGameController.Instance.StartCoroutine(IEGoOnAsLevel());
    }

    void ShowHint() {
        pushFromRightHint.SetActive(!isInWrongStep);
        pushFromBottomHint.SetActive(isInWrongStep);
    }

    // The calls of BUIController.IEStartAnimation's first-play branch that the lesson skipped
    // (its blocks were never lifted, so they are not dropped).
    IEnumerator IEGoOnAsLevel() {
        BChessGameController c = BChessGameController.Instance;
        // Let the push's match check run first: a won level keeps its success sequence.
        yield return new WaitForSeconds(0.2f);
        if (c.currentGameFinished) {
            yield break;
        }
        BUIController.Instance.gameUILayer.GetComponent<CanvasGroup>().DOFade(1, 0.6f);
        BUIController.Instance.menuButton.enabled = false;
        c.blockPreview.StartCoroutine(c.blockPreview.IEShowAnimation());
    }
}

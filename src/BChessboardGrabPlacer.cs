using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The pusher: width boxes one cell apart under grabBoxesParent, and an arrow showing the push.
public class BChessboardGrabPlacer : MonoBehaviour {
    public int width = 1;
    public Transform grabBoxesParent;
    public Transform grabBoxPrefab;
    public Transform arrowShooter;
    List<Renderer> boxRenderers = new List<Renderer>();
    bool meshEnable = true;

    public bool grabBoxesMeshEnable {
        get { return meshEnable; }
        set {
            meshEnable = value;
            foreach (Renderer r in boxRenderers) {
                r.enabled = value;
            }
        }
    }

    public Color grabBoxesColor {
        get { return boxRenderers.Count > 0 ? boxRenderers[0].material.color : Color.white; }
        set {
            foreach (Renderer r in boxRenderers) {
                r.material.color = value;
            }
        }
    }

    // The cell size BChessGameController.Update spaces grabBoxesParent with.
    float CellSize() {
        int n = BChessGameController.Instance.levelInfo.boardSizeX;
        return n == 3 ? 4.83f : n == 4 ? 3.74f : n == 5 ? 2.95f : n == 6 ? 2.43f : 12f / n;
    }

    // Boxes centred on grabBoxesParent, so box 0 lands on the pusher's first lane; the prefab's
    // x and z scale count in cells.
    public void SetupGrabBoxes() {
        float cell = CellSize();
        for (int i = 0; i < width; i++) {
            Transform box = Instantiate(grabBoxPrefab);
            box.gameObject.SetActive(true);
            box.SetParent(grabBoxesParent, false);
            box.localPosition = new Vector3((i - (width - 1) / 2f) * cell, 0, 0);
            Vector3 s = box.localScale;
            box.localScale = new Vector3(s.x * cell, s.y, s.z * cell);
            boxRenderers.AddRange(box.GetComponentsInChildren<Renderer>(true));
        }
        grabBoxesMeshEnable = meshEnable;
    }

    // The arrow follows the boxes' centre (it keeps its local offset under grabBoxesParent).
    public void SetupArrowShooters() {
        arrowShooter.SetParent(grabBoxesParent, false);
    }

    public void SetArrowShootersActive(bool active) {
        arrowShooter.gameObject.SetActive(active);
    }

    // The arrow model points along +z at rest.
    public void SetArrowShootersFacing(BBoard.BoardDirection dir) {
        float[] angles = { 180, 0, -90, 90 };
        arrowShooter.rotation = Quaternion.Euler(0, angles[(int)dir], 0);
    }

    public void SetToPushing() {
        SetArrowShootersActive(false);
    }

    public void TouchBoardPositionChanged(int x, int y) {
    }
}

using UnityEngine;
using System.Collections;

// Root of a level prefab. Cell (0,0) is at the board mesh's min-x, min-z corner; x follows world x,
// y follows world z.
public class BChessboardBase : MonoBehaviour {
    public Transform chessboardTrasform;
    public Transform chessBoardBlocksParent;
    public int wh;
    public Vector2 boardCellSize;

    public void InitBoardWithSize(int wh) {
        this.wh = wh;
        Bounds b = BoardBounds();
        boardCellSize = new Vector2(b.size.x / wh, b.size.z / wh);
    }

    Bounds BoardBounds() {
        return chessboardTrasform.GetComponent<MeshRenderer>().bounds;
    }

    // World centre of a cell at the board's top, also outside the board; fractional cells lie between.
    public Vector3 GetWorld2DPositionForCellPosition(float x, float y) {
        Bounds b = BoardBounds();
        return new Vector3(b.min.x + (x + 0.5f) * boardCellSize.x, b.max.y, b.min.z + (y + 0.5f) * boardCellSize.y);
    }

    public BBoardCell GetCellFor2DPosition(Vector3 pos) {
        Bounds b = BoardBounds();
        return new BBoardCell(Mathf.FloorToInt((pos.x - b.min.x) / boardCellSize.x), Mathf.FloorToInt((pos.z - b.min.z) / boardCellSize.y));
    }
}

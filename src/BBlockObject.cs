using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// A block under a BChessboardBase; its transform stands over the centre of its (0,0) cell.
public class BBlockObject : MonoBehaviour {
    public Vector2 size = new Vector2(1, 1);
    public List<Vector2> blockCellShapes = new List<Vector2>();
    public float startUpDistance;
    public List<Transform> linkedStartPoles = new List<Transform>();
    Vector3 position;
    BChessboardBase board;

    // Cell coordinates (x, y, 0); fractional values put the block between cells.
    public Vector3 Position {
        get { return position; }
        set {
            position = value;
            updateIsoProjection();
        }
    }

    BChessboardBase Board() {
        if (!board) {
            board = GetComponentInParent<BChessboardBase>();
        }
        return board;
    }

    // Takes the cell under the transform; an empty blockCellShapes becomes the size rectangle,
    // since the match checks read only blockCellShapes.
    public void InitPos() {
        if (blockCellShapes.Count == 0) {
            for (int i = 0; i < size.x; i++) {
                for (int j = 0; j < size.y; j++) {
                    blockCellShapes.Add(new Vector2(i, j));
                }
            }
        }
        BBoardCell c = Board().GetCellFor2DPosition(transform.position);
        Position = new Vector3(c.x, c.y, 0);
    }

    public void updateIsoProjection() {
        Vector3 w = Board().GetWorld2DPositionForCellPosition(position.x, position.y);
        transform.position = new Vector3(w.x, transform.position.y, w.z);
    }
}

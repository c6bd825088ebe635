/*
 * Reads this marker's world position, asks the parent chessboard which cell covers it, and stores
 * that cell's x and y as Position.
 */
using UnityEngine;
using System.Collections;

// A target marker under a BChessboardBase.
public class BHintPositionObject : MonoBehaviour {
    public Transform tarEffect;
    public Transform hintStar;

    public Vector3 Position { get; set; }

    public void InitPos() {
        BBoardCell c = GetComponentInParent<BChessboardBase>().GetCellFor2DPosition(transform.position);
        Position = new Vector3(c.x, c.y, 0);
    }
}

using UnityEngine;
using System;
using System.Collections.Generic;

// A block prefab and the cells (relative to its location) it covers.
[Serializable]
public class BChessboardBlockAndCellsRelationship {
    public Transform block;
    public List<BBoardCell> cells = new List<BBoardCell>();
    public Vector3 originalScale = new Vector3(1, 1, 1);
    public int originalScaleMatchingWH;
}

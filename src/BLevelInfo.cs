/*
 * Holds a level's inspector-set data: board width and height, a grab sequence and target cell
 * vectors.
 */
using UnityEngine;
using System.Collections.Generic;

public class BLevelInfo : MonoBehaviour {
    public int boardSizeX;
    public int boardSizeY;
    public List<int> grabSequence = new List<int>();
    public List<Vector3> targetCellVects = new List<Vector3>();
}

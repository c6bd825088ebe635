/*
 * Describes a block by its cell offsets and compares a block's shape with a relationship's cells.
 */
using System.Collections.Generic;

// A block on the logical board: its cells are location plus each shape cell.
public class BBoardItem {
    public List<BBoardCell> shape;
    public BBoardCell location = new BBoardCell(0, 0);
    public int itemID;

    public BBoardItem(BBoardCell[] shape) {
        // The array is copied into a new list, so later changes to the array leave the shape
        // alone.
        this.shape = new List<BBoardCell>(shape);
    }

    public static bool IsBBoardItemShapeTheSameWithRelativeShape(BBoardItem item, BChessboardBlockAndCellsRelationship relationship) {
        // Checking both ways means equal as sets of coordinates, with order ignored: (0,0),(1,0)
        // matches (1,0),(0,0) but not (0,0) alone.
        return Covers(item.shape, relationship.cells) && Covers(relationship.cells, item.shape);
    }

    static bool Covers(List<BBoardCell> a, List<BBoardCell> b) {
        foreach (BBoardCell c in a) {
            if (!b.Exists(o => o.x == c.x && o.y == c.y)) {
                return false;
            }
        }
        return true;
    }
}

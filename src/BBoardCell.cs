/*
 * An x, y pair: a board cell with the item covering it, or a shape offset or location.
 */
using System;

[Serializable]
public class BBoardCell {
    public int x;
    public int y;
    public BBoardItem item;

    public BBoardCell(int x, int y) {
        this.x = x;
        this.y = y;
    }
}

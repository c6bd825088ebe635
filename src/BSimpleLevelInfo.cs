using System.Collections.Generic;

public class BSimpleLevelInfo {
    public int chessboardWH;
    public List<BBoardItem> chessboardItems = new List<BBoardItem>();

    // One small level: a single cell at (0,1) and a two-cell bar at (2,2) on a 4x4 board.
    public void GetOneLevel() {
        chessboardWH = 4;
        chessboardItems = new List<BBoardItem>();
        BBoardItem one = new BBoardItem(new BBoardCell[] { new BBoardCell(0, 0) });
        one.location = new BBoardCell(0, 1);
        BBoardItem bar = new BBoardItem(new BBoardCell[] { new BBoardCell(0, 0), new BBoardCell(1, 0) });
        bar.location = new BBoardCell(2, 2);
        chessboardItems.Add(one);
        chessboardItems.Add(bar);
    }
}

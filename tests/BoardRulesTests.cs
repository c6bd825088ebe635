/*
 * Checks BBoard's pushes from the board edge, refused pushes, undo and the notifications these
 * post, then how BChessboardBase maps world positions to cells and back. Each rules test builds a
 * fresh board with NewBoard and places items with Add, so item IDs follow the order of the Add
 * calls. The tests read PushItemLengthFromOutside as 0 for a push done and anything else for a
 * refused one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using D = BBoard.BoardDirection;

/// <summary>
/// Keeps each notification it receives as one line of text, in arrival order, so a test compares
/// the whole sequence at once; the tests register it under its three method names.
/// </summary>
public class BoardObserver : MonoBehaviour {
    public List<string> got = new List<string>();
    public void ItemPositionMoveTo(NotificationCenter.Notification n) {
        got.Add("move " + n.data["itemID"] + " " + n.data["x"] + "," + n.data["y"] + " " + n.data["info"]);
    }
    public void WillHitPosition(NotificationCenter.Notification n) {
        Vector3 p = (Vector3)n.data["pos"];
        got.Add("hit " + p.x + "," + p.y + "," + p.z + " " + (D)n.data["dir"]);
    }
    public void CellWillChangePosition(NotificationCenter.Notification n) {
        Vector3 p = (Vector3)n.data["targetPos"];
        got.Add("cell " + p.x + "," + p.y + "," + p.z);
    }
}

public class BoardRulesTests {
    static BBoard NewBoard(int w, int h) {
        BBoard b = new BBoard { boardWidth = w, boardHeight = h };
        b.GenBoard();
        return b;
    }

    // An item at (x, y); rel holds its cells as x, y pairs (one cell when empty).
    static BBoardItem Add(BBoard b, int x, int y, params int[] rel) {
        // With no offsets the item is one cell; Add(b, 2, 0, 0, 0, 1, 0) makes a bar over 2,0 and
        // 3,0.
        if (rel.Length == 0) rel = new[] { 0, 0 };
        List<BBoardCell> cells = new List<BBoardCell>();
        for (int i = 0; i < rel.Length; i += 2) cells.Add(new BBoardCell(rel[i], rel[i + 1]));
        BBoardItem it = new BBoardItem(cells.ToArray()) { location = new BBoardCell(x, y), itemID = b.items.Count };
        b.items.Add(it);
        // Refreshes the grid so board[x][y].item sees the new item.
        b.UpdateBoardCells();
        return it;
    }

    static string At(BBoardItem it) { return it.location.x + "," + it.location.y; }

    [Fact]
    public void PushSlidesUntilWallOrAnotherBlock() {
        BBoard b = NewBoard(5, 5);
        BBoardItem a = Add(b, 1, 2), stop = Add(b, 4, 2), bar = Add(b, 2, 0, 0, 0, 1, 0);
        // The expected counts equal the free cells between the entry edge and the first item in
        // the lane: 1 for a at x=1, 1 for the bar ending at x=3, 2 for a at y=2.
        Assert.Equal(1, b.GetMoveStepWhenPushItemLengthFromOutside(1, D.ToRight, 2));
        Assert.Equal(0, b.PushItemLengthFromOutside(1, D.ToRight, 2));
        Assert.Equal("3,2", At(a));
        Assert.Same(a, b.board[3][2].item);
        Assert.Null(b.board[1][2].item);
        // The two-cell bar enters from the right edge and stops against the left wall.
        Assert.Equal(1, b.GetMoveStepWhenPushItemLengthFromOutside(1, D.ToLeft, 0));
        Assert.Equal(0, b.PushItemLengthFromOutside(1, D.ToLeft, 0));
        Assert.Equal("0,0", At(bar));
        Assert.Same(bar, b.board[1][0].item);
        Assert.Equal(2, b.GetMoveStepWhenPushItemLengthFromOutside(1, D.ToTop, 3));
        Assert.Equal(0, b.PushItemLengthFromOutside(1, D.ToTop, 3));
        Assert.Equal("3,4", At(a));
        Assert.Equal(0, b.PushItemLengthFromOutside(1, D.ToBottom, 3));
        Assert.Equal("3,0", At(a));
        // Only queried: column 2 is empty, so the count is the full height of 5 and stop stays
        // put.
        Assert.Equal(5, b.GetMoveStepWhenPushItemLengthFromOutside(1, D.ToTop, 2));
        Assert.Equal("4,2", At(stop));
    }

    [Fact]
    public void PushThatMovesNothingIsRefusedAndNotRecorded() {
        BBoard b = NewBoard(4, 4);
        BBoardItem a = Add(b, 1, 1);
        Add(b, 3, 1);
        // Row 0 holds no item, so this is refused, and the two undos below show that refused
        // pushes are not recorded.
        Assert.NotEqual(0, b.PushItemLengthFromOutside(1, D.ToRight, 0));
        Assert.Equal(0, b.PushItemLengthFromOutside(1, D.ToRight, 1));
        Assert.Equal("2,1", At(a));
        // a already touches the block at 3,1, and that block has a in its way leftwards, so both
        // pushes are refused.
        Assert.NotEqual(0, b.PushItemLengthFromOutside(1, D.ToRight, 1));
        Assert.NotEqual(0, b.PushItemLengthFromOutside(1, D.ToLeft, 1));
        Assert.Equal("2,1", At(a));
        b.MoveBackOneStep();
        Assert.Equal("1,1", At(a));
        b.MoveBackOneStep();
        Assert.Equal("1,1", At(a));
        Assert.Same(a, b.board[1][1].item);
    }

    [Fact]
    public void WidePusherMovesTheNearestBlocksTogether() {
        BBoard b = NewBoard(5, 5);
        BBoardItem a = Add(b, 1, 0), c = Add(b, 1, 1), d = Add(b, 3, 1), far = Add(b, 2, 2);
        // The length-3 pusher covers rows 0 to 2; only a and c, at the nearest distance x=1, move,
        // while far at x=2 stays.
        Assert.Equal(1, b.GetMoveStepWhenPushItemLengthFromOutside(3, D.ToRight, 0));
        Assert.Equal(0, b.PushItemLengthFromOutside(3, D.ToRight, 0));
        // c stops against d, and a stops with it; far was not touched.
        Assert.Equal("2,0", At(a));
        Assert.Equal("2,1", At(c));
        Assert.Equal("3,1", At(d));
        Assert.Equal("2,2", At(far));
        // Both lanes reach the same tall block: it moves to the wall.
        BBoard t = NewBoard(4, 4);
        BBoardItem tall = Add(t, 2, 0, 0, 0, 0, 1);
        Assert.Equal(0, t.PushItemLengthFromOutside(2, D.ToLeft, 0));
        Assert.Equal("0,0", At(tall));
        Assert.Same(tall, t.board[0][1].item);
    }

    [Fact]
    public void PushAndUndoPostTheirNotifications() {
        EngineHost.Reset();
        BoardObserver obs = new GameObject("obs").AddComponent<BoardObserver>();
        foreach (string n in new[] { "ItemPositionMoveTo", "WillHitPosition", "CellWillChangePosition" }) {
            NotificationCenter.DefaultCenter.AddObserver(obs, n);
        }
        BBoard b = NewBoard(4, 4);
        Add(b, 2, 2);
        Add(b, 0, 1, 0, 0, 0, 1);
        Assert.Equal(0, b.PushItemLengthFromOutside(1, D.ToRight, 1));
        // Per push: the moved item's new location, the cell it ran into with the direction, then
        // one target per cell of the item; 2,2 is item 0, beside the tall item's upper cell.
        Assert.Equal(new[] { "move 1 1,1 moveNormal", "hit 2,2,0 ToRight", "cell 1,1,0", "cell 1,2,0" }, obs.got);
        obs.got.Clear();
        Assert.Equal(0, b.PushItemLengthFromOutside(1, D.ToTop, 2));
        // 2,4 lies past the top of the 4-high board, so stopping at the wall reports the cell
        // beyond it.
        Assert.Equal(new[] { "move 0 2,3 moveNormal", "hit 2,4,0 ToTop", "cell 2,3,0" }, obs.got);
        obs.got.Clear();
        b.MoveBackOneStep();
        // Undo posts an instant move for every item, item 1 included, though the undone push did
        // not move it.
        Assert.Equal(new[] { "move 0 2,2 instant", "move 1 1,1 instant" }, obs.got);
    }

    [Fact]
    public void UndoGoesBackOneStepOrToTheFirst() {
        BBoard b = NewBoard(4, 4);
        BBoardItem a = Add(b, 0, 0), c = Add(b, 0, 2);
        Assert.Equal(0, b.PushItemLengthFromOutside(1, D.ToRight, 0));
        Assert.Equal(0, b.PushItemLengthFromOutside(1, D.ToTop, 3));
        Assert.Equal(0, b.PushItemLengthFromOutside(1, D.ToRight, 2));
        Assert.Equal("3,3|3,2", At(a) + "|" + At(c));
        b.MoveBackOneStep();
        Assert.Equal("3,3|0,2", At(a) + "|" + At(c));
        Assert.Same(c, b.board[0][2].item);
        Assert.Null(b.board[3][2].item);
        b.MoveBackToStepFirst();
        Assert.Equal("0,0|0,2", At(a) + "|" + At(c));
        Assert.Same(a, b.board[0][0].item);
        Assert.Null(b.board[3][3].item);
        b.MoveBackOneStep();
        Assert.Equal("0,0|0,2", At(a) + "|" + At(c));
    }

    [Fact]
    public void CellMappingAroundTheBoardEdge() {
        EngineHost.Reset();
        BChessboardBase bb = new GameObject("board").AddComponent<BChessboardBase>();
        GameObject mesh = new GameObject("mesh");
        mesh.AddComponent<MeshRenderer>();
        mesh.transform.SetParent(bb.transform);
        mesh.transform.position = new Vector3(6, 0, 6);
        mesh.transform.localScale = new Vector3(12, 1, 12);
        bb.chessboardTrasform = mesh.transform;
        bb.InitBoardWithSize(4);
        // The asserts expect the board to span 0 to 12 on x and z in 3-unit cells: -0.1 maps to
        // -1, 11.9 to 3, 12.1 to 4, and y is ignored.
        BBoardCell c = bb.GetCellFor2DPosition(new Vector3(-0.1f, 0, 11.9f));
        Assert.Equal("-1,3", c.x + "," + c.y);
        c = bb.GetCellFor2DPosition(new Vector3(12.1f, 5, 0.1f));
        Assert.Equal("4,0", c.x + "," + c.y);
        Vector3 w = bb.GetWorld2DPositionForCellPosition(0, 0);
        Assert.Equal("1.5,0.5,1.5", w.x + "," + w.y + "," + w.z);
        for (int x = -1; x <= 4; x++) {
            for (int y = -1; y <= 4; y++) {
                c = bb.GetCellFor2DPosition(bb.GetWorld2DPositionForCellPosition(x, y));
                Assert.Equal(x + "," + y, c.x + "," + c.y);
            }
        }
        // A block takes the cell under it, snaps to its centre keeping its height, and slides between cells.
        BBlockObject block = new GameObject("block").AddComponent<BBlockObject>();
        block.transform.SetParent(bb.transform);
        block.transform.position = new Vector3(7.2f, 3, 4.1f);
        block.InitPos();
        // 7.2 and 4.1 fall in cells 2 and 1; the block snaps to their centres 7.5 and 4.5 and
        // keeps y 3.
        Assert.Equal("2,1", block.Position.x + "," + block.Position.y);
        Assert.Equal("7.5,3,4.5", block.transform.position.x + "," + block.transform.position.y + "," + block.transform.position.z);
        Assert.Single(block.blockCellShapes);
        block.Position = new Vector3(2.5f, 1, 0);
        // A fractional x of 2.5 gives 2.5 × 3 + 1.5 = 9, so Position can place a block between
        // cells while it slides.
        Assert.Equal(9f, block.transform.position.x, 3);
    }
}

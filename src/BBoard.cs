/*
 * Keeps the puzzle's logical state: each item is a shape placed at a location, and board records
 * which item covers each cell. A push from outside uses Touch to find the items nearest the edge
 * across the pushed lanes, and slides them together as far as CanShift allows. Before moving, it
 * records every item's place for undo; afterwards it posts move and hit notifications and rebuilds
 * board with UpdateBoardCells. GenBoard must run once the sizes are set, and UpdateBoardCells
 * whenever items are placed, before any push or query.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

// The logical board: board[x][y], y upwards; items slide when a pusher comes in from an edge.
public class BBoard {
    public enum BoardDirection { ToBottom, ToTop, ToLeft, ToRight }

    public int boardWidth;
    public int boardHeight;
    public BBoardCell[][] board;
    public List<BBoardItem> items = new List<BBoardItem>();
    // One entry a successful push: every item's x, y before it.
    List<int[]> history = new List<int[]>();

    public void GenBoard() {
        board = new BBoardCell[boardWidth][];
        for (int x = 0; x < boardWidth; x++) {
            board[x] = new BBoardCell[boardHeight];
            for (int y = 0; y < boardHeight; y++) {
                board[x][y] = new BBoardCell(x, y);
            }
        }
    }

    /// <summary>
    /// Cleared first so stale cells vanish; cells falling off the board are skipped, and where two
    /// items overlap, the later one in items wins.
    /// </summary>
    public void UpdateBoardCells() {
        foreach (BBoardCell[] column in board) {
            foreach (BBoardCell c in column) {
                c.item = null;
            }
        }
        foreach (BBoardItem item in items) {
            foreach (BBoardCell s in item.shape) {
                int x = item.location.x + s.x, y = item.location.y + s.y;
                if (Inside(x, y)) {
                    board[x][y].item = item;
                }
            }
        }
    }

    public void PrintBoard() {
        StringBuilder sb = new StringBuilder();
        // The top row prints first, so the output reads like the board.
        for (int y = boardHeight - 1; y >= 0; y--) {
            for (int x = 0; x < boardWidth; x++) {
                BBoardItem it = board[x][y].item;
                sb.Append(x > 0 ? " " : "").Append(it != null ? it.itemID.ToString() : ".");
            }
            sb.Append('\n');
        }
        Debug.Log(sb.ToString());
    }

    bool Inside(int x, int y) {
        return x >= 0 && y >= 0 && x < boardWidth && y < boardHeight;
    }

    BBoardItem ItemAt(int x, int y) {
        return Inside(x, y) ? board[x][y].item : null;
    }

    static void Step(BoardDirection dir, out int dx, out int dy) {
        // The offset the pusher travels by: ToRight enters at the left edge and moves toward +x.
        dx = dir == BoardDirection.ToRight ? 1 : dir == BoardDirection.ToLeft ? -1 : 0;
        dy = dir == BoardDirection.ToTop ? 1 : dir == BoardDirection.ToBottom ? -1 : 0;
    }

    // Empty cells the pusher crosses before it touches an item (the whole lane when none);
    // fills touched with the items it touches at that distance.
    int Touch(int length, BoardDirection dir, int index, List<BBoardItem> touched) {
        int dx, dy;
        Step(dir, out dx, out dy);
        int laneLength = dx != 0 ? boardWidth : boardHeight;
        int best = laneLength;
        // One lane per index from index to index + length - 1; these are rows for a sideways push
        // and columns for an up or down one. A lane off the board finds nothing.
        for (int i = index; i < index + length; i++) {
            // Starting one cell outside the entry edge makes the first step land on the edge cell,
            // so k counts the empty cells passed.
            int x = dx > 0 ? -1 : dx < 0 ? boardWidth : i;
            int y = dy > 0 ? -1 : dy < 0 ? boardHeight : i;
            for (int k = 0; k < laneLength; k++) {
                x += dx;
                y += dy;
                BBoardItem it = ItemAt(x, y);
                if (it == null) {
                    continue;
                }
                // A nearer item resets the list, and items at the same distance in other lanes
                // join it once each. Pushing right over rows 0 and 1, with A at x 0 and B at x 2,
                // gives 0 and only A.
                if (k < best) {
                    best = k;
                    touched.Clear();
                }
                if (k == best && !touched.Contains(it)) {
                    touched.Add(it);
                }
                break;
            }
        }
        return best;
    }

    public int GetMoveStepWhenPushItemLengthFromOutside(int length, BoardDirection dir, int index) {
        // The same count without keeping the items, and the lane length when every lane is empty.
        return Touch(length, dir, index, new List<BBoardItem>());
    }

    // 0 when something moved; 1 when the lanes are empty, 2 when the touched items cannot move.
    public int PushItemLengthFromOutside(int length, BoardDirection dir, int index) {
        List<BBoardItem> group = new List<BBoardItem>();
        Touch(length, dir, index, group);
        if (group.Count == 0) {
            return 1;
        }
        int dx, dy;
        Step(dir, out dx, out dy);
        int dist = 0;
        // Grows the shift one cell at a time, testing against the board before the move, where the
        // group's own cells count as free. Untouched items are never carried; they only block.
        // Level 1's A at (0, 0), pushed right, stops at 1 because B fills (2, 0).
        while (CanShift(group, (dist + 1) * dx, (dist + 1) * dy)) {
            dist++;
        }
        if (dist == 0) {
            return 2;
        }
        // The snapshot is taken only for a push that moves something, so undo returns to the state
        // just before it.
        history.Add(Record());
        foreach (BBoardItem it in group) {
            it.location = new BBoardCell(it.location.x + dist * dx, it.location.y + dist * dy);
        }
        foreach (BBoardItem it in group) {
            Post("ItemPositionMoveTo", new Hashtable { { "itemID", it.itemID }, { "x", it.location.x }, { "y", it.location.y }, { "info", "moveNormal" } });
            bool hit = false;
            foreach (BBoardCell s in it.shape) {
                int x = it.location.x + s.x, y = it.location.y + s.y;
                // Cells of the group still hold the old places here; only other items can stop it.
                BBoardItem next = ItemAt(x + dx, y + dy);
                // One WillHitPosition per item, at the first of its cells whose next cell ahead is
                // off the board or held by another item, in board coordinates.
                if (!hit && (!Inside(x + dx, y + dy) || (next != null && !group.Contains(next)))) {
                    hit = true;
                    Post("WillHitPosition", new Hashtable { { "pos", new Vector3(x + dx, y + dy, 0) }, { "dir", dir } });
                }
            }
            foreach (BBoardCell s in it.shape) {
                Post("CellWillChangePosition", new Hashtable { { "targetPos", new Vector3(it.location.x + s.x, it.location.y + s.y, 0) } });
            }
        }
        UpdateBoardCells();
        return 0;
    }

    bool CanShift(List<BBoardItem> group, int ox, int oy) {
        foreach (BBoardItem it in group) {
            foreach (BBoardCell s in it.shape) {
                int x = it.location.x + s.x + ox, y = it.location.y + s.y + oy;
                if (!Inside(x, y)) {
                    return false;
                }
                BBoardItem other = board[x][y].item;
                if (other != null && !group.Contains(other)) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Two ints per item, x then y, in items order; Restore depends on items keeping the same count
    /// and order.
    /// </summary>
    int[] Record() {
        int[] r = new int[items.Count * 2];
        for (int i = 0; i < items.Count; i++) {
            r[i * 2] = items[i].location.x;
            r[i * 2 + 1] = items[i].location.y;
        }
        return r;
    }

    public void MoveBackOneStep() {
        if (history.Count > 0) {
            Restore(history[history.Count - 1]);
            history.RemoveAt(history.Count - 1);
        }
    }

    public void MoveBackToStepFirst() {
        if (history.Count > 0) {
            // The first snapshot is the state before the earliest recorded push, so this undoes
            // all of them at once.
            Restore(history[0]);
            history.Clear();
        }
    }

    void Restore(int[] r) {
        for (int i = 0; i < items.Count; i++) {
            BBoardItem it = items[i];
            it.location = new BBoardCell(r[i * 2], r[i * 2 + 1]);
            // Undo moves are posted as "instant" rather than "moveNormal".
            Post("ItemPositionMoveTo", new Hashtable { { "itemID", it.itemID }, { "x", it.location.x }, { "y", it.location.y }, { "info", "instant" } });
        }
        UpdateBoardCells();
    }

    static void Post(string name, Hashtable data) {
        NotificationCenter.DefaultCenter.PostNotification(null, name, data);
    }
}

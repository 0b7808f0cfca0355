/*
 * Holds the parked bubbles in a G.rows by G.cols array indexed by row and column. Reads outside
 * that range give null instead of throwing. Reset destroys each parked bubble's object and starts
 * a fresh array. Count, MaxRow and GetAllUniqueTypes each scan the whole array. Recalculate puts
 * every bubble at the position that Misc.IndexToPosition gives its cell in the current rect.
 */
using UnityEngine;
using System.Collections.Generic;

// The bubbles parked in the hexagonal grid, by row and column.
public class BubbleGrid : MonoBehaviour
{
    Bubble[,] cells = new Bubble[G.rows, G.cols];

    public void Reset()
    {
        foreach (Bubble bubble in cells)
        {
            if (bubble != null) Destroy(bubble.gameObject);
        }
        cells = new Bubble[G.rows, G.cols];
    }

    /// <summary>
    /// Unlike Get, Set does no range check, so an index outside the array throws.
    /// </summary>
    public void Set(int row, int col, Bubble bubble) { cells[row, col] = bubble; }
    public void Set(Index index, Bubble bubble) { Set(index.row, index.col, bubble); }

    public Bubble Get(int row, int col)
    {
        return row >= 0 && row < G.rows && col >= 0 && col < G.cols ? cells[row, col] : null;
    }

    public Bubble Get(Index index) { return Get(index.row, index.col); }
    public void Remove(Index index) { Set(index, null); }

    public int Count
    {
        get
        {
            int count = 0;
            foreach (Bubble bubble in cells)
            {
                if (bubble != null) count++;
            }
            return count;
        }
    }

    // The lowest row that holds a bubble, -1 when empty.
    public int MaxRow
    {
        get
        {
            for (int row = G.rows - 1; row >= 0; row--)
            {
                for (int col = 0; col < G.cols; col++)
                {
                    if (cells[row, col] != null) return row;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// Types come in the order first met, scanning row by row. For example, a grid holding 2, 2 and
    /// 5 gives [Color2, Color5].
    /// </summary>
    public List<Bubble.Type> GetAllUniqueTypes()
    {
        List<Bubble.Type> types = new List<Bubble.Type>();
        foreach (Bubble bubble in cells)
        {
            if (bubble != null && !types.Contains(bubble.type)) types.Add(bubble.type);
        }
        return types;
    }

    // Moves every bubble to its cell, after the rect has moved.
    public void Recalculate(LBRect rect)
    {
        for (int row = 0; row < G.rows; row++)
        {
            for (int col = 0; col < G.cols; col++)
            {
                // Each bubble is placed at z -1.
                if (cells[row, col] != null) cells[row, col].transform.position = Misc.IndexToPosition(rect, new Index(row, col), -1);
            }
        }
    }
}

using UnityEngine;

// Hexagonal grid geometry: rows sqrt(3) * radius apart, odd rows shifted right by one radius.
public static class Misc
{
    static readonly float rowHeight = Mathf.Sqrt(3f) * G.radius;

    public static Vector3 IndexToPosition(LBRect rect, Index index, float z)
    {
        float x = rect.left + G.radius + index.col * 2f * G.radius + (index.row & 1) * G.radius;
        float y = rect.top - G.radius - index.row * rowHeight;
        return new Vector3(x, y, z);
    }

    // The nearest cell of the two rows around the position. The row is not clamped, so a position
    // below the board gives a row at or past G.rows; the column stays inside its row.
    public static Index PositionToIndex(LBRect rect, Vector3 position)
    {
        int above = Mathf.FloorToInt((rect.top - G.radius - position.y) / rowHeight);
        Index best = new Index();
        float bestDistance = float.MaxValue;
        for (int row = above; row <= above + 1; row++)
        {
            int odd = row & 1;
            int col = Mathf.RoundToInt((position.x - rect.left - G.radius - odd * G.radius) / (2f * G.radius));
            Index index = new Index(row, Mathf.Clamp(col, 0, G.cols - 1 - odd));
            Vector3 cell = IndexToPosition(rect, index, 0f);
            float distance = (cell.x - position.x) * (cell.x - position.x) + (cell.y - position.y) * (cell.y - position.y);
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = index;
            }
        }
        return best;
    }

    // The six neighbours, invalid ones included; callers check them.
    public static Index[] GetNeighbours(Index index)
    {
        int left = index.col + (index.row & 1) - 1;
        return new Index[]
        {
            new Index(index.row, index.col - 1), new Index(index.row, index.col + 1),
            new Index(index.row - 1, left), new Index(index.row - 1, left + 1),
            new Index(index.row + 1, left), new Index(index.row + 1, left + 1)
        };
    }

    public static void MoveBy(this Transform transform, float x, float y, float z)
    {
        transform.position = transform.position + new Vector3(x, y, z);
    }
}

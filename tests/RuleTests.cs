/*
 * Checks level loading and the hex-grid rules in Misc directly, without scenes; the assembly
 * attribute also turns off parallel runs, which JobTests needs because Console and PlayerPrefs are
 * shared by the whole process.
 */
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    [Fact]
    public void LevelsReadTheLevelFileOnce()
    {
        // A second Load must not add the levels again, so the count stays 6.
        Levels.Instance.Load();
        Levels.Instance.Load();
        Assert.Equal(6, Levels.Instance.Count);
        LevelData level = Levels.Instance.GetLevel(1);
        Assert.Equal(new[] { '3', '3', '-', '2', '-' }, new[] { level.data[0, 0], level.data[0, 1], level.data[0, 2], level.data[1, 0], level.data[9, 7] });
    }

    // Top 80, left -80: row centres 10 in from the top and 17.32 apart, odd rows 10 to the right.
    readonly LBRect rect = new LBRect(-80f, -80f, 160f, 160f);

    [Fact]
    public void CellsSitInHexRowsWithOddRowsShifted()
    {
        // Row 2, column 1: x = -80 + 10 + 20 = -50 and y = 80 - 10 - 2 × 17.32 = 35.36; row 1 is
        // shifted 10 to the right and 17.32 higher.
        Vector3 even = Misc.IndexToPosition(rect, new Index(2, 1), -1f), odd = Misc.IndexToPosition(rect, new Index(1, 1), -1f);
        Assert.Equal((-50f, 35.36f, -40f, 52.68f), (even.x, MathF.Round(even.y, 2), odd.x, MathF.Round(odd.y, 2)));
    }

    [Fact]
    public void PositionsGoToTheNearestCellInsideTheRowWithRowsUnclamped()
    {
        // At x 75 the column 7 centre (80) is nearer, but the last cell in an odd row is column 6;
        // y -103 lies below the rect and still gives row 10.
        Assert.Equal(new Index(1, 1), Misc.PositionToIndex(rect, new Vector3(-40f, 63f)));
        Assert.Equal(new Index(1, 6), Misc.PositionToIndex(rect, new Vector3(75f, 52f)));
        Assert.Equal(new Index(10, 0), Misc.PositionToIndex(rect, new Vector3(-70f, -103f)));
    }

    [Fact]
    public void NeighboursFollowTheShiftOfTheRow()
    {
        // Odd row 1 touches columns 3 and 4 in the rows above and below, and even row 2 touches
        // columns 2 and 3.
        Assert.Equivalent(new[] { new Index(1, 2), new Index(1, 4), new Index(0, 3), new Index(0, 4), new Index(2, 3), new Index(2, 4) }, Misc.GetNeighbours(new Index(1, 3)));
        Assert.Equivalent(new[] { new Index(2, 2), new Index(2, 4), new Index(1, 2), new Index(1, 3), new Index(3, 2), new Index(3, 3) }, Misc.GetNeighbours(new Index(2, 3)));
    }
}

/*
 * Reads the level file into a list of LevelData once and hands levels out by index. Load returns
 * at once if levels are already loaded, and GetLevel gives null past the end.
 */
using UnityEngine;
using System.Collections.Generic;

// The levels of Resources/levels.txt: G.rows lines of G.cols characters each, levels apart by a blank line.
public class Levels
{
    public static readonly Levels Instance = new Levels();
    public int current;
    readonly List<LevelData> levels = new List<LevelData>();

    public int Count { get { return levels.Count; } }

    public LevelData GetLevel(int i)
    {
        // A negative index is not caught here and throws from the list.
        return i < levels.Count ? levels[i] : null;
    }

    public void Load()
    {
        if (levels.Count > 0) return;
        // Carriage returns are stripped so that Windows line ends still split on blank lines.
        string text = ((TextAsset)Resources.Load("levels")).text.Replace("\r", "");
        foreach (string block in text.Split("\n\n", System.StringSplitOptions.RemoveEmptyEntries))
        {
            // Each block needs at least G.rows lines of at least G.cols characters, or the
            // indexing below throws.
            string[] lines = block.Trim().Split('\n');
            LevelData level = new LevelData();
            for (int row = 0; row < G.rows; row++)
            {
                for (int col = 0; col < G.cols; col++)
                {
                    level.data[row, col] = lines[row][col];
                }
            }
            levels.Add(level);
        }
    }
}

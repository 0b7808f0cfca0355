// One level: a character a cell, '-' for an empty one and '1' to '8' for the colours.
public class LevelData
{
    public char[,] data = new char[G.rows, G.cols];
}

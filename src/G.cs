// Game constants.
public static class G
{
    public const int rows = 10;
    public const int cols = 8;
    public const float radius = 10f;
    // Distance a frame, kept below the 16.4 contact distance so a shot never skips a bubble.
    public const float bubbleSpeed = 8f;
    public const float shootingMinAngle = 15f;
}

// A touch position in screen pixels.
public class Finger
{
    public float x;
    public float y;
}

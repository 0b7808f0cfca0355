// A rectangle made from its left-bottom corner and size; top moves down with the compressor.
public class LBRect
{
    public float left;
    public float right;
    public float top;
    public float bottom;

    public LBRect(float left, float bottom, float width, float height)
    {
        this.left = left;
        this.bottom = bottom;
        right = left + width;
        top = bottom + height;
    }
}

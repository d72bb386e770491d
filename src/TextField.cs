/// <summary>
/// Text area of a decal, as fractions of its size with y measured from the top, plus its text.
/// </summary>
public class TextField
{
    public float pos_rate_x;
    public float pos_rate_y;
    public float size_rate_w;
    public float size_rate_h;
    public string text;
}

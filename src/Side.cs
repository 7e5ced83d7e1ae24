/// <summary>
/// A block face, read from Bearing.Side to pick joints and axes.
/// </summary>
public enum Side
{
    Forward,
    Back,
    Left,
    Right,
    Up,
    Bottom
}

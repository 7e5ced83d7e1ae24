using System;

/// <summary>
/// A cell of a Root's grid; two points with the same coordinates are the same key.
/// </summary>
[Serializable]
public struct Point : IEquatable<Point>
{
    public int X;
    public int Y;
    public int Z;

    public Point(int x, int y, int z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public bool Equals(Point other)
    {
        return X == other.X && Y == other.Y && Z == other.Z;
    }

    public override bool Equals(object obj)
    {
        return obj is Point && Equals((Point)obj);
    }

    public override int GetHashCode()
    {
        return (X * 397 ^ Y) * 397 ^ Z;
    }

    public static bool operator ==(Point a, Point b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(Point a, Point b)
    {
        return !a.Equals(b);
    }

    /// <summary>
    /// E.g. "(1, -2, 3)"; PointToStringConverter reads this form back.
    /// </summary>
    public override string ToString()
    {
        return "(" + X + ", " + Y + ", " + Z + ")";
    }
}

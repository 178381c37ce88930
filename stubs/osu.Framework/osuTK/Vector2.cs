// Stand-in for osuTK.Vector2: a plain 2D float vector.
namespace osuTK;

public struct Vector2 : IEquatable<Vector2>
{
    public float X;
    public float Y;

    public Vector2(float value) { X = value; Y = value; }
    public Vector2(float x, float y) { X = x; Y = y; }

    public static readonly Vector2 Zero = new(0);
    public static readonly Vector2 One = new(1);
    public static readonly Vector2 UnitY = new(0, 1);

    public float this[int index]
    {
        get => index == 0 ? X : index == 1 ? Y : throw new IndexOutOfRangeException();
        set
        {
            if (index == 0) X = value;
            else if (index == 1) Y = value;
            else throw new IndexOutOfRangeException();
        }
    }

    public readonly float Length => MathF.Sqrt(X * X + Y * Y);

    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.X + b.X, a.Y + b.Y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.X - b.X, a.Y - b.Y);
    public static Vector2 operator *(Vector2 a, Vector2 b) => new(a.X * b.X, a.Y * b.Y);
    public static Vector2 operator *(Vector2 a, float s) => new(a.X * s, a.Y * s);
    public static Vector2 operator /(Vector2 a, Vector2 b) => new(a.X / b.X, a.Y / b.Y);
    public static Vector2 operator /(Vector2 a, float s) => new(a.X / s, a.Y / s);
    public static bool operator ==(Vector2 a, Vector2 b) => a.Equals(b);
    public static bool operator !=(Vector2 a, Vector2 b) => !a.Equals(b);

    public readonly bool Equals(Vector2 other) => X == other.X && Y == other.Y;
    public override readonly bool Equals(object? obj) => obj is Vector2 v && Equals(v);
    public override readonly int GetHashCode() => HashCode.Combine(X, Y);
    /// <summary>
    /// Always separates the parts with a comma; osuTK uses the current culture's list separator.
    /// </summary>
    public override readonly string ToString() => $"({X}, {Y})";
}

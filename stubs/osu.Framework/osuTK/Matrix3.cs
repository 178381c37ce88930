// Stand-in for osuTK.Matrix3: a row-major 3x3 matrix, enough for 2D rotations.
namespace osuTK;

public struct Matrix3
{
    public float M11, M12, M13, M21, M22, M23, M31, M32, M33;

    public static Matrix3 CreateRotationZ(float angle)
    {
        float c = MathF.Cos(angle), s = MathF.Sin(angle);
        return new Matrix3 { M11 = c, M12 = s, M21 = -s, M22 = c, M33 = 1 };
    }
}

// Stand-in for the engine's maths helpers: Precision, Interpolation, PathApproximator.
using osu.Framework.Graphics;
using osuTK;

namespace osu.Framework.Utils;

public static class Precision
{
    public static bool AlmostEquals(double a, double b, double acceptableDifference = 1e-7) => Math.Abs(a - b) <= acceptableDifference;
    public static bool AlmostEquals(float a, float b, float acceptableDifference = 1e-3f) => Math.Abs(a - b) <= acceptableDifference;
}

public static class Interpolation
{
    /// <summary>The colour at <paramref name="time"/>, linear between the start and end times, clamped to them.</summary>
    public static Colour4 ValueAt(double time, Colour4 startColour, Colour4 endColour, double startTime, double endTime)
    {
        if (time <= startTime) return startColour;
        if (time >= endTime) return endColour;

        float t = (float)((time - startTime) / (endTime - startTime));
        return new Colour4(
            startColour.R + (endColour.R - startColour.R) * t, startColour.G + (endColour.G - startColour.G) * t,
            startColour.B + (endColour.B - startColour.B) * t, startColour.A + (endColour.A - startColour.A) * t);
    }
}

public static class PathApproximator
{
    private const int points_per_segment = 16;

    /// <summary>Samples a clamped uniform B-spline of the given degree over the control points (de Boor).</summary>
    public static List<Vector2> BSplineToPiecewiseLinear(ReadOnlySpan<Vector2> controlPoints, int degree)
    {
        int n = controlPoints.Length;
        if (n < 2) return controlPoints.ToArray().ToList();

        int p = Math.Clamp(degree, 1, n - 1);
        int m = n + p + 1;
        var knots = new double[m];
        for (int i = 0; i < m; i++)
            knots[i] = i <= p ? 0 : i >= n ? 1 : (double)(i - p) / (n - p);

        var result = new List<Vector2>();
        // Takes a fixed 16 evenly spaced parameter samples per knot span, (n − p)·16 + 1 points in
        // all; osu!framework instead subdivides adaptively until the approximation error drops
        // below a tolerance.
        int samples = (n - p) * points_per_segment;
        var d = new Vector2[p + 1];

        for (int s = 0; s <= samples; s++)
        {
            double u = (double)s / samples;
            int k = p;
            while (k < n - 1 && u >= knots[k + 1]) k++;

            for (int j = 0; j <= p; j++) d[j] = controlPoints[j + k - p];
            for (int r = 1; r <= p; r++)
            {
                for (int j = p; j >= r; j--)
                {
                    double denom = knots[j + 1 + k - r] - knots[j + k - p];
                    float a = denom == 0 ? 0 : (float)((u - knots[j + k - p]) / denom);
                    d[j] = d[j - 1] * (1 - a) + d[j] * a;
                }
            }

            result.Add(d[p]);
        }

        return result;
    }
}

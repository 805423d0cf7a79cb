/*
 * Tests for RebarInfo that each insert a real bar or circle group into the model, build a
 * RebarInfo from it at index 0, and check its segment lengths, angles and order. The expected
 * numbers come from known leg lengths plus half the bar diameter, hook lengths, and the offsets of
 * a circle group.
 */
using System.Collections;
using System.Linq;
using pelnovel;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RebarInfoTests
{
    /// <summary>
    /// Every bar is size 16 with a single bend radius of 32, so every expected length below uses 8
    /// as half the diameter.
    /// </summary>
    private static SingleRebar InsertBar(RebarHookData endHook, params Point[] points)
    {
        var bar = new SingleRebar { Size = "16", RadiusValues = new ArrayList { 32.0 } };
        bar.Polygon.Points.AddRange(points);
        // A null hook keeps whatever end hook the new bar has by default.
        if (endHook != null)
            bar.EndHook = endHook;
        bar.Insert();
        return bar;
    }

    /// <summary>
    /// The L bar runs 1000 along X, then bends and runs 500 along Y.
    /// </summary>
    private static SingleRebar InsertLBar(RebarHookData endHook = null) =>
        InsertBar(endHook, new Point(0, 0, 0), new Point(1000, 0, 0), new Point(1000, 500, 0));

    [Fact]
    public void LBarSegmentsAreItsLegsPlusHalfTheDiameter()
    {
        var info = new RebarInfo(InsertLBar(), 0);

        // Each leg gains half the diameter: 1000 + 8 = 1008 and 500 + 8 = 508.
        Assert.Equal(new[] { 1008.0, 508.0 }, info.Select(segment => segment.Length));
        Assert.Equal("16", info.NominalDiameter);
        // 64 is twice the bend radius of 32.
        Assert.Equal(64.0, info.MandrelSize);
        Assert.Equal(1008.0, info.LongestSegment3D.Length);
    }

    [Fact]
    public void HookedEndAddsASegmentBentAtTheHooksAngle()
    {
        var hook = new RebarHookData { Shape = RebarHookData.RebarHookShapeEnum.HOOK_90_DEGREES, Radius = 32.0, Length = 100.0 };
        var info = new RebarInfo(InsertLBar(hook), 0);

        // The middle leg now has two bends, so it gains 8 at each end: 500 + 16 = 516. The hook
        // segment is 100 + 8 = 108.
        Assert.Equal(new[] { 1008.0, 516.0, 108.0 }, info.Select(segment => segment.Length));
        Assert.Equal(90.0, info.Geometry.EndHook.Angle);
        Assert.Equal(90.0, info.BendingYAngles[2], 6);
    }

    [Theory]
    [InlineData(RebarHookData.RebarHookShapeEnum.HOOK_135_DEGREES, 121.3)]
    [InlineData(RebarHookData.RebarHookShapeEnum.HOOK_180_DEGREES, 108.0)]
    public void HookOver90DegreesIsOneSegmentAfterItsTwoHalfBends(RebarHookData.RebarHookShapeEnum shape, double hookLength)
    {
        var hook = new RebarHookData { Shape = shape, Radius = 32.0, Length = 100.0 };
        var info = new RebarInfo(InsertBar(hook, new Point(0, 0, 0), new Point(1000, 0, 0)), 0);

        Assert.Equal(1008.0, info[0].Length, 6);
        // Hook lengths are compared to one decimal place.
        Assert.Equal(hookLength, info[1].Length, 1);
        Assert.Equal(2, info.Count);
    }

    [Fact]
    public void FirstLegTowardMinusYGivesTheAnglesOfItsTwinTowardX()
    {
        var twin = new RebarInfo(InsertLBar(), 0);
        // This is the same L shape turned so that its first leg points along -Y, and it must give
        // the same angles as the untouched L bar.
        var turned = new RebarInfo(InsertBar(null, new Point(0, 0, 0), new Point(0, -1000, 0), new Point(500, -1000, 0)), 0);

        Assert.Equal(twin.BendingYAngles, turned.BendingYAngles);
        Assert.Equal(twin.RotationXAngles, turned.RotationXAngles);
    }

    [Fact]
    public void ReverseTurnsSegmentsAndLongestIndex()
    {
        var info = new RebarInfo(InsertLBar(), 0);
        info.Reverse();

        Assert.Equal(new[] { 508.0, 1008.0 }, info.Select(segment => segment.Length));
        Assert.Equal(1, info.IndexOfLongestSegment3D);
        Assert.Equal(1008.0, info.LongestSegment3D.Length);
    }

    [Fact]
    public void CircleGroupIsOneSegmentAsLongAsItsCircleLessTheOffsets()
    {
        const double radius = 500.0;
        var circle = new Polygon();
        // The loop makes 13 points in 30 degree steps, so the last point repeats the first and
        // closes the circle.
        for (int i = 0; i <= 12; i++)
            circle.Points.Add(new Point(radius * System.Math.Cos(i * System.Math.PI / 6), radius * System.Math.Sin(i * System.Math.PI / 6), 0));
        var group = new CircleRebarGroup
        {
            Size = "12", RadiusValues = new ArrayList { radius }, Polygons = new ArrayList { circle },
            StartPointOffsetValue = 25.0, EndPointOffsetValue = 40.0,
            StirrupType = CircleRebarGroup.CircleRebarGroupStirrupTypeEnum.STIRRUP_TYPE_POLYGONAL
        };
        group.Insert();

        var info = new RebarInfo(group, 0);

        Assert.Single(info);
        // With offsets of 25 and 40: 2π·500 − 65 ≈ 3076.59.
        Assert.Equal(2 * System.Math.PI * radius - 65.0, info[0].Length, 6);
    }
}

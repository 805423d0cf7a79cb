/*
 * Builds one bar from three points with a single bend radius and a 90° end hook, stores it with
 * Insert, then prints the diameter, mandrel, per-segment values and longest segment that RebarInfo
 * reports for it.
 */
using System;
using System.Collections;
using pelnovel;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

// Puts a bent bar into the (stand-in) model and prints its bending schedule.
static class Program
{
    static void Main()
    {
        var bar = new SingleRebar { Size = "16", RadiusValues = new ArrayList { 32.0 } };
        // Two legs, 1000 along X and then 500 along Y, meeting at one corner at (1000,0,0); the
        // single RadiusValues entry is that corner's radius.
        bar.Polygon.Points.AddRange(new[] { new Point(0, 0, 0), new Point(1000, 0, 0), new Point(1000, 500, 0) });
        bar.EndHook = new RebarHookData { Shape = RebarHookData.RebarHookShapeEnum.HOOK_90_DEGREES, Radius = 32.0, Length = 100.0 };
        bar.Insert();

        var info = new RebarInfo(bar, 0);
        Console.WriteLine("Bar " + info.NominalDiameter + ", mandrel " + info.MandrelSize + ", " + info.Count + " segments:");
        for (int i = 0; i < info.Count; i++)
            Console.WriteLine("  " + (i + 1) + ": length " + info[i].Length + ", bending " + Math.Round(info.BendingYAngles[i], 1) + "°, rotation " + Math.Round(info.RotationXAngles[i], 1) + "°");
        Console.WriteLine("Longest segment: " + info.LongestSegment3D.Length);
    }
}

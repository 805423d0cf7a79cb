/*
 * Switches the model's work plane to a given coordinate system and back. Begin converts the system
 * to global, pushes the current plane and switches; End pops one plane, so Begin and End go in
 * pairs and can nest. Each switch rewrites the registered points in place from the old plane to
 * the new one and calls Select on each registered object.
 */
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace pelnovel
{
	/// <summary>
	/// Makes a coordinate system the model's work plane and moves the registered points (in place) and model objects
	/// into it; End() goes back one level.
	/// </summary>
	public class SetPlane
	{
		private readonly WorkPlaneHandler workPlaneHandler;
		/// <summary>
		/// Points are held by reference, and Add skips a point only when it is the same instance,
		/// not when its coordinates are equal.
		/// </summary>
		private readonly List<Point> points = new List<Point>();
		private readonly List<ModelObject> modelObjects = new List<ModelObject>();
		private readonly Stack<TransformationPlane> previousPlanes = new Stack<TransformationPlane>();

		public SetPlane(Tekla.Structures.Model.Model model)
		{
			workPlaneHandler = model.GetWorkPlaneHandler();
		}

		public void Add(IEnumerable<Point> newPoints)
		{
			foreach (Point point in newPoints)
				if (!points.Exists(registered => ReferenceEquals(registered, point)))
					points.Add(point);
		}

		public void AddModelObjects(IEnumerable<ModelObject> objects)
		{
			modelObjects.AddRange(objects);
		}

		public void RemoveAllModelObjects()
		{
			modelObjects.Clear();
		}

		public void Begin(Point origin, Vector axisX, Vector axisY)
		{
			Begin(new CoordinateSystem(origin, axisX, axisY));
		}

		/// <summary>Begins the system given in the current work plane's coordinates.</summary>
		public void Begin(CoordinateSystem system)
		{
			TransformationPlane current = workPlaneHandler.GetCurrentTransformationPlane();
			Matrix toGlobal = current.TransformationMatrixToGlobal;
			// Example: in a plane shifted by (100, 0, 0), origin (0, 0, 0) maps to (100, 0, 0) and
			// the X tip (1, 0, 0) to (101, 0, 0), so the axis stays (1, 0, 0).
			Point origin = toGlobal.Transform(system.Origin);
			var globalSystem = new CoordinateSystem(origin, new Vector(toGlobal.Transform(system.Origin + system.AxisX) - origin),
				new Vector(toGlobal.Transform(system.Origin + system.AxisY) - origin));
			previousPlanes.Push(current);
			ChangePlane(current, new TransformationPlane(globalSystem));
		}

		public void End()
		{
			// With nothing pushed, End does nothing.
			if (previousPlanes.Count > 0)
				ChangePlane(workPlaneHandler.GetCurrentTransformationPlane(), previousPlanes.Pop());
		}

		private void ChangePlane(TransformationPlane from, TransformationPlane to)
		{
			workPlaneHandler.SetCurrentTransformationPlane(to);
			foreach (Point point in points)
			{
				// Each point goes from the old plane's local coordinates to global, then into the
				// new plane's.
				Point moved = to.TransformationMatrixToLocal.Transform(from.TransformationMatrixToGlobal.Transform(point));
				point.X = moved.X;
				point.Y = moved.Y;
				point.Z = moved.Z;
			}
			foreach (ModelObject modelObject in modelObjects)
				modelObject.Select();
		}
	}
}

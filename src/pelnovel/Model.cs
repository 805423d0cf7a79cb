using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace pelnovel
{
	public static class Model
	{
		/// <summary>A new beam, not inserted, with the template's name, profile, material, class, position, points and offsets.</summary>
		public static Beam CopyBeam(Beam beam) => new Beam(new Point(beam.StartPoint), new Point(beam.EndPoint))
		{
			Name = beam.Name,
			Profile = beam.Profile,
			Material = beam.Material,
			Class = beam.Class,
			Position = beam.Position,
			StartPointOffset = beam.StartPointOffset,
			EndPointOffset = beam.EndPointOffset
		};
	}
}

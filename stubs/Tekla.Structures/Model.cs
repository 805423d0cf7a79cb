// Stand-in for Tekla Structures' Open API (Tekla.Structures.Model.dll): the real one needs the running Tekla Structures
// program, which no registry serves. One in-memory model per process; objects are stored in global coordinates and
// handed out in the current work plane. Only the members that the project calls.
namespace Tekla.Structures.Model
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Tekla.Structures.Geometry3d;

    public class Model
    {
        internal static readonly SortedDictionary<int, ModelObject> Objects = new SortedDictionary<int, ModelObject>();
        internal static readonly List<int> Selected = new List<int>();
        internal static TransformationPlane CurrentPlane = new TransformationPlane();
        internal static int LastId;

        /// <summary>The model folder is the setting TEKLA_MODEL_PATH, else the current directory.</summary>
        public ModelInfo GetInfo() => new ModelInfo { ModelPath = Environment.GetEnvironmentVariable("TEKLA_MODEL_PATH") ?? Environment.CurrentDirectory };

        public ModelObjectSelector GetModelObjectSelector() => new ModelObjectSelector();

        public WorkPlaneHandler GetWorkPlaneHandler() => new WorkPlaneHandler();

        public ModelObject SelectModelObject(Identifier identifier) => Objects.TryGetValue(identifier.ID, out ModelObject stored) ? stored.InCurrentPlane() : null;

        /// <summary>
        /// Always returns true and does nothing here, since Insert and Modify store each change at
        /// once; in Tekla, CommitChanges commits the pending changes to the model.
        /// </summary>
        public bool CommitChanges() => true;

        internal static ModelObjectEnumerator Enumerate(Func<ModelObject, bool> filter) =>
            new ModelObjectEnumerator(Objects.Values.Where(filter).Select(stored => stored.InCurrentPlane()).ToList());
    }

    public class ModelInfo
    {
        public string ModelPath { get; set; }
    }

    public class WorkPlaneHandler
    {
        public TransformationPlane GetCurrentTransformationPlane() => Model.CurrentPlane;

        public bool SetCurrentTransformationPlane(TransformationPlane plane)
        {
            Model.CurrentPlane = plane;
            return true;
        }
    }

    public class TransformationPlane
    {
        public Matrix TransformationMatrixToGlobal { get; }
        public Matrix TransformationMatrixToLocal { get; }

        public TransformationPlane() : this(new CoordinateSystem()) { }

        /// <summary>The plane of a coordinate system given in global coordinates.</summary>
        public TransformationPlane(CoordinateSystem system)
        {
            TransformationMatrixToGlobal = MatrixFactory.FromCoordinateSystem(system);
            TransformationMatrixToLocal = MatrixFactory.ToCoordinateSystem(system);
        }
    }

    public class Identifier
    {
        public int ID;

        public Identifier() { }

        public Identifier(int id) { ID = id; }
    }

    public abstract class ModelObject
    {
        public enum ModelObjectEnum { BEAM, CUSTOM_PART }

        public Identifier Identifier = new Identifier();
        internal Dictionary<string, string> userProperties = new Dictionary<string, string>();   // shared by every copy
        internal bool isChild;

        public virtual bool Insert()
        {
            Identifier = new Identifier(++Model.LastId);
            return Modify();
        }

        public bool Modify()
        {
            if (Identifier.ID == 0)
                return false;
            Model.Objects[Identifier.ID] = Copy(Model.CurrentPlane.TransformationMatrixToGlobal);
            return true;
        }

        public bool Select()
        {
            if (!Model.Objects.TryGetValue(Identifier.ID, out ModelObject stored))
                return false;
            ModelObject local = stored.InCurrentPlane();
            for (Type type = GetType(); type != typeof(object); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(this, field.GetValue(local));
            return true;
        }

        /// <summary>
        /// This removes only this object's own entry, so the child beams of a deleted custom part
        /// stay in the model; in Tekla, deleting a component also deletes the parts it created.
        /// </summary>
        public bool Delete() => Model.Objects.Remove(Identifier.ID);

        public bool GetUserProperty(string name, ref string value)
        {
            if (!userProperties.TryGetValue(name, out string stored))
                return false;
            value = stored;
            return true;
        }

        public bool SetUserProperty(string name, string value)
        {
            userProperties[name] = value;
            return true;
        }

        internal ModelObject InCurrentPlane() => Copy(Model.CurrentPlane.TransformationMatrixToLocal);

        internal ModelObject Copy(Matrix matrix)
        {
            var copy = (ModelObject)MemberwiseClone();
            copy.Map(matrix);
            return copy;
        }

        /// <summary>Gives the object new points, the old ones transformed with the matrix.</summary>
        internal virtual void Map(Matrix matrix) { }
    }

    public struct Profile
    {
        public string ProfileString;
    }

    public struct Material
    {
        public string MaterialString;
    }

    public struct Position
    {
        public enum DepthEnum { MIDDLE, FRONT, BEHIND }
        public enum PlaneEnum { MIDDLE, LEFT, RIGHT }
        public enum RotationEnum { FRONT, TOP, BACK, BELOW }

        public DepthEnum Depth;
        public PlaneEnum Plane;
        public RotationEnum Rotation;
        public double DepthOffset;
        public double PlaneOffset;
        public double RotationOffset;
    }

    public struct Offset
    {
        public double Dx;
        public double Dy;
        public double Dz;
    }

    public abstract class Part : ModelObject
    {
        public string Name = "";
        public string Class = "";
        public Profile Profile;
        public Material Material;
        public Position Position;
    }

    public class Beam : Part
    {
        public Point StartPoint = new Point();
        public Point EndPoint = new Point();
        public Offset StartPointOffset;
        public Offset EndPointOffset;

        public Beam() { }

        public Beam(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        internal override void Map(Matrix matrix)
        {
            StartPoint = matrix.Transform(StartPoint);
            EndPoint = matrix.Transform(EndPoint);
        }
    }

    public class Contour
    {
        public ArrayList ContourPoints = new ArrayList();

        internal Contour Map(Matrix matrix) => new Contour { ContourPoints = new ArrayList(ContourPoints.Cast<Point>().Select(matrix.Transform).ToList()) };
    }

    public class PolyBeam : Part
    {
        public Contour Contour = new Contour();

        internal override void Map(Matrix matrix) { Contour = Contour.Map(matrix); }
    }

    public class ContourPlate : Part
    {
        public Contour Contour = new Contour();

        internal override void Map(Matrix matrix) { Contour = Contour.Map(matrix); }
    }

    public class BooleanPart : ModelObject
    {
        public Part OperativePart;
    }

    public class ModelObjectEnumerator
    {
        private readonly List<ModelObject> objects;
        private int index = -1;

        internal ModelObjectEnumerator(List<ModelObject> snapshot) { objects = snapshot; }

        public ModelObject Current => objects[index];

        public bool MoveNext() => ++index < objects.Count;
    }

    public class ModelObjectSelector
    {
        /// <summary>The top-level objects, without the parts of custom parts.</summary>
        public ModelObjectEnumerator GetAllObjects() => Model.Enumerate(stored => !stored.isChild);

        public ModelObjectEnumerator GetAllObjectsWithType(ModelObject.ModelObjectEnum type) =>
            Model.Enumerate(stored => type == ModelObject.ModelObjectEnum.BEAM ? stored is Beam : stored is CustomPart);
    }

    public class ComponentInput
    {
        internal readonly List<Point> points = new List<Point>();

        public bool AddOneInputPosition(Point point)
        {
            points.Add(new Point(point));
            return true;
        }
    }

    public class CustomPart : ModelObject
    {
        public string Name = "";
        internal int[] children = new int[0];

        public ModelObjectEnumerator GetChildren() => Model.Enumerate(stored => children.Contains(stored.Identifier.ID));
    }

    public class Component : ModelObject
    {
        public string Name = "";
        private ComponentInput input = new ComponentInput();
        private readonly Dictionary<string, string> attributes = new Dictionary<string, string>();

        public void SetAttribute(string name, string value) { attributes[name] = value; }

        public bool SetComponentInput(ComponentInput componentInput)
        {
            input = componentInput;
            return true;
        }

        /// <summary>
        /// The stand-in's component catalogue holds one custom part, "CP_Name": axis beam CP_X from the first input point
        /// to the second, CP_Y as long, turned 90° counter-clockwise about the work plane's Z axis; the attributes become
        /// user properties of CP_X. The custom part is stored under the component's identifier.
        /// </summary>
        public override bool Insert()
        {
            // Any name other than CP_Name, or fewer than two input points, gives false here; in
            // Tekla, the name can pick any component or custom part in the catalogue.
            if (Name != "CP_Name" || input.points.Count < 2)
                return false;
            Point origin = input.points[0], end = input.points[1];
            var axisX = new Beam(origin, end) { Name = "CP_X", isChild = true };
            var axisY = new Beam(origin, new Point(origin.X - (end.Y - origin.Y), origin.Y + (end.X - origin.X), origin.Z)) { Name = "CP_Y", isChild = true };
            axisX.Insert();
            axisY.Insert();
            foreach (KeyValuePair<string, string> attribute in attributes)
                axisX.SetUserProperty(attribute.Key, attribute.Value);
            Identifier = new Identifier(++Model.LastId);
            Model.Objects[Identifier.ID] = new CustomPart { Name = Name, Identifier = Identifier, children = new[] { axisX.Identifier.ID, axisY.Identifier.ID } };
            return true;
        }
    }
}

namespace Tekla.Structures.Model.UI
{
    using System.Collections;
    using System.Linq;

    /// <summary>The objects that the user has selected in the model.</summary>
    public class ModelObjectSelector
    {
        public ModelObjectEnumerator GetSelectedObjects() => Model.Enumerate(stored => Model.Selected.Contains(stored.Identifier.ID));

        public bool Select(ArrayList objects)
        {
            Model.Selected.Clear();
            Model.Selected.AddRange(objects.Cast<ModelObject>().Select(selected => selected.Identifier.ID));
            return true;
        }
    }
}

namespace Tekla.Structures
{
    using System;
    using System.Windows.Forms;

    public static class TeklaStructures
    {
        /// <summary>Tekla Structures' main window, which doesn't exist here.</summary>
        public static IWin32Window MainWindow { get; } = new TeklaWindow();

        private class TeklaWindow : IWin32Window
        {
            /// <summary>
            /// Returns a zero handle, which belongs to no window; in Tekla, MainWindow wraps the
            /// handle of the program's real main window.
            /// </summary>
            public IntPtr Handle => IntPtr.Zero;
        }
    }
}

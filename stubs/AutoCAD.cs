// Stand-in for the AutoCAD .NET API. AutoCAD is a CAD host program that can't run here, so this file
// holds only the members that the plug-in, the host example and the tests call. The geometry and the
// drawing do their real work; a drawing is read from an ASCII DXF file, and the editor is the command
// line on the console: prompts go to standard output and are answered by lines of standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// Marks a public static method as a command that the host runs by its name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        /// <summary>
        /// Names the command as it is typed at the command line.
        /// </summary>
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        /// <summary>
        /// The command's name.
        /// </summary>
        public string GlobalName { get; private set; }
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// A point in space.
    /// </summary>
    public struct Point3d
    {
        /// <summary>
        /// Makes the point (x, y, z).
        /// </summary>
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        /// <summary>
        /// The point moved by the matrix.
        /// </summary>
        public Point3d TransformBy(Matrix3d leftSide)
        {
            return leftSide.Apply(this);
        }
    }

    /// <summary>
    /// A point in the plane, such as a polyline vertex.
    /// </summary>
    public struct Point2d
    {
        /// <summary>
        /// Makes the point (x, y).
        /// </summary>
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    /// <summary>
    /// A direction in space.
    /// </summary>
    public struct Vector3d
    {
        /// <summary>
        /// Makes the vector (x, y, z).
        /// </summary>
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }
    }

    /// <summary>
    /// A plane with its own origin and X and Y axes; its normal is X cross Y.
    /// </summary>
    public class Plane
    {
        internal readonly Point3d Origin;
        internal readonly Vector3d XAxis;
        internal readonly Vector3d YAxis;
        internal readonly Vector3d Normal;

        /// <summary>
        /// Makes the plane through origin spanned by xAxis and yAxis.
        /// </summary>
        public Plane(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            Origin = origin;
            XAxis = xAxis;
            YAxis = yAxis;
            Normal = new Vector3d(xAxis.Y * yAxis.Z - xAxis.Z * yAxis.Y, xAxis.Z * yAxis.X - xAxis.X * yAxis.Z, xAxis.X * yAxis.Y - xAxis.Y * yAxis.X);
        }
    }

    /// <summary>
    /// A coordinate system given by its origin and its X and Y axes.
    /// </summary>
    public struct CoordinateSystem3d
    {
        internal CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            Origin = origin;
            Xaxis = xAxis;
            Yaxis = yAxis;
        }

        public Point3d Origin { get; }

        public Vector3d Xaxis { get; }

        public Vector3d Yaxis { get; }
    }

    /// <summary>
    /// An affine transformation: a 3x3 matrix whose columns are the images of the X, Y and Z axes,
    /// then a translation.
    /// </summary>
    public struct Matrix3d
    {
        private readonly double[] m;

        private Matrix3d(double[] values)
        {
            m = values;
        }

        /// <summary>
        /// The transformation that leaves every point where it is.
        /// </summary>
        public static Matrix3d Identity
        {
            get { return new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0 }); }
        }

        /// <summary>
        /// The coordinate system that the matrix maps the world's axes to.
        /// </summary>
        public CoordinateSystem3d CoordinateSystem3d
        {
            get { return new CoordinateSystem3d(new Point3d(m[3], m[7], m[11]), new Vector3d(m[0], m[4], m[8]), new Vector3d(m[1], m[5], m[9])); }
        }

        /// <summary>
        /// Maps coordinates in the plane's own axes to world coordinates.
        /// </summary>
        public static Matrix3d PlaneToWorld(Plane plane)
        {
            Point3d o = plane.Origin;
            Vector3d x = plane.XAxis;
            Vector3d y = plane.YAxis;
            Vector3d z = plane.Normal;
            return new Matrix3d(new double[] { x.X, y.X, z.X, o.X, x.Y, y.Y, z.Y, o.Y, x.Z, y.Z, z.Z, o.Z });
        }

        /// <summary>
        /// Maps world coordinates to coordinates in the plane's own axes, which are taken to be
        /// perpendicular unit vectors, as a UCS's are.
        /// </summary>
        public static Matrix3d WorldToPlane(Plane plane)
        {
            double[] values = new double[12];
            Vector3d[] rows = { plane.XAxis, plane.YAxis, plane.Normal };
            for (int i = 0; i < 3; i++)
            {
                Vector3d r = rows[i];
                values[4 * i] = r.X;
                values[4 * i + 1] = r.Y;
                values[4 * i + 2] = r.Z;
                values[4 * i + 3] = -(r.X * plane.Origin.X + r.Y * plane.Origin.Y + r.Z * plane.Origin.Z);
            }
            return new Matrix3d(values);
        }

        internal Point3d Apply(Point3d p)
        {
            return new Point3d(
                m[0] * p.X + m[1] * p.Y + m[2] * p.Z + m[3],
                m[4] * p.X + m[5] * p.Y + m[6] * p.Z + m[7],
                m[8] * p.X + m[9] * p.Y + m[10] * p.Z + m[11]);
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// How an object is opened.
    /// </summary>
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    /// <summary>
    /// Names one object of a drawing.
    /// </summary>
    public struct ObjectId
    {
        internal readonly DBObject Target;

        internal ObjectId(DBObject target)
        {
            Target = target;
        }
    }

    /// <summary>
    /// An object of a drawing.
    /// </summary>
    public class DBObject
    {
    }

    /// <summary>
    /// A drawing object that lies on a layer.
    /// </summary>
    public class Entity : DBObject
    {
        /// <summary>
        /// The name of the entity's layer.
        /// </summary>
        public string Layer { get; set; } = "0";
    }

    /// <summary>
    /// A straight segment.
    /// </summary>
    public class Line : Entity
    {
        /// <summary>
        /// Makes the line from startPoint to endPoint.
        /// </summary>
        public Line(Point3d startPoint, Point3d endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Point3d StartPoint { get; set; }

        public Point3d EndPoint { get; set; }
    }

    /// <summary>
    /// A lightweight polyline: vertices in the plane at one elevation.
    /// </summary>
    public class Polyline : Entity
    {
        private readonly List<Point2d> vertices = new List<Point2d>();

        /// <summary>
        /// The Z of every vertex.
        /// </summary>
        public double Elevation { get; set; }

        public int NumberOfVertices
        {
            get { return vertices.Count; }
        }

        /// <summary>
        /// Puts a vertex before the one at index, or at the end when index is the count.
        /// </summary>
        public void AddVertexAt(int index, Point2d point)
        {
            vertices.Insert(index, point);
        }

        /// <summary>
        /// The vertex at index, at the polyline's elevation.
        /// </summary>
        public Point3d GetPoint3dAt(int index)
        {
            return new Point3d(vertices[index].X, vertices[index].Y, Elevation);
        }
    }

    /// <summary>
    /// A circular arc, counter-clockwise from its start angle to its end angle, in radians.
    /// </summary>
    public class Arc : Entity
    {
        private readonly Point3d center;
        private readonly double radius;
        private readonly double startAngle;
        private readonly double endAngle;

        /// <summary>
        /// Makes the arc around center, with angles in radians.
        /// </summary>
        public Arc(Point3d center, double radius, double startAngle, double endAngle)
        {
            this.center = center;
            this.radius = radius;
            this.startAngle = startAngle;
            this.endAngle = endAngle;
        }

        public Point3d StartPoint
        {
            get { return GetPointAtDist(0); }
        }

        public Point3d EndPoint
        {
            get { return GetPointAtDist(Length); }
        }

        /// <summary>
        /// The length along the arc, radius times the swept angle.
        /// </summary>
        public double Length
        {
            get
            {
                double sweep = (endAngle - startAngle) % (2 * Math.PI);
                if (sweep <= 0) sweep += 2 * Math.PI;
                return radius * sweep;
            }
        }

        /// <summary>
        /// The point at the given distance along the arc from its start.
        /// </summary>
        public Point3d GetPointAtDist(double value)
        {
            double angle = startAngle + value / radius;
            return new Point3d(center.X + radius * Math.Cos(angle), center.Y + radius * Math.Sin(angle), center.Z);
        }
    }

    /// <summary>
    /// The block records of a drawing, by name; here only model space.
    /// </summary>
    public class BlockTable : DBObject
    {
        private readonly BlockTableRecord modelSpace;

        internal BlockTable(BlockTableRecord modelSpace)
        {
            this.modelSpace = modelSpace;
        }

        /// <summary>
        /// The id of the block record of that name.
        /// </summary>
        public ObjectId this[string key]
        {
            get
            {
                if (!string.Equals(key, BlockTableRecord.ModelSpace, StringComparison.OrdinalIgnoreCase))
                {
                    throw new KeyNotFoundException(key);
                }
                return new ObjectId(modelSpace);
            }
        }
    }

    /// <summary>
    /// A block record: the entities of model space, in drawing order.
    /// </summary>
    public class BlockTableRecord : DBObject
    {
        /// <summary>
        /// The name of model space.
        /// </summary>
        public const string ModelSpace = "*Model_Space";

        internal readonly List<Entity> Entities = new List<Entity>();

        /// <summary>
        /// Adds the entity after the others.
        /// </summary>
        public ObjectId AppendEntity(Entity entity)
        {
            Entities.Add(entity);
            return new ObjectId(entity);
        }
    }

    /// <summary>
    /// A drawing: model space, and the UCS that was current when it was saved.
    /// </summary>
    public class Database
    {
        private readonly BlockTable blockTable;
        internal readonly BlockTableRecord ModelSpace = new BlockTableRecord();
        internal Matrix3d Ucs = Matrix3d.Identity;
        internal readonly HashSet<string> LockedLayers = new HashSet<string>();

        /// <summary>
        /// Makes an empty drawing.
        /// </summary>
        public Database()
        {
            blockTable = new BlockTable(ModelSpace);
            TransactionManager = new TransactionManager(this);
        }

        public ObjectId BlockTableId
        {
            get { return new ObjectId(blockTable); }
        }

        public TransactionManager TransactionManager { get; private set; }

        /// <summary>
        /// Reads an ASCII DXF file into this drawing: the LINE, LWPOLYLINE and ARC entities of its
        /// ENTITIES section with their layers, the UCS of its header ($UCSORG, $UCSXDIR and
        /// $UCSYDIR) and the locked layers of its LAYER table. Other entities are left out, and no
        /// log is written.
        /// </summary>
        public void DxfIn(string fileName, string logFilename)
        {
            string[] lines = File.ReadAllLines(fileName);
            string type = null;
            string section = null;
            string variable = "";
            string layer = "0";
            Dictionary<string, double> numbers = new Dictionary<string, double>();
            List<double> vertices = new List<double>();
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                int code = int.Parse(lines[i].Trim(), CultureInfo.InvariantCulture);
                string value = lines[i + 1].Trim();
                if (code == 0)
                {
                    AddDxfObject(type, section, layer, numbers, vertices);
                    type = value;
                    variable = "";
                    layer = "0";
                    numbers.Clear();
                    vertices.Clear();
                }
                else if (code == 2 && type == "SECTION")
                {
                    section = value;
                }
                else if (code == 8 || (code == 2 && type == "LAYER"))
                {
                    layer = value;
                }
                else if (code == 9)
                {
                    variable = value;
                }
                else if ((code >= 10 && code < 60) || code == 70)
                {
                    double number = double.Parse(value, CultureInfo.InvariantCulture);
                    if (type == "LWPOLYLINE" && (code == 10 || code == 20))
                    {
                        vertices.Add(number);
                    }
                    else
                    {
                        numbers[variable + code] = number;
                    }
                }
            }
        }

        private void AddDxfObject(string type, string section, string layer, Dictionary<string, double> numbers, List<double> vertices)
        {
            Point3d origin = new Point3d(0, 0, 0);
            Entity entity = null;
            if (type == "SECTION" && section == "HEADER")
            {
                Point3d x = DxfPoint(numbers, "$UCSXDIR", 0, new Point3d(1, 0, 0));
                Point3d y = DxfPoint(numbers, "$UCSYDIR", 0, new Point3d(0, 1, 0));
                Ucs = Matrix3d.PlaneToWorld(new Plane(DxfPoint(numbers, "$UCSORG", 0, origin), new Vector3d(x.X, x.Y, x.Z), new Vector3d(y.X, y.Y, y.Z)));
            }
            else if (type == "LAYER" && ((int)numbers.GetValueOrDefault("70") & 4) != 0)
            {
                LockedLayers.Add(layer);
            }
            else if (section != "ENTITIES")
            {
                return;
            }
            else if (type == "LINE")
            {
                entity = new Line(DxfPoint(numbers, "", 0, origin), DxfPoint(numbers, "", 1, origin));
            }
            else if (type == "ARC")
            {
                entity = new Arc(DxfPoint(numbers, "", 0, origin), numbers["40"], numbers["50"] * Math.PI / 180, numbers["51"] * Math.PI / 180);
            }
            else if (type == "LWPOLYLINE")
            {
                Polyline polyline = new Polyline();
                polyline.Elevation = numbers.GetValueOrDefault("38");
                for (int i = 0; i + 1 < vertices.Count; i += 2)
                {
                    polyline.AddVertexAt(polyline.NumberOfVertices, new Point2d(vertices[i], vertices[i + 1]));
                }
                entity = polyline;
            }
            if (entity != null)
            {
                entity.Layer = layer;
                ModelSpace.AppendEntity(entity);
            }
        }

        // The point of group codes 10+index, 20+index and 30+index, a missing coordinate taken from
        // otherwise.
        private static Point3d DxfPoint(Dictionary<string, double> numbers, string variable, int index, Point3d otherwise)
        {
            return new Point3d(
                numbers.GetValueOrDefault(variable + (10 + index), otherwise.X),
                numbers.GetValueOrDefault(variable + (20 + index), otherwise.Y),
                numbers.GetValueOrDefault(variable + (30 + index), otherwise.Z));
        }
    }

    /// <summary>
    /// Starts the transactions of one drawing.
    /// </summary>
    public class TransactionManager
    {
        private readonly Database database;

        internal TransactionManager(Database database)
        {
            this.database = database;
        }

        public Transaction StartTransaction()
        {
            return new Transaction(database);
        }
    }

    /// <summary>
    /// Opens drawing objects; what it appended to model space stays only when it is committed.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly List<Entity> entities;
        private readonly HashSet<string> lockedLayers;
        private readonly int countAtStart;
        private bool committed;

        internal Transaction(Database database)
        {
            entities = database.ModelSpace.Entities;
            lockedLayers = database.LockedLayers;
            countAtStart = entities.Count;
        }

        /// <summary>
        /// Opens an object; an entity on a locked layer can't be opened for write.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            Entity entity = id.Target as Entity;
            if (mode == OpenMode.ForWrite && entity != null && lockedLayers.Contains(entity.Layer))
            {
                throw new InvalidOperationException("eOnLockedLayer");
            }
            return id.Target;
        }

        /// <summary>
        /// Hands a new object that was appended to the drawing to the transaction.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
        }

        public void Commit()
        {
            committed = true;
        }

        /// <summary>
        /// Ends the transaction; without Commit, the entities appended since its start are gone.
        /// </summary>
        public void Dispose()
        {
            if (!committed)
            {
                entities.RemoveRange(countAtStart, entities.Count - countAtStart);
            }
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>
    /// An open drawing with its command line.
    /// </summary>
    public class Document
    {
        internal Document(Database database)
        {
            Database = database;
            Editor = new Editor(database);
        }

        public Database Database { get; private set; }

        public Editor Editor { get; private set; }
    }

    /// <summary>
    /// The open drawings.
    /// </summary>
    public class DocumentCollection
    {
        /// <summary>
        /// The drawing that commands work on.
        /// </summary>
        public Document MdiActiveDocument { get; set; }

        /// <summary>
        /// Reads a DXF drawing and makes it the active document.
        /// </summary>
        public Document Open(string fileName)
        {
            Database database = new Database();
            database.DxfIn(fileName, null);
            MdiActiveDocument = new Document(database);
            return MdiActiveDocument;
        }

        /// <summary>
        /// Makes a new empty drawing the active document.
        /// </summary>
        public Document Add(string templateName)
        {
            MdiActiveDocument = new Document(new Database());
            return MdiActiveDocument;
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    /// <summary>
    /// The host program.
    /// </summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// How a prompt was answered.
    /// </summary>
    public enum PromptStatus
    {
        OK,
        Cancel,
        Error
    }

    /// <summary>
    /// The answer to a string prompt.
    /// </summary>
    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; private set; }

        public string StringResult { get; private set; }
    }

    /// <summary>
    /// The answer to an integer prompt.
    /// </summary>
    public class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus status, int value) : base(status, value.ToString(CultureInfo.InvariantCulture))
        {
            Value = value;
        }

        public int Value { get; private set; }
    }

    /// <summary>
    /// The answer to a selection prompt.
    /// </summary>
    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; private set; }

        public SelectionSet Value { get; private set; }
    }

    /// <summary>
    /// A prompt's message.
    /// </summary>
    public class PromptOptions
    {
        public PromptOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
    }

    /// <summary>
    /// A prompt for a string; without AllowSpaces a space ends the answer.
    /// </summary>
    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message)
        {
        }

        public bool AllowSpaces { get; set; }
    }

    /// <summary>
    /// A prompt for an integer, which may refuse zero or negative answers.
    /// </summary>
    public class PromptIntegerOptions : PromptOptions
    {
        public PromptIntegerOptions(string message) : base(message)
        {
        }

        public bool AllowZero { get; set; } = true;

        public bool AllowNegative { get; set; } = true;
    }

    /// <summary>
    /// One selected entity.
    /// </summary>
    public class SelectedObject
    {
        internal SelectedObject(ObjectId objectId)
        {
            ObjectId = objectId;
        }

        public ObjectId ObjectId { get; private set; }
    }

    /// <summary>
    /// The selected entities, in the order they were picked.
    /// </summary>
    public class SelectionSet
    {
        private readonly List<SelectedObject> objects;

        internal SelectionSet(List<SelectedObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator<SelectedObject> GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    /// <summary>
    /// The command line of a drawing, on the console: each prompt is written to standard output and
    /// answered by one line of standard input.
    /// </summary>
    public class Editor
    {
        private readonly Database database;

        internal Editor(Database database)
        {
            this.database = database;
        }

        /// <summary>
        /// The current UCS, as the matrix that maps UCS coordinates to world coordinates.
        /// </summary>
        public Matrix3d CurrentUserCoordinateSystem
        {
            get { return database.Ucs; }
            set { database.Ucs = value; }
        }

        public void WriteMessage(string message)
        {
            Console.Write(message);
        }

        /// <summary>
        /// Asks for entities: "all", or their numbers in model space (1, 2, 3... in drawing order)
        /// separated by spaces. Nothing selected gives Error, the end of input Cancel.
        /// </summary>
        public PromptSelectionResult GetSelection()
        {
            string answer = Ask("\nSelect objects: ");
            if (answer == null)
            {
                return new PromptSelectionResult(PromptStatus.Cancel, null);
            }
            List<Entity> entities = database.ModelSpace.Entities;
            List<SelectedObject> selected = new List<SelectedObject>();
            foreach (string word in answer.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                int number;
                if (word.Equals("all", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (Entity entity in entities)
                    {
                        selected.Add(new SelectedObject(new ObjectId(entity)));
                    }
                }
                else if (int.TryParse(word, NumberStyles.None, CultureInfo.InvariantCulture, out number) && number >= 1 && number <= entities.Count)
                {
                    selected.Add(new SelectedObject(new ObjectId(entities[number - 1])));
                }
            }
            if (selected.Count == 0)
            {
                return new PromptSelectionResult(PromptStatus.Error, null);
            }
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(selected));
        }

        /// <summary>
        /// Asks for a string; Enter gives "", the end of input Cancel.
        /// </summary>
        public PromptResult GetString(PromptStringOptions options)
        {
            string answer = Ask(options.Message);
            if (answer == null)
            {
                return new PromptResult(PromptStatus.Cancel, "");
            }
            if (!options.AllowSpaces)
            {
                answer = answer.Split(' ')[0];
            }
            return new PromptResult(PromptStatus.OK, answer);
        }

        /// <summary>
        /// Asks for an integer until the answer is one that the options allow; the end of input
        /// gives Cancel.
        /// </summary>
        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            while (true)
            {
                string answer = Ask(options.Message);
                int value;
                if (answer == null)
                {
                    return new PromptIntegerResult(PromptStatus.Cancel, 0);
                }
                if (!int.TryParse(answer.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value))
                {
                    Console.Write("\nRequires an integer value.");
                }
                else if (value == 0 && !options.AllowZero)
                {
                    Console.Write("\nValue must not be zero.");
                }
                else if (value < 0 && !options.AllowNegative)
                {
                    Console.Write("\nValue must be positive.");
                }
                else
                {
                    return new PromptIntegerResult(PromptStatus.OK, value);
                }
            }
        }

        private static string Ask(string message)
        {
            Console.Write(message);
            return Console.ReadLine();
        }
    }
}

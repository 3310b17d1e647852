// Stand-in for the Tekla Structures Open API. Tekla Structures is a BIM/CAD host program that can't run
// here, so this file holds only the members that the plug-in calls. Tekla Structures counts as running
// with a model open when the environment variable TEKLA_MODEL names a file: Insert queues a part, and
// CommitChanges appends each queued part to that file as one line of tab-separated fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Geometry3d
{
    /// <summary>
    /// A point of the model.
    /// </summary>
    public class Point
    {
        /// <summary>
        /// Makes the point (0, 0, 0).
        /// </summary>
        public Point()
        {
        }

        /// <summary>
        /// Makes the point (x, y, z).
        /// </summary>
        public Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }
}

namespace Tekla.Structures.Model
{
    /// <summary>
    /// The model open in Tekla Structures: the file that TEKLA_MODEL names.
    /// </summary>
    public class Model
    {
        internal static readonly List<string> Queued = new List<string>();

        /// <summary>
        /// True when Tekla Structures runs with a model open, that is when TEKLA_MODEL is set.
        /// </summary>
        public bool GetConnectionStatus()
        {
            return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TEKLA_MODEL"));
        }

        /// <summary>
        /// Appends the parts inserted since the last commit to the model file, in insertion order.
        /// </summary>
        public bool CommitChanges()
        {
            if (!GetConnectionStatus())
            {
                return false;
            }
            File.AppendAllLines(Environment.GetEnvironmentVariable("TEKLA_MODEL"), Queued);
            Queued.Clear();
            return true;
        }
    }

    /// <summary>
    /// A part's profile.
    /// </summary>
    public class Profile
    {
        public string ProfileString { get; set; } = "";
    }

    /// <summary>
    /// A part's material.
    /// </summary>
    public class Material
    {
        public string MaterialString { get; set; } = "";
    }

    /// <summary>
    /// The numbering of a part's assembly.
    /// </summary>
    public class AssemblyNumber
    {
        public string Prefix { get; set; } = "";
    }

    /// <summary>
    /// What every part has: profile, material, class, assembly prefix, name and finish.
    /// </summary>
    public abstract class Part
    {
        internal readonly List<Point> Contour = new List<Point>();

        public Profile Profile { get; } = new Profile();

        public Material Material { get; } = new Material();

        public string Class { get; set; } = "";

        public AssemblyNumber AssemblyNumber { get; } = new AssemblyNumber();

        public string Name { get; set; } = "";

        public string Finish { get; set; } = "";

        /// <summary>
        /// Queues the part, as it is now, for the next CommitChanges.
        /// </summary>
        public bool Insert()
        {
            List<string> fields = new List<string> { GetType().Name, Profile.ProfileString, Material.MaterialString, Class, AssemblyNumber.Prefix, Name, Finish };
            foreach (Point point in Points())
            {
                ContourPoint contourPoint = point as ContourPoint;
                bool arc = contourPoint != null && contourPoint.Chamfer != null && contourPoint.Chamfer.Type == Chamfer.ChamferTypeEnum.CHAMFER_ARC_POINT;
                fields.Add((arc ? "arc(" : "(") + Number(point.X) + "," + Number(point.Y) + "," + Number(point.Z) + ")");
            }
            Model.Queued.Add(string.Join("\t", fields));
            return true;
        }

        internal virtual List<Point> Points()
        {
            return Contour;
        }

        // At most three decimals, and no negative zero.
        private static string Number(double value)
        {
            return (Math.Round(value, 3) + 0.0).ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A straight beam from StartPoint to EndPoint.
    /// </summary>
    public class Beam : Part
    {
        public Point StartPoint { get; set; } = new Point();

        public Point EndPoint { get; set; } = new Point();

        internal override List<Point> Points()
        {
            return new List<Point> { StartPoint, EndPoint };
        }
    }

    /// <summary>
    /// A plate whose outline runs through its contour points.
    /// </summary>
    public class ContourPlate : Part
    {
        public void AddContourPoint(ContourPoint contourPoint)
        {
            Contour.Add(contourPoint);
        }
    }

    /// <summary>
    /// A beam along its contour points, curved through each arc point.
    /// </summary>
    public class PolyBeam : Part
    {
        public void AddContourPoint(ContourPoint contourPoint)
        {
            Contour.Add(contourPoint);
        }
    }

    /// <summary>
    /// A point of a contour, with the chamfer that shapes the contour there.
    /// </summary>
    public class ContourPoint : Point
    {
        public ContourPoint()
        {
        }

        public ContourPoint(Point point, Chamfer chamfer) : base(point.X, point.Y, point.Z)
        {
            Chamfer = chamfer;
        }

        public Chamfer Chamfer { get; set; }
    }

    /// <summary>
    /// The shape of a contour at one point.
    /// </summary>
    public class Chamfer
    {
        /// <summary>
        /// The kinds of chamfer: an arc point makes the contour a circular arc through it.
        /// </summary>
        public enum ChamferTypeEnum
        {
            CHAMFER_ARC_POINT
        }

        /// <summary>
        /// Makes a chamfer of the given type with distances x and y, which an arc point doesn't use.
        /// </summary>
        public Chamfer(double x, double y, ChamferTypeEnum type)
        {
            Type = type;
        }

        public ChamferTypeEnum Type { get; set; }
    }
}

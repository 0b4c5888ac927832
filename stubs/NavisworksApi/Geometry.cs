// Stand-in for the Navisworks .NET API (Autodesk.Navisworks.Api): geometry value types.
using System;
using System.Collections.Generic;

namespace Autodesk.Navisworks.Api
{
    public class Point3D
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Point3D(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Point3D operator +(Point3D a, Vector3D b) => new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3D operator -(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public override string ToString() => $"({X:0.###}, {Y:0.###}, {Z:0.###})";
    }

    public class Vector3D
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public Vector3D(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public static Vector3D operator *(Vector3D v, double s) => new Vector3D(v.X * s, v.Y * s, v.Z * s);
        internal Vector3D Cross(Vector3D v) => new Vector3D(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        internal double Dot(Vector3D v) => X * v.X + Y * v.Y + Z * v.Z;
        internal Vector3D Unit() { double l = Length; return l == 0 ? this : this * (1 / l); }
    }

    public class Point2D
    {
        public double X { get; }
        public double Y { get; }
        public Point2D(double x, double y) { X = x; Y = y; }
    }

    /// <summary>
    /// A rotation quaternion (A, B, C) vector part, D scalar.
    /// </summary>
    public class Rotation3D
    {
        public double A { get; }
        public double B { get; }
        public double C { get; }
        public double D { get; }
        public Rotation3D(double a, double b, double c, double d) { A = a; B = b; C = c; D = d; }

        internal Vector3D Rotate(Vector3D v)
        {
            Vector3D u = new Vector3D(A, B, C);
            Vector3D t = u.Cross(v) * 2;
            Vector3D c = u.Cross(t);
            return new Vector3D(v.X + D * t.X + c.X, v.Y + D * t.Y + c.Y, v.Z + D * t.Z + c.Z);
        }

        internal Rotation3D Inverse() => new Rotation3D(-A, -B, -C, D);

        /// <summary>
        /// The rotation whose columns are the given unit axes.
        /// </summary>
        internal static Rotation3D FromAxes(Vector3D x, Vector3D y, Vector3D z)
        {
            double trace = x.X + y.Y + z.Z;
            if (trace > 0)
            {
                double s = 2 * Math.Sqrt(trace + 1);
                return new Rotation3D((y.Z - z.Y) / s, (z.X - x.Z) / s, (x.Y - y.X) / s, s / 4);
            }
            if (x.X > y.Y && x.X > z.Z)
            {
                double s = 2 * Math.Sqrt(1 + x.X - y.Y - z.Z);
                return new Rotation3D(s / 4, (y.X + x.Y) / s, (z.X + x.Z) / s, (y.Z - z.Y) / s);
            }
            if (y.Y > z.Z)
            {
                double s = 2 * Math.Sqrt(1 + y.Y - x.X - z.Z);
                return new Rotation3D((y.X + x.Y) / s, s / 4, (z.Y + y.Z) / s, (z.X - x.Z) / s);
            }
            double s2 = 2 * Math.Sqrt(1 + z.Z - x.X - y.Y);
            return new Rotation3D((z.X + x.Z) / s2, (z.Y + y.Z) / s2, s2 / 4, (x.Y - y.X) / s2);
        }
    }

    public class BoundingBox3D
    {
        public Point3D Min { get; }
        public Point3D Max { get; }
        public BoundingBox3D(Point3D min, Point3D max) { Min = min; Max = max; }
        public Point3D Center => new Point3D((Min.X + Max.X) / 2, (Min.Y + Max.Y) / 2, (Min.Z + Max.Z) / 2);
        public bool IsEmpty => Min.X > Max.X;
        internal static BoundingBox3D Empty => new BoundingBox3D(new Point3D(1, 1, 1), new Point3D(-1, -1, -1));
        internal BoundingBox3D Extend(Point3D p)
        {
            if (IsEmpty) return new BoundingBox3D(p, p);
            return new BoundingBox3D(new Point3D(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z)),
                new Point3D(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z)));
        }
        internal BoundingBox3D Extend(BoundingBox3D b) => b.IsEmpty ? this : Extend(b.Min).Extend(b.Max);
        public override string ToString() => $"{Min}-{Max}";
    }

    public class Point3DList : List<Point3D> { }

    public class Transform3D
    {
        /// <summary>
        /// This stub keeps only a translation, unlike Navisworks, whose transform is a full matrix
        /// with rotation and scale.
        /// </summary>
        public Vector3D Translation { get; set; } = new Vector3D(0, 0, 0);
    }

    public class Color
    {
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public Color(double r, double g, double b) { R = r; G = g; B = b; }
        public static Color FromByteRGB(byte r, byte g, byte b) => new Color(r / 255.0, g / 255.0, b / 255.0);
        public static Color Red => new Color(1, 0, 0);
        public static Color Green => new Color(0, 1, 0);
        internal System.Drawing.Color ToDrawing(double alpha = 1) =>
            System.Drawing.Color.FromArgb((int)(Math.Max(0, Math.Min(1, alpha)) * 255), (int)(R * 255), (int)(G * 255), (int)(B * 255));
        public override string ToString() => $"({R:0.##},{G:0.##},{B:0.##})";
    }

    public class ProjectionResult
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        internal ProjectionResult(double x, double y, double z) { X = x; Y = y; Z = z; }
    }

    public enum Cursor { Default, Cross }
    [Flags] public enum KeyModifiers { None = 0, Shift = 1, Control = 2, Alt = 4 }
    public enum Tool { None, Select, SelectPoint, SelectBox, NavigationPan, NavigationOrbit, MeasurePointToPoint, MeasurePointLine, CustomToolPlugin }
    /// <summary>
    /// Navisworks has further units such as kilometers, yards and miles; this stub knows only these
    /// five.
    /// </summary>
    public enum Units { Meters, Centimeters, Millimeters, Feet, Inches }
    public enum ViewpointProjection { Perspective, Orthographic }
    [Flags] public enum ViewRedrawRequests { Overlay = 1, Render = 2, All = 3 }

    public static class UnitConversion
    {
        static double Meters(Units u)
        {
            switch (u)
            {
                case Units.Centimeters: return 0.01;
                case Units.Millimeters: return 0.001;
                case Units.Feet: return 0.3048;
                case Units.Inches: return 0.0254;
                default: return 1;
            }
        }
        /// <summary>
        /// The factor that turns a length in from-units into to-units.
        /// </summary>
        public static double ScaleFactor(Units from, Units to) => Meters(from) / Meters(to);
    }

    public class FileSaveEventArgs : EventArgs
    {
        public string FileName { get; }
        public FileSaveEventArgs(string fileName) { FileName = fileName; }
    }
}

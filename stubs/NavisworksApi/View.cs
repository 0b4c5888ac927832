// Stand-in for the Navisworks .NET API (Autodesk.Navisworks.Api and .Controls): the viewpoint,
// the render view and the overlay graphics. Cameras look along -Z with +Y up; the rotation turns
// camera axes into world axes. Screen and window coordinates run from the top-left corner.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Navisworks.Api.Plugins;

namespace Autodesk.Navisworks.Api
{
    public class Viewpoint
    {
        public Point3D Position { get; set; } = new Point3D(0, 0, 10);
        public Rotation3D Rotation { get; set; } = new Rotation3D(0, 0, 0, 1);
        public ViewpointProjection Projection { get; set; } = ViewpointProjection.Perspective;
        /// <summary>
        /// Vertical angle in radians (perspective) or view height (orthographic).
        /// </summary>
        public double HeightField { get; set; } = Math.PI / 4;
        public double NearPlaneDistance { get; set; } = 0.1;
        public double FarPlaneDistance { get; set; } = 1000;
        public double FocalDistance { get; set; } = 10;
        public bool HasFocalDistance { get; set; } = true;
        public double AspectRatio { get; set; } = 1.0;

        public Viewpoint CreateCopy() => (Viewpoint)MemberwiseClone();

        public Vector3D ViewDirection => Rotation.Rotate(new Vector3D(0, 0, -1));
        public Vector3D UpDirection => Rotation.Rotate(new Vector3D(0, 1, 0));

        private void SetFrame(Vector3D dir, Vector3D up)
        {
            Vector3D z = (dir * -1).Unit();
            Vector3D x = up.Cross(z);
            if (x.Length < 1e-9) x = Math.Abs(z.Z) < 0.9 ? new Vector3D(0, 0, 1).Cross(z) : new Vector3D(1, 0, 0).Cross(z);
            x = x.Unit();
            Rotation = Rotation3D.FromAxes(x, z.Cross(x), z);
        }

        public void AlignDirection(Vector3D direction) => SetFrame(direction, UpDirection);
        public void AlignUp(Vector3D up) => SetFrame(ViewDirection, up);

        /// <summary>
        /// Looks from eye at target with the given up.
        /// </summary>
        public void LookAt(Point3D eye, Point3D target, Vector3D up)
        {
            Position = eye;
            FocalDistance = (target - eye).Length;
            SetFrame(target - eye, up);
        }

        /// <summary>
        /// Keeps the direction and frames the box's bounding sphere.
        /// </summary>
        public void ZoomBox(BoundingBox3D box)
        {
            if (box == null || box.IsEmpty) return;
            double radius = Math.Max((box.Max - box.Min).Length / 2, 1e-3);
            double dist = Projection == ViewpointProjection.Perspective ? radius / Math.Sin(HeightField / 2) : 2 * radius;
            if (Projection == ViewpointProjection.Orthographic) HeightField = 2 * radius;
            Position = box.Center + ViewDirection * -dist;
            FocalDistance = dist;
            NearPlaneDistance = Math.Max(dist - radius * 1.5, dist * 1e-3);
            FarPlaneDistance = dist + radius * 1.5;
        }

        /// <summary>
        /// Camera coordinates of a world point.
        /// </summary>
        public Vector3D ToCamera(Point3D p) => Rotation.Inverse().Rotate(p - Position);

        /// <summary>
        /// Pixel position (from the top-left corner) and depth of a world point in a view of the
        /// given size; false when a perspective view has it behind the eye, where the position is
        /// its projection through the eye.
        /// </summary>
        public bool Project(Point3D p, int width, int height, out double sx, out double sy, out double depth)
        {
            Vector3D c = ToCamera(p);
            depth = -c.Z;
            double aspect = height == 0 ? 1 : width / (double)height;
            double nx, ny;
            if (Projection == ViewpointProjection.Perspective)
            {
                double f = 1 / Math.Tan(HeightField / 2);
                nx = f / aspect * c.X / depth;
                ny = f * c.Y / depth;
            }
            else
            {
                double half = HeightField / 2;
                nx = c.X / (half * aspect);
                ny = c.Y / half;
            }
            sx = (nx + 1) / 2 * width;
            sy = (1 - ny) / 2 * height;
            return Projection != ViewpointProjection.Perspective || depth > 1e-9;
        }
    }

    public class View
    {
        internal readonly Control mControl;
        public View(Control control) { mControl = control; }
        public int Width => mControl.ClientSize.Width;
        public int Height => mControl.ClientSize.Height;
        public bool IsInteractive => false;
        public Document Document => Application.MainDocument;

        /// <summary>
        /// The stand-in has no section planes, so sectionClip clips nothing; frustumClip drops a
        /// point behind the eye or outside the window.
        /// </summary>
        public ProjectionResult ProjectPoint(Point3D point, bool sectionClip, bool frustumClip)
        {
            bool inFront = Document.CurrentViewpoint.Value.Project(point, Width, Height, out double x, out double y, out double depth);
            if (frustumClip && (!inFront || x < 0 || y < 0 || x > Width || y > Height)) return null;
            return new ProjectionResult(x, y, depth);
        }

        /// <summary>
        /// This stub ignores the requests value and always repaints the whole control, through
        /// BeginInvoke once a window handle exists; in Navisworks the flags choose which parts of
        /// the view are redrawn.
        /// </summary>
        public void RequestDelayedRedraw(ViewRedrawRequests requests)
        {
            if (mControl.IsHandleCreated) mControl.BeginInvoke((Action)mControl.Invalidate);
            else mControl.Invalidate();
        }
    }

    /// <summary>
    /// Overlay drawing: model context takes world points, window context pixel points. Every
    /// primitive is recorded by kind so the host can report what was drawn.
    /// </summary>
    public class Graphics
    {
        private readonly System.Drawing.Graphics mGdi;
        private readonly View mView;
        private System.Drawing.Color mColor = System.Drawing.Color.White;
        private float mWidth = 1;
        public readonly Dictionary<string, int> Drawn = new Dictionary<string, int>();

        public Graphics(View view, System.Drawing.Graphics gdi) { mView = view; mGdi = gdi; }

        void Count(string kind) => Drawn[kind] = Drawn.TryGetValue(kind, out int n) ? n + 1 : 1;

        System.Drawing.PointF? Screen(Point3D p)
        {
            // no world primitive is drawn through a point behind the eye
            if (!mView.Document.CurrentViewpoint.Value.Project(p, mView.Width, mView.Height, out double x, out double y, out double depth))
                return null;
            return new System.Drawing.PointF((float)x, (float)y);
        }

        static System.Drawing.PointF Screen(Point2D p) => new System.Drawing.PointF((float)p.X, (float)p.Y);

        System.Drawing.Pen Pen => new System.Drawing.Pen(mColor, mWidth);

        /// <summary>
        /// These four calls do nothing in this stub, so the argument type alone decides the space:
        /// a Point3D is always projected from the world and a Point2D always taken as pixels; in
        /// Navisworks the Begin and End calls set the space in which the primitives between them
        /// are drawn.
        /// </summary>
        public void BeginModelContext() { }
        public void EndModelContext() { }
        public void BeginWindowContext() { }
        public void EndWindowContext() { }
        public void Color(Color color, double alpha) { mColor = color.ToDrawing(alpha); }
        public void LineWidth(int width) { mWidth = width; }

        void DrawLine(System.Drawing.PointF? a, System.Drawing.PointF? b)
        {
            if (a.HasValue && b.HasValue && mGdi != null) mGdi.DrawLine(Pen, a.Value, b.Value);
        }

        public void Line(Point3D a, Point3D b) { Count("line3d"); DrawLine(Screen(a), Screen(b)); }
        public void Line(Point2D a, Point2D b) { Count("line2d"); DrawLine(Screen(a), Screen(b)); }

        public void Point(Point3D p)
        {
            Count("point");
            System.Drawing.PointF? s = Screen(p);
            if (s.HasValue && mGdi != null)
                mGdi.FillRectangle(new System.Drawing.SolidBrush(mColor), s.Value.X - mWidth / 2, s.Value.Y - mWidth / 2, mWidth, mWidth);
        }

        public void Polyline3D(Point3DList points)
        {
            Count("polyline");
            for (int i = 0; i + 1 < points.Count; i++) DrawLine(Screen(points[i]), Screen(points[i + 1]));
        }

        public void Circle(Point2D center, double radius, bool filled)
        {
            Count("circle");
            if (mGdi == null) return;
            float r = (float)radius;
            if (filled) mGdi.FillEllipse(new System.Drawing.SolidBrush(mColor), (float)center.X - r, (float)center.Y - r, 2 * r, 2 * r);
            else mGdi.DrawEllipse(Pen, (float)center.X - r, (float)center.Y - r, 2 * r, 2 * r);
        }

        public void Rectangle(Point2D min, Point2D max, bool filled)
        {
            Count("rectangle");
            if (mGdi == null) return;
            float x = (float)Math.Min(min.X, max.X), y = (float)Math.Min(min.Y, max.Y);
            float w = (float)Math.Abs(max.X - min.X), h = (float)Math.Abs(max.Y - min.Y);
            if (filled) mGdi.FillRectangle(new System.Drawing.SolidBrush(mColor), x, y, w, h);
            else mGdi.DrawRectangle(Pen, x, y, w, h);
        }

        public void Cuboid(Point3D origin, Vector3D xVector, Vector3D yVector, Vector3D zVector, bool filled)
        {
            Count("cuboid");
            Point3D[] c = new Point3D[8];
            for (int i = 0; i < 8; i++)
                c[i] = origin + xVector * (i & 1) + yVector * ((i >> 1) & 1) + zVector * ((i >> 2) & 1);
            int[] edges = { 0, 1, 0, 2, 0, 4, 1, 3, 1, 5, 2, 3, 2, 6, 3, 7, 4, 5, 4, 6, 5, 7, 6, 7 };
            for (int i = 0; i < edges.Length; i += 2) DrawLine(Screen(c[edges[i]]), Screen(c[edges[i + 1]]));
        }
    }
}

namespace Autodesk.Navisworks.Api.Controls
{
    /// <summary>
    /// The render view: paints the visible model triangles, the points the point source gives,
    /// then the overlays of the render plug-ins and of the current tool plug-in; hands mouse and
    /// key events to the tool plug-in.
    /// </summary>
    public class ViewControl : UserControl
    {
        /// <summary>
        /// Points to paint in the view, with their colours; set by the host program.
        /// </summary>
        public static Func<View, IList<KeyValuePair<Point3D, System.Drawing.Color>>> PointSource;

        public View View { get; }
        public int LastTriangles { get; private set; }
        public int LastPoints { get; private set; }
        public Dictionary<string, int> LastOverlay { get; private set; } = new Dictionary<string, int>();

        public ViewControl()
        {
            Name = "NavisWorksRenderWindow";
            DoubleBuffered = true;
            BackColor = System.Drawing.Color.FromArgb(40, 44, 52);
            View = new View(this);
            Application.MainDocument.ActiveView = View;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (Height > 0) Application.MainDocument.CurrentViewpoint.Value.AspectRatio = Width / (double)Height;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Render(e.Graphics);
        }

        /// <summary>
        /// Paints the view into g.
        /// </summary>
        public void Render(System.Drawing.Graphics gdi)
        {
            gdi.Clear(BackColor);
            Document doc = Application.MainDocument;
            Viewpoint vp = doc.CurrentViewpoint.Value;
            HashSet<ModelItem> selected = new HashSet<ModelItem>(doc.CurrentSelection.SelectedItems);
            var faces = new List<Tuple<double, System.Drawing.PointF[], System.Drawing.Color>>();
            foreach (ModelItem item in doc.AllItems.Where(i => i.Triangles.Count > 0 && !i.IsHiddenInView))
            {
                Color c = item.OverrideColor ?? new Color(0.7, 0.7, 0.72);
                System.Drawing.Color color = selected.Overlaps(item.AncestorsAndSelf) ? System.Drawing.Color.DodgerBlue : c.ToDrawing(1 - item.OverrideTransparency);
                foreach (double[] t in item.Triangles)
                {
                    System.Drawing.PointF[] pts = new System.Drawing.PointF[3];
                    double depth = 0;
                    bool ok = true;
                    for (int k = 0; k < 3 && ok; k++)
                    {
                        ok = vp.Project(new Point3D(t[3 * k], t[3 * k + 1], t[3 * k + 2]), Width, Height, out double x, out double y, out double d);
                        pts[k] = new System.Drawing.PointF((float)x, (float)y);
                        depth += d;
                    }
                    if (ok) faces.Add(Tuple.Create(depth, pts, color));
                }
            }
            foreach (var f in faces.OrderByDescending(f => f.Item1))
            {
                gdi.FillPolygon(new System.Drawing.SolidBrush(f.Item3), f.Item2);
                gdi.DrawPolygon(System.Drawing.Pens.Black, f.Item2);
            }
            LastTriangles = faces.Count;

            var points = PointSource?.Invoke(View);
            LastPoints = points?.Count ?? 0;
            if (points != null)
                foreach (var p in points)
                    if (vp.Project(p.Key, Width, Height, out double x, out double y, out double d))
                        gdi.FillRectangle(new System.Drawing.SolidBrush(p.Value), (float)x - 1, (float)y - 1, 2, 2);

            Graphics g = new Graphics(View, gdi);
            foreach (RenderPlugin plugin in Application.Plugins.LoadedRenderPlugins())
                plugin.OverlayRender(View, g);
            doc.Tool.CustomTool?.OverlayRender(View, g);
            LastOverlay = g.Drawn;
        }

        static KeyModifiers Modifiers()
        {
            KeyModifiers m = KeyModifiers.None;
            if ((ModifierKeys & Keys.Shift) != 0) m |= KeyModifiers.Shift;
            if ((ModifierKeys & Keys.Control) != 0) m |= KeyModifiers.Control;
            if ((ModifierKeys & Keys.Alt) != 0) m |= KeyModifiers.Alt;
            return m;
        }

        static ToolPlugin Tool => Application.MainDocument.Tool.Value == Api.Tool.CustomToolPlugin ? Application.MainDocument.Tool.CustomTool : null;

        public bool SendMouseDown(int x, int y, ushort button = 1) => Tool?.MouseDown(View, Modifiers(), button, x, y, Environment.TickCount / 1000.0) ?? false;
        public bool SendMouseMove(int x, int y) => Tool?.MouseMove(View, Modifiers(), x, y, Environment.TickCount / 1000.0) ?? false;
        public bool SendKeyDown(ushort key) => Tool?.KeyDown(View, Modifiers(), key, Environment.TickCount / 1000.0) ?? false;

        protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); Focus(); SendMouseDown(e.X, e.Y, (ushort)(e.Button == MouseButtons.Right ? 2 : 1)); }
        protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); SendMouseMove(e.X, e.Y); }
        protected override void OnKeyDown(KeyEventArgs e) { base.OnKeyDown(e); SendKeyDown((ushort)e.KeyCode); }
    }
}

using SelviZa.LinearAlgebra;

namespace Zaldevel
{
    /// <summary>
    /// Geometry of the slice and section previews.
    /// </summary>
    public class ClippingCommand
    {
        /// <summary>
        /// The camera's X, Y and Z axes in world space: the rows of the world to camera rotation.
        /// </summary>
        public static void GetCameraAxes(Matrix4x4 world2Camera, out Vector3D x, out Vector3D y, out Vector3D z)
        {
            x = new Vector3D(world2Camera[0, 0], world2Camera[0, 1], world2Camera[0, 2]);
            y = new Vector3D(world2Camera[1, 0], world2Camera[1, 1], world2Camera[1, 2]);
            z = new Vector3D(world2Camera[2, 0], world2Camera[2, 1], world2Camera[2, 2]);
        }

        /// <summary>
        /// The four corners of a square of side viewSize centred at start, in the plane
        /// perpendicular to the given camera axis, going round.
        /// </summary>
        public static void GetCornerPoint(EAxis axis, Matrix4x4 world2Camera, Point3D start, double viewSize, out Point3D[] points)
        {
            GetCameraAxes(world2Camera, out Vector3D x, out Vector3D y, out Vector3D z);
            Vector3D u = axis == EAxis.XAxis ? y : x;
            Vector3D v = axis == EAxis.ZAxis ? y : z;
            double h = viewSize / 2;
            points = new[] { start - h * u - h * v, start + h * u - h * v, start + h * u + h * v, start - h * u + h * v };
        }
    }

    /// <summary>
    /// Moves the host viewpoint to the panorama viewer's camera.
    /// </summary>
    public class TruSpaceSink
    {
        /// <summary>
        /// height is the panorama's vertical field of view in radians; 0 keeps the current one.
        /// </summary>
        public void OnCameraChange(Point3D position, Point3D target, Point3D up, double height)
        {
            CloudworxHandle handle = StaticUtility.GlobalCWorxHnd;
            if (handle == null) return;
            Autodesk.Navisworks.Api.Viewpoint v = handle.GetCurrentViewPoint(false);
            v.Projection = Autodesk.Navisworks.Api.ViewpointProjection.Perspective;
            v.Position = new Autodesk.Navisworks.Api.Point3D(position.X, position.Y, position.Z);
            v.AlignDirection(new Autodesk.Navisworks.Api.Vector3D(target.X - position.X, target.Y - position.Y, target.Z - position.Z));
            v.AlignUp(new Autodesk.Navisworks.Api.Vector3D(up.X, up.Y, up.Z));
            v.FocalDistance = position.DistanceTo(target);
            if (height > 0) v.HeightField = height;
            handle.SetView(v);
        }
    }
}

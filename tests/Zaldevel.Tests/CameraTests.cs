/*
 * Checks a viewport camera's projection, framing and rotation, a field-of-view frustum built from
 * an angle-and-distance range and a pose, and a point-to-triangle distance, each against values
 * worked out by hand. The camera tests share RotatedCamera, an 800 by 600 view looking from (10,
 * -20, 15) at (1, 2, 3) with Z up, so no camera axis lines up with a world axis. Near compares
 * points by how far apart they are.
 */
using System;
using System.Linq;
using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;
using Xunit;

namespace Zaldevel.Tests
{
    public class CameraTests
    {
        /// <summary>
        /// The tolerance bounds the distance between the points, so it limits the whole error
        /// vector rather than each coordinate separately.
        /// </summary>
        static void Near(Point3D expected, Point3D actual, double tol = 1e-6)
        {
            Assert.True(expected.DistanceTo(actual) < tol, $"expected {expected}, got {actual}");
        }

        static CwViewportCamera RotatedCamera(bool ortho)
        {
            CwViewportCamera camera = new CwViewportCamera();
            camera.SetWidthAndHeight(800, 600);
            // The first point is the eye and the second the target, as
            // CameraFrameFollowsTheViewpoint shows; the orthographic case passes 0 as the last
            // argument.
            camera.SetViewpoint(new Point3D(10, -20, 15), new Point3D(1, 2, 3), new Vector3D(0, 0, 1), ortho ? 0 : 50);
            camera.SetObjectRange(new Point3D(-10, -10, -10), new Point3D(10, 10, 10));
            return camera;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WorldPointGoesToScreenAndBackOntoItsPlane(bool ortho)
        {
            CwViewportCamera camera = RotatedCamera(ortho);
            Point3D world = new Point3D(3, 1, 0);
            Point3D screen = camera.WorldToScreen(world);
            Assert.InRange(screen.X, 0, 800);
            Assert.InRange(screen.Y, 0, 600);
            // The screen point of the target is the image centre.
            Near(new Point3D(400, 300, 0), new Point3D(camera.WorldToScreen(camera.Target).X, camera.WorldToScreen(camera.Target).Y, 0));

            // Screen coordinates are rounded to whole pixels before going back, so the point
            // returns only near the original, within 0.2, while its Z must still lie on the z = 0
            // plane to six places.
            Point3D back = camera.ScreenToPlane((int)Math.Round(screen.X), (int)Math.Round(screen.Y), new Point3D(0, 0, 0), Vector3D.ZAxis);
            Assert.Equal(0, back.Z, 6);
            Assert.True(back.DistanceTo(world) < 0.2, back.ToString());
            // A point on the target plane comes back exactly from ScreenToWorld.
            Near(camera.Target, camera.ScreenToWorld(400, 300), 1e-6);
        }

        [Fact]
        public void ViewBoxFramesTheBoxAlongTheViewDirection()
        {
            CwViewportCamera camera = RotatedCamera(false);
            Vector3D dir = camera.ViewDir;
            // The box spans 10 by 20 by 4, so its centre is (105, 110, 2) and half its diagonal is
            // sqrt(516) / 2, about 11.36; with the 0.1 margin as the factor 1.1 that is 12.49, and
            // the expected focal length is half of that over sin 20 degrees, about 18.26, with the
            // field of view expected to become 40 although the camera was built with 50.
            camera.ViewBox(new Point3D(100, 100, 0), new Point3D(110, 120, 4), 0.1);
            Near(new Point3D(105, 110, 2), camera.Target);
            Assert.Equal(40, camera.FieldOfView);
            Assert.True((camera.ViewDir - dir).Length < 1e-9);
            double radius = Math.Sqrt(100 + 400 + 16) / 2 * 1.1;
            Assert.Equal(radius / 2 / Math.Sin(20 * Math.PI / 180), camera.FocalLength, 6);
        }

        [Fact]
        public void CameraFrameFollowsTheViewpoint()
        {
            CwViewportCamera camera = new CwViewportCamera();
            // Eye at (0, -10, 0) looking at the origin with Z up gives view direction +Y, and XDir
            // = ViewDir x Up = (1, 0, 0); the origin, 10 units ahead, has camera coordinates (0,
            // 0, -10) because the camera looks along its own -Z.
            camera.SetViewpoint(new Point3D(0, -10, 0), new Point3D(0, 0, 0), new Vector3D(0, 0, 1), 45);
            Assert.True((camera.ViewDir - new Vector3D(0, 1, 0)).Length < 1e-9);
            Assert.True((camera.UpVector - new Vector3D(0, 0, 1)).Length < 1e-9);
            Assert.True((camera.XDir - new Vector3D(1, 0, 0)).Length < 1e-9);
            Near(new Point3D(0, 0, -10), camera.WorldToCamera(new Point3D(0, 0, 0)));
        }

        [Fact]
        public void FrustumPolylinesFollowRangeAndPose()
        {
            CYBBOX range = new CYBBOX
            {
                minCorner = new PNT3D(0, 0, 0),
                maxCorner = new PNT3D(Math.PI / 2, Math.PI / 4, 10)
            };
            // A quarter turn about the world Z axis, placed at (1, 2, 3).
            Quaternion turn = new Quaternion(new Vector3D(0, 0, 1), Math.PI / 2);
            FovEntity fov = new FovEntity(range, new Point3D(1, 2, 3), turn, false);
            var lines = fov.GetFrustum().DumpPoint();
            // The far outline comes first and is closed, with every point 10 from the scanner; the
            // corner edges follow it.
            Assert.Equal(5, lines.Count);
            Point3D[] far = lines[0];
            Near(far[0], far[far.Length - 1]);
            Assert.All(far, p => Assert.Equal(10, p.DistanceTo(new Point3D(1, 2, 3)), 6));
            // Corner edge at angles (0, 0): from the scanner to x = 10 in scanner frame, y = 10 after the turn.
            Point3D[] edge = lines[1];
            Near(new Point3D(1, 2, 3), edge[0]);
            Near(new Point3D(1, 12, 3), edge[1]);
            // Corner edge at (0, pi/4) rises 10 sin 45 along Z.
            Near(new Point3D(1, 2 + 10 * Math.Cos(Math.PI / 4), 3 + 10 * Math.Sin(Math.PI / 4)), lines[2][1]);
            // A near range adds its own outline.
            range.minCorner.z = 2;
            Assert.Equal(6, new FovEntity(range, new Point3D(1, 2, 3), turn, true).GetFrustum().DumpPoint().Count);
        }

        [Fact]
        public void FreeRotationTurnsTheViewAndAClickInPlaceLeavesIt()
        {
            CwViewportCamera camera = RotatedCamera(false);
            Vector3D view = camera.ViewDir;
            // Dragging 100 pixels right from the image centre (400, 300) must turn the view
            // direction by more than about 8 degrees, the angle whose cosine is 0.99.
            camera.RotateAroundEye(new Vector2D(400, 300), new Vector2D(500, 300), Vector3D.ZAxis, false);
            Assert.True(camera.ViewDir.Dot(view) < 0.99, camera.ViewDir.ToString());
            Point3D origin = camera.Origin;
            Vector3D turned = camera.ViewDir;
            // (0, 42) maps to a unit vector whose dot with itself rounds past 1
            camera.RotateAroundEye(new Vector2D(0, 42), new Vector2D(0, 42), Vector3D.ZAxis, false);
            camera.RotateAroundTarget(new Vector2D(0, 42), new Vector2D(0, 42), Vector3D.ZAxis, false);
            // After the zero-length drags about the eye and about the target, the eye must stay
            // put and the view direction must still match the turned one.
            Near(origin, camera.Origin);
            Assert.True(camera.ViewDir.Dot(turned) > 1 - 1e-9, camera.ViewDir.ToString());
        }

        [Fact]
        public void ClosestDistanceOnTriangleByRegion()
        {
            // The triangle lies in z = 0 with legs of 4 along X and Y; for example (2, -3, 4) is
            // nearest (2, 0, 0) on ab, at sqrt(9 + 16) = 5, and (6, -1, 0) lies past b along bc,
            // so it is nearest b, at sqrt(4 + 1).
            Point3D a = new Point3D(0, 0, 0), b = new Point3D(4, 0, 0), c = new Point3D(0, 4, 0);
            Assert.Equal(3, MathTools.ClosestDistOnTriangle(a, b, c, new Point3D(1, 1, 3)), 9);   // face
            Assert.Equal(5, MathTools.ClosestDistOnTriangle(a, b, c, new Point3D(2, -3, 4)), 9);  // edge ab
            Assert.Equal(Math.Sqrt(2), MathTools.ClosestDistOnTriangle(a, b, c, new Point3D(3, 3, 0)), 9); // edge bc
            Assert.Equal(5, MathTools.ClosestDistOnTriangle(a, b, c, new Point3D(-3, -4, 0)), 9); // vertex a
            Assert.Equal(5, MathTools.ClosestDistOnTriangle(a, b, c, new Point3D(7, -4, 0)), 9);  // vertex b
            Assert.Equal(Math.Sqrt(5), MathTools.ClosestDistOnTriangle(a, b, c, new Point3D(6, -1, 0)), 9); // vertex b, past edge bc
            Assert.Equal(Math.Sqrt(2), MathTools.ClosestDistOnTriangle(a, b, c, new Point3D(-1, 5, 0)), 9); // vertex c
        }
    }
}

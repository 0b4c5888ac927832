/*
 * Models a viewport camera as an eye point (Origin), a rotation quaternion and a focal length,
 * from which Target, ViewDir, the image-plane size and the chained World2Camera, Camera2Ndc and
 * Ndc2Screen matrices are derived on every read. Clip distances come from explicit values when
 * set, otherwise from a bounding sphere given to SetObjectRange, otherwise from multiples of the
 * focal length. Mouse navigation maps pixels to [-1,1] or onto a trackball sphere, then pans,
 * rotates or zooms; because Target is not stored, orbiting methods read it before changing the
 * rotation and then rebuild Origin. MathTools supplies clamping and the closest point on a
 * triangle.
 */
using System;
using SelviZa.LinearAlgebra;

namespace Zaldevel
{
    public class CwViewportCamera
    {
        /// <summary>
        /// FieldOfView and FocalLength go through validating setters, while the clip fields are
        /// written directly so both Assigned flags stay false and clipping starts in automatic
        /// mode.
        /// </summary>
        public CwViewportCamera()
        {
            CameraRotation = new Quaternion();
            Origin = new Point3D(0, 0, 10);
            FocalLength = 10;

            FieldOfView = 45;
            Width = Height = 500;
            HasNearClip = HasFarClip = false;
            _NearClip = _FarClip = 0;

            NearClipAssigned = false;
            FarClipAssigned = false;

            IsOrtho = false;

            ObjectCenter = new Point3D(0);
            ObjectRadius = 100;
        }

        /// <summary>
        /// Orthographic extents are half the image-plane size at the focal distance; perspective
        /// converts FieldOfView from degrees to radians. Both read the current clip getters.
        /// </summary>
        public Matrix4x4 Camera2Ndc
        {
            get
            {
                if (IsOrtho)
                {
                    // orthographic view
                    Vector2D imageSize = ImageSize;
                    double right = 0.5 * imageSize.X;
                    double top = 0.5 * imageSize.Y;
                    return Matrix4x4.glOrtho(-right, right, -top, top, NearClip, FarClip);
                }
                else
                {
                    // perspective view
                    double fovRad = FieldOfView * Math.PI / 180;
                    return Matrix4x4.glPerspective(fovRad, AspectRatio, NearClip, FarClip);
                }
            }
        }

        public double AspectRatio
        {
            // A zero Height yields 1 instead of dividing by zero; 800 by 600 gives 1.333.
            get { return Height == 0 ? 1 : Width / (double)Height; }
        }

        public Quaternion CameraRotation { get; set; }

        public double FarClip
        {
            get
            {
                // d is signed distance of object center to near clip plane
                double d = (ObjectCenter - Origin).Dot(ViewDir) + ObjectRadius;

                // Either flag returns the stored value; the setter raises FarClipAssigned, so any
                // assignment fixes the far plane until the flag is cleared.
                if (HasFarClip)
                    return _FarClip;

                if (FarClipAssigned)
                    return _FarClip;

                // With a bounding sphere the far plane sits just past its far side. Example:
                // center 50 ahead with radius 10 gives d = 60, so 60.6 in perspective and 60.06
                // orthographic; perspective never goes below 0.01.
                if (ObjectRadius > 0)
                {
                    // clip distance is dynamic according to object bounding sphere
                    if (IsOrtho)
                        return d > 0 ? d * 1.001 : d * .999;
                    else
                        return d > 0.01 ? d * 1.01 : 0.01;
                }
                else
                {
                    // fixed clip distance
                    if (IsOrtho)
                        return 300 * FocalLength;
                    else
                        return 1000 * FocalLength;
                }
            }

            set
            {
                _FarClip = value;
                FarClipAssigned = true;
            }
        }

        public double FieldOfView
        {
            get { return _FOV; }

            // Out-of-range values are silently dropped and the previous angle is kept.
            set
            {
                // value is in range [0,180]
                if (value >= 0 && value <= 180)
                    _FOV = value;
            }
        }

        public double FocalLength
        {
            get { return _FocalLength; }

            // Zero or negative values are dropped, so SetViewpoint with eye equal to target keeps
            // the old focal length.
            set
            {
                // value > 0
                if (value > 0)
                    _FocalLength = value;
            }
        }

        /// <summary>
        /// Orthographic results are world lengths; perspective divides by the focal length, giving
        /// a length per unit of depth. FOV 45, focal length 10 and a 500-pixel square viewport give
        /// ImageSize.X = 8.284, so 10 pixels give 0.166 orthographic and 0.0166 perspective.
        /// </summary>
        public double GetDistOnImagePlaneByPixel(int pixels)
        {
            var ret = IsOrtho ? pixels * ImageSize.X / Width
                : ImageSize.X / Width * pixels / FocalLength;
            return ret;
        }

        // error mapped to pixel
        public double GetErrorToPixel(double dist)
        {
            // Size of one pixel at depth dist; the orthographic case ignores dist because its
            // image does not shrink with depth. With the numbers above and dist 20, one pixel
            // spans 0.0331.
            var ret = IsOrtho ? ImageSize.X / Width : ImageSize.X / Width * dist / FocalLength;
            return ret;
        }

        public bool HasFarClip { get; set; }

        public bool HasNearClip { get; set; }

        public int Height { get; set; }
        
        public Vector2D ImageSize
        {
            get
            {
                // Height is 2 f tan(FOV/2); degrees divided by 360 and multiplied by π give the
                // half angle in radians. FOV 45 and focal length 10 give 8.284.
                double height = 2.0 * FocalLength * Math.Tan(FieldOfView * Math.PI / 360);
                return new Vector2D(height * AspectRatio, height);
            }
        }

        public bool IsOrtho { get; set; }

        /// <summary>
        /// Maps NDC onto the pixel rectangle from (0,0) to Width by Height.
        /// </summary>
        public Matrix4x4 Ndc2Screen => new Matrix4x4(0, 0, Width, Height);

        public double NearClip
        {
            get
            {
                if (HasNearClip)
                    return _NearClip;

                if (NearClipAssigned)
                    return _NearClip;

                // The near plane sits just before the sphere's near side; orthographic allows a
                // negative distance behind the eye, perspective keeps at least 0.001 of the
                // radius. Center 50 ahead with radius 10 gives d = 40 and 39.96; with the eye
                // inside the sphere d is negative and the result is 0.01.
                if (ObjectRadius > 0)
                {
                    // clip distance is dynamic according to object bounding sphere
                    double d = (ObjectCenter - Origin).Dot(ViewDir) - ObjectRadius;
                    if (IsOrtho)
                    {
                        return d > 0 ? d * .999 : d * 1.001;
                    }
                    else
                    {
                        double n = ObjectRadius * 0.001;
                        return d > n ? d * .999 : n;
                    }
                }
                else
                {
                    // fixed clip distance
                    return IsOrtho ? -300 * FocalLength : 0.001 * FocalLength;
                }
            }

            set
            {
                _NearClip = value;
                NearClipAssigned = true;
            }
        }

        public Point3D Origin { get; set; }

        // 通用的几乎胶合6种常用功能的拖拽操作，因为现有控件没法完全实现导航物体图标上的功能，只能自己拿鼠标消息自己来想这套功能
        public void PanView(Vector2D from, Vector2D to)
        {
            var from3 = UnifiedMapping(from);
            var to3 = UnifiedMapping(to);
            // unify distance of dragging on screen and move on image plane
            var moveDistX = ImageSize.X / 2.0 * (from3.X - to3.X);
            var moveDistY = ImageSize.Y / 2.0 * (from3.Y - to3.Y);
            // The offset, from minus to, is rotated from camera axes into world space, so Origin
            // and Target shift together without turning. A drag from x = 250 to x = 500 in a
            // 500-pixel viewport moves the eye 4.142 units along the camera's negative x axis.
            var moveWorld = CameraRotation * new Vector3D(moveDistX, moveDistY, 0);
            Origin += moveWorld;
        }

        // unified mapping of screen coordinates to [-1,1]
        private Vector3D UnifiedMapping(Vector2D screenPoint)
        {
            double width = Width;
            double height = Height;

            // Screen y grows downward, so it is flipped: in a 500 by 500 viewport, pixel (0,0)
            // maps to (-1,1) and (500,500) to (1,-1).
            return new Vector3D()
            {
                X = (2.0 * screenPoint.X - width) / width,
                Y = (height - 2.0 * screenPoint.Y) / height,
                Z = 0
            };
        }

        /// <summary>
        /// Keeps rotation and focal length and moves only Origin so that Target lands on the given
        /// point.
        /// </summary>
        public void Retarget(Point3D target)
        {
            Origin = target - FocalLength * ViewDir;
        }

        // 鼠标拖拽，fps
        public void RotateAroundEye(Vector2D from, Vector2D to, Vector3D up, bool keepUpright)
        {
            // orthogonal view: move image plane in x and y
            if (IsOrtho)
            {
                PanView(from, to);
                return;
            }

            // perspective view: rotate around viewpoint (eye)
            if (keepUpright)
            {
                // A drag across the whole width (mapped change 2) turns by π. Yaw goes about the
                // given up axis, pitch about the camera x axis after yaw, and the combined rotator
                // is multiplied on the left, in world axes.
                var from3 = UnifiedMapping(from);
                var to3 = UnifiedMapping(to);
                var axis = up;
                var angleX = (to3.X - from3.X) / 2.0 * Math.PI; // two vertical sides of the image plane have length of 2
                var angleY = (to3.Y - from3.Y) / 2.0 * Math.PI;
                // compute the angle between zenith and viewDir
                var viewDir = ViewDir;
                viewDir = viewDir.UnitVector();
                var angleZenith = Math.Acos(viewDir.Dot(axis.UnitVector()));
                // Keeps angleZenith + angleY within [0, π], so pitching stops at straight up or
                // straight down; angleZenith 0.2 with angleY -0.5 gives angleY = -0.2.
                if (angleZenith + angleY < 0)
                    angleY = -angleZenith;
                else if (angleZenith + angleY > Math.PI)
                    angleY = Math.PI - angleZenith;
                var wy = new Quaternion(axis, angleX);
                var xdir = wy * XDir;
                var wx = new Quaternion(xdir, -angleY);
                var rotator = wx * wy;
                var curRotation = CameraRotation;
                CameraRotation = rotator * curRotation;
            }
            else
            {
                var fromVec = TrackballMapping(from);
                var toVec = TrackballMapping(to);
                // Free trackball rotation. Identical from and to give a zero cross product and a
                // zero angle, so the camera does not turn.
                var dragDir = toVec.Cross(fromVec);
                var rotAxis = dragDir.UnitVector();
                // compute the angle between from and to
                var rotDir = toVec;
                rotDir = rotDir.UnitVector();
                // Rounding can push the dot product past 1, so it is capped before Acos.
                var angle = Math.Acos(Math.Min(1.0, rotDir.Dot(fromVec.UnitVector())));
                // The drag rotation is multiplied on the right, so its axis is taken in camera
                // axes rather than world axes.
                var dragRotation = new Quaternion(rotAxis, angle);
                var curRotation = CameraRotation;
                CameraRotation = curRotation * dragRotation;
            }
        }

        public void RotateAroundTarget(Vector2D from, Vector2D to, Vector3D up, bool keepUpright)
        {
            // Orthographic views orbit here too, and the deltas use from minus to, the opposite
            // sign of RotateAroundEye.
            if (keepUpright)
            {
                var p0 = UnifiedMapping(from);
                var p1 = UnifiedMapping(to);
            
               
                // rotate the camera around global up on the horizontal plane
                // rotate the camera around camera's x axis on the vertical plane
                // the rotation angles are based on the mapped from and to vector
                var deltaX = (p0.X - p1.X) / 2.0 * Math.PI;
                var deltaY = (p0.Y - p1.Y) / 2.0 * Math.PI;
                
                var axis = up;
                // compute the angle between zenith and viewDir
                var viewDir = ViewDir;
                viewDir = viewDir.UnitVector();
                var angleZenith = Math.Acos(viewDir.Dot(axis.UnitVector()));
                if (angleZenith + deltaY < 0)
                {
                    deltaY = -angleZenith;
                }
                else if (angleZenith + deltaY > Math.PI)
                {
                    deltaY = Math.PI - angleZenith;
                }
                var wy = new Quaternion(axis, deltaX);
                var xdir = wy * XDir;
                var wx = new Quaternion(xdir, -deltaY);
                // the rotators use coordinate system align to the original camera
                var rotator = wx * wy;
                var curRotation = CameraRotation;
                // Target and the focal length are read before the rotation changes, since Target
                // is derived from the rotation; rebuilding Origin afterwards keeps the orbit
                // center fixed.
                var target = Target;
                var fc = _FocalLength;
                CameraRotation = rotator * curRotation;
                Origin = target - fc * ViewDir;
            }
            else
            {
                var fromVec = TrackballMapping(from);
                var toVec = TrackballMapping(to);
                var dragDir = toVec.Cross(fromVec);
                var rotAxis = dragDir.UnitVector();
                // compute the angle between from and to
                var rotDir = toVec;
                rotDir = rotDir.UnitVector();
                var angle = Math.Acos(Math.Min(1.0, rotDir.Dot(fromVec.UnitVector())));
                var dragRotation = new Quaternion(rotAxis, angle);
                var curRotation = CameraRotation;
                // As in the upright branch, Target is captured first so the camera keeps the same
                // distance from the same point.
                var target = Target;
                var fc = _FocalLength;
                CameraRotation = curRotation * dragRotation;
                Origin = target - fc * ViewDir;
            }
        }

        // TrackballMapping mapping of screen coordinates to [-1,1]
        private Vector3D TrackballMapping(Vector2D screenPoint)
        {
            double width = Width;
            double height = Height;
            Vector3D screenPoint3D = default(Vector3D);
            screenPoint3D.X = (2.0 * screenPoint.X - width) / width;
            screenPoint3D.Y = (height - 2.0 * screenPoint.Y) / height;
            screenPoint3D.Z = 0;
            // Inside the unit circle points are lifted onto a sphere; outside it the length is
            // capped at 1 for the height only, leaving X and Y unchanged with Z = sqrt(0.001), and
            // 1.001 keeps the root above zero. The viewport center maps to (0,0,1).
            double length = screenPoint3D.Length;
            length = length < 1 ? length : 1;
            screenPoint3D.Z = Math.Sqrt(1.001 - length * length);
            return screenPoint3D.UnitVector();
        }

        public void ScaleAtEye(Vector2D from, Vector2D to)
        {
            var p0 = UnifiedMapping(from);
            var p1 = UnifiedMapping(to);
            // Only vertical movement counts, and the factor is always positive and symmetric: dist
            // 1 gives 2, dist -1 gives 0.5. In a 500-pixel-high viewport, dragging from y = 250 to
            // y = 375 gives dist 1 and factor 2. ScaleAtPoint and ScaleAtTarget derive their
            // factor the same way.
            var dist = -(p1.Y - p0.Y) * 2;
            var factor = dist > 0 ? 1 + dist : 1 / (1 - dist);
            ScaleAtEye(factor);
        }

        /// <summary>
        /// Zooms by narrowing the angle while eye and focal length stay put: the image-plane height
        /// is divided by scale and the angle solved back as 2 atan(h / 2f). FOV 45, focal length 10
        /// and scale 2 give 23.4 degrees. Orthographic extents shrink too, since ImageSize depends
        /// on the angle.
        /// </summary>
        public void ScaleAtEye(double scale)
        {
            var height = ImageSize.Y / scale;
            FieldOfView = Math.Atan(height / 2 / _FocalLength) * 360 / Math.PI;
        }

        // sacle at a fixed point on the image plane
        public void ScaleAtPoint(Vector2D from, Vector2D to, Vector2D fixedPoint)
        {
            var p0 = UnifiedMapping(from);
            var p1 = UnifiedMapping(to);
            var dist = -(p1.Y - p0.Y) * 2;
            var factor = dist > 0 ? 1 + dist : 1 / (1 - dist);
            ScaleAtPoint(factor, fixedPoint);
        }

        public void ScaleAtPoint(double scale, Vector2D fixedPoint)
        {
            // perspective view
            Vector3D relPoint = UnifiedMapping(fixedPoint); // relative coordinates to the center of image plane

            Vector3D center2Fixed = (1 - 1 / scale) * relPoint; // distance between image center and point distance x scale factor

            var distFc = _FocalLength;

            var imageSize = ImageSize;
            // The eye moves forward by f(1 - 1/scale) and the focal length becomes f/scale, so
            // Target moves only sideways, by the shift that keeps the point under fixedPoint at
            // the same screen position. Scale 2, focal length 10, a right-edge fixed point and
            // ImageSize.X 8.284 give distZ = -5 and distX = 2.071.
            var distZ = -(distFc - distFc / scale);
            var distX = imageSize.X / 2 * center2Fixed.X;
            var distY = imageSize.Y / 2 * center2Fixed.Y;
            var distWorld = CameraRotation * new Vector3D(distX, distY, distZ);
            Origin += distWorld;
            FocalLength = distFc / scale;
        }

        public void ScaleAtTarget(Vector2D from, Vector2D to)
        {
            Vector3D p0 = UnifiedMapping(from);
            Vector3D p1 = UnifiedMapping(to);
            var dist = -(p1.Y - p0.Y) * 2;
            var factor = dist > 0 ? 1 + dist : 1 / (1 - dist);
            ScaleAtTarget(factor);
        }

        public void ScaleAtTarget(double scale)
        {
            var fc = _FocalLength;

            // The eye moves toward Target by the amount the focal length shrinks, so Target stays
            // put; focal length 10 and scale 2 move the eye 5 units and leave 5.
            var distZ = -(fc - fc / scale);
            var distWorld = CameraRotation * new Vector3D(0, 0, distZ);
            Origin += distWorld;
            FocalLength = fc / scale;

            // limit focal length
            if (!IsOrtho)
            {
                // Only perspective cameras get this floor; orthographic focal lengths can shrink
                // further.
                if (_FocalLength < 0.001)
                {
                    // Origin is recomputed from the current Target before the focal length is
                    // written directly, so Target stays at the previous point.
                    Origin = Target - 0.001 * ViewDir;
                    _FocalLength = 0.001;
                }
            }
        }

        public Matrix4x4 Screen2Camera
        {
            // The point is on the right of the matrices, so the inverse of World2Screen acts first
            // and World2Camera second.
            get { return World2Camera * World2Screen.Inverse(); }
        }

        public Point3D ScreenToCamera(int sx, int sy)
        {
            // The pixel is unprojected at the screen depth of Target.
            var t = World2Screen * Target;
            return Screen2Camera * new Point3D(sx, sy, t.Z);
        }

        public Point3D ScreenToPlane(int sx, int sy, Point3D planeOrigin, Vector3D planeNormal)
        {
            var orgPoint = ScreenToWorld(sx, sy);

            var wtc = World2Camera.Inverse();
            // The ray starts at the pixel unprojected at Target's depth and runs along the
            // camera's -z axis in orthographic views, or from the eye through that point in
            // perspective.
            var viewDir = IsOrtho ? wtc * new Vector3D(0, 0, -1) : (orgPoint - Origin).UnitVector();

            var fromOriToOrg = orgPoint - planeOrigin;

            var dist = fromOriToOrg.Dot(planeNormal);
            // An angle below 1e-5 means the ray is edge-on to the plane, and the unprojected point
            // is returned as is.
            var angle = planeNormal.Dot(viewDir);

            // point on projection plane
            if (Math.Abs(angle) < 1e-5)
                return orgPoint;

            // Plane z = 0 with normal (0,0,1), a point at z = 5 and direction (0,0,-1) give dist
            // 5, angle -1 and a result at z = 0.
            return orgPoint - dist / angle * viewDir;
        }

        /// <summary>
        /// Tests world Z, then X, then Y, taking the first plane through the world origin the view
        /// is not edge-on to, and writes its normal into normal; a view along world X is
        /// perpendicular to Z and so uses the plane with normal X.
        /// </summary>
        public Point3D ScreenToWorkPlane(int sx, int sy, ref Vector3D normal)
        {
            // start from the origin point
            Point3D worldPoint;

            // compare between view dir and unit axes
            if (Math.Abs(ViewDir.Dot(Vector3D.ZAxis)) > 1e-5)
            {
                // xy plane near the origin point
                worldPoint = ScreenToPlane(sx, sy, Point3D.Origin, Vector3D.ZAxis);
                normal = Vector3D.ZAxis;
            }
            else if (Math.Abs(ViewDir.Dot(Vector3D.XAxis)) > 1e-5)
            {
                worldPoint = ScreenToPlane(sx, sy, Point3D.Origin, Vector3D.XAxis);
                normal = Vector3D.XAxis;
            }
            else
            {
                worldPoint = ScreenToPlane(sx, sy, Point3D.Origin, Vector3D.YAxis);
                normal = Vector3D.YAxis;
            }
            return worldPoint;
        }

        public Point3D ScreenToWorld(int sx, int sy)
        {
            // the screen2world matrix
            var s2w = World2Screen;
            // depth of target point
            var tpt = s2w * Target;
            // s2w holds World2Screen and w2s its inverse, which unprojects the pixel at the screen
            // depth Target has.
            var w2s = s2w.Inverse();
            return w2s * new Point3D(sx, sy, tpt.Z);
        }

        // another interface to initialize a camera parameters
        public void SetObjectRange(Point3D min, Point3D max)
        {
            if ((max - min).Length == 0)
            {
                ObjectCenter = default;
                ObjectRadius = 0;
            }
            else
            {
                ObjectCenter = (min + max) / 2.0;
                ObjectRadius = (max - min).Length / 2.0;
            }
        }

        /// <summary>
        /// direction is negated into the camera z axis because the camera looks along its -z; when
        /// up is parallel to it, a perpendicular vector stands in for the x axis. Target is read
        /// before the rotation changes so Origin can be rebuilt around it.
        /// </summary>
        public void SetRotation(Vector3D direction, Vector3D up)
        {
            var viewDir = -direction.UnitVector();
            var xdir = up.UnitVector().IsParallel(viewDir) ? viewDir.PerpendicularVector() : up.Cross(viewDir).UnitVector();
            var ydir = viewDir.Cross(xdir);

            //setup rotation of camera
            var target = Target;
            CameraRotation = -new Quaternion(new Matrix3x3(xdir, ydir, viewDir));
            Origin = target - ViewDir * FocalLength;
        }

        public void SetViewpoint(Point3D eye, Point3D target, Vector3D up, double fieldOfView)
        {
            Origin = eye;

            // setup focal length
            var viewDir = (eye - target).UnitVector();
            FocalLength = (eye - target).Length;

            // setup rotation of camera
            var xdir = up.UnitVector().IsParallel(viewDir) ? viewDir.PerpendicularVector() : up.Cross(viewDir).UnitVector();
            var ydir = viewDir.Cross(xdir);

            CameraRotation = -new Quaternion(new Matrix3x3(xdir, ydir, viewDir));

            // Zero or less switches to orthographic and leaves the previous angle in place.
            if (fieldOfView > 0)
            {
                FieldOfView = fieldOfView;
                IsOrtho = false;
            }
            else
            {
                IsOrtho = true;
            }
        }

        public void SetWidthAndHeight(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public Point3D Target
        {
            // Not stored: any change to Origin, CameraRotation or FocalLength moves it.
            get { return Origin + FocalLength * ViewDir; }
        }

        public Vector3D UpVector
        {
            get
            {
                var yDir = CameraRotation * (new Vector3D(0, 1, 0));
                return yDir;
            }
        }

        public void ViewBox(Point3D min, Point3D max, double paddingFraction)
        {
            if ((max - min).Length == 0) return;

            // A diagonal of 10 with paddingFraction 0.1 gives radius 5.5.
            var radius = (max - min).Length / 2 * (1 + paddingFraction);
            
            var target = (min + max) / 2.0;
            // Only an eye exactly at the world origin keeps its position and adjusts the angle;
            // within 0.3 of the radius the view is not re-aimed. The 0.3 test catches dist 0, and
            // past 0.6 the Asin argument stays below 0.84. Radius 5.5 at distance 20 gives 15.8
            // degrees.
            if (Origin == Point3D.Origin)
            {
                var dist = (Origin - target).Length;
                if (dist < radius * 0.3)
                {
                    FieldOfView = 120;
                }
                else if (dist < radius * 0.6)
                {
                    FieldOfView = 120;
                    SetViewpoint(Origin, target, UpVector, 120);
                }
                else
                {
                    FieldOfView = 2 * Math.Asin(radius / 2.0 / dist) * 180.0 / Math.PI;
                    SetViewpoint(Origin, target, UpVector, FieldOfView);
                }
            }
            else
            {
                // The direction is kept, FOV becomes 40 and the eye is placed back from the
                // center; radius 5.5 gives focal length 2.75 / sin 20° = 8.04.
                var viewDir = ViewDir;
                FieldOfView = 40;
                FocalLength = radius / 2.0 / Math.Sin(FieldOfView * Math.PI / 360.0);
                Origin = target - FocalLength * viewDir;
            }
        }

        public Vector3D ViewDir
        {
            get
            {
                // The camera looks along its local -z axis; UpVector and XDir rotate local +y and
                // +x the same way.
                var zDir = CameraRotation * (new Vector3D(0, 0, -1));
                return zDir;
            }
        }

        public int Width { get; set; }

        public Matrix4x4 World2Camera => new Matrix4x4(Origin, CameraRotation);

        /// <summary>
        /// Applied right to left: world to camera, then projection, then viewport.
        /// </summary>
        public Matrix4x4 World2Screen => Ndc2Screen * Camera2Ndc * World2Camera;

        public Point3D WorldToCamera(Point3D point)
        {
            return World2Camera * point;
        }

        public Point3D WorldToScreen(Point3D point)
        {
            return World2Screen * point;
        }

        public Vector3D XDir
        {
            get
            {
                var xDir = CameraRotation * (new Vector3D(1, 0, 0));
                return xDir;
            }
        }

        /// <summary>
        /// Stored clip values are returned only while HasNearClip/HasFarClip or the matching
        /// Assigned flag is set; clearing the flags restores automatic clipping.
        /// </summary>
        private double _FarClip;
        private double _FocalLength;
        private double _FOV;
        private double _NearClip;
        public bool FarClipAssigned { get; set; }
        /// <summary>
        /// A positive value selects the bounding-sphere clip rules.
        /// </summary>
        public double ObjectRadius { get; set; }
        public Point3D ObjectCenter { get; set; }
        public bool NearClipAssigned { get; set; }
    }

    public class MathTools
    {
        /// <summary>
        /// CompareTo ranks NaN below every number, so NaN returns min; a 0/0 from a degenerate edge
        /// in ClosestPointOnTriangle therefore becomes 0.
        /// </summary>
        public static double Clamp(double val, double min, double max)
        {
            if (val.CompareTo(min) < 0)
                return min;
            else if (val.CompareTo(max) > 0)
                return max;
            else
                return val;
        }

        /// <summary>
        /// Measures to the nearest point of the filled triangle, including its interior.
        /// </summary>
        public static double ClosestDistOnTriangle(Point3D p1, Point3D p2, Point3D p3, Point3D sourcePosition)
        {
            Point3D[] triangle = new Point3D[3];
            triangle[0] = p1;
            triangle[1] = p2;
            triangle[2] = p3;

            Point3D closest = ClosestPointOnTriangle(triangle, sourcePosition);

            Vector3D projected = closest - sourcePosition;

            return projected.Length;
        }

        //该函数实现的是点到三角形内部点的最近距离问题。
        public static Point3D ClosestPointOnTriangle(Point3D[] triangle, Point3D sourcePosition)
        {
            Vector3D edge0 = triangle[1] - triangle[0];
            Vector3D edge1 = triangle[2] - triangle[0];
            Vector3D v0 = triangle[0] - sourcePosition;

            // The result is T0 + s·edge0 + t·edge1; a through e are the coefficients of the
            // squared distance as a quadratic in s and t.
            double a = edge0.Dot(edge0);
            double b = edge0.Dot(edge1);
            double c = edge1.Dot(edge1);
            double d = edge0.Dot(v0);
            double e = edge1.Dot(v0);

            // s and t start as the unconstrained minimum scaled by det, so region tests compare
            // against det instead of 1. With det zero, s + t < det cannot hold while both are
            // non-negative, so 1/det is reached only with det > 0.
            double det = a * c - b * b;
            double s = b * e - c * d;
            double t = b * d - a * e;

            // Below the s + t = 1 edge, negative parameters send the answer to edge t = 0, edge s
            // = 0 or vertex T0, each clamped to [0,1].
            if (s + t < det)
            {
                if (s < 0)
                {
                    if (t < 0)
                    {
                        if (d < 0)
                        {
                            s = Clamp(-d / a, 0, 1);
                            t = 0;
                        }
                        else
                        {
                            s = 0;
                            t = Clamp(-e / c, 0, 1);
                        }
                    }
                    else
                    {
                        s = 0;
                        t = Clamp(-e / c, 0, 1);
                    }
                }
                else if (t < 0)
                {
                    s = Clamp(-d / a, 0, 1);
                    t = 0;
                }
                else
                {
                    double invDet = 1 / det;
                    s *= invDet;
                    t *= invDet;
                }
            }
            else
            {
                // Past the s + t = 1 edge the minimum along it is s = (c + e - b - d) / |edge1 -
                // edge0|² with t = 1 - s, unless the neighbouring edge is closer.
                if (s < 0)
                {
                    double tmp0 = b + d;
                    double tmp1 = c + e;
                    if (tmp1 > tmp0)
                    {
                        double numer = tmp1 - tmp0;
                        double denom = a - 2 * b + c;
                        s = Clamp(numer / denom, 0, 1);
                        t = 1 - s;
                    }
                    else
                    {
                        t = Clamp(-e / c, 0, 1);
                        s = 0;
                    }
                }
                else if (t < 0)
                {
                    if (a + d > b + e)
                    {
                        double numer = c + e - b - d;
                        double denom = a - 2 * b + c;
                        s = Clamp(numer / denom, 0, 1);
                        t = 1 - s;
                    }
                    else
                    {
                        s = Clamp(-d / a, 0, 1);
                        t = 0;
                    }
                }
                else
                {
                    double numer = c + e - b - d;
                    double denom = a - 2 * b + c;
                    s = Clamp(numer / denom, 0, 1);
                    t = 1 - s;
                }
            }

            // Triangle (0,0,0), (1,0,0), (0,1,0) with point (0.25,0.25,1) gives s = t = 0.25
            // inside, hence (0.25,0.25,0); point (2,2,0) gives s = t = 2, past the hypotenuse, and
            // returns (0.5,0.5,0).
            return triangle[0] + s * edge0 + t * edge1;
        }
    }
}

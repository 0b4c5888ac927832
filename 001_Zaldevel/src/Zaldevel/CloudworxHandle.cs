/*
 * Runs one session of the CwApi point-cloud library inside the Navisworks host. It opens, imports,
 * saves and closes projects, keeps the library camera in step with the host viewpoint, streams
 * point batches to the host renderer, and drives clipping, picking and point queries. The
 * constructor registers the handle as StaticUtility.GlobalCWorxHnd and subscribes to idle,
 * file-saved and selection events. The library calls back into OnCloudWorxCallback, which mostly
 * routes to that global handle; some work is deferred to Application_Idle through mToolId and
 * mbRequestClose. The project path is kept in the static _LastProjectFile. The Closing flag
 * suppresses drawing and view refreshes while a close is in progress.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace Zaldevel
{
    using SelviZa.CloudWorx;
    using Autodesk.Navisworks.Api.Plugins;
    using SelviZa.LinearAlgebra;
    using Autodesk.Navisworks.Api;
    using Point3D = SelviZa.LinearAlgebra.Point3D;
    using Vector3D = SelviZa.LinearAlgebra.Vector3D;
    using Vector2D = SelviZa.LinearAlgebra.Vector2D;
    using Zaldevel;

    /// <summary>
    /// Handle Cloudworx operations at a transaction level
    /// </summary>
    public class CloudworxHandle : IDisposable
    {
        /// <summary>
        /// Static chunk float point and color buffer
        /// </summary>
        static int _ChunkSize = 500;
        /// <summary>
        /// _ChunkFloatPoints holds x, y and z floats for one chunk, so it is 3 * _ChunkSize long,
        /// and _ChunkColors holds one color per point. Both are static, so every handle shares
        /// them. They are created on the first DrawDPoints call and refilled for every chunk.
        /// </summary>
        static float[] _ChunkFloatPoints;
        static uint[] _ChunkColors;

        /// <summary>
        /// Each constructor takes the current value and then increments it, so the first handle
        /// gets id 1 and the second id 2. The same id is used as the document id passed to
        /// CreateDocument and CloseDocument.
        /// </summary>
        static int NextCloudworxHandleId = 1;
        readonly int _HandleId;
        /// <summary>
        /// Guards InitTransform so the offset and length scale are computed only once. Release
        /// clears it, so a later InitTransform recomputes from the current point range.
        /// </summary>
        bool mbInitTransform = false;

        /// <summary>
        /// Path of the current project, or null when none is open. It is static, so all handles see
        /// the same value. IsTempFile treats null as a temporary project. SaveProject(string) and
        /// OpenProject set it, and ClosePoints clears it only when CloseDocument succeeds.
        /// </summary>
        static string _LastProjectFile = null;
        /// <summary>
        /// The delegate handed to native code is stored in a static field so the garbage collector
        /// keeps it reachable while the library may still call it. _DelegateHolder keeps the
        /// function pointer made from it.
        /// </summary>
        static Delegate _DelegateCloudWorxCallback = null;
        static IntPtr _DelegateHolder;

        /// <summary>
        /// Tool ids read from the callback buffer by DoCreateMultiLine and acted on later in
        /// Application_Idle. DoCreateMultiLine accepts only TOOL_PICK; Application_Idle also
        /// handles TOOL_FENCE if mToolId holds it.
        /// </summary>
        const int TOOL_FENCE = 1;
        const int TOOL_FLOOR_PATTERN = 2;
        const int TOOL_PICK = 3;
        const int TOOL_PICK_POINTS = 4;
        const int TOOL_PICK_PLANES = 5;
        const int TOOL_PICK_PIPES = 6;

        /// <summary>
        /// Project kinds compared against the value returned by CwApi.ViewIsActive. IsUds is true
        /// for either kind, and VerifyJse refuses features when the value equals JSE_PROJECT.
        /// </summary>
        const int UDS_PROJECT = 3;
        const int JSE_PROJECT = 11;

        /// <summary>
        /// Callback type codes matched against cbType in OnCloudWorxCallback. Any code not handled
        /// by its switch makes the callback return -1.
        /// </summary>
        const int DCB_SCENE_CHANGE = 0;
        const int DCB_VARIABLE_CHG = 1;
        const int DCB_ALIGN_VIEW = 2;
        const int DCB_TOOL_PICK_POINT = 3;
        const int DCB_TOOL_PICK_CENTER = 4;
        const int DCB_TOOL_MEASURE = 5;
        const int DCB_VIEW_CHANGE = 6;
        const int DCB_CLIPPING_CHANGE = 7;
        const int DCB_ALIGN_TO_SCANNER = 8;
        const int DCB_HIDE_SCAN = 9;
        const int DCB_ADD_SCAN_FOV = 10;
        const int DCB_REMOVE_ALL_SCANS = 11;
        const int DCB_LIMIT_BOX_SHOW = 17;
        const int DCB_LIMIT_BOX_HIDE = 18;
        const int DCB_LIMIT_BOX_HIDE_ALL = 19;
        const int DCB_CONTENT_CHANGE = 32;
        const int DCB_CREATE_MULTILINE = 49;

        /// <summary>
        /// ActiveViewport is the camera model filled by SyncCamera. ScreenToWorld, ScreenToPlane,
        /// GetViewSize and the clipping helpers read it, so they reflect the last synchronised
        /// view.
        /// </summary>
        public NavisworksApplication NWApplication;
        public CwViewportCamera ActiveViewport;
        /// <summary>
        /// Closing is true from the start of ClosePoints until CloseDocument succeeds. While it is
        /// set, DrawPoints, UpdateView, the library update in SyncCamera and the idle refresh are
        /// skipped. When mbRequestClose is left true, the next Application_Idle closes the host
        /// model.
        /// </summary>
        public bool Closing;
        public bool mbRequestClose;
        /// <summary>
        /// Pixel of the last successful library pick. PickPoint returns the cached mPickRec when
        /// asked again for the same x and y.
        /// </summary>
        int _SaveX, _SaveY;
        private bool _Disposed = false;
        private int _documentID;
        private int mToolId;
        /// <summary>
        /// Set by DisconnectProject for non-UDS projects so that Dispose later calls ClosePoints.
        /// CloseClashTool also reads it to decide between hiding the pane and notifying the clash
        /// control.
        /// </summary>
        private bool mbCloseDocument;
        /// <summary>
        /// Serialises SelectByLimitBox calls, because concurrent queries into the library can
        /// throw.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// _mTicker measures the time since the last idle refresh. _mIdleLogging counts refreshes
        /// modulo 15, so the idle log line is written once in every 15 refreshes.
        /// </summary>
        private TimeLapse _mTicker = new TimeLapse();
        private int _mIdleLogging;
        /// <summary>
        /// Last pick record, either from the library or built from the unprojected fallback in
        /// PickPoint. AddPickPoint reads its point rather than its own arguments.
        /// </summary>
        private CYPICKPNT mPickRec;
        /// <summary>
        /// Defaults are set in the constructor. DrawPoints reads PointColor from the global handle
        /// when it colors highlight points.
        /// </summary>
        public HighLightOption mHighLightOption;
        /// <summary>
        /// _HilitPoints holds highlight points after ToCad conversion. mHilightPoints holds the
        /// same points as flat x, y, z doubles, three per point, as they were given; DrawPoints
        /// feeds that buffer to DrawDPoints.
        /// </summary>
        private readonly List<Point3D> _HilitPoints = new List<Point3D>();
        private double[] mHilightPoints;

        public CloudworxHandle()
        {
            // Post-increment: this handle gets the current counter value, and the counter moves on
            // for the next handle.
            _HandleId = NextCloudworxHandleId++;
            _documentID = _HandleId;
            NWApplication = new NavisworksApplication();
            ActiveViewport = new CwViewportCamera();
            mHighLightOption.PointColor = System.Drawing.Color.Red;
            mHighLightOption.ModelColor = System.Drawing.Color.Orange;
            mHighLightOption.IsModelColor = true;
            mHighLightOption.TransparentValue = 0.5;
            mHighLightOption.IsZoomTo = true;
            mHighLightOption.IsDrawLine = true;
            // A later constructor replaces this global reference. The static SetCameraOff,
            // DrawPoints and most callback branches reach the handle through it. The events
            // subscribed below drive Application_Idle, ActiveDocument_FileSaved and
            // state_OnCurrentSelectionChanged.
            StaticUtility.GlobalCWorxHnd = this;
            System.Windows.Forms.Application.Idle += Application_Idle;
            Autodesk.Navisworks.Api.Application.ActiveDocument.FileSaved += ActiveDocument_FileSaved;
            Autodesk.Navisworks.Api.ComApi.ComApiBridge.State.OnCurrentSelectionChanged += state_OnCurrentSelectionChanged;
        }

        /// <summary>
        /// Pick points to be hilight
        /// </summary>
        public IList<Point3D> HilitPoints
        {
            get
            {
                // Returns the live list, not a copy. Its entries have already been converted by
                // ToCad in AddRangeHilightPoint.
                return _HilitPoints;
            }
        }

        /// <summary>
        /// Helper functions
        /// </summary>
        /// <returns></returns>
        public bool DisablePick
        {
            get
            {
                // Returns false only when the cloud is pickable and the host is in select or
                // measure mode. It returns true in every other case, including when picking is
                // off.
                bool visible, pick;
                CwApi.GetPickVisible(out visible, out pick);

                if (pick == true)
                {
                    if (NWApplication.IsSelectMode || NWApplication.IsMeasureMode)
                    {
                        return false;
                    }
                    return true;
                }
                else
                    return true;
            }
        }

        public bool IsMeasureMode
        {
            get
            {
                return NWApplication.IsMeasureMode;
            }
        }

        private void ActiveDocument_FileSaved(object sender, FileSaveEventArgs e)
        {
            // A host save also saves the project and its clash file through SaveProject(string)
            // whenever a project path is known, temporary "~" files included. With no path,
            // nothing happens.
            if (_LastProjectFile != null)
            {
                /// save the project and its associated clash file
                SaveProject(_LastProjectFile);
            }
        }

        private ClashCheckControl GetClashControl()
        {

            // Returns null when the clash plugin is missing, disabled, not a dock pane, or not yet
            // loaded; LoadedPlugin being null makes the as-cast yield null. The plugin must
            // implement IClashControlInterface for the explicit cast to succeed.
            PluginRecord pluginRecord = Autodesk.Navisworks.Api.Application.Plugins.FindPlugin("Zaldevel.IntraClashDetective.ADSK");
            if (pluginRecord != null && pluginRecord is DockPanePluginRecord && pluginRecord.IsEnabled)
            {
                DockPanePlugin dockPanePlugin = pluginRecord.LoadedPlugin as DockPanePlugin;
                if (dockPanePlugin == null)
                {
                    return null;
                }

                IClashControlInterface intf = (IClashControlInterface)dockPanePlugin;
                if (intf == null)
                {
                    return null;
                }
                return intf.GetControl();
            }
            return null;
        }

        /// <summary>
        /// set view mode depending on the manage's tab choice
        /// </summary>
        public void ShowClashTool()
        {
            PluginRecord pluginRecord = Autodesk.Navisworks.Api.Application.Plugins.FindPlugin("Zaldevel.IntraClashDetective.ADSK");
            if (pluginRecord != null && pluginRecord is DockPanePluginRecord && pluginRecord.IsEnabled)
            {
                if (pluginRecord.LoadedPlugin == null)
                {
                    // Loads the plugin on demand before the toggle. Each call flips the pane's
                    // visibility and mirrors the new state into mbClashManagerVisible for
                    // CloseClashTool.
                    pluginRecord.LoadPlugin();
                }

                if (pluginRecord.LoadedPlugin is DockPanePlugin && pluginRecord.LoadedPlugin != null)
                {
                    DockPanePlugin dockPanePlugin = pluginRecord.LoadedPlugin as DockPanePlugin;
                    if (dockPanePlugin != null)
                    {
                        dockPanePlugin.Visible = !dockPanePlugin.Visible;
                        mbClashManagerVisible = dockPanePlugin.Visible;
                    }
                }
            }
        }
        /// <summary>
        /// Tracks only visibility changes made through ShowClashTool and CloseClashTool, not
        /// changes made elsewhere in the host.
        /// </summary>
        bool mbClashManagerVisible;

        /// <summary>
        /// Force clash tool (highlight point) to be close when cloudworx document is closing, reopened
        /// </summary>
        public void CloseClashTool()
        {
            // Returns straight away unless ShowClashTool last left the pane visible.
            if (mbClashManagerVisible == false) return;

            PluginRecord pluginRecord = Autodesk.Navisworks.Api.Application.Plugins.FindPlugin("Zaldevel.IntraClashDetective.ADSK");
            if (pluginRecord != null && pluginRecord is DockPanePluginRecord && pluginRecord.IsEnabled)
            {
                DockPanePlugin dockPanePlugin = pluginRecord.LoadedPlugin as DockPanePlugin;
                if (dockPanePlugin == null) return;

                if (dockPanePlugin.Visible)
                {
                    // Cleared before branching, so a repeated call returns at the first check
                    // whichever branch runs.
                    mbClashManagerVisible = false;
                    /// the document is not being closed, just hide the plugin
                    if (mbCloseDocument == false)
                    {
                        dockPanePlugin.Visible = false;
                        return;
                    }

                    /// the document is being closed, fire off the event so the clash manager
                    /// can remove the highlight points
                    IClashControlInterface intf = (IClashControlInterface)dockPanePlugin;
                    if (intf == null)
                    {
                        return;
                    }
                    // When the document is closing, the pane stays visible and the control's
                    // OnVisibleChanged is called directly so it can drop its highlight points.
                    intf.GetControl().OnVisibleChanged();
                }
            }
        }

        /// <summary>
        /// okay, we've been asked to open the project, we are going to check if there is
        /// no view is active, if there is not we'll fully load the projects
        /// if there is, we ll check if the active project is the same as the one in the
        /// argument we'll ignored this call.  Otherwise we 'll close all current
        /// projects and open this new one.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool OpenProject(string fileName)
        {
            // Set first so that every return that leaves it true makes the next Application_Idle
            // close the host model. A license failure, a CreateDocument failure and a LoadProject
            // failure all return true with the request still set. Only a successful load clears
            // it.
            mbRequestClose = true;
            if (CwApi.ViewIsActive() == 0)
            {
                // A zero from LoadLicense ends the open here, before any document is created.
                if (CloudWorxUtils.LoadLicense() == 0) return true;
                // A non-zero status is a failure. The license is unloaded so that each LoadLicense
                // keeps a matching UnloadLicense.
                if (CwApi.CreateDocument(_documentID) != 0)
                {
                    CloudWorxUtils.UnloadLicense();
                    return true;
                }

                CrLog.WriteLine("OpenProject " + fileName);
                if (LoadProject(fileName))
                {
                    // The path is recorded only after the load succeeds. LoadProject has already
                    // installed the callback and the transform, and the clash data is loaded for
                    // the same path.
                    _LastProjectFile = fileName;

                    /// load the clash manager
                    ClashCheckControl.LoadClash(_LastProjectFile);
                    mbRequestClose = false;
                    return true;
                }
                else
                {
                    ClosePoints();
                    return true;
                }
            }

            // A view is already active. For example, if _LastProjectFile is "A" and fileName is
            // "B", a message is printed and false is returned. For "A" again, true is returned
            // without reloading.
            if (_LastProjectFile != null && _LastProjectFile != fileName)
            {
                CwUtil.CwRscPrintf(IDS.CannotOpenBothJetCycloneClouds);
                CwUtil.CwPrintf("\n");
                CrLog.WriteLine("_LastProjectFile " + _LastProjectFile);
            }
            mbRequestClose = false;
            return _LastProjectFile == fileName;
        }

        /// <summary>
        /// 1. Let user selects the cloudworx project.
        /// 2. Opens cloudworx project.
        /// </summary>
        /// <returns></returns>
        public bool OpenProject()
        {
            // A Cancel in VerifyClose stops here. Otherwise the current points are closed and the
            // host model is closed before the file dialog opens.
            if (!VerifyClose(false)) return false;
            NWApplication.CloseModel();


            StringBuilder sbFilename = new StringBuilder(1024);
            string ext = StaticUtility.Extension.Substring(1);
            // SelectFile returning 0 means a file was chosen. Substring(1) drops the first
            // character of StaticUtility.Extension before it is passed as the filter extension.
            int ret = CwUtil.SelectFile(IDS.OpenCloudWorxProject, IDS.CloudWorxProjectm, ext, sbFilename, false, true);
            if (ret == 0)
            {
                if (CloudWorxUtils.LoadLicense() == 0) return false;
                string filename = sbFilename.ToString();
                if (CwApi.ViewIsActive() == 0)
                {
                    if (CwApi.CreateDocument(_documentID) != 0)
                    {
                        CloudWorxUtils.UnloadLicense();
                        return false;
                    }
                }
                // Cleared before the host opens the model, so the path of an earlier project no
                // longer matches any file name.
                _LastProjectFile = null;
                NWApplication.OpenModel(filename);
                // Regenerates points, closes them if the host model turns out not to be a project,
                // and zooms to all when the viewpoint has no focal distance.
                PostOpenProject();
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool CloseProject()
        {
            // Always returns true. If the user cancels in VerifyClose, nothing is closed;
            // otherwise the points and then the host model are closed.
            if (VerifyClose(false))
            {
                /// force clash tool (highlight point) to be close when cloudworx docuement is closing.
                ClosePoints();

                /// dissasociate from the cloudworx project
                NWApplication.CloseModel();
            }

            return true;
        }

        public bool DisconnectProject(string filename)
        {
            // Acts only when filename matches the current project path; any other path returns
            // false.
            CrLog.WriteLine("DisconnectProject({0}, {1})", this._HandleId, filename);
            try
            {
                if (filename == _LastProjectFile)
                {
                    if (CwApi.ViewIsActive() != 0)
                    {
                        // VerifyClose(true) may offer a save but does not close the points. For
                        // non-UDS projects the close is deferred to Dispose through
                        // mbCloseDocument; UDS projects close at once.
                        VerifyClose(true);
                        if (!IsUds())
                        {
                            mbCloseDocument = true;
                        }
                        else
                            ClosePoints();
                    }
                    // Deletes the file only when its name marks it as a temporary "~" project.
                    DeleteTempProject(filename);
                    return true;
                }
            }
            catch (Exception ex)
            {
                CrLog.WriteLine(ex.Message + ex.StackTrace);
            }
            // Reached when the path differs or an exception was logged.
            return false;
        }

        /// <summary>
        /// The result shows which path ran, not whether the save worked: true after Save As
        /// (temporary or missing path), false after an in-place save.
        /// </summary>
        public bool SaveProject()
        {
            if (IsTempFile(_LastProjectFile))
            {
                SaveAsProject();
                return true;
            }
            else
            {
                SaveProject(_LastProjectFile);
                return false;
            }
        }

        public void SyncCameraWithMatrix(double[] pProject, double[] pModelView, int width, int height)
        {
            // The host's projection and model-view matrices go to the library unchanged. The
            // trailing numeric arguments are passed as they are.
            int viewportId = NWApplication.ActiveViewportId;
            CwApi.UpdateViewUsingTransforms(viewportId, pProject, pModelView, width, height, 3, 0, 2);
        }

        public void SyncCamera(int width, int height)
        {
            // Both clip flags stay false, so the near and far distances are sent but marked as
            // unused.
            Viewpoint vp = GetCurrentViewPoint(true);
            bool isOrthographic = (vp.Projection == ViewpointProjection.Orthographic);
            bool hasFarClip = false;
            bool hasNearClip = false;
            double nearClip = vp.NearPlaneDistance;
            double farClip = vp.FarPlaneDistance;

            // With a zero-size window, the height falls back to 500 and the width follows the
            // aspect ratio. For example, an aspect of 1.6 gives 800 by 500.
            if (width == 0 || height == 0)
            {
                height = 500;
                width = (int)(height * vp.AspectRatio);
            }

            Point3D position = new Point3D(vp.Position.X, vp.Position.Y, vp.Position.Z);
            Quaternion cameraRotation = new Quaternion(vp.Rotation.A, vp.Rotation.B, vp.Rotation.C, vp.Rotation.D);

            // Position and clip distances are converted from host units into library units. The
            // rotation quaternion needs no unit conversion.
            NavisworksApplication.FromCad(ref position);
            NavisworksApplication.FromCad(ref farClip);
            NavisworksApplication.FromCad(ref nearClip);

            CYUPDATEVIEW updView = new CYUPDATEVIEW();
            int viewportId = NWApplication.ActiveViewportId;
            ActiveViewport.Width = width;
            ActiveViewport.Height = height;
            ActiveViewport.HasFarClip = hasFarClip;
            ActiveViewport.NearClip = nearClip;
            ActiveViewport.FarClip = farClip;
            ActiveViewport.HasNearClip = hasNearClip;
            ActiveViewport.IsOrtho = isOrthographic;
            double fov, focalLength, imageWidth, imageHeight;
            // Orthographic views use a fixed 45 degree angle, and HeightField is taken as the view
            // height. For a height of 10, focalLength = 5 / tan(22.5°) ≈ 12.07, so the perspective
            // frustum at that distance spans the same height.
            if (isOrthographic)
            {
                fov = 45;
                imageHeight = vp.HeightField;
                NavisworksApplication.FromCad(ref imageHeight);
                focalLength = imageHeight * 0.5 / Math.Tan(fov * Math.PI / 360);
                imageWidth = imageHeight * width / height;
            }
            else
            {
                // In perspective, HeightField is treated as the vertical angle in radians and
                // converted to degrees last. For example, 0.785 rad with focal length 10 gives an
                // image height of 2 * 10 * tan(0.3925) ≈ 8.28.
                fov = vp.HeightField;
                focalLength = vp.HasFocalDistance ? vp.FocalDistance : vp.FarPlaneDistance;
                NavisworksApplication.FromCad(ref focalLength);

                imageHeight = 2 * focalLength * Math.Tan((fov) / 2);
                imageWidth = imageHeight * width / height;
                fov = fov * 180 / Math.PI;
            }

            ActiveViewport.CameraRotation = cameraRotation;
            ActiveViewport.Origin = position;
            ActiveViewport.FieldOfView = fov;
            ActiveViewport.FocalLength = focalLength;

            /// UpdateView
            Vector2D imageSize = new Vector2D(imageWidth, imageHeight);
            // Fills updView from the camera just stored in ActiveViewport, so ScreenToWorld and
            // the library see the same camera.
            CameraToUpdateView(ActiveViewport, imageSize, ref updView);


            // While closing, the camera is still stored in ActiveViewport but is not sent to the
            // library.
            if (!Closing)
            {
                CwApi.UpdateView(viewportId, updView, IntPtr.Zero);
            }
        }

        public static void CameraToUpdateView(CwViewportCamera camera, Vector2D imageSize, ref CYUPDATEVIEW updView)
        {
            Point3D position = camera.Origin;
            // The target lies FocalLength along ViewDir from the origin. The angle sent is
            // horizontal, derived from the vertical FieldOfView in degrees. With 45° and an 800 by
            // 500 window: atan(tan(22.5°) * 1.6) * 2 ≈ 1.17 rad.
            Point3D focal = position + camera.FocalLength * camera.ViewDir;
            Vector3D upvector = camera.UpVector;

            updView.position = new PNT3D(position.X, position.Y, position.Z);
            updView.target = new PNT3D(focal.X, focal.Y, focal.Z);
            updView.upVec = new PNT3D(upvector.X, upvector.Y, upvector.Z);
            double angle = Math.Atan(Math.Tan(camera.FieldOfView / 2 * Math.PI / 180) / camera.Height * camera.Width) * 2;
            updView.angle = angle;
            updView.nearCP = camera.NearClip;
            updView.farCP = camera.FarClip;
            updView.view = 0;
            updView.hWnd = 0;
            updView.bkColor = 0;
            updView.window = new CYRECT();
            updView.window.left = updView.window.top = 0;
            updView.window.right = camera.Width;
            updView.window.bottom = camera.Height;
            // The image plane is centred on the view axis. An image size of 16 by 10 gives ll (-8,
            // -5) and ur (8, 5).
            updView.ll = new PNT2D(-imageSize.X / 2, -imageSize.Y / 2);
            updView.ur = new PNT2D(imageSize.X / 2, imageSize.Y / 2);
            updView.yup = 1;
            // perspective is 0 for orthographic cameras and 1 otherwise. The clip flags copy
            // HasNearClip and HasFarClip.
            updView.perspective = (uint)(camera.IsOrtho == true ? 0 : 1);
            updView.clipNear = (uint)(camera.HasNearClip == true ? 1 : 0);
            updView.clipFar = (uint)(camera.HasFarClip == true ? 1 : 0);
            updView.scalePolicy = 2;
            updView.panoImage = 0;
            updView.bmpFormat = 2;
        }
       
        public double GetImageSizeHeight(Viewpoint v)
        {
            try
            {
                // Uses the focal distance when there is one, otherwise the far plane distance. For
                // example, focal 10 and HeightField 0.785 give about 8.28. Results below 1 are
                // raised to 1, and any exception returns 1.
                double height = 1;
                if (v.HasFocalDistance)
                {
                    height = 2 * v.FocalDistance * Math.Tan(v.HeightField / 2);
                }
                else
                {
                    height = 2 * v.FarPlaneDistance * Math.Tan(v.HeightField / 2);
                }
                if (height < 1) height = 1;
                return height;
            }
            catch
            {
                return 1;
            }
        }

        public PNT3D ScreenToPlane(int x, int y, PNT3D origin, PNT3D normal)
        {
            // Both conversions use ActiveViewport as last set by SyncCamera, so they are only as
            // current as the last sync.
            Point3D itp = ActiveViewport.ScreenToPlane(x, y, ToPoint3D(origin), ToVector3D(normal));
            return ToPnt3D(itp);
        }

        public PNT3D ScreenToWorld(int x, int y)
        {
            Point3D itp = ActiveViewport.ScreenToWorld(x, y);
            return ToPnt3D(itp);
        }

        /// <summary>
        /// Builds the matrix from the read-only host viewpoint in host units, with no FromCad
        /// conversion.
        /// </summary>
        Matrix4x4 World2Camera()
        {
            Viewpoint v = GetCurrentViewPoint(true);
            Point3D origin = new Point3D(v.Position.X, v.Position.Y, v.Position.Z);
            Rotation3D r = v.Rotation;
            Quaternion rotation = new Quaternion(r.A, r.B, r.C, r.D);
            return new Matrix4x4(origin, rotation);
        }

        public void Release()
        {
            CrLog.WriteLine("CloudworxHandle::Release({0})", _HandleId);
            // Clearing the flag makes the next InitTransform recompute the offset.
            this.mbInitTransform = false;
            this.Dispose();
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // Runs its body only on the first call; later calls do nothing.
            if (!_Disposed)
            {
                _Disposed = true;
                if (isDisposing)
                {
                    CrLog.WriteLine("CloudworxHandle::Dispose({0})", _HandleId);
                    if (mbCloseDocument)
                    {
                        this.ClosePoints();
                        mbCloseDocument = false;
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public CYBBOX GetWorldBox()
        {
            // InitTransform runs first so the transform exists; the visible range is then moved
            // through ApplyTransform into host coordinates.
            InitTransform();
            CYBBOX box = GetPointLoaderRange(true);
            NWApplication.ApplyTransform(ref box);
            return box;
        }

        /// <summary>
        /// Get the bounding box of the visible or loaded points
        /// </summary>
        /// <param name="visibleOnly"></param>
        /// <returns></returns>
        CYBBOX GetPointLoaderRange(bool visibleOnly)
        {
            CYBBOX box = new CYBBOX();
            // Library variable 3 is read for visible points and 7 for loaded points. A non-zero
            // status falls back to a cube from -100 to 100 on each axis.
            if (CwApi.GetVariable((visibleOnly == true) ? 3 : 7,
                ref box) == 0)
            {
            }
            else
            {
                /// default global range
                box.minCorner = new PNT3D(-100, -100, -100);
                box.maxCorner = new PNT3D(100, 100, 100);
            }

            CrLog.WriteLine("BoundingBox MIN {0},{1},{2}, MAX {3},{4},{5}", box.minCorner.x, box.minCorner.y, box.minCorner.z,
                box.maxCorner.x, box.maxCorner.y, box.maxCorner.z);

            return box;
        }

        /// <summary>
        /// Support for NavisWork object selection
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Point GetMousePosition()
        {
            return NWApplication.GetMousePosition();
        }

        public PNT3D PickPoint(int x, int y, int aperture, bool updateToInfoFrm)
        {
            bool visible, pick;
            // Asks the library for a pick only when points are both visible and pickable.
            // Otherwise, or when the pick finds nothing, the screen point is unprojected through
            // ActiveViewport.
            CwApi.GetPickVisible(out visible, out pick);
            if (visible && pick)
            {
                if (mPickRec != null)
                {
                    // A repeated request for the same pixel after a successful pick returns the
                    // cached point without calling the library.
                    if (mPickRec.hasPick != 0 && _SaveX == x && _SaveY == y)
                    {
                        return mPickRec.point;
                    }
                }
                CYPICKPNT pickRec = new CYPICKPNT();
                int viewportId = NWApplication.ActiveViewportId;
                // Status 0 with a hit replaces the cache. The trace line is written only when
                // updateToInfoFrm is false.
                int status = CwApi.PickPoint(viewportId, x, y, aperture, pickRec);
                if (status == 0)
                {
                    if (pickRec.hasPick != 0)
                    {
                        mPickRec = pickRec;
                        _SaveX = x;
                        _SaveY = y;
                        PNT3D pnt3D = new PNT3D(mPickRec.point.x, mPickRec.point.y, mPickRec.point.z);

                        /// dont track the cloudworx internal pick call
                        if (updateToInfoFrm == false)
                            System.Diagnostics.Trace.WriteLine(string.Format("pick : x {0}, y {1} z {2}", mPickRec.point.x, mPickRec.point.y, mPickRec.point.z));
                        return pnt3D;
                    }
                }
            }
            // The fallback point replaces mPickRec, so AddPickPoint then works from the
            // unprojected point.
            PNT3D pnt = this.UnProjectPoint(x, y);

            mPickRec = new CYPICKPNT();
            mPickRec.point = pnt;
            return pnt;
        }

        public void ShowScanWorldExplorerForm()
        {
            // Needs an active view. Afterwards the host returns to select mode.
            if (CwApi.ViewIsActive() != 0)
            {
                CwApi.LaunchScanWorldExplorerDialog(true);
                SetSelectMode();
            }
        }

        public Viewpoint GetCurrentViewPoint(bool pReadOnly)
        {
            // Returns null when there is no host wrapper; callers such as SyncCamera dereference
            // the result directly.
            if (NWApplication != null) return NWApplication.GetCurrentViewPoint(pReadOnly);
            return null;
        }

        public void SetView(Viewpoint viewpoint)
        {
            if (NWApplication != null)
            {
                NWApplication.SetView(viewpoint);
            }
        }

        public void UpdateView()
        {
            // Skipped while closing or without an active view. Exceptions from the host refresh
            // are logged and not rethrown.
            if (NWApplication != null && !Closing && CwApi.ViewIsActive() != 0)
            {
                try
                {
                    NWApplication.UpdateView();
                }
                catch (Exception e)
                {
                    CrLog.WriteLine(e.Message + e.StackTrace);
                }
            }
            else
            {
                CrLog.WriteLine("UpdateView skipped, closing = " + Closing.ToString());
            }
        }

        bool VerifyJse()
        {
            // Returns true, after logging and showing a message, when the active project kind is
            // JSE_PROJECT; callers then return without acting.
            int active = CwApi.ViewIsActive();
            if (active == JSE_PROJECT)
            {
                string msg = "Function is not available in JetStream Experience.";
                CrLog.WriteLine(msg);

                msg = "Function is not supported in JetStream Experience.";
                CrLog.MessageBox(StaticUtility.Title, msg);
                return true;
            }
            return false;
        }

        public void OpenTruSpace()
        {
            if (VerifyJse()) return;
            // Selects the picking tool with TRUSPACE_REOPEN, so the next pick callback reaches
            // AddPickPoint and opens at the picked point.
            CwApi.LaunchTruSpaceSyncDialog();
            NWApplication.SetCustomTool("PickingTool.ADSK");
            NWApplication.CurrentMouseTool = MouseToolFlag.TRUSPACE_REOPEN;
        }

        public void EnablePointSnap()
        {
            // Selects the snap tool and clears the tool flag, so AddPickPoint takes none of its
            // branches.
            NWApplication.SetCustomTool("PointSnapTool.ADSK");
            NWApplication.CurrentMouseTool = MouseToolFlag.NONE;
        }

        public void AddPickPoint(double X, double Y, double Z)
        {
            // The branch is chosen by the current mouse tool. Each branch returns to select mode
            // and resets the tool to NONE, so one pick triggers one action.
            if (NWApplication.CurrentMouseTool == MouseToolFlag.PICK_POINT)
            {
                // PICK_POINT, set by ShowPointInfoForm, opens the point info dialog for the stored
                // pick record.
                CwApi.LaunchPointInfoDialog(mPickRec);
                SetSelectMode();

                NWApplication.CurrentMouseTool = MouseToolFlag.NONE;
            }
            else if (NWApplication.CurrentMouseTool == MouseToolFlag.TRUSPACE_REOPEN)
            {
                SetSelectMode();

                NWApplication.CurrentMouseTool = MouseToolFlag.NONE;
                // The picked point is copied into a fresh PNT3D and passed by reference to
                // TruSpaceOpen.
                PNT3D source = new PNT3D(mPickRec.point.x, mPickRec.point.y, mPickRec.point.z);
                CwApi.TruSpaceOpen(ref source);
            }
            else if (NWApplication.CurrentMouseTool == MouseToolFlag.PICK_CENTER)
            {
                SetSelectMode();
                NWApplication.CurrentMouseTool = MouseToolFlag.NONE;
                // PICK_CENTER passes the single picked point to ToolGetLineDraw with tool -1 and
                // room for 1000 output points. The outputs are not read; ToolApply(-1) then
                // commits.
                PNT3D[] pointsArray = new PNT3D[1];
                pointsArray[0] = new PNT3D(mPickRec.point.x, mPickRec.point.y, mPickRec.point.z);

                int pointCount, ret;
                PNT3D[] points = new PNT3D[1000];
                CwApi.ToolGetLineDraw(-1, 1, pointsArray, points, out pointCount, out ret);

                CwApi.ToolApply(-1);
            }
        }

        public void SaveAsProject()
        {
            StringBuilder sbFilename = new StringBuilder(1024);
            // The dialog is prefilled with the name from GetDefaultFilename. After a successful
            // save, the host model is closed and reopened from the new _LastProjectFile.
            sbFilename.Append(GetDefaultFilename());
            string ext = StaticUtility.Extension.Substring(1);
            int ret = CwUtil.SelectFile(IDS.SaveCloudWorxProject, IDS.CloudWorxProjectm, ext, sbFilename, true, false);
            if (ret == 0)
            {
                if (SaveProject(sbFilename.ToString()))
                {
                    NWApplication.CloseModel();
                    NWApplication.OpenModel(_LastProjectFile);
                }
            }
        }

        private string FixWindowsPathName(string path)
        {
            // Each character that Windows forbids in file names becomes '_'. For example,
            // "Plant:A?" becomes "Plant_A_". Backslash is among them, so a full path becomes a
            // flat name.
            HashSet<char> invalids = new HashSet<char>();
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                invalids.Add(c);
            }

            StringBuilder build = new StringBuilder(path.Length + 1);
            foreach (char c in path)
            {
                build.Append(invalids.Contains(c) ? '_' : c);
            }
            return build.ToString();
        }

        /// <summary>
        /// 1. The function gets default filename from cloudworx.
        /// 2. To prevent Windows' illegal chars from getting into filename, here we replace
        /// Windows illegal filename chars with '_'.
        /// </summary>
        /// <returns></returns>
        string GetDefaultFilename()
        {
            // Example: a source "D:\data\Plant A.LGS" loses its directory and, through the
            // case-insensitive ".lgs" search, its extension, leaving "Plant A".
            int size;
            StringBuilder sbSource = new StringBuilder(1000);
            CwApi.GetPointSources(out size, sbSource, 1000);
            string sourcePath = sbSource.ToString();

            // When the library reports no sources, the buffer is used untrimmed and only the
            // character fix applies.
            if (size > 0)
            {
                int i = sourcePath.LastIndexOf('\\');
                if (i >= 0)
                    sourcePath = sourcePath.Substring(i + 1);
                int j = sourcePath.ToLower().IndexOf(".lgs");
                if (j >= 0)
                    sourcePath = sourcePath.Substring(0, j);
            }
            return FixWindowsPathName(sourcePath);
        }

        void SaveTempFile()
        {
            // Chooses the folder from the document's file name, then its suggested name, then the
            // user's Personal folder. The file is named "~" plus the source name (or a random
            // name) plus the project extension.
            string sourceName = GetDefaultFilename();
            CrLog.WriteLine("PointSource " + sourceName);

            string partPath = Autodesk.Navisworks.Api.Application.ActiveDocument.FileName;
            if (partPath.Length == 0)
                partPath = Autodesk.Navisworks.Api.Application.ActiveDocument.SuggestedFileName;
            if (partPath.Length > 0)
                partPath = System.IO.Path.GetDirectoryName(partPath);
            if (partPath.Length == 0)
                partPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

            // GetRandomFileName without its extension is used only when the source name is empty.
            string randomPathName = System.IO.Path.GetRandomFileName();
            string jetPartName = System.IO.Path.GetFileNameWithoutExtension(randomPathName);
            if (!string.IsNullOrEmpty(sourceName))
            {
                jetPartName = sourceName;
            }
            jetPartName = System.IO.Path.Combine(partPath, "~" + jetPartName + StaticUtility.Extension);
            // SaveProject(string) also sets _LastProjectFile to this path, which callers open
            // right after.
            _ = SaveProject(jetPartName);
        }

        bool IsTempFile(string projectFile)
        {
            // A null or empty path counts as temporary. So does a name starting with '~':
            // "~Site.ext" is temporary, "Site.ext" is not.
            if (string.IsNullOrEmpty(projectFile)) return true;
            string file = System.IO.Path.GetFileName(projectFile);
            if (file[0] == '~') return true;
            return false;
        }

        void PostOpenProject()
        {
            // Points are regenerated first. If the host model is not a project the points are
            // closed, and a viewpoint without a focal distance triggers zoom to all.
            this.RegeneratePoint();

            if (!IsOpenCloudWorxProj())
                ClosePoints();

            Viewpoint vp = GetCurrentViewPoint(true);
            if (vp.HasFocalDistance == false)
                NWApplication.ZoomAll();
        }

        bool VerifyClose(bool forceSave)
        {
            // Returns true at once with no active view. With unsaved content, the user is asked to
            // save: Yes saves and continues only if the save succeeds, No continues, and Cancel
            // stops.
            int active = CwApi.ViewIsActive();
            if (active != 0)
            {
                bool canContinue = true;
                if (CwApi.ContentChanged() != 0)
                {
                    string str = CwUtil.RscGetString(IDS.CloudWorxWarning);
                    string strMessage = CwUtil.RscGetString(IDS.SaveChanges);
                    // With forceSave the dialog offers only Yes and No, and the points are left
                    // open for the caller to close.
                    DialogResult result = MessageBox.Show(strMessage, str, (forceSave == true) ? MessageBoxButtons.YesNo : MessageBoxButtons.YesNoCancel);
                    if (result == DialogResult.Yes)
                        canContinue = SaveProject(false);
                    else if (result == DialogResult.Cancel)
                        canContinue = false;
                }
                // Points are closed here only for an ordinary close that was not cancelled.
                if (canContinue && forceSave == false)
                {
                    ClosePoints();
                }
                return canContinue;
            }
            return true;
        }

        public bool SaveProject(bool isHostSave)
        {
            // A temporary or missing path goes through the file dialog; otherwise the project is
            // saved in place.
            if (IsTempFile(_LastProjectFile))
            {
                return SaveProjectAs(isHostSave);
            }
            return SaveProject(_LastProjectFile);
        }

        public bool SaveProjectAs(bool isHostSave)
        {
            StringBuilder sbFilename = new StringBuilder(1024);
            string ext = StaticUtility.Extension.Substring(1);
            // A non-zero SelectFile result means no file was chosen.
            int ret = CwUtil.SelectFile(IDS.SaveCloudWorxProject, IDS.CloudWorxProjectm, ext, sbFilename, true, false);
            if (ret != 0)
            {
                // For a host save of a UDS project, the library still saves, into a throwaway temp
                // file that is deleted right away, and true is returned.
                if (isHostSave && IsUds())
                {
                    string jetPartName = System.IO.Path.GetTempFileName();
                    CwApi.SaveProject(jetPartName);
                    System.IO.File.Delete(jetPartName);
                    CrLog.WriteLine("Changes to clipping and color mapping have been saved to JetStream Workspace.");
                    return true;
                }
                return false;
            }
            return SaveProject(sbFilename.ToString());
        }

        bool LoadProject(  string fileName)
        {
            // A non-zero status is a failure. The callback is installed before InitTransform, and
            // InitTransform reads the visible range of the project just loaded.
            int ret = CwApi.LoadProject(fileName);
            if (ret != 0)
            {
                return false;
            }
            AddNewProjectCallback();
            InitTransform();
            
            return true;
        }

        void DeleteTempProject(string fileName)
        {
            // Deletes only files whose name starts with '~'. Errors are swallowed and logged only
            // when a deletion was attempted.
            bool bDelete = false;
            try
            {
                System.IO.FileInfo jetPartFile = new System.IO.FileInfo(fileName);
                bDelete = (jetPartFile.Name[0] == '~') && this.IsTempFile(jetPartFile.Name);
                if (bDelete)
                {
                    jetPartFile.Delete();
                }
            }
            catch
            {
                if (bDelete)
                    CrLog.WriteLine("Fail to delete temp JP file.");
            }
        }

        bool SaveProject(string projectFile)
        {
            // The path is recorded before the save, whatever its status, so later IsTempFile
            // checks and saves use it. The clash file is written next to the project first.
            _LastProjectFile = projectFile;
            /// save the associated clash file
            SaveClashFile(projectFile);
            return CwApi.SaveProject(projectFile) == 0;
        }

        void ClosePoints()
        {
            // Closing is raised first so drawing and view updates stop during the close. Errors
            // from CloseClashTool are ignored so the close still goes ahead.
            CrLog.WriteLine("Close project " + (string.IsNullOrEmpty(_LastProjectFile) ? "" : _LastProjectFile));
            Closing = true;
            try
            {
                CloseClashTool();
            }
            catch (Exception)
            {
            }
            // If the library refuses to close, Closing stays true, and the path, the callback and
            // the license are kept.
            if (CwApi.CloseDocument(_documentID) != 0)
            {
                CrLog.WriteLine("Cannot force close document. There may be dialog or modeling view open.");
            }
            else
            {
                ClearProjectCallback();
                _LastProjectFile = null;
                CloudWorxUtils.UnloadLicense();
                Closing = false;
            }
        }

        bool ImportMsView(string connectionName)
        {
            // The license is loaded even when a view already exists. A document is created only
            // when none is active.
            if (CloudWorxUtils.LoadLicense() == 0) return false;
            // Recorded before import, because the import itself changes whether a view is active.
            bool haveView = CwApi.ViewIsActive() != 0;
            if (CwApi.ViewIsActive() == 0)
            {
                if (CwApi.CreateDocument(_documentID) != 0)
                {
                    CloudWorxUtils.UnloadLicense();
                    return false;
                }
            }

            double length = -1;
            double modelUnit = length;  /// -1 : use default model space unit
            SCyRgdBdyTxf rgdBdyTxf = new SCyRgdBdyTxf(0);
            int ret = CwApi.ImportModelSpaceView(connectionName, ref modelUnit, ref rgdBdyTxf);
            if (ret != 0)
            {
                CloudWorxUtils.UnloadLicense();
                return false;
            }
            // The length scale after import is stored in the library profile under "NavisWorks",
            // "Scale".
            length = CwApi.GetLengthScale();
            CwApi.SetProfileDouble(0, "NavisWorks", "Scale", length);

            AddNewProjectCallback();
            InitTransform();
            length = CwApi.GetLengthScale();
            // A first import saves a temporary "~" project and opens it in the host. An import
            // into an existing view only regenerates points.
            if (haveView == false)
            {
                ///Update the unit scale after update the model space unit.
                SaveTempFile();
                // SaveTempFile has just set _LastProjectFile through SaveProject.
                NWApplication.OpenModel(_LastProjectFile);
                PostOpenProject();
            }
            else
            {
                RegeneratePoint();
            }
            return true;
        }

        public bool ViewIsActive()
        {
            // Any non-zero project kind counts as active.
            return CwApi.ViewIsActive() != 0;
        }

        public bool ImportJetStream()
        {
            // Each importer passes an extension string as the connection name to ImportMsView.
            return ImportMsView(".jet");
        }

        public bool ImportGeoCloud()
        {
            return ImportMsView(".rcs");
        }

        public bool ImportPtx()
        {
            return ImportMsView(".ptx");
        }

        public bool ImportReg()
        {
            return ImportMsView(".reg");
        }

        public bool ImportLgs()
        {
            return ImportMsView(".lgs");
        }

        public bool ImportCyEnt()
        {
            return ImportMsView(".cye");
        }

        public bool IsUds()
        {
            // True when the active project kind is either UDS_PROJECT or JSE_PROJECT.
            return (CwApi.ViewIsActive() == UDS_PROJECT || CwApi.ViewIsActive() == JSE_PROJECT);
        }

        public void UpdateClipping()
        {
            // Calls the host refresh directly, without the Closing and active-view checks of
            // UpdateView.
            NWApplication.UpdateView();
        }

        public void ShowClippingManager()
        {
            // Opens the clipping dialog only when a view is active.
            if (CwApi.ViewIsActive() != 0)
            {
                CwApi.LaunchClippingDialogEx(true, true);
            }
        }

        public void ShowPointInfoForm()
        {
            if (CwApi.ViewIsActive() != 0)
            {
                // Selects the picking tool with PICK_POINT, so the next pick reaches AddPickPoint
                // and opens the point info dialog.
                NWApplication.SetCustomTool("PickingTool.ADSK");
                NWApplication.CurrentMouseTool = MouseToolFlag.PICK_POINT;
            }
        }

        public void ShowColorMapping()
        {
            if (CwApi.ViewIsActive() != 0)
            {
                // The view is refreshed only when the dialog returns 0.
                if (CwApi.LaunchColorMapDialogEx(false) == 0)
                    UpdateView();
            }
        }

        public bool IsOpenCloudWorxProj()
        {
            try
            {
                // Any exception from the host wrapper is reported as false.
                return NWApplication.IsOpenCloudWorxProj();
            }
            catch { }
            return false;
        }

        public void HideOutSide()
        {
            // HideOutSide and HideInSide select the same host tool and differ only in the flag it
            // reads.
            NWApplication.SetCustomTool("ClippingHideInOut.ADSK");
            NWApplication.CurrentMouseTool = MouseToolFlag.HIDE_OUTSIDE;
        }

        public void HideInSide()
        {
            NWApplication.SetCustomTool("ClippingHideInOut.ADSK");
            NWApplication.CurrentMouseTool = MouseToolFlag.HIDE_INSIDE;
        }

        public MouseToolFlag CurrentMouseTool
        {
            // Pass-through to the host wrapper's tool flag.
            get
            {
                return NWApplication.CurrentMouseTool;
            }
            set
            {
                NWApplication.CurrentMouseTool = value;
            }
        }

        public void DefineLimitBox()
        {
            // The limit box tool reads LIMIT_BOX from the tool flag.
            NWApplication.SetCustomTool("ClippingLimitBox.ADSK");
            NWApplication.CurrentMouseTool = MouseToolFlag.LIMIT_BOX;
        }

        public void ShowPreferencesForm()
        {
            if (CwApi.ViewIsActive() != 0)
            {
                // The dialog mode depends on IsUds; the same preference also chooses the mode in
                // LaunchSnapHide.
                int mode = (IsUds()) ? 2 : 6;
                if (CwApi.LaunchPreferencesDialogEx(mode, 0) == 0)
                {
                    this.UpdateView();
                }
            }
        }

        public void ChangeJetServer()
        {
            // After the connection dialog, the first server's name (at most 80 characters), port
            // and port type are read back and logged.
            CwApi.LaunchManageConnections(1);
            StringBuilder sName = new StringBuilder(80);
            int iPort, iPortType;
            CwApi.GetServerAndPort(0, sName, 80, out iPort, out iPortType);
            CrLog.WriteLine("CyENT Server = ({0}, {1}, {2})", sName.ToString(), iPort, iPortType);
        }

        public bool ImportMultiStation()
        {
            // The current project is closed first, as in OpenProject(); a Cancel stops the import.
            if (!VerifyClose(false)) return false;
            NWApplication.CloseModel();

            return ImportMsView(".xml");
        }

        public void ShowPointSourceInfo()
        {
            // Refused for JSE_PROJECT and skipped without an active view.
            if (VerifyJse()) return;
            if (CwApi.ViewIsActive() != 0)
            {
                CwApi.LaunchPointSourceManagerDialog();
            }
        }

        public void ShowCycloneDB()
        {
            CwApi.LaunchDbConfigDialog();
        }

        public void SetSelectMode()
        {
            // Returns the host to its select tool.
            NWApplication.ToolMode = Tool.Select;
        }

        public void ApplyClippingByBox(PNT3D p1, PNT3D p2)
        {
            /// 4 points define the limit box: a corner and one point along each axis
            Point3D np1 = CloudworxHandle.ToPoint3D(p1);
            Point3D np2 = CloudworxHandle.ToPoint3D(p2);

            // Boxes whose corners are less than 0.1 apart are ignored. For example, (0,0,0) and
            // (0.05,0.05,0) are 0.07 apart.
            if ((np1 - np2).Length < 0.1) return;

            PNT3D[] corners = new PNT3D[4];
            corners[0] = new PNT3D(p1.x, p1.y, p1.z);
            corners[1] = new PNT3D(p2.x, p1.y, p1.z);
            corners[2] = new PNT3D(p1.x, p2.y, p1.z);
            corners[3] = new PNT3D(p1.x, p1.y, p2.z);

            // The view is refreshed only when the library accepts the box.
            if (CwApi.ClipLimitBox(corners) == 0)
                UpdateView();
        }

        unsafe IList<Point3D> ConvertPoints(int numPt, IntPtr pVertices)
        {
            // Copies numPt native PNT3D values into a managed list. With zero points nothing is
            // read or freed and an empty list comes back.
            IList<Point3D> list = new List<Point3D>();
            if (numPt != 0)
            {
                PNT3D* vertices = (PNT3D*)pVertices.ToPointer();
                for (int i = 0; i < numPt; i++)
                {
                    list.Add(new Point3D(vertices[i].x, vertices[i].y, vertices[i].z));
                }
                // The native buffer is freed only after every point has been copied.
                CwUtil.FreeMem(ref pVertices);
            }
            return list;
        }

        /// <summary>
        /// Thread safe query points
        /// Multi-threads calling point store can cause exception
        /// Sync all call to QueryPoints
        /// </summary>
        /// <param name="corners"></param>
        /// <param name="maxPointCount"></param>
        /// <returns></returns>
        public IList<Point3D> QueryPointsByBox(PNT3D[] corners, int maxPointCount)
        {
            int numPts;
            IntPtr pVertices;

            /// cloudworx lib is not thread safe, multiple queries can cause it to throw
            /// so take a lock
            try
            {
                lock (locker)
                {
                    CwApi.SelectByLimitBox(corners, true, maxPointCount, out numPts, out pVertices);
                }
            }
            catch
            {
                CrLog.WriteLine("Failed SelectByLimitBox");
                return null;
            }
            // Conversion and freeing run outside the lock, on memory already owned by this call.
            // An exception in the query returns null, so callers must check for null.
            return ConvertPoints(numPts, pVertices);
        }

        public IList<Point3D> QueryPointsByBox(Point3D[] minbox, double tol)
        {
            /// The Axis-Aligned Bounding Box (AABB) is defined
            /// so that P1(x1, y1, z1) is associated with the min(x,y,z) values
            /// and P2(x2, y2, z2) is associated with the max(x,y,z) values of a rectangle bounding box.
            /// see CwApi:SelectByLimitBox
            double minX = minbox[0].X, maxX = minX;
            double minY = minbox[0].Y, maxY = minY;
            double minZ = minbox[0].Z, maxZ = minZ;

            // Starts at index 0 again, which is harmless because min and max already hold that
            // point.
            for (int i = 0; i < minbox.Length; i++)
            {
                minX = Math.Min(minX, minbox[i].X);
                minY = Math.Min(minY, minbox[i].Y);
                minZ = Math.Min(minZ, minbox[i].Z);

                maxX = Math.Max(maxX, minbox[i].X);
                maxY = Math.Max(maxY, minbox[i].Y);
                maxZ = Math.Max(maxZ, minbox[i].Z);
            }
            // Grows the box by tol on every side. Points (0,0,0) and (2,1,3) with tol 0.5 give min
            // (-0.5,-0.5,-0.5) and max (2.5,1.5,3.5).
            minX -= tol;
            minY -= tol;
            minZ -= tol;
            maxX += tol;
            maxY += tol;
            maxZ += tol;

            Point3D min = new Point3D(minX, minY, minZ);
            Point3D max = new Point3D(maxX, maxY, maxZ);
            // A box can be this small only when all points coincide and tol is close to zero; null
            // is then returned without a query.
            if (min.DistanceTo(max) < 0.00001)
            {   // do not query empty box
                return null;
            }
            PNT3D[] corners = new PNT3D[4];
            corners[0] = new PNT3D(minX, minY, minZ);
            corners[1] = new PNT3D(maxX, minY, minZ);
            corners[2] = new PNT3D(minX, maxY, minZ);
            corners[3] = new PNT3D(minX, minY, maxZ);
            // This overload caps the query at 10000 points.
            return QueryPointsByBox(corners, 10000);
        }
        public IList<PNT3D> QueryPointsByBox(PNT3D min, PNT3D max, int maxPointCount)
        {
            /// The Axis-Aligned Bounding Box (AABB) is defined
            /// so that P1(x1, y1, z1) is associated with the min(x,y,z) values
            /// and P2(x2, y2, z2) is associated with the max(x,y,z) values of a rectangle bounding box.
            /// see CwApi:SelectByLimitBox
            PNT3D[] corners = new PNT3D[4];
            corners[0] = new PNT3D(min.x, min.y, min.z);
            corners[1] = new PNT3D(max.x, min.y, min.z);
            corners[2] = new PNT3D(min.x, max.y, min.z);
            corners[3] = new PNT3D(min.x, min.y, max.z);

            // A null result passes straight through. Each point is moved by ApplyTransform into
            // host-local coordinates.
            IList<Point3D> list = QueryPointsByBox(corners, maxPointCount);
            if (list == null) return null;
            List<PNT3D> pnts = new List<PNT3D>();

            for (int i = 0; i < list.Count; i++)
            {
                PNT3D pnt = ToPnt3D(list[i]);
                NWApplication.ApplyTransform(ref pnt);

                pnts.Add(pnt);
            }
            return pnts;
        }

        public IList<Point3D> QueryPointsByBox2(Point3D min, Point3D max, int maxPointCount)
        {
            PNT3D[] corners = new PNT3D[4];
            corners[0] = new PNT3D(min.X, min.Y, min.Z);
            corners[1] = new PNT3D(max.X, min.Y, min.Z);
            corners[2] = new PNT3D(min.X, max.Y, min.Z);
            corners[3] = new PNT3D(min.X, min.Y, max.Z);

            // Unlike the PNT3D overload, points come back in library coordinates with no
            // transform.
            return QueryPointsByBox(corners, maxPointCount);
        }

        public void DeflateBox()
        {
            // Scaling by 1/1.2 reverses one InflateBox step, so an inflate followed by a deflate
            // restores the box size.
            CwApi.InflateLimitBox(1.0 / 1.2);
            UpdateView();
        }

        public void InflateBox()
        {
            CwApi.InflateLimitBox(1.2);
            UpdateView();
        }

        public void ApplyClippingByRectangle(int x1, int y1, int x2, int y2, bool hideInside)
        {
            int viewportId = NWApplication.ActiveViewportId;
            int[] pCorners = new int[4];
            pCorners[0] = x1;
            pCorners[1] = y1;
            pCorners[2] = x2;
            pCorners[3] = y2;
            // The corners are given as x1, y1, x2, y2 in screen pixels. hideInside selects mode
            // 0, otherwise mode 1.
            CwApi.ClipFence(viewportId, (hideInside) ? 0 : 1, 1, 2, pCorners);
            NWApplication.UpdateView();
        }

        public void SliceClipping(MouseToolFlag tool)
        {
            // The caller picks the slice or section flag, which GetAxis and GetClippingNormal then
            // read.
            NWApplication.SetCustomTool("ClippingSlice.ADSK");
            NWApplication.CurrentMouseTool = tool;
        }

        public void SectionClipping(MouseToolFlag tool)
        {
            NWApplication.SetCustomTool("ClippingSection.ADSK");
            NWApplication.CurrentMouseTool = tool;
        }

        public PNT3D UnProjectPoint(int x, int y)
        {
            // Unprojects through ActiveViewport; PickPoint uses it as its fallback.
            Point3D itp = ActiveViewport.ScreenToWorld(x, y);
            return ToPnt3D(itp);
        }

        public void ApplyClipping(PNT3D origin1, PNT3D origin2, PNT3D normal)
        {
            Point3D p1 = new Point3D(origin1.x, origin1.y, origin1.z);
            Point3D p2 = new Point3D(origin2.x, origin2.y, origin2.z);
            // The slice is centred between the two points, and its thickness is their distance
            // along the normal. For p1 (0,0,0), p2 (0,0,4) and normal (0,0,1): origin (0,0,2),
            // thickness 4. Points offset only across the normal give 0, and nothing is clipped.
            Point3D origin = p1 + 0.5 * (p2 - p1);
            Vector3D nor = new Vector3D(normal.x, normal.y, normal.z);
            double thickness = Math.Abs((p2 - p1).Dot(nor));
            CrLog.WriteLine("Slice Thickness " + thickness.ToString());
            if (thickness > 0)
            {
                PNT3D pnt = new PNT3D(origin.X, origin.Y, origin.Z);
                CwApi.ClipSlice(ref pnt, ref normal, thickness);
                NWApplication.UpdateView();
            }
        }

        public void MoveActiveSlice(bool isForward)
        {
            // true maps to 1 and false to 0 for the library.
            CwApi.ClipSliceForward((isForward == true) ? 1 : 0);
            NWApplication.UpdateView();
        }

        public void ResetClipping()
        {
            // Clears clipping with argument 0 and refreshes the host directly.
            CwApi.ClearClipping(0);
            NWApplication.UpdateView();
        }

        public void ApplyClippingByHalfSpace(PNT3D origin, PNT3D normal)
        {
            // Both points are passed by reference to the library.
            CwApi.ClipSection(ref origin, ref normal);
            NWApplication.UpdateView();
        }

        public void CloseTruSpace()
        {
            // After closing, the host camera is switched to orthographic through CameraOff.
            CwApi.TruSpaceClose();
            CameraOff();
        }

        public void CloseKeyPlan()
        {
            if (VerifyJse()) return;
            CwApi.KeyPlanClose();
        }

        public void OpenKeyPlan()
        {
            if (VerifyJse()) return;
            // The sync dialog is opened before the key plan.
            CwApi.LaunchTruSpaceSyncDialog();
            CwApi.KeyPlanOpen();
        }

        public void SyncToggle()
        {
            if (VerifyJse()) return;
            int sync = 0;
            double time = 0.0;
            // Reads the sync state of view 0, then writes 1 - sync: 0 becomes 1 and 1 becomes 0,
            // keeping the time.
            CwApi.TruSpaceGetSyncState(0, ref sync, ref time);
            CwApi.TruSpaceSetSyncState(0, 1 - sync, time);
        }

        public void ShowHideTruspace()
        {
            if (VerifyJse()) return;

            // Passes 0 as the visibility argument.
            CwApi.TruSpaceSetVisible(0);
        }

        public bool GetTruSpaceVisible()
        {
            int bOpen = 0, bAvailable = 0;
            CwApi.TruSpaceGetVisible(ref bOpen, ref bAvailable);
            // True only when the library reports it both open and available.
            return (bOpen != 0 && bAvailable != 0);
        }

        static public void SetCameraOff()
        {
            try
            {
                // Works through the global handle. A perspective view becomes orthographic with a
                // height from GetImageSizeHeight; ActiveViewport.IsOrtho is set to false whatever
                // the view was. Any exception is swallowed.
                Viewpoint view = StaticUtility.GlobalCWorxHnd.GetCurrentViewPoint(false);
                StaticUtility.GlobalCWorxHnd.ActiveViewport.IsOrtho = false;

                if (view != null && view.Projection == ViewpointProjection.Perspective)
                {
                    view.Projection = ViewpointProjection.Orthographic;
                    view.HeightField = StaticUtility.GlobalCWorxHnd.GetImageSizeHeight(view);
                    StaticUtility.GlobalCWorxHnd.SetView(view);
                }
            }
            catch
            {

            }
        }

        public void CameraOff()
        {
            // Refreshes after the switch, subject to UpdateView's checks.
            SetCameraOff();
            UpdateView();
        }

        public void ShowSmartPickView()
        {
            if (this.ViewIsActive())
            {
                // Sets the host tool through the global handle before launching the library view.
                StaticUtility.GlobalCWorxHnd.NWApplication.SetCustomTool("SmartPickTool.ADSK");
                CwApi.LaunchSmartView();
            }
        }

        public void DefectReport()
        {
            // The title joins StaticUtility.Title and the host product name with " + ".
            string title = StaticUtility.Title + " + " + NWApplication.ProductName;
            CwApi.DefectReportV(title, 1002, "roamer.exe");
        }

        public void SetDensityLevel(DensityMode densityMode)
        {
            // The enum value is passed as an int for every view (-1).
            CwApi.SetDensityLevel(-1, (int)densityMode);
            NWApplication.UpdateView();
        }

        public void TogglePointVisibility()
        {
            bool bVisible, bPickable;
            CwApi.GetPickVisible(out bVisible, out bPickable);
            // Flips visibility and keeps pickability.
            CwApi.PutPickVisible(bVisible == false, bPickable);
            NWApplication.UpdateView();
        }

        public void TogglePointSnap()
        {
            bool bVisible, bPickable;
            CwApi.GetPickVisible(out bVisible, out bPickable);
            // Flips pickability and keeps visibility.
            CwApi.PutPickVisible(bVisible, bPickable == false);
            NWApplication.UpdateView();
        }

        public void TogglePointSilhouette()
        {
            if (CwApi.SupportSilhouette() != 0)
            {
                // Any non-zero mode switches to 0, and 0 switches to 1.
                int val = CwApi.GetSilhouetteMode();
                int mode;
                if (val != 0)
                    mode = 0;
                else
                    mode = 1;
                CwApi.SetSilhouetteMode(mode);
                NWApplication.UpdateView();
            }
            else
            {
                int prop = CwApi.QueryPropertyTypes();
                // When silhouette is unsupported, the bit 8 in the property-type mask chooses
                // which message is shown.
                if ((prop & 8) == 0)
                    MessageBox.Show(CwUtil.RscGetString(IDS.SilhouetteNANoNormal));
                else
                    MessageBox.Show(CwUtil.RscGetString(IDS.SilhouetteNACyclone95));
            }
        }

        public bool GetPcVisible()
        {
            bool visible, pick;
            CwApi.GetPickVisible(out visible, out pick);
            return visible;
        }

        public bool GetPcPickable()
        {
            bool visible, pick;
            CwApi.GetPickVisible(out visible, out pick);
            return pick;
        }

        public int GetPcSilhouette()
        {
            // Returns -1 when unsupported, otherwise the library's mode.
            if (CwApi.SupportSilhouette() == 0)
                return -1;
            return CwApi.GetSilhouetteMode();
        }

        public void RegeneratePoint()
        {
            // Invalidates loading and the view for every view (-1), then refreshes through
            // UpdateView.
            CwApi.InvalidateLoad(-1, IntPtr.Zero);
            CwApi.InvalidateView(-1);
            UpdateView();
        }

        public void LaunchSnapHide()
        {
            // The mode depends on IsUds, as in ShowPreferencesForm, with 1 as the second argument.
            int mode = (IsUds()) ? 2 : 7;
            if (CwApi.LaunchPreferencesDialogEx(mode, 1) == 0)
                UpdateView();
        }

        public void ColorMode(Colormodeltype colorMode)
        {
            // Any value other than rgb selects intensity.
            if (colorMode == Colormodeltype.rgb)
            {
                CwApi.SetColorMode("rgb");
            }
            else
            {
                CwApi.SetColorMode("intensity");
            }
            UpdateView();
        }

        const string HELP_URL = "https://rcdocs.selviza.com/cloudworx/latest/help-cloudworx";
        public void CwHelp()
        {
            // Hands the help page constant to Process.Start.
            System.Diagnostics.Process.Start(HELP_URL);
        }

        public void LaunchAboutDialog()
        {
            // Opens the library's about dialog.
            CwApi.LaunchAboutDialogEx(0, 1);
        }

        public void NotSupportMessage()
        {
            // Shows the resource message in a box titled StaticUtility.Title.
            string strNotSupport = CwUtil.RscGetString(IDS.JetNotSupported);
            CrLog.MessageBox(StaticUtility.Title, strNotSupport);
        }

        /// <summary>
        /// Request cloudworx to draw its points
        /// </summary>
        /// <param name="drawPointsInterface"></param>
        public unsafe void DrawPoints(IDrawPoints drawPointsInterface)
        {
            // Nothing is drawn while a close is in progress.
            if (Closing)
            {
                return;
            }

            int viewportId = NWApplication.ActiveViewportId;
            bool interactive = NWApplication.ActiveView.IsInteractive;

            // HidePoints skips only the library batches; highlight points below are still drawn.
            if (HidePoints == false)
            {
                int cyInteractive = interactive ? 258 : 257;
                // The draw code differs for interactive and final frames. Batches are pulled until
                // one has zero points; retStatus is not consulted.
                if (CwApi.OnBeginDraw(viewportId, cyInteractive) == 0)
                {
                    int totalPointDraw = 0;
                    for (; ; )
                    {
                        int numPoint;
                        IntPtr pVertices;
                        IntPtr pColors;
                        int retStatus = CwApi.MoveNextBatch(viewportId, out numPoint, out pVertices, out pColors);
                        totalPointDraw += numPoint;
                        if (numPoint > 0)
                        {
                            DrawDPoints(drawPointsInterface, numPoint, pVertices, pColors);
                        }
                        else
                        {
                            break;
                        }
                    }
                    string log = string.Format("DrawPoints render {0} points", totalPointDraw);
                    LogMessage(log);
                }
            }

            if (mHilightPoints != null && mHilightPoints.Length > 0)
            {   /// draw hilight points
                // Three doubles per point, so a 9-element buffer holds 3 points.
                int numPoint = mHilightPoints.Length / 3;
                uint[] colors = new uint[numPoint];

                System.Drawing.Color c = StaticUtility.GlobalCWorxHnd.mHighLightOption.PointColor;
                // Packs the color with red in the low byte. Red (255,0,0) gives 0x000000FF, and
                // DrawDPoints then adds the 0xFF000000 high byte.
                uint color = ((uint)c.B << 16) + ((uint)c.G << 8) + c.R;

                for (int i = 0; i < numPoint; i++)
                {
                    colors[i] = color;
                }

                // Both arrays are pinned so their addresses stay valid during DrawDPoints.
                fixed (double* p = &mHilightPoints[0])
                {
                    fixed (uint* j = &colors[0])
                    {
                        IntPtr p1 = new IntPtr((void*)p);
                        IntPtr p2 = new IntPtr((void*)j);
                        DrawDPoints(drawPointsInterface, numPoint, p1, p2);
                    }
                }
            }
        }

        unsafe void DrawDPoints(IDrawPoints drawPointsInterface,
            int numPoint, IntPtr ptrPoints, IntPtr ptrColors)
        {
            // The shared chunk buffers are created once, on first use.
            if (_ChunkFloatPoints == null)
            {
                _ChunkFloatPoints = new float[3 * _ChunkSize];
            }
            if (_ChunkColors == null)
            {
                _ChunkColors = new uint[_ChunkSize];
            }

            uint* colors = (uint*)ptrColors.ToPointer();
            for (int startId = 0; startId < numPoint; startId += _ChunkSize)
            {
                // The last chunk may be short. For 1200 points the chunks are 500, 500 and 200.
                int len = (startId + _ChunkSize > numPoint) ? numPoint - startId : _ChunkSize;

                // Converts this slice of the source points into host floats in the shared buffer.
                this.NWApplication.ApplyTransform(len, startId, ptrPoints, _ChunkFloatPoints);

                // ORing 0xFF000000 sets the high byte of every color before drawing.
                for (int i = 0; i < len; i++)
                    _ChunkColors[i] = colors[startId + i] | 0xFF000000;


                fixed (float* pPts = _ChunkFloatPoints)
                {
                    fixed (uint* pColors = _ChunkColors)
                    {
                        IntPtr p1 = new IntPtr((void*)pPts);
                        IntPtr p2 = new IntPtr((void*)pColors);
                        // The host draws at most _ChunkSize points per call.
                        drawPointsInterface.DrawFloatPoints(len, p1, p2);
                    }
                }
            }
        }

        public void OverlayRenderModel(View view, Graphics graphics)
        {
            // Rendering is delegated to ScanWorldService.
            ScanWorldService.OverlayRenderModel(view, graphics);
        }

        public bool HidePoints
        {
            get
            {
                // False when no view is active; otherwise the inverse of the library's visibility
                // flag.
                if (CwApi.ViewIsActive() != 0)
                {
                    bool bVisible, bPickable;
                    CwApi.GetPickVisible(out bVisible, out bPickable);
                    return (bVisible == false);
                }
                return false;
            }
        }

        public void SetPointsVisible(bool bVisible)
        {
            if (CwApi.ViewIsActive() != 0)
            {
                bool bVisibleVal, bPickable;
                CwApi.GetPickVisible(out bVisibleVal, out bPickable);
                // Writes only when visibility differs, and keeps pickability.
                if (bVisibleVal != bVisible)
                {
                    /// only change the visiblity mode
                    CwApi.PutPickVisible(bVisible, bPickable);
                }
            }
        }

        public PNT3D XDir
        {
            get
            {
                // ViewDir × Z. A view direction (0,1,0) gives (1,0,0). Looking straight along Z
                // gives a zero vector.
                Vector3D vector = ActiveViewport.ViewDir.Cross(Vector3D.ZAxis);
                return ToPnt3D(vector);
            }
        }

        void AddNewProjectCallback()
        {
            // The delegate is made once, bound to the handle that first loads a project, and
            // reused afterwards.
            if (_DelegateCloudWorxCallback == null)
            {
                _DelegateCloudWorxCallback = new DocumentCallback(OnCloudWorxCallback);
                _DelegateHolder = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(_DelegateCloudWorxCallback);
            }
            // Re-registered on every load or import, so each new library document calls back.
            CwApi.SetDocumentCallback((DocumentCallback)_DelegateCloudWorxCallback, (IntPtr)0);
        }

        static void ClearProjectCallback()
        {
            // A null function pointer stops the library from calling back after a close.
            CwApi.SetDocumentCallback((IntPtr)0, (IntPtr)0);
        }

        public int OnCloudWorxCallback(int cbType, ref DCB_Data cbData)
        {
            // Returns 0 for each handled type and -1 for any other. Most branches act on the
            // global handle; the pick, limit-box-hide-all and multiline branches use this handle
            // or route through it.
            switch (cbType)
            {
                case DCB_SCENE_CHANGE:
                    {
                        StaticUtility.GlobalCWorxHnd.RegeneratePoint();
                        return 0;
                    }
                case DCB_CONTENT_CHANGE:
                    {
                        StaticUtility.GlobalCWorxHnd.UpdateView();
                        return 0;
                    }
                case DCB_VARIABLE_CHG:
                    {
                        StaticUtility.GlobalCWorxHnd.UpdateView();
                        return 0;
                    }
                case DCB_ALIGN_VIEW:
                    {
                        // Six doubles: a direction and an image centre, passed without unit
                        // conversion.
                        Point3D targetDir = new Point3D(cbData.dlist[0], cbData.dlist[1], cbData.dlist[2]);
                        Point3D imageCenter = new Point3D(cbData.dlist[3], cbData.dlist[4], cbData.dlist[5]);

                        ScanWorldService.OnAlignView(targetDir, imageCenter);
                        return 0;
                    }
                case DCB_TOOL_PICK_POINT:
                    {
                        // Pick point and pick centre share AddPickPoint, where the current mouse
                        // tool picks the action.
                        AddPickPoint(cbData.dlist[0], cbData.dlist[1], cbData.dlist[2]);
                        return 0;
                    }
                case DCB_TOOL_PICK_CENTER:
                    {
                        AddPickPoint(cbData.dlist[0], cbData.dlist[1], cbData.dlist[2]);
                        return 0;
                    }
                case DCB_TOOL_MEASURE:
                    {
                        return 0;
                    }
                case DCB_VIEW_CHANGE:
                    {
                        // The height is read before conversion. Only the first six values go
                        // through ToCad; values 6 to 8 and the height keep library units.
                        double height = cbData.dlist[9];

                        /// TruSpaceSource only use
                        TruSpaceSink sink = new TruSpaceSink();
                        for (int i = 0; i < 6; i++)
                            NavisworksApplication.ToCad(ref cbData.dlist[i]);

                        sink.OnCameraChange(new Point3D(cbData.dlist[0], cbData.dlist[1], cbData.dlist[2]),
                            new Point3D(cbData.dlist[3], cbData.dlist[4], cbData.dlist[5]),
                            new Point3D(cbData.dlist[6], cbData.dlist[7], cbData.dlist[8]),
                            height);

                        return 0;
                    }
                case DCB_CLIPPING_CHANGE:
                    {
                        StaticUtility.GlobalCWorxHnd.UpdateClipping();
                        return 0;
                    }
                case DCB_ALIGN_TO_SCANNER:
                    {
                        Point3D scannerWorldPosition = new Point3D(cbData.dlist[0], cbData.dlist[1], cbData.dlist[2]);
                        NavisworksApplication.ToCad(ref scannerWorldPosition);
                        // The position is converted to CAD units; the rotation and far clip
                        // distance are passed unconverted.
                        Quaternion cameraRotation = new Quaternion(cbData.dlist[3], cbData.dlist[4],
                            cbData.dlist[5], cbData.dlist[6]);

                        double farCP = cbData.dlist[7];
                        ScanWorldService.OnAlignToScanner(scannerWorldPosition, cameraRotation, farCP);

                        return 0;
                    }
                case DCB_REMOVE_ALL_SCANS:
                    {
                        ScanWorldService.RemoveAll();
                        StaticUtility.GlobalCWorxHnd.UpdateView();
                        return 0;
                    }
                case DCB_HIDE_SCAN:
                    {
                        // Values 5 to 8, and value 2 below, are converted to CAD units; values 0,
                        // 1, 3 and 4 are not. This branch and DCB_ADD_SCAN_FOV differ only in
                        // removing rather than adding the entity.
                        for (int i = 5; i < 9; i++)
                            NavisworksApplication.ToCad(ref cbData.dlist[i]);

                        /// Due to the below fix in external point store API implementation
                        /// CY-14029: PointStore::BoxTstMake generates incorrect results
                        /// boxTestData::minVertex.z now set to m_ps.minCorner.z instead mistakenly as
                        /// m_ps.maxCorner.z
                        /// So we convert just this minVertex dlist[2] to cad axis instead of dlist[5]
                        NavisworksApplication.ToCad(ref cbData.dlist[2]);

                        CYBBOX box;
                        box.minCorner = new PNT3D(cbData.dlist[0], cbData.dlist[1], cbData.dlist[2]);
                        box.maxCorner = new PNT3D(cbData.dlist[3], cbData.dlist[4], cbData.dlist[5]);

                        Point3D origin = new Point3D(cbData.dlist[6], cbData.dlist[7], cbData.dlist[8]);
                        Quaternion rotation =
                            new Quaternion(cbData.dlist[9], cbData.dlist[10], cbData.dlist[11], cbData.dlist[12]);

                        FovEntity fovEntity = new FovEntity(box, origin, rotation, true);
                        ScanWorldService.Remove(fovEntity);

                        StaticUtility.GlobalCWorxHnd.UpdateView();
                        return 0;
                    }
                case DCB_ADD_SCAN_FOV:
                    {
                        for (int i = 5; i < 9; i++)
                            NavisworksApplication.ToCad(ref cbData.dlist[i]);

                        /// Due to a fix in external point store API implementation
                        /// CY-14029: PointStore::BoxTstMake generates incorrect results
                        /// boxTestData::minVertex.z now set to m_ps.minCorner.z instead mistakenly as
                        /// m_ps.maxCorner.z
                        /// So we convert just this minVertex dlist[2] to cad axis instead of dlist[5]
                        NavisworksApplication.ToCad(ref cbData.dlist[2]);

                        CYBBOX box;
                        box.minCorner = new PNT3D(cbData.dlist[0], cbData.dlist[1], cbData.dlist[2]);
                        box.maxCorner = new PNT3D(cbData.dlist[3], cbData.dlist[4], cbData.dlist[5]);

                        Point3D origin = new Point3D(cbData.dlist[6], cbData.dlist[7], cbData.dlist[8]);
                        Quaternion rotation =
                            new Quaternion(cbData.dlist[9], cbData.dlist[10], cbData.dlist[11], cbData.dlist[12]);

                        FovEntity fovEntity = new FovEntity(box, origin, rotation, true);

                        ScanWorldService.Add(fovEntity);
                        StaticUtility.GlobalCWorxHnd.UpdateView();
                        return 0;
                    }
                case DCB_LIMIT_BOX_SHOW:
                    {
                        // Converts both corners to CAD units. The show and hide branches differ
                        // only in the final flag passed to OnLimitBoxShow.
                        for (int i = 0; i < 6; i++)
                            NavisworksApplication.ToCad(ref cbData.dlist[i]);

                        Point3D origin1 = new Point3D(cbData.dlist[0], cbData.dlist[1], cbData.dlist[2]);
                        Point3D origin2 = new Point3D(cbData.dlist[3], cbData.dlist[4], cbData.dlist[5]);

                        Quaternion rotation = new Quaternion(cbData.dlist[6], cbData.dlist[7],
                            cbData.dlist[8], cbData.dlist[9]);

                        LimitBoxEditService editService = new LimitBoxEditService();
                        editService.OnLimitBoxShow(origin1, origin2, rotation, true);

                        StaticUtility.GlobalCWorxHnd.UpdateView();
                        return 0;
                    }
                case DCB_LIMIT_BOX_HIDE:
                    {
                        for (int i = 0; i < 6; i++)
                            NavisworksApplication.ToCad(ref cbData.dlist[i]);

                        Point3D origin1 = new Point3D(cbData.dlist[0], cbData.dlist[1], cbData.dlist[2]);
                        Point3D origin2 = new Point3D(cbData.dlist[3], cbData.dlist[4], cbData.dlist[5]);

                        Quaternion rotation = new Quaternion(cbData.dlist[6], cbData.dlist[7],
                            cbData.dlist[8], cbData.dlist[9]);

                        LimitBoxEditService editService = new LimitBoxEditService();
                        editService.OnLimitBoxShow(origin1, origin2, rotation, false);

                        StaticUtility.GlobalCWorxHnd.UpdateView();
                        return 0;
                    }
                case DCB_LIMIT_BOX_HIDE_ALL:
                    {
                        // Unlike the other branches, this one refreshes this handle rather than
                        // the global one.
                        LimitBoxEditService editService = new LimitBoxEditService();
                        editService.OnLimitBoxHideAll();
                        UpdateView();
                        return 0;
                    }
                case DCB_CREATE_MULTILINE:
                    // Only records the tool id, on the current handle like the other branches. The
                    // actual work runs later in its Application_Idle, outside the native callback.
                    return StaticUtility.GlobalCWorxHnd.DoCreateMultiLine(ref cbData);
            }
            // Any unhandled callback type returns -1.
            return -1;
        }

        /// <summary>
        /// This function calculate the smaller viewport region as per mouse position
        /// </summary>
        /// <param name="pick"></param>
        /// <returns></returns>
        public double GetViewSize(PNT3D pick)
        {
            Point3D pt = new Point3D(pick.x, pick.y, pick.z);

            CYBBOX box = GetPointLoaderRange(true);
            Point3D first = new Point3D(box.minCorner.x, box.minCorner.y, box.minCorner.z);
            Point3D second = new Point3D(box.maxCorner.x, box.maxCorner.y, box.maxCorner.z);

            Vector3D boxVector = second - first;
            Vector3D boxHorz = new Vector3D(boxVector.X, boxVector.Y, 0.0);
            // The fallback size is 0.618 of the horizontal diagonal of the visible box. For
            // (0,0,0) to (30,40,5), that is 50 * 0.618 = 30.9, which orthographic views keep.
            double viewSize = boxHorz.Length * 0.618;

            /// Make the Viewsize fit to the picked object 
            Viewpoint vp = GetCurrentViewPoint(true);
            if (!ActiveViewport.IsOrtho)
            {
                // For perspective views, with a 60° field and distance 10: tan(30°) * 10 * 0.618 ≈
                // 3.57, then * 0.6 because 60° > 45°, giving ≈ 2.14. A portrait 400 by 800 window
                // halves that to ≈ 1.07.
                double distToCamera = ActiveViewport.Origin.DistanceTo(pt);
                double fieldOfView = ActiveViewport.FieldOfView * Math.PI / 180;

                viewSize = Math.Tan(fieldOfView / 2) * distToCamera;
                viewSize *= 0.618;
                if (fieldOfView > (Math.PI / 4))
                    viewSize *= 0.6;

                if (ActiveViewport.Height > ActiveViewport.Width)
                    viewSize /= ((double)ActiveViewport.Height / (double)ActiveViewport.Width);

            }
            return viewSize;
        }

        public EAxis GetAxis()
        {
            // Maps slice and section flags to an axis. Any other tool falls through to ZAxis.
            if (NWApplication.CurrentMouseTool == MouseToolFlag.SLICE_XAXIS ||
                NWApplication.CurrentMouseTool == MouseToolFlag.SECTION_X_RIGH ||
                NWApplication.CurrentMouseTool == MouseToolFlag.SECTION_X_LEFT)
                return EAxis.XAxis;
            else if (NWApplication.CurrentMouseTool == MouseToolFlag.SLICE_YAXIS ||
                NWApplication.CurrentMouseTool == MouseToolFlag.SECTION_Y_FRONT ||
                NWApplication.CurrentMouseTool == MouseToolFlag.SECTION_Y_BACK)
                return EAxis.YAxis;
            else if (NWApplication.CurrentMouseTool == MouseToolFlag.SLICE_ZAXIS ||
                NWApplication.CurrentMouseTool == MouseToolFlag.SECTION_Z_TOP ||
                NWApplication.CurrentMouseTool == MouseToolFlag.SECTION_Z_BOTTOM)
                return EAxis.ZAxis;
            return EAxis.ZAxis;
        }

        public PNT3D GetClippingNormal()
        {
            // Starts from world Z. A slice or section tool replaces it with the matching camera
            // axis, and LEFT, BACK and BOTTOM negate that axis. Any other tool returns world Z.
            PNT3D normal = ToPnt3D(Vector3D.ZAxis);

            Vector3D x, y, z;
            ClippingCommand.GetCameraAxes(ActiveViewport.World2Camera, out x, out y, out z);

            Vector3D tmpXAxis = x;
            Vector3D tmpYAxis = y;
            Vector3D tmpZAxis = z;
            /// vector transform for xaxis
            if (NWApplication.CurrentMouseTool == MouseToolFlag.SLICE_XAXIS ||
                NWApplication.CurrentMouseTool == MouseToolFlag.SECTION_X_RIGH ||
                NWApplication.CurrentMouseTool == MouseToolFlag.SECTION_X_LEFT)
            {
                if (NWApplication.CurrentMouseTool == MouseToolFlag.SECTION_X_LEFT)
                {
                    tmpXAxis = -tmpXAxis;
                }

                normal = ToPnt3D(tmpXAxis);
            }

            if (NWApplication.CurrentMouseTool == MouseToolFlag.SLICE_YAXIS ||
                NWApplication.CurrentMouseTool == MouseToolFlag.SECTION_Y_FRONT ||
                NWApplication.CurrentMouseTool == MouseToolFlag.SECTION_Y_BACK)
            {
                if (NWApplication.CurrentMouseTool == MouseToolFlag.SECTION_Y_BACK)
                {
                    tmpYAxis = -tmpYAxis;
                }

                normal = ToPnt3D(tmpYAxis);
            }

            if (NWApplication.CurrentMouseTool == MouseToolFlag.SLICE_ZAXIS ||
                NWApplication.CurrentMouseTool == MouseToolFlag.SECTION_Z_TOP ||
                NWApplication.CurrentMouseTool == MouseToolFlag.SECTION_Z_BOTTOM)
            {
                if (NWApplication.CurrentMouseTool == MouseToolFlag.SECTION_Z_BOTTOM)
                {
                    tmpZAxis = -tmpZAxis;
                }

                normal = ToPnt3D(tmpZAxis);
            }
            return normal;
        }

        public void GetCornerPoint(PNT3D pos, out PNT3D[] cornerPoints)
        {
            Point3D[] points;
            Point3D start = new Point3D(pos.x, pos.y, pos.z);
            // Corner points come from the current axis and view size; each one is converted to CAD
            // units before return.
            ClippingCommand.GetCornerPoint(GetAxis(), ActiveViewport.World2Camera, start, GetViewSize(pos), out points);
            cornerPoints = new PNT3D[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                cornerPoints[i] = new PNT3D(points[i].X, points[i].Y, points[i].Z);
                NavisworksApplication.ToCad(ref cornerPoints[i]);
            }
        }

        public void AddRangeHilightPoint(IList<Point3D> arrayPt)
        {
            // The flat buffer keeps the earlier points and grows by the new ones. Each new entry is
            // copied into the buffer before ToCad rewrites that list entry. So the buffer holds
            // the values as they were given, and HilitPoints exposes the converted ones.
            int start = _HilitPoints.Count;
            _HilitPoints.AddRange(arrayPt);
            // Array.Resize on a null array creates one of the new size.
            Array.Resize(ref mHilightPoints, _HilitPoints.Count * 3);
            for (int i = start; i < _HilitPoints.Count; i++)
            {
                mHilightPoints[i * 3] = _HilitPoints[i].X;
                mHilightPoints[i * 3 + 1] = _HilitPoints[i].Y;
                mHilightPoints[i * 3 + 2] = _HilitPoints[i].Z;

                Point3D pt = _HilitPoints[i];
                NavisworksApplication.ToCad(ref pt);
                _HilitPoints[i] = pt;
            }
        }

        public void ClearHilightPoints()
        {
            // Clearing both buffers makes DrawPoints skip the highlight pass.
            _HilitPoints.Clear();
            mHilightPoints = null;
        }

        public void LogMessage(string msg)
        {
            CrLog.WriteLine(msg);
        }

        /// <summary>
        ///  Conversions between cloudworx and linear algebra types
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static PNT3D ToPnt3D(Point3D p)
        {
            // These conversions copy x, y and z unchanged, with no unit or offset transform.
            return new PNT3D(p.X, p.Y, p.Z);
        }

        public static PNT3D ToPnt3D(Vector3D p)
        {
            return new PNT3D(p.X, p.Y, p.Z);
        }

        public static Point3D ToPoint3D(PNT3D p)
        {
            return new Point3D(p.x, p.y, p.z);
        }

        public static Vector3D ToVector3D(PNT3D p)
        {
            return new Vector3D(p.x, p.y, p.z);
        }

        public void ShowLimitBox(PNT3D p1, PNT3D p2, bool bShow)
        {
            LimitBoxEditService editService = new LimitBoxEditService();

            // Both corners are converted to CAD units before the edit service shows or hides the
            // box.
            NavisworksApplication.ToCad(ref p1);
            NavisworksApplication.ToCad(ref p2);
            editService.OnLimitBoxShow(p1, p2, bShow);
        }

        public void SaveClashFile(string filename)
        {
            ///filename is actually a cloudworx project file 

            PluginRecord pluginRecord = Autodesk.Navisworks.Api.Application.Plugins.FindPlugin("Zaldevel.IntraClashDetective.ADSK");
            // Writes the clash data only when the plugin is enabled and loaded.
            if (pluginRecord != null && pluginRecord is DockPanePluginRecord && pluginRecord.IsEnabled)
            {
                DockPanePlugin dockPanePlugin = pluginRecord.LoadedPlugin as DockPanePlugin;
                if (dockPanePlugin == null) return;

                IClashControlInterface intf = (IClashControlInterface)dockPanePlugin;
                if (intf != null)
                {
                    intf.GetControl().SaveClash(filename);
                }
            }
        }

        public bool IsClashRunning()
        {
            // Returns false unless the clash plugin is loaded and its control reports it is
            // running.
            PluginRecord pluginRecord = Autodesk.Navisworks.Api.Application.Plugins.FindPlugin("Zaldevel.IntraClashDetective.ADSK");
            if (pluginRecord != null && pluginRecord is DockPanePluginRecord && pluginRecord.IsEnabled)
            {
                if (pluginRecord.LoadedPlugin == null)
                    return false;

                DockPanePlugin dockPanePlugin = pluginRecord.LoadedPlugin as DockPanePlugin;
                if (dockPanePlugin == null) return false;

                IClashControlInterface intf = dockPanePlugin as IClashControlInterface;
                if (intf == null) return false;
                return intf.GetControl().IsRunning();
            }
            return false;
        }

        private void state_OnCurrentSelectionChanged()
        {
            // Refreshes the object properties only while the "Information" form is open.
            if (StaticUtility.FindForm("Information") != null)
                StaticUtility.ShowObjectProperty();
        }

        void Application_Idle(object sender, EventArgs e)
        {
            // Handles tool requests from the native callback on the UI idle loop. TOOL_PICK opens
            // point info, then switches the tool to PICK_CENTER; TOOL_FENCE selects hide-outside.
            if (mToolId != 0)
            {
                if (mToolId == TOOL_PICK)
                {
                    ShowPointInfoForm();
                    mToolId = 0;
                    // Overrides the PICK_POINT flag set by ShowPointInfoForm, so the next pick
                    // takes AddPickPoint's PICK_CENTER branch.
                    NWApplication.CurrentMouseTool = MouseToolFlag.PICK_CENTER;
                }
                else if (mToolId == TOOL_FENCE)
                {
                    HideOutSide();
                    mToolId = 0;
                }
            }

            // Clears the request before closing, so the host model is closed once per request.
            if (this.mbRequestClose)
            {
                this.mbRequestClose = false;
                NWApplication.CloseModel();
            }

            if (!Closing)
            {
                // At most about once a second, and only while not closing, the host viewport is
                // refreshed if a view is active.
                if (this._mTicker.Lapse > 1.0)
                {
                    /// Update view mode
                    this._mTicker.Reset();
                    if (CwApi.ViewIsActive() != 0)
                    {
                        if (this._mIdleLogging == 0)
                            CrLog.WriteLine("Application_Idle (update viewport per 1s - logging per 15s)");
                        // Counts 0 to 14 and wraps, so the log line appears on one refresh in 15.
                        _mIdleLogging = (_mIdleLogging + 1) % 15;
                        // Refreshes are skipped while a clash run is in progress.
                        if (!IsClashRunning())
                            NWApplication.UpdateViewport();
                    }

                    this._mTicker.Reset();
                }
            }
        }

        /// <summary>
        /// Coordinate conversion
        /// Get the offset point from global coordinate
        /// </summary>
        /// <returns></returns>
        public PNT3D GetOffset()
        {
            // Ensures the transform exists before reading its offset.
            InitTransform();
            return ToPnt3D(NWApplication._CurrentOffset);
        }

        void InitTransform()
        {
            // Runs once until Release. The offset and scale come from the visible range and the
            // library's length scale, and every later ApplyTransform depends on them.
            if (mbInitTransform == false)
            {
                mbInitTransform = true;
                double length = CwApi.GetLengthScale();
                CrLog.WriteLine(string.Format("Length Scale = {0}", length));
                CYBBOX box = GetPointLoaderRange(true);
                NWApplication.ResetTransform(box, length);

                CrLog.WriteLine("Transform {0},{1},{2}",
                    NWApplication._CurrentOffset.X, NWApplication._CurrentOffset.Y, NWApplication._CurrentOffset.Z);
            }
        }

        public PNT3D ToLocalPoint(ref PNT3D cloudworxPoint)
        {
            // PNT3D is a struct, so this copy is transformed and the caller's point stays
            // unchanged despite the ref.
            PNT3D localPoint = cloudworxPoint;
            NWApplication.ApplyTransform(ref localPoint);
            return localPoint;
        }

        public PNT3D ToCadUnit(ref PNT3D cloudworxPoint)
        {
            // Applies only ToCad unit conversion, without the offset used by ToLocalPoint.
            PNT3D cadPoint = new PNT3D(cloudworxPoint.x, cloudworxPoint.y, cloudworxPoint.z);
            NavisworksApplication.ToCad(ref cadPoint);
            return cadPoint;
        }

        public string GetLastFilename()
        {
            // Null when no project is open.
            return _LastProjectFile;
        }

        public void ImportDemoFile()
        {
            // Needs the user not to cancel in VerifyClose. The host model is closed before a new
            // library document is created.
            if (VerifyClose(false))
            {
                NWApplication.CloseModel();
                if (CwApi.CreateDocument(_documentID) != 0)
                {
                    return;
                }
                // Set across the import, so a failure leaves it true and the next Application_Idle
                // closes the host model.
                mbRequestClose = true;

                if (CwApi.ImportDemoFile() == 0)
                {
                    mbRequestClose = false;
                    AddNewProjectCallback();
                    InitTransform();
                    SaveTempFile();
                    // SaveTempFile has just set _LastProjectFile.
                    NWApplication.OpenModel(_LastProjectFile);
                    PostOpenProject();
                }
                else
                {
                    CrLog.WriteLine("ImportDemoFile failed");
                    ClosePoints();
                }
            }
        }

        /// <summary>
        /// Read an int stored in the callback's double buffer
        /// </summary>
        /// <param name="cbData"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static unsafe int ReadIntFromBuffer(ref DCB_Data cbData, int index)
        {
            // Reinterprets the first four bytes of the double at index as an int, because the
            // library stores ints in the double buffer.
            fixed (double* p1 = &cbData.dlist[index])
            {
                return *(int*)p1;
            }
        }

        int DoCreateMultiLine(ref DCB_Data cbData)
        {
            // Only TOOL_PICK is stored for Application_Idle and returns 0; any other id returns -1
            // and changes nothing.
            int multiLineToolId = ReadIntFromBuffer(ref cbData, 0);

            if (multiLineToolId == TOOL_PICK)
            {
                mToolId = multiLineToolId;
                return 0;
            }
            return -1;
        }
    }
}

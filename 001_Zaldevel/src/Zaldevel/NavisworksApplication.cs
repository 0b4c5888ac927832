using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.Plugins;
using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using Point2D = SelviZa.LinearAlgebra.Point2D;
using Point3D = SelviZa.LinearAlgebra.Point3D;
using Vector3D = SelviZa.LinearAlgebra.Vector3D;

namespace Zaldevel
{
    /// <summary>
    /// Wraps the active Navisworks document and its render control so the scan viewer can drive the
    /// camera, visibility, colours, units and the origin offset through one object.
    /// </summary>
    public class NavisworksApplication
    {
        public bool IsSelectMode // 선택 모드
        {
            get
            {
                return Autodesk.Navisworks.Api.Application.ActiveDocument.Tool.Value == Autodesk.Navisworks.Api.Tool.Select;
            }
        }
        public bool IsMeasureMode // 측정 모드
        {
            get
            {
                // Matches any tool whose enum name begins with "Measure", so every measuring
                // variant counts without listing each one.
                return Autodesk.Navisworks.Api.Application.ActiveDocument.Tool.Value.ToString().StartsWith("Measure");
            }
        }

        Autodesk.Navisworks.Api.Controls.ViewControl mViewControl;
        public Autodesk.Navisworks.Api.View ActiveView
        {
            get
            {
                return mViewControl.View;
            }
        }
        /// <summary>
        /// Shared across instances, so every NavisworksApplication gets a distinct handle starting
        /// at 1, in creation order.
        /// </summary>
        private static int NextNWAppHandle = 1;
        public Vector3D _CurrentOffset;
        public int _AppHandle = 0;
        public MouseToolFlag CurrentMouseTool = MouseToolFlag.NONE;
        public bool _HasOffset = false; // 좌표가 작기 때문에 입력한 값을 해당 값을 지역 변수로 가지고 있어야만 원래 좌표에 적용 할 수 있다. 좌표값이 너무 작으면 적용하지 않는다
        private bool RefreshFlag;

        private List<ModelItem> mBufferChangedItem = new List<ModelItem>(); // 트랜스 패런트로 설정한 모델아이템을 담고 있음. 원복 할 때 사용

        private bool RequestAuxViewRefresh = false;

        /// <summary>
        /// 생성자
        /// </summary>
        public NavisworksApplication()
        {
            // The render control is found by its window class under the main window. The cast
            // below throws if the found window is not a ViewControl.
            _AppHandle = NextNWAppHandle++;
            IntPtr hWnd = WindowsHandle.EnumAllWindows(Autodesk.Navisworks.Api.Application.Gui.MainWindow.Handle, "NavisWorksRenderWindow"); // Visual Studio 2012 Windows Resource Browser, same as drawing area in Autodesk.Navisworks.Api.Application.Gui.ActiveViewTabs[1].Viewport.Window
            mViewControl = (Autodesk.Navisworks.Api.Controls.ViewControl)Control.FromChildHandle(hWnd);
        }
        /// <summary>
        /// 마우스 좌표를 뷰 컨트롤의 클라이언트 좌표로 얻어오는 함수
        /// </summary>
        /// <returns></returns>
        public Point GetMousePosition()
        {
            // The point comes from Control.MousePosition converted to view-control client
            // coordinates.
            return mViewControl.PointToClient(Control.MousePosition);
        }
        /// <summary>
        /// 뷰포트 다시그리기
        /// </summary>
        /// <param name="hWnd"></param>
        private void RedrawViewport(IntPtr hWnd)
        {
            // Growing the width by one pixel and shrinking it back forces a resize and a repaint
            // without a lasting size change. Input stays disabled while this happens. Hidden
            // windows are skipped.
            Control c = Control.FromHandle(hWnd);
            if (c.Visible)
            {
                c.Enabled = false;
                c.Width = c.Width + 1;
                c.Width = c.Width - 1;
                c.Enabled = true;
            }
        }
        /// <summary>
        /// 뷰포트 업데이틀 한다. -> Section, Plan 뷰 업데이트 
        /// </summary>
        public void UpdateViewport()
        {
            // Auxiliary views are repainted only once per UpdateView call, because the flag is
            // cleared before the repaint.
            if (RequestAuxViewRefresh)//UpadeView에 의한 업데이트 요청인 경우
            {
                RequestAuxViewRefresh = false;
                // Each view is looked up by title and repainted only when a window is found.
                IntPtr hWndSection = WindowSearcher.GetActiveView("Section View", "");
                if (hWndSection != IntPtr.Zero)
                {
                    RedrawViewport(hWndSection);
                }
                IntPtr hWndPlanView = WindowSearcher.GetActiveView("Plan View", "");
                if (hWndPlanView != IntPtr.Zero)
                {
                    RedrawViewport(hWndPlanView);
                }
            }
        }

        /// <summary>
        /// 뷰 강제로 업데이트 UpdateViewport 에 의해서 처리 되지 않고 강제로 강력하게 업데이트 하도록 셋팅
        /// </summary>
        public void UpdateView()
        {
            // This sets the flag that makes the next UpdateViewport repaint the section and plan
            // views as well.
            RequestAuxViewRefresh = true;
            Viewpoint v = GetCurrentViewPoint(false);
            // RefreshFlag 를 사용해서 카메라가 아주 조금 움직이도록 셋팅
            RefreshFlag = !RefreshFlag;
            // Flipping RefreshFlag alternates the nudge between +0.00001 and -0.00001 on Z. Two
            // calls in a row return the camera to its starting height, while each call still
            // changes the viewpoint enough to force a redraw.
            v.Position = new Autodesk.Navisworks.Api.Point3D(v.Position.X, v.Position.Y, v.Position.Z + (RefreshFlag ? 0.00001 : -0.00001));
            SetView(v);
        }
        /// <summary>
        /// View 세팅
        /// </summary>
        /// <param name="view"></param>
        public void SetView(Autodesk.Navisworks.Api.Viewpoint view)
        {
            if (Autodesk.Navisworks.Api.Application.ActiveDocument != null)
            {
                // Does nothing when no document is open.
                Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.CopyFrom(view); // *0212원버전
            }
        }

        /// <summary>
        /// Pass false to get a detached copy you can edit and then hand to SetView. Pass true to
        /// get the live value, which is meant for reading only.
        /// </summary>
        public Viewpoint GetCurrentViewPoint(bool pReadOnly)
        {
            if (!pReadOnly)
                return Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.CreateCopy(); // *0212원버전
            else
                return Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Value;
        }
        
        //========================================
        // 픽쳐모델 로딩 시 이미 픽쳐모델이 있으면 닫는다        
        public void CloseModel()
        {
            // Returns early when no point-cloud model is loaded.
            int index = FindPointCloud();
            if (index < 0) return;
            CrLog.WriteLine("CloseModel");

            int modelCount = Autodesk.Navisworks.Api.Application.ActiveDocument.Models.Count;
            Autodesk.Navisworks.Api.Document doc = Autodesk.Navisworks.Api.Application.ActiveDocument;
            // Selecting the cloud root and its ancestors must happen before DeleteSelectedFiles,
            // because that call removes whatever is selected.
            doc.CurrentSelection.CopyFrom(doc.Models[index].RootItem.AncestorsAndSelf);

            Autodesk.Navisworks.Api.Interop.ComApi.InwOpState10 state = Autodesk.Navisworks.Api.ComApi.ComApiBridge.State;
            // When the cloud is the only model, the whole document is cleared instead of deleting
            // one file.
            if (modelCount == 1) Autodesk.Navisworks.Api.Application.ActiveDocument.Clear();
            else state.DeleteSelectedFiles();
        }
        /// <summary>
        /// 픽쳐 모델 로딩
        /// </summary>
        /// <param name="path"></param>
        public void OpenModel(string path)
        {
            try
            {
                CrLog.WriteLine("OpenModel " + path);
                Autodesk.Navisworks.Api.Application.ActiveDocument.MergeFile(path);
            }
            catch (Exception ex)
            {
                CrLog.WriteLine(ex.Message);
                // A failed merge is logged and the user is asked to restart.
                CloudWorxFix.PromptRestart();
            }
        }
        // 프로젝트에 입력한 파일이름
        public string FileName
        {
            get
            {
                string pContents = Autodesk.Navisworks.Api.Application.ActiveDocument.FileName;
                // Never returns null; a document without a file name gives "".
                if (!String.IsNullOrEmpty(pContents))
                    return pContents;
                else
                    return "";
            }
        }
        // 네비 선택 모드로 변경
        public void SetSelectMode() //원버전과달라품
        {
            Autodesk.Navisworks.Api.Application.ActiveDocument.Tool.Value = Autodesk.Navisworks.Api.Tool.Select;
        }
        public void SetSelectPointMode()
        {
            Autodesk.Navisworks.Api.Application.ActiveDocument.Tool.Value = Autodesk.Navisworks.Api.Tool.SelectPoint;
        }
        /// <summary>
        /// 선택 모드, Pan, ZoomBox
        /// </summary>
        public Autodesk.Navisworks.Api.Tool ToolMode
        {
            get => Autodesk.Navisworks.Api.Application.ActiveDocument.Tool.Value;
            set => Autodesk.Navisworks.Api.Application.ActiveDocument.Tool.Value = value;
        }
        // *0212원버전
        /// <summary>
        /// 숨김 그룹명과 노드명 -> 보여줌
        /// </summary>
        /// <param name="scanWorld"></param>
        /// <param name="scanname"></param>
        public void VisibleByScanName(string scanWorld, string scanname, bool visible)
        {
            // CrScan 스캔월드 이름, 실제 스캔 이름으로 스캔을 보여줌.
            // 스캔스캔월드 인스턴스에 숨긴스캔 이름에 해당 하는 스캔의 인스턴스를 보여줌
            //ScanWorldInstance 인스턴스 아래에 보여줌 숨김 인스턴스 아래에 보일 수도 있음.
            ModelItem scanW = FindNodeByName(scanWorld);
            // 스캔월드를 보이게 할수도 있기 때문에 스캔월드 보이게 함, 만약 숨김 노드를 보이게 하려는데 숨김이 보이지 않을수도 있기 때문에...
            if (scanW != null)
            {
                ModelItemCollection c1 = new ModelItemCollection();
                c1.Add(scanW);
                if (visible)
                    Autodesk.Navisworks.Api.Application.ActiveDocument.Models.SetHidden(c1, !visible); // AUTODESK, 스캔월드
                foreach (ModelItem item in scanW.Children)
                {
                    // Only the first child whose display name matches is changed. If the scan
                    // world or the child is not found, nothing changes.
                    if (item.DisplayName == scanname)
                    {
                        ModelItemCollection c2 = new ModelItemCollection();
                        c2.Add(item);
                        Autodesk.Navisworks.Api.Application.ActiveDocument.Models.SetHidden(c2, !visible); // AUTODESK, 스캔
                        return;
                    }
                }
            }
        }
        public void VisibleByNodeName(string name, bool visible)
        {
            // CrScan 스캔월드 이름, 실제 스캔 이름으로 스캔을 보여줌.
            // 스캔스캔월드 인스턴스에 숨긴스캔 이름에 해당 하는 스캔의 인스턴스를 보여줌
            //ScanWorldInstance 인스턴스 아래에 보여줌 숨김 인스턴스 아래에 보일 수도 있음.
            ModelItem foundNode = FindNodeByName(name);
            if (foundNode != null)
            {
                ModelItemCollection coll = new ModelItemCollection();
                coll.Add(foundNode);
                Autodesk.Navisworks.Api.Application.ActiveDocument.Models.SetHidden(coll, !visible); // AUTODESK, 스캔월드
            }
        }

        private ModelItem FindNodeByName(string name) // *0212원버전과다름
        {
            Search search = new Search();
            // The search matches on the Item/Name property. Only the first hit in the document is
            // returned, and null when there is none.
            search.SearchConditions.Add(SearchCondition.HasPropertyByName(PropertyCategoryNames.Item, DataPropertyNames.ItemName).EqualValue(VariantData.FromDisplayString(name)));
            search.Selection.SelectAll();
            ModelItem foundNode = search.FindFirst(Autodesk.Navisworks.Api.Application.ActiveDocument, false);
            return foundNode;
        }

        public void SetCustomTool(string toolId)
        {
            // The plugin is loaded only when a different custom tool is active, so repeated calls
            // with the same id do nothing.
            if (Autodesk.Navisworks.Api.Application.MainDocument.Tool.CustomToolPluginId != toolId)
            {
                // 현재 네비게이션툴이 지정한 툴이 아니라면, 등록된 툴 플러그인을 실행합니다.
                PluginRecord r = Autodesk.Navisworks.Api.Application.Plugins.FindPlugin(toolId);
                if (r != null)
                {
                    // The cast throws if the id belongs to a plugin that is not a tool plugin.
                    ToolPluginRecord toolRecord = (ToolPluginRecord)r;
                    Autodesk.Navisworks.Api.Application.MainDocument.Tool.SetCustomToolPlugin(toolRecord.LoadPlugin());
                }
            }
        }

        public void OverrideColor(string scanworldName, string scanName, Color color)
        {
            // CrScan 스캔월드 이름, 실제 스캔 이름으로 스캔을 찾아 색을 바꿈.
            ModelItem foundNode = FindNodeByName(scanworldName);
            if (foundNode != null)
            {
                foreach (ModelItem item in foundNode.Children)
                {
                    if (item.DisplayName == scanName)
                    {
                        ModelItemCollection c2 = new ModelItemCollection();
                        c2.Add(item);
                        // Bytes from 0 to 255 are scaled to the 0 to 1 range the API expects; for
                        // example, R=255 gives 1.0. Alpha is not used.
                        Autodesk.Navisworks.Api.Application.ActiveDocument.Models.OverridePermanentColor(c2, new Autodesk.Navisworks.Api.Color(color.R / 255.0, color.G / 255.0, color.B / 255.0)); // 네비 X
                        return;
                    }
                }
            }
        }
        public void OverrideColor(ModelItem item, Color color)
        {
            ModelItemCollection c2 = new ModelItemCollection();
            c2.Add(item);
            Autodesk.Navisworks.Api.Application.ActiveDocument.Models.OverridePermanentColor(c2, new Autodesk.Navisworks.Api.Color(color.R / 255.0, color.G / 255.0, color.B / 255.0)); // 네비 X
        }

        /// <summary>
        /// 노드의 투명도를 조절함
        /// </summary>
        /// <param name="item"></param>
        /// <param name="transparent"></param>
        public void OverrideTransparent(ModelItem item, double transparent)
        {
            // Values outside 0 to 1 are ignored silently rather than clamped.
            if (transparent < 0 || transparent > 1) return;
            ModelItemCollection c2 = new ModelItemCollection();
            c2.Add(item);
            Autodesk.Navisworks.Api.Application.ActiveDocument.Models.OverridePermanentTransparency(c2, transparent); // 나비 X
        }
        /// <summary>
        /// 선택된 노드들의 체크한 정도에 따라서 투명도 조절을 함
        /// </summary>
        public void MakeTransparent(double transparency)
        {
            ModelItemCollection c2 = StaticUtility.GlobalCWorxHnd.NWApplication.GetCurrentSelection();
            if (c2 != null)
            {
                foreach (ModelItem item in c2)
                {
                    // Items are added on every call without checking, so the same item can be
                    // listed several times; the reset below handles them all in one pass.
                    mBufferChangedItem.Add(item); // 트랜스패런트로 설정한 모델아이템을 담고 있음. 원복 할 때 사용
                }
                Autodesk.Navisworks.Api.Application.ActiveDocument.Models.OverridePermanentTransparency(c2, transparency); // 나비 X
            }
        }

        /// <summary>
        /// 트랜스페런트로 설정한 모델아이템을 원복 해줌
        /// </summary>
        public void ResetTransparent()
        {
            ModelItemCollection c1 = new ModelItemCollection();
            for (int i = 0; i < mBufferChangedItem.Count; i++)
            {
                c1.Add(mBufferChangedItem[i]);
            }
            // Applies 0.0, which is opaque, to every buffered item, then empties the buffer, so a
            // second call does nothing until MakeTransparent runs again.
            Autodesk.Navisworks.Api.Application.ActiveDocument.Models.OverridePermanentTransparency(c1, 0.0); // 트랜스패런트 리셋시키기.
            mBufferChangedItem.Clear();
        }

        public Autodesk.Navisworks.Api.Interop.ComApi.InwOpState10 GetCOM()
        {
            Autodesk.Navisworks.Api.Interop.ComApi.InwOpState10 state = Autodesk.Navisworks.Api.ComApi.ComApiBridge.State;
            return state;
        }

        public void HideOther(ModelItemCollection itemColl)
        {
            // All earlier hiding is cleared first, so only the complement of itemColl ends up
            // hidden.
            Autodesk.Navisworks.Api.ComApi.ComApiBridge.State.HiddenItemsResetAll();
            // Invert changes the caller's collection in place; after this call itemColl holds the
            // other items.
            itemColl.Invert(Autodesk.Navisworks.Api.Application.ActiveDocument); // AUTODESK 추정
            Autodesk.Navisworks.Api.Application.ActiveDocument.Models.SetHidden(itemColl, true);
        }
        public void UnHideOther()
        {
            Autodesk.Navisworks.Api.ComApi.ComApiBridge.State.HiddenItemsResetAll();
        }
        public ModelItem GetPointCloudItem() // Cloudworx에서 사용
        {
            for (int i = 0; i < Autodesk.Navisworks.Api.Application.ActiveDocument.Models.Count; ++i)
            {
                // Only FileName is checked here, while FindPointCloud also checks SourceFileName.
                // First() throws when the root has no children.
                if (Autodesk.Navisworks.Api.Application.ActiveDocument.Models[i].FileName.EndsWith(StaticUtility.Extension, StringComparison.CurrentCultureIgnoreCase)) // .rcp
                {
                    return Autodesk.Navisworks.Api.Application.ActiveDocument.Models[i].RootItem.Children.First();
                }
            }
            return null;
        }
        /// <summary>
        /// 호출 했을 때 문제는 transform이 적용되지 않음, transform이 설정한 노드가 원상태로 돌아와 있음.
        /// </summary>
        public void ZoomTo(ModelItem item)
        {
            ModelItemCollection collection = new ModelItemCollection();
            collection.Add(item);
            // A null item is ignored.
            if (item != null)
            {
                BoundingBox3D box = item.BoundingBox();
                ZoomTo(box);
            }
        }
        /// <summary>
        /// 호출 했을 때 문제는 transform이 적용되지 않음, transform이 설정한 노드가 원상태로 돌아와 있음.
        /// </summary>
        public void ZoomTo(BoundingBox3D box)
        {
            Viewpoint v = StaticUtility.GlobalCWorxHnd.GetCurrentViewPoint(false);
            if (box != null)
            {
                // ZoomBox works on the detached copy; the camera changes only when SetView applies
                // it.
                v.ZoomBox(box); // 네비 O
                StaticUtility.GlobalCWorxHnd.SetView(v); // 네비 X
            }
        }
        /// <summary>
        /// 전체 보기
        /// </summary>
        public void ZoomAll()
        {
            ComApiBridge.State.ViewAll();
        }

        public bool IsOpenCloudWorxProj()
        {
            // True when any model's file name or source file name ends with the point-cloud
            // extension.
            return FindPointCloud() > -1;
        }

        public ModelItemCollection GetCurrentSelection()
        {
            if (Autodesk.Navisworks.Api.Application.ActiveDocument != null && Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentSelection != null)
                return Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentSelection.SelectedItems;
            else
                return null;
        }

        internal void ResetItem(ModelItem modelItem)
        {
            ModelItemCollection c = new ModelItemCollection();
            // A disposed item is skipped, because its materials can no longer be reset.
            if (!modelItem.IsDisposed)
            {
                c.Add(modelItem);
                Autodesk.Navisworks.Api.Application.ActiveDocument.Models.ResetPermanentMaterials(c);
            }
        }

        private bool IsCloudWorxFile(string fileName) // Cloud 인지 검색기준
        {
            return fileName.EndsWith(StaticUtility.Extension, StringComparison.CurrentCultureIgnoreCase);
        }

        private int FindPointCloud()
        {
            int index = -1;
            if (Autodesk.Navisworks.Api.Application.ActiveDocument != null)
            {
                int c = Autodesk.Navisworks.Api.Application.ActiveDocument.Models.Count;
                for (int i = 0; i < c; ++i)
                {
                    // A model whose names cannot be read is skipped, and the search continues. The
                    // result is -1 when no model matches.
                    try
                    {
                        String filename = Autodesk.Navisworks.Api.Application.ActiveDocument.Models[i].FileName;
                        String sourceFileName = Autodesk.Navisworks.Api.Application.ActiveDocument.Models[i].SourceFileName;
                        if (IsCloudWorxFile(filename) || IsCloudWorxFile(sourceFileName))
                        {
                            index = i;
                            break;
                        }
                    }
                    catch { }
                }
            }
            return index;
        }
        public string ProductName
        {
            get
            {
                return "CloudWorx for Navisworks";
            }
        }

        public int ActiveViewportId
        {
            get
            {
                // The hash of the current viewpoint object serves as the id, so it can change
                // whenever the viewpoint does.
                return Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.GetHashCode();
            }
        }
        // 원점 Offset을 빼주는 역할을 해줌
        public void ApplyTransform(ref CYBBOX box)
        {
            // Shifts the box by the stored offset only when ResetTransform found one.
            if (_HasOffset)
            {
                box.minCorner.x -= _CurrentOffset.X;
                box.minCorner.y -= _CurrentOffset.Y;
                box.minCorner.z -= _CurrentOffset.Z;

                box.maxCorner.x -= _CurrentOffset.X;
                box.maxCorner.y -= _CurrentOffset.Y;
                box.maxCorner.z -= _CurrentOffset.Z;
            }
        }
        public unsafe void ApplyTransform(int numPoint, int startId, System.IntPtr ptrPoints, float[] fPoints)
        {
            // Reads 3 × numPoint doubles laid out as x, y, z, from point startId on. fPoints must
            // hold at least 3 × numPoint entries.
            double* points = (double*)ptrPoints.ToPointer() + 3 * startId;

            for (int i = 0; i < numPoint; i++)
            {
                // The offset is subtracted even when _HasOffset is false; after ResetTransform the
                // offset is zero in that case, so only the float rounding remains.
                fPoints[3 * i] = (float)(*points++ - _CurrentOffset.X); // x
                fPoints[3 * i + 1] = (float)(*points++ - _CurrentOffset.Y); // y
                fPoints[3 * i + 2] = (float)(*points++ - _CurrentOffset.Z); // z
            }
        }
        public void ApplyTransform(ref PNT3D point)
        {
            if (_HasOffset)
            {
                point.x -= _CurrentOffset.X;
                point.y -= _CurrentOffset.Y;
                point.z -= _CurrentOffset.Z;
            }
        }
        void WriteLog(String name, Transform3D tr)
        {
            CrLog.WriteLine("Name {0}, Offset {1}, {2}, {3}", name, tr.Translation.X, tr.Translation.Y, tr.Translation.Z);
        }

        /// <summary>
        /// 박스 중심이 원점에서 멀면 Offset을 설정함. CrScan.dll에서 스캔할때 사용됨.
        /// </summary>
        /// <param name="box"></param>
        public void ResetTransform(CYBBOX box, double scale)
        {
            int nIndex = FindPointCloud();
            Vector3D vMin = new Vector3D(box.minCorner.x, box.minCorner.y, box.minCorner.z);
            Vector3D vMax = new Vector3D(box.maxCorner.x, box.maxCorner.y, box.maxCorner.z);
            // Offset example with scale = 1: a box from (2000, 100, 5) to (3000, 500, 9) has mid
            // (2500, 300, 7). X becomes 2500, and Y is dropped to 0 because 300 < 1000.
            Vector3D vMid = (vMin + vMax) / 2.0;
            _HasOffset = false;
            // Z is never offset; only X and Y are shifted toward the origin.
            _CurrentOffset = new Vector3D(vMid.X, vMid.Y, 0);
            // The threshold is 1000 × scale, so it follows the document units passed in.
            if (Math.Abs(vMid.X) < 1000 * scale) _CurrentOffset.X = 0;
            if (Math.Abs(vMid.Y) < 1000 * scale) _CurrentOffset.Y = 0;
            if (_CurrentOffset.X != 0 || _CurrentOffset.Y != 0) _HasOffset = true;
            // The cloud model's transform is only logged here; it is not changed.
            if (nIndex >= 0)
            {
                ModelItem root = Autodesk.Navisworks.Api.Application.ActiveDocument.Models[nIndex].RootItem;
                Transform3D trans = root.Model.Transform;
                WriteLog("Point Cloud Transform", trans);
            }
        }

        /// <summary>
        /// cad의 unit으로 밀리미터인지 m인지 알기 위함
        /// CrScan.dll에서 유일하게 사용됨
        /// </summary>
        /// <returns></returns>
        public static double GetScale()
        {
            // This is the factor from document units to meters; for example, a millimeter document
            // gives 0.001.
            double scale = Autodesk.Navisworks.Api.UnitConversion.ScaleFactor(Autodesk.Navisworks.Api.Application.ActiveDocument.Units, Units.Meters);
            return scale;
        }
        /// <summary>
        /// 뷰포트 스크린에 표시하기 위한 캐드 단위 값을 미터 단위로 바꾸어 줌.
        /// </summary>
        /// <param name="cadValue"></param>
        /// <returns></returns>
        public static double FromCad(double cadValue)
        {
            double scale = GetScale();
            // Example in a millimeter document: 5000 × 0.001 = 5 m.
            return cadValue * scale;
        }
        /// <summary>
        /// FromCad의 반대
        /// </summary>
        /// <param name="meterValue"></param>
        /// <returns></returns>
        public static double ToCad(double meterValue)
        {
            double scale = GetScale();
            // This divides by the same factor as FromCad, so ToCad(FromCad(v)) returns v, apart
            // from rounding.
            return meterValue / scale;
        }
        public static void FromCad(ref Point3D pt)
        {
            pt.X = FromCad(pt.X);
            pt.Y = FromCad(pt.Y);
            pt.Z = FromCad(pt.Z);
        }
        public static void FromCad(ref double value)
        {
            value = FromCad(value);
        }
        public static void ToCad(ref double value)
        {
            value = ToCad(value);
        }
        public static void ToCad(ref PNT3D pt)
        {
            pt.x = ToCad(pt.x);
            pt.y = ToCad(pt.y);
            pt.z = ToCad(pt.z);
        }
        public static void ToCad(ref Point3D pt)
        {
            pt.X = ToCad(pt.X);
            pt.Y = ToCad(pt.Y);
            pt.Z = ToCad(pt.Z);
        }
        /// <summary>
        /// 공간좌표를 스크린 좌표로 변환
        /// 원버전 그대로 유지
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static Point2D ToScreen(Point3D pt)
        {
            Autodesk.Navisworks.Api.Point3D pnt = new Autodesk.Navisworks.Api.Point3D(pt.X, pt.Y, pt.Z);
            // The point is projected as given, so the caller supplies document-unit coordinates
            // with any origin offset already applied.
            Autodesk.Navisworks.Api.ProjectionResult projResult = Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.ProjectPoint(pnt, false, false); // 나비 x
            return new Point2D(projResult.X, projResult.Y);
        }

        /// <summary>
        /// Screen coordinates pass through unchanged; the origin offset does not apply to them.
        /// </summary>
        public void ApplyTransform(out int x, out int y, int nX, int nY)
        {
            x = nX;
            y = nY;
        }
    }
}

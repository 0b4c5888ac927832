// Stand-in for the Navisworks COM bridge (Autodesk.Navisworks.Api.ComApi and
// Autodesk.Navisworks.Api.Interop.ComApi): the document state and the fragments of an item that
// hand their triangles to a primitives callback.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api.Interop.ComApi;

namespace Autodesk.Navisworks.Api.Interop.ComApi
{
    public delegate void _InwOpStateEvents_OnCurrentSelectionChangedEventHandler();

    public interface InwOpState10
    {
        void DeleteSelectedFiles();
        void HiddenItemsResetAll();
        void ViewAll();
        event _InwOpStateEvents_OnCurrentSelectionChangedEventHandler OnCurrentSelectionChanged;
    }

    public interface InwLPos3f
    {
        double data1 { get; }
        double data2 { get; }
        double data3 { get; }
    }

    public interface InwLBox3f
    {
        InwLPos3f min_pos { get; }
        InwLPos3f max_pos { get; }
    }

    public interface InwLTransform3f2
    {
        bool IsRotation { get; }
        object Matrix { get; }
    }

    public interface InwLTransform3f3 : InwLTransform3f2 { }

    public enum nwEVertexProperty { eCOORD = 0, eNORMAL = 1, eCOLOR = 2, eTEX_COORD = 4 }

    public interface InwSimpleVertex
    {
        object coord { get; }
    }

    public interface InwSimplePrimitivesCB
    {
        void Line(InwSimpleVertex v1, InwSimpleVertex v2);
        void Point(InwSimpleVertex v1);
        void SnapPoint(InwSimpleVertex v1);
        void Triangle(InwSimpleVertex v1, InwSimpleVertex v2, InwSimpleVertex v3);
    }

    public interface InwOaFragment3
    {
        InwLTransform3f3 GetLocalToWorldMatrix();
        InwLBox3f GetLocalBox();
        void GenerateSimplePrimitives(nwEVertexProperty vertexProperties, InwSimplePrimitivesCB callback);
    }

    public interface InwFragmentsColl : IEnumerable { }

    public interface InwOaPath
    {
        InwFragmentsColl Fragments();
    }
}

namespace Autodesk.Navisworks.Api.ComApi
{
    public static class ComApiBridge
    {
        public static InwOpState10 State { get; } = new OpState();

        public static InwOaPath ToInwOaPath(ModelItem item) => new Path(item);

        class OpState : InwOpState10
        {
            public event _InwOpStateEvents_OnCurrentSelectionChangedEventHandler OnCurrentSelectionChanged;
            public OpState()
            {
                Application.MainDocument.CurrentSelection.Changed += (s, e) => OnCurrentSelectionChanged?.Invoke();
            }
            public void DeleteSelectedFiles()
            {
                Document doc = Application.MainDocument;
                foreach (Model m in doc.CurrentSelection.SelectedItems.Select(i => i.Model).Distinct().ToList())
                    doc.RemoveModel(m);
                doc.CurrentSelection.Clear();
            }
            public void HiddenItemsResetAll()
            {
                Application.MainDocument.Models.SetHidden(Application.MainDocument.AllItems, false);
            }
            public void ViewAll()
            {
                Document doc = Application.MainDocument;
                Viewpoint v = doc.CurrentViewpoint.CreateCopy();
                v.ZoomBox(doc.BoundingBox());
                doc.CurrentViewpoint.CopyFrom(v);
            }
        }

        class Pos : InwLPos3f
        {
            public double data1 { get; set; }
            public double data2 { get; set; }
            public double data3 { get; set; }
        }

        class Box : InwLBox3f
        {
            public InwLPos3f min_pos { get; set; }
            public InwLPos3f max_pos { get; set; }
        }

        class Transform : InwLTransform3f3
        {
            /// <summary>
            /// IsRotation is fixed at false in this stub, and the matrix below never holds a
            /// rotation, whereas in Navisworks the property reports whether the transform actually
            /// rotates.
            /// </summary>
            public bool IsRotation => false;
            public object Matrix { get; set; }
        }

        class Vertex : InwSimpleVertex
        {
            public object coord { get; set; }
        }

        /// <summary>
        /// One item's triangles, stored relative to the item's box centre with that centre as the
        /// fragment's translation (column-major matrix, translation at 12 to 14).
        /// </summary>
        class Fragment : InwOaFragment3
        {
            private readonly ModelItem mItem;
            private readonly BoundingBox3D mBox;
            public Fragment(ModelItem item) { mItem = item; mBox = item.BoundingBox(); }
            Point3D C => mBox.Center;
            public InwLTransform3f3 GetLocalToWorldMatrix() =>
                new Transform { Matrix = new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, C.X, C.Y, C.Z, 1 } };
            public InwLBox3f GetLocalBox() => new Box
            {
                min_pos = new Pos { data1 = mBox.Min.X - C.X, data2 = mBox.Min.Y - C.Y, data3 = mBox.Min.Z - C.Z },
                max_pos = new Pos { data1 = mBox.Max.X - C.X, data2 = mBox.Max.Y - C.Y, data3 = mBox.Max.Z - C.Z }
            };
            /// <summary>
            /// The vertexProperties argument is ignored in this stub: each vertex carries only a
            /// coordinate, relative to the box centre, and only Triangle is ever called. Navisworks
            /// also supplies normals, colours or texture coordinates when they are requested, and
            /// can report lines, points and snap points too.
            /// </summary>
            public void GenerateSimplePrimitives(nwEVertexProperty vertexProperties, InwSimplePrimitivesCB callback)
            {
                foreach (double[] t in mItem.Triangles)
                {
                    Vertex[] v = new Vertex[3];
                    for (int k = 0; k < 3; k++)
                        v[k] = new Vertex { coord = new float[] { (float)(t[3 * k] - C.X), (float)(t[3 * k + 1] - C.Y), (float)(t[3 * k + 2] - C.Z) } };
                    callback.Triangle(v[0], v[1], v[2]);
                }
            }
        }

        class Fragments : List<InwOaFragment3>, InwFragmentsColl { }

        class Path : InwOaPath
        {
            private readonly ModelItem mItem;
            public Path(ModelItem item) { mItem = item; }
            public InwFragmentsColl Fragments()
            {
                Fragments f = new Fragments();
                f.AddRange(mItem.DescendantsAndSelf.Where(i => i.Triangles.Count > 0).Select(i => (InwOaFragment3)new Fragment(i)));
                return f;
            }
        }
    }
}

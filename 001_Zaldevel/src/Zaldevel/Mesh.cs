/*
 * Builds a point-inside test and per-fragment minimum boxes for one Navisworks model item. The
 * constructor walks the item's fragments in order. For each, it copies that fragment's
 * local-to-world matrix into one shared triangle collector, then has the fragment emit its
 * primitives into it. It also asks MinimumBox for a separate Geometry per fragment. CalculateBox
 * must run after construction; it turns those geometries into boxes, and IsInSide reads the shared
 * collector's triangles. Two small holder classes at the end turn arrays of gradient stops into
 * parallel factor, color and position arrays.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.ComApi;

using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;
using Point3D = SelviZa.LinearAlgebra.Point3D;
using Vector3D = SelviZa.LinearAlgebra.Vector3D;

using ApiInterop = Autodesk.Navisworks.Api.Interop.ComApi;

namespace Zaldevel
{
    public class Mesh
    {
        /// <summary>
        /// One collector serves every fragment, so its Points and Faces hold the triangles of all
        /// fragments read; IsInSide reads Faces three indices at a time.
        /// </summary>
        private DumpTriangle mDumpTriangle;
        /// <summary>
        /// Holds one Geometry per fragment read, in fragment order; mFragBox is built from it by
        /// index order.
        /// </summary>
        private readonly List<Geometry> _Geometries = new List<Geometry>();

        /// <summary>
        /// Empty after construction; each CalculateBox call appends one box per geometry without
        /// clearing, so calling it twice duplicates the entries.
        /// </summary>
        public List<Point3D[]> mFragBox = new List<Point3D[]>();
        public CYBBOX _Box;
        public ModelItem _item;

        public Mesh(ModelItem item, IProgressUpdater progressUpdater)
        {
            _item = item;
            mDumpTriangle = new DumpTriangle();
            _Box = ClashCheckControl.GetBBoxFromItem(item);
            ApiInterop.InwOaPath path = ComApiBridge.ToInwOaPath(item);
            foreach (ApiInterop.InwOaFragment3 fragment in path.Fragments())
            {
                // On cancel, the remaining fragments are skipped, and _Geometries covers only the
                // fragments already read.
                if (progressUpdater != null && progressUpdater.IsCancel())
                {
                    break;
                }
                // The copy must come before GenerateSimplePrimitives so the collector holds this
                // fragment's matrix during generation; without it the previous fragment's matrix
                // would still be in place.
                Array parray = (Array)fragment.GetLocalToWorldMatrix().Matrix;
                parray.CopyTo(mDumpTriangle.TransformMatrix, 0);
                //  钢筋体元没有面，私有几何体单元是NwGeomUnitTess类型的，可以直接生成基本数据，avelement类型的需要用GenerateSimplePrimitives来生成基本数据
                fragment.GenerateSimplePrimitives(ApiInterop.nwEVertexProperty.eNORMAL, mDumpTriangle);

                // MinimumBox reads the fragment again into its own Geometry, so non-rotated
                // fragments have their primitives generated twice, once per collector.
                MinimumBox minBox = new MinimumBox();
                this._Geometries.Add(minBox.GetGeometryFromFragment(fragment));
            }
        }
        
        // 计算最小包围盒
        public void CalculateBox(IProgressUpdater progressUpdater)
        {
            foreach (var item in _Geometries)
            {
                if (progressUpdater != null && progressUpdater.IsCancel())
                {
                    break;
                }
                Point3D[] box = item.GetMinimumBox();
                mFragBox.Add(box);
            }
        }

        /// <summary>
        /// 判断p点是否在物体体内部
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        internal bool IsInSide(Point3D p, double tol)
        {
            // Counts triangles hit by a ray from p along +X; with no faces the count stays 0 and
            // the method returns false unless nothing else applies.
            int num = 0;
            // 遍历几何体中所有三角形面
            for (int j = 0; j < mDumpTriangle.Faces.Count; j += 3)
            {
                // 几何体中面的三个顶点坐标
                Point3D p1 = mDumpTriangle.Points[mDumpTriangle.Faces[j]];
                Point3D p2 = mDumpTriangle.Points[mDumpTriangle.Faces[j + 1]];
                Point3D p3 = mDumpTriangle.Points[mDumpTriangle.Faces[j + 2]];
                // 求射线穿过面的交点个数
                var bIntersect = RayIntersectsTriangle(p, Vector3D.XAxis, p1, p2, p3);
                // 射线是否与面相交
                if (bIntersect)
                {
                    num++;
                }

                // 点到三角形的最近距离
                double dist = MathTools.ClosestDistOnTriangle(p1, p2, p3, p);
                // A point within tol of any triangle counts as inside at once, whatever the
                // crossing parity; with tol 0 no distance is below it, so only parity decides.
                if (dist < tol) return true;
            }
            // Odd parity means inside: from inside a closed box the ray leaves through one face
            // (1), while from a point in front of it the ray crosses two faces (2).
            if (num % 2 == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断射线与三角形是否相交
        /// 原点为(p.x, p.y, p.z), 方向为(d.x, d.y, d.z), 
        /// 三角形三个顶点为(v0.x,v0.y,v0.z),(v1.x,v1.y,v1.z),(v2.x,v2.y,v2.z),
        /// 边(e1,e2)
        /// </summary>
        public static bool RayIntersectsTriangle(Point3D p, Vector3D d, Point3D v0, Point3D v1, Point3D v2)
        {
            // Möller–Trumbore test: a is the determinant, and |a| below 1e-5 means the ray runs
            // parallel to the triangle's plane.
            double a, f, u, v;
            // 面的坐标边
            Vector3D e1 = v1 - v0;
            Vector3D e2 = v2 - v0;
            // 射线方向与边e2的叉积
            Vector3D n = d.Cross(e2);
            // 行列式
            a = e1.Dot(n);
            // 判断a是否是0
            if (a > -0.00001 && a < 0.00001)
                return false;
            // 向量a倒数
            f = 1.0 / a;
            // 原点到顶点v0的向量
            Vector3D fromV0 = p - v0;
            // u and v are barycentric coordinates of the hit; each must be non-negative and u+v at
            // most 1 for the hit to lie inside the triangle.
            u = f * fromV0.Dot(n);
            // 重心坐标u
            if (u < 0.0 || u > 1.0)
                return false;
            Vector3D q = fromV0.Cross(e1);
            // 重心坐标v
            v = f * d.Dot(q);
            if (v < 0.0 || u + v > 1.0)
                return false;
            // t为交点是否在射线方向
            double t = f * e2.Dot(q);
            // 有交点
            if (t > 0.00001)
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// 通过dll获取几何体包围盒最小边界点
    /// </summary>
    class MinimumBox
    {
        /// <summary>
        /// 调用第三方dll获取包围盒最小边界点
        /// </summary>
        [System.Runtime.InteropServices.DllImport("MinimumVolumeBox3D.dll", EntryPoint = "GetMinimumBoxFromPoints", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern IntPtr GetMinimumBoxFromPoints(int numPoints, double[] points, int numThreads);
        public Geometry GetGeometryFromFragment(ApiInterop.InwOaFragment3 fragment)
        {
            ApiInterop.InwLTransform3f2 localToWorldMatrix = fragment.GetLocalToWorldMatrix() as ApiInterop.InwLTransform3f2;
            Array parray = (Array)localToWorldMatrix.Matrix;
            // The COM matrix is copied into 16 doubles, a 4×4 transform.
            double[] transformMatrix = new double[16];
            parray.CopyTo(transformMatrix, 0);

            Geometry geometry = new Geometry();
            geometry.TransformMatrix = transformMatrix;
            // Rotated fragments get their box from the fragment's local box. Other fragments
            // generate their triangles into geometry.
            if (localToWorldMatrix.IsRotation)
            {
                // Rotated fragments return right after taking their box from the fragment's local
                // box, so no primitives are generated into this geometry.
                geometry.GetMinimumBoxFromFragmentWithRotate(fragment.GetLocalBox());
                return geometry;
            }
            else
            {
                // 钢筋体元没有面，私有几何体单元是NwGeomUnitTess类型的，可以直接生成基本数据，avelement类型的需要用GenerateSimplePrimitives来生成基本数据
                fragment.GenerateSimplePrimitives(ApiInterop.nwEVertexProperty.eNORMAL, geometry);
            }

            return geometry;
        }
    }

    public class MWRubberbandGradientBlend
    {
        private float fFactor = 0.0f;
        private float fPosition = 0.0f;

        public MWRubberbandGradientBlend()
        {
        }
        public MWRubberbandGradientBlend(float fFactor, float fPosition)
        {
            this.fFactor = fFactor;
            this.fPosition = fPosition;
        }
        public float Factor
        {
            get
            {
                return this.fFactor;
            }
            set
            {
                // Values outside 0..1 are silently dropped: setting 1.5 keeps the previous factor.
                // The two-argument constructor writes the fields directly, so it stores
                // out-of-range values unchecked.
                if (value >= 0.0f && value <= 1.0f)
                {
                    this.fFactor = value;
                }
            }
        }
        public float Position
        {
            get
            {
                return this.fPosition;
            }
            set
            {
                if (value >= 0.0f && value <= 1.0f)
                {
                    this.fPosition = value;
                }
            }
        }

        /// <summary>
        /// The result is parallel to the input: af[i] comes from element i, and GetPositionArray on
        /// the same array lines up with it.
        /// </summary>
        public static float[] GetFactorArray(MWRubberbandGradientBlend[] amwrgb)
        {
            float[] af = new float[amwrgb.Length];
            for (int i = 0; i < amwrgb.Length; i++)
            {
                af[i] = amwrgb[i].Factor;
            }
            return af;
        }

        public static float[] GetPositionArray(MWRubberbandGradientBlend[] amwrgb)
        {
            float[] af = new float[amwrgb.Length];
            for (int i = 0; i < amwrgb.Length; i++)
            {
                af[i] = amwrgb[i].Position;
            }
            return af;
        }
    }

    public class MWRubberbandGradientColorBlend
    {
        /// <summary>
        /// Stops created with the parameterless constructor start as CornflowerBlue at position 0.
        /// </summary>
        private System.Drawing.Color cColor = System.Drawing.Color.CornflowerBlue;
        private float fPosition = 0.0f;

        public MWRubberbandGradientColorBlend()
        {
        }
        public MWRubberbandGradientColorBlend(System.Drawing.Color cColor, float fPosition)
        {
            this.cColor = cColor;
            this.fPosition = fPosition;
        }
        public System.Drawing.Color Color
        {
            get
            {
                return this.cColor;
            }
            set
            {
                this.cColor = value;
            }
        }
        public float Position
        {
            get
            {
                return this.fPosition;
            }
            set
            {
                // As with the other blend class, an out-of-range position is ignored and the old
                // value kept.
                if (value >= 0.0f && value <= 1.0f)
                {
                    this.fPosition = value;
                }
            }
        }

        public static System.Drawing.Color[] GetColorArray(MWRubberbandGradientColorBlend[] amwrgcb)
        {
            System.Drawing.Color[] aclr = new System.Drawing.Color[amwrgcb.Length];
            for (int i = 0; i < amwrgcb.Length; i++)
            {
                aclr[i] = amwrgcb[i].Color;
            }
            return aclr;
        }

        public static float[] GetPositionArray(MWRubberbandGradientColorBlend[] amwrgcb)
        {
            float[] af = new float[amwrgcb.Length];
            for (int i = 0; i < amwrgcb.Length; i++)
            {
                af[i] = amwrgcb[i].Position;
            }
            return af;
        }
    }
}

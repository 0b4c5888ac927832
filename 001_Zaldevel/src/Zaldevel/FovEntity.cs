/*
 * Holds one scanner's polar range box, position, rotation quaternion and up-axis flag, and builds
 * a PolarFrustum3D from them on request. Its identity comes from values rather than from the
 * instance: GetHashCode combines every field after rounding each coordinate to six significant
 * digits, and Name returns that hash as text. Two instances with near-equal values therefore share
 * a name, which ScanWorldService uses as its dictionary key and node name.
 */
using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;

namespace Zaldevel
{
    public class FovEntity
    {
        private CYBBOX _PolarRange;
        private Point3D _Translation;
        private Quaternion _Quaternion;

        private bool _YUp;

        // 생성자 CrImportModel에서 호출됨
        public FovEntity(CYBBOX polarRange, Point3D translation, Quaternion quaternion, bool yup)
        {
            _PolarRange = polarRange;
            _Translation = translation;
            _Quaternion = quaternion;

            _YUp = yup;
        }

        public PolarFrustum3D GetFrustum()
        {
            // A new frustum is built on every call, with the corners copied from CYBBOX into
            // Point3D, so the caller cannot change the stored range through the result.
            return new PolarFrustum3D(
                new Point3D(_PolarRange.minCorner.x, _PolarRange.minCorner.y, _PolarRange.minCorner.z), 
                new Point3D(_PolarRange.maxCorner.x, _PolarRange.maxCorner.y, _PolarRange.maxCorner.z), 
                _Translation, _Quaternion, _YUp);
        }

        public string Name()
        {
            // Name is the decimal text of the value-based hash, so Add, Remove and node lookups in
            // ScanWorldService see equal-valued entities as the same one.
            return this.GetHashCode().ToString();
        }

        public override string ToString()
        {
            PNT3D pos = new PNT3D(_Translation.X, _Translation.Y, _Translation.Z);
            return string.Format("FOV({0})", pos);
        }

        public override int GetHashCode()
        {
            // Each value is weighted by its place, so equal values in different fields do not
            // cancel out.
            int hashcode = GetHashCodeOf(_Translation);
            hashcode = hashcode * 31 + GetHashCodeOf(_Quaternion.Uvw.X);
            hashcode = hashcode * 31 + GetHashCodeOf(_Quaternion.Uvw.Y);
            hashcode = hashcode * 31 + GetHashCodeOf(_Quaternion.Uvw.Z);
            hashcode = hashcode * 31 + GetHashCodeOf(_Quaternion.Scalar);
            hashcode = hashcode * 31 + GetHashCodeOf(_PolarRange.minCorner);
            hashcode = hashcode * 31 + GetHashCodeOf(_PolarRange.maxCorner);
            hashcode = hashcode * 31 + _YUp.GetHashCode();
            return hashcode;
        }

        private static int GetHashCodeOf(PNT3D x)
        {
            return (GetHashCodeOf(x.x) * 31 + GetHashCodeOf(x.y)) * 31 + GetHashCodeOf(x.z);
        }

        private static int GetHashCodeOf(double x)
        {
            // Rounding to G6 before hashing makes tiny float differences collapse. For example,
            // 1.0000001 and 1.0 both format as "1" and hash alike.
            return (string.Format("{0:G6}", x)).GetHashCode();
        }

        private static int GetHashCodeOf(Point3D pos)
        {
            return (GetHashCodeOf(pos.X) * 31 + GetHashCodeOf(pos.Y)) * 31 + GetHashCodeOf(pos.Z);
        }
    }
}

/*
 * Identifies an object by file name, object index and name, giving it value equality for use as a
 * key, and an order by file name, then index, then name.
 */
using System;

namespace SelviZa.CbcIO
{
    public class ModelItemObjectId : IComparable<ModelItemObjectId>
    {
        public string FileName;
        public int ObjectIndex;
        public string Name;
        public ModelItemObjectId(string fn, int id, string name)
        {
            FileName = fn;
            ObjectIndex = id;
            Name = name;
        }
        /// <summary>
        /// The exact runtime type must match, so a derived-type instance never equals a base
        /// instance with the same fields.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;
            ModelItemObjectId other = (ModelItemObjectId)obj;
            return FileName == other.FileName && Name == other.Name && ObjectIndex == other.ObjectIndex;
        }
        /// <summary>
        /// FileName and Name must be non-null here, since their GetHashCode is called directly.
        /// </summary>
        public override int GetHashCode()
        {
            return FileName.GetHashCode() ^ ObjectIndex ^ Name.GetHashCode();
        }
        public static bool operator ==(ModelItemObjectId left, ModelItemObjectId right)
        {
            // Casting to object keeps this from calling itself; two nulls give true, and one null
            // gives false.
            if (((object)left) == null || ((object)right) == null) return Object.Equals(left, right);
            return left.Equals(right);
        }
        public static bool operator !=(ModelItemObjectId left, ModelItemObjectId right)
        {
            return !(left == right);
        }

        public int CompareTo(ModelItemObjectId comparePart)
        {
            if (comparePart == null) return 1;

            // String.CompareTo uses the current culture, so the order can differ between cultures.
            var fileNameDif = FileName.CompareTo(comparePart.FileName);

            if (fileNameDif == 0)
            {
                // Within one file, index 2 sorts before 10 whatever the names; names decide only
                // on equal indexes.
                return ObjectIndex == comparePart.ObjectIndex ? Name.CompareTo(comparePart.Name) : ObjectIndex.CompareTo(comparePart.ObjectIndex);
            }
            return fileNameDif;

        }
    }
}

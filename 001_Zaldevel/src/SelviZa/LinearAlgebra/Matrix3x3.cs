namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A 3x3 matrix, m[row, column].
    /// </summary>
    public class Matrix3x3
    {
        private readonly double[,] m = new double[3, 3];

        /// <summary>
        /// The rotation whose columns are the given axes.
        /// </summary>
        public Matrix3x3(Vector3D xAxis, Vector3D yAxis, Vector3D zAxis)
        {
            Vector3D[] axes = { xAxis, yAxis, zAxis };
            for (int c = 0; c < 3; c++)
            {
                m[0, c] = axes[c].X;
                m[1, c] = axes[c].Y;
                m[2, c] = axes[c].Z;
            }
        }

        public double this[int row, int column] => m[row, column];
    }
}

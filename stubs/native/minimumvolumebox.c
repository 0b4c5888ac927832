/* Stand-in for MinimumVolumeBox3D.dll: the box around a point set along the set's principal
 * axes, returned as 8 corners (24 doubles) in the order Geometry.GetMinimumBoxFromFragmentWithRotate
 * uses: min, max, (min,min,max), (min,max,min), (max,min,min), (min,max,max), (max,min,max),
 * (max,max,min), in the principal frame. */
#include <math.h>
#include <string.h>

static double result[24];

/* Eigenvectors (columns of v) of the symmetric 3x3 matrix a, by Jacobi rotations. */
static void jacobi(double a[3][3], double v[3][3])
{
    for (int i = 0; i < 3; i++)
        for (int j = 0; j < 3; j++)
            v[i][j] = i == j;
    for (int sweep = 0; sweep < 50; sweep++) {
        double off = fabs(a[0][1]) + fabs(a[0][2]) + fabs(a[1][2]);
        if (off < 1e-15) break;
        for (int p = 0; p < 2; p++)
            for (int q = p + 1; q < 3; q++) {
                if (fabs(a[p][q]) < 1e-300) continue;
                double theta = (a[q][q] - a[p][p]) / (2 * a[p][q]);
                double t = (theta >= 0 ? 1 : -1) / (fabs(theta) + sqrt(theta * theta + 1));
                double c = 1 / sqrt(t * t + 1), s = t * c;
                for (int k = 0; k < 3; k++) {
                    double akp = a[k][p], akq = a[k][q];
                    a[k][p] = c * akp - s * akq;
                    a[k][q] = s * akp + c * akq;
                }
                for (int k = 0; k < 3; k++) {
                    double apk = a[p][k], aqk = a[q][k];
                    a[p][k] = c * apk - s * aqk;
                    a[q][k] = s * apk + c * aqk;
                }
                for (int k = 0; k < 3; k++) {
                    double vkp = v[k][p], vkq = v[k][q];
                    v[k][p] = c * vkp - s * vkq;
                    v[k][q] = s * vkp + c * vkq;
                }
            }
    }
}

double *GetMinimumBoxFromPoints(int numPoints, double *points, int numThreads)
{
    (void)numThreads;
    memset(result, 0, sizeof(result));
    if (numPoints <= 0) return result;
    double mean[3] = {0, 0, 0}, cov[3][3] = {{0}}, axes[3][3];
    for (int i = 0; i < numPoints; i++)
        for (int k = 0; k < 3; k++) mean[k] += points[3 * i + k] / numPoints;
    for (int i = 0; i < numPoints; i++)
        for (int r = 0; r < 3; r++)
            for (int c = 0; c < 3; c++)
                cov[r][c] += (points[3 * i + r] - mean[r]) * (points[3 * i + c] - mean[c]);
    jacobi(cov, axes);
    double lo[3] = {INFINITY, INFINITY, INFINITY}, hi[3] = {-INFINITY, -INFINITY, -INFINITY};
    for (int i = 0; i < numPoints; i++)
        for (int k = 0; k < 3; k++) {
            double d = 0;
            for (int j = 0; j < 3; j++) d += (points[3 * i + j] - mean[j]) * axes[j][k];
            if (d < lo[k]) lo[k] = d;
            if (d > hi[k]) hi[k] = d;
        }
    /* 0 = min, 1 = max on each principal axis */
    static const int order[8][3] = {{0,0,0},{1,1,1},{0,0,1},{0,1,0},{1,0,0},{0,1,1},{1,0,1},{1,1,0}};
    for (int c = 0; c < 8; c++)
        for (int j = 0; j < 3; j++) {
            double p = mean[j];
            for (int k = 0; k < 3; k++) p += (order[c][k] ? hi[k] : lo[k]) * axes[j][k];
            result[3 * c + j] = p;
        }
    return result;
}

using System;

namespace Torratra.Processing
{
    /// <summary>
    /// Solving linear systems by LU decomposition with partial pivoting (Crout's method).
    /// </summary>
    public static class LinearAlgebra
    {
        /// <summary>
        /// Replaces the square matrix with its LU decomposition (L below the diagonal with unit diagonal, U on and
        /// above) of a row-wise permutation of it, and returns that permutation: row i was swapped with row index[i].
        /// A singular matrix leaves zeros on U's diagonal.
        /// </summary>
        public static int[] LuDecomposition(double[,] a)
        {
            // Pivots are compared relative to their row's largest magnitude. An all-zero row gets
            // scale 0, so it never outranks a row with a nonzero entry in the column.
            int n = a.GetLength(0);
            var index = new int[n];
            var scale = new double[n];
            for (int i = 0; i < n; i++)
            {
                double big = 0;
                for (int j = 0; j < n; j++)
                {
                    big = Math.Max(big, Math.Abs(a[i, j]));
                }
                scale[i] = big == 0 ? 0 : 1 / big;
            }

            for (int k = 0; k < n; k++)
            {
                int pivot = k;
                // Starting below zero lets the first candidate win when every weighted value is 0,
                // so pivot is always set.
                double big = -1;
                for (int i = k; i < n; i++)
                {
                    double weighted = scale[i] * Math.Abs(a[i, k]);
                    if (weighted > big)
                    {
                        big = weighted;
                        pivot = i;
                    }
                }

                if (pivot != k)
                {
                    for (int j = 0; j < n; j++)
                    {
                        double swap = a[pivot, j];
                        a[pivot, j] = a[k, j];
                        a[k, j] = swap;
                    }
                    // Row k is final after this step, so only the scale of the row moved down to
                    // pivot has to be kept.
                    scale[pivot] = scale[k];
                }
                index[k] = pivot;

                // A zero pivot leaves the column unreduced. SolveVector reports this through the
                // zero on U's diagonal.
                if (a[k, k] == 0)
                {
                    continue;
                }
                for (int i = k + 1; i < n; i++)
                {
                    a[i, k] /= a[k, k];
                    for (int j = k + 1; j < n; j++)
                    {
                        a[i, j] -= a[i, k] * a[k, j];
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Solves A x = b, with A given by <see cref="LuDecomposition" /> (its result and permutation), writing x into
        /// <paramref name="bOut" /> and returning it; null when A is singular.
        /// </summary>
        public static double[] SolveVector(double[] b, double[] bOut, int[] index, double[,] lu)
        {
            int n = b.Length;
            var x = bOut;
            // bOut may be b itself for an in-place solve.
            if (!ReferenceEquals(x, b))
            {
                Array.Copy(b, x, n);
            }

            for (int i = 0; i < n; i++)
            {
                // Swaps are replayed in decomposition order. Because index[i] >= i, only entries
                // not yet substituted are moved.
                double swap = x[index[i]];
                x[index[i]] = x[i];
                x[i] = swap;
                for (int j = 0; j < i; j++)
                {
                    x[i] -= lu[i, j] * x[j];
                }
            }

            for (int i = n - 1; i >= 0; i--)
            {
                if (lu[i, i] == 0)
                {
                    return null;
                }
                for (int j = i + 1; j < n; j++)
                {
                    x[i] -= lu[i, j] * x[j];
                }
                x[i] /= lu[i, i];
            }

            return x;
        }
    }
}

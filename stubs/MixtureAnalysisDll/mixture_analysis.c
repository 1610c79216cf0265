/* Stands in for the vendor's native MixtureAnalysisDll.dll (not in the tree and not to be had), whose entry points
 * 012_Processing/src/Processing/MixtureAnalysis/MixtureAnalysis.cs imports. Written from those callers: the same
 * five cdecl entry points with the signatures their DllImports imply. Built by MixtureAnalysisDll.targets into
 * libMixtureAnalysisDll.so, which App/App.config maps the DLL name to under Mono. */

#include <math.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

/* y := alpha*op(A)*x + beta*y on float data, A column-major m x n with leading dimension lda, op(A) = A for
 * trans 'N' and A' for 'T' (BLAS sgemv, kept under the name the caller imports). Arguments by reference, f2c
 * style. As in BLAS, beta = 0 sets y without reading it. */
EXPORT int dgemv_(const char *trans, const int *m, const int *n, const float *alpha, const float *a, const int *lda,
                  const float *x, const int *incx, const float *beta, float *y, const int *incy)
{
    int transposed = trans[0] == 'T' || trans[0] == 't' || trans[0] == 'C' || trans[0] == 'c';
    int lenx = transposed ? *m : *n, leny = transposed ? *n : *m;
    int kx = *incx > 0 ? 0 : (1 - lenx) * *incx, ky = *incy > 0 ? 0 : (1 - leny) * *incy;
    int i, j;

    if (*m <= 0 || *n <= 0 || *lda < (*m > 1 ? *m : 1) || *incx == 0 || *incy == 0)
        return 0;
    for (i = 0; i < leny; i++)
    {
        float *yi = &y[ky + i * *incy];
        *yi = *beta == 0.0f ? 0.0f : *beta * *yi;
    }
    if (*alpha == 0.0f)
        return 0;
    for (i = 0; i < leny; i++)
    {
        double sum = 0.0;
        for (j = 0; j < lenx; j++)
            sum += (double)(transposed ? a[j + (size_t)i * *lda] : a[i + (size_t)j * *lda]) * x[kx + j * *incx];
        y[ky + i * *incy] += (float)(*alpha * sum);
    }
    return 0;
}

/* Pearson's correlation coefficient r of x and y (not r squared): the caller compares it with thresholds and scales
 * the concentrations by it, as it does with its own managed PearsonCorr. 0 when either vector is constant. */
EXPORT float PearsonCorrelation(int n, const float *x, const float *y)
{
    double sx = 0, sy = 0, sxx = 0, syy = 0, sxy = 0;
    int i;

    if (n <= 0)
        return 0.0f;
    for (i = 0; i < n; i++)
    {
        sx += x[i];
        sy += y[i];
    }
    sx /= n;
    sy /= n;
    for (i = 0; i < n; i++)
    {
        double dx = x[i] - sx, dy = y[i] - sy;
        sxx += dx * dx;
        syy += dy * dy;
        sxy += dx * dy;
    }
    if (sxx <= 0 || syy <= 0)
        return 0.0f;
    return (float)(sxy / sqrt(sxx * syy));
}

/* Householder reflection that maps v[p], v[l1..m-1] (stride 1) onto s*e_p. Leaves s in v[p] and returns the pivot
 * part u_p of u = (u_p, v[l1..m-1]) in *up; 0 when the column is zero. */
static void house_make(double *v, int p, int l1, int m, double *up)
{
    double s = v[p] * v[p];
    int i;

    for (i = l1; i < m; i++)
        s += v[i] * v[i];
    s = sqrt(s);
    if (s == 0.0)
    {
        *up = 0.0;
        return;
    }
    if (v[p] > 0)
        s = -s;
    *up = v[p] - s;
    v[p] = s;
}

/* Applies the reflection made by house_make on column u (pivot s = u[p], pivot part up) to c. */
static void house_apply(const double *u, double up, int p, int l1, int m, double *c)
{
    double b = up * u[p], sm;
    int i;

    if (b >= 0.0)
        return;
    sm = c[p] * up;
    for (i = l1; i < m; i++)
        sm += c[i] * u[i];
    if (sm == 0.0)
        return;
    sm /= b;
    c[p] += sm * up;
    for (i = l1; i < m; i++)
        c[i] += sm * u[i];
}

/* Lawson and Hanson's active-set algorithm for min |A x - b| subject to x >= 0 (Solving Least Squares Problems,
 * ch. 23), f2c convention: a[mda x n] column-major and b[m] are overwritten by Q'A and Q'b; x[n] out; *rnorm the
 * residual norm; w[n] the dual vector; zz[m] and index[n] work space; *mode 1 solved, 2 bad dimensions, 3 more than
 * 3n iterations. Computes in double on the float data. */
EXPORT int nnls_(float *a, const int *mda, const int *m, const int *n, float *b, float *x, float *rnorm, float *w,
                 float *zz, int *index, int *mode)
{
    const int M = *m, N = *n, MDA = *mda, itmax = 3 * N;
    double *A, *B, *Z, *X, *W, up, sm;
    int i, j, l, ip, jj, nsetp = 0, iter = 0;

    *mode = 1;
    if (M <= 0 || N <= 0 || MDA < M)
    {
        *mode = 2;
        return 0;
    }
    A = malloc(sizeof(double) * (size_t)M * N);
    B = malloc(sizeof(double) * M);
    Z = malloc(sizeof(double) * M);
    X = calloc(N, sizeof(double));
    W = calloc(N, sizeof(double));
    for (j = 0; j < N; j++)
        for (i = 0; i < M; i++)
            A[i + (size_t)j * M] = a[i + (size_t)j * MDA];
    for (i = 0; i < M; i++)
        B[i] = b[i];
    for (j = 0; j < N; j++)
        index[j] = j; /* index[0..nsetp-1]: the positive set P; index[nsetp..N-1]: the zero set Z */

    for (;;)
    {
        int t = -1, accepted = 0;

        if (nsetp >= N || nsetp >= M)
            break;
        /* dual vector w = A'(b - Ax) on Z: in the rotated frame only rows nsetp.. of the residual are non-zero */
        for (ip = nsetp; ip < N; ip++)
        {
            j = index[ip];
            sm = 0.0;
            for (l = nsetp; l < M; l++)
                sm += A[l + (size_t)j * M] * B[l];
            W[j] = sm;
        }
        /* take the most positive w_j whose column is independent of P and that enters with a positive value */
        while (!accepted)
        {
            double wmax = 0.0, asave, unorm = 0.0, *col;

            t = -1;
            for (ip = nsetp; ip < N; ip++)
            {
                if (W[index[ip]] > wmax)
                {
                    wmax = W[index[ip]];
                    t = ip;
                }
            }
            if (t < 0)
                break;
            j = index[t];
            col = &A[(size_t)j * M];
            asave = col[nsetp];
            for (l = 0; l < nsetp; l++)
                unorm += col[l] * col[l];
            unorm = sqrt(unorm);
            house_make(col, nsetp, nsetp + 1, M, &up);
            if (up != 0.0 && unorm + fabs(col[nsetp]) * 0.01 - unorm > 0.0)
            {
                memcpy(Z, B, sizeof(double) * M);
                house_apply(col, up, nsetp, nsetp + 1, M, Z);
                if (Z[nsetp] / col[nsetp] > 0.0)
                    accepted = 1;
            }
            if (!accepted)
            {
                col[nsetp] = asave;
                W[j] = 0.0;
            }
        }
        if (!accepted)
            break;

        /* move column j from Z to P and rotate the other Z columns and b with the same reflection */
        index[t] = index[nsetp];
        index[nsetp] = j;
        for (ip = nsetp + 1; ip < N; ip++)
            house_apply(&A[(size_t)j * M], up, nsetp, nsetp + 1, M, &A[(size_t)index[ip] * M]);
        for (l = nsetp + 1; l < M; l++)
            A[l + (size_t)j * M] = 0.0;
        memcpy(B, Z, sizeof(double) * M);
        W[j] = 0.0;
        nsetp++;

        /* inner loop: solve on P; while some of the solution is not positive, step back into the feasible region
         * and drop the variables that reach zero */
        for (;;)
        {
            double alpha = 2.0;

            for (ip = nsetp - 1; ip >= 0; ip--)
            {
                int c = index[ip];
                for (l = ip + 1; l < nsetp; l++)
                    Z[ip] -= A[ip + (size_t)index[l] * M] * Z[l];
                Z[ip] /= A[ip + (size_t)c * M];
            }
            jj = -1;
            for (ip = 0; ip < nsetp; ip++)
            {
                if (Z[ip] <= 0.0)
                {
                    double q = -X[index[ip]] / (Z[ip] - X[index[ip]]);
                    if (q < alpha)
                    {
                        alpha = q;
                        jj = ip;
                    }
                }
            }
            if (jj < 0)
                break;
            if (++iter > itmax)
            {
                *mode = 3;
                goto done;
            }
            for (ip = 0; ip < nsetp; ip++)
                X[index[ip]] += alpha * (Z[ip] - X[index[ip]]);

            /* remove index[jj] and then every other variable of P that is no longer positive */
            do
            {
                int removed = index[jj];
                X[removed] = 0.0;
                for (ip = jj + 1; ip < nsetp; ip++)
                {
                    int cj = index[ip];
                    double p = A[ip - 1 + (size_t)cj * M], q = A[ip + (size_t)cj * M], r = hypot(p, q), cs, sn;
                    index[ip - 1] = cj;
                    if (r == 0.0)
                        continue;
                    cs = p / r;
                    sn = q / r;
                    for (l = 0; l < N; l++)
                    {
                        double *u = &A[ip - 1 + (size_t)l * M], *v = &A[ip + (size_t)l * M], tmp = cs * *u + sn * *v;
                        *v = -sn * *u + cs * *v;
                        *u = tmp;
                    }
                    A[ip - 1 + (size_t)cj * M] = r;
                    A[ip + (size_t)cj * M] = 0.0;
                    sm = cs * B[ip - 1] + sn * B[ip];
                    B[ip] = -sn * B[ip - 1] + cs * B[ip];
                    B[ip - 1] = sm;
                }
                nsetp--;
                index[nsetp] = removed;
                jj = -1;
                for (ip = 0; ip < nsetp; ip++)
                {
                    if (X[index[ip]] <= 0.0)
                    {
                        jj = ip;
                        break;
                    }
                }
            } while (jj >= 0);
            memcpy(Z, B, sizeof(double) * M);
        }
        for (ip = 0; ip < nsetp; ip++)
            X[index[ip]] = Z[ip];
    }

done:
    sm = 0.0;
    for (l = nsetp; l < M; l++)
        sm += B[l] * B[l];
    *rnorm = (float)sqrt(sm);
    for (j = 0; j < N; j++)
    {
        x[j] = (float)X[j];
        w[j] = (float)W[j];
        for (i = 0; i < M; i++)
            a[i + (size_t)j * MDA] = (float)A[i + (size_t)j * M];
    }
    for (i = 0; i < M; i++)
    {
        b[i] = (float)B[i];
        zz[i] = (float)Z[i];
    }
    free(A);
    free(B);
    free(Z);
    free(X);
    free(W);
    return 0;
}

/* Non-negative orthogonal matching pursuit: y ~ A x with x >= 0 and few non-zero x, A row-major m x n. Each step takes
 * the column (not yet taken) with the largest positive correlation with the residual and refits all taken columns
 * by NNLS; it stops when |y - A x| <= corr_max (the caller passes an error tolerance), when no column correlates
 * positively with the residual, or when min(m, n) columns are taken. x[n] out. alternatives[0] (the caller passes
 * one element) out: the column not used whose correlation with the final residual is largest and positive, i.e.
 * the one the pursuit would take next, or n when there is none. Returns the number of non-zero x. */
EXPORT int nnomp(const float *A, const float *y, int m, int n, float corr_max, float *x, int *alternatives)
{
    int *taken, *index, *order, k = 0, i, j, l, mode, nonzero = 0;
    float *sub, *b, *coef, *w, *zz, rnorm;
    double *r, *colnorm, rn;

    alternatives[0] = n;
    if (m <= 0 || n <= 0)
        return 0;
    taken = calloc(n, sizeof(int));
    order = malloc(sizeof(int) * n);
    index = malloc(sizeof(int) * n);
    sub = malloc(sizeof(float) * (size_t)m * n);
    b = malloc(sizeof(float) * m);
    coef = malloc(sizeof(float) * n);
    w = malloc(sizeof(float) * n);
    zz = malloc(sizeof(float) * m);
    r = malloc(sizeof(double) * m);
    colnorm = calloc(n, sizeof(double));
    for (j = 0; j < n; j++)
        x[j] = 0.0f;
    for (i = 0; i < m; i++)
    {
        r[i] = y[i];
        for (j = 0; j < n; j++)
            colnorm[j] += (double)A[(size_t)i * n + j] * A[(size_t)i * n + j];
    }
    for (j = 0; j < n; j++)
        colnorm[j] = sqrt(colnorm[j]);

    for (;;)
    {
        double best = 0.0;
        int pick = -1;

        rn = 0.0;
        for (i = 0; i < m; i++)
            rn += r[i] * r[i];
        rn = sqrt(rn);
        for (j = 0; j < n; j++)
        {
            double c = 0.0;
            if (taken[j] || colnorm[j] == 0.0)
                continue;
            for (i = 0; i < m; i++)
                c += A[(size_t)i * n + j] * r[i];
            c /= colnorm[j];
            if (c > best)
            {
                best = c;
                pick = j;
            }
        }
        if (rn <= corr_max || k >= m || k >= n || pick < 0)
        {
            alternatives[0] = pick < 0 ? n : pick;
            break;
        }
        taken[pick] = 1;
        order[k++] = pick;

        /* refit on the taken columns: NNLS on their column-major copy */
        for (l = 0; l < k; l++)
            for (i = 0; i < m; i++)
                sub[i + (size_t)l * m] = A[(size_t)i * n + order[l]];
        for (i = 0; i < m; i++)
            b[i] = y[i];
        nnls_(sub, &m, &m, &k, b, coef, &rnorm, w, zz, index, &mode);
        for (l = 0; l < k; l++)
            x[order[l]] = coef[l];
        for (i = 0; i < m; i++)
        {
            double s = y[i];
            for (l = 0; l < k; l++)
                s -= (double)A[(size_t)i * n + order[l]] * coef[l];
            r[i] = s;
        }
    }
    for (j = 0; j < n; j++)
        if (x[j] > 0.0f)
            nonzero++;
    free(taken);
    free(order);
    free(index);
    free(sub);
    free(b);
    free(coef);
    free(w);
    free(zz);
    free(r);
    free(colnorm);
    return nonzero;
}

/* Declared by the caller but never called. Removes from each of the nDict library spectra (Dict, one after the
 * other) and the ntarget target spectra (target, likewise), N_spectrum points each over the Raman shifts in shift,
 * the lower convex hull of its points (a rubber-band baseline), in place. Returns 0. */
EXPORT int baseline_correction(const float *shift, float *Dict, float *target, int N_spectrum, int nDict, int ntarget)
{
    int *hull = malloc(sizeof(int) * (N_spectrum > 0 ? N_spectrum : 1)), s, i;

    for (s = 0; s < nDict + ntarget && N_spectrum > 1; s++)
    {
        float *v = s < nDict ? &Dict[(size_t)s * N_spectrum] : &target[(size_t)(s - nDict) * N_spectrum];
        int h = 0, k = 0;

        for (i = 0; i < N_spectrum; i++)
        {
            /* drop the last hull point while it lies on or above the line from the one before it to point i */
            while (h >= 2 && (double)(shift[hull[h - 1]] - shift[hull[h - 2]]) * (v[i] - v[hull[h - 2]]) -
                                     (double)(v[hull[h - 1]] - v[hull[h - 2]]) * (shift[i] - shift[hull[h - 2]]) <= 0)
                h--;
            hull[h++] = i;
        }
        for (i = 0; i < N_spectrum; i++)
        {
            double t;
            while (k < h - 2 && hull[k + 1] <= i)
                k++;
            t = shift[hull[k + 1]] == shift[hull[k]] ? 0.0
                : (shift[i] - shift[hull[k]]) / (double)(shift[hull[k + 1]] - shift[hull[k]]);
            v[i] -= (float)(v[hull[k]] + t * (v[hull[k + 1]] - v[hull[k]]));
        }
    }
    free(hull);
    return 0;
}

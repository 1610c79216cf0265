/*
 * Deconvolves a measured mixture spectrum into library components through native routines loaded
 * from an extracted DLL. The constructor baseline-corrects the measured spectrum and each library
 * spectrum. It keeps only the library spectra that correlate with the measurement above a
 * tolerance and packs them column by column into one flat matrix, with negatives clamped to zero.
 * RamanDeconvolution then runs the stages in order: a non-negative least-squares screen
 * (ModelEfficient), then either a sparse refinement (RefineModel) or, when the fit correlates
 * poorly, an estimate of an unknown residual spectrum added as an extra column, and finally
 * CalibrationModel, which turns coefficients into concentrations. The native calls share
 * one-element by-reference argument arrays held in fields, and CalibrationModel can grow the
 * stored matrix, so later calls on the same instance see that extra column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Torratra.Common;
using Torratra.DataTypes;

namespace Torratra.Processing
{
    /// <summary>
    /// Each instance holds one measured spectrum and one reduced library, both built at
    /// construction; every analysis method reads those fields rather than taking them as arguments.
    /// </summary>
    public class MixtureAnalysis
    {
        /// <summary>
        /// Name used by every DllImport below, and also the file name under which LoadDlls writes
        /// the embedded library.
        /// </summary>
        private const string Dll = "MixtureAnalysisDll.dll";
        /// <summary>
        /// Full target path for the extracted native library; as a field initializer it runs
        /// DataLocations.Load() before the constructor body.
        /// </summary>
        private readonly string _mixtureAnalysisDll = System.IO.Path.Combine(DataLocations.Load().DllFolder, Dll);

        /// <summary>
        /// Preconditions: items must be non-empty, and original and every item must have at least
        /// as many intensities as items[0], whose count sets the spectrum length for everything
        /// below. The Intensities lists of original and of each item are replaced by their
        /// baseline-corrected versions, so callers see the change.
        /// </summary>
        public MixtureAnalysis(SpectrumItem original, List<SpectrumItem> items, float threshold, float sensitivity,
            float correlationTol)
        {
            _correTol = correlationTol;
            int baselinecorr = 0; //manuell auf 0 gesetzt
            const int baselinemaxnumit = 115; //manuell auf 115 gesetzt
            _threshold = threshold;
            _sensitivity = sensitivity;
            // All later index arithmetic treats every spectrum as exactly _spectrumSize points.
            _spectrumSize = items[0].Intensities.Count;
            int firstw = items[0].FirstWavenumber;

            // Correction runs before the library loop's correlation test, so screening compares
            // corrected spectra with each other.
            original.Intensities = SpectralMath.BaselineSpectrumItem(original, baselinemaxnumit, baselinecorr); //pretreatment

            // _target holds exactly one spectrum, so every later count of targets (length divided
            // by _spectrumSize) evaluates to 1.
            _target = new float[_spectrumSize];
            // _shifts gets one wavenumber per point, counting up by one from the first library
            // item's starting wavenumber; a start of 200 gives 200, 201, 202 and so on.
            _shifts = new float[_spectrumSize];


            for (var i = 0; i < _spectrumSize; i++)
            {
                _target[i] = original.Intensities[i];
                _shifts[i] = firstw + i;
            }


            // Spectra that pass the screen are appended end to end, so kept spectrum k occupies
            // libVec[k*_spectrumSize .. (k+1)*_spectrumSize-1], the column-major layout the native
            // routines read.
            var libVec = new List<float>();
            var libName = new List<string>();
            for (var i = 0; i < items.Count; i++)
            {
                items[i].Intensities = SpectralMath.BaselineSpectrumItem(items[i], baselinemaxnumit, baselinecorr); //pretreatment
                // Screening uses the managed PearsonCorr on the corrected lists; a flat spectrum
                // gives 0/0 = NaN there, which fails the > test, so that item is dropped. With a
                // tolerance of 0.3, an item with r = 0.45 is kept and one with r = 0.2 is not.
                if (PearsonCorr(original.Intensities, items[i].Intensities) > _correTol)
                {
                    libName.Add(items[i].Name);
                    for (var j = 0; j < _spectrumSize; j++)
                    {
                        libVec.Add(items[i].Intensities[j]);
                    }
                }
            }
            // Integer division counts the kept spectra; if none pass, _libSize is 0 and the
            // library and every size-dependent array below are empty.
            _libSize = libVec.Count / _spectrumSize; //reduced library size
            _libNames = new string[_libSize];
            for (var i = 0; i < libName.Count; i++)
            {
                _libNames[i] = libName[i];
            }
            _dict = new float[_libSize * _spectrumSize];
            // Negative intensities left after baseline correction are set to zero here for the
            // target and in the next loop for the library, so both are non-negative before any
            // fit.
            for (var i = 0; i < _target.Length; i++)
            {
                if (_target[i] < 0)
                {
                    _target[i] = 0;
                }
            }
            for (var i = 0; i < _dict.Length; i++)
            {
                _dict[i] = libVec[i];
                if (_dict[i] < 0)
                {
                    _dict[i] = 0;
                }
            }
            // The native routines take every scalar by reference, so each scalar argument lives in
            // a one-element array: _m and _mda give the row count (points per spectrum), _n the
            // column count of the reduced library, and _lda the leading dimension of the
            // column-major matrix.
            _m = new int[] {_spectrumSize};
            _n = new int[] {_libSize};
            _mda = new int[] {_spectrumSize};
            _rnorm = new float[1];
            _w = new float[_libSize];
            _zz = new float[_spectrumSize];
            _index = new int[_libSize];
            _mode = new int[1];
            // 'N' requests matrix times vector without transposing; 'T' would use the transpose.
            _noTransp = new char[] {'N'};
            _yesTransp = new char[] {'T'};
            // _alpha = 1 and the default _beta = 0 make dgemv_ compute y = A·x and overwrite y;
            // callers that need y = A·x − y pass their own {-1} as beta.
            _alpha = new float[] {1};
            _lda = new int[] {_spectrumSize};
            _incx = new int[] {1};
            _beta = new float[1];
            _incy = new int[] {1};
        }

        /// <summary>
        /// Follows the BLAS gemv argument order, y = alpha·op(A)·x + beta·y, with each scalar
        /// passed as a one-element array; here all matrices, vectors and scalars are
        /// single-precision floats.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int dgemv_(char[] trans, int[] m, int[] n, float[] alpha, float[] mat, int[] lda,
            float[] xVec,
            int[] incx, float[] beta, float[] yVec, int[] incy);


        /// <summary>
        /// Takes the element count by value; used to score how well a reconstructed spectrum
        /// matches a measured one.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern float PearsonCorrelation(int nElts, float[] xVec, float[] yVec);

        /// <summary>
        /// Follows the Lawson–Hanson NNLS argument list: it minimises ||A·x − b|| subject to x ≥ 0
        /// for a column-major A with mda rows and n columns, writing the solution into x and the
        /// residual norm into rnorm; w, zz and index are work arrays sized n, m and n. That routine
        /// overwrites A and b, so callers here pass copies.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int nnls_(float[] a, int[] mda, int[] m, int[] n, float[] b, float[] x, float[] rnorm,
            float[] w, float[] zz, int[] index, int[] mode);

        /// <summary>
        /// Takes a row-major matrix (see getRowMjorMatrixData), the target y and a stopping error;
        /// it writes coefficients into x and index information into alternatives, which RefineModel
        /// reads as column positions.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int nnomp(float[] A, float[] y, int m, int n, float corr_max, float[] x,
            int[] alternatives);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern int baseline_correction(float[] shift, float[] Dict, float[] target, int N_spectrum,
            int nDict, int ntarget);

        /// <summary>
        /// Makes sure the DLL folder exists, then writes the embedded resource to
        /// _mixtureAnalysisDll, so the file is on disk before the imported functions are used.
        /// </summary>
        public void LoadDlls()
        {
            if (!System.IO.Directory.Exists(DataLocations.Load().DllFolder))
            {
                System.IO.Directory.CreateDirectory(DataLocations.Load().DllFolder);
            }

            var resourcePath = "Torratra.Processing.DLLs.MixtureAnalysisDll.dll";
            ReflectionTools.ExtractToFile(Assembly.GetExecutingAssembly(), resourcePath, _mixtureAnalysisDll);
        }

        //transpose(%m %n), non transpose(%n %m)

        private float[] _dict;
        /// <summary>
        /// The measured spectrum after baseline correction and clamping: one column of
        /// _spectrumSize points.
        /// </summary>
        private float[] _target;
        private float[] _shifts;
        /// <summary>
        /// Names of the kept library spectra, in the same order as the columns of _dict, so a
        /// column index from any fit maps directly to a name here.
        /// </summary>
        private string[] _libNames;
        /// <summary>
        /// Number of kept library columns; also the index at which an appended unknown-spectrum
        /// column sits.
        /// </summary>
        private int _libSize;
        private int _spectrumSize;
        /// <summary>
        /// Correlation that ModelEfficient's reconstruction must exceed for the fit to count as
        /// complete (residual index 0).
        /// </summary>
        private float _threshold;
        /// <summary>
        /// Passed to RefineModel as corr_max, which sets its stopping error.
        /// </summary>
        private float _sensitivity;
        private int[] _m;
        private int[] _n;
        private int[] _mda;
        /// <summary>
        /// _rnorm and _zz are NNLS output and work arrays; ModelStatistics and
        /// ComputeResidualSpectrum replace them with fresh arrays on each call.
        /// </summary>
        private float[] _rnorm;
        private float[] _w;
        private float[] _zz;
        private int[] _index;
        private int[] _mode;
        private char[] _noTransp;
        private char[] _yesTransp;
        private float[] _alpha;
        private int[] _lda;
        private int[] _incx;
        private float[] _beta;
        private int[] _incy;
        /// <summary>
        /// Minimum Pearson correlation a library spectrum needs with the measurement to stay in the
        /// reduced library.
        /// </summary>
        private float _correTol;

        //Hauptmethoden

        public Tuple<List<int>, float, int>
            ModelEfficient(float[] dict, float[] mixtureElt)
        {
            // Fits the mixture as a non-negative combination of every dict column, keeps the
            // columns with a non-zero coefficient, rebuilds the spectrum and reports its
            // correlation; dict may be _dict or _dict with an appended unknown column, and result
            // gets one coefficient per column.
            var result = new float[dict.Length / _spectrumSize];
            var tmpDict = new float[dict.Count()];
            // The copies shield dict and mixtureElt from nnls_, which overwrites its matrix and
            // right-hand side; dgemv_ below reuses the unmodified dict, and the correlation uses
            // the original mixture.
            Array.Copy(dict, tmpDict, dict.Length);
            var tmpMixtureElt = new float[mixtureElt.Count()];
            Array.Copy(mixtureElt, tmpMixtureElt, mixtureElt.Length);
            // The column count goes in as a fresh array sized to this dict, and the weight and
            // index work arrays are allocated to match it; zz and the row counts come from the
            // shared fields.
            nnls_(tmpDict, _mda, _m, new[] {result.Length}, tmpMixtureElt, result, _rnorm, new float[result.Length], _zz, new int[result.Length], _mode);
            var candidates = new List<int>();
            for (var i = 0; i < result.Length; i++)
            {
                // Coefficients at or below 1e-6 in magnitude count as absent, so an NNLS solution
                // of [0.8, 0, 3e-7, 0.2] yields candidates [0, 3].
                if (Math.Abs(result[i]) > 1e-6)
                {
                    candidates.Add(i);
                }
            }
            var prod = new float[_spectrumSize];
            // prod = dict·result, using the column count held in _n (the reduced library size) and
            // beta 0, so prod is overwritten.
            dgemv_(_noTransp, _m, _n, _alpha, dict, _lda, result,
                _incx, _beta, prod, _incy);
            var corr = PearsonCorrelation(_spectrumSize, prod, mixtureElt);
            int residualIndex;
            // 0 means the reconstruction already explains the mixture; 1 sends RamanDeconvolution
            // to unknown-spectrum estimation. With _threshold 0.95, r = 0.97 gives 0 and r = 0.95
            // gives 1.
            if (corr > _threshold)
            {
                residualIndex = 0;
            }
            else
            {
                residualIndex = 1;
            }
            return new Tuple<List<int>, float, int>(candidates, corr, residualIndex);
        }


        public Tuple<List<int>, List<int>> RefineModel(float[] dict, List<int> idOfCandidates, float[] mixtureElt,
            float corr_max)
        {
            // Narrows the NNLS candidates with the native nnomp solver on unit-norm columns: each
            // candidate column is copied and divided by its Euclidean norm, so the solver compares
            // shapes rather than intensities.
            var dictList = new List<float>[idOfCandidates.Count()];

            var cand_count = 0;
            var sqSumRoots = new List<double>(); //Quadratsumme nach Normalisieren des ursprünglichen Dictionarys

            foreach (var id in idOfCandidates)
            {
                dictList[cand_count] = new List<float>(); //jede Spalte 
                var sqSum = 0f;
                // Column id occupies dict[id*_spectrumSize .. (id+1)*_spectrumSize-1].
                for (var j = id * _spectrumSize; j < (id + 1) * _spectrumSize; j++)
                {
                    dictList[cand_count].Add(dict[j]);
                    sqSum += dict[j] * dict[j];
                }
                var newSqSum = Math.Sqrt(sqSum);
                sqSumRoots.Add(newSqSum);
                dictList[cand_count] = dictList[cand_count].Select(x => x / (float) newSqSum).ToList();
                cand_count++;
            }

            // The normalized columns are packed back side by side in candidate order, so position
            // i here stands for idOfCandidates[i].
            var match = new float[idOfCandidates.Count() * _spectrumSize];
            for (var i = 0; i < idOfCandidates.Count(); i++)
            {
                for (var j = 0; j < _spectrumSize; j++)
                {
                    match[i * _spectrumSize + j] = dictList[i][j];
                }
            }
            var numRow = _spectrumSize;
            var numCol = idOfCandidates.Count();

            var candVec = new float[numCol];
            var activeRows = new int[1];
          
            // The stopping error scales with the mixture's norm: a mixture of norm 200 with
            // corr_max 0.98 gives epsilon = 200 × 0.02 = 4.
            var epsilon = (float) Norm(mixtureElt);
            epsilon *= 1 - corr_max; //error = norm(mixtureElt)*(1-corr_max)
      
            var matRowMajor = new float[match.Count()];
            // nnomp reads row-major data, so the column-major block is first transposed into a new
            // array.
            getRowMjorMatrixData(_spectrumSize, idOfCandidates.Count(), match, matRowMajor);
            // numRow and numCol describe the normalized candidate matrix; candVec receives one
            // coefficient per candidate and activeRows a single index.
            nnomp(matRowMajor, mixtureElt, numRow, numCol, epsilon, candVec, activeRows);

            var candidateC = new List<int>();
            var countC = 0;
            // Only strictly positive coefficients keep a candidate, and each is translated back
            // from its position to its original column id.
            foreach (var x in idOfCandidates)
            {
                if (candVec[countC] > 0)
                {
                    candidateC.Add(x);
                }
                countC++;
            }

            var alt = new List<int>();
            // activeRows has one element, so at most one alternative is reported; an index at or
            // past the candidate count is ignored rather than translated.
            for (var i = 0; i < activeRows.Count(); i++)
            {
                if (activeRows[i] < idOfCandidates.Count())
                {
                    alt.Add(idOfCandidates[activeRows[i]]);
                }
            }

            return new Tuple<List<int>, List<int>>(candidateC, alt);
        }

        public Tuple<float[], List<float>, double, double, float>
            ModelStatistics(List<int> libPos, float[] target_select)
        {
            // Fits target_select with NNLS on the chosen _dict columns only. It returns the raw
            // coefficients, their shares of the total, the absolute and relative residual norms,
            // and the correlation of the fitted spectrum with the target.
            var libMatrix = new float[libPos.Count() * _spectrumSize];
            ExtractLibrary(_dict, libPos, libMatrix);
            var x = new float[libPos.Count()];
            var n = new int[] {libPos.Count()};
            // Replaces the shared NNLS output and work arrays; every size below follows
            // libPos.Count().
            _rnorm = new float[1];
            var w = new float[libPos.Count()];
            _zz = new float[_spectrumSize];
            var index = new int[libPos.Count()];
            var mode = new int[1];
            // The extracted matrix and the target are copied so nnls_ cannot overwrite them, since
            // both are reused below for the residual and the correlation.
            var tmpLibMatrix = new float[libMatrix.Count()];
            var tmpTargetSelect = new float[target_select.Count()];
            for (var i = 0; i < libMatrix.Count(); i++)
            {
                tmpLibMatrix[i] = libMatrix[i];
            }
            for (var i = 0; i < target_select.Count(); i++)
            {
                tmpTargetSelect[i] = target_select[i];
            }
            nnls_(tmpLibMatrix, _mda, _m, n, tmpTargetSelect, x, _rnorm, w, _zz, index, mode);
            var compAbundances = new List<float>();
            // Each share is a coefficient divided by the coefficients' sum: x = [2, 6] gives
            // [0.25, 0.75]; if every coefficient is 0, the division yields NaN shares.
            var norm = SumElts(x);
            for (var i = 0; i < x.Count(); i++)
            {
                var newVal = x[i] / norm;
                compAbundances.Add(newVal);
            }
            // vec starts as a copy of the target and is overwritten in place by dgemv_.
            var vec = new float[target_select.Count()];
            for (var i = 0; i < target_select.Count(); i++)
            {
                vec[i] = target_select[i];
            }
            var alpha = new float[] {-1};
            var numCol = new int[] {libPos.Count()};
            // With alpha 1 and beta −1 this computes vec = libMatrix·x − target, whose norm equals
            // the residual norm ||target − libMatrix·x||.
            dgemv_(_noTransp, _m, numCol, _alpha, libMatrix, _lda, x, _incx,
                alpha, vec, _incy);
            var r_n = Norm(vec); //norm of absolute Vector
            // A residual norm of 3 against a target norm of 60 gives a ratio of 0.05.
            var r_n_ratio = r_n / Norm(target_select); //norm of relative Vector
            var prod = new float[_spectrumSize];
            // The same product with beta 0 yields the fitted spectrum itself, which the
            // correlation then compares with the target.
            dgemv_(_noTransp, _m, n, _alpha, libMatrix, _lda, x, _incx, _beta, prod, _incy);
            var r_corr = PearsonCorrelation(_spectrumSize, prod, target_select);

            return new Tuple<float[], List<float>, double, double, float>(x, compAbundances, r_n, r_n_ratio, r_corr);
        }


        public Tuple<List<int>, List<float>, float[]> CalibrationModel(List<int>[] result_lib,
            List<float>[] result_f, int unknown)
        {
            // Votes across targets to decide the final component set, then computes concentrations
            // per target; column j is kept when more than half of the targets flagged it.
            var numTarget = _target.Count() / _spectrumSize; //number of target components
            var lib = new List<int>();
            // lib[j] sums the 0/1 flags of column j over all targets, so its length follows
            // result_lib[0].
            for (var j = 0; j < result_lib[0].Count(); j++)
            {
                var tmpInt = 0;
                for (var i = 0; i < result_lib.Count(); i++)
                {
                    tmpInt += result_lib[i][j];
                }
                lib.Add(tmpInt);
            }
            var compIndex = new List<int>(); //component index
            for (var i = 0; i < lib.Count(); i++)
            {
                // With one target the cut is 0.5, so any column that target flagged is kept; with
                // four targets a column needs at least three votes.
                if (lib[i] > numTarget / 2f)
                {
                    compIndex.Add(i);
                }
            }
            var concentrations = new List<float>(); //component concentrations
            // f stays all zeros unless a residual spectrum is chosen below; it is returned as the
            // residual.
            var f = new float[_spectrumSize];
            for (var i = 0; i < numTarget; i++)
            {
                var tmpVec = new float[_spectrumSize];
                var tmpList = new List<int>();
                tmpList.Add(i);
                ExtractLibrary(_target, tmpList, tmpVec);
                tmpList.Clear();
                // unknown 0: concentrations come straight from a fit on the kept library columns.
                if (unknown == 0)
                {
                    var s = ModelStatistics(compIndex, tmpVec);
                    var concFactor = s.Item5; //correlation coefficient
                    // The coefficients were fitted against raw column intensities, so each is
                    // multiplied by its column's Euclidean norm; the results are rescaled to sum
                    // to 1 and then scaled by the fit correlation. x = [2, 1] with norms [1, 4]
                    // gives [2, 4], then [1/3, 2/3], and with r = 0.9 the concentrations [0.3,
                    // 0.6].
                    var xSelect = new float[_spectrumSize * compIndex.Count()];
                    ExtractLibrary(_dict, compIndex, xSelect);
                    var denom = new float[compIndex.Count()];
                    for (var j = 0; j < compIndex.Count(); j++)
                    {
                        var sqSum = 0f;
                        for (var k = j * _spectrumSize; k < (j + 1) * _spectrumSize; k++)
                        {
                            sqSum += xSelect[k] * xSelect[k];
                        }
                        var newSqSum = Math.Sqrt(sqSum);
                        denom[j] = (float) newSqSum;
                    }

                    var primConc = MultiplyVectorElts(s.Item1, denom);
                    var sumPrimConc = SumElts(primConc);
                    sumPrimConc = 1f / sumPrimConc;
                    primConc = ScalarVectorMultiplication(primConc, sumPrimConc);
                    for (var j = 0; j < primConc.Length; j++)
                    {
                        concentrations.Add(concFactor * primConc[j]);
                    }
                }

                else
                {
                    // Otherwise the target's own flagged columns are compared with the voted set;
                    // if they differ in either direction, the residual spectrum is re-estimated
                    // against the whole library and stored for that target, replacing any earlier
                    // entry.
                    var res = result_lib[i];
                    var res2 = new List<int>();

                    for (var j = 0; j < res.Count(); j++)
                    {
                        if (res[j] > 0)
                        {
                            res2.Add(j);
                        }
                    }
                    var alt1 = SetDiff(compIndex, res2);
                    var alt2 = SetDiff(res2, compIndex);
                    if ((alt1.Count() > 0) || (alt2.Count() > 0))
                    {
                        f = UnknownSpectrumRefined(_dict, tmpVec);
                        result_f[i] = new List<float>();
                        for (var j = 0; j < f.Length; j++)
                        {
                            result_f[i].Add(f[j]);
                        }
                    }
                }
            }
            // Requires a residual spectrum in result_f for every target, since each one is read
            // and scored here.
            if (unknown == 1)
            {
                var objConst = new float[numTarget];


                // Each candidate residual is min–max scaled to [0, 1] and scored by the norm of
                // the scaled vector; [−1, 1, 3] becomes [0, 0.5, 1], with a score of √1.25 ≈
                // 1.118.
                for (var i = 0; i < numTarget; i++)
                {
                    var spectra = List2Array(result_f[i]); //spectra = %column spectrum of residual spectra
                    var negMinSpectra = new float[1];
                    var maxSpectra = new float[1];
                    var minIndex = new int[1];
                    var maxIndex = new int[1];
                    MinOfVectorEntries(spectra, negMinSpectra, minIndex); //minimum intensity
                    negMinSpectra[0] = -negMinSpectra[0];
                    MaxOfVectorEntries(spectra, maxSpectra, maxIndex); //maximum intensity
                    var negMinMax = maxSpectra[0] + negMinSpectra[0];
                    negMinMax = 1f / negMinMax;
                    objConst[i] = (float) Norm(ScalarVectorMultiplication(
                        ScalarVectorAddition(spectra, negMinSpectra[0]), negMinMax));
                }
                var minObjConst = new float[1];
                var minIndex1 = new int[1];
                // The lowest-scoring residual becomes f, which every target below shares.
                MinOfVectorEntries(objConst, minObjConst, minIndex1);
                f = List2Array(result_f[minIndex1[0]]);

                for (var i = 0; i < numTarget; i++)
                {
                    var tmpVec = new float[_spectrumSize];
                    var tmpList = new List<int>();
                    tmpList.Add(i);
                    ExtractLibrary(_target, tmpList, tmpVec);
                    tmpList.Clear();
                    var newDictLength = _dict.Length;
                    // This resizes the field itself, so f becomes a lasting extra column of _dict
                    // that ModelStatistics and later calls see; each pass of this loop appends
                    // another copy of f.
                    Array.Resize(ref _dict, _dict.Length + _spectrumSize); //important
                    var count = 0;
                    for (var j = newDictLength; j < _dict.Length; j++)
                    {
                        _dict[j] = f[count];
                        count++;
                    }
                    var tmpDict = _dict;
                    var compIndex2 = new List<int>();
                    foreach (var x in compIndex) //compIndex + %n_lib +1
                    {
                        compIndex2.Add(x);
                    }
                    // Index _libSize is the first column past the kept library, where f was
                    // appended on the first pass.
                    compIndex2.Add(_libSize);
                    var s = ModelStatistics(compIndex2, tmpVec);
                    var concFactor = s.Item5;
                    var xSelect = new float[_spectrumSize * compIndex2.Count()];
                    ExtractLibrary(tmpDict, compIndex2, xSelect);
                    // Concentrations use the same norm weighting as the unknown-0 branch but
                    // include the unknown column, so the last value in each target's group belongs
                    // to the residual spectrum.
                    var denom = new float[compIndex2.Count()];
                    for (var j = 0; j < compIndex2.Count(); j++)
                    {
                        var sqSum = 0f;
                        for (var k = j * _spectrumSize; k < (j + 1) * _spectrumSize; k++)
                        {
                            sqSum += xSelect[k] * xSelect[k];
                        }
                        var value = Math.Sqrt(sqSum);
                        denom[j] = (float) value;
                    }
                    var primConc = MultiplyVectorElts(s.Item1, denom);
                    var sumPrimConc = SumElts(primConc);

                    sumPrimConc = 1f / sumPrimConc;
                    primConc = ScalarVectorMultiplication(primConc, sumPrimConc);
                    for (var j = 0; j < primConc.Length; j++)
                    {
                        concentrations.Add(concFactor * primConc[j]);
                    }
                }
            }
            // compIndex lists library columns only; concentrations holds compIndex.Count() values
            // per target, plus one more per target in the unknown case.
            return new Tuple<List<int>, List<float>, float[]>(compIndex, concentrations, f);
        }

        public DeconvolutionResult RamanDeconvolution()
        {
            // Runs the screening and refinement stages for each target, then gathers names,
            // concentrations, alternatives and the residual spectrum into one result.
            var spectrumNew = new float[_spectrumSize];
            var returnable = new DeconvolutionResult();
            // The -1 is overwritten on the first pass of the target loop.
            returnable.ResidualIndex = -1;
            var nTarget = _target.Count() / _spectrumSize; //number of target components
            var result_f = new List<float>[nTarget];
            var result_lib = new List<int>[nTarget];
            // result_lib[i][j] becomes 1 when library column j is judged present in target i.
            for (var i = 0; i < nTarget; i++)
            {
                result_lib[i] = new List<int>();
                for (var j = 0; j < _libSize; j++)
                {
                    result_lib[i].Add(0);
                }
            }
            var foundCompounds = new List<int>();
            for (var i = 0; i < _libSize; i++)
            {
                foundCompounds.Add(i);
            }
            for (var i = 0; i < nTarget; i++)
            {
                var inputSpectrum = new float[_spectrumSize];
                var tmpTargetVec = new List<int>();
                tmpTargetVec.Add(i);
                MixtureFragmentCopy(tmpTargetVec, inputSpectrum);
                var result = ModelEfficient(_dict, inputSpectrum);
                var candidate = result.Item1;
               
                
                _ = result.Item2;
                // Only the last target's residual index survives to reach CalibrationModel.
                returnable.ResidualIndex = result.Item3;
                //will be modified in refinement (stage3)
                var candidate2 = new List<int>();
                var alt = new List<int>();

                if (returnable.ResidualIndex == 0)
                {
                    // Good fit: refine the NNLS candidates and flag what survives; result_f[i]
                    // stays null for this target.
                    var result2 = RefineModel(_dict, candidate, inputSpectrum, _sensitivity);
                    candidate2 = result2.Item1;
                    alt = result2.Item2;
                    foreach (var x in candidate2)
                    {
                        if (x >= 0)
                        {
                            result_lib[i][x] = 1; //Components to target component i
                        }
                    }
                }
                else
                {
                    // Poor fit: estimate an unknown spectrum from the full library, add it as one
                    // extra column, and repeat screening and refinement with it.
                    spectrumNew = UnknownSpectrumRefined(_dict, inputSpectrum); //unknown spectrum is computed
                    var newDictLength = _dict.Length;
                    var newDict = _dict;
                    // Array.Resize allocates a new array and points newDict at it, leaving _dict
                    // at its original size, so the unknown column exists only in newDict, at index
                    // _libSize.
                    Array.Resize(ref newDict, newDict.Length + _spectrumSize); //important
                    var count = 0;
                    for (var j = newDictLength; j < newDict.Length; j++)
                    {
                        newDict[j] = spectrumNew[count];
                        count++;
                    }
                    var result2 = ModelEfficient(newDict, inputSpectrum);
                    _ = result2.Item2;
                    var candidate5 = result2.Item1;
                    var result3 = RefineModel(newDict, candidate5, inputSpectrum, _sensitivity);
                    var candidate3 = result3.Item1;
                    alt = result3.Item2;
                    var candidate4 = new List<int>();
                    foreach (var x in candidate3)
                    {
                        // Drops the unknown column so that only library indices are flagged and
                        // used for the second residual estimate.
                        if (x != _libSize)
                        {
                            candidate4.Add(x);
                        }
                    }
                    var matrixSubselect = new float[candidate4.Count() * _spectrumSize];
                    ExtractLibrary(_dict, candidate4, matrixSubselect);
                    // The unknown spectrum is re-estimated against only the retained library
                    // columns, and this estimate is what CalibrationModel receives for the target.
                    spectrumNew = UnknownSpectrumRefined(matrixSubselect, inputSpectrum);
                    result_f[i] = new List<float>();
                    for (var j = 0; j < spectrumNew.Length; j++)
                    {
                        result_f[i].Add(spectrumNew[j]);
                    }
                    foreach (var x in candidate4)
                    {
                        if (x >= 0)
                        {
                            result_lib[i][x] = 1; //Components to target component i
                        }
                    }
                }
                // Alternatives are overwritten for each target, so the result keeps the last
                // target's.
                returnable.AlternativesIndeces = alt;
            }
            // The last residual index chooses CalibrationModel's branch for all targets at once.
            var result4 = CalibrationModel(result_lib, result_f, returnable.ResidualIndex);
            returnable.ComponentsIndeces = result4.Item1;
            foreach (var index in returnable.ComponentsIndeces) //component name [2]
            {
                // Names come from the reduced list, so the indices follow the kept library order,
                // not the caller's items list.
                returnable.CompoundNames.Add(_libNames[index]);
            }

            returnable.Concentrations = result4.Item2;
            // A copy of f: all zeros unless a residual spectrum was selected.
            returnable.Residual = new List<float>(result4.Item3);
           
            // Reports how many library spectra survived the constructor's correlation screen.
            returnable.ReducedLibrarySize = _libSize;

            return returnable;
        }

        public void DictCopy(float[] dictCopy)
        {
            // dictCopy must be at least as long as _dict, which may include columns that
            // CalibrationModel appended.
            for (var i = 0; i < _dict.Count(); i++)
            {
                dictCopy[i] = _dict[i];
            }
        }

        //Hilfsmethoden

        public void ExtractLibrary(float[] dict, List<int> idSelect, float[] selectDict)
        {
            // Copies each listed column of dict into consecutive columns of selectDict, in
            // idSelect order: ids [3, 0] put column 3 first and column 0 second. selectDict needs
            // idSelect.Count × _spectrumSize elements, and a repeated id is copied twice.
            var counter = 0;
            var numCol2 = dict.Length / _spectrumSize;
            foreach (var id in idSelect)
            {
                var count3 = 0;
                for (var i = id * _spectrumSize; i < (id + 1) * _spectrumSize; i++)
                {
                    selectDict[counter * _spectrumSize + count3] = dict[i];
                    count3++;
                }
                counter++;
            }
        }

        public void GetMixtureEltName(List<string> names, List<int> comp)
        {
            // Appends the name of each column index to names, in order; the indices refer to the
            // reduced library.
            foreach (var index in comp)
            {
                names.Add(_libNames[index]);
            }
        }

        /// <summary>
        /// The same column copy as ExtractLibrary but reading from _target, where only id 0 exists
        /// for the single stored spectrum.
        /// </summary>
        public void MixtureFragmentCopy(List<int> idSelect, float[] selectDict)
        {
            var counter = 0;
            foreach (var id in idSelect)
            {
                var count3 = 0;
                for (var i = id * _spectrumSize; i < (id + 1) * _spectrumSize; i++)
                {
                    selectDict[counter * _spectrumSize + count3] = _target[i];
                    count3++;
                }
                counter++;
            }
        }

        /// <summary>
        /// Euclidean norm: each square is formed in float and summed in double, so [3, 4] gives 5.
        /// </summary>
        public double Norm(float[] array)
        {
            double value = 0;
            for (var i = 0; i < array.Count(); i++)
            {
                value += array[i] * array[i];
            }
            value = Math.Sqrt(value);
            return value;
        }

        /// <summary>
        /// Float sum; an empty array gives 0.
        /// </summary>
        public float SumElts(float[] array)
        {
            float value = 0;
            for (var i = 0; i < array.Count(); i++)
            {
                value += array[i];
            }
            return value;
        }

        public float[] ScalarVectorMultiplication(float[] array, float factor)
        {
            var newArray = new float[array.Length];
            for (var i = 0; i < array.Count(); i++)
            {
                newArray[i] = array[i] * factor;
            }
            return newArray;
        }

        /// <summary>
        /// Adds the same scalar to every element, writing into a new array and leaving the input
        /// unchanged.
        /// </summary>
        public float[] ScalarVectorAddition(float[] array, float factor)
        {
            var newArray = new float[array.Length];
            for (var i = 0; i < array.Count(); i++)
            {
                newArray[i] = array[i] + factor;
            }
            return newArray;
        }

        /// <summary>
        /// Transposes column-major data to row-major: with 2 rows and 3 columns, [a0, a1, b0, b1,
        /// c0, c1] becomes [a0, b0, c0, a1, b1, c1]. outputRowMajor must hold numRow × numCol
        /// elements.
        /// </summary>
        public void getRowMjorMatrixData(int numRow, int numCol, float[] inputColMajor, float[] outputRowMajor)
        {
            var newcount = 0;
            for (var rowID = 0; rowID < numRow; rowID++)
            {
                for (var colID = 0; colID < numCol; colID++)
                {
                    outputRowMajor[newcount] = inputColMajor[(colID) * numRow + rowID];
                    newcount++;
                }
            }
        }

        /// <summary>
        /// Position of (rowID, colID) in a column-major array: row 1, column 2 with 5 rows gives
        /// 11.
        /// </summary>
        public int fromColumnToRowMajorIndex(int rowID, int colID, int numRow)
        {
            return (colID) * numRow + rowID;
        }

        /// <summary>
        /// Adds vec2 into vec1 in place and returns that same vec1 array, unlike the helpers around
        /// it, which allocate new arrays.
        /// </summary>
        public float[] SumVectors(float[] vec1, float[] vec2)
        {
            for (var i = 0; i < vec1.Count(); i++)
            {
                vec1[i] += vec2[i];
            }
            return vec1;
        }

        public float[] SubtractVectors(float[] vec1, float[] vec2)
        {
            var vec = new float[vec1.Length];
            for (var i = 0; i < vec1.Count(); i++)
            {
                vec[i] = vec1[i] - vec2[i];
            }
            return vec;
        }

        /// <summary>
        /// Element-wise quotient; a zero divisor yields NaN instead of infinity, and
        /// KneePointSearch's minimum search skips NaN entries.
        /// </summary>
        public float[] DivideVectorElts(float[] vec1, float[] vec2)
        {
            var vec = new float[vec1.Length];
            for (var i = 0; i < vec1.Count(); i++)
            {
                if (vec2[i] != 0)
                {
                    vec[i] = vec1[i] / vec2[i];
                }
                else
                {
                    vec[i] = float.NaN;
                }
            }
            return vec;
        }

        public float[] MultiplyVectorElts(float[] vec1, float[] vec2)
        {
            var vec = new float[vec1.Length];
            for (var i = 0; i < vec1.Count(); i++)
            {
                vec[i] = vec1[i] * vec2[i];
            }
            return vec;
        }

        /// <summary>
        /// Returns the elements of lst1 that do not occur in lst2, keeping lst1's order and any
        /// repeats within lst1: [1, 1, 3] minus [3] gives [1, 1].
        /// </summary>
        public List<int> SetDiff(List<int> lst1, List<int> lst2) //without duplicates
        {
            var lstTmp = new List<int>();
            foreach (var x in lst1)
            {
                var inList2 = false;
                foreach (var y in lst2)
                {
                    if (x == y)
                    {
                        inList2 = true;
                    }
                }
                if (!inList2)
                {
                    lstTmp.Add(x);
                }
            }
            return lstTmp;
        }

        public float MinOfTwoNumbers(float a, float b)
        {
            if (a <= b)
            {
                return a;
            }
            return b;
        }

        public float MaxOfTwoNumbers(float a, float b)
        {
            if (a >= b)
            {
                return a;
            }
            return b;
        }

        /// <summary>
        /// Returns the last index of the smallest value, since ties use &lt;=. A NaN running
        /// minimum is replaced by the next element, so leading NaN entries are passed over, and
        /// later NaN entries never win because comparisons with NaN are false: [NaN, 5, 3, 3, NaN]
        /// gives 3 at index 3.
        /// </summary>
        public void MinOfVectorEntries(float[] vec, float[] minValue, int[] minIndex)
        {
            var min = vec[0];
            var index = 0;
            for (var i = 0; i < vec.Count(); i++)
            {
                if (vec[i] <= min)
                {
                    min = vec[i];
                    index = i;
                }
                if (float.IsNaN(min))
                {
                    min = vec[i];
                    index = i;
                }
            }
            minValue[0] = min;
            minIndex[0] = index;
        }

        /// <summary>
        /// Returns the last index of the largest value; maxIndex is written only when a comparison
        /// succeeds, so an array whose entries are all NaN leaves it unchanged.
        /// </summary>
        public void MaxOfVectorEntries(float[] vec, float[] maxValue, int[] maxIndex)
        {
            maxValue[0] = vec[0];
            for (var i = 0; i < vec.Count(); i++)
            {
                if (vec[i] >= maxValue[0])
                {
                    maxValue[0] = vec[i];
                    maxIndex[0] = i;
                }
            }
        }

        public void AbsOfVectorEntries(float[] vec)
        {
            for (var i = 0; i < vec.Count(); i++)
            {
                vec[i] = Math.Abs(vec[i]);
            }
        }

        public float[] FlipUD(float[] vec)
        {
            var vec_flipped = new float[vec.Length];
            var j = vec.Count() - 1;
            for (var i = 0; i < vec.Count(); i++)
            {
                vec_flipped[i] = vec[j];
                j--;
            }
            return vec_flipped;
        }

        /// <summary>
        /// Replaces each element in place with the running total: [1, 2, 3] becomes [1, 3, 6].
        /// </summary>
        public void CumulativeSum(float[] vec)
        {
            float x = 0;
            for (var i = 0; i < vec.Count(); i++)
            {
                x += vec[i];
                vec[i] = x;
            }
        }

        /// <summary>
        /// Keeps indices 0 through dim inclusive, so the result has dim + 1 elements.
        /// </summary>
        public float[] LeftVectorTroncation(float[] vec, int dim)
        {
            var vec2 = new float[dim + 1];
            for (var i = 0; i <= dim; i++)
            {
                vec2[i] = vec[i];
            }
            return vec2;
        }

        /// <summary>
        /// Keeps indices dim through the end, so at the same split index dim appears both here and
        /// in the left truncation.
        /// </summary>
        public float[] RightVectorTroncation(float[] vec, int dim)
        {
            var vec2 = new float[vec.Length - dim];
            var count = 0;
            for (var i = dim; i < vec.Length; i++)
            {
                vec2[count] = vec[i];
                count++;
            }
            return vec2;
        }

        /// <summary>
        /// 1 for strictly positive entries and 0 otherwise (zero, negative or NaN); used as a mask.
        /// </summary>
        public float[] SignOfVector(float[] vec)
        {
            var vec2 = new float[vec.Length];
            for (var i = 0; i < vec.Length; i++)
            {
                if (vec[i] > 0)
                {
                    vec2[i] = 1;
                }
                else
                {
                    vec2[i] = 0;
                }
            }
            return vec2;
        }

        public float[] List2Array(List<float> lVec)
        {
            var arr = new float[lVec.Count()];
            for (var i = 0; i < lVec.Count(); i++)
            {
                arr[i] = lVec[i];
            }
            return arr;
        }

        /// <summary>
        /// Finds the split index i where two least-squares lines, one fitted to points 0..i and one
        /// to points i..n−1, together leave the smallest sum of absolute residuals. The x-values
        /// are the 1-based positions in vecN, and CumulativeSum builds the sums for every i at
        /// once.
        /// </summary>
        public int KneePointSearch(float[] vec) //find kneepoint in spectra helps with unknown spectrum
        {
            //vec = spectra

            var vecN = new float[vec.Count()]; //length of spectra
            for (var i = 0; i < vec.Count(); i++)
            {
                vecN[i] = i + 1;
            }

            // The prefix sums give Σxy, Σx, Σy and Σx² for each prefix length k = i + 1, and vecN
            // itself supplies k.
            var vecNN = MultiplyVectorElts(vec, vecN);
            CumulativeSum(vecNN);

            var vecSum1 = new float[vecN.Length];
            Array.Copy(vecN, vecSum1, vecN.Length);
            CumulativeSum(vecSum1);
            var vecSum2 = new float[vec.Length];
            Array.Copy(vec, vecSum2, vec.Length);
            CumulativeSum(vecSum2);

            var vecSquare = MultiplyVectorElts(vecN, vecN);
            CumulativeSum(vecSquare);

            //denominator

            var vecDenom1 = SubtractVectors(MultiplyVectorElts(vecN, vecSquare),
                MultiplyVectorElts(vecSum1, vecSum1));

            // a + bx for left spectra vector
            var num_a = DivideVectorElts(SubtractVectors(MultiplyVectorElts(vecN, vecNN),
                MultiplyVectorElts(vecSum1, vecSum2)), vecDenom1);
            // num_a is (k·Σxy − Σx·Σy) over the denominator, which is the slope of the prefix
            // line, and num_b is (Σx²·Σy − Σx·Σxy) over it, the intercept; at k = 1 the
            // denominator is 1 − 1 = 0, so both become NaN.
            var num_b = DivideVectorElts(SubtractVectors(MultiplyVectorElts(vecSquare, vecSum2),
                MultiplyVectorElts(vecSum1, vecNN)), vecDenom1);

            // Reversing both the x-values and the data turns each suffix i..n−1 into a prefix, so
            // the same cumulative formulas fit the right-hand lines; the x-values keep their
            // original positions and only their order changes.
            var vecN2 = new float[vecN.Length];
            Array.Copy(vecN, vecN2, vecN.Length);
            vecN2 = FlipUD(vecN2);

            var vec2 = new float[vec.Length];
            Array.Copy(vec, vec2, vec.Length);
            vec2 = FlipUD(vec2);

            vecNN = MultiplyVectorElts(vecN2, vec2);
            CumulativeSum(vecNN);

            Array.Copy(vecN2, vecSum1, vecN2.Length);
            CumulativeSum(vecSum1);
            Array.Copy(vec2, vecSum2, vec2.Length);
            CumulativeSum(vecSum2);

            vecSquare = MultiplyVectorElts(vecN2, vecN2);
            CumulativeSum(vecSquare);

            //denominator

            vecDenom1 = SubtractVectors(MultiplyVectorElts(vecN, vecSquare),
                MultiplyVectorElts(vecSum1, vecSum1));

            //// a + bx for right spectra vector
            var num_A = DivideVectorElts(SubtractVectors(MultiplyVectorElts(vecN, vecNN),
                MultiplyVectorElts(vecSum1, vecSum2)), vecDenom1);
            // Flipping back lines up index i with the suffix that starts at i; the point count for
            // that suffix comes from the unflipped vecN, which is n − i after the flip.
            num_A = FlipUD(num_A);
            var num_B = DivideVectorElts(SubtractVectors(MultiplyVectorElts(vecSquare, vecSum2),
                MultiplyVectorElts(vecSum1, vecNN)), vecDenom1);
            num_B = FlipUD(num_B);

            // residual sum
            var resVec = new float[vec.Length];
            // The endpoints keep NaN because at index 0 and at n−1 one side has a single point;
            // the minimum search then passes over them.
            for (var i = 0; i < vec.Length; i++)
            {
                resVec[i] = (float) float.NaN;
            }
            for (var i = 1; i < vec.Length - 1; i++)
            {
                // Each line is evaluated at its own x-values and compared with the data, and point
                // i belongs to both segments.
                var vecN_f = LeftVectorTroncation(vecN, i);
                var residual_left = SubtractVectors(
                    ScalarVectorAddition(ScalarVectorMultiplication(vecN_f, num_a[i]), num_b[i]),
                    LeftVectorTroncation(vec, i));
                var vecN_r = RightVectorTroncation(vecN, i);
                var residual_right = SubtractVectors(
                    ScalarVectorAddition(ScalarVectorMultiplication(vecN_r, num_A[i]), num_B[i]),
                    RightVectorTroncation(vec, i));
                AbsOfVectorEntries(residual_left);
                AbsOfVectorEntries(residual_right);
                resVec[i] = SumElts(residual_left) + SumElts(residual_right);
            }

            var pos = new int[1];
            var min = new float[1];
            // Returns the index of the smallest combined residual; for residual norms that fall
            // steeply and then level off, this lands near the bend.
            MinOfVectorEntries(resVec, min, pos);
            return pos[0];
        }

        public Tuple<float[], float> ComputeResidualSpectrum(float[] dict, float[] mixtureElt, float weight)
        {
            // Maps the weight into (0, 1): 1 gives 0.5, 3 gives 0.75 and 6.9 gives about 0.873.
            weight /= 1 + weight;

            var DictDim2 = dict.Length / _spectrumSize;
            var spectrumEstRef = new float[_spectrumSize];
            var cest_tmp2 = new float[DictDim2];
            // Three passes alternate between fitting the library to the mixture minus the current
            // reference and setting the reference to the weighted positive part of what that fit
            // leaves unexplained.
            for (var q = 0; q < 3; q++)
            {
                var cest_tmp = new float[DictDim2]; //Coefficients [target,solution (c_ref)] for NNLS
                var m = new int[] {DictDim2};
                _rnorm = new float[1];
                var w = new float[DictDim2];
                _zz = new float[_spectrumSize];
                var index = new int[DictDim2];
                var mode = new int[1];

                var tmpMatrix1 = new float[dict.Length];
                Array.Copy(dict, tmpMatrix1, dict.Length);
                var tmpMatrix2 = new float[mixtureElt.Length];
                Array.Copy(mixtureElt, tmpMatrix2, mixtureElt.Length);
                // The column count goes in as the one-element array m holding DictDim2; the
                // mixture copy minus the reference is a new array, so nnls_ cannot overwrite the
                // original mixture.
                nnls_(tmpMatrix1, _mda, _m, m, SubtractVectors(tmpMatrix2, spectrumEstRef), cest_tmp, _rnorm, w, _zz,
                    index, mode);

                var d = new float[tmpMatrix2.Length]; // difference with new reference
                Array.Copy(tmpMatrix2, d, tmpMatrix2.Length);
                var dictDim1 = dict.Length / _spectrumSize;
                var param1 = new float[] {-1};
                var param2 = new int[] {dictDim1};
                // With beta −1, d becomes dict·c − mixture; d2 = mixture − dict·c is the part of
                // the raw mixture the fit leaves unexplained.
                dgemv_(_noTransp, _m, param2, _alpha, dict, _lda, cest_tmp, _incx,
                    param1, d, _incy);
                var d2 = new float[d.Length];
                for (var i = 0; i < d2.Length; i++)
                {
                    d2[i] = -d[i];
                }
                var d3 = SignOfVector(d2); // All the elements >0 will correspond to the peaks
                // The mask zeroes negative entries, so the reference holds only positive
                // leftovers; with weight 0.75, a leftover of [4, −2, 0.4] gives [3, 0, 0.3].
                spectrumEstRef = MultiplyVectorElts(ScalarVectorMultiplication(d2, weight), d3);
                // Keeps the coefficients from the last pass, which were fitted before that pass
                // updated the reference.
                cest_tmp2 = cest_tmp;
            }

            // With beta 1, residum becomes dict·c + reference − mixture, and r is its norm: how
            // far library plus estimated unknown fall from the mixture.
            var residum = SubtractVectors(spectrumEstRef, mixtureElt);
            var dictDim3 = dict.Length / _spectrumSize;
            var param3 = new int[] {dictDim3};
            var param4 = new float[] {1};
            dgemv_(_noTransp, _m, param3, _alpha, dict, _lda, cest_tmp2, _incx, param4, residum, _incy);
            var r = (float) Norm(residum);

            return new Tuple<float[], float>(spectrumEstRef, r);
        }

        public float[] UnknownSpectrumRefined(float[] dict, float[] mixtureElt)
        {
            // Runs ComputeResidualSpectrum for weights from 1 up to just below 7 in float steps of
            // 0.1. Each estimated spectrum is stored as a column of spec_ref and each residual
            // norm in order, and the estimate at the knee of the residual-norm curve is kept.
            var spec_ref = new List<float>();
            var r_num_sum = new List<float>();
            for (float j = 1; j < 7; j += 0.1f) //for best performance: 1 to 7 using 0.1f step count
            {
                var result = ComputeResidualSpectrum(dict, mixtureElt, j); //estimation of residual spectrum
                var specEst = result.Item1;
                var r = result.Item2;
                foreach (var x in specEst)
                {
                    spec_ref.Add(x);
                }
                r_num_sum.Add(r);
            }
            var r_num = new float[r_num_sum.Count()];
            for (var i = 0; i < r_num_sum.Count(); i++)
            {
                r_num[i] = r_num_sum[i];
            }

            var knee_pos =
                KneePointSearch(r_num); //let's find the more similar estimation of residual spectrum among all of them

            var knee_pos2 = new List<int>() {knee_pos};

            var spec = new float[_spectrumSize];
            var spec_ref2 = List2Array(spec_ref);
            // spec_ref2 is column-major with one column per weight, so the knee index selects the
            // spectrum from that same run.
            ExtractLibrary(spec_ref2, knee_pos2, spec);

            var specOut = new float[_spectrumSize];
            var intArray = new int[1];
            var floatArray = new float[1];
            MaxOfVectorEntries(spec, floatArray, intArray);

            // An estimate whose largest value is below 1e-5 is treated as no unknown, and a zero
            // spectrum is returned instead.
            if (floatArray[0] < 0.00001)
            {
                return specOut;
            }
            specOut = spec;
            return specOut;
        }

        //Hilfsmethode

        public float PearsonCorr(List<float> xVec, List<float> yVec)
        //we must cast float to double to avoid problems with large number (dividing small numbers)
        {
            // Population Pearson correlation from single-pass sums in double: the covariance E[xy]
            // − E[x]E[y] divided by both standard deviations. x = [1, 2, 3] with y = [2, 4, 6]
            // gives 1; yVec needs at least as many elements as xVec, and a constant input gives
            // 0/0 = NaN.
            double sum_X = 0, sum_X_Square = 0, sum_Y = 0, sum_Y_Square = 0,
                sum_XY = 0;

            var xLength = xVec.Count();

            for (var i = 0; i < xLength; i++)
            {
                double x = xVec[i];
                double y = yVec[i];
                sum_X += x;
                sum_X_Square += x * x;
                sum_Y += y;
                sum_Y_Square += y * y;
                sum_XY += x * y;
            }

            var r = sum_XY / xLength - sum_X * sum_Y / xLength / xLength;
            var xDenom = Math.Sqrt(sum_X_Square / xLength - sum_X * sum_X / xLength / xLength);
            var yDenom = Math.Sqrt(sum_Y_Square / xLength - sum_Y * sum_Y / xLength / xLength);
            r = r / xDenom / yDenom;

            return (float) r;
        }
    }
}

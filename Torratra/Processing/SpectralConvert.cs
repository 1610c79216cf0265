/*
 * Provides numeric helpers for spectra held as lists of intensities whose positions count up from
 * a first wavenumber: type conversions, element-wise arithmetic, smoothing, derivative-based peak
 * finding, baseline removal, spline fitting and instrument checks built on these. Most analyses
 * first turn float or int intensities into doubles with the Convert overloads. They then run
 * PeakFind to get peak points whose X is firstXComponent plus the array index, and pick the points
 * near expected positions with RegionalPeakFind. The acetonitrile and toluene checks, FwHmSpline
 * and DeviceQc chain these steps and write their outcome into the item's Comment or into a saved
 * text report. Mutable state is limited to the private _result field, set by SplineInterpolator,
 * and to RecordHandler.LastSaveFilePath, which MultiCorrection and DeviceQc read or set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using Torratra.Common;
using Torratra.DataTypes;
using Torratra.Records;

namespace Torratra.Processing
{
    public static class SpectralConvert
    {
        /// <summary>
        /// Source name passed to SystemLogger.Exception by the helpers that catch and log
        /// exceptions, namely the returning Convert overload, ConvertDoublesToFloats and
        /// BoxcarDecaySmooth.
        /// </summary>
        private const string _logger = "Torratra.Processing.SpectralConvert";
        /// <summary>
        /// Ten knot positions, 1 through 10, used by TestSpline as the x values of a sample spline.
        /// </summary>
        private static readonly double[] One = { 1, 2, 3, 4, 5, 6, 7, 8, 9,10};
        /// <summary>
        /// Knot values paired index by index with One, so One[i] and Two[i] form one point; both
        /// arrays must keep the same length.
        /// </summary>
        private static readonly double[] Two = { 4, 9, 12.6, 13.2, 8.4, 6.3, 2.1, 1.3, 4, 7.6 };

        /// <summary>
        /// Holds the value computed by the latest SplineInterpolator call; each call overwrites it.
        /// </summary>
        private static double _result;

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are omitted unless DEBUG is
        /// defined where the call is made.
        /// </summary>
        [Conditional("DEBUG")]
        public static void TestSpline()
        {
            // Evaluates the linear spline through the ten sample points at 2.5, between knots 2
            // and 3. The slope there is (12.6 - 9) / 1 = 3.6, so the stored result is 9 + 0.5 *
            // 3.6 = 10.8.
            SplineInterpolator(One, Two, One.Count(), 2.5);
        }

        /// <summary>
        /// Evaluates at t the piecewise polynomial that BuildLinearSpline packs into a flat array.
        /// A binary search over the stored knots finds the segment, and Horner's rule evaluates
        /// that segment's four coefficients at the offset from its left knot. The result goes into
        /// _result rather than being returned. x must be ascending, and N may not exceed the length
        /// of either array.
        /// </summary>
        public static void SplineInterpolator(double[] x, double[] y, int N, double t)
        {
            // BuildLinearSpline replaces this buffer through its ref parameter with an array sized
            // exactly for N knots.
            double[] c = new double[1000];
            BuildLinearSpline(x, y, N, ref c);

            // c[2] holds the knot count n; the knots themselves sit at c[3] through c[3 + n - 1].
            int i = (int)(Math.Round(c[2]));
            int l = 3;
            // l and r bracket knot slots: l starts at the first knot c[3], and r at the last knot,
            // since 3 + i - 2 + 1 is 2 + i. With ten knots r is 12.
            int r = 3 + i - 2 + 1;
            int mid;
            // Halving keeps c[l] < t <= c[r] while t lies inside the knots, and stops once l and r
            // are adjacent, so l - 3 is the segment index. A t below the first knot ends on
            // segment 0, and a t above the last ends on the last segment, so both cases
            // extrapolate. For t = 2.5 the search visits mid 7, 5 and 4 and stops with l = 4.
            while (l != r - 1)
            {
                mid = (l + r) / 2;
                if (c[mid] >= t)
                {
                    r = mid;
                }
                else
                {
                    l = mid;
                }
            }
            // t becomes the distance from the segment's left knot; in the TestSpline case 2.5 - 2
            // = 0.5.
            t = t - c[l];
            // Coefficient blocks start right after the n knots and are four slots wide, so segment
            // l - 3 begins at 3 + n + 4 * (l - 3); with n = 10 and l = 4 that is 17.
            mid = 3 + i + 4 * (l - 3);
            // Horner form of a + b t + c t^2 + d t^3. With the zero quadratic and cubic terms
            // written by BuildLinearSpline this is a straight line: 9 + 0.5 * 3.6 = 10.8.
            _result = c[mid] + t * (c[mid + 1] + t * (c[mid + 2] + t * c[mid + 3]));
        }

        /// <summary>
        /// Packs a piecewise-linear interpolant into one flat array. The layout is a three-slot
        /// header, then the n knot positions, then n - 1 blocks of four coefficients (value, slope,
        /// 0, 0), one block per segment. SplineInterpolator depends on exactly this layout. x must
        /// be ascending without repeats, because a repeated x makes the slope infinite or NaN, and
        /// both arrays need at least n entries.
        /// </summary>
        public static void BuildLinearSpline(double[] x, double[] y, int n, ref double[] c)
        {
            // Reads from copies of the input arrays rather than from the caller's arrays.
            x = (double[])x.Clone();
            y = (double[])y.Clone();
            // Total length is header plus knots plus blocks: for n = 10 it is 3 + 10 + 9 * 4 = 49.
            var sz = 3 + n + (n - 1) * 4;
            c = new double[(sz - 1) + 1];
            // Header: c[0] is the total length, c[1] is 3, which equals the slot where the knots
            // begin, and c[2] is the knot count that SplineInterpolator reads.
            c[0] = sz;
            c[1] = 3;
            c[2] = n;

            for (int i = 0; i <= n - 1; i++)
            {
                c[3 + i] = x[i];
            }

            // One block per segment between knots i and i + 1, so there are n - 1 blocks.
            for (int i = 0; i <= n - 2; i++)
            {
                c[3 + n + 4 * i] = y[i];
                // Slope of the segment; for knots (2, 9) and (3, 12.6) it is 3.6.
                c[3 + n + 4 * i + 1] = (y[i + 1] - y[i]) / (x[i + 1] - x[i]);
                // Quadratic and cubic terms are zero, so the shared cubic evaluation in
                // SplineInterpolator reduces to linear interpolation.
                c[3 + n + 4 * i + 2] = 0;
                c[3 + n + 4 * i + 3] = 0;
            }
            return;
        }



        /// <summary>
        /// Runs NaturalCubicSpline on a built-in intensity trace with positions counting up from
        /// 400 as the abscissa and a resolution factor of 5. It returns the sampled curve, five
        /// samples per input point.
        /// </summary>
        public static double[] TestNatualSpline()
        {
            // Fixed sample intensity trace; it becomes the spline's y values below.
            var x = new List<double> {  442, 420, 412, 420, 432, 445, 458, 471, 484, 499, 526, 575, 634, 692, 755, 830, 909, 988, 1061, 1115, 1159, 1202, 1238, 1256, 1261, 1262, 1259, 1237, 1199, 1157, 1114, 1065, 1010, 954, 897, 838, 776, 714, 652, 594, 541, 491, 441, 399, 373, 353, 334, 315, 299, 284, 269, 255, 246, 240, 233, 229, 231, 236, 242, 246, 244, 238, 231, 225, 224, 226, 229, 232, 236, 240, 245, 249, 250, 247, 244, 241, 240, 241, 242, 243, 240, 231, 220, 209, 208, 209, 211, 213, 212, 209, 205, 202, 202, 209, 216, 222, 226, 224, 221, 217, 213, 209, 206, 203, 203, 209, 212, 215, 219, 225, 233, 241, 249, 258, 268, 277, 284, 282, 277, 271, 268, 272, 279, 287, 291, 281, 266, 250, 235, 225, 217, 209, 209, 211, 217, 224, 230, 236, 241, 247, 252, 257, 263, 268, 270, 261, 246, 231, 217, 209, 208, 207, 209, 214, 222, 230, 238, 241, 242, 243, 244, 248, 252, 256, 258, 256, 252, 247, 244, 242, 242, 241, 241, 244, 247, 250, 249, 238, 223, 209, 209, 214, 224, 234, 244, 254, 263, 272, 276, 272, 266, 261, 260, 267, 276, 283, 284, 276, 265, 255, 252, 257, 264, 269, 271, 269, 266, 263, 261, 261, 261, 263, 268, 277, 286, 292, 293, 289, 285, 282, 284, 287, 292, 294, 294, 291, 289, 282, 264, 243, 223, 210, 209, 209, 213, 222, 238, 256, 272, 275, 263, 247, 233, 226, 228, 231, 234, 236, 235, 235, 234, 234, 235, 235, 236, 238, 240, 243, 245, 247, 248, 250, 252, 254, 256, 257, 255, 249, 242, 235, 231, 230, 230, 231, 236, 244, 252, 258, 255, 247, 239, 230, 223, 215, 209, 208, 220, 236, 251, 259, 257, 253, 248, 243, 240, 236, 232, 226, 220, 213, 209, 207, 209, 211, 212, 209, 206, 203, 202, 203, 206, 209, 218, 229, 241, 249, 245, 233, 218, 209, 212, 221, 230, 235, 229, 219, 211, 209, 207, 209, 209, 210, 212, 215, 215, 209, 206, 203, 201, 202, 205, 209, 213, 221, 230, 237, 236, 228, 217, 209, 219, 236, 254, 273, 294, 317, 340, 366, 397, 430, 463, 495, 528, 560, 594, 632, 673, 714, 754, 794, 835, 876, 921, 972, 1026, 1088, 1176, 1286, 1403, 1531, 1690, 1865, 2052, 2308, 2696, 3135, 3665, 4524, 5750, 7097, 8730, 11211, 14231, 17358, 20428, 23345, 26199, 28878, 30824, 31787, 32426, 32800, 32383, 31366, 30197, 28833, 26952, 24861, 22724, 20449, 17963, 15410, 12924, 10664, 8592, 6582, 4833, 3804, 3093, 2445, 1942, 1669, 1473, 1295, 1165, 1076, 997, 924, 868, 819, 772, 731, 699, 670, 640, 606, 569, 532, 500, 484, 474, 465, 459, 458, 458, 458, 461, 466, 471, 470, 456, 436, 420, 414, 420, 430, 434, 423, 401, 378, 350, 316, 280, 247, 227, 219, 214, 209, 209, 209, 210, 210, 209, 209, 209, 209, 208, 207, 207, 209, 214, 217, 218, 215, 212, 209, 207, 206, 207, 209, 211, 215, 221, 231, 246, 260, 270, 270, 267, 266, 272, 285, 300, 312, 315, 314, 311, 298, 276, 250, 229, 220, 218, 216, 214, 209, 206, 209, 223, 248, 273, 288, 285, 275, 266, 260, 255, 251, 247, 241, 236, 229, 220, 209, 202, 198, 200, 204, 209, 209, 215, 222, 228, 231, 232, 233, 235, 238, 242, 243, 235, 223, 213, 209, 207, 209, 209, 209, 212, 214, 215, 213, 210, 209, 208, 209, 210, 211, 210, 209, 214, 214, 212, 210, 208, 209, 196, 188, 191, 201, 209, 209, 214, 215, 223, 246, 276, 307, 338, 368, 399, 430, 465, 502, 540, 587, 642, 699, 757, 817, 878, 942, 1014, 1095, 1178, 1264, 1356, 1450, 1554, 1683, 1833, 1991, 2167, 2376, 2596, 2839, 3144, 3488, 3847, 4239, 4676, 5128, 5577, 6019, 6456, 6874, 7219, 7487, 7729, 7911, 7950, 7936, 7887, 7736, 7502, 7238, 6918, 6501, 6050, 5604, 5176, 4758, 4349, 3961, 3602, 3252, 2923, 2647, 2395, 2158, 1970, 1824, 1691, 1568, 1459, 1357, 1259, 1172, 1093, 1016, 946, 883, 824, 770, 728, 691, 653, 612, 568, 524, 488, 465, 447, 432, 426, 425, 421, 404, 374, 340, 311, 293, 279, 267, 263, 263, 262, 255, 239, 221, 209, 216, 229, 242, 250, 256, 260, 262, 260, 256, 250, 240, 228, 217, 211, 209, 209, 211, 217, 225, 231, 234, 234, 234, 234, 234, 233, 232, 231, 229, 226, 220, 213, 208, 209, 215, 221, 227, 230, 233, 234, 235, 234, 238, 252, 274, 297, 321, 344, 368, 389, 405, 420, 444, 493, 556, 625, 706, 799, 899, 1019, 1173, 1339, 1510, 1696, 1887, 2066, 2203, 2309, 2393, 2423, 2383, 2318, 2235, 2112, 1975, 1836, 1697, 1557, 1412, 1251, 1075, 901, 750, 637, 536, 449, 400, 363, 332, 313, 301, 293, 289, 289, 289, 281, 260, 234, 214, 209, 209, 204, 202, 201, 202, 204, 209, 212, 214, 215, 214, 213, 209, 204, 200, 199, 200, 203, 209, 223, 235, 236, 225, 212, 209, 217, 232, 241, 234, 220, 209, 210, 217, 223, 222, 215, 209, 202, 208, 217, 222, 217, 209, 225, 252, 284, 322, 374, 436, 498, 554, 606, 661, 734, 827, 928, 1036, 1154, 1277, 1412, 1575, 1748, 1935, 2157, 2398, 2656, 2960, 3295, 3640, 3994, 4356, 4720, 5078, 5430, 5767, 6042, 6208, 6334, 6415, 6392, 6330, 6229, 6027, 5778, 5511, 5210, 4887, 4554, 4201, 3832, 3467, 3134, 2834, 2549, 2289, 2062, 1849, 1658, 1506, 1368, 1243, 1148, 1063, 983, 912, 847, 783, 726, 671, 622, 586, 560, 533, 499, 457, 417, 389, 375, 363, 349, 330, 309, 289, 270, 252, 235, 222, 212, 209, 226, 250, 269, 272, 269, 271, 286, 308, 328, 338, 342, 351, 378, 418, 460, 503, 545, 587, 630, 673, 717, 761, 805, 849, 889, 926, 960, 989, 1012, 1031, 1038, 1028, 1011, 993, 973, 951, 915, 851, 777, 710, 658, 612, 565, 518, 470, 424, 383, 344, 306, 273, 240, 209, 206, 203, 209, 214, 231, 246, 252, 254, 251, 240, 223, 209, 209, 210, 214, 225, 239, 252, 258, 261, 263, 270, 280, 293, 309, 328, 347, 362, 375, 387, 399, 412, 427, 450, 479, 510, 541, 572, 605, 647, 694, 747, 811, 884, 961, 1042, 1126, 1217, 1325, 1446, 1566, 1678, 1785, 1898, 2035, 2189, 2348, 2512, 2679, 2849, 3030, 3218, 3419, 3655, 3911, 4160, 4381, 4586, 4795, 5027, 5268, 5484, 5625, 5730, 5807, 5821, 5807, 5758, 5620, 5446, 5254, 5021, 4771, 4506, 4206, 3895, 3597, 3331, 3078, 2846, 2652, 2475, 2318, 2191, 2075, 1961, 1850, 1744, 1652, 1577, 1507, 1434, 1358, 1279, 1193, 1100, 1006, 916, 829, 753, 710, 690, 675, 656, 635, 613, 593, 572, 548, 514, 476, 443, 422, 407, 389, 366, 341, 315, 287, 259, 233, 209, 195, 190, 197, 205, 210, 209, 216, 213, 204, 196, 199, 209, 209, 206, 201, 198, 202, 209, 209, 211, 215, 218, 221, 224, 222, 215, 209, 213, 228, 242, 246, 240, 232, 223, 215, 209, 214, 223, 234, 246, 257, 263, 258, 251, 247, 250, 253, 255, 255, 251, 241, 224, 210, 209, 212, 217, 221, 224, 230, 238, 247, 250, 247, 241, 237, 235, 233, 228, 223, 217, 212, 209, 209, 220, 233, 241, 238, 231, 227, 227, 227, 227, 227, 225, 220, 214, 209, 217, 227, 230, 222, 211, 209, 213, 222, 231, 240, 250, 257, 264, 264, 249, 228, 212, 208, 209, 218, 236, 253, 257, 250, 242, 240, 241, 242, 239, 234, 227, 217, 209, 209, 219, 228, 226, 218, 215, 231, 253, 258, 236, 210, 209, 235, 262, 273, 270, 260, 241, 219, 209, 220, 235, 236, 222, 209, 215, 233, 249, 251, 247, 244, 243, 243, 243, 244, 243, 233, 219, 209, 211, 218, 226, 233, 241, 251, 263, 273, 280, 285, 284, 273, 259, 249, 244, 243, 250, 262, 273, 277, 279, 283, 288, 293, 293, 288, 287, 299, 318, 327, 315, 297, 284, 278, 275, 274, 274, 272, 265, 257, 254, 255, 262, 276, 295, 305, 286, 259, 239, 232, 229, 230, 232, 234, 236, 238, 245, 258, 269, 269, 260, 250, 244, 239, 234, 228, 224, 229, 242, 248, 233, 213, 209, 229, 252, 257, 250, 240, 234, 229, 222, 214, 209, 215, 229, 237, 226, 212, 209, 220, 232, 233, 227, 223, 222, 224, 232, 245, 254, 249, 235, 224, 218, 213, 209, 207, 206, 208, 211, 211, 209, 209, 218, 232, 242, 240, 233, 225, 215, 209, 218, 231, 239, 239, 237, 236, 236, 237, 239, 240, 233, 219, 208, 209, 214, 223, 235, 248, 260, 270, 280, 290, 299, 304, 303, 297, 283, 265, 252, 247, 244, 243, 243, 246, 253, 261, 267, 272, 276, 280, 282, 277, 266, 252, 237, 223, 221, 236, 252, 259, 260, 262, 267, 271, 272, 271, 269, 268, 266, 266, 267, 267, 264, 261, 259, 260, 260, 256, 251, 256, 273, 289, 293, 288, 279, 266, 252, 245, 242, 240, 235, 233, 241, 256, 262, 249, 234, 241, 266, 287, 287, 280, 278, 279, 278, 270, 259, 253, 252, 252, 254, 256, 255, 250, 241, 224, 209, 212, 237, 256, 244, 221, 209, 210, 219, 237, 258, 272, 277, 275, 262, 246, 235, 230, 225, 219, 214, 218, 232, 246, 249, 248, 245, 241, 243, 261, 281, 284, 269, 251, 239, 232, 228, 227, 231, 243, 255, 261, 260, 256, 250, 244, 243, 245, 247, 247, 245, 242, 237, 233, 231, 230, 235, 242, 250, 258, 265, 271, 273, 267, 251, 238, 244, 256, 262, 262, 261, 264, 268, 273, 277, 280, 282, 282, 282, 282, 280, 276, 271, 266, 262, 260, 260, 263, 267, 271, 271, 268, 266, 267, 267, 262, 251, 237, 220, 209, 217, 233, 235, 223, 213, 223, 238, 246, 248, 252, 260, 264, 250, 228, 213, 211, 212, 211, 212, 222, 241, 256, 259, 257, 252, 246, 241, 237, 231, 220, 209, 209, 209, 211, 214, 218, 225, 233, 239, 243, 241, 226, 209, 205, 209, 211, 218, 227, 237, 246, 249, 245, 241, 238, 238, 242, 248, 249, 241, 235, 244, 256, 262, 262, 263, 265, 266, 257, 246, 246, 255, 258, 240, 220, 217, 223, 229, 235, 243, 258, 272, 272, 263, 257, 256, 253, 241, 229, 226, 230, 231, 225, 220, 225, 231, 230, 225, 225, 238, 249, 247, 240, 233, 227, 225, 226, 229, 234, 239, 237, 231, 225, 223, 223, 227, 231, 232, 230, 224, 214, 209, 220, 237, 249, 254, 253, 243, 233, 231, 233, 236, 239, 234, 219, 209, 217, 233, 251, 266, 268, 253, 239, 239, 241, 239, 235, 233, 232, 231, 229, 231, 242, 255, 261, 259, 255, 251, 245, 238, 230, 220, 210, 209, 218, 226, 225, 227, 243, 264, 273, 268, 257, 243, 232, 233, 236, 233, 228, 227, 233, 239, 243, 245, 217, 247, 241, 231, 229, 238, 243, 230, 213, 209, 212, 216, 220, 223, 224, 226, 229, 232, 235, 235, 227, 209, 209, 210, 216, 216, 217, 226, 239, 251, 260, 264, 258, 252, 257, 262, 257, 244, 238, 241, 248, 252, 257, 265, 271, 265, 252, 240, 232, 230, 236, 245, 255, 264, 268, 269, 273, 282, 287, 283, 271, 244, 218, 217, 229, 234, 227, 224, 230, 238, 246, 252, 256, 256, 248, 234, 220, 211, 209, 218, 231, 241, 251, 260, 267, 266, 258, 250, 247, 246, 244, 240, 233, 225, 223, 226, 228, 227, 233, 253, 270, 264, 247, 229, 212, 209, 215, 218, 212, 211, 227, 243, 245, 241, 235, 229, 226, 225, 231, 242, 250, 244, 237, 241, 252, 273, 294, 295, 276};
            var y = new double[x.Count];
            // Fills the abscissa as 400, 401, 402 and so on, one unit apart, which matches the
            // unit step that NaturalCubicSpline assumes when sampling.
            for (int i = 0; i < x.Count - 1; i++)
            {
                y[i] = 400 + i;
            }

            double[] spline;
            // Argument order matters here: the position array is passed as the spline's x, and the
            // intensity list as its y.
            NaturalCubicSpline(y, x, out spline, 5);

            return spline;
        }

        /// <summary>
        /// Fits a natural cubic spline through (x[i], y[i]) and samples it resolutionFactor times
        /// per knot. It solves the tridiagonal system for the second-order coefficients c with a
        /// forward sweep through A, B and D followed by back substitution. It then derives each
        /// segment's slope b and cubic term d, so segment i is y[i] + b dx + c dx^2 + d dx^3.
        /// spline is set to null when either input is null, has fewer than three points, or the two
        /// lengths differ. x must be ascending with distinct values, because the spacings are
        /// divisors.
        /// </summary>
        public static void NaturalCubicSpline(double[] x, List<double> y, out double[] spline, int resolutionFactor = 1)
        {
            if (y == null || y.Count < 3 || x == null || x.Length != y.Count)
            {
                spline = null;
                return;
            }
            var n = x.Length;
            // xdiff[i] is the spacing between knots i and i + 1; only indexes up to n - 2 are read
            // later.
            double[] xdiff = new double[n];
            for (int i = 0; i < n - 1; i++)
            {
                xdiff[i] = x[i + 1] - x[i];
            }
            double[] C = new double[n];
            for (int i = 1; i < n - 1; i++)
            {
                // Right-hand side of row i: three times the change in secant slope across knot i.
                // For x = 0, 1, 2 and y = 0, 1, 4 the secants are 1 and 3, so C[1] = 9 - 3 = 6.
                C[i] = (3 / xdiff[i]) * (y[i + 1] - y[i]) - (3 / xdiff[i - 1]) * (y[i] - y[i - 1]);
            }
            // One slot larger than n so the right-boundary row at index n fits.
            double[] A = new double[n + 1];
            double[] B = new double[n + 1];
            double[] D = new double[n + 1];
            // Row 0 encodes the natural left boundary: with B[0] = D[0] = 0, back substitution
            // gives c[0] = 0.
            A[0] = 1;
            B[0] = 0;
            D[0] = 0;
            for (int i = 1; i < n - 1; i++)
            {
                // Forward elimination. A is the reduced diagonal, 2 * (h[i-1] + h[i]) minus the
                // fill-in carried from the previous row. B is the normalised super-diagonal, and D
                // is the normalised right-hand side. In the example, A[1] = 4, B[1] = 0.25 and
                // D[1] = 1.5.
                A[i] = 2 * (x[i + 1] - x[i - 1]) - xdiff[i - 1] * B[i - 1];
                B[i] = xdiff[i] / A[i];
                D[i] = (C[i] - xdiff[i - 1] * D[i - 1]) / A[i];
            }
            // Sets the right-boundary row at index n.
            A[n] = 1;
            D[n] = 0;
            double[] c = new double[n];
            double[] b = new double[n];
            double[] d = new double[n];
            // Natural right boundary: the second-order coefficient at the last knot is zero.
            c[n - 1] = 0;
            for (int j = n - 2; j >= 0; j--)
            {
                // Back substitution from the right. In the example c[1] = 1.5 - 0.25 * 0 = 1.5,
                // and then c[0] = 0.
                c[j] = D[j] - B[j] * c[j + 1];
                // Slope at the segment's left knot: the secant slope minus a correction from the
                // neighbouring c values. In the example b[0] = 1 - 1.5 / 3 = 0.5 and b[1] = 3 - 3
                // / 3 = 2.
                b[j] = (y[j + 1] - y[j]) / xdiff[j] - xdiff[j] * (c[j + 1] + 2 * c[j]) / 3.0;
                // Cubic term that moves c[j] to c[j+1] across the segment. In the example d[0] =
                // 0.5 and d[1] = -0.5, and segment 0 at dx = 1 gives 0 + 0.5 + 0 + 0.5 = 1,
                // matching y[1].
                d[j] = (c[j + 1] - c[j]) / (3 * xdiff[j]);
            }
            // The last knot has no segment to its right, so it reuses the last segment's
            // coefficients. This lets the sampling loop treat every index alike.
            c[n - 1] = c[n - 2];
            b[n - 1] = b[n - 2];
            d[n - 1] = d[n - 2];

            // n * resolutionFactor samples; 60 knots at factor 20 give 1200.
            spline = new double[n * resolutionFactor];

            for (int i = 0; i < n; i++)
            {
                // Segment i is sampled from x[0] + i with offsets 0, 1/r, up to (r-1)/r. The
                // offset depends only on j, so sampling assumes knots one unit apart.
                var startX = x[0] + i;
                for (int j = 0; j < resolutionFactor; j++)
                {
                    // Sub-step between samples; a factor of 5 gives offsets 0, 0.2, 0.4, 0.6 and
                    // 0.8.
                    var k = 1/ (double) resolutionFactor;
                    var shiftX = j * k;
                    var newX = startX + shiftX;
                    // Sample slot i * r + j holds the value of segment i at the offset; with r =
                    // 20, segment 3 at step 10 lands in slot 70 at offset 0.5.
                    spline[i * resolutionFactor + j] = y[i] + b[i] * (newX - startX) +
                                 c[i] * (Math.Pow(newX - startX, 2.0)) +
                                 d[i] * (Math.Pow(newX - startX, 3.0));

                }
            }
        }

        /// <summary>
        /// Compares the heights of the peaks at fixed pixel offsets below and above the strongest
        /// peak, and returns their signed percent difference, also written to item.Comment. It
        /// returns 0 without touching Comment when the item or its intensities are null, when the
        /// item is calibrated, or when IntTime is not within 0.001 of 0.2. It also returns 0 when
        /// the three search windows together yield other than three points.
        /// </summary>
        public static double AcetonitrileBalanceTest(SpectrumItem item)
        {
            var generatedResult = 0.0;
            if (item == null || item.Intensities == null)
            {
                return generatedResult;
            }

            if (item.Calibrated)
            {
                return generatedResult;
            }

            if (Math.Abs(item.IntTime - 0.2) > 0.001)
            {
                return generatedResult;
            }

            List<double> intensitiesDouble;
            // Works on a double copy of the intensities so PeakFind can consume them.
            Convert(item.Intensities, out intensitiesDouble);
            List<double> centers;
            var biggestInt = 0.0;
            var biggestindex = 0.0;
            // A first X of 0 makes each point's X its array index, and the threshold 500 keeps
            // only peak points above that intensity.
            var peaksFound = PeakFind(intensitiesDouble, out centers, 0, 500);
            // Keeps the first point with the greatest Y. If no point exceeds 0, the main peak
            // stays at index 0 with height 0.
            foreach (var points in peaksFound)
            {
                if (points.Y > biggestInt)
                {
                    biggestInt = points.Y;
                    biggestindex = points.X;
                }
            }

            // Window centres are placed 143 pixels below and 480 above the main peak; with the
            // main peak at 600 they are 457 and 1080.
            var firstpoint = biggestindex - 143;
            var lastpoint = biggestindex + 480;
            var regionalPointsFound = new List<Point>();
            var regionalPeaksFound = new List<double>{firstpoint, biggestindex, lastpoint};
            // Default width 10 accepts points strictly within 5 of each centre. Results follow the
            // order of the centres, so index 0 comes from the lower window and index 2 from the
            // upper one.
            RegionalPeakFind(regionalPeaksFound, peaksFound, out regionalPointsFound);
            // Exactly three points are required so that indexes 0 and 2 refer to the outer windows
            // in the usual case.
            if (regionalPointsFound.Count != 3)
            {
                return generatedResult;
            }
            var firstPercentDiff = 0.0;
            var lastPercentDiff = 0.0;
            var firstPeakValue = regionalPointsFound[0].Y;
            var lastPeakValue = regionalPointsFound[2].Y;
            // Only one percentage is set, always relative to the taller peak: negative when the
            // first peak is taller, positive when the last is. First 1000 and last 800 give -20;
            // first 800 and last 1000 give +20.
            if (firstPeakValue > lastPeakValue)
            {
                lastPercentDiff = (firstPeakValue - lastPeakValue) / firstPeakValue;
                lastPercentDiff *= -100;
            }
            else
            {
                firstPercentDiff = (lastPeakValue - firstPeakValue) / lastPeakValue;
                firstPercentDiff *= 100;
            }
            // The unset value is 0, so this picks the computed one; equal peaks fall into the else
            // branch and yield 0.
            generatedResult = Math.Abs(firstPercentDiff) > Math.Abs(lastPercentDiff) ? firstPercentDiff : lastPercentDiff;
            // Invariant culture keeps the decimal point regardless of the user's locale.
            item.Comment = generatedResult.ToString(CultureInfo.InvariantCulture);
            return generatedResult;
        }

        /// <summary>
        /// Measures two peak pairs relative to the strongest peak: one at +0 and +8 pixels and one
        /// at +46 and +54, each against the lowest intensity between its two peaks. It returns two
        /// values: the ratio of the first pair's heights above their valley, and the mean height of
        /// the second pair above its valley. Both are also written into item.Comment. It returns
        /// [0, 0] under the same input rejections as the acetonitrile test, or when the first pair
        /// does not give exactly two points.
        /// </summary>
        public static List<double> TolueneResolutionTest(SpectrumItem item)
        {
            var generatedResult = new List<double>{0.0, 0.0};
            if (item == null || item.Intensities == null)
            {
                return generatedResult;
            }

            if (item.Calibrated)
            {
                return generatedResult;
            }

            if (Math.Abs(item.IntTime - 0.2) > 0.001)
            {
                return generatedResult;
            }

            List<double> intensitiesDouble;
            Convert(item.Intensities, out intensitiesDouble);
            List<double> centers;
            var biggestInt = 0.0;
            var biggestindex = 0.0;
            // A first X of 0 makes point X equal the array index, which
            // TwoPeakValleyIntensityFinder relies on.
            var peaksFound = PeakFind(intensitiesDouble, out centers, 0, 500);
            foreach (var points in peaksFound)
            {
                if (points.Y > biggestInt)
                {
                    biggestInt = points.Y;
                    biggestindex = points.X;
                }
            }

            // Second peak of the first pair, 8 pixels above the main peak.
            var a2 = biggestindex + 8;
            var regionalPeaksFound = new List<double> {biggestindex, a2};
            var regionalPointsFound = new List<Point>();
            // Width 5 accepts points strictly within 2.5 pixels of each position.
            RegionalPeakFind(regionalPeaksFound, peaksFound, out regionalPointsFound, 5);
            if (regionalPointsFound.Count != 2)
            {
                return generatedResult;
            }

            // Valley is the minimum between the two peaks. With peaks of 5000 and 3000 and a
            // valley of 1000 the heights are 4000 and 2000, giving a ratio of 2.
            var valley = TwoPeakValleyIntensityFinder(regionalPointsFound[0], regionalPointsFound[1], intensitiesDouble);
            var bottom1 = regionalPointsFound[0].Y - valley;
            var tipp1 = regionalPointsFound[1].Y - valley;
            var resolution1 = bottom1 / tipp1;


            var bottom2 = 0.0;
            var tipp2 = 0.0;
            // Reuses the position list for the second pair, 46 and 54 pixels above the main peak.
            regionalPeaksFound[0] = biggestindex + 46;
            regionalPeaksFound[1] = biggestindex + 54;
            // The out parameter replaces regionalPointsFound with a new list for the second pair.
            RegionalPeakFind(regionalPeaksFound, peaksFound, out regionalPointsFound, 5);
            // If the second pair is not found as exactly two points, both heights stay 0, so the
            // second result is 0.
            if (regionalPointsFound.Count == 2)
            {
                valley = TwoPeakValleyIntensityFinder(regionalPointsFound[0], regionalPointsFound[1],
                        intensitiesDouble);
                bottom2 = regionalPointsFound[0].Y - valley;
                tipp2 = regionalPointsFound[1].Y - valley;
            }
            generatedResult[0] = resolution1;
            // Mean height of the second pair above its valley.
            generatedResult[1] = (bottom2 + tipp2) / 2;

            // Formats both numbers with the current culture, separated by " : ".
            item.Comment = generatedResult[0] + " : " + generatedResult[1];
            return generatedResult;
        }

        /// <summary>
        /// Finds the highest raw intensity and returns it with X = FirstWavenumber + index. It
        /// returns (-1000000, -1000000) for null input or when no intensity exceeds -1000000.
        /// </summary>
        private static Point FindMaxPoint(SpectrumItem item)
        {
            var generatedResult = new Point(-1000000, -1000000);
            if (item == null || item.Intensities == null)
                return generatedResult; 
            
            var data = item.Intensities;
            for (var i = 0; i < data.Count; i++)
            {
                // The strict comparison keeps the first occurrence when several intensities tie
                // for the maximum.
                if (!(data[i] > generatedResult.Y)) 
                    continue;

                generatedResult.Y = data[i];
                generatedResult.X = item.FirstWavenumber + i;
            }

            return generatedResult;
        }
        
        /// <summary>
        /// Shifts each offset by the main peak's X and collects the finder's points lying strictly
        /// within 5 of each shifted position, in offset order. One offset can contribute zero, one
        /// or several points.
        /// </summary>
        private static List<Point> FindPeaksFromMain(Point mainPeak, IEnumerable<int> peakOffsets,
            List<Point> peaksFromFinder)
        {
            List<Point> regionalPointsFound;
            RegionalPeakFind(peakOffsets.Select(peakOffset => mainPeak.X + peakOffset).ToList(), peaksFromFinder,
                out regionalPointsFound);
            return regionalPointsFound;
        }

        /// <summary>
        /// Estimates the width of the strongest peak at half height. It takes 60 raw intensities
        /// around the maximum and resamples them twenty times finer with NaturalCubicSpline. It
        /// then measures the distance between the last near-half-height sample in the left half and
        /// the last one in the right half. It returns -88 for null input, and -99 when the width is
        /// negative or above 25 index units.
        /// </summary>
        public static double FwHmSpline(SpectrumItem item)
        {
            var generatedResult = -88.0;
            if (item == null || item.Intensities == null)
            {
                return generatedResult;
            }

            var maxPoint = FindMaxPoint(item);

            // Window start is the maximum's index minus 30, giving 30 points before the peak and
            // 29 after. GetRange throws if the maximum lies fewer than 30 points from the start or
            // has fewer than 29 points after it.
            var startWavenumberIndex = (int)maxPoint.X - item.FirstWavenumber - 30;
            var data = item.Intensities.GetRange(startWavenumberIndex, 60);
            var xData = new double[60];
            for (var i = 0; i < 60; i++)
            {
                // x values are window indexes one apart, which matches the unit-step sampling in
                // NaturalCubicSpline.
                xData[i] = startWavenumberIndex + i;
            }
            List<double> splineInput;
            Convert(data, out splineInput);
            double[] splineResult;
            // 60 knots at factor 20 give 1200 samples; sample k lies k / 20 index units past the
            // window start.
            NaturalCubicSpline(xData, splineInput, out splineResult, 20);
            var max = splineResult.Max();
            var min = splineResult.Min();
            // Midpoint between the lowest and highest sample; min 200 and max 10200 give 5200.
            var half = min + (max - min) / (double) 2;
            var a1 = -1.0;
            var a2 = -1.0;
            var resultingCount = splineResult.Count(); 
            for (int i = 0; i < resultingCount; i++)
            {
                // Accepts only samples strictly within 50 counts of the half level; this absolute
                // band can admit several samples on a side, or none.
                if (splineResult[i] <= (half - 50) || splineResult[i] >= (half + 50) ) continue;
                // Left-half matches overwrite a1, so the last match before the middle wins, and
                // the same holds for a2 on the right. The middle sample itself, index 600 for 1200
                // samples, is never used.
                if (i < (resultingCount / 2 ) ){
                    // Converts a sample number to index units; sample 580 is 29 units past the
                    // window start.
                    a1 = startWavenumberIndex + i / (double)20;
                }
                else if (i > (resultingCount / 2))
                {
                    // A right match at sample 700 is 35 units past the start, so together with the
                    // left example the width is 6.
                    a2 = startWavenumberIndex + i / (double)20;
                }

            }
                
            // A side with no match keeps -1, which pushes the difference out of range or below
            // zero and into the -99 branch.
            generatedResult = a2 - a1;
            if (generatedResult < 0 || generatedResult > 25.0)
            {
                generatedResult = -99;
            }

            return generatedResult;
        }

        /// <summary>
        /// Returns the lowest intensity from the first point's index up to, but not including, the
        /// second point's. X values are used directly as array indexes, so the points must come
        /// from a PeakFind run with a first X of 0. It returns 1000000 for null intensities, for
        /// reversed points, or when both points share an X.
        /// </summary>
        private static double TwoPeakValleyIntensityFinder(Point firstPoint, Point secondPoint, List<double> intensities)
        {
            var generatedResult = 1000000.0;
            if (intensities == null)
            {
                return generatedResult;
            }

            if (firstPoint.X > secondPoint.X)
            {
                return generatedResult;
            }

            for (var i = (int)firstPoint.X; i < secondPoint.X; i++)
            {
                if (intensities[i] < generatedResult)
                {
                    generatedResult = intensities[i];
                }
            }
            return generatedResult;
        }

        /// <summary>
        /// Sorts the first n x values ascending in place and moves each y with its x. Input that is
        /// already strictly increasing returns at once. Strictly decreasing input is reversed in
        /// linear time, and anything else goes through heap sort.
        /// </summary>
        private static void SortPoints(ref double[] x, ref double[] y, int n)
        {
            int i, j, k;
            double temp;
            bool bIncreasing = true, bDecreasing = true; //monotonically increasing or decreasing


            for (i = 1; i <= n - 1; i++)
            {
                // Strict comparisons mean any pair of equal neighbours clears both flags, so such
                // input always takes the heap sort path.
                bIncreasing = bIncreasing & (x[i] > x[i - 1]);
                bDecreasing = bDecreasing & (x[i] < x[i - 1]);
            }

            //Additional exit conditions
            if (bIncreasing)
                return;

            //reverse the trivial case where the pairs are sorted in reverse order
            if (bDecreasing)
            {
                // Swaps element i with element n - 1 - i until the indexes meet; for n = 5 it
                // swaps (0, 4) and (1, 3) and stops at the middle element.
                for (i = 0; i <= n - 1; i++)
                {
                    int tmp = n - 1 - i;
                    if (tmp <= i)
                        break;

                    //swap ith and n -1- ith
                    temp = x[i];
                    x[i] = x[tmp];
                    x[tmp] = temp;

                    temp = y[i];
                    y[i] = y[tmp];
                    y[tmp] = temp;
                }

                return;
            }


            //nontrival case. Use heap-sort algorithm

            if (n == 1)
                return;

            // Build phase on a 1-based heap where the parent of k is k / 2. Each new element is
            // sifted up, so the largest x ends at index 0.
            for (i = 2; i <= n; i++)
            {
                k = i;
                // Build heap with x[0,...,k-1]
                while (k != 1)
                {
                    j = k / 2;
                    // Parent not smaller than the child means the heap property holds; setting k
                    // to 1 ends the sift.
                    if (x[j - 1] >= x[k - 1])
                    {
                        // breaks while loop
                        k = 1;
                    }
                    else
                    {
                        temp = x[j - 1];
                        x[j - 1] = x[k - 1];
                        x[k - 1] = temp;

                        temp = y[j - 1];
                        y[j - 1] = y[k - 1];
                        y[k - 1] = temp;

                        k = j;
                    }
                }
            }

            // Extraction phase: swap the current maximum into slot i, then sift the new root down
            // within the first i elements, so the array fills from the right in ascending order.
            for (i = n - 1; i >= 1; i--)
            {
                temp = x[i];
                x[i] = x[0];
                x[0] = temp;

                temp = y[i];
                y[i] = y[0];
                y[0] = temp;

                k = 1;
                while (k != 0)
                {
                    // Children of 1-based node k are 2k and 2k + 1. j > i means k has no child
                    // left in the shrinking heap.
                    j = 2 * k;
                    if (j > i)
                        k = 0;
                    else
                    {
                        //take the higher of the two children
                        if (j < i)
                            if (x[j] > x[j - 1])
                                j = j + 1;

                        // Parent already at least as large as its larger child means the sift is
                        // finished.
                        if (x[k - 1] >= x[j - 1])
                            k = 0;
                        else
                        {
                            //swap with the parent
                            temp = x[j - 1];
                            x[j - 1] = x[k - 1];
                            x[k - 1] = temp;

                            temp = y[j - 1];
                            y[j - 1] = y[k - 1];
                            y[k - 1] = temp;

                            k = j;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies a float list into a new list with the same values and order.
        /// </summary>
        public static void Convert(List<float> listInts, out List<float> listFloats)
        {
            listFloats = listInts.Select(i => i).ToList();
        }

        /// <summary>
        /// Widens each int to double in a new list of the same length and order.
        /// </summary>
        public static void Convert(List<int> listInts, out List<double> listDoubles)
        {
            listDoubles = listInts.Select(i => (double)i).ToList();
        }

        /// <summary>
        /// Same widening, but the list is returned. On an exception, such as a null input making
        /// Select throw, it logs and returns an empty list.
        /// </summary>
        public static List<double> Convert(List<int> listInts)
        {
            var listDoubles = new List<double>();
            try
            {
                listDoubles = listInts.Select(i => (double) i).ToList();
            }
            catch (Exception e)
            {
                SystemLogger.Exception(_logger, "Convert", e);
            }
            return listDoubles;
        }

        /// <summary>
        /// Narrows each double to float in a new list; on an exception it logs and returns an empty
        /// list.
        /// </summary>
        public static List<float> ConvertDoublesToFloats(List<double> listDoubles)
        {
            var listFloats = new List<float>();
            try
            {
                listFloats = listDoubles.Select(i => (float) i).ToList();
            }
            catch (Exception e)
            {
                SystemLogger.Exception(_logger, "ConvertDoublesToFloats", e);
            }
            return listFloats;
        }

        /// <summary>
        /// Scales each value and then truncates toward zero through the int cast: 12.7 becomes 12
        /// and -2.5 becomes -2 with the default scaler.
        /// </summary>
        public static void Convert(List<float> listFloats, out List<int> listInts, double scaler = 1.0)
        {
            listInts = listFloats.Select(i => (int)(i * scaler)).ToList();
        }

        /// <summary>
        /// Scaling happens in double arithmetic, since a float times a double is a double.
        /// </summary>
        public static void Convert(List<float> listFloats, out List<double> listDoubles, double scaler = 1.0)
        {
            listDoubles = listFloats.Select(i => (double)(i * scaler)).ToList();
        }

        /// <summary>
        /// Scales, then truncates toward zero: 3.9 with scaler 2 becomes 7.
        /// </summary>
        public static void Convert(List<double> listDoubles, out List<int> listInts, double scaler = 1.0)
        {
            listInts = listDoubles.Select(i => (int)(i * scaler)).ToList();
        }

        /// <summary>
        /// Element-wise quotient into a new list; unequal lengths give null. A zero divisor element
        /// yields infinity or NaN under double rules rather than an exception.
        /// </summary>
        public static void Divide(List<double> listDoubles1, List<double> listDouble2,
            out List<double> dividedDoubles)
        {
            if (listDoubles1.Count != listDouble2.Count)
            {
                dividedDoubles = null;
                return;
            }

            dividedDoubles = new List<double>(listDoubles1.Count);
            dividedDoubles.AddRange(listDoubles1.Select((t, i) => t / listDouble2[i]));
        }

        /// <summary>
        /// Divides every element by one divisor; the default of 1 produces a plain copy.
        /// </summary>
        public static void Divide(List<double> listDoubles, out List<double> dividedDoubles, double divisor = 1.0)
        {
            dividedDoubles = new List<double>(listDoubles.Count);
            dividedDoubles.AddRange(listDoubles.Select(listDouble => listDouble / divisor));
        }

        /// <summary>
        /// Element-wise product into a new list; unequal lengths give null.
        /// </summary>
        public static void Multiply(List<double> listDoubles1, List<double> listDouble2,
            out List<double> multipliedDoubles)
        {
            if (listDoubles1.Count != listDouble2.Count)
            {
                multipliedDoubles = null;
                return;
            }

            multipliedDoubles = new List<double>(listDoubles1.Count);
            multipliedDoubles.AddRange(listDoubles1.Select((t, i) => t * listDouble2[i]));
        }

        /// <summary>
        /// Multiplies every element by one factor; the default of 1 produces a plain copy.
        /// </summary>
        public static void Multiply(List<double> listDoubles, out List<double> multipliedDoubles,
            double multiplier = 1.0)
        {
            multipliedDoubles = new List<double>(listDoubles.Count);
            multipliedDoubles.AddRange(listDoubles.Select(listDouble => listDouble * multiplier));
        }

        /// <summary>
        /// Element-wise difference of the first list minus the second. Unequal lengths give an
        /// empty list here, where Divide and Multiply give null.
        /// </summary>
        public static List<double> Subtract(List<double> listDoubles1, List<double> listDouble2)
        {
            var subtractedDoubles = new List<double>();
            if (listDoubles1.Count == listDouble2.Count)
            {
                subtractedDoubles = new List<double>(listDoubles1.Count);
                subtractedDoubles.AddRange(listDoubles1.Select((t, i) => t - listDouble2[i]));
            }
            return subtractedDoubles;
        }

        /// <summary>
        /// The out list receives each element minus subtrahend; the default of 0 produces a plain
        /// copy.
        /// </summary>
        public static void Subtract(List<double> listDoubles, out List<double> multipliedDoubles,
            double subtrahend = 0.0)
        {
            multipliedDoubles = new List<double>(listDoubles.Count);
            multipliedDoubles.AddRange(listDoubles.Select(listDouble => listDouble - subtrahend));
        }

        /// <summary>
        /// Element-wise sum; unequal lengths give an empty list.
        /// </summary>
        public static List<double> Addition(List<double> listDoubles1, List<double> listDouble2)
        {
            var addedDoubles = new List<double>();
            if (listDoubles1.Count == listDouble2.Count)
            {
                addedDoubles = new List<double>(listDoubles1.Count);
                addedDoubles.AddRange(listDoubles1.Select((t, i) => t + listDouble2[i]));
            }
            return addedDoubles;
        }

        /// <summary>
        /// The out list receives each element plus addend.
        /// </summary>
        public static void Addition(List<double> listDoubles, out List<double> multipliedDoubles, double addend = 0.0)
        {
            multipliedDoubles = new List<double>(listDoubles.Count);
            multipliedDoubles.AddRange(listDoubles.Select(listDouble => listDouble + addend));
        }

        /// <summary>
        /// Divides every value by the list's maximum, and scales by normalizeTo only when it
        /// exceeds 1. Targets at or below 1 therefore all put the maximum at exactly 1. Max() is
        /// evaluated inside the lambda for each element. An empty list returns an empty list, and
        /// an all-zero list yields NaN values.
        /// </summary>
        public static List<double> Normalize(List<double> listDoubles, double normalizeTo = 1.0)
        {
            var normalizedDoubles = new List<double>(listDoubles.Count);
            normalizedDoubles.AddRange(normalizeTo <= 1.0
                ? listDoubles.Select(listDouble => listDouble / listDoubles.Max())
                : listDoubles.Select(listDouble => listDouble / listDoubles.Max() * normalizeTo));
            return normalizedDoubles;
        }
        
        /// <summary>
        /// Float version with an integer target: [2, 4] with target 100 becomes [50, 100], while a
        /// target of 0 or 1 gives [0.5, 1].
        /// </summary>
        public static List<float> Normalize(List<float> listDoubles, int normalizeTo = 1)
        {
            var normalizedDoubles = new List<float>(listDoubles.Count);
            normalizedDoubles.AddRange(normalizeTo <= 1
                ? listDoubles.Select(listDouble => listDouble / listDoubles.Max())
                : listDoubles.Select(listDouble => listDouble / listDoubles.Max() * normalizeTo));
            return normalizedDoubles;
        }

        /// <summary>
        /// Computes the square of Pearson's r over the first min(xs.Count, ys.Count) pairs from
        /// running sums. It uses population standard deviations and covariance in the
        /// mean-of-squares-minus-square-of-mean form. xs = 1, 2, 3 with ys = 2, 4, 6 gives 1, and
        /// ys = 6, 4, 2 also gives 1 because squaring drops the sign. Constant or empty input
        /// produces NaN.
        /// </summary>
        public static void PearsonCorrelation(List<double> xs, List<double> ys, out double pearsonCorrelation)
        {
            double sumX = 0;
            double sumXsquared = 0;
            double sumY = 0;
            double sumYsquared = 0;
            double sumXtimesY = 0;

            int n = xs.Count < ys.Count ? xs.Count : ys.Count;

            for (int i = 0; i < n; i++)
            {
                double x = xs[i];
                double y = ys[i];

                sumX += x;
                sumXsquared += (x * x);
                sumY += y;
                sumYsquared += (y * y);

                sumXtimesY += (x * y);
            }

            double stdevX = Math.Sqrt(sumXsquared / n - (sumX * sumX) / n / n);
            double stdevY = Math.Sqrt(sumYsquared / n - (sumY * sumY) / n / n);
            // Covariance as E[xy] - E[x]E[y]; for 1, 2, 3 against 2, 4, 6 it is 28/3 - 8 = 4/3.
            double covariance = sumXtimesY / n - sumX * sumY / n / n;
            pearsonCorrelation = covariance / stdevX / stdevY;
            // Squaring yields r squared, so the output lies in 0 to 1 for finite input.
            pearsonCorrelation = pearsonCorrelation * pearsonCorrelation;
        }

        /// <summary>
        /// Element-wise mean across several lists, with the length taken from the first list. Each
        /// term is divided by the list count before being summed: [2, 4] and [4, 8] give [3, 6].
        /// Shorter inner lists throw on indexing, and an empty outer list throws on [0].
        /// </summary>
        public static void Average(List<List<double>> groupListDoubles, out List<double> averagedDoubles)
        {
            var count = groupListDoubles[0].Count;
            averagedDoubles = new List<double>(count);
            for (int i = 0; i < count; i++)
            {
                averagedDoubles.Add(0.0);
            }

            for (int i = 0; i < groupListDoubles[0].Count; i++)
            {
                foreach (var doubles in groupListDoubles)
                {
                    averagedDoubles[i] += (doubles[i] / groupListDoubles.Count);
                }
            }
        }

        /// <summary>
        /// The result item is created with (-1, spectrumGroup) before any checks, so callers always
        /// get an item back. A null or empty group returns it as constructed. If any spectrum's
        /// length differs from the first, it returns with intensities zero-filled and
        /// FirstWavenumber not copied.
        /// </summary>
        public static void AverageSpectrumGroup(SpectrumGroup spectrumGroup, out SpectrumItem averagedSpectrum)
        {
            averagedSpectrum = new SpectrumItem(-1, spectrumGroup);

            if (spectrumGroup == null || spectrumGroup.Spectra.Count <= 0) return;

            var count = spectrumGroup.Spectra[0].Intensities.Count;
            averagedSpectrum.Intensities = new List<float>(count);
            for (int i = 0; i < count; i++)
            {
                averagedSpectrum.Intensities.Add(0.0f);
            }

            foreach (var spectrumItem in spectrumGroup.Spectra)
            {
                // The length check runs before any summing, so a mismatch leaves every intensity
                // at 0.
                if (spectrumItem.Intensities.Count != count)
                    return;
            }

            for (int i = 0; i < spectrumGroup.Spectra[0].Intensities.Count; i++)
            {
                foreach (var spectrumItem in spectrumGroup.Spectra)
                {
                    // Each float is divided by the spectrum count before being added; two spectra
                    // with 10 and 30 give 5 + 15 = 20.
                    averagedSpectrum.Intensities[i] += (spectrumItem.Intensities[i] / spectrumGroup.Spectra.Count);
                }
            }

            // The result takes its starting position from the first spectrum, which assumes all
            // spectra share it.
            averagedSpectrum.FirstWavenumber = spectrumGroup.Spectra[0].FirstWavenumber;
        }

        /// <summary>
        /// Averages the intensities of several items position by position into a new item. A null
        /// or empty list, or any length mismatch, returns the item with no averaging; the mismatch
        /// case leaves its intensities zero-filled. FirstWavenumber is copied from the first item
        /// only after a full average.
        /// </summary>
        public static SpectrumItem AverageSpectrumItems(List<SpectrumItem> spectrumItems)
        {
            var result = new SpectrumItem();
            if (spectrumItems != null && spectrumItems.Count > 0)
            {
                var count = spectrumItems[0].Intensities.Count;
                result.Intensities = new List<float>(count);
                for (int i = 0; i < count; i++)
                {
                    result.Intensities.Add(0.0f);
                }

                foreach (var spectrumItem in spectrumItems)
                {
                    if (spectrumItem.Intensities.Count != count)
                        return result;
                }

                for (int i = 0; i < spectrumItems[0].Intensities.Count; i++)
                {
                    foreach (var spectrumItem in spectrumItems)
                    {
                        result.Intensities[i] += (spectrumItem.Intensities[i] / spectrumItems.Count);
                    }
                }

                result.FirstWavenumber = spectrumItems[0].FirstWavenumber;
            }
            return result;
        }

        /// <summary>
        /// Population standard deviation, dividing by the count rather than count - 1. Values 2, 4,
        /// 4, 4, 5, 5, 7, 9 have mean 5 and a mean squared deviation of 4, giving 2. Empty input
        /// makes Average throw.
        /// </summary>
        public static void StandardDeviation(List<double> listDoubles, out double standardDeviation)
        {
            var average = listDoubles.Average();
            var sumOfSquaresOfDifferences = listDoubles.Select(value => (value - average) * (value - average)).ToList();
            standardDeviation = Math.Sqrt(sumOfSquaresOfDifferences.Average());
        }
        
        /// <summary>
        /// Signal is the maximum of the whole list, and noise is the population standard deviation
        /// of the given sub-range. A range running past the end gives 0. Results below 0 or above
        /// 1,000,000 are reported as 0, which includes the infinity from a perfectly flat noise
        /// region under a positive maximum. With a maximum of 1000 and noise of 5 the ratio is 200.
        /// </summary>
        public static void SignalToNoise(List<double> values, int noiseStart, int noiseLength, out double snr)
        {
            if (noiseStart + noiseLength > values.Count)
            {
                snr = 0;
                return;
            }
            var signal = values.Max();

            double noise;
            StandardDeviation(values.GetRange(noiseStart, noiseLength), out noise);
            snr = signal / noise;
            if (snr < 0 || snr > 1000000)
            {
                snr = 0;
            }
        }

        /// <summary>
        /// Estimates the slope at each point: a forward difference at index 0 and halved central
        /// differences inside. The last element keeps the array default of 0. For 1, 3, 7, 8 the
        /// result is [2, 3, 2.5, 0]. Fewer than three points give null.
        /// </summary>
        public static void DerivativeTwoPoint(List<double> intensities, out List<double> derivativeDoubles)
        {
            var center = intensities.Count;
            if (center < 3)
            {
                derivativeDoubles = null;
                return;
            }

            var results = new double[center];
            results[0] = intensities[1] - intensities[0];
            for (var x = 1; x < center - 1; x++)
            {
                results[x] = (intensities[x + 1] - intensities[x - 1]) / 2;
            }

            derivativeDoubles = results.ToList();
        }

        /// <summary>
        /// Finds peaks from sign changes of the slope from DerivativeTwoPoint. A
        /// positive-to-negative change marks an apex; the higher of points i - 1 and i becomes a
        /// peak point. When point i exceeds the threshold, a three-point parabola gives a sub-pixel
        /// centre. Flat tops are handled by pairing zero-slope starts with nearby zero-slope ends
        /// and adding every point between them. Returns peak points above intensityThreshold sorted
        /// by X, and sends the centres out through peakCentersList. At least three intensities are
        /// required.
        /// </summary>
        public static List<Point> PeakFind(List<double> intensities, out List<double> peakCentersList,
            int firstXComponent = 0, int intensityThreshold = 0, int apexThreshold = 0)
        {
            // Zero means unset: the apex pairing distance falls back to 10 positions.
            if (apexThreshold == 0)
            {
                apexThreshold = 10;
            }

            if (intensityThreshold == 0)
            {
                // Zero means unset: the threshold becomes the mean minus the minimum, truncated to
                // int. A mean of 300.7 and a minimum of 200 give 100.
                intensityThreshold = (int)(intensities.Average() - intensities.Min());
            }
            var intensityCount = intensities.Count;

            // Create empty lists to hold all points
            var listCountPoints = new List<Point>(intensityCount);
            var peakPoints = new List<Point>();
            var inflection1Points = new List<Point>();
            var peakStartPoints = new List<Point>();
            var peakEndPoints = new List<Point>();
            var valleyStart = new List<Point>();
            var valleyEnd = new List<Point>();

            // Conver the intensity List into a List with x and y values where the x value is the wavenumber
            // and the y value is the intensity
            for (var i = 0; i < intensityCount; i++)
            {
                // X is the position firstXComponent + i, and Y is the intensity; later code turns
                // X back into an index by subtracting firstXComponent.
                listCountPoints.Add(new Point(firstXComponent + i, intensities[i]));
            }

            // get the slope
            List<double> slopes;
            // Returns null for fewer than three intensities, which is why PeakFind needs at least
            // three. The last slope is always 0.
            DerivativeTwoPoint(intensities, out slopes);

            peakCentersList = new List<double>();

            // Serach through the points list for the peaks
            for (var i = 1; i < intensityCount; i++)
            {
                // Each test compares slope i with slope i - 1. Because the final slope is 0, a
                // rise that runs into the end of the data registers as a peak start.
                if (slopes[i] == 0.0 && slopes[i - 1] > 0.0) peakStartPoints.Add(listCountPoints[i]);  // slope is 0 after +ve  -   peak start
                if (slopes[i] > 0.0 && slopes[i - 1] == 0.0) valleyStart.Add(listCountPoints[i]);    // slope +ve after 0   -   valley start
                if (slopes[i] == 0.0 && slopes[i - 1] < 0.0) valleyEnd.Add(listCountPoints[i]); // slope is 0 after -ve  -   valley end
                if (slopes[i] < 0.0 && slopes[i - 1] == 0.0) peakEndPoints.Add(listCountPoints[i]); // slope -ve after 0   -   peak end
                if (slopes[i] > 0.0 && slopes[i - 1] < 0.0) // slope change to +ve    -   possibly a peak
                {
                    Point lowerPoint;

                    if (i + 1 > intensityCount)
                    {
                        // It is not a peak -- just an anomilous spike
                        lowerPoint = (listCountPoints[i].Y < listCountPoints[i - 1].Y) ? listCountPoints[i] : listCountPoints[i - 1];
                    }
                    else
                    {
                        // The lowest of points i - 1, i and i + 1 is recorded as the trough. i + 1
                        // is in range because slope i must be positive, and the last slope is 0.
                        var minPoint = (listCountPoints[i].Y < listCountPoints[i - 1].Y) ? listCountPoints[i] : listCountPoints[i - 1];
                        lowerPoint = (minPoint.Y < listCountPoints[i + 1].Y) ? minPoint : listCountPoints[i + 1];
                    }

                    inflection1Points.Add(lowerPoint);
                }
                if (slopes[i] < 0.0 && slopes[i - 1] > 0.0) // slopes change to -ve  -   a peak
                {
                    Point peakPoint;
                    if (i + 1 > intensityCount)
                    {
                        peakPoint = (listCountPoints[i].Y > listCountPoints[i - 1].Y) ? listCountPoints[i] : listCountPoints[i - 1];
                        peakPoints.Add(peakPoint);
                    }
                    else
                    {
                        // The apex is whichever of points i - 1 and i is higher; a tie goes to i -
                        // 1.
                        peakPoint = (listCountPoints[i].Y > listCountPoints[i - 1].Y) ? listCountPoints[i] : listCountPoints[i - 1];
                        peakPoints.Add(peakPoint);
                    }
                    // Refinement is gated on point i, not on the apex chosen above.
                    if (listCountPoints[i].Y > intensityThreshold) // Get the exact peaks
                    {
                        // Slope i is negative here, so i is at most Count - 2 and point i + 1
                        // exists.
                        var pixel2 = listCountPoints[i + 1].Y;
                        var pixel1 = listCountPoints[i - 1].Y;
                        // average of peak and its two neigbouring points.
                        var dividend = pixel2 - pixel1;
                        // Vertex offset of the parabola through the three points is (right - left)
                        // / (4 * centre - 2 * (right + left)). Left 80, centre 100 and right 90
                        // give 10 / 60, about 0.167, so the centre moves 0.167 to the right.
                        var divisor = 4 * listCountPoints[i].Y - 2 * (pixel2 + pixel1);
                        var quotient = dividend / divisor;
                        var finalPeakCenter = listCountPoints[i].X;
                        // An offset of a whole pixel or more, or a zero divisor from a flat
                        // triple, falls back to the pixel's own position.
                        if (!double.IsInfinity(quotient) && !double.IsNaN(quotient) && Math.Abs(quotient) < 1)
                        {
                            finalPeakCenter = quotient + listCountPoints[i].X;
                        }

                        // Centres on or beyond the first or last position are dropped, which keeps
                        // every stored centre strictly inside the data.
                        if (finalPeakCenter > firstXComponent &&
                            finalPeakCenter < intensities.Count + firstXComponent - 1)
                        {
                            peakCentersList.Add(finalPeakCenter);
                        }
                    }
                }
            }

            // Check all the point pairs
            foreach (var startPoint in peakStartPoints)
            {
                for (var innerIterator = 0; innerIterator < peakEndPoints.Count; innerIterator++)
                {
                    if (!(startPoint.X < peakEndPoints[innerIterator].X))
                        continue;
                    
                    if (!(Math.Abs(startPoint.X - peakEndPoints[innerIterator].X) < apexThreshold) ||
                        !(startPoint.Y > intensityThreshold) ||
                        !(peakEndPoints[innerIterator].Y > intensityThreshold))
                        continue;
                    
                    var maxIntensity = startPoint.Y;
                    // Turns the start's X back into an array index.
                    var count = (int) startPoint.X - firstXComponent;
                    for (; count < (int) peakEndPoints[innerIterator].X - firstXComponent; count++)
                    {
                        // Tracks the highest intensity across the plateau run.
                        maxIntensity = Math.Max(maxIntensity, listCountPoints[count].Y);
                        peakPoints.Add(listCountPoints[count]);
                        if (listCountPoints[count].Y > intensityThreshold) // Get the exact peaks
                        {
                            var pixel2 = listCountPoints[count + 1].Y;
                            var pixel1 = listCountPoints[count - 1].Y;
                            // average of peak and its two neigbouring points.
                            var dividend = pixel2 - pixel1;
                            var divisor = 4 * listCountPoints[count].Y - 2 * (pixel2 + pixel1);
                            var quotient = dividend / divisor;
                            var finalPeakCenter = listCountPoints[count].X;
                            if (!double.IsInfinity(quotient) && !double.IsNaN(quotient) && Math.Abs(quotient) < 1)
                            {
                                finalPeakCenter = quotient + listCountPoints[count].X;
                            }
                            if (finalPeakCenter > firstXComponent && finalPeakCenter < intensities.Count + firstXComponent - 1)
                            {
                                peakCentersList.Add(finalPeakCenter);
                            }
                        }
                    }
                    // The matched end is removed so no other start can pair with it.
                    peakEndPoints.RemoveAt(innerIterator);
                }
            }

            var firstValue = peakPoints.Count > 0 ? peakPoints[0].X : 0;
            // Only points above intensityThreshold survive, ordered by X. OrderBy is stable, so
            // points with equal X keep their insertion order.
            var finalPeaktPoints =
                (peakPoints.Where(peak => peak.Y > intensityThreshold)).ToList().OrderBy(p => p.X).ToList();
            return finalPeaktPoints;
        }
        
        /// <summary>
        /// Weighted moving average over 2 * range + 1 points, with weight decay^|offset| normalised
        /// by the sum of weights. The first and last range outputs can't be averaged, so they are
        /// extended linearly from the average slope near each edge. An exception, such as input
        /// shorter than 2 * range + 1, is logged and the partly filled array is returned.
        /// </summary>
        public static List<double> BoxcarDecaySmooth(List<double> input, int range, double decay)
        {
            var input2 = input.ToArray();

            var output = new double[input2.Length];
            try
            {
                double[] decayes;
                Coefficients(range, decay, out decayes);

                // Sum of all window weights. Range 2 with decay 0.5 gives 0.25 + 0.5 + 1 + 0.5 +
                // 0.25 = 2.5.
                double totalAdjustedDenominator = 0;
                for (int i = -range; i <= range; i++)
                {
                    totalAdjustedDenominator += decayes[Math.Abs(i)];
                }

                // Only positions with a full window on both sides are smoothed here.
                for (int i = range; i < output.Length - range; i++)
                {
                    double sum = 0;
                    for (int j = -range; j <= range; j++)
                    {
                        sum += input2[i + j] * decayes[Math.Abs(j)];
                    }
                    output[i] = sum/totalAdjustedDenominator;
                }
                double accumulatedSlopeStart = 0;
                double accumulatedSlopeEnd = 0;
                int startpoint = range;
                int endPoint = output.Length - range - 1;
                for (int i = 1; i <= range; i++)
                {
                    // Averages (edge - inner) / distance over distances 1 to range, which gives
                    // the change per step when moving outward from each edge.
                    accumulatedSlopeStart += (output[startpoint] - output[startpoint + i]) / i;
                    accumulatedSlopeEnd += (output[endPoint] - output[endPoint - i]) / i;
                }
                var slopeStart = accumulatedSlopeStart / range;
                var slopeEnd = accumulatedSlopeEnd / range;
                for (var i = 1; i <= range; i++)
                {
                    // Extends each edge outward. With range 2 and smoothed values 10, 12, 13 at
                    // the left edge, the slope is (-2 - 1.5) / 2 = -1.75, so positions 1 and 0
                    // become 8.25 and 6.5.
                    output[startpoint - i] = output[startpoint] + (slopeStart * i);
                    output[endPoint + i] = output[endPoint] + (slopeEnd * i);
                }
            }
            catch (Exception e)
            {
                SystemLogger.Exception(_logger, "BoxcarDecaySmooth", e);
            }
            return output.ToList();
        }

        /// <summary>
        /// Weight table decay^i for i = 0 to range, indexed by absolute offset. Decay 0.5 with
        /// range 3 gives 1, 0.5, 0.25, 0.125.
        /// </summary>
        private static void Coefficients(int range, double decay, out double[] coefficients)
        {
            coefficients = new double[range + 1];
            for (var i = 0; i <= range; i++)
            {
                coefficients[i] = Math.Pow(decay, i);
            }
        }

        /// <summary>
        /// Evaluates a fixed fifth-degree polynomial at the integers 400 through 2300 and returns
        /// the 1901 values as floats, so index k corresponds to 400 + k.
        /// </summary>
        public static void Isrm(out List<float> isrm)
        {
            isrm = new List<float>(1901);


            for (int i = 400; i < 2301; i++)
            {
                isrm.Add(
                    (float)
                        (0.0971937 + 0.000228325 * i + -5.86762E-08 * Math.Pow(i, 2) + 2.16023E-10 * Math.Pow(i, 3) +
                         -9.77171E-14 * Math.Pow(i, 4) + 1.15596E-17 * Math.Pow(i, 5)));
            }
        }
        
        /// <summary>
        /// Lets the user choose spectrum files and requires every chosen name to be non-empty with
        /// an extension. It builds the Isrm curve and a fixed comp list. For each list in recs, it
        /// divides the curve by that list element-wise, multiplies by comp and converts the result.
        /// </summary>
        public static void MultiCorrection()
        {
            var recs = new List<List<float>>();
            var loadFileName = default(List<string>);
            var dlg = new OpenFileDialog
            {
                Filter = @"Spectrum Files (*.txt;*.lib;*.rmn)|*.txt;*.lib;*.rmn",
                Title = @"Load Spectra",
                Multiselect = true,
                InitialDirectory = Path.GetDirectoryName(RecordHandler.LastSaveFilePath)
            };
            // ShowDialog returns a nullable bool, and only an explicit true counts as a confirmed
            // choice.
            if (dlg.ShowDialog() == true)
            {
                loadFileName = dlg.FileNames.ToList();
            }
            if (loadFileName == null)
                return;
            // With multiple selection, FileName is the first chosen file; its folder becomes the
            // start folder next time.
            RecordHandler.LastSaveFilePath = dlg.FileName;
            foreach (var filename in loadFileName)
            {
                // A single empty or extension-less name ends the whole method before any
                // processing.
                if (string.IsNullOrEmpty(filename))
                    return;
                if (string.IsNullOrEmpty(Path.GetExtension(filename)))
                    return;
            }
            List<float> isrm;
            Isrm(out isrm);
            // Fixed per-position values multiplied into the corrected curve. The element at index
            // i pairs with isrm[i], so the list needs at least as many entries as isrm.
            var comp = new List<float>
            {
                5701,
                5214, 4811, 4563, 4314, 4066, 3834, 3674, 3514, 3355, 3196,
                3096, 2995, 2894, 2794, 2724, 2659, 2593, 2528, 2466, 2406,
                2345, 2284, 2239, 2205, 2171, 2137, 2105, 2075, 2046, 2016,
                1985, 1949, 1914, 1878, 1845, 1822, 1800, 1777, 1755, 1732,
                1709, 1686, 1663, 1646, 1629, 1612, 1595, 1571, 1545, 1519,
                1494, 1475, 1458, 1442, 1426, 1410, 1394, 1378, 1362, 1350,
                1344, 1337, 1331, 1317, 1291, 1266, 1240, 1218, 1206, 1194,
                1182, 1173, 1177, 1181, 1184, 1185, 1166, 1146, 1126, 1106,
                1105, 1104, 1103, 1102, 1087, 1072, 1057, 1042, 1041, 1041,
                1042, 1042, 1033, 1022, 1011,
                999, 989, 980, 971, 961, 948, 932,
                917, 901, 893, 889, 885, 881, 879, 878, 878, 877, 875, 872,
                870, 867, 862, 854, 846, 838, 830, 822, 813, 804, 804, 813, 822,
                831, 833, 824, 816, 808, 805, 812, 818, 825, 825, 815, 805, 795,
                788, 788, 787, 787, 783, 772, 762, 752, 743, 735, 728, 720, 714,
                711, 708, 704, 703, 705, 707, 709, 705, 693, 680, 667, 661, 665,
                669, 672, 673, 669, 666, 662, 660, 660, 660, 660, 658, 655, 653,
                650, 649, 649, 649, 649, 651, 654, 657, 660, 658, 652, 646, 640,
                642, 648, 653, 659, 654, 645, 636, 628, 631, 638, 645, 651, 651,
                649, 647, 645, 647, 651, 654, 657, 658, 660, 661, 661, 660, 658,
                657, 655, 648, 641, 635, 631, 641, 650, 659, 666, 667, 668, 670,
                669, 665, 661, 657, 651, 642, 633, 624, 622, 625, 628, 631, 636,
                643, 650, 657, 663, 669, 674, 680, 680, 679, 678, 677, 673, 669,
                665, 663, 671, 678, 686, 690, 683, 677, 671, 669, 674, 678, 683,
                682, 677, 672, 667, 670, 677, 683, 690, 681, 670, 659, 649, 652,
                656, 660, 662, 660, 659, 657, 653, 647, 641, 635, 637, 647, 657,
                666, 666, 662, 658, 653, 653, 654, 655, 656, 663, 669, 676, 683,
                690, 697, 704, 710, 715, 720, 725, 742, 766, 790, 814, 824, 829,
                835, 840, 878, 917, 955, 996, 1048, 1099, 1151, 1208, 1275, 1341,
                1408,
                1490, 1582, 1674, 1766, 1855, 1943, 2031, 2117, 2168, 2219, 2270, 2309, 2318, 2326, 2335, 2323, 2291,
                2260, 2228, 2159, 2079, 1998, 1917, 1833, 1748, 1664, 1585, 1527, 1469, 1410, 1352, 1293, 1234, 1175,
                1128, 1086, 1044, 1002, 986, 970, 954, 941, 935, 928, 922, 914, 905, 896, 887, 884, 884, 884, 886, 933,
                980, 1028, 1074, 1120, 1166, 1212, 1240, 1257, 1274, 1291, 1283, 1272, 1261, 1246, 1213, 1179, 1146,
                1100, 1042, 984, 925, 886, 851, 816, 783, 767, 751, 734, 722, 715, 708, 702, 701, 702, 704, 705, 701,
                697, 693, 692, 698, 703, 709, 714, 720, 725, 730, 726, 722, 718, 715, 714, 713, 712, 719, 729, 740, 750,
                763, 776, 788, 795, 789, 784, 778, 781, 789, 796, 803, 813, 823, 833, 843, 854, 864, 875, 885, 895, 906,
                917, 932, 947, 963, 972, 976, 979, 983, 999, 1017, 1035, 1056, 1084, 1112, 1140, 1168, 1196, 1224, 1251,
                1290, 1328, 1366, 1426, 1516,
                1606, 1696, 1803, 1913, 2023, 2151, 2348, 2546, 2743, 3060, 3451, 3843, 4250, 5389, 6528, 7668, 9549,
                12406, 15263, 18120, 21379, 24712, 28044, 30990, 32870, 34749, 36629, 37126, 37002, 36878, 36565, 34836,
                33107, 31379, 29032, 26180, 23327, 20475, 17803, 15135, 12466, 10276, 8731, 7186, 5641, 4884, 4244,
                3605, 3085, 2820, 2556, 2291, 2143, 2030, 1916, 1815, 1753, 1691, 1630, 1579, 1534, 1489, 1446, 1416,
                1385, 1355, 1336, 1325, 1314, 1301, 1279, 1257, 1235, 1214, 1194, 1174, 1154, 1152, 1149, 1147, 1137,
                1120, 1104, 1087, 1078, 1068, 1058, 1051, 1047, 1042, 1037, 1027, 1017, 1007, 998, 990, 983, 976, 987,
                999, 1011, 1022, 1032, 1042, 1051, 1049, 1046, 1044, 1047, 1055, 1063, 1071, 1076, 1081, 1086, 1083,
                1076, 1070, 1064, 1067, 1071, 1074, 1071, 1065, 1058, 1057, 1081, 1105, 1129, 1148, 1164, 1181, 1198,
                1219, 1240, 1261, 1285, 1310, 1336, 1355, 1363, 1371, 1380, 1380, 1379, 1379, 1376, 1371, 1366, 1361,
                1353, 1344, 1336, 1326, 1316, 1306, 1294, 1278, 1262, 1246, 1223, 1197, 1171, 1150, 1137, 1124, 1111,
                1114, 1117, 1121, 1112, 1091, 1070, 1049, 1028, 1008, 987, 984, 990, 996, 998, 994, 989, 985, 972, 958,
                944, 935, 931, 926, 922, 916, 910, 904, 904, 906, 907, 906, 898, 890, 883, 881, 880, 879, 876, 873, 869,
                866, 865, 863, 862, 861, 860, 860, 857, 851, 845, 839, 834, 830, 826, 830, 837, 844, 845, 838, 831, 826,
                840, 855, 870, 864, 850, 837, 829, 831, 833, 834, 827, 820, 813, 816, 823, 829, 831, 826, 820, 815, 822,
                829, 837, 833, 825, 817, 810, 806, 801, 797, 804, 811, 818, 824, 830, 836, 843, 852, 860, 867, 862, 857,
                852, 850, 849, 848, 847, 847, 846, 842, 830, 818, 806, 818, 830, 842, 840, 833, 826, 824, 829, 834, 837,
                827, 817, 807, 816, 828, 840, 841, 835, 829, 828, 835, 842, 849, 851, 853, 855, 858, 861, 863, 870, 878,
                887, 892, 890, 889, 888, 897, 905, 913, 913, 911, 909, 910, 912, 915, 919, 926, 933, 940, 942, 943, 945,
                946, 947, 948, 955, 964, 973, 978, 976, 974, 977, 995, 1013, 1031, 1027, 1023, 1018, 1032, 1050, 1067,
                1081, 1091, 1101, 1108, 1109, 1110, 1111, 1115, 1119, 1122, 1130, 1138, 1146, 1162, 1181, 1200, 1216,
                1231, 1246, 1265, 1289, 1314, 1335, 1345, 1354, 1364, 1371, 1378, 1385, 1388, 1391, 1394, 1404, 1418,
                1431, 1444, 1455, 1467, 1479, 1489, 1500, 1514, 1538, 1563, 1588, 1607, 1626, 1645, 1648, 1650, 1652,
                1680, 1718, 1755, 1781, 1799, 1817, 1834, 1851, 1868, 1884, 1899, 1914, 1931, 1954, 1976, 2000, 2032,
                2065, 2098, 2116, 2134, 2151, 2180, 2212, 2245, 2276, 2307, 2338, 2370, 2403, 2436, 2461, 2476, 2490,
                2517, 2570, 2622, 2671, 2702, 2733, 2765, 2808, 2851, 2894, 2942, 2990, 3037, 3094, 3152, 3211, 3267,
                3324, 3380, 3438, 3497, 3557, 3642, 3744, 3845, 3975, 4128, 4282, 4463, 4676, 4890, 5146, 5475, 5803,
                6169, 6624, 7080, 7563, 8145, 8726, 9315, 9941, 10568, 11182, 11659, 12137, 12607, 12710, 12813, 12917,
                12743, 12559, 12375, 11980, 11562, 11145, 10616, 10069, 9522, 9053, 8602, 8152, 7793, 7462, 7131, 6940,
                6803, 6666, 6555, 6456, 6357, 6294, 6253, 6211, 6188, 6179, 6169, 6169, 6176, 6182, 6193, 6206, 6219,
                6225, 6224, 6224, 6219, 6210, 6202, 6201, 6209, 6217, 6214, 6200, 6187, 6184, 6195, 6205, 6205, 6194,
                6182, 6195, 6235, 6274, 6301, 6314, 6328, 6341, 6355, 6369, 6414, 6491, 6568, 6620, 6647, 6674, 6686,
                6683, 6681, 6674, 6665, 6655, 6618, 6559, 6501, 6443, 6386, 6329, 6247, 6148, 6048, 5948, 5847, 5745,
                5635, 5521, 5406, 5296, 5188, 5080, 4972, 4864, 4757, 4684, 4622, 4559, 4479, 4395, 4311, 4243, 4177,
                4112, 4052, 3993, 3933, 3885, 3837, 3789, 3766, 3742, 3715, 3654, 3593, 3540, 3523, 3506, 3485, 3448,
                3411, 3376, 3347, 3317, 3293, 3277, 3261, 3238, 3206, 3175, 3151, 3134, 3117, 3095, 3071, 3046, 3024,
                3002, 2981, 2954, 2925, 2897, 2882, 2868, 2854, 2843, 2832, 2819, 2797, 2775, 2755, 2743, 2732, 2718,
                2700, 2682, 2665, 2649, 2634, 2610, 2579, 2547, 2525, 2506, 2488, 2468, 2449, 2429, 2423, 2419, 2414,
                2382, 2350, 2323, 2323, 2324, 2320, 2303, 2286, 2264, 2235, 2207, 2178, 2150, 2122, 2110, 2106, 2101,
                2074, 2042, 2009, 2002, 1995, 1986, 1967, 1948, 1928, 1909, 1890, 1873, 1859, 1844, 1831, 1818, 1806,
                1794, 1783, 1772, 1757, 1743, 1729, 1717, 1705, 1694, 1683, 1672, 1659, 1644, 1629, 1617, 1605, 1593,
                1585, 1579, 1572, 1575, 1578, 1577, 1555, 1532, 1512, 1495, 1478, 1470, 1468, 1467, 1463, 1459, 1455,
                1428, 1400, 1374, 1373, 1371, 1369, 1366, 1364, 1358, 1350, 1342, 1338, 1335, 1333, 1329, 1326, 1323,
                1326, 1329, 1328, 1322, 1316, 1303, 1285, 1267, 1274, 1287, 1299, 1285, 1271, 1261, 1261, 1260, 1260,
                1261, 1262, 1259, 1254, 1250, 1246, 1243, 1237, 1222, 1208, 1203, 1210, 1217, 1211, 1199, 1187, 1190,
                1194, 1195, 1190, 1185, 1179, 1171, 1164, 1169, 1179, 1189, 1179, 1169, 1162, 1165, 1167, 1165, 1159,
                1153, 1144, 1135, 1126, 1137, 1149, 1155, 1151, 1147, 1145, 1143, 1142, 1129, 1114, 1101, 1099, 1098,
                1097, 1100, 1102, 1103, 1103, 1102, 1096, 1090, 1085, 1081, 1077, 1073, 1068, 1064, 1062, 1060, 1057,
                1050, 1043, 1038, 1034, 1031, 1027, 1023, 1020, 1020, 1020, 1022, 1026, 1031, 1029, 1026, 1022, 1015,
                1008, 1006, 1009, 1012, 1002, 988, 975, 985, 995, 994, 976, 959, 965, 979, 991, 988, 985, 985, 993,
                1000,
                994, 984, 975, 970, 964, 961, 959, 958, 969, 984, 996, 994, 992, 985, 972, 959, 958, 960, 963, 968,
                974, 973, 966, 960, 959, 958, 957, 957, 957, 953, 948, 942, 942, 941, 945, 957, 969, 962, 949, 941,
                953, 966, 967, 958, 950, 952, 954, 955, 955, 955, 956, 958, 960, 955, 949, 950, 957, 964, 968, 971,
                973, 972, 972, 980, 992, 1003, 1008, 1013, 1025,
                1043, 1060, 1070, 1079, 1079, 1062, 1044, 1043, 1048, 1051, 1045, 1040, 1029, 1014, 1000, 979, 957, 944,
                940, 937, 941, 946, 943, 921, 899, 893, 893, 892, 887, 881, 867, 847, 828, 843, 858, 864, 861, 859, 864,
                870, 867, 850, 833, 821, 811, 804, 806, 807, 806, 803, 800, 796, 791, 797, 808, 816, 805, 795, 792, 795,
                796, 776, 756, 752, 762, 772, 761, 749, 742, 739, 737, 746, 756, 764, 770, 775, 768, 760, 756, 756, 756,
                766, 777, 777, 761, 745, 732, 720, 717, 728, 739, 737, 734, 728, 720, 711, 715, 720, 722, 717, 712, 708,
                703, 702, 705, 708, 708, 708, 708, 708, 708, 697, 686, 679, 679, 679, 686, 694, 693, 685, 677, 675, 673,
                670, 668, 666, 668, 670, 663, 650, 640, 645, 649, 656, 663, 667, 661, 654, 644, 634, 626, 623, 621, 626,
                633, 638, 640, 641, 628, 614, 612, 620, 627, 617, 607, 603, 603, 602, 601, 600, 593, 584, 579, 586, 592,
                588, 583, 577, 570, 563, 558, 553, 556, 565, 572, 572, 571, 565, 558, 548, 535, 522, 525, 529, 531, 528,
                527, 536, 545, 551, 555, 555, 538, 521, 513, 507, 506, 512, 519, 524, 529, 525, 516, 508, 506, 504, 503,
                503, 504, 508, 511, 504, 496, 492, 490, 490, 495, 501, 497, 491, 483, 471, 460, 465, 471, 483, 497, 505,
                500, 496, 493, 490, 484, 476, 468, 463, 458, 456, 454, 456, 460, 465, 470, 474, 477, 480, 481, 478, 475,
                474, 473, 469, 463, 460, 463, 466, 462, 458, 451, 442, 438, 451, 464, 458, 450, 441, 431, 424, 433, 441,
                438, 432, 427, 422, 418, 414, 411, 416, 423, 425, 421, 418, 414, 411, 410, 410, 410, 411, 411, 407, 403,
                410, 418, 418, 413, 409, 410, 411, 417, 423, 419, 409, 400, 393, 386, 397, 409, 411, 406, 400, 389, 379,
                386, 393, 404, 415, 419, 412, 406, 409, 413, 407, 399, 393, 390, 388, 397, 405, 408, 411, 407, 397, 393,
                396, 399, 404, 408, 408, 407, 408, 412, 414, 412, 411, 420, 431, 439, 446, 451, 452, 454, 455, 457, 462,
                468, 472, 475, 484, 510, 535, 524, 513, 530, 556, 578, 593, 609, 628, 648, 663, 677, 703, 734, 765, 795,
                825, 851, 876, 903, 929, 944, 952, 962, 975, 988, 995, 1002, 1012, 1023, 1032, 1040, 1049, 1061, 1076,
                1105, 1135, 1180, 1227, 1277, 1329, 1397, 1486, 1579, 1686, 1792, 1945, 2098, 2272, 2453, 2705, 3022,
                3355, 3728, 4115, 4681, 5248, 5954, 6686, 7483, 8320, 9238, 10279, 11325, 12398, 13470, 14418, 15361,
                16151, 16887, 17341, 17536, 17554, 17175, 16759, 15987, 15215, 14189, 13129, 12024, 10897, 9772, 8650,
                7570, 6611, 5665, 4941, 4216, 3781, 3396, 3105, 2864, 2654, 2481, 2326, 2224, 2123, 2064, 2004, 1996,
                1996, 1985, 1968, 1965, 1980, 1995, 2011, 2028, 2051, 2075, 2091, 2105, 2079, 2037, 2004, 1980, 1934
            };

            // Each list in recs is indexed in step with isrm, so it must be at least 1901 elements
            // long. A zero element gives infinity under float division.
            foreach (var ssrm in recs)
            {

                // Divide each component by the ssrm value -- element wise
                List<float> ssrmSortSpectrum = isrm.Select((t, i) => t/ssrm[i]).ToList();
                var lastResult = new List<float>();
                for (var i = 0; i < ssrmSortSpectrum.Count; i++)
                {
                    // Scales each quotient by the fixed value at the same position.
                    lastResult.Add(comp[i]*ssrmSortSpectrum[i]);
                }
                List<float> resultFloats;
                Convert(lastResult, out resultFloats);
            }
        }

        /// <summary>
        /// Returns the last location strictly within regionWidth / 2 of the target, or 0 if none
        /// matches. With width 10 and target 500, 495 and 505 are excluded while 495.5 is accepted.
        /// </summary>
        public static void RegionalPeakFind(double peakToFind, List<double> peakLocations, out double peakFound, double regionWidth = 10.0)
        {
            peakFound = 0;
            foreach (var peak in peakLocations)
            {
                if (peak < (peakToFind + regionWidth / 2) && peak > (peakToFind - regionWidth / 2))
                {
                    peakFound = peak;
                }
            }
        }


        /// <summary>
        /// Point version: the last point whose X falls strictly inside the window wins, and no
        /// match gives a default Point at (0, 0).
        /// </summary>
        public static void RegionalPeakFind(double peakToFind, List<Point> peakLocations, out Point peakFound, double regionWidth = 10.0)
        {
            peakFound = new Point();
            foreach (var point in peakLocations)
            {
                if (point.X < (peakToFind + regionWidth / 2) && point.X > (peakToFind - regionWidth / 2))
                {
                    peakFound = point;
                }
            }
        }
        /// <summary>
        /// Builds the baseline curve. Positions flagged 1 in mapArray keep their own intensity, and
        /// each gap is filled by a straight line from the previous anchor's value to the next
        /// anchor's value. Anchors with values 200 at index 10 and 300 at index 20 put index 15 at
        /// 250. mapArray must contain a 1 at the last index so the scan for the next anchor stops.
        /// </summary>
        private static List<int> GenerateTbb(List<int> intensities, List<int> mapArray, int firstMinValue, int lastMinValue)
        {
            var component = 0;
            var previousBlankSpotIndex = 0; //0 index base
            float startMinValue = 0;
            var nextBlankSpotIndex = 0;
            float endMinValue = 0;

            var nSize = intensities.Count;
            var tbb = new List<int>(nSize);

            while (component < nSize)
            {
                // Advances to the next anchor, meaning the next position flagged 1.
                while (mapArray[nextBlankSpotIndex] == 0)
                {
                    nextBlankSpotIndex++;
                }

                int prevBlankSpotIndex = previousBlankSpotIndex;
                // The first run starts from firstMinValue; every later run starts from the
                // previous anchor's intensity.
                startMinValue = (component == 0) ? firstMinValue : endMinValue;

                previousBlankSpotIndex = nextBlankSpotIndex;
                // lastMinValue replaces the end value only when a run begins at the final index.
                endMinValue = (component == nSize - 1) ? lastMinValue : intensities[nextBlankSpotIndex];

                // Rise per position between the two anchors.
                float slope = (endMinValue - startMinValue) / (previousBlankSpotIndex- prevBlankSpotIndex);
                // For the first run the slope is forced to 1, so gap points before the first
                // anchor become firstMinValue plus their index.
                if (component == 0) slope = 1.0f;

                // Backtrack to the previous blank spot after while loop above; this is the starting point.
                while (component <= nextBlankSpotIndex)
                {
                    // Anchors copy their intensity, and other points take the interpolated line
                    // value truncated to int.
                    if (mapArray[component] == 1)
                        tbb.Add(intensities[component]);
                    else
                        tbb.Add((int)(startMinValue + slope * (component - prevBlankSpotIndex)));

                    component++;
                }

                // Moves the search past the anchor just reached so the next loop finds the
                // following one.
                nextBlankSpotIndex++; // Advance to the next blank spot on top of the current one
            }

            return tbb;
        }

        /// <summary>
        /// Marks baseline anchors by sliding a window of maskWidth points and flagging each
        /// window's minimum. It moves deltaX positions at a time while minima change by at most
        /// slopeThreshold per step, and falls back to single steps after a jump. The anchors feed
        /// GenerateTbb. The resulting baseline is subtracted from the passed list in place, and the
        /// list is then shifted up by the magnitude of its lowest value. The same list instance is
        /// returned.
        /// </summary>
        public static List<int> Baseline(List<int> intensities, int maskWidth = 115, int deltaX = 5, int slopeThreshold = 26)
        {
            var i = 0;
            var inc = 1;
            int indexFound = 0;
            var valueFound = 0;
            float slope = 0;
            int min1 = 0;
            var min2 = 0;
            var nSize = intensities.Count;

            var mapArray = new List<int>(nSize);

            // Initialize all to 0s
            for (i = 0; i < nSize; i++)
                mapArray.Add(0);

            //Generate baseline intensities map array
            i = 0;
            // Window starts stop before nSize - maskWidth, so the input must be longer than
            // maskWidth for any anchor to be marked.
            while (i < nSize - maskWidth)
            {
                valueFound = 1000000;

                // The first minimum in the window wins ties.
                for (var j = 0; j < maskWidth; j++)
                {
                    if (intensities[i + j] < valueFound)
                    {
                        valueFound = intensities[i + j];
                        indexFound = i + j;
                    }
                }

                // slope holds the intensity of the last marked anchor, so change is the jump in
                // window minimum divided by the current stride. With stride 5, a jump from 300 to
                // 400 gives 20, below the default threshold of 26.
                var change = (i != 1) ? Math.Abs(slope - intensities[indexFound]) / inc : 0; // Don't calculate change for the very first time

                if (change > slopeThreshold)
                {
                    // After a fast stride overshoots a jump, step back one stride, at least to
                    // position 1, and resume single steps.
                    if (inc > 1)
                    {
                        i -= inc; // Back off the left side to the last blank spot
                        if (i < 1) i = 1;
                        inc = 1; // Change back to step by 1.
                    }
                    else
                    {
                        // At single-step pace a jump still marks the minimum as an anchor and
                        // resets the reference level.
                        mapArray[indexFound] = 1;
                        slope = intensities[indexFound];
                    }
                }
                else
                {
                    // Blank spot for calculation
                    if (mapArray[indexFound] != 1)
                    {
                        mapArray[indexFound] = 1;
                        slope = intensities[indexFound];
                    }
                    inc = deltaX; // Advance at a faster rate if previous step yielded a blank spot (#case baseline has some slope)
                }
                // min1 is the first window's minimum and becomes GenerateTbb's starting level.
                if (i == 0) min1 = valueFound;

                i += inc;
            }
            // min2 is the last window minimum found.
            min2 = valueFound;
            // GenerateTbb's scan for the next anchor relies on this final 1 to stop at the end of
            // the data.
            mapArray[nSize - 1] = 1;//Last point to be default improve

            // Baseline correct
            var tbb = GenerateTbb(intensities, mapArray, min1, min2);

            valueFound = 1000000;
            // reduce all the intensity by baseline Correction arrary
            for (i = 0; i < nSize; i++)
            {
                // Subtracts the baseline and tracks the lowest corrected value.
                intensities[i] -= tbb[i];
                if (intensities[i] < valueFound) valueFound = intensities[i];
            }

            // To avoid the negative values in intensity
            valueFound = Math.Abs(valueFound);
            // Adds the magnitude of the lowest value, so a minimum of -40 becomes 0 and every
            // point rises by 40.
            for (i = 0; i < nSize; i++)
            {
                intensities[i] += valueFound;
            }

            return intensities;

        }


        /// <summary>
        /// Widens float intensities to double and delegates; unlike the double overload, all three
        /// thresholds must be passed.
        /// </summary>
        public static List<Point> PeakFind(List<float> intensities, out List<double> peakCentersList, int firstXComponent, int intensityThreshold, int apexThreshold)
        {
            return PeakFind(intensities.Select(intensity => (double)intensity).ToList(), out peakCentersList, firstXComponent, intensityThreshold, apexThreshold);
        }

        /// <summary>
        /// For each target location in order, appends every centre strictly within regionWidth / 2.
        /// A centre near two targets is added twice, and a target with no match adds nothing, so
        /// output positions need not line up with the targets.
        /// </summary>
        public static void RegionalPeakFind(List<double> peakLocations, List<double> peakCentersList, out List<double> peaksFound, int regionWidth = 10)
        {
            peaksFound = new List<double>(peakLocations.Count);
            foreach (var peakLocation in peakLocations)
            {
                foreach (var peakCenter in peakCentersList)
                {
                    if (peakCenter < (peakLocation + regionWidth / 2.0) && peakCenter > (peakLocation - regionWidth / 2.0))
                    {
                        peaksFound.Add(peakCenter);
                    }
                }
            }
        }

        /// <summary>
        /// Same window test on points, appending copies in target order; the acetonitrile and
        /// toluene checks count the results to confirm one match per window.
        /// </summary>
        public static void RegionalPeakFind(List<double> peakLocations, List<Point> peakPointsInput, out List<Point> peakPointsFound, int regionWidth = 10)
        {
            peakPointsFound = new List<Point>(peakLocations.Count);
            foreach (var peakLocation in peakLocations)
            {
                foreach (var peakPoint in peakPointsInput)
                {
                    if (peakPoint.X < (peakLocation + regionWidth / 2.0) && peakPoint.X > (peakLocation - regionWidth / 2.0))
                    {
                        var point = new Point { Y = peakPoint.Y, X = peakPoint.X };
                        peakPointsFound.Add(point);
                    }
                }
            }
        }

        /// <summary>
        /// For each spectrum, runs PeakFind with X starting at the item's FirstWavenumber,
        /// threshold 1000 and apexThreshold 15. It takes the last peak within 7.5 of
        /// peakWavenumber, and a spectrum without one contributes (0, 0). The spreads it reports
        /// are mean absolute deviations: sum of |v - mean| divided by the count. Intensities of 90
        /// and 110 give a mean of 100 and a spread of 10. An empty group makes Average throw.
        /// </summary>
        public static void PeakAvgAndStdOfSpectrumGroup(SpectrumGroup spectrumGroup, double peakWavenumber, out double avgWavenumber, out double stdWavenumber, out double avgIntinsity, out double stdIntensity)
        {
            var peakIntensities = new List<double>();
            var wavenumberPixels = new List<double>();
            foreach (var item in spectrumGroup.Spectra)
            {
                List<double> centers;
                var foundPeaks = PeakFind(item.Intensities.Select(intensity => (double)intensity).ToList(), out centers, item.FirstWavenumber, 1000, 15);
                Point foundPoint;
                // A width of 15 accepts peaks strictly within 7.5 positions of the reference.
                RegionalPeakFind(peakWavenumber, foundPeaks, out foundPoint, 15);
                peakIntensities.Add(foundPoint.Y);
                wavenumberPixels.Add(foundPoint.X);
            }

            avgIntinsity = peakIntensities.Average();
            var averageIntensity = avgIntinsity;
            // Mean absolute deviation of the matched intensities.
            stdIntensity = peakIntensities.Sum(i => Math.Abs(i - averageIntensity) / peakIntensities.Count);

            avgWavenumber = wavenumberPixels.Average();
            var averageWavenumber = avgWavenumber;
            stdWavenumber = wavenumberPixels.Sum(i => Math.Abs(i - averageWavenumber) / peakIntensities.Count);
        }

        /// <summary>
        /// Writes a text report for a group of spectra. For each reference position it records the
        /// average and spread of the matched peak position and intensity. It then adds the average,
        /// minimum and maximum of ITemp and LdTemp, and saves the text to
        /// RecordHandler.LastSaveFilePath. It returns without output when either list is empty, the
        /// group is empty, or the two lists differ in length.
        /// </summary>
        public static void DeviceQc(SpectrumGroup spectrumGroup, List<double> peakWavenumbers, List<double> peaks)
        {
            if (peakWavenumbers.Count < 1 || spectrumGroup.Count < 1)
                return;
            if (peakWavenumbers.Count != peaks.Count)
                return;
            var avgWavenumbers = new List<double>();
            var stdWavenumbers = new List<double>();
            var avgPeaks = new List<double>();
            var stdPeaks = new List<double>();
            // Each reference position is matched across the whole group independently.
            foreach (var peakWavenumber in peakWavenumbers)
            {
                double avgWavenumber, stdWavenumber, avgItensity, stdIntensity;
                PeakAvgAndStdOfSpectrumGroup(spectrumGroup, peakWavenumber, out avgWavenumber, out stdWavenumber, out avgItensity, out stdIntensity);
                avgWavenumbers.Add(avgWavenumber);
                stdWavenumbers.Add(stdWavenumber);
                avgPeaks.Add(avgItensity);
                stdPeaks.Add(stdIntensity);
            }

            var imagerTemp = new List<float>();
            var laserTemp = new List<float>();
            foreach (var spectrumItem in spectrumGroup.Spectra)
            {
                // Collects each spectrum's ITemp and LdTemp for the summary statistics.
                imagerTemp.Add(spectrumItem.ITemp);
                laserTemp.Add(spectrumItem.LdTemp);
            }

            var imagerAvg = imagerTemp.Average();
            var imagerMin = imagerTemp.Min();
            var imagerMax = imagerTemp.Max();

            var laserAvg = laserTemp.Average();
            var laserMin = laserTemp.Min();
            var laserMax = laserTemp.Max();

            var recordHandler = new RecordHandler();
            // Shows the text-file dialog with the first spectrum's SerialNum before the report is
            // built.
            recordHandler.TextFileDialog(new ERR(false), spectrumGroup.Spectra[0].SerialNum);

            var sb = new StringBuilder();

            // Start and end are the earlier and later of the first and last spectra's times, so
            // reversed ordering still gives start before end. Both are converted to UTC before
            // formatting.
            var firstDateTime = spectrumGroup.Spectra[0].AcquireDateTime;
            var lastDateTime = spectrumGroup.Spectra[spectrumGroup.Count - 1].AcquireDateTime;
            sb.Append("\r\nSerial#: " + spectrumGroup.Spectra[0].SerialNum);
            var globalTimeStart = new GlobalDateTime((firstDateTime > lastDateTime ? lastDateTime : firstDateTime)
                .ToUniversalTime());
            sb.Append($"\r\nStart DateTime: {globalTimeStart}");
            var globalEndTime = new GlobalDateTime((lastDateTime > firstDateTime ? lastDateTime : firstDateTime)
                .ToUniversalTime());
            sb.Append($"\r\nEnd DateTime: {globalEndTime}");
            sb.Append("\r\nSample Count: " + spectrumGroup.Count);
            sb.Append("\r\n--------------------------------");
            for (var i = 0; i < peakWavenumbers.Count; i++)
            {
                // Each block pairs the caller's peak label with its reference position, followed
                // by that position's average and spread of position and intensity.
                sb.Append($"\r\nPeak: {peaks[i]} ReferencePixel: {peakWavenumbers[i]}");
                sb.Append("\r\n\tAverage Pixel: " + avgWavenumbers[i]);
                sb.Append("\r\n\tStandard Deviation of Pixels: " + stdWavenumbers[i]);
                sb.Append("\r\n\tAverage Peak Intensity: " + avgPeaks[i]);
                sb.Append("\r\n\tStandard Deviation of Peak Intensity: " + stdPeaks[i]);
            }
            sb.Append("\r\n--------------------------------");
            sb.Append("\r\nImagerTemp");
            sb.Append($"\r\n\tAverage: {imagerAvg}");
            sb.Append($"\r\n\tMinimum: {imagerMin}");
            sb.Append($"\r\n\tMaximum: {imagerMax}");
            sb.Append("\r\nLaserTemp");
            sb.Append($"\r\n\tAverage: {laserAvg}");
            sb.Append($"\r\n\tMinimum: {laserMin}");
            sb.Append($"\r\n\tMaximum: {laserMax}");
            // Saves the assembled report to the path stored in RecordHandler.LastSaveFilePath.
            recordHandler.TextFileSave(RecordHandler.LastSaveFilePath, sb.ToString());
        }
         
        }
    }

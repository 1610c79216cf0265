/*
 * Classifies an integer code point by testing it against fixed numeric ranges or lists of exact
 * values, and returns 1 on a match and 0 otherwise. Each method is static, reads only its argument
 * and touches no shared state, so the methods can be called in any order and combined freely. Most
 * tests check a single range inclusive at both ends; a few join several ranges, and the
 * category-style tests near the end use switch statements over exact values. Every method returns
 * 0 for negative input, because no range or case starts below zero.
 */
#pragma warning disable CS0436 // Type conflicts with imported type
using System;

internal partial class Module1
{
    /// <summary>
    /// Both bounds count as a match, so 11904 and 12031 return 1 while 11903 and 12032 return 0.
    /// The result is an int flag rather than a bool, so callers must compare it with 0 or 1 because
    /// C# won't accept an int as a condition. Every method below follows this pattern.
    /// </summary>
    internal static int IsCjkRadicalsSupplement(int code)
    {
        int num = (code >= 11904 && code <= 12031) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsCjkSymbolsAndPunctuation(int code)
    {
        int num = (code >= 12288 && code <= 12351) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// This range, 19968–40959, ends one below the 40960 where IsYiSyllables starts.
    /// IsYijingHexagramSymbols covers 19904–19967, which fills the gap between Extension A
    /// (13312–19903) and this test. So from 13312 to 42127 each value matches exactly one of these
    /// four tests.
    /// </summary>
    internal static int IsCjkUnifiedIdeographs(int code)
    {
        int num = (code >= 19968 && code <= 40959) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsCjkUnifiedIdeographsExtensionA(int code)
    {
        int num = (code >= 13312 && code <= 19903) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// The lower bound 131072 is above 65535, the largest value a single C# char can hold. A lone
    /// UTF-16 unit passed as code can never match here; only a full code point built from a
    /// surrogate pair can. The same holds for every test with bounds above 65535, such as
    /// IsDeseret, IsGothic, IsMusicalSymbols and IsTags.
    /// </summary>
    internal static int IsCjkUnifiedIdeographsExtensionB(int code)
    {
        int num = (code >= 131072 && code <= 173791) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsCherokee(int code)
    {
        int num = (code >= 5024 && code <= 5119) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsCombiningDiacriticalMarks(int code)
    {
        int num = (code >= 768 && code <= 879) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// Tests the same inclusive bounds, 8400–8447, as IsCombiningMarksForSymbols. For any input the
    /// two methods return the same value.
    /// </summary>
    internal static int IsCombiningDiacriticalMarksForSymbols(int code)
    {
        int num = (code >= 8400 && code <= 8447) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsCombiningHalfMarks(int code)
    {
        int num = (code >= 65056 && code <= 65071) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsCombiningMarksForSymbols(int code)
    {
        int num = (code >= 8400 && code <= 8447) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsControlPictures(int code)
    {
        int num = (code >= 9216 && code <= 9279) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// 8352–8399 starts right after IsSuperscriptsAndSubscripts ends at 8351 and ends right before
    /// the 8400 that begins the combining-marks-for-symbols range. So 8351, 8352 and 8400 each fall
    /// in a different test.
    /// </summary>
    internal static int IsCurrencySymbols(int code)
    {
        int num = (code >= 8352 && code <= 8399) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsCypriotSyllabary(int code)
    {
        int num = (code >= 67584 && code <= 67647) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// Cyrillic (1024–1279) and IsCyrillicSupplement (1280–1327) are adjacent. A caller checking
    /// both covers 1024–1327 with no gap; 1279 matches only here and 1280 matches only the
    /// supplement.
    /// </summary>
    internal static int IsCyrillic(int code)
    {
        int num = (code >= 1024 && code <= 1279) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsCyrillicSupplement(int code)
    {
        int num = (code >= 1280 && code <= 1327) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsDeseret(int code)
    {
        int num = (code >= 66560 && code <= 66639) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsDevanagari(int code)
    {
        int num = (code >= 2304 && code <= 2431) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsDingbats(int code)
    {
        int num = (code >= 9984 && code <= 10175) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsEnclosedAlphanumerics(int code)
    {
        int num = (code >= 9312 && code <= 9471) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsEnclosedCjkLettersAndMonths(int code)
    {
        int num = (code >= 12800 && code <= 13055) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsEthiopic(int code)
    {
        int num = (code >= 4608 && code <= 4991) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// 8192–8303 contains 8192–8202, 8232, 8233, 8239 and 8287, which the separator tests below
    /// list one by one. It also contains the quote values 8216–8223, 8249 and 8250. So 8194, for
    /// example, returns 1 both here and from IsSpaceSeparator, and range tests don't exclude
    /// category tests.
    /// </summary>
    internal static int IsGeneralPunctuation(int code)
    {
        int num = (code >= 8192 && code <= 8303) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsGeometricShapes(int code)
    {
        int num = (code >= 9632 && code <= 9727) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsGeorgian(int code)
    {
        int num = (code >= 4256 && code <= 4351) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsGothic(int code)
    {
        int num = (code >= 66352 && code <= 66383) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsGreek(int code)
    {
        int num = (code >= 880 && code <= 1023) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsGreekExtended(int code)
    {
        int num = (code >= 7936 && code <= 8191) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// Same inclusive bounds, 880–1023, as IsGreek, so the two always agree.
    /// </summary>
    internal static int IsGreekAndCoptic(int code)
    {
        int num = (code >= 880 && code <= 1023) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsGujarati(int code)
    {
        int num = (code >= 2688 && code <= 2815) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsGurmukhi(int code)
    {
        int num = (code >= 2560 && code <= 2687) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsHalfwidthAndFullwidthForms(int code)
    {
        int num = (code >= 65280 && code <= 65519) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsHangulCompatibilityJamo(int code)
    {
        int num = (code >= 12592 && code <= 12687) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsHangulJamo(int code)
    {
        int num = (code >= 4352 && code <= 4607) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// The upper bound 55215 stays below 55296, where IsHighSurrogates starts. No syllable value is
    /// ever also reported as a surrogate.
    /// </summary>
    internal static int IsHangulSyllables(int code)
    {
        int num = (code >= 44032 && code <= 55215) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsHanunoo(int code)
    {
        int num = (code >= 5920 && code <= 5951) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsHebrew(int code)
    {
        int num = (code >= 1424 && code <= 1535) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// Together with IsHighSurrogates (55296–56191) and IsLowSurrogates (56320–57343), this range
    /// (56192–56319) tiles 55296–57343 without overlap. Any value in that span returns 1 from
    /// exactly one of the three. IsSurrogateRangeBoundary matches the six edge values of this
    /// tiling.
    /// </summary>
    internal static int IsHighPrivateUseSurrogates(int code)
    {
        int num = (code >= 56192 && code <= 56319) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsHighSurrogates(int code)
    {
        int num = (code >= 55296 && code <= 56191) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsHiragana(int code)
    {
        int num = (code >= 12352 && code <= 12447) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsIpaExtensions(int code)
    {
        int num = (code >= 592 && code <= 687) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// Ends at 12287, one below the 12288 where IsCjkSymbolsAndPunctuation starts. IsKangxiRadicals
    /// ends at 12255, so 12256–12271 returns 0 from every test in this class.
    /// </summary>
    internal static int IsIdeographicDescriptionCharacters(int code)
    {
        int num = (code >= 12272 && code <= 12287) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsKanbun(int code)
    {
        int num = (code >= 12688 && code <= 12703) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsKangxiRadicals(int code)
    {
        int num = (code >= 12032 && code <= 12255) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsKannada(int code)
    {
        int num = (code >= 3200 && code <= 3327) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsKatakana(int code)
    {
        int num = (code >= 12448 && code <= 12543) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsKatakanaPhoneticExtensions(int code)
    {
        int num = (code >= 12784 && code <= 12799) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsKhmer(int code)
    {
        int num = (code >= 6016 && code <= 6143) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsKhmerSymbols(int code)
    {
        int num = (code >= 6624 && code <= 6655) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsLao(int code)
    {
        int num = (code >= 3712 && code <= 3839) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// Starts at 128, so 0–127 returns 0 here. Values 128–159 also return 1 from IsControl, so one
    /// code can satisfy both kinds of test.
    /// </summary>
    internal static int IsLatin1Supplement(int code)
    {
        int num = (code >= 128 && code <= 255) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsLatinExtendedA(int code)
    {
        int num = (code >= 256 && code <= 383) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsLatinExtendedB(int code)
    {
        int num = (code >= 384 && code <= 591) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsLatinExtendedAdditional(int code)
    {
        int num = (code >= 7680 && code <= 7935) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsLetterlikeSymbols(int code)
    {
        int num = (code >= 8448 && code <= 8527) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsLimbu(int code)
    {
        int num = (code >= 6400 && code <= 6479) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsLinearBIdeograms(int code)
    {
        int num = (code >= 65664 && code <= 65791) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// 65536 is the first value above the single-char range. This test ends at 65663, and
    /// IsLinearBIdeograms continues directly from 65664 to 65791.
    /// </summary>
    internal static int IsLinearBSyllabary(int code)
    {
        int num = (code >= 65536 && code <= 65663) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsLowSurrogates(int code)
    {
        int num = (code >= 56320 && code <= 57343) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsMalayalam(int code)
    {
        int num = (code >= 3328 && code <= 3455) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsMathematicalAlphanumericSymbols(int code)
    {
        int num = (code >= 119808 && code <= 120831) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsMathematicalOperators(int code)
    {
        int num = (code >= 8704 && code <= 8959) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsMiscellaneousMathematicalSymbolsA(int code)
    {
        int num = (code >= 10176 && code <= 10223) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsMiscellaneousMathematicalSymbolsB(int code)
    {
        int num = (code >= 10624 && code <= 10751) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsMiscellaneousSymbols(int code)
    {
        int num = (code >= 9728 && code <= 9983) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsMiscellaneousSymbolsAndArrows(int code)
    {
        int num = (code >= 11008 && code <= 11263) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsMiscellaneousTechnical(int code)
    {
        int num = (code >= 8960 && code <= 9215) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsMongolian(int code)
    {
        int num = (code >= 6144 && code <= 6319) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsMusicalSymbols(int code)
    {
        int num = (code >= 119040 && code <= 119295) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsMyanmar(int code)
    {
        int num = (code >= 4096 && code <= 4255) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsNumberForms(int code)
    {
        int num = (code >= 8528 && code <= 8591) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsOgham(int code)
    {
        int num = (code >= 5760 && code <= 5791) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsOldItalic(int code)
    {
        int num = (code >= 66304 && code <= 66351) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsOpticalCharacterRecognition(int code)
    {
        int num = (code >= 9280 && code <= 9311) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsOriya(int code)
    {
        int num = (code >= 2816 && code <= 2943) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsOsmanya(int code)
    {
        int num = (code >= 66688 && code <= 66735) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsPhoneticExtensions(int code)
    {
        int num = (code >= 7424 && code <= 7551) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// Returns 1 if any one of three ranges matches, so the result equals ORing IsPrivateUseArea,
    /// IsSupplementaryPrivateUseAreaA and IsSupplementaryPrivateUseAreaB. For example, 983040
    /// returns 1 here and from A, while 63744 returns 0 from all four.
    /// </summary>
    internal static int IsPrivateUse(int code)
    {
        int num = (((code >= 57344 && code <= 63743) || (code >= 983040 && code <= 1048575) || (code >= 1048576 && code <= 1114111)) ? 1 : 0);
        int num2 = num;
        return num2;
    }

    internal static int IsPrivateUseArea(int code)
    {
        int num = (code >= 57344 && code <= 63743) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsRunic(int code)
    {
        int num = (code >= 5792 && code <= 5887) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsShavian(int code)
    {
        int num = (code >= 66640 && code <= 66687) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsSinhala(int code)
    {
        int num = (code >= 3456 && code <= 3583) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsSmallFormVariants(int code)
    {
        int num = (code >= 65104 && code <= 65135) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsSpacingModifierLetters(int code)
    {
        int num = (code >= 688 && code <= 767) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// Ends at 65535, the top of the single-char range. IsHalfwidthAndFullwidthForms stops at
    /// 65519, so the two are adjacent.
    /// </summary>
    internal static int IsSpecials(int code)
    {
        int num = (code >= 65520 && code <= 65535) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsSuperscriptsAndSubscripts(int code)
    {
        int num = (code >= 8304 && code <= 8351) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsSupplementalArrowsA(int code)
    {
        int num = (code >= 10224 && code <= 10239) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsSupplementalArrowsB(int code)
    {
        int num = (code >= 10496 && code <= 10623) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsSupplementalMathematicalOperators(int code)
    {
        int num = (code >= 10752 && code <= 11007) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsSupplementaryPrivateUseAreaA(int code)
    {
        int num = (code >= 983040 && code <= 1048575) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// Starts at 1048576, one above the 1048575 that ends IsSupplementaryPrivateUseAreaA. The two
    /// supplementary tests therefore cover 983040–1114111 without a gap.
    /// </summary>
    internal static int IsSupplementaryPrivateUseAreaB(int code)
    {
        int num = (code >= 1048576 && code <= 1114111) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsSyriac(int code)
    {
        int num = (code >= 1792 && code <= 1871) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsTagalog(int code)
    {
        int num = (code >= 5888 && code <= 5919) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsTagbanwa(int code)
    {
        int num = (code >= 5984 && code <= 6015) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// 917504–917631 and IsVariationSelectorsSupplement (917760–917999) are separate. Values from
    /// 917632 to 917759 return 0 from both.
    /// </summary>
    internal static int IsTags(int code)
    {
        int num = (code >= 917504 && code <= 917631) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsTaiLe(int code)
    {
        int num = (code >= 6480 && code <= 6527) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsTaiXuanJingSymbols(int code)
    {
        int num = (code >= 119552 && code <= 119647) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsTamil(int code)
    {
        int num = (code >= 2944 && code <= 3071) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsTelugu(int code)
    {
        int num = (code >= 3072 && code <= 3199) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsThaana(int code)
    {
        int num = (code >= 1920 && code <= 1983) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsThai(int code)
    {
        int num = (code >= 3584 && code <= 3711) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsTibetan(int code)
    {
        int num = (code >= 3840 && code <= 4095) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsUgaritic(int code)
    {
        int num = (code >= 66432 && code <= 66463) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsUnifiedCanadianAboriginalSyllabics(int code)
    {
        int num = (code >= 5120 && code <= 5759) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsVariationSelectors(int code)
    {
        int num = (code >= 65024 && code <= 65039) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsVariationSelectorsSupplement(int code)
    {
        int num = (code >= 917760 && code <= 917999) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsYiRadicals(int code)
    {
        int num = (code >= 42128 && code <= 42191) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsYiSyllables(int code)
    {
        int num = (code >= 40960 && code <= 42127) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    internal static int IsYijingHexagramSymbols(int code)
    {
        int num = (code >= 19904 && code <= 19967) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// Joins two inclusive ranges, 0–31 and 127–159. For example, 31 and 127 return 1, while 32,
    /// 126 and 160 return 0; 32 and 160 appear instead in IsSpaceSeparator.
    /// </summary>
    internal static int IsControl(int code)
    {
        int num = (((code >= 0 && code <= 31) || (code >= 127 && code <= 159)) ? 1 : 0);
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// Only exact equality counts, so 57345 returns 0 here even though IsPrivateUseArea accepts it.
    /// 57344 and 63743 equal the bounds IsPrivateUseArea tests, and 983040 and 1048576 equal the
    /// lower bounds of the two supplementary tests. Any value not listed falls to default and gives
    /// 0.
    /// </summary>
    internal static int IsPrivateUseRangeBoundary(int code)
    {
        int num;
        switch (code)
        {
            case 57344:
            case 63743:
            case 983040:
            case 1048573:
            case 1048576:
            case 1114109:
                num = 1;
                break;
            default:
                num = 0;
                break;
        }

        int num2 = num;
        return num2;
    }

    /// <summary>
    /// The two short ranges each match exactly two values. 56191..56192 is the edge between
    /// IsHighSurrogates and IsHighPrivateUseSurrogates, and 56319..56320 is the edge before
    /// IsLowSurrogates. With 55296 and 57343 as the outer ends, six values match in all; 55297, for
    /// example, returns 0.
    /// </summary>
    internal static int IsSurrogateRangeBoundary(int code)
    {
        int num = (((code == 55296 || (code >= 56191 && code <= 56192) || (code >= 56319 && code <= 56320) || code == 57343) ? 1 : 0));
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// Matches 1160–1161, 1758, 8413–8416 and 8418–8420. 8417 falls in the gap and returns 0 here,
    /// yet it returns 1 from IsCombiningMarksForSymbols.
    /// </summary>
    internal static int IsEnclosingMark(int code)
    {
        int num = ((code >= 1160 && code <= 1161) || code == 1758 || (code >= 8413 && code <= 8416) || (code >= 8418 && code <= 8420)) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// Mixes ranges with the single values 12295 and 66378. 66378 lies inside IsGothic's
    /// 66352–66383, and 8544–8579 lies inside IsNumberForms' 8528–8591, so matches here often also
    /// match a range test.
    /// </summary>
    internal static int IsLetterNumber(int code)
    {
        int num = ((code >= 5870 && code <= 5872) || (code >= 8544 && code <= 8579) || code == 12295 || (code >= 12321 && code <= 12329) || (code >= 12344 && code <= 12346) || code == 66378) ? 1 : 0;
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// The switch handles five exact values, and default still tests two short ranges and two more
    /// singles before giving 0. For example, 95 returns 1 from a case label, 65102 from the default
    /// expression (65101–65103), and 65077 from neither.
    /// </summary>
    internal static int IsConnectorPunctuation(int code)
    {
        int num;
        switch (code)
        {
            case 95:
            case 8255:
            case 8256:
            case 8276:
            case 12539:
                num = 1;
                break;
            default:
                num = ((code >= 65075 && code <= 65076) || (code >= 65101 && code <= 65103) || code == 65343 || code == 65381) ? 1 : 0;
                break;
        }

        int num2 = num;
        return num2;
    }

    /// <summary>
    /// Pairs with IsInitialQuotePunctuation: 187 is final while 171 is initial, 8217 and 8221 are
    /// final while 8216, 8219, 8220 and 8223 are initial, and 8250 is final while 8249 is initial.
    /// The lists share no value, so at most one of the two returns 1.
    /// </summary>
    internal static int IsFinalQuotePunctuation(int code)
    {
        int num;
        switch (code)
        {
            case 187:
            case 8217:
            case 8221:
            case 8250:
                num = 1;
                break;
            default:
                num = 0;
                break;
        }

        int num2 = num;
        return num2;
    }

    internal static int IsInitialQuotePunctuation(int code)
    {
        int num;
        switch (code)
        {
            case 171:
            case 8216:
            case 8219:
            case 8220:
            case 8223:
            case 8249:
                num = 1;
                break;
            default:
                num = 0;
                break;
        }

        int num2 = num;
        return num2;
    }

    /// <summary>
    /// Matches 8232 only, and IsParagraphSeparator matches only the next value, 8233. Neither value
    /// appears in IsSpaceSeparator or IsControl.
    /// </summary>
    internal static int IsLineSeparator(int code)
    {
        int num = ((code == 8232) ? 1 : 0);
        int num2 = num;
        return num2;
    }

    internal static int IsParagraphSeparator(int code)
    {
        int num = ((code == 8233) ? 1 : 0);
        int num2 = num;
        return num2;
    }

    /// <summary>
    /// Lists 18 exact values, including each of 8192–8202 written out, so that whole run matches
    /// but 8203 returns 0. 160 is the first value above IsControl's upper range, 5760 is the first
    /// value of IsOgham, and 12288 is the first value of IsCjkSymbolsAndPunctuation.
    /// </summary>
    internal static int IsSpaceSeparator(int code)
    {
        int num;
        switch (code)
        {
            case 32:
            case 160:
            case 5760:
            case 6158:
            case 8192:
            case 8193:
            case 8194:
            case 8195:
            case 8196:
            case 8197:
            case 8198:
            case 8199:
            case 8200:
            case 8201:
            case 8202:
            case 8239:
            case 8287:
            case 12288:
                num = 1;
                break;
            default:
                num = 0;
                break;
        }

        int num2 = num;
        return num2;
    }
}
#pragma warning restore CS0436 // Type conflicts with imported type

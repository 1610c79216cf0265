/*
 * Converts attachment tip types to display strings and integer codes to tip types, and maps
 * spectrometer model names to SpectrometerType values. Each conversion is a fixed switch. Input
 * that is not listed falls back to an undefined or unknown value instead of throwing.
 */
namespace Torratra.DataTypes
{
    public static class AttachmentTipTypesHelper
    {
        /// <summary>
        /// Extension method. Each listed tip type gets its DataTypesStrings constant. Undefined, or
        /// any unlisted value such as an integer cast to the enum, yields
        /// DataTypesStrings.UNDEFINED.
        /// </summary>
        public static string AsString(this AttachmentTipTypes tipType)
        {
            string tipName = DataTypesStrings.UNDEFINED;

            switch (tipType)
            {
                case AttachmentTipTypes.TACalibrationSample:
                    tipName = DataTypesStrings.CAL_STANDARD;
                    break;
                case AttachmentTipTypes.NistYStandard:
                    tipName = DataTypesStrings.NIST_Y_STANDARD;
                    break;
                case AttachmentTipTypes.VialHolder:
                    tipName = DataTypesStrings.VIAL_HOLDER;
                    break;
                case AttachmentTipTypes.TabletHolder:
                    tipName = DataTypesStrings.TABLET_HOLDER;
                    break;
                case AttachmentTipTypes.PointShootShort_SWD:
                    tipName = DataTypesStrings.POINT_SHOOT_SHORT;
                    break;
                case AttachmentTipTypes.PointShootLong_LWD:
                    tipName = DataTypesStrings.POINT_SHOOT_LONG;
                    break;
                case AttachmentTipTypes.PointShootExtraLong_XLWD:
                    tipName = DataTypesStrings.POINT_SHOOT_EXTRA_LONG;
                    break;
                default:
                    tipName = DataTypesStrings.UNDEFINED;
                    break;
            }

            return tipName;
        }

        /// <summary>
        /// The result depends only on typeCode, and the value it is called on is never read. Codes
        /// come in the groups 1–2, 100–101 and 1001–1003, so for example 102 or 0 returns
        /// Undefined.
        /// </summary>
        public static AttachmentTipTypes AsType(this AttachmentTipTypes tipType, int typeCode)
        {
            AttachmentTipTypes tipName = AttachmentTipTypes.Undefined;
            switch (typeCode)
            {
                case 1:
                    tipName = AttachmentTipTypes.TACalibrationSample;
                    break;
                case 2:
                    tipName = AttachmentTipTypes.NistYStandard;
                    break;
                case 100:
                    tipName = AttachmentTipTypes.VialHolder;
                    break;
                case 101:
                    tipName = AttachmentTipTypes.TabletHolder;
                    break;
                case 1001:
                    tipName = AttachmentTipTypes.PointShootShort_SWD;
                    break;
                case 1002:
                    tipName = AttachmentTipTypes.PointShootLong_LWD;
                    break;
                case 1003:
                    tipName = AttachmentTipTypes.PointShootExtraLong_XLWD;
                    break;
            }

            return tipName;
        }
    }

    public static class EnumHelper
    {
        /// <summary>
        /// Matching is exact and case-sensitive, so a different spacing or casing, or null, returns
        /// Unknown.
        /// </summary>
        public static SpectrometerType FromString(string value)
        {
            switch (value)
            {
                case "Mira M-1":
                    return SpectrometerType.M1;
                case "Mira M-2":
                    return SpectrometerType.M2;
                case "Mira M-3":
                    return SpectrometerType.M3;
                case "Mira M-4":
                    return SpectrometerType.M4;
                case "CBEx":
                    return SpectrometerType.CBEx;
                case "CBEx-M":
                    return SpectrometerType.CBExM;
                case "IDRaman mini":
                    return SpectrometerType.IDRaman;
                case "Handy Ram":
                    return SpectrometerType.FFI;
                case "LCR":
                    return SpectrometerType.LCR;
                // Both of these names map to the same Benchtop value, so the result cannot tell
                // them apart.
                case "Sierra":
                    return SpectrometerType.Benchtop;
                case "Sierra 2":
                    return SpectrometerType.Benchtop;
                case "Custom":
                    return SpectrometerType.Custom;
                case "HandyRamR":
                    return SpectrometerType.FFIR;
                default:
                    return SpectrometerType.Unknown;
            }
        }
    }
}

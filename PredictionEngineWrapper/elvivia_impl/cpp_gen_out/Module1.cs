/*
 * Gives typed access to native value layouts through raw byte offsets, and holds text, number and
 * comparison helpers that work on them. The gday and gmonth accessors read and write fixed fields
 * (day at +8, month at +4, offset minutes at +32, UTC flag at +36), and they route resets and
 * hour/minute offsets through the shared c_datetime_base helpers jjs and jjr. The UTF helpers
 * convert UTF-8 to UTF-16 and count characters in either form, and the length checks build on the
 * UTF-8 count. The to_long and to_uns_long accumulators are zeroed by joa or joe, fed one
 * character at a time, and then read for overflow and value. c_decimal keeps a sign byte at +0, a
 * c_big_int integer part at +4 and fraction digits at +28. Its comparisons combine big-int results
 * with the fraction comparison jpj, and the big-int comparison overloads all reduce to joo and
 * joq.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
internal partial class Module1
{
    /// <summary>
    /// Sets the UTC flag byte at +36 of a c_gmonthday, the same offset the gday and gmonth helpers
    /// below use.
    /// </summary>
    internal static unsafe void jmq(lmx.c_gmonthday* a, [MarshalAs(UnmanagedType.U1)] bool is_utc_in)
    {
        *(bool*) ((sbyte*)a + 36) = is_utc_in;
    }
    /// <summary>
    /// Resets a c_gday by viewing it as a c_datetime_base and passing it to jjs, so the base layout
    /// must sit at the start of c_gday.
    /// </summary>
    internal static unsafe void jmr(lmx.c_gday* a)
    {
        jjs((lmx.c_datetime_base*) a);
    }
    /// <summary>
    /// The day is stored as a signed int at +8 and reinterpreted as uint, so a negative stored
    /// value comes back as a large unsigned number.
    /// </summary>
    internal static unsafe uint jms(lmx.c_gday* a)
    {
        uint day = (uint) *(int*) ((sbyte*)a + 8);
        return day;
    }
    /// <summary>
    /// Reads the offset in minutes from +32; widening to long and narrowing back does not change
    /// the value.
    /// </summary>
    internal static unsafe int jmt(lmx.c_gday* a)
    {
        long off_mins = *(int*) ((sbyte*)a + 32);
        return (int) off_mins;
    }
    /// <summary>
    /// Any nonzero byte at +36 counts as UTC.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jmu(lmx.c_gday* a)
    {
        bool is_utc = *(byte*) ((sbyte*)a + 36) != 0;
        return is_utc;
    }
    /// <summary>
    /// Stores day_in at +8 as int; values above int.MaxValue wrap negative in storage but read back
    /// unchanged through jms.
    /// </summary>
    internal static unsafe void jmv(lmx.c_gday* a, uint day_in)
    {
        *(int*) ((sbyte*)a + 8) = (int) day_in;
    }
    /// <summary>
    /// Writes the minute offset straight to +32 without going through jjr.
    /// </summary>
    internal static unsafe void jmw(lmx.c_gday* a, int off_mins_in)
    {
        *(int*) ((sbyte*)a + 32) = off_mins_in;
    }
    /// <summary>
    /// Hands hours and minutes to jjr on the base view; jmy below does exactly the same.
    /// </summary>
    internal static unsafe void jmx(lmx.c_gday* a, int off_hours_in, uint off_mins_in)
    {
        jjr((lmx.c_datetime_base*) a, off_hours_in, off_mins_in);
    }
    internal static unsafe void jmy(lmx.c_gday* a, int off_hours_in, uint off_mins_in)
    {
        jjr((lmx.c_datetime_base*) a, off_hours_in, off_mins_in);
    }
    /// <summary>
    /// Same UTC flag write as jmq, on a c_gday.
    /// </summary>
    internal static unsafe void jmz(lmx.c_gday* a, [MarshalAs(UnmanagedType.U1)] bool is_utc_in)
    {
        *(bool*) ((sbyte*)a + 36) = is_utc_in;
    }
    /// <summary>
    /// Same reset as jmr, for c_gmonth.
    /// </summary>
    internal static unsafe void jna(lmx.c_gmonth* a)
    {
        jjs((lmx.c_datetime_base*) a);
    }
    /// <summary>
    /// Month lives at +4, unlike the day at +8 in c_gday.
    /// </summary>
    internal static unsafe uint jnb(lmx.c_gmonth* a)
    {
        uint month = (uint) *(int*) ((sbyte*)a + 4);
        return month;
    }
    /// <summary>
    /// Same +32 offset field as in c_gday.
    /// </summary>
    internal static unsafe int jnc(lmx.c_gmonth* a)
    {
        long off_mins = *(int*) ((sbyte*)a + 32);
        return (int) off_mins;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jnd(lmx.c_gmonth* a)
    {
        bool is_utc = *(byte*) ((sbyte*)a + 36) != 0;
        return is_utc;
    }
    /// <summary>
    /// month_in is stored at +4 as int and read back as uint by jnb.
    /// </summary>
    internal static unsafe void jne(lmx.c_gmonth* a, uint month_in)
    {
        *(int*) ((sbyte*)a + 4) = (int) month_in;
    }
    internal static unsafe void jnf(lmx.c_gmonth* a, int off_mins_in)
    {
        *(int*) ((sbyte*)a + 32) = off_mins_in;
    }
    /// <summary>
    /// jng and jnh both forward to jjr unchanged.
    /// </summary>
    internal static unsafe void jng(lmx.c_gmonth* a, int off_hours_in, uint off_mins_in)
    {
        jjr((lmx.c_datetime_base*) a, off_hours_in, off_mins_in);
    }
    internal static unsafe void jnh(lmx.c_gmonth* a, int off_hours_in, uint off_mins_in)
    {
        jjr((lmx.c_datetime_base*) a, off_hours_in, off_mins_in);
    }
    /// <summary>
    /// UTC flag at +36, as for gday.
    /// </summary>
    internal static unsafe void jni(lmx.c_gmonth* a, [MarshalAs(UnmanagedType.U1)] bool is_utc_in)
    {
        *(bool*) ((sbyte*)a + 36) = is_utc_in;
    }
    /// <summary>
    /// Passes the c_binary to grr as a std.jk and returns the same pointer so the call can be used
    /// as an expression.
    /// </summary>
    internal static unsafe lmx.c_binary* jnj(lmx.c_binary* a)
    {
        grr((std.jk*) a);
        return a;
    }
    /// <summary>
    /// Passes the c_binary to grp as a std.jk.
    /// </summary>
    internal static unsafe void jnk(lmx.c_binary* a)
    {
        grp((std.jk*) a);
    }
    /// <summary>
    /// Treats the c_pattern as a c_regex and reports jgj's match result for r_v_in.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jnm(lmx.c_pattern* a, std.ge* r_v_in)
    {
        bool is_match = jgj((lmx.c_regex*) a, r_v_in);
        return is_match;
    }
    /// <summary>
    /// True only when x is positive and isalnum accepts it; zero and every negative value,
    /// including sign-extended bytes above 0x7F, return false without calling isalnum.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool jnp(int x)
    {
        long flag;
        if(x > 0)
        {
            long is_alnum = isalnum(x);
            if(is_alnum != 0)
            {
                flag = 1;
            }
            else
            {
                flag = 0;
            }
        }
        else
        {
            flag = 0;
        }
        bool result = flag != 0;
        return result;
    }
    /// <summary>
    /// Forwards to fkm with first_in and num_in moved ahead of the pointer, so the argument order
    /// here differs from fkm's.
    /// </summary>
    internal static unsafe int jnq(std.ge* r_lhs_in, sbyte* p_rhs_in, uint first_in, uint num_in)
    {
        int result = fkm(r_lhs_in, first_in, num_in, p_rhs_in);
        return result;
    }
    /// <summary>
    /// Decodes the UTF-8 bytes of r_src_in into UTF-16 units appended to r_dest_out through jti,
    /// after emptying r_dest_out with fux. Decoding ends on an invalid lead byte, a sequence that
    /// runs past the end, a bad continuation byte, or a high surrogate not followed by a low one;
    /// units already written stay in r_dest_out.
    /// </summary>
    internal static unsafe std.gn* jnr(std.gn* r_dest_out, std.ge* r_src_in)
    {
        fux(r_dest_out, 0);
        // Holds a high surrogate decoded from a 3-byte sequence until the next code point shows
        // whether it is a matching low surrogate.
        int pending_high = 0;
        uint pos = 0;
        while(pos < grx(r_src_in))
        {
            sbyte lead = *gry(r_src_in, pos);
            int code_point;
            int seq_length;
            // The lead byte's top bits give the sequence length and payload bits: 0xxxxxxx is 1
            // byte, 110xxxxx 2, 1110xxxx 3, 11110xxx 4; any other lead (a stray continuation byte,
            // or 0xF8 and up) stops decoding.
            if((lead & 0x80) == 0)
            {
                code_point = lead;
                seq_length = 1;
            }
            else if((lead & 0xE0) == 0xC0)
            {
                code_point = lead & 0x1F;
                seq_length = 2;
            }
            else if((lead & 0xF0) == 0xE0)
            {
                code_point = lead & 0x0F;
                seq_length = 3;
            }
            else if((lead & 0xF8) == 0xF0)
            {
                code_point = lead & 0x07;
                seq_length = 4;
            }
            else
            {
                break;
            }
            // Keeps the continuation reads below inside the input.
            if(pos + (uint) seq_length > grx(r_src_in))
            {
                break;
            }
            for(int i = 1; i < seq_length; i++)
            {
                sbyte trail = *gry(r_src_in, pos + (uint) i);
                // Each continuation byte must look like 10xxxxxx, and its low six bits are shifted
                // into the code point. Example: C3 A9 gives (0x03 << 6) + 0x29 = 0xE9.
                if((trail & 0xC0) != 0x80)
                {
                    return r_dest_out;
                }
                code_point = (code_point << 6) + (trail & 0x3F);
            }
            // A surrogate pair spelled as two 3-byte sequences is rejoined here; both halves are
            // written only once the low half (DC00–DFFF) arrives.
            if(pending_high != 0)
            {
                if(code_point < 0xDC00 || code_point > 0xDFFF)
                {
                    break;
                }
                jti(r_dest_out, (char) pending_high);
                jti(r_dest_out, (char) code_point);
                pending_high = 0;
            }
            else if(code_point >= 0xD800 && code_point <= 0xDBFF)
            {
                // A high surrogate is not written yet; if the input ends right after it, it is
                // never written.
                pending_high = code_point;
            }
            else if(code_point <= 0xFFFF)
            {
                // Other BMP code points, including a low surrogate with no pending high, are
                // written as one unit.
                jti(r_dest_out, (char) code_point);
            }
            else
            {
                // Code points above 0xFFFF are split into a pair. Example: U+1F600 minus 0x10000
                // is 0xF600; its top ten bits 0x3D give 0xD83D and its low ten bits 0x200 give
                // 0xDE00.
                code_point = code_point - 0x10000;
                jti(r_dest_out, (char) (((code_point >> 10) & 0x3FF) + 0xD800));
                jti(r_dest_out, (char) ((code_point & 0x3FF) + 0xDC00));
            }
            pos = pos + (uint) seq_length;
        }
        return r_dest_out;
    }
    /// <summary>
    /// Counts characters in a UTF-16 buffer read through jtg and jth. Each unit counts once, and a
    /// high surrogate (D800–DBFF) also skips the unit after it. Example: D83D DE00 0041 counts 2.
    /// </summary>
    internal static unsafe uint jns(std.gn* r_utf16_string_in)
    {
        uint count = 0;
        for(uint i = 0; i < jtg(r_utf16_string_in); i++)
        {
            count = count + 1;
            ushort unit = *(ushort*) jth(r_utf16_string_in, i);
            if(unit >= 0xD800 && unit <= 0xDBFF)
            {
                // This step plus the loop's own increment jumps over the low half; a high
                // surrogate in the last position simply ends the loop.
                i = i + 1;
            }
        }
        return count;
    }
    /// <summary>
    /// Empties r_dest_out through fvd with length 0, then passes it with r_src_in to fks; this
    /// overload does no decoding.
    /// </summary>
    internal static unsafe std.ge* jnr(std.ge* r_dest_out, std.ge* r_src_in)
    {
        fvd(r_dest_out, 0);
        fks(r_dest_out, r_src_in);
        std.ge* result = r_dest_out;
        return result;
    }
    /// <summary>
    /// Counts UTF-8 characters by lead byte, stepping over each sequence without checking its
    /// continuation bytes.
    /// </summary>
    internal static unsafe uint jns(std.ge* r_utf8_string_in)
    {
        uint count = 0;
        uint pos = 0;
        while(pos < fko(r_utf8_string_in))
        {
            // The count is raised before the lead is checked, so a byte that stops the loop has
            // already been counted.
            count = count + 1;
            sbyte lead = *gry(r_utf8_string_in, pos);
            uint seq_length;
            if((lead & 0x80) == 0)
            {
                seq_length = 1;
            }
            else if((lead & 0xE0) == 0xC0)
            {
                seq_length = 2;
            }
            else if((lead & 0xF0) == 0xE0)
            {
                // An ED lead followed by a byte in A0–BF encodes a surrogate in three bytes, so
                // six bytes (the expected pair) count as one character. Example: ED A0 BD ED B8
                // 80, U+1F600 spelled this way, counts 1. The fko check keeps the peek inside the
                // buffer.
                if((byte) lead == 0xED && fko(r_utf8_string_in) > pos + 1 && (*gry(r_utf8_string_in, pos + 1) & 0xE0) == 0xA0)
                {
                    seq_length = 6;
                }
                else
                {
                    seq_length = 3;
                }
            }
            else if((lead & 0xF8) == 0xF0)
            {
                seq_length = 4;
            }
            else
            {
                break;
            }
            // A length that runs past the end still moves pos beyond fko, which ends the loop.
            pos = pos + seq_length;
        }
        return count;
    }
    /// <summary>
    /// Reports whether r_utf8_string_in holds at least length_in characters.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jnt(std.ge* r_utf8_string_in, uint length_in)
    {
        bool result;
        // Skips jns when the byte count is at least four times length_in; example: length_in 3
        // with 12 bytes returns true at once. Otherwise the characters are counted.
        if(fko(r_utf8_string_in) >= length_in * 4)
        {
            result = true;
        }
        else
        {
            uint char_count = jns(r_utf8_string_in);
            if(char_count >= length_in)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        return result;
    }
    /// <summary>
    /// Reports whether r_utf8_string_in holds at most length_in characters.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jnu(std.ge* r_utf8_string_in, uint length_in)
    {
        bool result;
        // Every character takes at least one byte, so a byte count of at most length_in cannot
        // hold more than length_in characters.
        if(fko(r_utf8_string_in) <= length_in)
        {
            result = true;
        }
        else
        {
            // Above 4 × length_in bytes the answer is false without counting, and between the two
            // bounds jns decides. Example: length_in 5 with the 6-byte "héllo" counts 5 characters
            // and passes.
            if(fko(r_utf8_string_in) > length_in * 4)
            {
                result = false;
            }
            else
            {
                uint char_count = jns(r_utf8_string_in);
                if(char_count <= length_in)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Counts, over the whole buffer, the bytes for which hrt returns true, wherever they sit.
    /// </summary>
    internal static unsafe int jny(std.ge* r_value_in)
    {
        int digit_count = 0;
        for(uint i = 0; i < fko(r_value_in); i++)
        {
            if(hrt(*gry(r_value_in, i)))
            {
                digit_count = digit_count + 1;
            }
        }
        return digit_count;
    }
    /// <summary>
    /// Same count as jny but only after the first '.', found by imo from position 0. When imo
    /// returns blj there is no point and the result is 0. Example: "12.340" counts over "340".
    /// </summary>
    internal static unsafe int jnz(std.ge* r_value_in)
    {
        int digit_count = 0;
        uint point_pos = imo(r_value_in, (sbyte) '.', 0);
        if(point_pos != blj)
        {
            for(uint i = point_pos + 1; i < fko(r_value_in); i++)
            {
                if(hrt(*gry(r_value_in, i)))
                {
                    digit_count = digit_count + 1;
                }
            }
        }
        return digit_count;
    }
    /// <summary>
    /// Zeros the accumulated value at +0, the negative flag at +4 and the overflow flag at +5; job
    /// expects this state before its first character.
    /// </summary>
    internal static unsafe lmx.c_to_long* joa(lmx.c_to_long* a)
    {
        *(int*) a = 0;
        *(sbyte*) ((sbyte*)a + 4) = 0;
        *(sbyte*) ((sbyte*)a + 5) = 0;
        return a;
    }
    /// <summary>
    /// Feeds one character: '-' sets the negative flag, '+' is ignored, and anything else is taken
    /// as the digit c_in − '0' without a range check. The value is multiplied by 10 and then the
    /// digit is added.
    /// </summary>
    internal static unsafe void job(lmx.c_to_long* a, int c_in)
    {
        if(c_in == '-')
        {
            *(sbyte*) ((sbyte*)a + 4) = 1;
        }
        else if(c_in != '+')
        {
            int digit;
            // Any value above 214748364 overflows when multiplied by 10, since 214748365 × 10
            // exceeds int.MaxValue. The flag is never cleared here, and accumulation goes on after
            // it is set.
            if(*(int*) a > 214748364)
            {
                *(sbyte*) ((sbyte*)a + 5) = 1;
            }
            int scaled = *(int*) a * 10;
            *(int*) a = scaled;
            digit = c_in - 48;
            // Checks the headroom before adding. Example: 214748364 × 10 = 2147483640 leaves 7, so
            // digit 8 sets the flag, while digit 7 gives exactly int.MaxValue.
            if(0x7FFFFFFF - *(int*) a < digit)
            {
                *(sbyte*) ((sbyte*)a + 5) = 1;
            }
            int sum = *(int*) a + digit;
            *(int*) a = sum;
        }
    }
    /// <summary>
    /// Reports the overflow flag set by job; check it before relying on jod.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool joc(lmx.c_to_long* a)
    {
        bool is_overflowed = *(byte*) ((sbyte*)a + 5) != 0;
        return is_overflowed;
    }
    /// <summary>
    /// Applies the negative flag to the accumulated magnitude; a '-' anywhere in the input sets the
    /// same sign.
    /// </summary>
    internal static unsafe int jod(lmx.c_to_long* a)
    {
        int value;
        if(*(byte*) ((sbyte*)a + 4) != 0)
        {
            long negated = -*(int*) a;
            value = (int) negated;
        }
        else
        {
            value = *(int*) a;
        }
        return value;
    }
    /// <summary>
    /// Unsigned counterpart of joa, with the value at +0 and the overflow flag at +4 and no sign
    /// flag.
    /// </summary>
    internal static unsafe lmx.c_to_uns_long* joe(lmx.c_to_uns_long* a)
    {
        *(int*) a = 0;
        *(sbyte*) ((sbyte*)a + 4) = 0;
        return a;
    }
    /// <summary>
    /// Only '+' is skipped; every other character is taken as c_in − '0' and accumulated the same
    /// way as in job.
    /// </summary>
    internal static unsafe void jof(lmx.c_to_uns_long* a, int c_in)
    {
        if(c_in != '+')
        {
            uint digit;
            // Values above 429496729 overflow when multiplied by 10, since 429496730 × 10 exceeds
            // uint.MaxValue.
            if((uint) *(int*) a > 429496729)
            {
                *(sbyte*) ((sbyte*)a + 4) = 1;
            }
            int scaled = *(int*) a * 10;
            *(int*) a = scaled;
            digit = (uint) (c_in - 48);
            // Example: 429496729 × 10 = 4294967290 leaves 5 of headroom, so digit 6 sets the flag.
            if(uint.MaxValue - (uint) *(int*) a < digit)
            {
                *(sbyte*) ((sbyte*)a + 4) = 1;
            }
            int sum = *(int*) a + ((int) digit);
            *(int*) a = sum;
        }
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jog(lmx.c_to_uns_long* a)
    {
        bool is_overflowed = *(byte*) ((sbyte*)a + 4) != 0;
        return is_overflowed;
    }
    /// <summary>
    /// The stored int bits are read back as uint, so values above int.MaxValue come out intact.
    /// </summary>
    internal static unsafe uint joh(lmx.c_to_uns_long* a)
    {
        uint value = (uint) *(int*) a;
        return value;
    }
    /// <summary>
    /// Passes both big ints to fku through their std.ge views and returns the left one so calls can
    /// be chained.
    /// </summary>
    [SpecialName]
    internal static unsafe lmx.c_big_int* joi(lmx.c_big_int* a, lmx.c_big_int* r_big_int_in)
    {
        fku((std.ge*) a, (std.ge*) r_big_int_in);
        return a;
    }
    /// <summary>
    /// Converts the big int's digit text to a double. A leading '-' sets the sign and is skipped,
    /// any other leading non-digit such as '+' is skipped, and each later character adds c − '0'
    /// after a multiply by 10. Example: "-42" gives 4, then 42, then −42.
    /// </summary>
    internal static unsafe double jon(lmx.c_big_int* a)
    {
        uint index = 0;
        double value;
        bool is_negative = false;
        if(*gry((std.ge*) a, 0) == '-')
        {
            is_negative = true;
            index = index + 1;
        }
        else if(isdigit(*gry((std.ge*) a, 0)) == 0)
        {
            index = index + 1;
        }
        value = 0d;
        for(; index < fko((std.ge*) a); index++)
        {
            value = value * 10d;
            value = value + (*gry((std.ge*) a, index) - 48);
        }
        if(is_negative)
        {
            value = -value;
        }
        return value;
    }
    /// <summary>
    /// jop, jor, jos and jot are built from equality joo and the ordering test joq: jop is
    /// not-equal, jor is equal-or-joq, jos is neither, and jot is not-joq.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jop(lmx.c_big_int* r_lhs_in, sbyte* p_rhs_in)
    {
        long flag;
        bool is_equal = joo(r_lhs_in, p_rhs_in);
        if(!is_equal)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool result = flag != 0;
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jor(lmx.c_big_int* r_lhs_in, sbyte* p_rhs_in)
    {
        long flag;
        bool is_equal = joo(r_lhs_in, p_rhs_in);
        if(!is_equal)
        {
            bool is_ordered = joq(r_lhs_in, p_rhs_in);
            if(!is_ordered)
            {
                flag = 0;
            }
            else
            {
                flag = 1;
            }
        }
        else
        {
            flag = 1;
        }
        bool result = flag != 0;
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jos(lmx.c_big_int* r_lhs_in, sbyte* p_rhs_in)
    {
        long flag;
        bool is_equal = joo(r_lhs_in, p_rhs_in);
        if(!is_equal)
        {
            bool is_ordered = joq(r_lhs_in, p_rhs_in);
            if(!is_ordered)
            {
                flag = 1;
            }
            else
            {
                flag = 0;
            }
        }
        else
        {
            flag = 0;
        }
        bool result = flag != 0;
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jot(lmx.c_big_int* r_lhs_in, sbyte* p_rhs_in)
    {
        long flag;
        bool is_ordered = joq(r_lhs_in, p_rhs_in);
        if(!is_ordered)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool result = flag != 0;
        return result;
    }
    /// <summary>
    /// These std.ge overloads hand the right side's character pointer from fkq to the sbyte*
    /// versions.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool joo(lmx.c_big_int* r_lhs_in, std.ge* r_value_in)
    {
        bool result = joo(r_lhs_in, fkq(r_value_in));
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jop(lmx.c_big_int* r_lhs_in, std.ge* r_value_in)
    {
        bool result = jop(r_lhs_in, fkq(r_value_in));
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool joq(lmx.c_big_int* r_lhs_in, std.ge* r_value_in)
    {
        bool result = joq(r_lhs_in, fkq(r_value_in));
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jor(lmx.c_big_int* r_lhs_in, std.ge* r_value_in)
    {
        bool result = jor(r_lhs_in, fkq(r_value_in));
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jos(lmx.c_big_int* r_lhs_in, std.ge* r_value_in)
    {
        bool result = jos(r_lhs_in, fkq(r_value_in));
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jot(lmx.c_big_int* r_lhs_in, std.ge* r_value_in)
    {
        bool result = jot(r_lhs_in, fkq(r_value_in));
        return result;
    }
    /// <summary>
    /// With the operands swapped, each relation maps to its mirror on the big-int side: joq becomes
    /// jos, jor becomes jot, and the reverse, while joo and jop keep their meaning.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool joo(std.ge* r_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        bool result = joo(r_rhs_in, r_lhs_in);
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jop(std.ge* r_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        bool result = jop(r_rhs_in, r_lhs_in);
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool joq(std.ge* r_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        bool result = jos(r_rhs_in, r_lhs_in);
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jor(std.ge* r_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        bool result = jot(r_rhs_in, r_lhs_in);
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jos(std.ge* r_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        bool result = joq(r_rhs_in, r_lhs_in);
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jot(std.ge* r_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        bool result = jor(r_rhs_in, r_lhs_in);
        return result;
    }
    /// <summary>
    /// Same mirroring as the std.ge-first overloads, for a character-pointer left side.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool joo(sbyte* p_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        bool result = joo(r_rhs_in, p_lhs_in);
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jop(sbyte* p_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        bool result = jop(r_rhs_in, p_lhs_in);
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool joq(sbyte* p_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        bool result = jos(r_rhs_in, p_lhs_in);
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jor(sbyte* p_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        bool result = jot(r_rhs_in, p_lhs_in);
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jos(sbyte* p_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        bool result = joq(r_rhs_in, p_lhs_in);
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jot(sbyte* p_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        bool result = jor(r_rhs_in, p_lhs_in);
        return result;
    }
    /// <summary>
    /// Equality of two big ints through gac on their std.ge views, with the right side passed as
    /// its fkq pointer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool joo(lmx.c_big_int* r_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        bool result = gac((std.ge*) r_lhs_in, fkq((std.ge*) r_rhs_in));
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jop(lmx.c_big_int* r_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        long flag;
        // Not-equal calls gac directly on both views instead of going through joo.
        bool is_equal = gac((std.ge*) r_lhs_in, (std.ge*) r_rhs_in);
        if(!is_equal)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool result = ((int) flag) != 0;
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool joq(lmx.c_big_int* r_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        // Ordering passes the right side's fkq pointer to the character-pointer joq.
        bool result = joq(r_lhs_in, fkq((std.ge*) r_rhs_in));
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jor(lmx.c_big_int* r_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        long flag;
        bool is_equal = joo(r_lhs_in, r_rhs_in);
        if(!is_equal)
        {
            bool is_ordered = joq(r_lhs_in, r_rhs_in);
            if(!is_ordered)
            {
                flag = 0;
            }
            else
            {
                flag = 1;
            }
        }
        else
        {
            flag = 1;
        }
        bool result = flag != 0;
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jos(lmx.c_big_int* r_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        long flag;
        bool is_equal = joo(r_lhs_in, r_rhs_in);
        if(!is_equal)
        {
            bool is_ordered = joq(r_lhs_in, r_rhs_in);
            if(!is_ordered)
            {
                flag = 1;
            }
            else
            {
                flag = 0;
            }
        }
        else
        {
            flag = 0;
        }
        bool result = flag != 0;
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jot(lmx.c_big_int* r_lhs_in, lmx.c_big_int* r_rhs_in)
    {
        long flag;
        bool is_ordered = joq(r_lhs_in, r_rhs_in);
        if(!is_ordered)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool result = flag != 0;
        return result;
    }
    /// <summary>
    /// Hands the big int's std.ge view to ixg and returns r_os_in so calls can be chained.
    /// </summary>
    internal static unsafe std.go* igk(std.go* r_os_in, lmx.c_big_int* r_rhs_in)
    {
        ixg(r_os_in, (std.ge*) r_rhs_in);
        std.go* result = r_os_in;
        return result;
    }
    /// <summary>
    /// Drops trailing '0' characters from the fraction digits at +28. Example: "500" gives length
    /// 1, so fvd is called with 1, and a fraction of all zeros goes to length 0. A fraction with
    /// nothing to drop skips the fvd call.
    /// </summary>
    internal static unsafe void jox(lmx.c_decimal* a)
    {
        uint length = fko((std.ge*) ((sbyte*)a + 28));
        while(length > 0 && *kng((std.ge*) ((sbyte*)a + 28), length - 1) == 48)
        {
            length = length - 1;
        }
        uint current_length = fko((std.ge*) ((sbyte*)a + 28));
        if(length < current_length)
        {
            fvd((std.ge*) ((sbyte*)a + 28), length);
        }
    }
    /// <summary>
    /// Builds the decimal from value_in through jpi, passing 15 as its third argument.
    /// </summary>
    internal static unsafe lmx.c_decimal* jiz(lmx.c_decimal* a, double value_in)
    {
        jpi(a, value_in, 15);
        lmx.c_decimal* result = a;
        return result;
    }
    /// <summary>
    /// Assigns A_0 to a field by field: the sign byte through gbe, the integer part at +4 through
    /// jix, and the fraction digits at +28 through fkn.
    /// </summary>
    internal static unsafe void joz(lmx.c_decimal* a, lmx.c_decimal* A_0)
    {
        gbe((bool*) a, (bool*) A_0);
        jix((lmx.c_big_int*) ((sbyte*)a + 4), (lmx.c_big_int*) ((sbyte*)A_0 + 4));
        fkn((std.ge*) ((sbyte*)a + 28), (std.ge*) ((sbyte*)A_0 + 28));
    }
    /// <summary>
    /// Uses the integer part only, through jom, which reports overflow in p_is_overflowed_out. The
    /// fraction is ignored, and the sign byte at +0 negates the result.
    /// </summary>
    internal static unsafe int jpb(lmx.c_decimal* a, bool* p_is_overflowed_out)
    {
        long negated;
        int v = jom((lmx.c_big_int*) ((sbyte*)a + 4), p_is_overflowed_out);
        int result;
        if(*(byte*) a != 0)
        {
            negated = -v;
            result = (int) negated;
        }
        else
        {
            result = v;
        }
        return result;
    }
    /// <summary>
    /// Stores the sign in byte +0 and the magnitude through jok; zero is stored as non-negative.
    /// </summary>
    internal static unsafe void jpc(lmx.c_decimal* a, int v_in)
    {
        if(v_in < 0)
        {
            *(sbyte*) a = 1;
            v_in = -v_in;
        }
        else
        {
            *(sbyte*) a = 0;
        }
        jok((lmx.c_big_int*) ((sbyte*)a + 4), v_in);
    }
    /// <summary>
    /// Takes the integer part from jon, then appends each fraction digit to the value while a
    /// divisor grows by 10. Example: integer 12 and fraction "5" give 125 / 10 = 12.5, and the sign
    /// byte is applied last. When imp is true for the fraction the loop is skipped.
    /// </summary>
    internal static unsafe double jph(lmx.c_decimal* a)
    {
        double value = jon((lmx.c_big_int*) ((sbyte*)a + 4));
        if(!imp((std.ge*) ((sbyte*)a + 28)))
        {
            double divisor = 1d;
            for(uint i = 0; i < fko((std.ge*) ((sbyte*)a + 28)); i++)
            {
                value = value * 10d;
                value = value + (*gry((std.ge*) ((sbyte*)a + 28), i) - 48);
                divisor = divisor * 10d;
            }
            value = value / divisor;
        }
        if(*(byte*) a != 0)
        {
            value = -value;
        }
        return value;
    }
    /// <summary>
    /// Equal only when the sign bytes, integer parts and fractions all match; jpj ignores trailing
    /// zeros, so fractions "5" and "50" are equal.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool joo(lmx.c_decimal* r_lhs_in, lmx.c_decimal* r_rhs_in)
    {
        long flag;
        if((*(byte*) r_lhs_in == *(byte*) r_rhs_in && joo((lmx.c_big_int*) ((sbyte*)r_lhs_in + 4), (lmx.c_big_int*) ((sbyte*)r_rhs_in + 4))) && jpj((std.ge*) ((sbyte*)r_lhs_in + 28), (std.ge*) ((sbyte*)r_rhs_in + 28)) == 0)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool result = flag != 0;
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jop(lmx.c_decimal* r_lhs_in, lmx.c_decimal* r_rhs_in)
    {
        long flag;
        bool is_equal = joo(r_lhs_in, r_rhs_in);
        if(!is_equal)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool result = flag != 0;
        return result;
    }
    /// <summary>
    /// Less-than for decimals. With different signs, the negative side is smaller. With both
    /// negative, lhs is smaller when its integer part passes jos against rhs's, or when the integer
    /// parts are equal and its fraction compares greater through jpj. With both non-negative, joq
    /// and a smaller fraction are used instead.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool joq(lmx.c_decimal* r_lhs_in, lmx.c_decimal* r_rhs_in)
    {
        bool result;
        if(*(byte*) r_lhs_in == *(byte*) r_rhs_in)
        {
            int flag;
            if(*(byte*) r_lhs_in != 0)
            {
                if(jos((lmx.c_big_int*) ((sbyte*)r_lhs_in + 4), (lmx.c_big_int*) ((sbyte*)r_rhs_in + 4)))
                {
                    flag = 1;
                }
                else if(joo((lmx.c_big_int*) ((sbyte*)r_lhs_in + 4), (lmx.c_big_int*) ((sbyte*)r_rhs_in + 4)) && jpj((std.ge*) ((sbyte*)r_lhs_in + 28), (std.ge*) ((sbyte*)r_rhs_in + 28)) > 0)
                {
                    flag = 1;
                }
                else
                {
                    flag = 0;
                }
                result = flag != 0;
            }
            else
            {
                if(joq((lmx.c_big_int*) ((sbyte*)r_lhs_in + 4), (lmx.c_big_int*) ((sbyte*)r_rhs_in + 4)))
                {
                    flag = 1;
                }
                else if(joo((lmx.c_big_int*) ((sbyte*)r_lhs_in + 4), (lmx.c_big_int*) ((sbyte*)r_rhs_in + 4)) && jpj((std.ge*) ((sbyte*)r_lhs_in + 28), (std.ge*) ((sbyte*)r_rhs_in + 28)) < 0)
                {
                    flag = 1;
                }
                else
                {
                    flag = 0;
                }
                result = flag != 0;
            }
        }
        else
        {
            if(*(byte*) r_lhs_in != 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        return result;
    }
    /// <summary>
    /// jor, jos and jot combine joo and joq the same way as the big-int versions.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jor(lmx.c_decimal* r_lhs_in, lmx.c_decimal* r_rhs_in)
    {
        long flag;
        bool is_equal = joo(r_lhs_in, r_rhs_in);
        if(!is_equal)
        {
            bool is_ordered = joq(r_lhs_in, r_rhs_in);
            if(!is_ordered)
            {
                flag = 0;
            }
            else
            {
                flag = 1;
            }
        }
        else
        {
            flag = 1;
        }
        bool result = flag != 0;
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jos(lmx.c_decimal* r_lhs_in, lmx.c_decimal* r_rhs_in)
    {
        long flag;
        bool is_equal = joo(r_lhs_in, r_rhs_in);
        if(!is_equal)
        {
            bool is_ordered = joq(r_lhs_in, r_rhs_in);
            if(!is_ordered)
            {
                flag = 1;
            }
            else
            {
                flag = 0;
            }
        }
        else
        {
            flag = 0;
        }
        bool result = flag != 0;
        return result;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool jot(lmx.c_decimal* r_lhs_in, lmx.c_decimal* r_rhs_in)
    {
        long flag;
        bool is_ordered = joq(r_lhs_in, r_rhs_in);
        if(!is_ordered)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        bool result = flag != 0;
        return result;
    }
    /// <summary>
    /// Compares two fraction digit texts character by character through their fkq pointers,
    /// stopping at the terminating zero. When one side ends, the other is skipped over '0'
    /// characters: if only zeros remain the result is 0, otherwise the longer side is greater.
    /// Examples: "5" vs "50" gives 0, "5" vs "51" gives −1, and "6" vs "51" gives 1.
    /// </summary>
    internal static unsafe int jpj(std.ge* r_lhs_in, std.ge* r_rhs_in)
    {
        sbyte* p_lhs = fkq(r_lhs_in);
        sbyte* p_rhs = fkq(r_rhs_in);
        int result;
        for(;;)
        {
            if(*p_rhs == 0)
            {
                for(;;)
                {
                    if(!(*p_lhs == 48)) break;
                    p_lhs = (sbyte*) ((sbyte*)p_lhs + 1);
                }
                if(*p_lhs == 0)
                {
                    result = 0;
                }
                else
                {
                    result = 1;
                }
                break;
            }
            if(*p_lhs == 0)
            {
                for(;;)
                {
                    if(!(*p_rhs == 48)) break;
                    p_rhs = (sbyte*) ((sbyte*)p_rhs + 1);
                }
                if(*p_rhs == 0)
                {
                    result = 0;
                }
                else
                {
                    result = -1;
                }
                break;
            }
            if(*p_lhs > *p_rhs)
            {
                result = 1;
                break;
            }
            if(*p_lhs < *p_rhs)
            {
                result = -1;
                break;
            }
            {
                p_lhs = (sbyte*) ((sbyte*)p_lhs + 1);
                p_rhs = (sbyte*) ((sbyte*)p_rhs + 1);
            }
        }
        return result;
    }
    /// <summary>
    /// Zeros the duration: the byte at +0, the five ints from +4 to +20, and the double at +24.
    /// </summary>
    internal static unsafe lmx.c_duration* jpk(lmx.c_duration* a)
    {
        *(sbyte*) a = 0;
        *(int*) ((sbyte*)a + 4) = 0;
        *(int*) ((sbyte*)a + 8) = 0;
        *(int*) ((sbyte*)a + 12) = 0;
        *(int*) ((sbyte*)a + 16) = 0;
        *(int*) ((sbyte*)a + 20) = 0;
        *(double*) ((sbyte*)a + 24) = 0d;
        return a;
    }
    /// <summary>
    /// Builds from text by handing fkq's pointer for A_0 to jjb.
    /// </summary>
    internal static unsafe lmx.c_duration* jpk(lmx.c_duration* a, std.ge* A_0)
    {
        jjb(a, fkq(A_0));
        return a;
    }
    /// <summary>
    /// Same as the overload above, with a raw character pointer.
    /// </summary>
    internal static unsafe lmx.c_duration* jpk(lmx.c_duration* a, sbyte* A_0)
    {
        jjb(a, A_0);
        return a;
    }
}

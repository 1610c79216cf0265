/*
 * Static helpers over fixed-offset memory layouts: a duration record, a shared c_datetime_base
 * record that c_datetime, c_time, c_date and the c_g* types are cast to, a binary buffer type, and
 * a text check. jpq resets a base record. jpr and jps give equality and ordering over it, and
 * every typed comparison set (joo, jop, joq, jor, jos, jot) is built from those two. The duration
 * comparisons instead gate on jpl first and then consult jpm or jpn, and jpo carries overflowing
 * duration fields upward in place. Each text-taking constructor passes its argument through fkq to
 * another overload of the same name.
 */
using std;
using lmx;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


internal partial class Module1
{
	/// <summary>
	/// Normalizes a c_duration in place by carrying overflow upward. Whole multiples of 60 in the
	/// double at offset 24 move into the int at 20, then 60s move from 20 into 16, 24s from 16 into
	/// 12, and separately 12s from offset 8 into 4. Offset 12 receives a carry but passes none on,
	/// and offset 0 is never touched. The first three steps must run in this order because each
	/// consumes the carry the previous one produced. Example: 130.5 at offset 24 adds 2 to offset
	/// 20 and leaves 10.5; if offset 20 then holds 61, offset 16 gains 1 and offset 20 becomes 1.
	/// </summary>
	internal static unsafe void jpo(c_duration* self)
	{
		*(int*)((sbyte*)self + 20) += (int)(*(double*)((sbyte*)self + 24) / 60d);
		*(double*)((sbyte*)self + 24) -= (int)(*(double*)((sbyte*)self + 24) / 60d) * 60;
		*(int*)((sbyte*)self + 16) += (int)((uint)(*(int*)((sbyte*)self + 20)) / 60U);
		*(int*)((sbyte*)self + 20) = (int)((uint)(*(int*)((sbyte*)self + 20)) % 60U);
		*(int*)((sbyte*)self + 12) += (int)((uint)(*(int*)((sbyte*)self + 16)) / 24U);
		*(int*)((sbyte*)self + 16) = (int)((uint)(*(int*)((sbyte*)self + 16)) % 24U);
		*(int*)((sbyte*)self + 4) += (int)((uint)(*(int*)((sbyte*)self + 8)) / 12U);
		*(int*)((sbyte*)self + 8) = (int)((uint)(*(int*)((sbyte*)self + 8)) % 12U);
	}
	/// <summary>
	/// Duration equality. If jpl holds for the pair the answer is false without calling jpm;
	/// otherwise jpm's answer is returned.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joo(c_duration* r_lhs_in, c_duration* r_rhs_in)
	{
		bool result = default;
		if (jpl(r_lhs_in, r_rhs_in))
		{
			result = false;
		}
		else
		{
			result = jpm(r_lhs_in, r_rhs_in);
		}
		return result;
	}
	/// <summary>
	/// Plain negation of joo, so a pair for which jpl holds yields true here even though joo
	/// yielded false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jop(c_duration* r_lhs_in, c_duration* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	/// <summary>
	/// Same gate as joo, but once jpl has not ruled the pair out, jpn decides instead of jpm.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joq(c_duration* r_lhs_in, c_duration* r_rhs_in)
	{
		bool result = default;
		if (jpl(r_lhs_in, r_rhs_in))
		{
			result = false;
		}
		else
		{
			result = jpn(r_lhs_in, r_rhs_in);
		}
		return result;
	}
	/// <summary>
	/// True only when jpl is false and at least one of jpn or jpm is true. jpn runs first, so jpm
	/// is skipped whenever jpn already holds.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jor(c_duration* r_lhs_in, c_duration* r_rhs_in)
	{
		int flag = default;
		bool result = default;
		if (jpl(r_lhs_in, r_rhs_in))
		{
			result = false;
		}
		else
		{
			if (!(jpn(r_lhs_in, r_rhs_in)) && !(jpm(r_lhs_in, r_rhs_in)))
			{
				flag = 0;
			}
			else
			{
				flag = 1;
			}
			result = ((flag) != 0);
		}
		return result;
	}
	/// <summary>
	/// True only when jpl, jpm and jpn are all false. It is not the negation of jor, because both
	/// methods return false for a pair where jpl holds.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jos(c_duration* r_lhs_in, c_duration* r_rhs_in)
	{
		int flag = default;
		bool result = default;
		if (jpl(r_lhs_in, r_rhs_in))
		{
			result = false;
		}
		else
		{
			if (!(jpm(r_lhs_in, r_rhs_in)) && !(jpn(r_lhs_in, r_rhs_in)))
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			result = ((flag) != 0);
		}
		return result;
	}
	/// <summary>
	/// False when jpl holds, otherwise the negation of jpn. For such a pair joq and jot therefore
	/// both return false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jot(c_duration* r_lhs_in, c_duration* r_rhs_in)
	{
		bool result = default;
		if (jpl(r_lhs_in, r_rhs_in))
		{
			result = false;
		}
		else
		{
			int flag = default;
			if (!(jpn(r_lhs_in, r_rhs_in)))
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			result = ((flag) != 0);
		}
		return result;
	}
	/// <summary>
	/// Resets a c_datetime_base in place: the int at offset 0 becomes 1, the ints at 4, 8, 12 and
	/// 16, the double at 24 and the int at 32 become 0, and the byte at 36 is cleared. It returns
	/// the same pointer so the typed constructors can hand it straight back.
	/// </summary>
	internal static unsafe c_datetime_base* jpq(c_datetime_base* self)
	{
		*(int*)self = 1;
		*(int*)((sbyte*)self + 4) = 0;
		*(int*)((sbyte*)self + 8) = 0;
		*(int*)((sbyte*)self + 12) = 0;
		*(int*)((sbyte*)self + 16) = 0;
		*(double*)((sbyte*)self + 24) = 0;
		*(int*)((sbyte*)self + 32) = 0;
		*(sbyte*)((sbyte*)self + 36) = 0;
		return self;
	}
	/// <summary>
	/// Field-wise equality over the int at offset 0, the ints at 4 through 16 and the double at 24.
	/// The int at 32 and the byte at 36, which jpq also sets, take no part, so values differing
	/// only there compare equal. The double is compared with ==, so a NaN there never equals
	/// anything, not even itself.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jpr(c_datetime_base* self, c_datetime_base* r_rhs_in)
	{
		bool isEqual = default;
		if (*(int*)self == *(int*)r_rhs_in && *(int*)((sbyte*)self + 4) == *(int*)((sbyte*)r_rhs_in + 4) && *(int*)((sbyte*)self + 8) == *(int*)((sbyte*)r_rhs_in + 8) && *(int*)((sbyte*)self + 12) == *(int*)((sbyte*)r_rhs_in + 12) && *(int*)((sbyte*)self + 16) == *(int*)((sbyte*)r_rhs_in + 16) && *(double*)((sbyte*)self + 24) == *(double*)((sbyte*)r_rhs_in + 24))
		{
			isEqual = true;
		}
		else
		{
			isEqual = false;
		}
		return isEqual;
	}
	/// <summary>
	/// Lexicographic greater-than: offset 0 is compared as a signed int, offsets 4 through 16 as
	/// unsigned, then the double at 24, each later field deciding only when all earlier ones are
	/// equal. Example: with offsets 0 and 4 equal and offset 8 holding 3 against 2, the result is
	/// true without reading further. Because of the unsigned cast, a negative int at offsets 4 to
	/// 16 ranks above any non-negative one.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jps(c_datetime_base* self, c_datetime_base* r_rhs_in)
	{
		bool isGreater = default;
		if (*(int*)self > *(int*)r_rhs_in || *(int*)self == *(int*)r_rhs_in && ((uint)(*(int*)((sbyte*)self + 4)) > (uint)(*(int*)((sbyte*)r_rhs_in + 4)) || *(int*)((sbyte*)self + 4) == *(int*)((sbyte*)r_rhs_in + 4) && ((uint)(*(int*)((sbyte*)self + 8)) > (uint)(*(int*)((sbyte*)r_rhs_in + 8)) || *(int*)((sbyte*)self + 8) == *(int*)((sbyte*)r_rhs_in + 8) && ((uint)(*(int*)((sbyte*)self + 12)) > (uint)(*(int*)((sbyte*)r_rhs_in + 12)) || *(int*)((sbyte*)self + 12) == *(int*)((sbyte*)r_rhs_in + 12) && ((uint)(*(int*)((sbyte*)self + 16)) > (uint)(*(int*)((sbyte*)r_rhs_in + 16)) || *(int*)((sbyte*)self + 16) == *(int*)((sbyte*)r_rhs_in + 16) && *(double*)((sbyte*)self + 24) > *(double*)((sbyte*)r_rhs_in + 24))))))
		{
			isGreater = true;
		}
		else
		{
			isGreater = false;
		}
		return isGreater;
	}
	/// <summary>
	/// Default constructor for c_datetime: resets through jpq by treating self as the base layout,
	/// which requires c_datetime to begin with that layout.
	/// </summary>
	internal static unsafe c_datetime* jpx(c_datetime* self)
	{
		c_datetime* result = null;
		jpq((c_datetime_base*)self);
		result = self;
		return result;
	}
	/// <summary>
	/// Converts the text with fkq and returns whatever the jpz overload taking fkq's result
	/// returns.
	/// </summary>
	internal static unsafe c_datetime* jpz(c_datetime* self, ge* text)
	{
		c_datetime* result = jpz(self, fkq(text));
		return result;
	}
	/// <summary>
	/// Equality for c_datetime is exactly jpr on the base layout, so the offset 32 and 36 fields
	/// are ignored here too.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joo(c_datetime* r_lhs_in, c_datetime* r_rhs_in)
	{
		bool isEqual = default;
		isEqual = jpr((c_datetime_base*)r_lhs_in, (c_datetime_base*)r_rhs_in);
		return isEqual;
	}
	/// <summary>
	/// Inequality, the negation of joo.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jop(c_datetime* r_lhs_in, c_datetime* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	/// <summary>
	/// Greater-than via jps with the operands kept in order, so r_lhs_in is the side tested for
	/// being larger.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joq(c_datetime* r_lhs_in, c_datetime* r_rhs_in)
	{
		bool isGreater = default;
		isGreater = jps((c_datetime_base*)r_lhs_in, (c_datetime_base*)r_rhs_in);
		return isGreater;
	}
	/// <summary>
	/// Greater-or-equal, built as equal-or-greater from joo and joq. joq runs only when the values
	/// are not equal.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jor(c_datetime* r_lhs_in, c_datetime* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)) && !(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 0;
		}
		else
		{
			flag = 1;
		}
		bool result = ((flag) != 0);
		return result;
	}
	/// <summary>
	/// Less-than, obtained as neither equal nor greater. This relies on jpr and jps agreeing on
	/// which fields count.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jos(c_datetime* r_lhs_in, c_datetime* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)) && !(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	/// <summary>
	/// Less-or-equal, the negation of joq alone.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jot(c_datetime* r_lhs_in, c_datetime* r_rhs_in)
	{
		int flag = default;
		if (!(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	/// <summary>
	/// Default constructor for c_time, the same jpq reset through the base cast as the other typed
	/// constructors.
	/// </summary>
	internal static unsafe c_time* jqb(c_time* self)
	{
		c_time* result = null;
		jpq((c_datetime_base*)self);
		result = self;
		return result;
	}
	/// <summary>
	/// Text constructor for c_time: passes fkq's result to the other jqd overload.
	/// </summary>
	internal static unsafe c_time* jqd(c_time* self, ge* text)
	{
		c_time* result = jqd(self, fkq(text));
		return result;
	}
	/// <summary>
	/// c_time comparisons mirror the c_datetime set exactly, all resting on jpr and jps over the
	/// shared layout.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joo(c_time* r_lhs_in, c_time* r_rhs_in)
	{
		bool isEqual = default;
		isEqual = jpr((c_datetime_base*)r_lhs_in, (c_datetime_base*)r_rhs_in);
		return isEqual;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jop(c_time* r_lhs_in, c_time* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joq(c_time* r_lhs_in, c_time* r_rhs_in)
	{
		bool isGreater = default;
		isGreater = jps((c_datetime_base*)r_lhs_in, (c_datetime_base*)r_rhs_in);
		return isGreater;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jor(c_time* r_lhs_in, c_time* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)) && !(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 0;
		}
		else
		{
			flag = 1;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jos(c_time* r_lhs_in, c_time* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)) && !(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jot(c_time* r_lhs_in, c_time* r_rhs_in)
	{
		int flag = default;
		if (!(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	/// <summary>
	/// Default constructor for c_date, reset through jpq.
	/// </summary>
	internal static unsafe c_date* jqf(c_date* self)
	{
		c_date* result = null;
		jpq((c_datetime_base*)self);
		result = self;
		return result;
	}
	/// <summary>
	/// Text constructor for c_date, routed through fkq to the other jqh overload.
	/// </summary>
	internal static unsafe c_date* jqh(c_date* self, ge* text)
	{
		c_date* result = jqh(self, fkq(text));
		return result;
	}
	/// <summary>
	/// c_date equality via jpr; the ordering operators below derive from this and jps in the same
	/// way as for c_datetime.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joo(c_date* r_lhs_in, c_date* r_rhs_in)
	{
		bool isEqual = default;
		isEqual = jpr((c_datetime_base*)r_lhs_in, (c_datetime_base*)r_rhs_in);
		return isEqual;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jop(c_date* r_lhs_in, c_date* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joq(c_date* r_lhs_in, c_date* r_rhs_in)
	{
		bool isGreater = default;
		isGreater = jps((c_datetime_base*)r_lhs_in, (c_datetime_base*)r_rhs_in);
		return isGreater;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jor(c_date* r_lhs_in, c_date* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)) && !(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 0;
		}
		else
		{
			flag = 1;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jos(c_date* r_lhs_in, c_date* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)) && !(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jot(c_date* r_lhs_in, c_date* r_rhs_in)
	{
		int flag = default;
		if (!(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	/// <summary>
	/// Default constructor for c_gyearmonth, reset through jpq.
	/// </summary>
	internal static unsafe c_gyearmonth* jqj(c_gyearmonth* self)
	{
		c_gyearmonth* result = null;
		jpq((c_datetime_base*)self);
		result = self;
		return result;
	}
	/// <summary>
	/// Text constructor for c_gyearmonth via fkq and the other jql overload.
	/// </summary>
	internal static unsafe c_gyearmonth* jql(c_gyearmonth* self, ge* text)
	{
		c_gyearmonth* result = jql(self, fkq(text));
		return result;
	}
	/// <summary>
	/// c_gyearmonth comparisons use the full base layout, so every field jpr and jps read takes
	/// part, whichever of them this type fills.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joo(c_gyearmonth* r_lhs_in, c_gyearmonth* r_rhs_in)
	{
		bool isEqual = default;
		isEqual = jpr((c_datetime_base*)r_lhs_in, (c_datetime_base*)r_rhs_in);
		return isEqual;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jop(c_gyearmonth* r_lhs_in, c_gyearmonth* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joq(c_gyearmonth* r_lhs_in, c_gyearmonth* r_rhs_in)
	{
		bool isGreater = default;
		isGreater = jps((c_datetime_base*)r_lhs_in, (c_datetime_base*)r_rhs_in);
		return isGreater;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jor(c_gyearmonth* r_lhs_in, c_gyearmonth* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)) && !(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 0;
		}
		else
		{
			flag = 1;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jos(c_gyearmonth* r_lhs_in, c_gyearmonth* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)) && !(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jot(c_gyearmonth* r_lhs_in, c_gyearmonth* r_rhs_in)
	{
		int flag = default;
		if (!(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	/// <summary>
	/// Default constructor for c_gyear, reset through jpq.
	/// </summary>
	internal static unsafe c_gyear* jqn(c_gyear* self)
	{
		c_gyear* result = null;
		jpq((c_datetime_base*)self);
		result = self;
		return result;
	}
	/// <summary>
	/// Text constructor for c_gyear via fkq and the other jqp overload.
	/// </summary>
	internal static unsafe c_gyear* jqp(c_gyear* self, ge* text)
	{
		c_gyear* result = jqp(self, fkq(text));
		return result;
	}
	/// <summary>
	/// c_gyear equality and ordering follow the same jpr and jps scheme.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joo(c_gyear* r_lhs_in, c_gyear* r_rhs_in)
	{
		bool isEqual = default;
		isEqual = jpr((c_datetime_base*)r_lhs_in, (c_datetime_base*)r_rhs_in);
		return isEqual;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jop(c_gyear* r_lhs_in, c_gyear* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joq(c_gyear* r_lhs_in, c_gyear* r_rhs_in)
	{
		bool isGreater = default;
		isGreater = jps((c_datetime_base*)r_lhs_in, (c_datetime_base*)r_rhs_in);
		return isGreater;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jor(c_gyear* r_lhs_in, c_gyear* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)) && !(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 0;
		}
		else
		{
			flag = 1;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jos(c_gyear* r_lhs_in, c_gyear* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)) && !(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jot(c_gyear* r_lhs_in, c_gyear* r_rhs_in)
	{
		int flag = default;
		if (!(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	/// <summary>
	/// Default constructor for c_gmonthday, reset through jpq.
	/// </summary>
	internal static unsafe c_gmonthday* jqr(c_gmonthday* self)
	{
		c_gmonthday* result = null;
		jpq((c_datetime_base*)self);
		result = self;
		return result;
	}
	/// <summary>
	/// Text constructor for c_gmonthday via fkq and the other jqt overload.
	/// </summary>
	internal static unsafe c_gmonthday* jqt(c_gmonthday* self, ge* text)
	{
		c_gmonthday* result = jqt(self, fkq(text));
		return result;
	}
	/// <summary>
	/// c_gmonthday comparisons follow the same jpr and jps scheme.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joo(c_gmonthday* r_lhs_in, c_gmonthday* r_rhs_in)
	{
		bool isEqual = default;
		isEqual = jpr((c_datetime_base*)r_lhs_in, (c_datetime_base*)r_rhs_in);
		return isEqual;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jop(c_gmonthday* r_lhs_in, c_gmonthday* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joq(c_gmonthday* r_lhs_in, c_gmonthday* r_rhs_in)
	{
		bool isGreater = default;
		isGreater = jps((c_datetime_base*)r_lhs_in, (c_datetime_base*)r_rhs_in);
		return isGreater;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jor(c_gmonthday* r_lhs_in, c_gmonthday* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)) && !(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 0;
		}
		else
		{
			flag = 1;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jos(c_gmonthday* r_lhs_in, c_gmonthday* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)) && !(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jot(c_gmonthday* r_lhs_in, c_gmonthday* r_rhs_in)
	{
		int flag = default;
		if (!(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	/// <summary>
	/// Default constructor for c_gday, reset through jpq.
	/// </summary>
	internal static unsafe c_gday* jqv(c_gday* self)
	{
		c_gday* result = null;
		jpq((c_datetime_base*)self);
		result = self;
		return result;
	}
	/// <summary>
	/// Text constructor for c_gday via fkq and the other jqx overload.
	/// </summary>
	internal static unsafe c_gday* jqx(c_gday* self, ge* text)
	{
		c_gday* result = jqx(self, fkq(text));
		return result;
	}
	/// <summary>
	/// c_gday comparisons follow the same jpr and jps scheme.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joo(c_gday* r_lhs_in, c_gday* r_rhs_in)
	{
		bool isEqual = default;
		isEqual = jpr((c_datetime_base*)r_lhs_in, (c_datetime_base*)r_rhs_in);
		return isEqual;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jop(c_gday* r_lhs_in, c_gday* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joq(c_gday* r_lhs_in, c_gday* r_rhs_in)
	{
		bool isGreater = default;
		isGreater = jps((c_datetime_base*)r_lhs_in, (c_datetime_base*)r_rhs_in);
		return isGreater;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jor(c_gday* r_lhs_in, c_gday* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)) && !(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 0;
		}
		else
		{
			flag = 1;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jos(c_gday* r_lhs_in, c_gday* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)) && !(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jot(c_gday* r_lhs_in, c_gday* r_rhs_in)
	{
		int flag = default;
		if (!(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	/// <summary>
	/// Default constructor for c_gmonth, reset through jpq.
	/// </summary>
	internal static unsafe c_gmonth* jqz(c_gmonth* self)
	{
		c_gmonth* result = null;
		jpq((c_datetime_base*)self);
		result = self;
		return result;
	}
	/// <summary>
	/// Text constructor for c_gmonth via fkq and the other jrb overload.
	/// </summary>
	internal static unsafe c_gmonth* jrb(c_gmonth* self, ge* text)
	{
		c_gmonth* result = jrb(self, fkq(text));
		return result;
	}
	/// <summary>
	/// c_gmonth comparisons follow the same jpr and jps scheme as every other typed set in this
	/// class.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joo(c_gmonth* r_lhs_in, c_gmonth* r_rhs_in)
	{
		bool isEqual = default;
		isEqual = jpr((c_datetime_base*)r_lhs_in, (c_datetime_base*)r_rhs_in);
		return isEqual;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jop(c_gmonth* r_lhs_in, c_gmonth* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool joq(c_gmonth* r_lhs_in, c_gmonth* r_rhs_in)
	{
		bool isGreater = default;
		isGreater = jps((c_datetime_base*)r_lhs_in, (c_datetime_base*)r_rhs_in);
		return isGreater;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jor(c_gmonth* r_lhs_in, c_gmonth* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)) && !(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 0;
		}
		else
		{
			flag = 1;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jos(c_gmonth* r_lhs_in, c_gmonth* r_rhs_in)
	{
		int flag = default;
		if (!(joo(r_lhs_in, r_rhs_in)) && !(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jot(c_gmonth* r_lhs_in, c_gmonth* r_rhs_in)
	{
		int flag = default;
		if (!(joq(r_lhs_in, r_rhs_in)))
		{
			flag = 1;
		}
		else
		{
			flag = 0;
		}
		bool result = ((flag) != 0);
		return result;
	}
	/// <summary>
	/// Assignment from another c_binary: both pointers are treated as jk and handed to grr, and
	/// self is returned so assignments can chain.
	/// </summary>
	[SpecialName]
	internal static unsafe c_binary* jnj(c_binary* self, c_binary* r_v_in)
	{
		grr((jk*)self, (jk*)r_v_in);
		return self;
	}
	/// <summary>
	/// Assigns from a raw byte span. jud receives the start pointer and one past the end, so a
	/// len_in of 0 passes an empty range.
	/// </summary>
	internal static unsafe c_binary* jnj(c_binary* self, byte* p_v_in, uint len_in)
	{
		jud((jk*)self, p_v_in, p_v_in + len_in);
		return self;
	}
	/// <summary>
	/// Passes both buffers, viewed as jk, to jtb and returns nothing.
	/// </summary>
	internal static unsafe void jre(c_binary* self, c_binary* r_v_in)
	{
		jtb((jk*)self, (jk*)r_v_in);
	}
	/// <summary>
	/// Checks that text is an even-length run of hex characters. An empty input has even length and
	/// skips the loop, so it returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool jrf(ge* r_v_in)
	{
		int index = 0;
		int ch = default;
		bool isDigit = default;
		bool result = default;
		// Parity test on the count from fko; for example, a three-character input fails here
		// before any character is read.
		if (((int)fko(r_v_in) % 2) != 0)
		{
			result = false;
		}
		else
		{
			index = 0;
			while (true)
			{
				if (!((uint)(index) < fko(r_v_in)))
				{
					break;
				}
				// Reads the character at the current index through gry on every pass, using the
				// same count from fko as the loop bound.
				ch = *gry(r_v_in, (uint)(index));
				isDigit = hrt(ch);
				if (!(isDigit))
				{
					// A character hrt rejects must still fall in 97 to 102 ('a' to 'f') or 65 to
					// 70 ('A' to 'F'). For example, 'g' (103) returns false at once.
					if (ch < 97 || ch > 102)
					{
						if (ch < 65 || ch > 70)
						{
							return false;
						}
					}
				}
				// The index advances through uint to match the unsigned comparison against fko at
				// the top of the loop.
				index = (int)((uint)index + 1U);
			}
			result = true;
		}
		return result;
	}
}

/*
 * Works directly on raw native memory layouts through pointers. It covers equality tests for
 * optional-style wrappers, reset and accessor helpers that reinterpret a struct pointer as its
 * first field, and pointer-triple and small-string helpers that read fields at fixed byte offsets.
 * The equality tests mark a side as populated either by a nonzero int at offset 4 or by a presence
 * byte at a fixed offset, and call the payload comparison only when both sides are populated. The
 * string helpers choose between an inline buffer and a heap pointer by comparing the capacity
 * field with a threshold: 16 for byte strings and 8 for two-byte-character strings. Nothing checks
 * that a pointer really has the layout its offsets assume, so every caller must pass correctly
 * shaped memory.
 */
using System.Runtime.InteropServices;

unsafe partial class Module1
{
	/// <summary>
	/// Treats each side as empty when its int at offset 4 is zero. Two empty sides are equal, and
	/// an empty side never equals a populated one. Two populated sides are equal exactly when dxl
	/// returns true for their two ints. For example, self 5 and rhs 0 give false without calling
	/// dxl.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fmh(lmx.im* self, lmx.im* r_rhs_in)
	{
		bool selfEmpty;
		if (*(int*)((byte*)self + 4) == 0)
		{
			selfEmpty = true;
		}
		else
		{
			selfEmpty = false;
		}
		bool rhsEmpty;
		if (*(int*)((byte*)r_rhs_in + 4) == 0)
		{
			rhsEmpty = true;
		}
		else
		{
			rhsEmpty = false;
		}
		bool sameState = selfEmpty == rhsEmpty;
		bool result;
		// Since both sides are in the same state here, checking only self's int is enough to tell
		// whether both are populated.
		if (sameState)
		{
			if (*(int*)((byte*)self + 4) != 0)
			{
				bool equal = dxl(*(int*)((byte*)self + 4), *(int*)((byte*)r_rhs_in + 4));
				result = equal;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Passes the object together with its own offset-4 int to fmg, so the int is read before fmg
	/// runs.
	/// </summary>
	internal static void fmi(lmx.im* self)
	{
		fmg((lmx.mu*)self, *(int*)((byte*)self + 4));
	}

	/// <summary>
	/// The offset-4 int is zeroed only after fqp returns, which leaves the object in the state that
	/// fmh and the sibling tests treat as empty.
	/// </summary>
	internal static lmx.im* fmj(lmx.im* self)
	{
		fqp((lmx.nr*)self);
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	/// <summary>
	/// Overwrites the first 4 bytes with brv and returns the same pointer so calls can be chained.
	/// </summary>
	internal static lmx.mv* fml(lmx.mv* self)
	{
		*(int*)self = brv;
		return self;
	}

	/// <summary>
	/// Uses the same empty/populated rule as fmh, with dws comparing the two offset-4 ints when
	/// both are nonzero.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fmm(lmx.io* self, lmx.io* r_rhs_in)
	{
		bool selfEmpty;
		if (*(int*)((byte*)self + 4) == 0)
		{
			selfEmpty = true;
		}
		else
		{
			selfEmpty = false;
		}
		bool rhsEmpty;
		if (*(int*)((byte*)r_rhs_in + 4) == 0)
		{
			rhsEmpty = true;
		}
		else
		{
			rhsEmpty = false;
		}
		bool sameState = selfEmpty == rhsEmpty;
		bool result;
		if (sameState)
		{
			if (*(int*)((byte*)self + 4) != 0)
			{
				bool equal = dws(*(int*)((byte*)self + 4), *(int*)((byte*)r_rhs_in + 4));
				result = equal;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal static lmx.mw* fmo(lmx.mw* self)
	{
		*(int*)self = brw;
		return self;
	}

	/// <summary>
	/// Uses the same rule as fmh, with dvz as the payload comparison.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fmp(lmx.ip* self, lmx.ip* r_rhs_in)
	{
		bool selfEmpty;
		if (*(int*)((byte*)self + 4) == 0)
		{
			selfEmpty = true;
		}
		else
		{
			selfEmpty = false;
		}
		bool rhsEmpty;
		if (*(int*)((byte*)r_rhs_in + 4) == 0)
		{
			rhsEmpty = true;
		}
		else
		{
			rhsEmpty = false;
		}
		bool sameState = selfEmpty == rhsEmpty;
		bool result;
		if (sameState)
		{
			if (*(int*)((byte*)self + 4) != 0)
			{
				bool equal = dvz(*(int*)((byte*)self + 4), *(int*)((byte*)r_rhs_in + 4));
				result = equal;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal static lmx.mx* fmr(lmx.mx* self)
	{
		*(int*)self = brx;
		return self;
	}

	/// <summary>
	/// Uses the same rule as fmh, with dvb as the payload comparison.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fms(lmx.iq* self, lmx.iq* r_rhs_in)
	{
		bool selfEmpty;
		if (*(int*)((byte*)self + 4) == 0)
		{
			selfEmpty = true;
		}
		else
		{
			selfEmpty = false;
		}
		bool rhsEmpty;
		if (*(int*)((byte*)r_rhs_in + 4) == 0)
		{
			rhsEmpty = true;
		}
		else
		{
			rhsEmpty = false;
		}
		bool sameState = selfEmpty == rhsEmpty;
		bool result;
		if (sameState)
		{
			if (*(int*)((byte*)self + 4) != 0)
			{
				bool equal = dvb(*(int*)((byte*)self + 4), *(int*)((byte*)r_rhs_in + 4));
				result = equal;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Here presence is a byte at offset 24 and the bytes are compared raw, so two different
	/// nonzero presence bytes count as a mismatch. The first 24 bytes are compared by ftt only when
	/// both sides are present.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fmt(lmx.ir* self, lmx.ir* r_rhs_in)
	{
		byte selfPresent = *((byte*)self + 24);
		byte rhsPresent = *((byte*)r_rhs_in + 24);
		bool sameState = selfPresent == rhsPresent;
		bool result;
		if (sameState)
		{
			if (*((byte*)self + 24) != 0)
			{
				bool equal = ftt((lmx.lj*)self, (lmx.lj*)r_rhs_in);
				result = equal;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Presence is a byte at offset 4, just after a 4-byte payload that frt compares as lmx.my.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fmu(lmx.it* self, lmx.it* r_rhs_in)
	{
		byte selfPresent = *((byte*)self + 4);
		byte rhsPresent = *((byte*)r_rhs_in + 4);
		bool sameState = selfPresent == rhsPresent;
		bool result;
		if (sameState)
		{
			if (*((byte*)self + 4) != 0)
			{
				bool equal = frt((lmx.my*)self, (lmx.my*)r_rhs_in);
				result = equal;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Returns the object's own address retyped as an int pointer, because the payload sits at
	/// offset 0. klb below does the same.
	/// </summary>
	internal static int* fmv(lmx.my* self)
	{
		int* value = (int*)self;
		return value;
	}

	internal static int* klb(lmx.my* self)
	{
		int* value = (int*)self;
		return value;
	}

	/// <summary>
	/// Forwards both payload addresses to gab without reading or changing them here.
	/// </summary>
	internal static void fmw(lmx.my* self, lmx.my* r_rhs_in)
	{
		gab((int*)self, (int*)r_rhs_in);
	}

	/// <summary>
	/// Zeroes the 4-byte payload in place and returns self.
	/// </summary>
	internal static lmx.my* fmx(lmx.my* self)
	{
		*(int*)self = 0;
		return self;
	}

	/// <summary>
	/// Uses the same rule as fmh, with dqn as the payload comparison.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fmz(lmx.iu* self, lmx.iu* r_rhs_in)
	{
		bool selfEmpty;
		if (*(int*)((byte*)self + 4) == 0)
		{
			selfEmpty = true;
		}
		else
		{
			selfEmpty = false;
		}
		bool rhsEmpty;
		if (*(int*)((byte*)r_rhs_in + 4) == 0)
		{
			rhsEmpty = true;
		}
		else
		{
			rhsEmpty = false;
		}
		bool sameState = selfEmpty == rhsEmpty;
		bool result;
		if (sameState)
		{
			if (*(int*)((byte*)self + 4) != 0)
			{
				bool equal = dqn(*(int*)((byte*)self + 4), *(int*)((byte*)r_rhs_in + 4));
				result = equal;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal static void fna(lmx.iu* self)
	{
		fmy((lmx.mz*)self, *(int*)((byte*)self + 4));
	}

	/// <summary>
	/// Calls fqq on the whole object before zeroing the offset-4 int, the same order fmj uses.
	/// </summary>
	internal static lmx.iu* fnb(lmx.iu* self)
	{
		fqq((lmx.ns*)self);
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	/// <summary>
	/// Uses the same rule as fmh, with dqz as the payload comparison.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fnd(lmx.iv* self, lmx.iv* r_rhs_in)
	{
		bool selfEmpty;
		if (*(int*)((byte*)self + 4) == 0)
		{
			selfEmpty = true;
		}
		else
		{
			selfEmpty = false;
		}
		bool rhsEmpty;
		if (*(int*)((byte*)r_rhs_in + 4) == 0)
		{
			rhsEmpty = true;
		}
		else
		{
			rhsEmpty = false;
		}
		bool sameState = selfEmpty == rhsEmpty;
		bool result;
		if (sameState)
		{
			if (*(int*)((byte*)self + 4) != 0)
			{
				bool equal = dqz(*(int*)((byte*)self + 4), *(int*)((byte*)r_rhs_in + 4));
				result = equal;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal static void fne(lmx.iv* self)
	{
		fnc((lmx.na*)self, *(int*)((byte*)self + 4));
	}

	internal static lmx.iv* fnf(lmx.iv* self)
	{
		fqr((lmx.nt*)self);
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal static lmx.nb* fnh(lmx.nb* self)
	{
		*(int*)self = bry;
		return self;
	}

	/// <summary>
	/// Uses the same rule as fmh, with dru as the payload comparison.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fni(lmx.iw* self, lmx.iw* r_rhs_in)
	{
		bool selfEmpty;
		if (*(int*)((byte*)self + 4) == 0)
		{
			selfEmpty = true;
		}
		else
		{
			selfEmpty = false;
		}
		bool rhsEmpty;
		if (*(int*)((byte*)r_rhs_in + 4) == 0)
		{
			rhsEmpty = true;
		}
		else
		{
			rhsEmpty = false;
		}
		bool sameState = selfEmpty == rhsEmpty;
		bool result;
		if (sameState)
		{
			if (*(int*)((byte*)self + 4) != 0)
			{
				bool equal = dru(*(int*)((byte*)self + 4), *(int*)((byte*)r_rhs_in + 4));
				result = equal;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Calls fld first, then zeroes the offset-4 int so the object tests as empty in fni.
	/// </summary>
	internal static lmx.iw* fgw(lmx.iw* self)
	{
		fld((lmx.lk*)self);
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	/// <summary>
	/// The container lives at offset 4 of the object, and its count comes from fsn.
	/// </summary>
	internal static uint fnj(lmx.iy* self)
	{
		uint count = fsn((std.nc*)((byte*)self + 4));
		return count;
	}

	/// <summary>
	/// fsk returns the address of a slot holding an element pointer. That slot is dereferenced
	/// once, so the caller gets the element pointer itself. fnn and fno do the same with an index,
	/// through fsl and fsm.
	/// </summary>
	internal static _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* fnm(lmx.iy* self)
	{
		_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* item = *(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType**)fsk((std.nc*)((byte*)self + 4));
		return item;
	}

	internal static _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* fnn(lmx.iy* self, uint index_in)
	{
		_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* item = *(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType**)fsl((std.nc*)((byte*)self + 4), index_in);
		return item;
	}

	internal static _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* fno(lmx.iy* self, uint index_in)
	{
		_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* item = *(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType**)fsm((std.nc*)((byte*)self + 4), index_in);
		return item;
	}

	/// <summary>
	/// Hands only the offset-4 containers of both objects to fsh. The first 4 bytes are not passed.
	/// </summary>
	internal static void fnt(lmx.iy* self, lmx.iy* r_rhs_in)
	{
		fsh((std.nc*)((byte*)self + 4), (std.nc*)((byte*)r_rhs_in + 4));
	}

	/// <summary>
	/// Runs fqs on the base part first and fss on the offset-4 container second, then returns self.
	/// </summary>
	internal static lmx.iy* fnu(lmx.iy* self)
	{
		fqs((lmx.nu*)self);
		fss((std.nc*)((byte*)self + 4));
		return self;
	}

	internal static void fnw(std.nc* self)
	{
		fsg(self);
	}

	/// <summary>
	/// Retypes both operands as lmx.iy, so fsf compares them with that layout.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fnx(lmx.hn* self, lmx.hn* r_rhs_in)
	{
		bool equal = fsf((lmx.iy*)self, (lmx.iy*)r_rhs_in);
		return equal;
	}

	/// <summary>
	/// Uses the same rule as fmh, with dqt as the payload comparison.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fnz(lmx.iz* self, lmx.iz* r_rhs_in)
	{
		bool selfEmpty;
		if (*(int*)((byte*)self + 4) == 0)
		{
			selfEmpty = true;
		}
		else
		{
			selfEmpty = false;
		}
		bool rhsEmpty;
		if (*(int*)((byte*)r_rhs_in + 4) == 0)
		{
			rhsEmpty = true;
		}
		else
		{
			rhsEmpty = false;
		}
		bool sameState = selfEmpty == rhsEmpty;
		bool result;
		if (sameState)
		{
			if (*(int*)((byte*)self + 4) != 0)
			{
				bool equal = dqt(*(int*)((byte*)self + 4), *(int*)((byte*)r_rhs_in + 4));
				result = equal;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal static void foa(lmx.iz* self)
	{
		fny((lmx.nd*)self, *(int*)((byte*)self + 4));
	}

	internal static lmx.iz* fob(lmx.iz* self)
	{
		fqt((lmx.nv*)self);
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	/// <summary>
	/// Presence is the byte at offset 1, after a one-byte payload that fsu compares.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool foc(lmx.ja* self, lmx.ja* r_rhs_in)
	{
		byte selfPresent = *((byte*)self + 1);
		byte rhsPresent = *((byte*)r_rhs_in + 1);
		bool sameState = selfPresent == rhsPresent;
		bool result;
		if (sameState)
		{
			if (*((byte*)self + 1) != 0)
			{
				bool equal = fsu((lmx.ne*)self, (lmx.ne*)r_rhs_in);
				result = equal;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal static byte* fod(lmx.ne* self)
	{
		byte* value = (byte*)self;
		return value;
	}

	internal static byte* kld(lmx.ne* self)
	{
		byte* value = (byte*)self;
		return value;
	}

	internal static void foe(lmx.ne* self, lmx.ne* r_rhs_in)
	{
		gbt((byte*)self, (byte*)r_rhs_in);
	}

	/// <summary>
	/// Clears only the first byte, the payload, and leaves the presence byte at offset 1 unchanged.
	/// </summary>
	internal static lmx.ne* fof(lmx.ne* self)
	{
		*(sbyte*)self = 0;
		return self;
	}

	/// <summary>
	/// Presence is the byte at offset 8, right after an 8-byte double payload compared by fsv.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fog(lmx.jb* self, lmx.jb* r_rhs_in)
	{
		byte selfPresent = *((byte*)self + 8);
		byte rhsPresent = *((byte*)r_rhs_in + 8);
		bool sameState = selfPresent == rhsPresent;
		bool result;
		if (sameState)
		{
			if (*((byte*)self + 8) != 0)
			{
				bool equal = fsv((lmx.nf*)self, (lmx.nf*)r_rhs_in);
				result = equal;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal static double* foh(lmx.nf* self)
	{
		double* value = (double*)self;
		return value;
	}

	internal static double* kle(lmx.nf* self)
	{
		double* value = (double*)self;
		return value;
	}

	internal static void foi(lmx.nf* self, lmx.nf* r_rhs_in)
	{
		gbu((double*)self, (double*)r_rhs_in);
	}

	/// <summary>
	/// Writes 0.0 over the 8-byte payload and returns self.
	/// </summary>
	internal static lmx.nf* foj(lmx.nf* self)
	{
		*(double*)self = 0d;
		return self;
	}

	/// <summary>
	/// Has the same shape as fnj, but the offset-4 container is handed to the ftm routine.
	/// </summary>
	internal static uint fok(lmx.jd* self)
	{
		uint count = ftm((std.ng*)((byte*)self + 4));
		return count;
	}

	/// <summary>
	/// Dereferences the slot returned by ftj to yield the element pointer. foo and fop do the same
	/// through ftk and ftl.
	/// </summary>
	internal static _gandalf.CsequenceBlockType.CInnersequenceBlockType* fon(lmx.jd* self)
	{
		_gandalf.CsequenceBlockType.CInnersequenceBlockType* item = *(_gandalf.CsequenceBlockType.CInnersequenceBlockType**)ftj((std.ng*)((byte*)self + 4));
		return item;
	}

	internal static _gandalf.CsequenceBlockType.CInnersequenceBlockType* foo(lmx.jd* self, uint index_in)
	{
		_gandalf.CsequenceBlockType.CInnersequenceBlockType* item = *(_gandalf.CsequenceBlockType.CInnersequenceBlockType**)ftk((std.ng*)((byte*)self + 4), index_in);
		return item;
	}

	internal static _gandalf.CsequenceBlockType.CInnersequenceBlockType* fop(lmx.jd* self, uint index_in)
	{
		_gandalf.CsequenceBlockType.CInnersequenceBlockType* item = *(_gandalf.CsequenceBlockType.CInnersequenceBlockType**)ftl((std.ng*)((byte*)self + 4), index_in);
		return item;
	}

	internal static void fov(lmx.jd* self, lmx.jd* r_rhs_in)
	{
		ftg((std.ng*)((byte*)self + 4), (std.ng*)((byte*)r_rhs_in + 4));
	}

	/// <summary>
	/// Runs fqu on the base first and ftr on the offset-4 container second.
	/// </summary>
	internal static lmx.jd* fow(lmx.jd* self)
	{
		fqu((lmx.nw*)self);
		ftr((std.ng*)((byte*)self + 4));
		return self;
	}

	internal static void foy(std.ng* self)
	{
		ftf(self);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool foz(lmx.hf* self, lmx.hf* r_rhs_in)
	{
		bool equal = fte((lmx.jd*)self, (lmx.jd*)r_rhs_in);
		return equal;
	}

	/// <summary>
	/// Presence is the byte at offset 1, after a one-byte bool payload compared by fts.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fpa(lmx.je* self, lmx.je* r_rhs_in)
	{
		byte selfPresent = *((byte*)self + 1);
		byte rhsPresent = *((byte*)r_rhs_in + 1);
		bool sameState = selfPresent == rhsPresent;
		bool result;
		if (sameState)
		{
			if (*((byte*)self + 1) != 0)
			{
				bool equal = fts((lmx.nh*)self, (lmx.nh*)r_rhs_in);
				result = equal;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal static bool* fpb(lmx.nh* self)
	{
		bool* value = (bool*)self;
		return value;
	}

	internal static bool* klg(lmx.nh* self)
	{
		bool* value = (bool*)self;
		return value;
	}

	internal static void fpc(lmx.nh* self, lmx.nh* r_rhs_in)
	{
		gbe((bool*)self, (bool*)r_rhs_in);
	}

	/// <summary>
	/// Clears the bool payload byte and leaves the presence byte alone.
	/// </summary>
	internal static lmx.nh* fpd(lmx.nh* self)
	{
		*(sbyte*)self = 0;
		return self;
	}

	/// <summary>
	/// Has the same layout and logic as fmt: a presence byte at 24 and ftt over the first 24 bytes.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fpe(lmx.jf* self, lmx.jf* r_rhs_in)
	{
		byte selfPresent = *((byte*)self + 24);
		byte rhsPresent = *((byte*)r_rhs_in + 24);
		bool sameState = selfPresent == rhsPresent;
		bool result;
		if (sameState)
		{
			if (*((byte*)self + 24) != 0)
			{
				bool equal = ftt((lmx.lj*)self, (lmx.lj*)r_rhs_in);
				result = equal;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	internal static std.ge* fpf(lmx.lj* self)
	{
		std.ge* value = (std.ge*)self;
		return value;
	}

	internal static std.ge* klh(lmx.lj* self)
	{
		std.ge* value = (std.ge*)self;
		return value;
	}

	internal static void fpg(lmx.lj* self, lmx.lj* r_rhs_in)
	{
		gbv((std.ge*)self, (std.ge*)r_rhs_in);
	}

	/// <summary>
	/// Calls fku on the embedded string at offset 0 and returns self.
	/// </summary>
	internal static lmx.lj* flg(lmx.lj* self)
	{
		fku((std.ge*)self);
		return self;
	}

	/// <summary>
	/// The storage from kme holds three pointer slots 4 bytes apart (first, last, end), so these
	/// offsets assume 4-byte pointers. This helper returns the end slot at +8.
	/// </summary>
	internal static lmx.s_namesapace_context_item** fpi(std.nl* self)
	{
		lmx.s_namesapace_context_item** end = (lmx.s_namesapace_context_item**)((byte*)kme(self) + 8);
		return end;
	}

	/// <summary>
	/// fpj and fpk read the last and first slots through fua, while klj and klk read them through
	/// kme.
	/// </summary>
	internal static lmx.s_namesapace_context_item** fpj(std.nl* self)
	{
		lmx.s_namesapace_context_item** last = (lmx.s_namesapace_context_item**)((byte*)fua(self) + 4);
		return last;
	}

	internal static lmx.s_namesapace_context_item** klj(std.nl* self)
	{
		lmx.s_namesapace_context_item** last = (lmx.s_namesapace_context_item**)((byte*)kme(self) + 4);
		return last;
	}

	internal static lmx.s_namesapace_context_item** fpk(std.nl* self)
	{
		lmx.s_namesapace_context_item** first = (lmx.s_namesapace_context_item**)fua(self);
		return first;
	}

	internal static lmx.s_namesapace_context_item** klk(std.nl* self)
	{
		lmx.s_namesapace_context_item** first = (lmx.s_namesapace_context_item**)kme(self);
		return first;
	}

	internal static std.nj* fpl(std.nl* self)
	{
		std.nj* allocator = ftu((std.ox*)self);
		return allocator;
	}

	internal static std.nj* kll(std.nl* self)
	{
		std.nj* allocator = kmd((std.ox*)self);
		return allocator;
	}

	/// <summary>
	/// Acts only when the first pointer is set. Before the three slots are cleared, fty receives
	/// the allocator, the first pointer and the capacity in 48-byte elements. For example, end
	/// minus first of 480 bytes gives a count of 10. Nulling afterwards makes a second call do
	/// nothing.
	/// </summary>
	internal static void fpn(std.jh* self)
	{
		if (*klk((std.nl*)self) != null)
		{
			fub((std.nl*)self);
			fuc(self, *klk((std.nl*)self), *klj((std.nl*)self));
			fty(kll((std.nl*)self), *klk((std.nl*)self), (uint)(((byte*)*fpi((std.nl*)self) - (byte*)*klk((std.nl*)self)) / 48));
			*klk((std.nl*)self) = null;
			*klj((std.nl*)self) = null;
			*fpi((std.nl*)self) = null;
		}
	}

	/// <summary>
	/// Clears all three slots first, so the container starts empty even if allocation is skipped. A
	/// capacity of 0 returns false. A capacity above fpp's maximum goes to fpm.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fpo(std.jh* self, uint _Capacity)
	{
		*klk((std.nl*)self) = null;
		*klj((std.nl*)self) = null;
		*fpi((std.nl*)self) = null;
		bool allocated;
		if (_Capacity == 0u)
		{
			allocated = false;
		}
		else
		{
			if (fpp(self) < _Capacity)
			{
				fpm(self);
			}
			else
			{
				*klk((std.nl*)self) = ftz(kll((std.nl*)self), _Capacity);
				*klj((std.nl*)self) = *klk((std.nl*)self);
				*fpi((std.nl*)self) = (lmx.s_namesapace_context_item*)((byte*)*klk((std.nl*)self) + (int)_Capacity * 48);
			}
			// This is also reached after fpm if fpm returns, so a true result does not by itself
			// show that the slots were filled.
			allocated = true;
		}
		return allocated;
	}

	/// <summary>
	/// Gets the maximum element count from ftx, using the allocator and an empty _Nil tag.
	/// </summary>
	internal static uint fpp(std.jh* self)
	{
		uint maxSize;
		std._Nil nil = default(std._Nil);
		maxSize = ftx(fpl((std.nl*)self), nil);
		return maxSize;
	}

	/// <summary>
	/// Builds the iterator in caller-supplied storage from the last pointer and the container
	/// returned by fua. fpr below does the same from the first pointer.
	/// </summary>
	internal static std.eq* fpq(std.jh* self, std.eq* iterator)
	{
		ftv(iterator, *fpj((std.nl*)self), (std._Container_base0*)fua((std.nl*)self));
		std.eq* result = iterator;
		return result;
	}

	internal static std.eq* fpr(std.jh* self, std.eq* iterator)
	{
		ftv(iterator, *fpk((std.nl*)self), (std._Container_base0*)fua((std.nl*)self));
		std.eq* result = iterator;
		return result;
	}

	internal static void fps(std.lv._Bxty* self)
	{
	}

	internal static std.nn* fpu(std.ln* self)
	{
		std.nn* allocator = fud((std.lr*)self);
		return allocator;
	}

	internal static std.nn* klm(std.ln* self)
	{
		std.nn* allocator = kmf((std.lr*)self);
		return allocator;
	}

	/// <summary>
	/// Reaches the character data by passing fuk's result through fue.
	/// </summary>
	internal static char* fpv(std.ln* self)
	{
		char* data = fue(fuk(self));
		return data;
	}

	internal static void fpw(std.lw._Bxty* self)
	{
	}

	/// <summary>
	/// The capacity field at offset 20 decides where the bytes live. At 16 or more they are behind
	/// the heap pointer stored at offset 0. Below 16, for example 15, they sit inline starting at
	/// self.
	/// </summary>
	internal static sbyte* fpx(std.lw* self)
	{
		sbyte* data;
		if (16u <= (uint)(*(int*)((byte*)self + 20)))
		{
			data = gaz(*(sbyte**)self);
		}
		else
		{
			data = (sbyte*)self;
		}
		sbyte* result = data;
		return result;
	}

	/// <summary>
	/// Capacity is at offset 20 and size at offset 16 of the representation returned by klr. fqa
	/// reads the size through fqb instead.
	/// </summary>
	internal static uint* fpz(std.lo* self)
	{
		uint* capacity = (uint*)((byte*)klr(self) + 20);
		return capacity;
	}

	internal static uint* fqa(std.lo* self)
	{
		uint* size = (uint*)((byte*)fqb(self) + 16);
		return size;
	}

	internal static uint* klq(std.lo* self)
	{
		uint* size = (uint*)((byte*)klr(self) + 16);
		return size;
	}

	internal static std.lw* fqb(std.lo* self)
	{
		std.lw* value = ful((std.ls*)self);
		return value;
	}

	internal static std.mi* fqc(std.lo* self)
	{
		std.mi* allocator = fum((std.ls*)self);
		return allocator;
	}

	internal static std.mi* kls(std.lo* self)
	{
		std.mi* allocator = kmk((std.ls*)self);
		return allocator;
	}

	/// <summary>
	/// Passes both strings' representations to dnr as _Container_base0.
	/// </summary>
	internal static void fqd(std.lo* self, std.lo* _Right)
	{
		dnr((std._Container_base0*)klr(self), (std._Container_base0*)klr(_Right));
	}

	internal static void fqe(std.lo* self, std.mi* _Al)
	{
		gbz(kls(self), _Al);
	}

	/// <summary>
	/// Initialises the storage through gca, using a default-constructed _Zero_then_variadic_args_t
	/// tag, and returns self.
	/// </summary>
	internal static std.lo* fqf(std.lo* self)
	{
		std._Zero_then_variadic_args_t tag = default(std._Zero_then_variadic_args_t);
		gca((std.ls*)self, tag);
		return self;
	}

	/// <summary>
	/// fqg reads the data through fqb and fpx, while klt reads it through klr and klo.
	/// </summary>
	internal static sbyte* fqg(std.lo* self)
	{
		sbyte* data = fpx(fqb(self));
		return data;
	}

	internal static sbyte* klt(std.lo* self)
	{
		sbyte* data = klo(klr(self));
		return data;
	}

	/// <summary>
	/// Applies only to a built two-byte-character string with capacity of at least 8, that is, one
	/// whose buffer is on the heap. Either way it ends with capacity 7 and size _Newsize.
	/// </summary>
	internal static void fqh(std.gn* self, [MarshalAs(UnmanagedType.U1)] bool _Built, uint _Newsize)
	{
		if (!_Built)
		{
		}
		else
		{
			if (8u <= (uint)(*fuh((std.ln*)self)))
			{
				// The heap pointer is saved before dni is handed the same slot as its destination.
				char* buffer = *(char**)fuj((std.ln*)self);
				gcc(klm((std.ln*)self), gcb((char**)fuj((std.ln*)self)));
				if (0u < _Newsize)
				{
					dni((char*)fuj((std.ln*)self), gcd(buffer), _Newsize);
				}
				// Passes capacity plus one, so a capacity of 15 gives 16.
				fug(klm((std.ln*)self), buffer, (uint)(*fuh((std.ln*)self) + 1));
			}
		}
		*fuh((std.ln*)self) = 7;
		fuv(self, _Newsize);
	}

	/// <summary>
	/// Validates the offset with fus, then clamps the count to what remains in _Right with fuw.
	/// </summary>
	internal static std.gn* fqi(std.gn* self, std.gn* _Right, uint _Roff, uint _Count)
	{
		fus(_Right, _Roff);
		_Count = fuw(_Right, _Roff, _Count);
		// When source and target are the same string, nothing is copied. fux is called with _Roff
		// + _Count and then with 0 and _Roff. For example, _Roff 2 and _Count 3 call fux(self, 5)
		// and then fux(self, 0, 2).
		if (self == _Right)
		{
			fux(self, _Roff + _Count);
			fux(self, 0u, _Roff);
		}
		else
		{
			if (fuu(self, _Count, false))
			{
				// Characters are 2 bytes wide, so the source address moves _Roff * 2 bytes. For
				// example, _Roff 3 gives 6 bytes.
				dni(kln((std.ln*)self), (char*)((byte*)fpv((std.ln*)_Right) + (int)(_Roff * 2u)), _Count);
				fuv(self, _Count);
			}
		}
		std.gn* result = self;
		return result;
	}

	/// <summary>
	/// Calls fuy only when the offset is greater than the size, so an offset equal to the size
	/// passes.
	/// </summary>
	internal static void fqj(std.ge* self, uint _Off)
	{
		if ((uint)(*fqa((std.lo*)self)) < _Off)
		{
			fuy(self);
		}
	}

	/// <summary>
	/// Has the byte-string form of fqh. It applies to a built string with heap storage (capacity of
	/// at least 16), ends with capacity 15, and hands fup capacity plus one.
	/// </summary>
	internal static void fqk(std.ge* self, [MarshalAs(UnmanagedType.U1)] bool _Built, uint _Newsize)
	{
		if (!_Built)
		{
		}
		else
		{
			if (16u <= (uint)(*fpz((std.lo*)self)))
			{
				// The heap pointer is saved before dnn is given the same slot as its destination.
				sbyte* buffer = *(sbyte**)fur((std.lo*)self);
				gcg(kls((std.lo*)self), gcf((sbyte**)fur((std.lo*)self)));
				if (0u < _Newsize)
				{
					dnn((sbyte*)fur((std.lo*)self), gaz(buffer), _Newsize);
				}
				fup(kls((std.lo*)self), buffer, (uint)(*fpz((std.lo*)self) + 1));
			}
		}
		*fpz((std.lo*)self) = 15;
		fvc(self, _Newsize);
	}

	/// <summary>
	/// Returns the smaller of _Size and the bytes left after _Off. For example, size 10, _Off 4 and
	/// _Size 100 give 6. The unsigned subtraction assumes _Off is at most the size, which fqj
	/// checks.
	/// </summary>
	internal static uint fql(std.ge* self, uint _Off, uint _Size)
	{
		uint clamped;
		uint remaining = (uint)(*fqa((std.lo*)self)) - _Off;
		if (_Size <= remaining)
		{
			clamped = _Size;
		}
		else
		{
			clamped = remaining;
		}
		return clamped;
	}

	/// <summary>
	/// Compares the common prefix with dnl. If that prefix matches, the shorter length sorts first.
	/// For example, if the first 2 bytes of "ab" and "abc" match, the result is -1.
	/// </summary>
	internal static int fqm(sbyte* _Left, uint _Left_size, sbyte* _Right, uint _Right_size)
	{
		uint minSize;
		if (_Left_size < _Right_size)
		{
			minSize = _Left_size;
		}
		else
		{
			minSize = _Right_size;
		}
		int result, compared;
		uint count = minSize;
		compared = dnl(_Left, _Right, count);
		if (compared != 0)
		{
			result = compared;
		}
		else if (_Left_size < _Right_size)
		{
			result = -1;
		}
		else if (_Left_size > _Right_size)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Forwards to the three-argument overload, using dnm(_Ptr) as the length.
	/// </summary>
	internal static std.ge* fqo(std.ge* self, sbyte* _Ptr)
	{
		std.ge* result = fqo(self, _Ptr, dnm(_Ptr));
		return result;
	}

	/// <summary>
	/// Checks the offset, then clamps the count to what _Right holds after _Roff.
	/// </summary>
	internal static std.ge* fqo(std.ge* self, std.ge* _Right, uint _Roff, uint _Count)
	{
		fqj(_Right, _Roff);
		_Count = fql(_Right, _Roff, _Count);
		// When source and target are the same string, nothing is copied. fvd is called with _Roff
		// + _Count and then with 0 and _Roff, in that order.
		if (self == _Right)
		{
			fvd(self, _Roff + _Count);
			fvd(self, 0u, _Roff);
		}
		else
		{
			// Copies only when fvb returns true for the clamped count. In that case _Count bytes
			// starting at _Roff are copied to the start of self's buffer, then fvc sets the size
			// to _Count.
			if (fvb(self, _Count, false))
			{
				dnn(klt((std.lo*)self), (sbyte*)((sbyte*)fqg((std.lo*)_Right) + (int)_Roff), _Count);
				fvc(self, _Count);
			}
		}
		std.ge* result = self;
		return result;
	}

	/// <summary>
	/// Copies from offset 0 with count blj. fql lowers blj to the right string's size whenever blj
	/// is larger.
	/// </summary>
	internal static std.ge* fqo(std.ge* self, std.ge* _Right)
	{
		std.ge* result = fqo(self, _Right, 0u, blj);
		return result;
	}

	/// <summary>
	/// Appends part of _Right after self's current contents, using the same offset check and clamp
	/// as fqo.
	/// </summary>
	internal static std.ge* fkr(std.ge* self, std.ge* _Right, uint _Roff, uint _Count)
	{
		fqj(_Right, _Roff);
		_Count = fql(_Right, _Roff, _Count);
		// Calls fuz when the room left below blj, that is blj minus the current size, is not
		// greater than the count being appended.
		if ((uint)((int)blj - *(int*)klq((std.lo*)self)) <= _Count)
		{
			fuz(self);
		}
		uint newSize = (uint)(*klq((std.lo*)self)) + _Count;
		if (0u < _Count && fvb(self, newSize, false))
		{
			// The copy goes to data plus the old size. For example, size 5 and _Count 3 write at
			// offset 5, and fvc then sets the size to 8.
			dnn((sbyte*)((sbyte*)klt((std.lo*)self) + *klq((std.lo*)self)), (sbyte*)((sbyte*)fqg((std.lo*)_Right) + (int)_Roff), _Count);
			fvc(self, newSize);
		}
		std.ge* result = self;
		return result;
	}

	/// <summary>
	/// Each of these six helpers calls the inner routine on the retyped pointer and returns self.
	/// </summary>
	internal static lmx.nr* fqp(lmx.nr* self)
	{
		frp((lmx.mu*)self);
		return self;
	}

	internal static lmx.ns* fqq(lmx.ns* self)
	{
		fru((lmx.mz*)self);
		return self;
	}

	internal static lmx.nt* fqr(lmx.nt* self)
	{
		frv((lmx.na*)self);
		return self;
	}

	internal static lmx.nu* fqs(lmx.nu* self)
	{
		fse((lmx.ov*)self);
		return self;
	}

	internal static lmx.nv* fqt(lmx.nv* self)
	{
		fst((lmx.nd*)self);
		return self;
	}

	internal static lmx.nw* fqu(lmx.nw* self)
	{
		ftd((lmx.ow*)self);
		return self;
	}

	internal static std.mm* fqv(std.mm* _Val)
	{
		std.mm* result = gck(_Val);
		return result;
	}

	/// <summary>
	/// Calls fvh on both iterators first, then treats them as equal exactly when their first 4-byte
	/// fields hold the same value.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool fra(std.mk* self, std.mk* _Right)
	{
		fvh(self, _Right);
		bool equal;
		if (*(int*)self == *(int*)_Right)
		{
			equal = true;
		}
		else
		{
			equal = false;
		}
		return equal;
	}

	/// <summary>
	/// Advances the stored position by 8 bytes, which is one element of the 8-byte type that frn
	/// steps over.
	/// </summary>
	internal static std.mk* frb(std.mk* self)
	{
		*(int*)self = *(int*)self + 8;
		std.mk* result = self;
		return result;
	}

	internal static std.mm* frc(std.ml* self)
	{
		std.mm* item = fvi((std.mk*)self);
		return item;
	}

	internal static std.ml* frd(std.ml* self, std.mm* _Parg, std._Container_base0* _Pvector)
	{
		fvj((std.mk*)self, _Parg, _Pvector);
		return self;
	}

	internal static void fre(std.ok* self, std.mm* _Ptr, uint _Count)
	{
		fvp((std.px*)self, _Ptr, _Count);
	}

	/// <summary>
	/// Reads the three slots from fri's storage: first at +0, last at +4 and end at +8.
	/// </summary>
	internal static std.mm** frf(std.mn* self)
	{
		std.mm** end = (std.mm**)((byte*)fri(self) + 8);
		return end;
	}

	internal static std.mm** frg(std.mn* self)
	{
		std.mm** last = (std.mm**)((byte*)fri(self) + 4);
		return last;
	}

	internal static std.mm** frh(std.mn* self)
	{
		std.mm** first = (std.mm**)fri(self);
		return first;
	}

	internal static std.om* fri(std.mn* self)
	{
		std.om* storage = fvf((std.pw*)self);
		return storage;
	}

	internal static std.ok* frj(std.mn* self)
	{
		std.ok* allocator = fvg((std.pw*)self);
		return allocator;
	}

	internal static void frk(std.mn* self)
	{
		dnq((std._Container_base0*)fri(self));
	}

	/// <summary>
	/// Acts only when fvo is below _Count. fvk is called when fvn minus fro leaves less than
	/// _Count. Then fvl receives fvm's result for fro plus _Count.
	/// </summary>
	internal static void frl(std.ii* self, uint _Count)
	{
		if (fvo(self) < _Count)
		{
			if (fvn(self) - fro(self) < _Count)
			{
				fvk(self);
			}
			fvl(self, fvm(self, fro(self) + _Count));
		}
	}

	internal static void frm(std.ii* self, std.mm* _First, std.mm* _Last)
	{
		gcl(_First, _Last, frj((std.mn*)self));
	}

	/// <summary>
	/// Moves the last pointer back _Count elements of 8 bytes, so a _Count of 2 moves it 16 bytes.
	/// frm receives the range while the old last is still stored, and only then is last
	/// overwritten.
	/// </summary>
	internal static void frn(std.ii* self, uint _Count)
	{
		std.mm* newLast = (std.mm*)((byte*)*frg((std.mn*)self) - (int)(_Count * 8u));
		frm(self, newLast, *frg((std.mn*)self));
		*frg((std.mn*)self) = newLast;
	}
}

/*
 * Static helpers that work on raw pointers to fixed-layout blocks, reading and writing fields at
 * byte offsets. Value holders pair a value at offset 0 with a flag byte at a fixed offset: 4, 1, 8
 * or 24. Another group keeps one object pointer as a 32-bit int at offset 4, and list-style types
 * forward each call to a single helper on a shared view type. Comparison helpers return true
 * exactly when the helper they call returns false. Setters write the value, then raise the flag,
 * and report 0. Exchange helpers handle the value part first and the flag byte second, through
 * gbe.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// The value part goes to fpg and the flag byte at offset 24 goes to gbe as a separate step,
	/// because fpg is only handed the value layout and its flag lies beyond it.
	/// </summary>
	internal static unsafe void ffn(lmx.ir* a, lmx.ir* r_rhs_in)
	{
		fpg((lmx.lj*)a, (lmx.lj*)r_rhs_in);
		gbe(unchecked((bool*)((nint)a + 24)), unchecked((bool*)((nint)r_rhs_in + 24)));
	}

	internal static unsafe void ffo(lmx.ir* a)
	{
		flc((lmx.lj*)a);
	}

	internal static unsafe void ffr(lmx.hu* a)
	{
		ffo((lmx.ir*)a);
	}

	internal static unsafe void ffs(lmx.hs* a)
	{
		fgb((lmx.it*)a);
	}

	/// <summary>
	/// num becomes 1 only when fmu returns false, so fmu returning true makes this method return
	/// false. The same pattern is used by fge, fgl, fgs, fhc, fhn, fhv, fie, fir, fji, fju and flx.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ffu(lmx.it* a, lmx.it* r_rhs_in)
	{
		int num;
		if (!fmu((lmx.my*)a, (lmx.my*)r_rhs_in))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	/// <summary>
	/// The flag byte at offset 4 records whether a value was set; any nonzero byte counts as set.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ffv(lmx.it* a, [MarshalAs(UnmanagedType.U1)] bool A_0)
	{
		return *unchecked((byte*)((nint)a + 4)) != 0;
	}

	/// <summary>
	/// Only the flag is cleared; the int at offset 0 keeps its old contents, so ffz still points at
	/// the previous value.
	/// </summary>
	internal static unsafe void ffw(lmx.it* a)
	{
		*unchecked((sbyte*)((nint)a + 4)) = 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ffx(lmx.it* a)
	{
		return *unchecked((byte*)((nint)a + 4)) != 0;
	}

	/// <summary>
	/// The value is written through the pointer klb returns, and only then is the flag raised. The
	/// result is always 0.
	/// </summary>
	internal static unsafe lmx.elmx_error ffy(lmx.it* a, int* r_v_in)
	{
		*klb((lmx.my*)a) = *r_v_in;
		*unchecked((sbyte*)((nint)a + 4)) = 1;
		return 0;
	}

	internal static unsafe int* ffz(lmx.it* a)
	{
		return fmv((lmx.my*)a);
	}

	/// <summary>
	/// The value parts go to fmw and the flag bytes at offset 4 go to gbe, so both halves of each
	/// holder are handled.
	/// </summary>
	internal static unsafe void fga(lmx.it* a, lmx.it* r_rhs_in)
	{
		fmw((lmx.my*)a, (lmx.my*)r_rhs_in);
		gbe(unchecked((bool*)((nint)a + 4)), unchecked((bool*)((nint)r_rhs_in + 4)));
	}

	internal static unsafe void fgb(lmx.it* a)
	{
	}

	/// <summary>
	/// Resets the value through fmx and clears the flag, leaving an unset holder, then returns a so
	/// the call can be chained.
	/// </summary>
	internal static unsafe lmx.it* fgd(lmx.it* a)
	{
		fmx((lmx.my*)a);
		*unchecked((sbyte*)((nint)a + 4)) = 0;
		return a;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fge(lmx.iu* a, lmx.iu* r_rhs_in)
	{
		int num;
		if (!fmz((lmx.mz*)a, (lmx.mz*)r_rhs_in))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	/// <summary>
	/// The pointer is held as a 32-bit int at offset 4, a layout that matches 4-byte pointers. A
	/// null p_v_in detaches the held pointer; any other pointer replaces it.
	/// </summary>
	internal static unsafe _gandalf.CsequenceBlockType* fgf(lmx.iu* a, _gandalf.CsequenceBlockType* p_v_in)
	{
		if (p_v_in == null)
		{
			// Null branch: the held pointer is returned and the slot is zeroed without calling
			// fmy, so the caller gets the object and this holder no longer refers to it. An empty
			// slot returns null.
			_gandalf.CsequenceBlockType* result = (_gandalf.CsequenceBlockType*)(*unchecked((int*)((nint)a + 4)));
			*unchecked((int*)((nint)a + 4)) = 0;
			return result;
		}
		else
		{
			// The previous pointer, possibly 0, is passed to fmy before the slot is overwritten
			// with p_v_in.
			fmy((lmx.mz*)a, *unchecked((int*)((nint)a + 4)));
			*unchecked((int*)((nint)a + 4)) = (int)p_v_in;
			return p_v_in;
		}
	}

	/// <summary>
	/// Only the pointer slots at offset 4 are given to gbf; offset 0 of either block is not touched
	/// here.
	/// </summary>
	internal static unsafe void fgh(lmx.iu* a, lmx.iu* r_rhs_in)
	{
		gbf((_gandalf.CsequenceBlockType**)((nint)a + 4), (_gandalf.CsequenceBlockType**)((nint)r_rhs_in + 4));
	}

	internal static unsafe void fgj(lmx.hq* a)
	{
		fna((lmx.iu*)a);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fgl(lmx.iv* a, lmx.iv* r_rhs_in)
	{
		int num;
		if (!fnd((lmx.na*)a, (lmx.na*)r_rhs_in))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	/// <summary>
	/// Same detach-or-replace logic as fgf, with fnc receiving the previous pointer.
	/// </summary>
	internal static unsafe _gandalf.CspectralRangeType* fgm(lmx.iv* a, _gandalf.CspectralRangeType* p_v_in)
	{
		if (p_v_in == null)
		{
			_gandalf.CspectralRangeType* result = (_gandalf.CspectralRangeType*)(*unchecked((int*)((nint)a + 4)));
			*unchecked((int*)((nint)a + 4)) = 0;
			return result;
		}
		else
		{
			fnc((lmx.na*)a, *unchecked((int*)((nint)a + 4)));
			*unchecked((int*)((nint)a + 4)) = (int)p_v_in;
			return p_v_in;
		}
	}

	internal static unsafe void fgo(lmx.iv* a, lmx.iv* r_rhs_in)
	{
		gbg((_gandalf.CspectralRangeType**)((nint)a + 4), (_gandalf.CspectralRangeType**)((nint)r_rhs_in + 4));
	}

	internal static unsafe void fgq(lmx.hp* a)
	{
		fne((lmx.iv*)a);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fgs(lmx.iw* a, lmx.iw* r_rhs_in)
	{
		int num;
		if (!fni((lmx.nb*)a, (lmx.nb*)r_rhs_in))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	/// <summary>
	/// Same detach-or-replace logic as fgf, with fng receiving the previous pointer.
	/// </summary>
	internal static unsafe _gandalf.CvelvivelDetrendBlockType* fgt(lmx.iw* a, _gandalf.CvelvivelDetrendBlockType* p_v_in)
	{
		if (p_v_in == null)
		{
			_gandalf.CvelvivelDetrendBlockType* cvelvivelDetrendBlockType = (_gandalf.CvelvivelDetrendBlockType*)(*unchecked((int*)((nint)a + 4)));
			*unchecked((int*)((nint)a + 4)) = 0;
			return cvelvivelDetrendBlockType;
		}
		else
		{
			fng((lmx.nb*)a, *unchecked((int*)((nint)a + 4)));
			*unchecked((int*)((nint)a + 4)) = (int)p_v_in;
			return p_v_in;
		}
	}

	/// <summary>
	/// The held pointer is passed to fng, but the slot keeps its value afterwards. fjg reaches this
	/// method.
	/// </summary>
	internal static unsafe void fgv(lmx.iw* a)
	{
		fng((lmx.nb*)a, *unchecked((int*)((nint)a + 4)));
	}

	/// <summary>
	/// Stores _Ptr as the first 32-bit word of a and returns a.
	/// </summary>
	internal static unsafe std.ix* fgy(std.ix* a, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* _Ptr)
	{
		*unchecked((int*)a) = (int)_Ptr;
		return a;
	}

	/// <summary>
	/// hn and ho share the lmx.iy view used here, which lets fhm pass an hn to elg as an ho.
	/// </summary>
	internal static unsafe lmx.ho* fha(lmx.ho* a, lmx.ho* r_rhs_in)
	{
		fnv((lmx.iy*)a, (lmx.iy*)r_rhs_in);
		return a;
	}

	internal static unsafe lmx.ho* fhb(lmx.ho* a)
	{
		fnu((lmx.iy*)a);
		return a;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fhc(lmx.hn* a, lmx.hn* r_rhs_in)
	{
		int num;
		if (!fnx((lmx.iy*)a, (lmx.iy*)r_rhs_in))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	internal static unsafe uint fhd(lmx.hn* a)
	{
		return fnj((lmx.iy*)a);
	}

	internal static unsafe void fhe(lmx.hn* a)
	{
		fnk((lmx.iy*)a);
	}

	internal static unsafe void fhf(lmx.hn* a, uint index_in)
	{
		fnl((lmx.iy*)a, index_in);
	}

	/// <summary>
	/// Forwards the index and pointer to fnp unchanged and returns whatever fnp returns.
	/// </summary>
	internal static unsafe _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* fhg(lmx.hn* a, uint index_in, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* p_v_in)
	{
		return fnp((lmx.iy*)a, index_in, p_v_in);
	}

	internal static unsafe void fhh(lmx.hn* a, uint index_in, std.ix* aapr_v)
	{
		fnq((lmx.iy*)a, index_in, aapr_v);
	}

	internal static unsafe _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* fhi(lmx.hn* a)
	{
		return fnm((lmx.iy*)a);
	}

	internal static unsafe void fhj(lmx.hn* a, std.ix* aapr_v)
	{
		fns((lmx.iy*)a, aapr_v);
	}

	internal static unsafe void fhl(lmx.hn* a, lmx.hn* r_rhs_in)
	{
		fnt((lmx.iy*)a, (lmx.iy*)r_rhs_in);
	}

	/// <summary>
	/// Reinterprets the block as lmx.ho and runs elg on it.
	/// </summary>
	internal static unsafe void fhm(lmx.hn* a)
	{
		elg((lmx.ho*)a);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fhn(lmx.iz* a, lmx.iz* r_rhs_in)
	{
		int num;
		if (!fnz((lmx.nd*)a, (lmx.nd*)r_rhs_in))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	internal static unsafe _gandalf.CNumberOfLatentVariablesMethodType* fho(lmx.iz* a, _gandalf.CNumberOfLatentVariablesMethodType* p_v_in)
	{
		if (p_v_in == null)
		{
			_gandalf.CNumberOfLatentVariablesMethodType* result = (_gandalf.CNumberOfLatentVariablesMethodType*)(*unchecked((int*)((nint)a + 4)));
			*unchecked((int*)((nint)a + 4)) = 0;
			return result;
		}
		else
		{
			fny((lmx.nd*)a, *unchecked((int*)((nint)a + 4)));
			*unchecked((int*)((nint)a + 4)) = (int)p_v_in;
			return p_v_in;
		}
	}

	internal static unsafe void fhq(lmx.iz* a, lmx.iz* r_rhs_in)
	{
		gbh((_gandalf.CNumberOfLatentVariablesMethodType**)((nint)a + 4), (_gandalf.CNumberOfLatentVariablesMethodType**)((nint)r_rhs_in + 4));
	}

	internal static unsafe void fhs(lmx.hm* a)
	{
		foa((lmx.iz*)a);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fhv(lmx.ja* a, lmx.ja* r_rhs_in)
	{
		int num;
		if (!foc((lmx.ne*)a, (lmx.ne*)r_rhs_in))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	/// <summary>
	/// Here the flag sits at offset 1, right after the one-byte value that fhx writes through kld.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fhw(lmx.ja* a, [MarshalAs(UnmanagedType.U1)] bool A_0)
	{
		return *unchecked((byte*)((nint)a + 1)) != 0;
	}

	/// <summary>
	/// Copies one byte from r_v_in into the value slot, then sets the flag at offset 1, and returns
	/// 0.
	/// </summary>
	internal static unsafe lmx.elmx_error fhx(lmx.ja* a, byte* r_v_in)
	{
		*kld((lmx.ne*)a) = *(byte*)r_v_in;
		*unchecked((sbyte*)((nint)a + 1)) = 1;
		return 0;
	}

	internal static unsafe byte* fhy(lmx.ja* a)
	{
		return fod((lmx.ne*)a);
	}

	internal static unsafe void fhz(lmx.ja* a, lmx.ja* r_rhs_in)
	{
		foe((lmx.ne*)a, (lmx.ne*)r_rhs_in);
		gbe(unchecked((bool*)((nint)a + 1)), unchecked((bool*)((nint)r_rhs_in + 1)));
	}

	internal static unsafe void fia(lmx.ja* a)
	{
	}

	/// <summary>
	/// Resets the value through fof and clears the flag at offset 1.
	/// </summary>
	internal static unsafe lmx.ja* fic(lmx.ja* a)
	{
		fof((lmx.ne*)a);
		*unchecked((sbyte*)((nint)a + 1)) = 0;
		return a;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fie(lmx.jb* a, lmx.jb* r_rhs_in)
	{
		int num;
		if (!fog((lmx.nf*)a, (lmx.nf*)r_rhs_in))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	/// <summary>
	/// The flag is at offset 8, after the 8-byte double that fig stores.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fif(lmx.jb* a, [MarshalAs(UnmanagedType.U1)] bool A_0)
	{
		return *unchecked((byte*)((nint)a + 8)) != 0;
	}

	/// <summary>
	/// Stores the double through kle, then sets the flag at offset 8, and returns 0.
	/// </summary>
	internal static unsafe lmx.elmx_error fig(lmx.jb* a, double* r_v_in)
	{
		*kle((lmx.nf*)a) = *r_v_in;
		*unchecked((sbyte*)((nint)a + 8)) = 1;
		return 0;
	}

	internal static unsafe double* fih(lmx.jb* a)
	{
		return foh((lmx.nf*)a);
	}

	internal static unsafe void fii(lmx.jb* a, lmx.jb* r_rhs_in)
	{
		foi((lmx.nf*)a, (lmx.nf*)r_rhs_in);
		gbe(unchecked((bool*)((nint)a + 8)), unchecked((bool*)((nint)r_rhs_in + 8)));
	}

	internal static unsafe void fij(lmx.jb* a)
	{
	}

	internal static unsafe lmx.jb* fil(lmx.jb* a)
	{
		foj((lmx.nf*)a);
		*unchecked((sbyte*)((nint)a + 8)) = 0;
		return a;
	}

	/// <summary>
	/// Stores _Ptr as the first 32-bit word of a, the same pattern as fgy.
	/// </summary>
	internal static unsafe std.jc* fin(std.jc* a, _gandalf.CsequenceBlockType.CInnersequenceBlockType* _Ptr)
	{
		*unchecked((int*)a) = (int)_Ptr;
		return a;
	}

	/// <summary>
	/// Runs fox on the lmx.jd views of both blocks and returns a for chaining.
	/// </summary>
	internal static unsafe lmx.hg* fip(lmx.hg* a, lmx.hg* r_rhs_in)
	{
		fox((lmx.jd*)a, (lmx.jd*)r_rhs_in);
		return a;
	}

	internal static unsafe lmx.hg* fiq(lmx.hg* a)
	{
		fow((lmx.jd*)a);
		return a;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fir(lmx.hf* a, lmx.hf* r_rhs_in)
	{
		int num;
		if (!foz((lmx.jd*)a, (lmx.jd*)r_rhs_in))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	internal static unsafe uint fis(lmx.hf* a)
	{
		return fok((lmx.jd*)a);
	}

	internal static unsafe void fit(lmx.hf* a)
	{
		fol((lmx.jd*)a);
	}

	internal static unsafe void fiu(lmx.hf* a, uint index_in)
	{
		fom((lmx.jd*)a, index_in);
	}

	/// <summary>
	/// hf forwards to lmx.jd helpers the same way hn forwards to lmx.iy. This method returns fnq's
	/// counterpart result from foq.
	/// </summary>
	internal static unsafe _gandalf.CsequenceBlockType.CInnersequenceBlockType* fiv(lmx.hf* a, uint index_in, _gandalf.CsequenceBlockType.CInnersequenceBlockType* p_v_in)
	{
		return foq((lmx.jd*)a, index_in, p_v_in);
	}

	internal static unsafe void fiw(lmx.hf* a, uint index_in, std.jc* aapr_v)
	{
		fos((lmx.jd*)a, index_in, aapr_v);
	}

	internal static unsafe _gandalf.CsequenceBlockType.CInnersequenceBlockType* fix(lmx.hf* a)
	{
		return fon((lmx.jd*)a);
	}

	internal static unsafe void fiy(lmx.hf* a, std.jc* aapr_v)
	{
		fou((lmx.jd*)a, aapr_v);
	}

	internal static unsafe void fja(lmx.hf* a, lmx.hf* r_rhs_in)
	{
		fov((lmx.jd*)a, (lmx.jd*)r_rhs_in);
	}

	/// <summary>
	/// Reinterprets the block as lmx.hg and runs ecp on it.
	/// </summary>
	internal static unsafe void fjb(lmx.hf* a)
	{
		ecp((lmx.hg*)a);
	}

	/// <summary>
	/// Each of the next five helpers forwards one block to a helper for its paired layout.
	/// </summary>
	internal static unsafe void fjc(lmx.hl* a)
	{
		fdc((lmx.hx*)a);
	}

	internal static unsafe void fjd(lmx.hk* a)
	{
		fdh((lmx.hy*)a);
	}

	internal static unsafe void fje(lmx.hj* a)
	{
		fdm((lmx.hz*)a);
	}

	internal static unsafe void fjf(lmx.hi* a)
	{
		fdr((lmx.ia*)a);
	}

	internal static unsafe void fjg(lmx.hh* a)
	{
		fgv((lmx.iw*)a);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fji(lmx.je* a, lmx.je* r_rhs_in)
	{
		int num;
		if (!fpa((lmx.nh*)a, (lmx.nh*)r_rhs_in))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fjj(lmx.je* a, [MarshalAs(UnmanagedType.U1)] bool A_0)
	{
		return *unchecked((byte*)((nint)a + 1)) != 0;
	}

	/// <summary>
	/// Writing a default value leaves the flag at 0, so fjl still reports no value after the
	/// default is stored.
	/// </summary>
	internal static unsafe void fjk(lmx.je* a, bool* r_default_in)
	{
		*unchecked((byte*)klg((lmx.nh*)a)) = *(byte*)r_default_in;
		*unchecked((sbyte*)((nint)a + 1)) = 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fjl(lmx.je* a)
	{
		return *unchecked((byte*)((nint)a + 1)) != 0;
	}

	/// <summary>
	/// Unlike fjk, this sets the flag to 1 after the byte is written, so fjl reports true
	/// afterwards.
	/// </summary>
	internal static unsafe lmx.elmx_error fjm(lmx.je* a, bool* r_v_in)
	{
		*unchecked((byte*)klg((lmx.nh*)a)) = *(byte*)r_v_in;
		*unchecked((sbyte*)((nint)a + 1)) = 1;
		return 0;
	}

	internal static unsafe bool* fjn(lmx.je* a)
	{
		return fpb((lmx.nh*)a);
	}

	internal static unsafe void fjo(lmx.je* a, lmx.je* r_rhs_in)
	{
		fpc((lmx.nh*)a, (lmx.nh*)r_rhs_in);
		gbe(unchecked((bool*)((nint)a + 1)), unchecked((bool*)((nint)r_rhs_in + 1)));
	}

	internal static unsafe void fjp(lmx.je* a)
	{
	}

	/// <summary>
	/// Resets the value through fpd and clears the flag at offset 1.
	/// </summary>
	internal static unsafe lmx.je* fjr(lmx.je* a)
	{
		fpd((lmx.nh*)a);
		*unchecked((sbyte*)((nint)a + 1)) = 0;
		return a;
	}

	internal static unsafe void fjs(lmx.hb* a)
	{
		fjp((lmx.je*)a);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fju(lmx.jf* a, lmx.jf* r_rhs_in)
	{
		int num;
		if (!fpe((lmx.lj*)a, (lmx.lj*)r_rhs_in))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	/// <summary>
	/// The flag is at offset 24, after the value region used by fpg, fks and flc.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fjv(lmx.jf* a, [MarshalAs(UnmanagedType.U1)] bool A_0)
	{
		return *unchecked((byte*)((nint)a + 24)) != 0;
	}

	/// <summary>
	/// Copies the default through fks into the slot klh returns, then clears the flag.
	/// </summary>
	internal static unsafe void fjw(lmx.jf* a, std.ge* r_default_in)
	{
		fks(klh((lmx.lj*)a), r_default_in);
		*unchecked((sbyte*)((nint)a + 24)) = 0;
	}

	/// <summary>
	/// This overload clears only the flag and leaves the stored value untouched.
	/// </summary>
	internal static unsafe void fjw(lmx.jf* a)
	{
		*unchecked((sbyte*)((nint)a + 24)) = 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fjx(lmx.jf* a)
	{
		return *unchecked((byte*)((nint)a + 24)) != 0;
	}

	/// <summary>
	/// Copies r_v_in into the value slot through fks, then sets the flag at offset 24, and returns
	/// 0.
	/// </summary>
	internal static unsafe lmx.elmx_error fjy(lmx.jf* a, std.ge* r_v_in)
	{
		fks(klh((lmx.lj*)a), r_v_in);
		*unchecked((sbyte*)((nint)a + 24)) = 1;
		return 0;
	}

	internal static unsafe std.ge* fjz(lmx.jf* a)
	{
		return fpf((lmx.lj*)a);
	}

	internal static unsafe void fka(lmx.jf* a, lmx.jf* r_rhs_in)
	{
		fpg((lmx.lj*)a, (lmx.lj*)r_rhs_in);
		gbe(unchecked((bool*)((nint)a + 24)), unchecked((bool*)((nint)r_rhs_in + 24)));
	}

	internal static unsafe void fkb(lmx.jf* a)
	{
		flc((lmx.lj*)a);
	}

	internal static unsafe void fke(lmx.hc* a)
	{
		fkb((lmx.jf*)a);
	}

	/// <summary>
	/// Elements are 48 bytes each, so for _Pos 2 the address is base + 96, where base is the int
	/// read through fpk. Nothing here compares _Pos with fkg's count.
	/// </summary>
	internal static unsafe lmx.s_namesapace_context_item* fkf(std.jh* a, uint _Pos)
	{
		return (lmx.s_namesapace_context_item*)unchecked(*(int*)fpk((std.nl*)a) + (int)(_Pos * 48u));
	}

	/// <summary>
	/// The element count is the byte distance between the ints read through fpj and fpk, divided by
	/// 48. For example, 480 bytes gives 10.
	/// </summary>
	internal static unsafe uint fkg(std.jh* a)
	{
		return unchecked((uint)(unchecked((nint)((*(int*)fpj((std.nl*)a) - *(int*)fpk((std.nl*)a)))) / (nint)48));
	}

	internal static unsafe void fkh(std.jh* a)
	{
		fpn(a);
	}

	/// <summary>
	/// Compares a's data, from fqg, and its size, from fqa, with _Ptr, whose length comes from
	/// dnm(_Ptr). fqm's int result is returned unchanged.
	/// </summary>
	internal static unsafe int fkm(std.ge* a, sbyte* _Ptr)
	{
		return fqm(fqg((std.lo*)a), unchecked((uint)(*(int*)fqa((std.lo*)a))), _Ptr, dnm(_Ptr));
	}

	/// <summary>
	/// Both operands supply their data pointer from fqg and their size from fqa.
	/// </summary>
	internal static unsafe int fkm(std.ge* a, std.ge* _Right)
	{
		return fqm(fqg((std.lo*)a), unchecked((uint)(*(int*)fqa((std.lo*)a))), fqg((std.lo*)_Right), unchecked((uint)(*(int*)fqa((std.lo*)_Right))));
	}

	/// <summary>
	/// When both pointers name the same block, nothing is done. Otherwise five steps run in order
	/// on the parts of both blocks.
	/// </summary>
	internal static unsafe void fkn(std.ge* a, std.ge* _Right)
	{
		if (a != _Right)
		{
			gbm(kls((std.lo*)a), kls((std.lo*)_Right));
			fqd((std.lo*)a, (std.lo*)_Right);
			fqn((std.ge*)a, (std.ge*)_Right);
			gbn(klq((std.lo*)a), klq((std.lo*)_Right));
			gbn(fpz((std.lo*)a), fpz((std.lo*)_Right));
		}
	}

	/// <summary>
	/// The size is the 32-bit word that fqa points to, read as unsigned.
	/// </summary>
	internal static unsafe uint fko(std.ge* a)
	{
		return unchecked((uint)(*(int*)fqa((std.lo*)a)));
	}

	internal static unsafe sbyte* fkp(std.ge* a)
	{
		return fqg((std.lo*)a);
	}

	/// <summary>
	/// Returns the same fqg pointer that fkp returns.
	/// </summary>
	internal static unsafe sbyte* fkq(std.ge* a)
	{
		return fqg((std.lo*)a);
	}

	/// <summary>
	/// Measures _Ptr with dnm and forwards the pointer and that length to the three-argument fkr.
	/// </summary>
	internal static unsafe std.ge* fkr(std.ge* a, sbyte* _Ptr)
	{
		return fkr((std.ge*)a, (sbyte*)_Ptr, dnm(_Ptr));
	}

	/// <summary>
	/// Assigning a block to itself is skipped. In either case a is returned so calls can be
	/// chained.
	/// </summary>
	internal static unsafe std.ge* fks(std.ge* a, std.ge* _Right)
	{
		if (a != _Right)
		{
			gbo(kls((std.lo*)a), fqc((std.lo*)_Right));
			fqo((std.ge*)a, (std.ge*)_Right);
		}
		return a;
	}

	/// <summary>
	/// Each of these seven helpers runs one initializer on a reinterpreted view of a and returns a.
	/// </summary>
	internal static unsafe lmx.lc* fkv(lmx.lc* a)
	{
		flm((lmx.lx*)a);
		return a;
	}

	internal static unsafe lmx.ld* fkw(lmx.ld* a)
	{
		flp((lmx.ly*)a);
		return a;
	}

	internal static unsafe lmx.le* fkx(lmx.le* a)
	{
		fls((lmx.lz*)a);
		return a;
	}

	internal static unsafe lmx.lf* fky(lmx.lf* a)
	{
		flv((lmx.ma*)a);
		return a;
	}

	internal static unsafe lmx.lg* fkz(lmx.lg* a)
	{
		fml((lmx.mv*)a);
		return a;
	}

	internal static unsafe lmx.lh* fla(lmx.lh* a)
	{
		fmo((lmx.mw*)a);
		return a;
	}

	internal static unsafe lmx.li* flb(lmx.li* a)
	{
		fmr((lmx.mx*)a);
		return a;
	}

	/// <summary>
	/// Runs fkt on the block viewed as std.ge.
	/// </summary>
	internal static unsafe void flc(lmx.lj* a)
	{
		fkt((std.ge*)a);
	}

	internal static unsafe lmx.lk* fld(lmx.lk* a)
	{
		fnh((lmx.nb*)a);
		return a;
	}

	internal static unsafe void fle(std.ln* a)
	{
		flh((std.lr*)a);
	}

	internal static unsafe void flf(std.lo* a)
	{
		fli((std.ls*)a);
	}

	/// <summary>
	/// SpecialName marks this method as a special member such as an operator. It runs fku on both
	/// blocks and returns a.
	/// </summary>
	[SpecialName]
	internal static unsafe lmx.lj* flg(lmx.lj* a, lmx.lj* A_0)
	{
		fku((std.ge*)a, (std.ge*)A_0);
		return a;
	}

	/// <summary>
	/// flh, fli, flj and flk each forward one level down, ending in fps or fpw on the _Bxty view.
	/// </summary>
	internal static unsafe void flh(std.lr* a)
	{
		flj((std.lv*)a);
	}

	internal static unsafe void fli(std.ls* a)
	{
		flk((std.lw*)a);
	}

	internal static unsafe void flj(std.lv* a)
	{
		fps((std.lv._Bxty*)a);
	}

	internal static unsafe void flk(std.lw* a)
	{
		fpw((std.lw._Bxty*)a);
	}

	/// <summary>
	/// Writes brr, as a 32-bit value, into the first word of the block and returns it.
	/// </summary>
	internal static unsafe lmx.lx* flm(lmx.lx* a)
	{
		*unchecked((int*)a) = (int)brr;
		return a;
	}

	/// <summary>
	/// Both pointers at offset 4 must be null, or both non-null. If both are null the result is
	/// true; if only one is null it is false; if both are set, dwf decides.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool fln(lmx.hx* a, lmx.hx* r_rhs_in)
	{
		int num;
		if (*unchecked((int*)((nint)a + 4)) == 0)
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		byte b2;
		if (*unchecked((int*)((nint)r_rhs_in + 4)) == 0)
		{
			b2 = 1;
		}
		else
		{
			b2 = 0;
		}
		if (num == b2)
		{
			// Reaching this point means both pointers share the same null state, so a zero pointer
			// here means both are null.
			if (*unchecked((int*)((nint)a + 4)) == 0 || dwf(*unchecked((int*)((nint)a + 4)), *unchecked((int*)((nint)r_rhs_in + 4))))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Sets the first word through fkv, then nulls the pointer at offset 4, the state fln treats as
	/// empty.
	/// </summary>
	internal static unsafe lmx.hx* fdd(lmx.hx* a)
	{
		fkv(unchecked((lmx.lc*)a));
		*unchecked((int*)((nint)a + 4)) = 0;
		return a;
	}

	/// <summary>
	/// flq, flt and flw follow fln's rule but call dye, duq and dwl; fdi, fdn and fds set up their
	/// blocks the way fdd does.
	/// </summary>
	internal static unsafe lmx.ly* flp(lmx.ly* a)
	{
		*unchecked((int*)a) = (int)brs;
		return a;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool flq(lmx.hy* a, lmx.hy* r_rhs_in)
	{
		int num;
		if (*unchecked((int*)((nint)a + 4)) == 0)
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		byte b2;
		if (*unchecked((int*)((nint)r_rhs_in + 4)) == 0)
		{
			b2 = 1;
		}
		else
		{
			b2 = 0;
		}
		if (num == b2)
		{
			if (*unchecked((int*)((nint)a + 4)) == 0 || dye(*unchecked((int*)((nint)a + 4)), *unchecked((int*)((nint)r_rhs_in + 4))))
			{
				return true;
			}
		}
		return false;
	}

	internal static unsafe lmx.hy* fdi(lmx.hy* a)
	{
		fkw(unchecked((lmx.ld*)a));
		*unchecked((int*)((nint)a + 4)) = 0;
		return a;
	}

	internal static unsafe lmx.lz* fls(lmx.lz* a)
	{
		*unchecked((int*)a) = (int)brt;
		return a;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool flt(lmx.hz* a, lmx.hz* r_rhs_in)
	{
		int num;
		if (*unchecked((int*)((nint)a + 4)) == 0)
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		byte b2;
		if (*unchecked((int*)((nint)r_rhs_in + 4)) == 0)
		{
			b2 = 1;
		}
		else
		{
			b2 = 0;
		}
		if (num == b2)
		{
			if (*unchecked((int*)((nint)a + 4)) == 0 || duq(*unchecked((int*)((nint)a + 4)), *unchecked((int*)((nint)r_rhs_in + 4))))
			{
				return true;
			}
		}
		return false;
	}

	internal static unsafe lmx.hz* fdn(lmx.hz* a)
	{
		fkx(unchecked((lmx.le*)a));
		*unchecked((int*)((nint)a + 4)) = 0;
		return a;
	}

	internal static unsafe lmx.ma* flv(lmx.ma* a)
	{
		*unchecked((int*)a) = (int)bru;
		return a;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool flw(lmx.ia* a, lmx.ia* r_rhs_in)
	{
		int num;
		if (*unchecked((int*)((nint)a + 4)) == 0)
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		byte b2;
		if (*unchecked((int*)((nint)r_rhs_in + 4)) == 0)
		{
			b2 = 1;
		}
		else
		{
			b2 = 0;
		}
		if (num == b2)
		{
			if (*unchecked((int*)((nint)a + 4)) == 0 || dwl(*unchecked((int*)((nint)a + 4)), *unchecked((int*)((nint)r_rhs_in + 4))))
			{
				return true;
			}
		}
		return false;
	}

	internal static unsafe lmx.ia* fds(lmx.ia* a)
	{
		fky(unchecked((lmx.lf*)a));
		*unchecked((int*)((nint)a + 4)) = 0;
		return a;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool flx(std.mk* a, std.mk* _Right)
	{
		int num;
		if (!fra((std.mk*)a, (std.mk*)_Right))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	/// <summary>
	/// Runs frb on the std.mk view of a and returns a.
	/// </summary>
	internal static unsafe std.ml* fly(std.ml* a)
	{
		frb(unchecked((std.mk*)a));
		return a;
	}

	/// <summary>
	/// Passes a through frc and returns fqv's result for it.
	/// </summary>
	internal static unsafe std.mm* flz(std.ml* a)
	{
		return fqv(frc(a));
	}

	/// <summary>
	/// The default _Zero_then_variadic_args_t argument selects which gbr overload handles the
	/// initialization.
	/// </summary>
	internal static unsafe std.mn* fma(std.mn* a)
	{
		gbr((std.pw*)a, default(std._Zero_then_variadic_args_t));
		return a;
	}

	/// <summary>
	/// Nothing happens when the first word from frh is 0. After the release steps all three words
	/// are zeroed, so a second call does nothing.
	/// </summary>
	internal static unsafe void fmb(std.ii* a)
	{
		if (*(int*)frh((std.mn*)a) != 0)
		{
			frk(unchecked((std.mn*)a));
			frm(a, *(int*)frh((std.mn*)a), *(int*)frg((std.mn*)a));
			// The count passed to fre is the byte span from frh to frf shifted right by 3, one
			// unit per 8 bytes. For example, 64 bytes gives 8.
			fre(frj((std.mn*)a), *(int*)frh((std.mn*)a), unchecked((uint)((*(int*)frf((std.mn*)a) - *(int*)frh((std.mn*)a)) >> 3)));
			*unchecked((int*)frh((std.mn*)a)) = 0;
			*unchecked((int*)frg((std.mn*)a)) = 0;
			*unchecked((int*)frf((std.mn*)a)) = 0;
		}
	}

	/// <summary>
	/// Fills the caller's b from frg's word and fri's container and returns b. fme does the same
	/// with frh's word.
	/// </summary>
	internal static unsafe std.ml* fmd(std.ii* a, std.ml* b)
	{
		frd((std.ml*)b, *(int*)frg((std.mn*)a), (std._Container_base0*)fri((std.mn*)a));
		return b;
	}

	internal static unsafe std.ml* fme(std.ii* a, std.ml* b)
	{
		frd((std.ml*)b, *(int*)frh((std.mn*)a), (std._Container_base0*)fri((std.mn*)a));
		return b;
	}

	/// <summary>
	/// Takes an int and performs no work.
	/// </summary>
	internal static void fmf(int A_0)
	{
	}
}

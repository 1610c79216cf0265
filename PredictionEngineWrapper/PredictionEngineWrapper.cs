/*
 * Static helpers that work on raw native memory at fixed byte offsets, reading and writing every
 * stored pointer as a 32-bit int. Most methods are pass-throughs, single-field getters or setters,
 * or forwards to another helper. The rest follow a few patterns: teardown-then-optionally-free
 * functions, copy helpers that run a base copy before copying their own fields, a 512-byte
 * buffered file reader, a small unget buffer, and a cursor over a zero-separated attribute buffer.
 * No static state is shared; all state lives in the memory the pointer arguments address.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal unsafe static std.yz* hot(std.yz* _Arg)
    {
        // Identity pass-through: returns the same pointer it was given, so callers can forward an
        // argument without changing it.
        std.yz* result = _Arg;
        return result;
    }

    internal unsafe static void* hou(std.yb* a, uint A_0)
    {
        // Teardown runs first, so the object is finished before its 12 bytes are released.
        hcs(a);
        // Bit 0 of the flag chooses whether to free the storage. With a value of 1 the 12 bytes
        // are deleted; with 0 the memory is only torn down, for objects whose storage is owned
        // elsewhere. The pointer is returned in both cases.
        if ((A_0 & 1u) != 0u)
        {
            delete((void*)a, 12u);
        }
        void* ptr = (void*)a;
        return ptr;
    }

    internal unsafe static std.zy* hov(std.zy* a)
    {
        hnz((std.zr*)a);
        std.zy* result = a;
        return result;
    }

    internal unsafe static uint how(std.zx* a)
    {
        // Converts the argument through kpd, then passes it on to hox with an empty tag; the chain
        // ends at hoz.
        return hox(kpd((std.aaa*)a), default(std._Nil));
    }

    internal unsafe static uint hox(std.aai* a, std._Nil A_0)
    {
        return hoy((std.aan*)a);
    }

    internal unsafe static std.aai* kpd(std.aaa* a)
    {
        return kpg(kpe((std.aal*)a));
    }

    internal unsafe static std.aai* kpg(std.aam* a)
    {
        // Reinterprets the pointer as another type without changing the address.
        return (std.aai*)a;
    }

    internal unsafe static uint hoy(std.aan* _Al)
    {
        return hoz(_Al);
    }

    internal unsafe static uint hoz(std.aan* a)
    {
        // Returns the same fixed constant whatever argument it is given.
        return 71582788u;
    }

    internal unsafe static void hpa(std.aan* _Al, std.zz* _Ptr, std.piecewise_construct_t* a, std.aau* b, std.xx* c)
    {
        // Each of the three values passes through its own helper before hpj gets them.
        hpj(_Al, _Ptr, hng(a), hnh(b), hni(c));
    }

    internal unsafe static std.aag* hpb(std.zx* a, std.aag* _Node, std.zz* __unnamed001)
    {
        // Returns the node pointer unchanged and ignores the other two arguments.
        return _Node;
    }

    internal unsafe static IxbeRo.Result* hpc(IxbeRo.Result* _Arg)
    {
        IxbeRo.Result* result = _Arg;
        return result;
    }

    internal unsafe static void hpd(std.yz* _Al, IxbeRo.Result* _Ptr, IxbeRo.Result* a)
    {
        hpk(_Al, _Ptr, hpc(a));
    }

    internal unsafe static void hpe(std.yx* _Al, std.xz* _Ptr, std.xz* a)
    {
        hpl(_Al, _Ptr, gzp(a));
    }

    internal unsafe static void hpf(std.aaj* _Al, std.yb* _Ptr, std.yb* a)
    {
        hpm(_Al, _Ptr, hia(a));
    }

    internal unsafe static IxbeRo.Result* hpi(std.zt* a)
    {
        // Reads the first 32-bit word of the object and treats it as the stored pointer.
        return (IxbeRo.Result*)*(int*)a;
    }

    internal unsafe static void hpl(std.yx* a, std.xz* _Ptr, std.xz* b)
    {
        // Placement form: @new receives the target address, so the 12-byte object is built at _Ptr
        // rather than in fresh memory.
        std.xz* ptr = (std.xz*)@new(12u, (void*)_Ptr);
        std.xz* ptr2 = null;
        // The element is constructed only when the placement call gives a non-null address.
        if (ptr != null)
        {
            ptr2 = knq(ptr, gzp(b));
        }
    }

    internal unsafe static void hpm(std.aaj* a, std.yb* _Ptr, std.yb* b)
    {
        // Same placement pattern as hpl: 12 bytes at _Ptr, filled through kox from the value that
        // hia returns.
        std.yb* ptr = (std.yb*)@new(12u, (void*)_Ptr);
        std.yb* ptr2 = null;
        if (ptr != null)
        {
            ptr2 = kox(ptr, hia(b));
        }
    }

    internal unsafe static std.zz* hpq(std.zz* a, std.piecewise_construct_t __unnamed000, std.aau* _Val1, std.xx* _Val2)
    {
        std.zu tuple = default(std.zu);
        std.zv tuple2 = default(std.zv);
        // Default-constructed tuple markers are passed along with the two values, so hps can tell
        // the construction form apart.
        hps(a, _Val1, _Val2, tuple2, tuple);
        return a;
    }

    internal unsafe static void hpr(std.yd* a, IxbeRo.Result* _Ptr, IxbeRo.Result* b)
    {
        // Reinterprets the first argument and routes the value through hpt before hpu receives it.
        hpu((std.yz*)a, _Ptr, hpt(b));
    }

    internal unsafe static IxbeRo.Result* hpt(IxbeRo.Result* _Arg)
    {
        IxbeRo.Result* result = _Arg;
        return result;
    }

    internal unsafe static void hpu(std.yz* _Al, IxbeRo.Result* _Ptr, IxbeRo.Result* a)
    {
        hpx(_Al, _Ptr, hpt(a));
    }

    internal unsafe static std.aau* hpv(std.aau* _Arg)
    {
        std.aau* result = _Arg;
        return result;
    }

    internal unsafe static std.ge* hpw(std.aau* _Tuple)
    {
        // Dereferences the first 32-bit word of the tuple and hands that value to hlv.
        std.ge* result = hlv(*(int*)_Tuple);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool hqb(std.zs* a, std.zs* _Right)
    {
        // Inequality is the negation of hqf, so both share one equality rule.
        return !hqf(a, _Right) ? true : false;
    }

    internal unsafe static std.zs* hqc(std.zs* a)
    {
        *(int*)a = *(int*)a + 12;
        // Advances the stored position by one 12-byte element. For example, a stored value of 1000
        // becomes 1012.
        return a;
    }

    internal unsafe static std.xz* hqd(std.zs* a)
    {
        // Returns the element that the stored position currently points at.
        std.xz* result = (std.xz*)*(int*)a;
        return result;
    }

    internal unsafe static std.xz* knp(std.ya* a, uint _Pos)
    {
        // Element address is the base read through knx plus _Pos times 12. For example, _Pos 3
        // gives base + 36.
        std.xz* result = (std.xz*)(*(int*)knx((std.yg*)a) + (int)(_Pos * 12u));
        return result;
    }

    internal unsafe static std.ya* kov(std.ya* a, std.ya* _Right)
    {
        // Runs hhr on this object with a value taken from _Right, then transfers the contents with
        // hqg.
        hhr((std.yg*)a, hmv(gwf((std.yg*)_Right)));
        std.fc fc = default(std.fc);
        hqg(a, hqj(_Right), fc);
        return a;
    }

    internal unsafe static float* hqe(std.xz* a, uint _Pos)
    {
        // Float address is the base read through gvq plus _Pos times 4. For example, _Pos 5 gives
        // base + 20.
        float* result = (float*)(*(int*)gvq((std.yk*)a) + (int)(_Pos * 4u));
        return result;
    }

    internal unsafe static float* kpm(std.xz* a, uint _Pos)
    {
        // Same arithmetic as hqe, but the base comes from knz.
        float* result = (float*)(*(int*)knz((std.yk*)a) + (int)(_Pos * 4u));
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool hqf(std.zs* a, std.zs* _Right)
    {
        // hqh has an empty body, so equality depends only on the first 32-bit word of the two
        // objects.
        hqh(a, _Right);
        return *(int*)a == *(int*)_Right;
    }

    internal unsafe static void hqg(std.ya* a, std.ya* _Right, std.fc __unnamed001)
    {
        // Takes over three pointer-sized words from _Right. The words are copied before _Right's
        // words are zeroed, so the values are not lost. Afterwards _Right is empty and no longer
        // shares storage with this object.
        hqi((std.yg*)a, (std.yg*)_Right);
        *(int*)gvj((std.yg*)a) = *(int*)gvj((std.yg*)_Right);
        *(int*)gwd((std.yg*)a) = *(int*)gwd((std.yg*)_Right);
        *(int*)gwc((std.yg*)a) = *(int*)gwc((std.yg*)_Right);
        *(int*)gvj((std.yg*)_Right) = 0;
        *(int*)gwd((std.yg*)_Right) = 0;
        *(int*)gwc((std.yg*)_Right) = 0;
    }

    internal unsafe static void hqh(std.zs* a, std.zs* A_0)
    {
    }

    internal unsafe static void hqi(std.yg* a, std.yg* _Right)
    {
        // Both containers go through their bases, found by gwe, to dnr before any words are
        // copied.
        dnr((std._Container_base0*)gwe(a), (std._Container_base0*)gwe(_Right));
    }

    internal unsafe static std.ya* hqj(std.ya* _Arg)
    {
        std.ya* result = _Arg;
        return result;
    }

    internal unsafe static void hqk(std.xz* _First, uint _Count, std.yo* _Al)
    {
        std.fd tag = default(std.fd);
        // A default tag value picks which hqm overload is used.
        hqm(_First, _Count, _Al, tag);
    }

    internal unsafe static void hql(float* _First, uint _Count, std.yh* _Al)
    {
        std.fc tag = default(std.fc);
        hqn(_First, _Count, _Al, tag);
    }

    internal unsafe static void hqn(float* _First, uint _Count, std.yh* __unnamed002, std.fc __unnamed003)
    {
        // Zero-fills _Count floats, which is 4 bytes each. For example, _Count 6 clears 24 bytes;
        // _Count 0 writes nothing.
        memset((void*)_First, 0, _Count * 4u);
    }

    internal unsafe static void hqo(std.yo* a, std.xz* _Ptr)
    {
        hqp((std.yx*)a, _Ptr);
    }

    internal unsafe static void hqp(std.yx* _Al, std.xz* _Ptr)
    {
        // Both hqo and hqp forward to hqq, which builds a 12-byte element in place at _Ptr.
        hqq(_Al, _Ptr);
    }

    internal unsafe static void hqq(std.yx* a, std.xz* _Ptr)
    {
        std.xz* ptr = (std.xz*)@new(12u, (void*)_Ptr);
        std.xz* ptr2 = null;
        if (ptr != null)
        {
            ptr2 = gvc(ptr);
        }
    }

    internal unsafe static lmx.elmx_error hqv(lmx.c_lmx_exception* a)
    {
        // The error code is stored as a 32-bit int at offset 12.
        return (lmx.elmx_error)(*(int*)((nint)a + 12));
    }

    internal unsafe static sbyte* hqw(lmx.c_lmx_exception* a)
    {
        // Uses the same offset-12 error code as hqv and passes it to ijs.
        return ijs((lmx.elmx_error)(*(int*)((nint)a + 12)));
    }

    internal unsafe static lmx.c_lmx_exception* hqx(lmx.c_lmx_exception* a, lmx.c_lmx_exception* A_0)
    {
        // dnc copies the base part first; only the 32-bit error code at offset 12 is then copied
        // here.
        dnc((std.exception*)a, (std.exception*)A_0);
        *(int*)((nint)a + 12) = *(int*)((nint)A_0 + 12);
        return a;
    }

    internal unsafe static void* hqy(lmx.c_lmx_exception* a, uint A_0)
    {
        // Teardown, then a 16-byte free when bit 0 of the flag is set, following the same pattern
        // as hou.
        hqu(a);
        if ((A_0 & 1u) != 0u)
        {
            delete((void*)a, 16u);
        }
        void* ptr = (void*)a;
        return ptr;
    }

    internal unsafe static sbyte* hrc(lmx.c_lmx_exception_with_name* a)
    {
        // The name pointer is stored at offset 16, right after the base exception's fields.
        sbyte* result = (sbyte*)*(int*)((nint)a + 16);
        return result;
    }

    internal unsafe static lmx.c_lmx_exception_with_name* hrd(lmx.c_lmx_exception_with_name* a, lmx.c_lmx_exception_with_name* A_0)
    {
        // Copies the base exception through hqx, then copies the name pointer. The pointer is
        // copied, not the characters it points to.
        hqx((lmx.c_lmx_exception*)a, (lmx.c_lmx_exception*)A_0);
        *(int*)((nint)a + 16) = *(int*)((nint)A_0 + 16);
        return a;
    }

    internal unsafe static void* hre(lmx.c_lmx_exception_with_name* a, uint A_0)
    {
        // The 20-byte size covers the base's 16 bytes plus the 4-byte name pointer.
        hrb(a);
        if ((A_0 & 1u) != 0u)
        {
            delete((void*)a, 20u);
        }
        void* ptr = (void*)a;
        return ptr;
    }

    internal unsafe static int hrh(lmx.c_lmx_reader_exception* a)
    {
        // An extra int is stored at offset 16 of the reader exception.
        return *(int*)((nint)a + 16);
    }

    internal unsafe static void hri(lmx.c_lmx_reader_exception* a)
    {
        hqu((lmx.c_lmx_exception*)a);
    }

    internal unsafe static lmx.c_lmx_reader_exception* hrj(lmx.c_lmx_reader_exception* a, lmx.c_lmx_reader_exception* A_0)
    {
        // hrj and kpo do the same thing: a base copy through hqx, then the int at offset 16.
        hqx((lmx.c_lmx_exception*)a, (lmx.c_lmx_exception*)A_0);
        *(int*)((nint)a + 16) = *(int*)((nint)A_0 + 16);
        return a;
    }

    internal unsafe static lmx.c_lmx_reader_exception* kpo(lmx.c_lmx_reader_exception* a, lmx.c_lmx_reader_exception* A_0)
    {
        hqx((lmx.c_lmx_exception*)a, (lmx.c_lmx_exception*)A_0);
        *(int*)((nint)a + 16) = *(int*)((nint)A_0 + 16);
        return a;
    }

    internal unsafe static void* hrk(lmx.c_lmx_reader_exception* a, uint A_0)
    {
        // The derived teardown hri only forwards to the base teardown hqu before an optional
        // 20-byte free.
        hri(a);
        if ((A_0 & 1u) != 0u)
        {
            delete((void*)a, 20u);
        }
        void* ptr = (void*)a;
        return ptr;
    }

    internal unsafe static void hrn(lmx.c_namespace_context* a)
    {
        fkh((std.jh*)a);
    }

    internal unsafe static std.ge* hrp(lmx.c_any_info* a)
    {
        // Returns the address of the embedded member at offset 24, not a copy of it.
        std.ge* result = (std.ge*)((nint)a + 24);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool hrs(int x)
    {
        // Zero and negative values are rejected before isspace is called. This keeps values such
        // as -1, used as an end marker, out of the C classifier, which is undefined for most
        // negative arguments.
        if (x <= 0)
        {
            return false;
        }
        return isspace(x) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool hrt(int x)
    {
        // Same guard as hrs, placed before the decimal-digit test.
        if (x <= 0)
        {
            return false;
        }
        return isdigit(x) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool hru(int x)
    {
        // Same guard as hrs, placed before the hexadecimal-digit test.
        if (x <= 0)
        {
            return false;
        }
        return isxdigit(x) != 0;
    }

    internal unsafe static int hrv(std.ge* r_lhs_in, sbyte* p_rhs_in, uint rhs_len_in)
    {
        // Passes a start of 0 and rhs_len_in twice, once as the length from the left side and once
        // as the length of the right side, to fkm.
        return fkm(r_lhs_in, 0u, rhs_len_in, p_rhs_in, rhs_len_in);
    }

    internal unsafe static int hrw(sbyte* p_1_in, sbyte* p_2_in)
    {
        // Case-insensitive C-string comparison. The result is negative, zero or positive, in the
        // same way as strcmp.
        return _stricmp(p_1_in, p_2_in);
    }

    internal unsafe static void hry(lmx.c_error* a, lmx.elmx_error_type A_0, lmx.elmx_error A_1, sbyte* A_2, int A_3, sbyte* A_4)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool hrz(lmx.c_error* a)
    {
        // True when either of the counters at offsets 8 and 12 is non-zero.
        return *(int*)((nint)a + 12) + *(int*)((nint)a + 8) != 0;
    }

    internal unsafe static lmx.elmx_error hsa(lmx.c_error* a)
    {
        // The error code is stored at offset 28 and the error type at offset 24.
        return (lmx.elmx_error)(*(int*)((nint)a + 28));
    }

    internal unsafe static lmx.elmx_error_type hsb(lmx.c_error* a)
    {
        return (lmx.elmx_error_type)(*(int*)((nint)a + 24));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool hsc(lmx.c_error* a)
    {
        // Looks only at the counter at offset 8, unlike hrz, which also counts offset 12.
        return *(int*)((nint)a + 8) != 0;
    }

    internal unsafe static lmx.c_error* hse(lmx.c_error* a, lmx.c_error* A_0)
    {
        *(int*)((nint)a + 4) = *(int*)((nint)A_0 + 4);
        *(int*)((nint)a + 8) = *(int*)((nint)A_0 + 8);
        *(int*)((nint)a + 12) = *(int*)((nint)A_0 + 12);
        *(int*)((nint)a + 16) = *(int*)((nint)A_0 + 16);
        *(int*)((nint)a + 20) = *(int*)((nint)A_0 + 20);
        *(int*)((nint)a + 24) = *(int*)((nint)A_0 + 24);
        *(int*)((nint)a + 28) = *(int*)((nint)A_0 + 28);
        *(int*)((nint)a + 32) = *(int*)((nint)A_0 + 32);
        return a;
    }

    internal unsafe static void* hsf(lmx.c_error* a, uint A_0)
    {
        hsd(a);
        if ((A_0 & 1u) != 0u)
        {
            // The 36 bytes cover offsets 0 to 32, which is nine 32-bit words.
            delete((void*)a, 36u);
        }
        void* ptr = (void*)a;
        return ptr;
    }

    internal unsafe static lmx.c_get_as_utf8* hsh(lmx.c_getter_error_binder* a)
    {
        // Both of the binder's stored pointers are read as 32-bit ints, at offsets 8 and 12.
        return (lmx.c_get_as_utf8*)*(int*)((nint)a + 8);
    }

    internal unsafe static lmx.c_get_as_utf8* hsi(lmx.c_getter_error_binder* a)
    {
        lmx.c_get_as_utf8* result = (lmx.c_get_as_utf8*)*(int*)((nint)a + 12);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool hsk(lmx.c_read* a)
    {
        // The base reader reports true, returns a null name and copies nothing.
        return true;
    }

    internal unsafe static sbyte* hsl(lmx.c_read* a)
    {
        return null;
    }

    internal unsafe static lmx.c_read* hsn(lmx.c_read* a, lmx.c_read* A_0)
    {
        return a;
    }

    internal unsafe static void* hso(lmx.c_read* a, uint A_0)
    {
        hsm(a);
        if ((A_0 & 1u) != 0u)
        {
            // The base reader is a single 4-byte word, so 4 bytes are freed.
            delete((void*)a, 4u);
        }
        void* ptr = (void*)a;
        return ptr;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool hss(lmx.c_read_memory* a)
    {
        return true;
    }

    internal unsafe static void hsu(lmx.c_read_memory* a)
    {
        *(int*)((nint)a + 32) = *(int*)((nint)a + 28);
    }

    internal unsafe static sbyte* hsv(lmx.c_read_memory* a)
    {
        // The string member at offset 4 provides the returned character pointer through fkq.
        sbyte* result = fkq((std.ge*)((nint)a + 4));
        return result;
    }

    internal unsafe static void hsw(lmx.c_read_memory* a, std.ge* r_source_id_in)
    {
        fks((std.ge*)((nint)a + 4), r_source_id_in);
    }

    internal unsafe static void hta(lmx.c_read_string* a)
    {
        hsr((lmx.c_read_memory*)a);
    }

    internal unsafe static void htc(lmx.c_read_file* a, [MarshalAs(UnmanagedType.U1)] bool leave_open_in)
    {
        *(sbyte*)((nint)a + 32) = (sbyte)(leave_open_in ? 0 : 1);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool htd(lmx.c_read_file* a)
    {
        // A file is open when its handle at offset 28 is non-zero.
        return *(int*)((nint)a + 28) != 0;
    }

    internal unsafe static int hte(lmx.c_read_file* a)
    {
        // Buffer layout: data at offset 33, at most 512 bytes, with the number of valid bytes at
        // offset 548 and the read position at offset 552. A refill is needed only when the
        // position has reached the count.
        if ((uint)(*(int*)((nint)a + 552)) >= (uint)(*(int*)((nint)a + 548)))
        {
            // With no open handle, -1 is returned as end of input.
            if (*(int*)((nint)a + 28) == 0)
            {
                return -1;
            }
            *(int*)((nint)a + 548) = (int)fread((void*)((nint)a + 33), 1u, 512u, *(int*)((nint)a + 28));
            // A zero-byte read means end of file or a read error, and both are reported as -1.
            if (*(int*)((nint)a + 548) == 0)
            {
                return -1;
            }
            *(int*)((nint)a + 552) = 0;
        }
        // The byte is widened as unsigned, 0 to 255, so it can never clash with the -1 end marker.
        byte result = (byte)(*(sbyte*)((nint)a + 33 + *(int*)((nint)a + 552)));
        *(int*)((nint)a + 552) = *(int*)((nint)a + 552) + 1;
        return result;
    }

    internal unsafe static void htf(lmx.c_read_file* a)
    {
        // Seeks to the start of the file. Clearing the count and position makes the next hte call
        // refill instead of serving old bytes.
        fseek(*(int*)((nint)a + 28), 0, 0);
        *(int*)((nint)a + 548) = 0;
        *(int*)((nint)a + 552) = 0;
    }

    internal unsafe static sbyte* htg(lmx.c_read_file* a)
    {
        sbyte* result = fkq((std.ge*)((nint)a + 4));
        return result;
    }

    internal unsafe static void hth(lmx.c_read_file* a)
    {
        // Closes only a non-zero handle. The handle is then zeroed, so htd reports false, hte
        // returns -1, and a second call does nothing.
        if (*(int*)((nint)a + 28) != 0)
        {
            fclose(*(int*)((nint)a + 28));
        }
        *(int*)((nint)a + 28) = 0;
    }

    internal unsafe static lmx.c_unget_buffer* htk(lmx.c_unget_buffer* a)
    {
        *(int*)((nint)a + 12) = 0;
        return a;
    }

    internal unsafe static void htl(lmx.c_unget_buffer* a)
    {
        *(int*)((nint)a + 12) = 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool htm(lmx.c_unget_buffer* a)
    {
        // True when the count at offset 12 is zero.
        return *(int*)((nint)a + 12) == 0;
    }

    internal unsafe static lmx.c_unget_buffer* kpp(lmx.c_unget_buffer* a, lmx.c_unget_buffer* A_0)
    {
        uint num = 0u;
        // Copies all three int slots at offsets 0, 4 and 8, then the count, regardless of how many
        // slots are in use.
        while (num < 3u)
        {
            *(int*)((nint)a + (int)(num * 4u)) = *(int*)((nint)A_0 + (int)(num * 4u));
            num++;
        }
        *(int*)((nint)a + 12) = *(int*)((nint)A_0 + 12);
        return a;
    }

    internal unsafe static void hts(lmx.c_entity_name_reader* a, [MarshalAs(UnmanagedType.U1)] bool is_markup_possible_in_entity_in)
    {
        *(bool*)((nint)a + 4) = is_markup_possible_in_entity_in;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool hts(lmx.c_entity_name_reader* a)
    {
        return 0 != *(byte*)((nint)a + 4);
    }

    internal unsafe static uint htu(lmx.c_entity_name_reader_for_c_str* a)
    {
        // The length is kept as an int at offset 12 and is returned as unsigned.
        return (uint)(*(int*)((nint)a + 12));
    }

    internal unsafe static lmx.gs* htv(lmx.gs* b, sbyte* a)
    {
        // Converts the C string with ijx and passes it to ime, then returns the same object for
        // chaining.
        ime((std.il*)b, ijx(a));
        return b;
    }

    internal unsafe static sbyte* htw(lmx.gs* a)
    {
        sbyte* result = imc((std.il*)a);
        return result;
    }

    internal unsafe static void htx(sbyte* a)
    {
        // Frees through the 1-byte delete form.
        delete((void*)a, 1u);
    }

    internal unsafe static void hua(lmx.c_get_as_utf8* a, int returned_in)
    {
        // A returned character is pushed into the unget buffer embedded at offset 44.
        hto((lmx.c_unget_buffer*)((nint)a + 44), returned_in);
    }

    internal unsafe static int huc(lmx.c_get_as_utf8* a)
    {
        return *(int*)((nint)a + 72);
    }

    internal unsafe static lmx.c_error* hud(lmx.c_get_as_utf8* a)
    {
        return (lmx.c_error*)*(int*)((nint)a + 8);
    }

    internal unsafe static lmx.c_dtd_active_entity* huk(lmx.c_dtd_active_entity* a, sbyte* p_entity_in)
    {
        *(int*)a = (int)p_entity_in;
        *(int*)((nint)a + 4) = (int)p_entity_in;
        htk((lmx.c_unget_buffer*)((nint)a + 8));
        return a;
    }

    internal unsafe static void hum(lmx.c_dtd_active_entity* a, int c_in)
    {
        // Pushes the character back into the entity's own unget buffer, not into a shared one.
        hto((lmx.c_unget_buffer*)((nint)a + 8), c_in);
    }

    internal unsafe static void hup(lmx.c_get_with_entities* a, sbyte* p_entity_tag_in, sbyte* p_value_in)
    {
        // hup and huq use the table at offset 92, while hur and hus use a separate table at offset
        // 108, so the two kinds of entity are stored and found independently.
        ils((lmx.ij*)((nint)a + 92), p_entity_tag_in, p_value_in);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool huq(lmx.c_get_with_entities* a, sbyte* p_entity_tag_in, sbyte** pp_entity_value_out_in)
    {
        // Returns whether the tag was found; the value is passed back through the out pointer.
        return ilr((lmx.ij*)((nint)a + 92), p_entity_tag_in, pp_entity_value_out_in);
    }

    internal unsafe static void hur(lmx.c_get_with_entities* a, sbyte* p_entity_tag_in, sbyte* p_value_in)
    {
        ils((lmx.ij*)((nint)a + 108), p_entity_tag_in, p_value_in);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool hus(lmx.c_get_with_entities* a, sbyte* p_entity_tag_in, sbyte** pp_entity_value_out_in)
    {
        return ilr((lmx.ij*)((nint)a + 108), p_entity_tag_in, pp_entity_value_out_in);
    }

    internal unsafe static uint hut(lmx.c_get_with_entities* a)
    {
        return ilx((std.ik*)((nint)a + 80));
    }

    internal unsafe static void huu(lmx.c_get_with_entities* a)
    {
        // The whitespace mode stored at offset 148 is read and passed to idg.
        idg(a, (lmx.elmx_whitespace)(*(int*)((nint)a + 148)));
    }

    internal unsafe static int huw(lmx.c_get_for_xml* a)
    {
        int result;
        while (true)
        {
            // Keeps reading until it gets a value above 32 or one that is not whitespace. -1 also
            // stops the loop, because hrs rejects it, so the end marker comes back as the result.
            int num = icz((lmx.c_get_with_entities*)a);
            result = num;
            if (num > 32 || !hrs(result))
            {
                break;
            }
        }
        return result;
    }

    internal unsafe static std.gt* hux(lmx.c_get_for_xml* a)
    {
        // Returns the address of the member at offset 156, not a copy.
        std.gt* result = (std.gt*)((nint)a + 156);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool huy(lmx.c_get_for_xml* a)
    {
        return *(byte*)((nint)a + 168) != 0;
    }

    internal unsafe static lmx.c_get_for_xml* hva(lmx.c_dtd_util* a)
    {
        // Offset 0 holds the reader pointer that hva returns, and hvb and hvc read and push back
        // through that same pointer.
        lmx.c_get_for_xml* result = (lmx.c_get_for_xml*)*(int*)a;
        return result;
    }

    internal unsafe static int hvb(lmx.c_dtd_util* a)
    {
        return icz(*(int*)a);
    }

    internal unsafe static void hvc(lmx.c_dtd_util* a, int returned_in)
    {
        ida(*(int*)a, returned_in);
    }

    internal unsafe static void hvd(lmx.c_enumerated_namespaces* a)
    {
        fdv((lmx.gu*)((nint)a + 4));
    }

    internal unsafe static lmx.c_xml_local* hve(lmx.c_xml_local* a)
    {
        *(int*)a = 0;
        *(int*)((nint)a + 4) = 0;
        dza((lmx.gu*)((nint)a + 8));
        return a;
    }

    internal unsafe static lmx.c_xml_local* hve(lmx.c_xml_local* a, lmx.c_xml_local* r_previous_in)
    {
        *(int*)a = (int)r_previous_in;
        *(int*)((nint)a + 4) = *(int*)((nint)r_previous_in + 4);
        dza((lmx.gu*)((nint)a + 8));
        return a;
    }

    internal unsafe static void hvf(lmx.c_xml_local* a)
    {
        fdv((lmx.gu*)((nint)a + 8));
    }

    internal unsafe static void hvi(lmx.c_attribute_data* a)
    {
        ild((std.ig*)a);
    }

    internal unsafe static void hvj(lmx.c_attribute_data* a)
    {
        // After ila is called with zero, the read cursor at offset 12 is reset.
        ila((std.ig*)a, 0u);
        *(int*)((nint)a + 12) = 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool hvk(lmx.c_attribute_data* a)
    {
        return iky((std.ig*)a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool hvl(lmx.c_attribute_data* a)
    {
        bool result = true;
        if (!iky((std.ig*)a))
        {
            // Finished when the buffer is empty, or when the cursor sits on a zero byte in the
            // last slot. For example, with size 4, a zero at cursor 3 gives true; a zero at cursor
            // 2 gives false because 3 is less than 4.
            if (*kpt((std.ig*)a, (uint)(*(int*)((nint)a + 12))) != 0 || (uint)(*(int*)((nint)a + 12) + 1) < ikz((std.ig*)a))
            {
                result = false;
            }
        }
        return result;
    }

    internal unsafe static void hvm(lmx.c_attribute_data* a)
    {
        *(int*)((nint)a + 12) = 0;
    }

    internal unsafe static void hvp(lmx.c_attribute_data* a)
    {
        hvn(a, 0);
    }

    internal unsafe static int hvq(lmx.c_attribute_data* a)
    {
        int result;
        // Peeks without moving the cursor. A zero byte gives -1; any other byte gives its unsigned
        // value.
        if (*kpt((std.ig*)a, (uint)(*(int*)((nint)a + 12))) == 0)
        {
            result = -1;
        }
        else
        {
            result = (byte)(*kpt((std.ig*)a, (uint)(*(int*)((nint)a + 12))));
        }
        return result;
    }

    internal unsafe static int hvr(lmx.c_attribute_data* a)
    {
        int result;
        if (*ikx((std.ig*)a, (uint)(*(int*)((nint)a + 12))) == 0)
        {
            result = -1;
        }
        else
        {
            // The current index is saved before the cursor is incremented, so the character
            // returned is the one at the old position.
            uint num = (uint)(*(int*)((nint)a + 12));
            *(int*)((nint)a + 12) = *(int*)((nint)a + 12) + 1;
            result = (byte)(*ikx((std.ig*)a, num));
        }
        return result;
    }

    internal unsafe static void hvs(lmx.c_attribute_data* a)
    {
        // Moves forward one byte unless the cursor is on a zero byte, so it never passes the end
        // of a value.
        if (*ikx((std.ig*)a, (uint)(*(int*)((nint)a + 12))) != 0)
        {
            *(int*)((nint)a + 12) = *(int*)((nint)a + 12) + 1;
        }
    }

    internal unsafe static void hvu(lmx.c_attribute_data* a)
    {
        // Skips to the zero that ends the current value.
        while (*ikx((std.ig*)a, (uint)(*(int*)((nint)a + 12))) != 0)
        {
            *(int*)((nint)a + 12) = *(int*)((nint)a + 12) + 1;
        }
        // Steps past that zero only when another byte follows within the size. For example, with
        // size 6 and the zero at 5, the cursor stays at 5.
        if ((uint)(*(int*)((nint)a + 12) + 1) < ikz((std.ig*)a))
        {
            *(int*)((nint)a + 12) = *(int*)((nint)a + 12) + 1;
        }
    }

    internal unsafe static uint hvv(lmx.c_attribute_data* a)
    {
        return ikz((std.ig*)a);
    }

    internal unsafe static sbyte* hvw(lmx.c_attribute_data* a)
    {
        // Without an index, returns the address at the current cursor; the overload below takes an
        // explicit index instead.
        return kpt((std.ig*)a, (uint)(*(int*)((nint)a + 12)));
    }

    internal unsafe static sbyte* hvw(lmx.c_attribute_data* a, uint index_in)
    {
        sbyte* result = kpt((std.ig*)a, index_in);
        return result;
    }

    internal unsafe static void hvy(lmx.c_external_transcoder_factory* r_default_external_transcoder_factory_in)
    {
        ice(r_default_external_transcoder_factory_in);
    }

    internal static void hvz()
    {
        icf();
    }

    internal unsafe static void hwa(lmx.c_xml* a, lmx.c_external_transcoder_factory* r_external_transcoder_factory_in)
    {
        icg((lmx.c_get_as_utf8*)a, r_external_transcoder_factory_in);
    }

    internal unsafe static void hwb(lmx.c_xml* a)
    {
        ich((lmx.c_get_as_utf8*)a);
    }

    internal unsafe static sbyte* hwc(lmx.c_xml* a)
    {
        sbyte* result = hub((lmx.c_get_as_utf8*)a);
        return result;
    }

    internal unsafe static int hwd(lmx.c_xml* a)
    {
        int result = huc((lmx.c_get_as_utf8*)a);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool hwe(lmx.c_xml* a, bool* p_is_end_of_element_in)
    {
        bool result = idq((lmx.c_get_for_xml*)a, p_is_end_of_element_in);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool hwf(int event_in)
    {
        // True only for event codes 2 and 3.
        return event_in == 2 || event_in == 3;
    }

    internal unsafe static std.gt* hwg(lmx.c_xml* a)
    {
        std.gt* result = hux((lmx.c_get_for_xml*)a);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool hwh(lmx.c_xml* a)
    {
        bool result = huy((lmx.c_get_for_xml*)a);
        return result;
    }

    internal unsafe static void hwi(lmx.c_xml_list_tokeniser* a)
    {
        fkt((std.ge*)a);
    }

    internal unsafe static lmx.elmx_whitespace hwm(lmx.c_untyped_validation_spec* a)
    {
        // The whitespace mode is the first 32-bit word of the spec.
        return (lmx.elmx_whitespace)(*(int*)a);
    }
}

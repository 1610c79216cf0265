/*
 * Static helpers that work on native-layout records through raw pointers, reaching each field by a
 * fixed byte offset and passing each operation on to another Module1 routine. Record types that
 * begin with a CblockType part (the sequence, normalization and baseline blocks) handle that part
 * through eal or eao, then handle their own field at offset 92. CInnersequenceBlockType keeps a
 * tag at offset 4 and a payload slot at offset 8. Tags 0 to 4 select one of five payload types,
 * and 5 matches no case. Each unmarshal helper wrapper reads a record pointer at offset 32 and a
 * reader pointer at offset 36, then passes both on.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
  /// <summary>
  /// Views self as lmx.hc* and runs eac, which calls fkd on the same address viewed as lmx.jf*. The
  /// original pointer is returned, so calls can be nested.
  /// </summary>
  internal unsafe static lmx.gz* dzx(lmx.gz* self)
  {
    eac((lmx.hc*)self);
    return self;
  }

  /// <summary>
  /// Forwards the same address to fke as lmx.hc*; nothing else is touched.
  /// </summary>
  internal unsafe static void dzy(lmx.gz* self)
  {
    fke((lmx.hc*)self);
  }

  /// <summary>
  /// Reaches the same fkd routine that eac uses, so lmx.ha and lmx.hc share this path. Returns self
  /// unchanged.
  /// </summary>
  internal unsafe static lmx.ha* dzz(lmx.ha* self)
  {
    fkd((lmx.jf*)self);
    return self;
  }

  /// <summary>
  /// Forwards the same address to fkb as lmx.jf*.
  /// </summary>
  internal unsafe static void eaa(lmx.ha* self)
  {
    fkb((lmx.jf*)self);
  }

  /// <summary>
  /// Forwards to fjr with the address viewed as lmx.je*, then returns self.
  /// </summary>
  internal unsafe static lmx.hb* eab(lmx.hb* self)
  {
    fjr((lmx.je*)self);
    return self;
  }

  /// <summary>
  /// Viewed as lmx.jf*, the address goes to fkd. dzx reaches fkd through this method.
  /// </summary>
  internal unsafe static lmx.hc* eac(lmx.hc* self)
  {
    fkd((lmx.jf*)self);
    return self;
  }

  /// <summary>
  /// Goes through eak, which ends in fkc on lmx.jf* views of both arguments. The result is always
  /// self and never other, so chained calls keep working on the left operand.
  /// </summary>
  internal unsafe static lmx.gz* eah(lmx.gz* self, lmx.gz* other)
  {
    eak((lmx.hc*)self, (lmx.hc*)other);
    lmx.gz* result = self;
    return result;
  }

  /// <summary>
  /// Calls the same fkc routine as eak, directly for lmx.ha, and returns self.
  /// </summary>
  internal unsafe static lmx.ha* eai(lmx.ha* self, lmx.ha* other)
  {
    fkc((lmx.jf*)self, (lmx.jf*)other);
    lmx.ha* result = self;
    return result;
  }

  /// <summary>
  /// Passes both addresses to fjq as lmx.je* and returns self.
  /// </summary>
  internal unsafe static lmx.hb* eaj(lmx.hb* self, lmx.hb* other)
  {
    fjq((lmx.je*)self, (lmx.je*)other);
    lmx.hb* result = self;
    return result;
  }

  /// <summary>
  /// The end point of eah: both arguments go to fkc as lmx.jf*, and self comes back.
  /// </summary>
  internal unsafe static lmx.hc* eak(lmx.hc* self, lmx.hc* other)
  {
    fkc((lmx.jf*)self, (lmx.jf*)other);
    lmx.hc* result = self;
    return result;
  }

  /// <summary>
  /// Handles the CblockType fields in layout order, pairing each field of self with the field at
  /// the same offset in r_rhs. Three lmx.jf fields, 28 bytes apart at offsets 4, 32 and 60, go
  /// through fka. Two lmx.je fields at 88 and 90 go through fjo. Derived records call this first
  /// and then handle offset 92, so changing this layout also means changing 92 in ecu, eho and eim.
  /// </summary>
  internal unsafe static void eal(_gandalf.CblockType* self, _gandalf.CblockType* r_rhs)
  {
    fka((lmx.jf*)((sbyte*)self + 4), (lmx.jf*)((sbyte*)r_rhs + 4));
    fka((lmx.jf*)((sbyte*)self + 32), (lmx.jf*)((sbyte*)r_rhs + 32));
    fka((lmx.jf*)((sbyte*)self + 60), (lmx.jf*)((sbyte*)r_rhs + 60));
    fjo((lmx.je*)((sbyte*)self + 88), (lmx.je*)((sbyte*)r_rhs + 88));
    fjo((lmx.je*)((sbyte*)self + 90), (lmx.je*)((sbyte*)r_rhs + 90));
  }

  /// <summary>
  /// Returns true only when none of the five field tests returns true. fju covers the lmx.jf fields
  /// and fji the lmx.je fields, in the same offset order as eal. The first test that returns true
  /// ends the chain with false. Example: if only the field at 60 makes fju return true, the tests
  /// at 4 and 32 run, 60 gives false, and the fields at 88 and 90 are never read.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool eao(_gandalf.CblockType* self, _gandalf.CblockType* r_rhs)
  {
    bool result;
    if (fju((lmx.jf*)((sbyte*)self + 4), (lmx.jf*)((sbyte*)r_rhs + 4)))
    {
      result = false;
    }
    else if (fju((lmx.jf*)((sbyte*)self + 32), (lmx.jf*)((sbyte*)r_rhs + 32)))
    {
      result = false;
    }
    else if (fju((lmx.jf*)((sbyte*)self + 60), (lmx.jf*)((sbyte*)r_rhs + 60)))
    {
      result = false;
    }
    else if (fji((lmx.je*)((sbyte*)self + 88), (lmx.je*)((sbyte*)r_rhs + 88)))
    {
      result = false;
    }
    else if (fji((lmx.je*)((sbyte*)self + 90), (lmx.je*)((sbyte*)r_rhs + 90)))
    {
      result = false;
    }
    else
    {
      result = true;
    }
    return result;
  }

  /// <summary>
  /// Unpacks the helper: the record pointer stored at offset 32 and the reader pointer at offset 36
  /// go to ebc with p_error, and ebc's bool is returned as is. Both slots must hold valid pointers,
  /// because they are dereferenced without a check.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool eax(_gandalf.ad.__l2.CblockTypeUnmarshalHelper* self, lmx.elmx_error* p_error)
  {
    bool result = ebc(*(_gandalf.CblockType**)((sbyte*)self + 32), *(lmx.c_xml_reader**)((sbyte*)self + 36), p_error);
    return result;
  }

  /// <summary>
  /// Same unpacking as eax, but ebd's error code is returned in place of a bool.
  /// </summary>
  internal unsafe static lmx.elmx_error eay(_gandalf.ad.__l2.CblockTypeUnmarshalHelper* self)
  {
    lmx.elmx_error result = ebd(*(_gandalf.CblockType**)((sbyte*)self + 32), *(lmx.c_xml_reader**)((sbyte*)self + 36));
    return result;
  }

  /// <summary>
  /// Same unpacking, sent to ebe. For CblockType that routine reads nothing and returns true, so
  /// this call always reports true.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool eaz(_gandalf.ad.__l2.CblockTypeUnmarshalHelper* self, lmx.elmx_error* p_error)
  {
    bool result = ebe(*(_gandalf.CblockType**)((sbyte*)self + 32), *(lmx.c_xml_reader**)((sbyte*)self + 36), p_error);
    return result;
  }

  /// <summary>
  /// Passes the helper to hzf as lmx.c_unmarshal_helper*. efb, egf, egz and eie make the same call
  /// for their helper types.
  /// </summary>
  internal unsafe static void ebb(_gandalf.ad.__l2.CblockTypeUnmarshalHelper* self)
  {
    hzf((lmx.c_unmarshal_helper*)self);
  }

  /// <summary>
  /// Ignores all three arguments and never writes *p_error. The result is always true.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool ebe(_gandalf.CblockType* self, lmx.c_xml_reader* r_reader, lmx.elmx_error* p_error)
  {
    bool result = true;
    return result;
  }

  /// <summary>
  /// The reader and the byte are not inspected, and ELMX_OK is always returned.
  /// </summary>
  internal unsafe static lmx.elmx_error ebk(lmx.c_xml_reader* r_reader, byte* r_value)
  {
    lmx.elmx_error result = lmx.elmx_error.ELMX_OK;
    return result;
  }

  /// <summary>
  /// Forwards the address to dzo as lmx.c_untyped_validation_spec*. ecd does the same for lmx.he.
  /// </summary>
  internal unsafe static void ebn(lmx.hd* self)
  {
    dzo((lmx.c_untyped_validation_spec*)self);
  }

  /// <summary>
  /// Tests the value with jnw. A value that jnw accepts returns ELMX_OK without calling hxp. A
  /// rejected value is reported to the reader through hxp with ELMX_VALUE_BAD_FORMAT, and only a
  /// non-OK return from hxp becomes the result. So a rejected value still yields ELMX_OK when hxp
  /// returns ELMX_OK.
  /// </summary>
  internal unsafe static lmx.elmx_error ebz(lmx.c_xml_reader* r_reader, std.ge* r_value)
  {
    lmx.elmx_error error = lmx.elmx_error.ELMX_OK;
    lmx.elmx_error result;
    if (!jnw(r_value))
    {
      error = hxp(r_reader, lmx.elmx_error.ELMX_VALUE_BAD_FORMAT);
      if (error != lmx.elmx_error.ELMX_OK)
      {
        result = error;
        return result;
      }
    }
    result = lmx.elmx_error.ELMX_OK;
    return result;
  }

  /// <summary>
  /// Neither argument is read; the result is always ELMX_OK.
  /// </summary>
  internal unsafe static lmx.elmx_error eca(lmx.c_xml_reader* r_reader, double* r_value)
  {
    lmx.elmx_error result = lmx.elmx_error.ELMX_OK;
    return result;
  }

  internal unsafe static void ecd(lmx.he* self)
  {
    dzo((lmx.c_untyped_validation_spec*)self);
  }

  /// <summary>
  /// Runs fiq on the address viewed as lmx.hg*, then returns self for nesting.
  /// </summary>
  internal unsafe static lmx.hf* eco(lmx.hf* self)
  {
    fiq((lmx.hg*)self);
    return self;
  }

  /// <summary>
  /// Forwards to fio with the address viewed as lmx.jd*.
  /// </summary>
  internal unsafe static void ecp(lmx.hg* self)
  {
    fio((lmx.jd*)self);
  }

  /// <summary>
  /// The body is empty: neither the CblockType part nor the field at 92 is touched.
  /// </summary>
  internal unsafe static void ecq(_gandalf.CsequenceBlockType* self)
  {
  }

  /// <summary>
  /// Forwards both addresses to fip as lmx.hg* and returns self, not other.
  /// </summary>
  internal unsafe static lmx.hf* ect(lmx.hf* self, lmx.hf* other)
  {
    fip((lmx.hg*)self, (lmx.hg*)other);
    lmx.hf* result = self;
    return result;
  }

  /// <summary>
  /// Handles the CblockType part through eal before the lmx.hf field at offset 92 goes to fja. Both
  /// parts of r_rhs are paired with self in layout order.
  /// </summary>
  internal unsafe static void ecu(_gandalf.CsequenceBlockType* self, _gandalf.CsequenceBlockType* r_rhs)
  {
    eal((_gandalf.CblockType*)self, (_gandalf.CblockType*)r_rhs);
    fja((lmx.hf*)((sbyte*)self + 92), (lmx.hf*)((sbyte*)r_rhs + 92));
  }

  /// <summary>
  /// Reuses eao for the CblockType part, then tests the lmx.hf field at 92 with fir. A false from
  /// eao or a true from fir gives false. fir is not called when eao has already returned false.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool ecx(_gandalf.CsequenceBlockType* self, _gandalf.CsequenceBlockType* r_rhs)
  {
    bool result;
    if (!eao((_gandalf.CblockType*)self, (_gandalf.CblockType*)r_rhs))
    {
      result = false;
    }
    else if (fir((lmx.hf*)((sbyte*)self + 92), (lmx.hf*)((sbyte*)r_rhs + 92)))
    {
      result = false;
    }
    else
    {
      result = true;
    }
    return result;
  }

  /// <summary>
  /// Writes 0 to the slot at offset 8 and 5 to the tag at offset 4. No case in edd or edr handles
  /// 5, so edd run on a record in this state only writes the same two values again.
  /// </summary>
  internal unsafe static void eda(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self)
  {
    *(int*)((sbyte*)self + 8) = 0;
    *(int*)((sbyte*)self + 4) = 5;
  }

  /// <summary>
  /// Reads the tag at offset 4 to learn which of five payload types the slot at offset 8 points to.
  /// A non-null payload is released through the matching ede to edi call with flags 1. Tag and slot
  /// are then reset to the values eda writes. Example: tag 3 with a non-null lmx.hk* goes to edh,
  /// which runs fjd and deletes 8 bytes. Tag 5, or any value outside 0 to 4, goes straight to the
  /// reset. A second call finds tag 5 and only repeats the reset.
  /// </summary>
  internal unsafe static void edd(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self)
  {
    switch (*(int*)((sbyte*)self + 4))
    {
      case 0:
        {
          lmx.hh* detrendBlock = *(lmx.hh**)((sbyte*)self + 8);
          void* released;
          // A null slot is accepted for any tag, and nothing is called for it.
          if (detrendBlock != null)
          {
            // Flags 1 sets bit 0, so ede also passes the block to delete after fjg.
            released = ede(detrendBlock, 1u);
          }
          else
          {
            released = (void*)null;
          }

          break;
        }
      case 1:
        {
          lmx.hi* convolutionBlock = *(lmx.hi**)((sbyte*)self + 8);
          void* released;
          if (convolutionBlock != null)
          {
            released = edf(convolutionBlock, 1u);
          }
          else
          {
            released = (void*)null;
          }

          break;
        }
      case 2:
        {
          lmx.hj* directiveBlock = *(lmx.hj**)((sbyte*)self + 8);
          void* released;
          if (directiveBlock != null)
          {
            released = edg(directiveBlock, 1u);
          }
          else
          {
            released = (void*)null;
          }

          break;
        }
      case 3:
        {
          lmx.hk* pcaBlock = *(lmx.hk**)((sbyte*)self + 8);
          void* released;
          if (pcaBlock != null)
          {
            released = edh(pcaBlock, 1u);
          }
          else
          {
            released = (void*)null;
          }

          break;
        }
      case 4:
        {
          lmx.hl* regressionBlock = *(lmx.hl**)((sbyte*)self + 8);
          void* released;
          if (regressionBlock != null)
          {
            released = edi(regressionBlock, 1u);
          }
          else
          {
            released = (void*)null;
          }

          break;
        }
    }

    *(int*)((sbyte*)self + 8) = 0;
    *(int*)((sbyte*)self + 4) = 5;
  }

  /// <summary>
  /// Runs fjg on the payload, then calls delete with size 8 only when bit 0 of flags is set. With
  /// flags 0 the block is left in place. The address passed in is returned in both cases, and edd
  /// discards it.
  /// </summary>
  internal unsafe static void* ede(lmx.hh* self, uint flags)
  {
    fjg(self);
    if ((flags & 1) != 0)
    {
      delete((void*)self, 8u);
    }
    void* result = (void*)self;
    return result;
  }

  /// <summary>
  /// Same pattern as ede, using fjf for the lmx.hi payload that edd selects with tag 1.
  /// </summary>
  internal unsafe static void* edf(lmx.hi* self, uint flags)
  {
    fjf(self);
    if ((flags & 1) != 0)
    {
      delete((void*)self, 8u);
    }
    void* result = (void*)self;
    return result;
  }

  /// <summary>
  /// Same pattern, using fje for the lmx.hj payload that goes with tag 2.
  /// </summary>
  internal unsafe static void* edg(lmx.hj* self, uint flags)
  {
    fje(self);
    if ((flags & 1) != 0)
    {
      delete((void*)self, 8u);
    }
    void* result = (void*)self;
    return result;
  }

  /// <summary>
  /// Same pattern, using fjd for the lmx.hk payload that goes with tag 3.
  /// </summary>
  internal unsafe static void* edh(lmx.hk* self, uint flags)
  {
    fjd(self);
    if ((flags & 1) != 0)
    {
      delete((void*)self, 8u);
    }
    void* result = (void*)self;
    return result;
  }

  /// <summary>
  /// Same pattern, using fjc for the lmx.hl payload that goes with tag 4.
  /// </summary>
  internal unsafe static void* edi(lmx.hl* self, uint flags)
  {
    fjc(self);
    if ((flags & 1) != 0)
    {
      delete((void*)self, 8u);
    }
    void* result = (void*)self;
    return result;
  }

  /// <summary>
  /// SpecialName marks the method name as special in metadata. The body passes both addresses as
  /// lmx.iw* to fgw and returns self.
  /// </summary>
  [SpecialName]
  internal unsafe static lmx.hh* edj(lmx.hh* self, lmx.hh* other)
  {
    fgw((lmx.iw*)self, (lmx.iw*)other);
    return self;
  }

  /// <summary>
  /// Passes both addresses as lmx.ia* to fds and returns self.
  /// </summary>
  [SpecialName]
  internal unsafe static lmx.hi* edk(lmx.hi* self, lmx.hi* other)
  {
    fds((lmx.ia*)self, (lmx.ia*)other);
    return self;
  }

  /// <summary>
  /// Passes both addresses as lmx.hz* to fdn and returns self.
  /// </summary>
  [SpecialName]
  internal unsafe static lmx.hj* edl(lmx.hj* self, lmx.hj* other)
  {
    fdn((lmx.hz*)self, (lmx.hz*)other);
    return self;
  }

  /// <summary>
  /// Passes both addresses as lmx.hy* to fdi and returns self.
  /// </summary>
  [SpecialName]
  internal unsafe static lmx.hk* edm(lmx.hk* self, lmx.hk* other)
  {
    fdi((lmx.hy*)self, (lmx.hy*)other);
    return self;
  }

  /// <summary>
  /// Passes both addresses as lmx.hx* to fdd and returns self.
  /// </summary>
  [SpecialName]
  internal unsafe static lmx.hl* edn(lmx.hl* self, lmx.hl* other)
  {
    fdd((lmx.hx*)self, (lmx.hx*)other);
    return self;
  }

  /// <summary>
  /// The payload union at offset 8 goes to gal before the tag at offset 4 goes to gam. The two are
  /// handled as separate fields, not through the tag switch that edd and edr use.
  /// </summary>
  internal unsafe static void edo(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self, _gandalf.CsequenceBlockType.CInnersequenceBlockType* r_rhs)
  {
    gal((_gandalf.CsequenceBlockType.CInnersequenceBlockType.u_InnersequenceBlockType*)((sbyte*)self + 8), (_gandalf.CsequenceBlockType.CInnersequenceBlockType.u_InnersequenceBlockType*)((sbyte*)r_rhs + 8));
    gam((_gandalf.CsequenceBlockType.CInnersequenceBlockType.Chosen*)((sbyte*)self + 4), (_gandalf.CsequenceBlockType.CInnersequenceBlockType.Chosen*)((sbyte*)r_rhs + 4));
  }

  /// <summary>
  /// Compares tags first, so records with different tags give false without their payloads being
  /// read. With equal tags from 0 to 4, the matching routine (fgs, fdo, fdj, fde or fcz) receives
  /// both payload pointers, and a true result gives false. Equal tags outside 0 to 4, such as two
  /// records in the state eda sets, give true after only the tag check.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool edr(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self, _gandalf.CsequenceBlockType.CInnersequenceBlockType* r_rhs)
  {
    bool result;
    if (*(int*)((sbyte*)self + 4) != *(int*)((sbyte*)r_rhs + 4))
    {
      result = false;
    }
    else
    {
      switch (*(int*)((sbyte*)self + 4))
      {
        case 0:
          {
            bool differs = fgs(*(lmx.hh**)((sbyte*)self + 8), *(lmx.hh**)((sbyte*)r_rhs + 8));
            if (differs)
            {
              result = false;
              return result;
            }

            break;
          }
        case 1:
          {
            bool differs = fdo(*(lmx.hi**)((sbyte*)self + 8), *(lmx.hi**)((sbyte*)r_rhs + 8));
            if (differs)
            {
              result = false;
              return result;
            }

            break;
          }
        case 2:
          {
            bool differs = fdj(*(lmx.hj**)((sbyte*)self + 8), *(lmx.hj**)((sbyte*)r_rhs + 8));
            if (differs)
            {
              result = false;
              return result;
            }

            break;
          }
        case 3:
          {
            bool differs = fde(*(lmx.hk**)((sbyte*)self + 8), *(lmx.hk**)((sbyte*)r_rhs + 8));
            if (differs)
            {
              result = false;
              return result;
            }

            break;
          }
        case 4:
          {
            bool differs = fcz(*(lmx.hl**)((sbyte*)self + 8), *(lmx.hl**)((sbyte*)r_rhs + 8));
            if (differs)
            {
              result = false;
              return result;
            }

            break;
          }
      }

      result = true;
    }
    return result;
  }

  /// <summary>
  /// Calls edu on the record before the slot at offset 8 is read as lmx.hh*, the payload type edd
  /// pairs with tag 0. Returns what fgu gives for it. kjr, kjt, kjv and kjx follow the same order
  /// with edx, eea, eed and eeg for tags 1 to 4.
  /// </summary>
  internal unsafe static _gandalf.CvelvivelDetrendBlockType* kjp(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self)
  {
    edu(self);
    _gandalf.CvelvivelDetrendBlockType* result = fgu(*(lmx.hh**)((sbyte*)self + 8));
    return result;
  }

  /// <summary>
  /// Gets the target through kjp, so edu has run before ejl receives it along with value. ejl's
  /// pointer is the result.
  /// </summary>
  internal unsafe static _gandalf.CvelvivelDetrendBlockType* edt(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self, _gandalf.CvelvivelDetrendBlockType* value)
  {
    _gandalf.CvelvivelDetrendBlockType* result = ejl(kjp(self), value);
    return result;
  }

  /// <summary>
  /// Runs edu first, like kjp, then passes the lmx.hh* slot and p to fgt.
  /// </summary>
  internal unsafe static _gandalf.CvelvivelDetrendBlockType* kjq(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self, _gandalf.CvelvivelDetrendBlockType* p)
  {
    edu(self);
    _gandalf.CvelvivelDetrendBlockType* result = fgt(*(lmx.hh**)((sbyte*)self + 8), p);
    return result;
  }

  /// <summary>
  /// Runs edx before the slot is read as lmx.hi*, the payload type for tag 1, and returns fdq's
  /// result.
  /// </summary>
  internal unsafe static _gandalf.CvelvivelConvolutionBlockType* kjr(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self)
  {
    edx(self);
    _gandalf.CvelvivelConvolutionBlockType* result = fdq(*(lmx.hi**)((sbyte*)self + 8));
    return result;
  }

  /// <summary>
  /// Gets the target through kjr, so edx runs first, then hands it and value to exd.
  /// </summary>
  internal unsafe static _gandalf.CvelvivelConvolutionBlockType* edw(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self, _gandalf.CvelvivelConvolutionBlockType* value)
  {
    _gandalf.CvelvivelConvolutionBlockType* result = exd(kjr(self), value);
    return result;
  }

  /// <summary>
  /// Runs edx, then passes the lmx.hi* slot and p to fdp.
  /// </summary>
  internal unsafe static _gandalf.CvelvivelConvolutionBlockType* kjs(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self, _gandalf.CvelvivelConvolutionBlockType* p)
  {
    edx(self);
    _gandalf.CvelvivelConvolutionBlockType* result = fdp(*(lmx.hi**)((sbyte*)self + 8), p);
    return result;
  }

  /// <summary>
  /// Runs eea before the slot is read as lmx.hj*, the payload type for tag 2, and returns fdl's
  /// result.
  /// </summary>
  internal unsafe static _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* kjt(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self)
  {
    eea(self);
    _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* result = fdl(*(lmx.hj**)((sbyte*)self + 8));
    return result;
  }

  /// <summary>
  /// Gets the target through kjt, then hands it and value to eso.
  /// </summary>
  internal unsafe static _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* edz(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self, _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* value)
  {
    _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* result = eso(kjt(self), value);
    return result;
  }

  /// <summary>
  /// Runs eea, then passes the lmx.hj* slot and p to fdk.
  /// </summary>
  internal unsafe static _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* kju(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self, _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* p)
  {
    eea(self);
    _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* result = fdk(*(lmx.hj**)((sbyte*)self + 8), p);
    return result;
  }

  /// <summary>
  /// Runs eed before the slot is read as lmx.hk*, the payload type for tag 3, and returns fdg's
  /// result.
  /// </summary>
  internal unsafe static _gandalf.CvelvivelPCAPredictBlockType* kjv(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self)
  {
    eed(self);
    _gandalf.CvelvivelPCAPredictBlockType* result = fdg(*(lmx.hk**)((sbyte*)self + 8));
    return result;
  }

  /// <summary>
  /// Gets the target through kjv, then hands it and value to fbc.
  /// </summary>
  internal unsafe static _gandalf.CvelvivelPCAPredictBlockType* eec(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self, _gandalf.CvelvivelPCAPredictBlockType* value)
  {
    _gandalf.CvelvivelPCAPredictBlockType* result = fbc(kjv(self), value);
    return result;
  }

  /// <summary>
  /// Runs eed, then passes the lmx.hk* slot and p to fdf.
  /// </summary>
  internal unsafe static _gandalf.CvelvivelPCAPredictBlockType* kjw(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self, _gandalf.CvelvivelPCAPredictBlockType* p)
  {
    eed(self);
    _gandalf.CvelvivelPCAPredictBlockType* result = fdf(*(lmx.hk**)((sbyte*)self + 8), p);
    return result;
  }

  /// <summary>
  /// Runs eeg before the slot is read as lmx.hl*, the payload type for tag 4, and returns fdb's
  /// result.
  /// </summary>
  internal unsafe static _gandalf.CvelvivelRegressionVectorPredictBlockType* kjx(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self)
  {
    eeg(self);
    _gandalf.CvelvivelRegressionVectorPredictBlockType* result = fdb(*(lmx.hl**)((sbyte*)self + 8));
    return result;
  }

  /// <summary>
  /// Gets the target through kjx, then hands it and value to evr.
  /// </summary>
  internal unsafe static _gandalf.CvelvivelRegressionVectorPredictBlockType* eef(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self, _gandalf.CvelvivelRegressionVectorPredictBlockType* value)
  {
    _gandalf.CvelvivelRegressionVectorPredictBlockType* result = evr(kjx(self), value);
    return result;
  }

  /// <summary>
  /// Runs eeg, then passes the lmx.hl* slot and p to fda.
  /// </summary>
  internal unsafe static _gandalf.CvelvivelRegressionVectorPredictBlockType* kjy(_gandalf.CsequenceBlockType.CInnersequenceBlockType* self, _gandalf.CvelvivelRegressionVectorPredictBlockType* p)
  {
    eeg(self);
    _gandalf.CvelvivelRegressionVectorPredictBlockType* result = fda(*(lmx.hl**)((sbyte*)self + 8), p);
    return result;
  }

  /// <summary>
  /// Passes index to kkx together with the lmx.hf field at offset 92. This method does not check
  /// index itself.
  /// </summary>
  internal unsafe static _gandalf.CsequenceBlockType.CInnersequenceBlockType* eel(_gandalf.CsequenceBlockType* self, uint index)
  {
    _gandalf.CsequenceBlockType.CInnersequenceBlockType* result = kkx((lmx.hf*)((sbyte*)self + 92), index);
    return result;
  }

  /// <summary>
  /// Returns fix's result for the lmx.hf field at offset 92.
  /// </summary>
  internal unsafe static _gandalf.CsequenceBlockType.CInnersequenceBlockType* een(_gandalf.CsequenceBlockType* self)
  {
    _gandalf.CsequenceBlockType.CInnersequenceBlockType* result = fix((lmx.hf*)((sbyte*)self + 92));
    return result;
  }

  /// <summary>
  /// Passes index to fiz for the field at 92. eer reaches that field through this method.
  /// </summary>
  internal unsafe static _gandalf.CsequenceBlockType.CInnersequenceBlockType* kjz(_gandalf.CsequenceBlockType* self, uint index)
  {
    _gandalf.CsequenceBlockType.CInnersequenceBlockType* result = fiz((lmx.hf*)((sbyte*)self + 92), index);
    return result;
  }

  /// <summary>
  /// Forwards the field at offset 92 to fit.
  /// </summary>
  internal unsafe static void eeq(_gandalf.CsequenceBlockType* self)
  {
    fit((lmx.hf*)((sbyte*)self + 92));
  }

  /// <summary>
  /// Finds the entry through kjz and passes it with value to edp. kka, by contrast, calls fiv on
  /// the field at 92 directly.
  /// </summary>
  internal unsafe static _gandalf.CsequenceBlockType.CInnersequenceBlockType* eer(_gandalf.CsequenceBlockType* self, uint index, _gandalf.CsequenceBlockType.CInnersequenceBlockType* value)
  {
    _gandalf.CsequenceBlockType.CInnersequenceBlockType* result = edp(kjz(self, index), value);
    return result;
  }

  /// <summary>
  /// Passes index and p to fiv for the field at offset 92 and returns its pointer.
  /// </summary>
  internal unsafe static _gandalf.CsequenceBlockType.CInnersequenceBlockType* kka(_gandalf.CsequenceBlockType* self, uint index, _gandalf.CsequenceBlockType.CInnersequenceBlockType* p)
  {
    _gandalf.CsequenceBlockType.CInnersequenceBlockType* result = fiv((lmx.hf*)((sbyte*)self + 92), index, p);
    return result;
  }

  /// <summary>
  /// Returns fis's uint for the lmx.hf field at offset 92.
  /// </summary>
  internal unsafe static uint ees(_gandalf.CsequenceBlockType* self)
  {
    uint result = fis((lmx.hf*)((sbyte*)self + 92));
    return result;
  }

  /// <summary>
  /// Same offsets 32 and 36 as eax. The call ends in efc, which hands the CblockType view to ebc,
  /// so this step adds nothing for the field at 92.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool eex(_gandalf.aw.__l2.CsequenceBlockTypeUnmarshalHelper* self, lmx.elmx_error* p_error)
  {
    bool result = efc(*(_gandalf.CsequenceBlockType**)((sbyte*)self + 32), *(lmx.c_xml_reader**)((sbyte*)self + 36), p_error);
    return result;
  }

  /// <summary>
  /// Unpacks the helper the same way and returns efd's error code.
  /// </summary>
  internal unsafe static lmx.elmx_error eey(_gandalf.aw.__l2.CsequenceBlockTypeUnmarshalHelper* self)
  {
    lmx.elmx_error result = efd(*(_gandalf.CsequenceBlockType**)((sbyte*)self + 32), *(lmx.c_xml_reader**)((sbyte*)self + 36));
    return result;
  }

  /// <summary>
  /// Unpacks the helper the same way and returns efe's bool.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool eez(_gandalf.aw.__l2.CsequenceBlockTypeUnmarshalHelper* self, lmx.elmx_error* p_error)
  {
    bool result = efe(*(_gandalf.CsequenceBlockType**)((sbyte*)self + 32), *(lmx.c_xml_reader**)((sbyte*)self + 36), p_error);
    return result;
  }

  internal unsafe static void efb(_gandalf.aw.__l2.CsequenceBlockTypeUnmarshalHelper* self)
  {
    hzf((lmx.c_unmarshal_helper*)self);
  }

  /// <summary>
  /// Treats the sequence record as its CblockType part and returns ebc's answer unchanged.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool efc(_gandalf.CsequenceBlockType* self, lmx.c_xml_reader* r_reader, lmx.elmx_error* p_error)
  {
    bool result = ebc((_gandalf.CblockType*)self, r_reader, p_error);
    return result;
  }

  /// <summary>
  /// Runs ebd on the CblockType view. Both branches return the code ebd produced: ELMX_OK stays
  /// ELMX_OK, and any other code is passed back as is.
  /// </summary>
  internal unsafe static lmx.elmx_error efd(_gandalf.CsequenceBlockType* self, lmx.c_xml_reader* r_reader)
  {
    lmx.elmx_error error = lmx.elmx_error.ELMX_OK;
    error = ebd((_gandalf.CblockType*)self, r_reader);
    lmx.elmx_error result;
    if (error != lmx.elmx_error.ELMX_OK)
    {
      result = error;
    }
    else
    {
      result = lmx.elmx_error.ELMX_OK;
    }
    return result;
  }

  /// <summary>
  /// The body is empty, and no field of the record is written.
  /// </summary>
  internal unsafe static void efn(_gandalf.CNumberOfLatentVariablesMethodType* self)
  {
  }

  /// <summary>
  /// Pairs the lmx.jf field at offset 8 (through fka, as in eal) and the lmx.jb field at offset 40
  /// (through fii) of self and r_rhs.
  /// </summary>
  internal unsafe static void efq(_gandalf.CNumberOfLatentVariablesMethodType* self, _gandalf.CNumberOfLatentVariablesMethodType* r_rhs)
  {
    fka((lmx.jf*)((sbyte*)self + 8), (lmx.jf*)((sbyte*)r_rhs + 8));
    fii((lmx.jb*)((sbyte*)self + 40), (lmx.jb*)((sbyte*)r_rhs + 40));
  }

  /// <summary>
  /// Follows the same pattern as eao: fju on the field at 8, then fie on the field at 40. The first
  /// true gives false, and true is returned only when neither test returns true.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool eft(_gandalf.CNumberOfLatentVariablesMethodType* self, _gandalf.CNumberOfLatentVariablesMethodType* r_rhs)
  {
    bool result;
    if (fju((lmx.jf*)((sbyte*)self + 8), (lmx.jf*)((sbyte*)r_rhs + 8)))
    {
      result = false;
    }
    else if (fie((lmx.jb*)((sbyte*)self + 40), (lmx.jb*)((sbyte*)r_rhs + 40)))
    {
      result = false;
    }
    else
    {
      result = true;
    }
    return result;
  }

  /// <summary>
  /// Sends value to fjy with the lmx.jf field at offset 8 and returns fjy's error code. eht and eir
  /// do the same for the field at 92 of their record types.
  /// </summary>
  internal unsafe static lmx.elmx_error efu(_gandalf.CNumberOfLatentVariablesMethodType* self, std.ge* value)
  {
    lmx.elmx_error result = fjy((lmx.jf*)((sbyte*)self + 8), value);
    return result;
  }

  /// <summary>
  /// Reads the record pointer at 32 and the reader at 36 and returns egg's bool.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool egb(_gandalf.aa.__l2.CNumberOfLatentVariablesMethodTypeUnmarshalHelper* self, lmx.elmx_error* p_error)
  {
    bool result = egg(*(_gandalf.CNumberOfLatentVariablesMethodType**)((sbyte*)self + 32), *(lmx.c_xml_reader**)((sbyte*)self + 36), p_error);
    return result;
  }

  /// <summary>
  /// Same unpacking; returns egh's error code.
  /// </summary>
  internal unsafe static lmx.elmx_error egc(_gandalf.aa.__l2.CNumberOfLatentVariablesMethodTypeUnmarshalHelper* self)
  {
    lmx.elmx_error result = egh(*(_gandalf.CNumberOfLatentVariablesMethodType**)((sbyte*)self + 32), *(lmx.c_xml_reader**)((sbyte*)self + 36));
    return result;
  }

  /// <summary>
  /// Same unpacking, sent to egi, which always returns true.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool egd(_gandalf.aa.__l2.CNumberOfLatentVariablesMethodTypeUnmarshalHelper* self, lmx.elmx_error* p_error)
  {
    bool result = egi(*(_gandalf.CNumberOfLatentVariablesMethodType**)((sbyte*)self + 32), *(lmx.c_xml_reader**)((sbyte*)self + 36), p_error);
    return result;
  }

  /// <summary>
  /// Passes the helper to hzf, as ebb does.
  /// </summary>
  internal unsafe static void egf(_gandalf.aa.__l2.CNumberOfLatentVariablesMethodTypeUnmarshalHelper* self)
  {
    hzf((lmx.c_unmarshal_helper*)self);
  }

  /// <summary>
  /// Reads none of its arguments and leaves *p_error unwritten, so egd always yields true.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool egi(_gandalf.CNumberOfLatentVariablesMethodType* self, lmx.c_xml_reader* r_reader, lmx.elmx_error* p_error)
  {
    bool result = true;
    return result;
  }

  /// <summary>
  /// The body is empty, and no field of the record is written.
  /// </summary>
  internal unsafe static void egk(_gandalf.CspectralRangeType* self)
  {
  }

  /// <summary>
  /// Pairs three lmx.jb fields of self and r_rhs, 16 bytes apart at offsets 8, 24 and 40, through
  /// fii.
  /// </summary>
  internal unsafe static void egn(_gandalf.CspectralRangeType* self, _gandalf.CspectralRangeType* r_rhs)
  {
    fii((lmx.jb*)((sbyte*)self + 8), (lmx.jb*)((sbyte*)r_rhs + 8));
    fii((lmx.jb*)((sbyte*)self + 24), (lmx.jb*)((sbyte*)r_rhs + 24));
    fii((lmx.jb*)((sbyte*)self + 40), (lmx.jb*)((sbyte*)r_rhs + 40));
  }

  /// <summary>
  /// Runs fie on the fields at 8, 24 and 40 in turn. The first true gives false, and true is
  /// returned only when all three tests return false.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool egq(_gandalf.CspectralRangeType* self, _gandalf.CspectralRangeType* r_rhs)
  {
    bool result;
    if (fie((lmx.jb*)((sbyte*)self + 8), (lmx.jb*)((sbyte*)r_rhs + 8)))
    {
      result = false;
    }
    else if (fie((lmx.jb*)((sbyte*)self + 24), (lmx.jb*)((sbyte*)r_rhs + 24)))
    {
      result = false;
    }
    else if (fie((lmx.jb*)((sbyte*)self + 40), (lmx.jb*)((sbyte*)r_rhs + 40)))
    {
      result = false;
    }
    else
    {
      result = true;
    }
    return result;
  }

  /// <summary>
  /// Reads the record pointer at 32 and the reader at 36 and returns eha's bool.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool egv(_gandalf.ax.__l2.CspectralRangeTypeUnmarshalHelper* self, lmx.elmx_error* p_error)
  {
    bool result = eha(*(_gandalf.CspectralRangeType**)((sbyte*)self + 32), *(lmx.c_xml_reader**)((sbyte*)self + 36), p_error);
    return result;
  }

  /// <summary>
  /// Same unpacking; returns ehb's error code.
  /// </summary>
  internal unsafe static lmx.elmx_error egw(_gandalf.ax.__l2.CspectralRangeTypeUnmarshalHelper* self)
  {
    lmx.elmx_error result = ehb(*(_gandalf.CspectralRangeType**)((sbyte*)self + 32), *(lmx.c_xml_reader**)((sbyte*)self + 36));
    return result;
  }

  /// <summary>
  /// Same unpacking, sent to ehc, which always returns true.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool egx(_gandalf.ax.__l2.CspectralRangeTypeUnmarshalHelper* self, lmx.elmx_error* p_error)
  {
    bool result = ehc(*(_gandalf.CspectralRangeType**)((sbyte*)self + 32), *(lmx.c_xml_reader**)((sbyte*)self + 36), p_error);
    return result;
  }

  /// <summary>
  /// Passes the helper to hzf, as the other helper types here do.
  /// </summary>
  internal unsafe static void egz(_gandalf.ax.__l2.CspectralRangeTypeUnmarshalHelper* self)
  {
    hzf((lmx.c_unmarshal_helper*)self);
  }

  /// <summary>
  /// Reads none of its arguments and leaves *p_error unwritten; the result is always true.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool ehc(_gandalf.CspectralRangeType* self, lmx.c_xml_reader* r_reader, lmx.elmx_error* p_error)
  {
    bool result = true;
    return result;
  }

  /// <summary>
  /// The body is empty, and no field of the record is written.
  /// </summary>
  internal unsafe static void ehl(_gandalf.CvelvivelNormalizationBlockType* self)
  {
  }

  /// <summary>
  /// Handles the CblockType part through eal, then the lmx.jf field at 92 through fka. eim does the
  /// same for the baseline block.
  /// </summary>
  internal unsafe static void eho(_gandalf.CvelvivelNormalizationBlockType* self, _gandalf.CvelvivelNormalizationBlockType* r_rhs)
  {
    eal((_gandalf.CblockType*)self, (_gandalf.CblockType*)r_rhs);
    fka((lmx.jf*)((sbyte*)self + 92), (lmx.jf*)((sbyte*)r_rhs + 92));
  }

  /// <summary>
  /// Reuses eao for the CblockType part, then runs fju on the field at 92. A false prefix check
  /// skips fju.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool ehr(_gandalf.CvelvivelNormalizationBlockType* self, _gandalf.CvelvivelNormalizationBlockType* r_rhs)
  {
    bool result;
    if (!eao((_gandalf.CblockType*)self, (_gandalf.CblockType*)r_rhs))
    {
      result = false;
    }
    else if (fju((lmx.jf*)((sbyte*)self + 92), (lmx.jf*)((sbyte*)r_rhs + 92)))
    {
      result = false;
    }
    else
    {
      result = true;
    }
    return result;
  }

  /// <summary>
  /// Sends value to fjy with the lmx.jf field at offset 92 and returns its error code.
  /// </summary>
  internal unsafe static lmx.elmx_error eht(_gandalf.CvelvivelNormalizationBlockType* self, std.ge* value)
  {
    lmx.elmx_error result = fjy((lmx.jf*)((sbyte*)self + 92), value);
    return result;
  }

  /// <summary>
  /// Reads the record pointer at 32 and the reader at 36 and returns eif's bool.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool eia(_gandalf.ao.__l2.CvelvivelNormalizationBlockTypeUnmarshalHelper* self, lmx.elmx_error* p_error)
  {
    bool result = eif(*(_gandalf.CvelvivelNormalizationBlockType**)((sbyte*)self + 32), *(lmx.c_xml_reader**)((sbyte*)self + 36), p_error);
    return result;
  }

  /// <summary>
  /// Same unpacking; returns eig's error code.
  /// </summary>
  internal unsafe static lmx.elmx_error eib(_gandalf.ao.__l2.CvelvivelNormalizationBlockTypeUnmarshalHelper* self)
  {
    lmx.elmx_error result = eig(*(_gandalf.CvelvivelNormalizationBlockType**)((sbyte*)self + 32), *(lmx.c_xml_reader**)((sbyte*)self + 36));
    return result;
  }

  /// <summary>
  /// Same unpacking; returns eih's bool.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool eic(_gandalf.ao.__l2.CvelvivelNormalizationBlockTypeUnmarshalHelper* self, lmx.elmx_error* p_error)
  {
    bool result = eih(*(_gandalf.CvelvivelNormalizationBlockType**)((sbyte*)self + 32), *(lmx.c_xml_reader**)((sbyte*)self + 36), p_error);
    return result;
  }

  /// <summary>
  /// Passes the helper to hzf as lmx.c_unmarshal_helper*.
  /// </summary>
  internal unsafe static void eie(_gandalf.ao.__l2.CvelvivelNormalizationBlockTypeUnmarshalHelper* self)
  {
    hzf((lmx.c_unmarshal_helper*)self);
  }

  /// <summary>
  /// The body is empty, and no field of the record is written.
  /// </summary>
  internal unsafe static void eij(_gandalf.CvelvivelBaselineBlockType* self)
  {
  }

  /// <summary>
  /// Handles the CblockType part through eal, then the lmx.jf field at 92 through fka, the same as
  /// eho.
  /// </summary>
  internal unsafe static void eim(_gandalf.CvelvivelBaselineBlockType* self, _gandalf.CvelvivelBaselineBlockType* r_rhs)
  {
    eal((_gandalf.CblockType*)self, (_gandalf.CblockType*)r_rhs);
    fka((lmx.jf*)((sbyte*)self + 92), (lmx.jf*)((sbyte*)r_rhs + 92));
  }

  /// <summary>
  /// Reuses eao for the CblockType part, then runs fju on the field at 92. A false prefix check
  /// returns false before fju runs.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool eip(_gandalf.CvelvivelBaselineBlockType* self, _gandalf.CvelvivelBaselineBlockType* r_rhs)
  {
    bool result;
    if (!eao((_gandalf.CblockType*)self, (_gandalf.CblockType*)r_rhs))
    {
      result = false;
    }
    else if (fju((lmx.jf*)((sbyte*)self + 92), (lmx.jf*)((sbyte*)r_rhs + 92)))
    {
      result = false;
    }
    else
    {
      result = true;
    }
    return result;
  }

  /// <summary>
  /// Sends value to fjy with the lmx.jf field at offset 92 and returns fjy's error code unchanged.
  /// </summary>
  internal unsafe static lmx.elmx_error eir(_gandalf.CvelvivelBaselineBlockType* self, std.ge* value)
  {
    lmx.elmx_error result = fjy((lmx.jf*)((sbyte*)self + 92), value);
    return result;
  }
}

/*
 * Module1 gathers small static unsafe helpers for the _gandalf sequence-block types, a set of std
 * types and the lmx XML reader. Most methods do one of three things: return their argument
 * unchanged, cast it and forward to another Module1 method, or write a value into a caller-given
 * slot obtained through @new. The heavier routines are gll and glq, which append one element by
 * checking a pair of pointers, calling a sizing routine when they match, writing the value at the
 * end slot and then advancing that end pointer. gou and gpa copy pointer ranges byte-wise with
 * memmove. The lmx helpers pair a forwarding method with a validation method that reports
 * elmx_e_element_invalid_value through hxp whenever dze rejects the value.
 */
namespace PredictionEngineWrapper
{
    internal partial class Module1
    {
        /// <summary>
        /// Returns _Arg without reading through it, so a null argument comes back as null. The
        /// later pointer pass-throughs in this class (gki to gkn, gko, gkr, gkt, gkv, gky to glc,
        /// glf, glu, gly, gma, gmd, gmf, goh, goi, goj, gok, gpu, gqa) follow the same rule.
        /// </summary>
        internal static unsafe _gandalf.CvelvivelRegressionVectorPredictBlockType2.CvelvivelRegressionVectorPredictBlockType2InnervelvivelRegressionVectorPredictBlockType** gkh(_gandalf.CvelvivelRegressionVectorPredictBlockType2.CvelvivelRegressionVectorPredictBlockType2InnervelvivelRegressionVectorPredictBlockType** _Arg)
        {
            _gandalf.CvelvivelRegressionVectorPredictBlockType2.CvelvivelRegressionVectorPredictBlockType2InnervelvivelRegressionVectorPredictBlockType** result = _Arg;
            return result;
        }
        internal static unsafe _gandalf.CvelvivelRegressionVectorPredictBlockType.CInnervelvivelRegressionVectorPredictBlockType** gki(_gandalf.CvelvivelRegressionVectorPredictBlockType.CInnervelvivelRegressionVectorPredictBlockType** _Arg)
        {
            _gandalf.CvelvivelRegressionVectorPredictBlockType.CInnervelvivelRegressionVectorPredictBlockType** result = _Arg;
            return result;
        }
        internal static unsafe _gandalf.CmatrixType** gkj(_gandalf.CmatrixType** _Arg)
        {
            _gandalf.CmatrixType** result = _Arg;
            return result;
        }
        internal static unsafe bool* gkk(bool* _Arg)
        {
            bool* result = _Arg;
            return result;
        }
        internal static unsafe _gandalf.CsequenceBlockType** gkl(_gandalf.CsequenceBlockType** _Arg)
        {
            _gandalf.CsequenceBlockType** result = _Arg;
            return result;
        }
        internal static unsafe _gandalf.CspectralRangeType** gkm(_gandalf.CspectralRangeType** _Arg)
        {
            _gandalf.CspectralRangeType** result = _Arg;
            return result;
        }
        internal static unsafe _gandalf.CNumberOfLatentVariablesMethodType** gkn(_gandalf.CNumberOfLatentVariablesMethodType** _Arg)
        {
            _gandalf.CNumberOfLatentVariablesMethodType** result = _Arg;
            return result;
        }
        internal static unsafe std.nj* gko(std.nj* _Arg)
        {
            std.nj* result = _Arg;
            return result;
        }
        /// <summary>
        /// Builds _This from _Val_1 in two steps. First gnh treats _This as a std.nj and fills it
        /// from _Val_1. Then ghk runs on the same address viewed as a std.pa. The tag argument is
        /// never read; it only selects this overload.
        /// </summary>
        internal static unsafe std.ox* gkp(std.ox* _This, std._One_then_variadic_args_t _Unnamed_0, std.nj* _Val_1)
        {
            // This has to run before ghk, because ghk then works on the object that gnh has just
            // filled.
            gnh((std.nj*)_This, gko(_Val_1));
            ghk((std.pa*)_This);
            return _This;
        }
        internal static unsafe std.nn* gkr(std.nn* _Arg)
        {
            std.nn* result = _Arg;
            return result;
        }
        /// <summary>
        /// Follows the same two-step pattern as gkp: gni fills _This, viewed as std.nn, from
        /// _Val_1, and ghl then runs on it viewed as std.lv. _This is returned for chaining.
        /// </summary>
        internal static unsafe std.lr* gks(std.lr* _This, std._One_then_variadic_args_t _Unnamed_0, std.nn* _Val_1)
        {
            gni((std.nn*)_This, gkr(_Val_1));
            ghl((std.lv*)_This);
            return _This;
        }
        /// <summary>
        /// Calls terminate() whenever gbo reports true for the two std.mi pointers, and returns
        /// normally otherwise. The std.fd argument is not read.
        /// </summary>
        internal static unsafe void gbm(std.mi* _Left, std.mi* _Right, std.fd _Unnamed_0)
        {
            if (gbo(_Left, _Right) != false)
            {
                terminate();
            }
        }
        internal static unsafe uint* gkt(uint* _Arg)
        {
            uint* result = _Arg;
            return result;
        }
        /// <summary>
        /// The result comes from gog, which returns true without looking at either pointer, so this
        /// comparison is true for any pair, null included.
        /// </summary>
        internal static unsafe bool gku(std.mi* _Left, std.mi* _Right)
        {
            bool result = gog((std.np*)_Left, (std.np*)_Right);
            return result;
        }
        internal static unsafe std.mi* gkv(std.mi* _Arg)
        {
            std.mi* result = _Arg;
            return result;
        }
        /// <summary>
        /// Applies the same construct-then-finish pattern as gkp and gks, this time through ghn for
        /// the std.mi part and ghm for the std.lw part.
        /// </summary>
        internal static unsafe std.ls* gkw(std.ls* _This, std._One_then_variadic_args_t _Unnamed_0, std.mi* _Val_1)
        {
            ghn((std.mi*)_This, gkv(_Val_1));
            ghm((std.lw*)_This);
            return _This;
        }
        internal static unsafe byte* gky(byte* _Arg)
        {
            byte* result = _Arg;
            return result;
        }
        internal static unsafe double* gkz(double* _Arg)
        {
            double* result = _Arg;
            return result;
        }
        internal static unsafe std.oz* gla(std.oz* _Arg)
        {
            std.oz* result = _Arg;
            return result;
        }
        internal static unsafe std.pi* glb(std.pi* _Arg)
        {
            std.pi* result = _Arg;
            return result;
        }
        internal static unsafe std.np* glc(std.np* _Arg)
        {
            std.np* result = _Arg;
            return result;
        }
        /// <summary>
        /// The body is empty, so calling this has no effect on either pointer.
        /// </summary>
        internal static unsafe void gbz(std.mi* _Ptr1, std.mi* _Ptr2, std.fd _Unnamed_0)
        {
        }
        /// <summary>
        /// Forwards to goq, whose body is empty, so this call changes neither _Al nor _Ptr.
        /// </summary>
        internal static unsafe void gld(std.pi* _Al, char** _Ptr)
        {
            goq(_Al, _Ptr);
        }
        /// <summary>
        /// Forwards to gor, whose body is also empty, so this call has no effect.
        /// </summary>
        internal static unsafe void gle(std.np* _Al, sbyte** _Ptr)
        {
            gor(_Al, _Ptr);
        }
        internal static unsafe sbyte** glf(sbyte** _Arg)
        {
            sbyte** result = _Arg;
            return result;
        }
        /// <summary>
        /// Hands _Val to gos after passing it through glf unchanged. gos then writes *_Val into the
        /// slot at _Ptr.
        /// </summary>
        internal static unsafe void glg(std.np* _Al, sbyte** _Ptr, sbyte** _Val)
        {
            gos(_Al, _Ptr, glf(_Val));
        }
        internal static unsafe void glh(sbyte* _Left, sbyte* _Right)
        {
            gof(_Left, _Right);
        }
        internal static unsafe void gli(std.mm* _Ptr1, std.mm* _Ptr2, std.ok* _Unnamed_0, std.fc _Unnamed_1)
        {
        }
        /// <summary>
        /// Calls terminate() when got is true. Since got is the negation of gqf, the process stops
        /// exactly when gqf(_Left, _Right) returns false.
        /// </summary>
        internal static unsafe void gcm(std.qa* _Left, std.qa* _Right, std.fd _Unnamed_0)
        {
            if (got(_Left, _Right) != false)
            {
                terminate();
            }
        }
        /// <summary>
        /// Returns _This unchanged. The range bounds are not read and serve only to select this
        /// overload.
        /// </summary>
        internal static unsafe std._Really_trivial_ptr_iterator_tag* glj(std._Really_trivial_ptr_iterator_tag* _This, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType*** _First, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType*** _Last)
        {
            std._Really_trivial_ptr_iterator_tag* result = _This;
            return result;
        }
        /// <summary>
        /// Delegates to gou, which copies the bytes from _First up to _Last into _Dest and returns
        /// the address just past the copied bytes.
        /// </summary>
        internal static unsafe _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** glk(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _First, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Last, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Dest, std._Trivially_copyable_ptr_iterator_tag _Unnamed_0)
        {
            _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** result = gou(_First, _Last, _Dest);
            return result;
        }
        /// <summary>
        /// Appends _Val at the end pointer reached through kmo. If that pointer equals the one
        /// reached through fwa, fwm is called with 1 first. Then fwk runs, gcu writes the value at
        /// the end slot, and finally the stored end pointer moves forward by one element.
        /// </summary>
        internal static unsafe void gll(std.nc* _This, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Val)
        {
            if (*kmo((std.qc*)_This) == *fwa((std.qc*)_This))
            {
                // This runs only when the end pointer has reached the fwa pointer. Each later step
                // reads *kmo again instead of reusing an old copy, so any change fwm makes to that
                // pointer is picked up.
                fwm(_This, 1u);
            }
            fwk(_This, *kmo((std.qc*)_This), *kmo((std.qc*)_This));
            // The value is placed at the current end slot, through gcs and gct, before the end
            // pointer moves. The new element therefore sits at the old end address.
            gcu(fwe((std.qc*)_This), gcs(*kmo((std.qc*)_This)), gct(_Val));
            // This is pointer arithmetic on an element pointer, so +1 moves the stored end by one
            // element, not by one byte.
            _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType*** last = kmo((std.qc*)_This); *last = *last + 1;
        }
        internal static unsafe void gln(std.qr* _Al, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Ptr, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Val)
        {
            goy(_Al, _Ptr, gct(_Val));
        }
        /// <summary>
        /// Calls terminate() when goz is true, which happens exactly when gqh, and so gqp, returns
        /// false for the two std.qe pointers.
        /// </summary>
        internal static unsafe void gcv(std.qe* _Left, std.qe* _Right, std.fd _Unnamed_0)
        {
            if (goz(_Left, _Right) != false)
            {
                terminate();
            }
        }
        internal static unsafe std._Really_trivial_ptr_iterator_tag* glo(std._Really_trivial_ptr_iterator_tag* _This, _gandalf.CsequenceBlockType.CInnersequenceBlockType*** _First, _gandalf.CsequenceBlockType.CInnersequenceBlockType*** _Last)
        {
            std._Really_trivial_ptr_iterator_tag* result = _This;
            return result;
        }
        /// <summary>
        /// Delegates to gpa, the byte-wise memmove copy for CInnersequenceBlockType pointers, and
        /// returns the address just past the copied bytes.
        /// </summary>
        internal static unsafe _gandalf.CsequenceBlockType.CInnersequenceBlockType** glp(_gandalf.CsequenceBlockType.CInnersequenceBlockType** _First, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Last, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Dest, std._Trivially_copyable_ptr_iterator_tag _Unnamed_0)
        {
            _gandalf.CsequenceBlockType.CInnersequenceBlockType** result = gpa(_First, _Last, _Dest);
            return result;
        }
        /// <summary>
        /// Does the same work as gll for std.ng and CInnersequenceBlockType pointers. It uses kmt
        /// and fwy for the equality check, fxk(_This, 1u) when they match, fxi, then gdd to write
        /// _Val, and finally advances the end pointer read through kmt by one element.
        /// </summary>
        internal static unsafe void glq(std.ng* _This, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Val)
        {
            if (*kmt((std.qg*)_This) == *fwy((std.qg*)_This))
            {
                // Runs before anything is written. Later steps dereference kmt again, so they see
                // the end pointer as it stands after fxk.
                fxk(_This, 1u);
            }
            fxi(_This, *kmt((std.qg*)_This), *kmt((std.qg*)_This));
            gdd(fxc((std.qg*)_This), gdb(*kmt((std.qg*)_This)), gdc(_Val));
            _gandalf.CsequenceBlockType.CInnersequenceBlockType*** last = kmt((std.qg*)_This); *last = *last + 1;
        }
        internal static unsafe void gls(std.qt* _Al, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Ptr, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Val)
        {
            gpe(_Al, _Ptr, gdc(_Val));
        }
        /// <summary>
        /// Walks the half-open range [_First, _Last) one item at a time. For each item it passes
        /// gbi of the current pointer to gpf, which forwards to gqj on _Al. If _First equals _Last
        /// on entry, no call is made. The std.fd tag is not read.
        /// </summary>
        internal static unsafe void glt(lmx.s_namesapace_context_item* _First, lmx.s_namesapace_context_item* _Last, std.nj* _Al, std.fd _Unnamed_0)
        {
            while (_First != _Last)
            {
                gpf(_Al, gbi(_First));
                _First++;
            }
        }
        internal static unsafe char** glu(char** _Arg)
        {
            char** result = _Arg;
            return result;
        }
        /// <summary>
        /// Writes *_Val into the slot at _Ptr through gpg. glu passes _Val through unchanged.
        /// </summary>
        internal static unsafe void glv(std.pi* _Al, char** _Ptr, char** _Val)
        {
            gpg(_Al, _Ptr, glu(_Val));
        }
        /// <summary>
        /// The body is empty, so this has no effect. The same holds for gmc, gbz and gli.
        /// </summary>
        internal static unsafe void glx(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Ptr1, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Ptr2, std.qa* _Unnamed_0, std.fc _Unnamed_1)
        {
        }
        internal static unsafe _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** gly(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Arg)
        {
            _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** result = _Arg;
            return result;
        }
        /// <summary>
        /// Stores *_Val at _Ptr through gpk. gpk and gpl (used by gmb) have the same body, so gmb
        /// and this method give the same result.
        /// </summary>
        internal static unsafe void glz(std.qr* _Al, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Ptr, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Val)
        {
            gpk(_Al, _Ptr, gly(_Val));
        }
        internal static unsafe _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** gma(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Arg)
        {
            _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** result = _Arg;
            return result;
        }
        internal static unsafe void gmb(std.qr* _Al, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Ptr, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Val)
        {
            gpl(_Al, _Ptr, gma(_Val));
        }
        internal static unsafe void gmc(_gandalf.CsequenceBlockType.CInnersequenceBlockType** _Ptr1, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Ptr2, std.qe* _Unnamed_0, std.fc _Unnamed_1)
        {
        }
        internal static unsafe _gandalf.CsequenceBlockType.CInnersequenceBlockType** gmd(_gandalf.CsequenceBlockType.CInnersequenceBlockType** _Arg)
        {
            _gandalf.CsequenceBlockType.CInnersequenceBlockType** result = _Arg;
            return result;
        }
        /// <summary>
        /// Stores *_Val at _Ptr through gpm. gme and gmg behave the same way, since gpm and gpn
        /// have identical bodies.
        /// </summary>
        internal static unsafe void gme(std.qt* _Al, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Ptr, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Val)
        {
            gpm(_Al, _Ptr, gmd(_Val));
        }
        internal static unsafe _gandalf.CsequenceBlockType.CInnersequenceBlockType** gmf(_gandalf.CsequenceBlockType.CInnersequenceBlockType** _Arg)
        {
            _gandalf.CsequenceBlockType.CInnersequenceBlockType** result = _Arg;
            return result;
        }
        internal static unsafe void gmg(std.qt* _Al, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Ptr, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Val)
        {
            gpn(_Al, _Ptr, gmf(_Val));
        }
        /// <summary>
        /// Passes the item spec, the target _R_v_in and the value through to gnc. The reader _This
        /// and the tag argument are not used. gml, gmn, gmp and gmr do the same for byte, double,
        /// bool and std.ge targets, through gnd to gng.
        /// </summary>
        internal static unsafe void gmj(lmx.c_xml_reader* _This, int* _R_v_in, std.ge* _R_value_in, lmx.hr* _R_item_spec_in, lmx.rx* _Unnamed_0)
        {
            gnc(_R_item_spec_in, _R_v_in, _R_value_in);
        }
        /// <summary>
        /// Validates the std.ge found 556 bytes into the reader against the spec returned by hwm.
        /// When dze returns false, the result is whatever hxp returns for
        /// elmx_e_element_invalid_value. Otherwise the result is elmx_no_error. gmm, gmo, gmq and
        /// gms repeat this check for other spec types.
        /// </summary>
        internal static unsafe lmx.elmx_error gmk(lmx.c_xml_reader* _This, lmx.hr* _R_item_spec_in, lmx.rx* _Unnamed_0)
        {
            lmx.elmx_error result;
            // The spec is cast to c_untyped_validation_spec before it goes to hwm, so this one
            // check serves each typed spec.
            if (dze(_This, (std.ge*)((byte*)_This + 556), hwm((lmx.c_untyped_validation_spec*)_R_item_spec_in)) == false)
            {
                result = hxp(_This, lmx.elmx_error.elmx_e_element_invalid_value);
            }
            else
            {
                result = lmx.elmx_error.elmx_no_error;
            }
            return result;
        }
        internal static unsafe void gml(lmx.c_xml_reader* _This, byte* _R_v_in, std.ge* _R_value_in, lmx.hd* _R_item_spec_in, lmx.ry* _Unnamed_0)
        {
            gnd(_R_item_spec_in, _R_v_in, _R_value_in);
        }
        internal static unsafe lmx.elmx_error gmm(lmx.c_xml_reader* _This, lmx.hd* _R_item_spec_in, lmx.ry* _Unnamed_0)
        {
            lmx.elmx_error result;
            if (dze(_This, (std.ge*)((byte*)_This + 556), hwm((lmx.c_untyped_validation_spec*)_R_item_spec_in)) == false)
            {
                result = hxp(_This, lmx.elmx_error.elmx_e_element_invalid_value);
            }
            else
            {
                result = lmx.elmx_error.elmx_no_error;
            }
            return result;
        }
        internal static unsafe void gmn(lmx.c_xml_reader* _This, double* _R_v_in, std.ge* _R_value_in, lmx.he* _R_item_spec_in, lmx.rz* _Unnamed_0)
        {
            gne(_R_item_spec_in, _R_v_in, _R_value_in);
        }
        internal static unsafe lmx.elmx_error gmo(lmx.c_xml_reader* _This, lmx.he* _R_item_spec_in, lmx.rz* _Unnamed_0)
        {
            lmx.elmx_error result;
            if (dze(_This, (std.ge*)((byte*)_This + 556), hwm((lmx.c_untyped_validation_spec*)_R_item_spec_in)) == false)
            {
                result = hxp(_This, lmx.elmx_error.elmx_e_element_invalid_value);
            }
            else
            {
                result = lmx.elmx_error.elmx_no_error;
            }
            return result;
        }
        internal static unsafe void gmp(lmx.c_xml_reader* _This, bool* _R_v_in, std.ge* _R_value_in, lmx.gy* _R_item_spec_in, lmx.sa* _Unnamed_0)
        {
            gnf(_R_item_spec_in, _R_v_in, _R_value_in);
        }
        internal static unsafe lmx.elmx_error gmq(lmx.c_xml_reader* _This, lmx.gy* _R_item_spec_in, lmx.sa* _Unnamed_0)
        {
            lmx.elmx_error result;
            if (dze(_This, (std.ge*)((byte*)_This + 556), hwm((lmx.c_untyped_validation_spec*)_R_item_spec_in)) == false)
            {
                result = hxp(_This, lmx.elmx_error.elmx_e_element_invalid_value);
            }
            else
            {
                result = lmx.elmx_error.elmx_no_error;
            }
            return result;
        }
        internal static unsafe void gmr(lmx.c_xml_reader* _This, std.ge* _R_v_in, std.ge* _R_value_in, lmx.gv* _R_item_spec_in, lmx.sb* _Unnamed_0)
        {
            gng(_R_item_spec_in, _R_v_in, _R_value_in);
        }
        internal static unsafe lmx.elmx_error gms(lmx.c_xml_reader* _This, lmx.gv* _R_item_spec_in, lmx.sb* _Unnamed_0)
        {
            lmx.elmx_error result;
            if (dze(_This, (std.ge*)((byte*)_This + 556), hwm((lmx.c_untyped_validation_spec*)_R_item_spec_in)) == false)
            {
                result = hxp(_This, lmx.elmx_error.elmx_e_element_invalid_value);
            }
            else
            {
                result = lmx.elmx_error.elmx_no_error;
            }
            return result;
        }
        /// <summary>
        /// Passes _This and _Right, both viewed as std.oz, to fxs. _This is returned, which lets
        /// gkp call this and go straight on to ghk.
        /// </summary>
        internal static unsafe std.nj* gnh(std.nj* _This, std.nj* _Right)
        {
            fxs((std.oz*)_This, (std.oz*)gpu(_Right));
            return _This;
        }
        /// <summary>
        /// Performs the same forwarding through fyb for std.nn, with both pointers viewed as
        /// std.pi.
        /// </summary>
        internal static unsafe std.nn* gni(std.nn* _This, std.nn* _Right)
        {
            fyb((std.pi*)_This, (std.pi*)gce(_Right));
            return _This;
        }
        /// <summary>
        /// Performs the same forwarding through fve for std.mi, with both pointers viewed as
        /// std.np.
        /// </summary>
        internal static unsafe std.mi* ghn(std.mi* _This, std.mi* _Right)
        {
            fve((std.np*)_This, (std.np*)gbp(_Right));
            return _This;
        }
        /// <summary>
        /// Returns true for any pair of arguments and never reads either of them.
        /// </summary>
        internal static unsafe bool gog(std.np* _Left, std.np* _Right)
        {
            bool result = true;
            return result;
        }
        internal static unsafe std.mm* goh(std.mm* _Ptr)
        {
            std.mm* result = _Ptr;
            return result;
        }
        internal static unsafe sbyte** goi(sbyte** _Arg)
        {
            sbyte** result = _Arg;
            return result;
        }
        internal static unsafe _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType*** goj(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType*** _Arg)
        {
            _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType*** result = _Arg;
            return result;
        }
        internal static unsafe _gandalf.CsequenceBlockType.CInnersequenceBlockType*** gok(_gandalf.CsequenceBlockType.CInnersequenceBlockType*** _Arg)
        {
            _gandalf.CsequenceBlockType.CInnersequenceBlockType*** result = _Arg;
            return result;
        }
        internal static unsafe lmx.s_namesapace_context_item* gom(lmx.s_namesapace_context_item* _Src)
        {
            lmx.s_namesapace_context_item* result = _Src;
            return result;
        }
        /// <summary>
        /// Writes _Src into *_Dest and returns _Dest. gpj, gpq and gpt follow the same rule for
        /// their pointer types.
        /// </summary>
        internal static unsafe lmx.s_namesapace_context_item** goo(lmx.s_namesapace_context_item** _Dest, lmx.s_namesapace_context_item* _Src)
        {
            *_Dest = _Src; lmx.s_namesapace_context_item** result = _Dest;
            return result;
        }
        /// <summary>
        /// Forwards the pointer, with the allocator viewed as std.px, through gqe to gqs.
        /// </summary>
        internal static unsafe void gop(std.ok* _This, std.mm* _Ptr)
        {
            gqe((std.px*)_This, _Ptr);
        }
        internal static unsafe void goq(std.pi* _This, char** _Ptr)
        {
        }
        internal static unsafe void gor(std.np* _This, sbyte** _Ptr)
        {
        }
        internal static unsafe void gos(std.np* _This, sbyte** _Ptr, sbyte** _Val)
        {
            sbyte** _Where = (sbyte**)@new(4u, (void*)_Ptr);
            if (_Where != null)
            {
                *_Where = *glf(_Val);
            }
        }
        /// <summary>
        /// Negates gqf, so the result is true exactly when gqo reports false for the two pointers
        /// viewed as std.qr.
        /// </summary>
        internal static unsafe bool got(std.qa* _Left, std.qa* _Right)
        {
            bool result = !gqf(_Left, _Right);
            return result;
        }
        /// <summary>
        /// Copies raw bytes and does not look at elements. The count is the byte distance from
        /// _First to _Last, and memmove copies correctly even when the source and destination
        /// overlap. For example, if _Last is 12 bytes past _First, 12 bytes are moved and the
        /// result is _Dest plus 12 bytes. An empty range copies nothing and returns _Dest.
        /// </summary>
        internal static unsafe _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** gou(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _First, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Last, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Dest)
        {
            uint _Count;
            sbyte* _Stream1 = (sbyte*)_First;
            _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** result;
            sbyte* _Stream2 = (sbyte*)_Last;
            sbyte* _Pdest = (sbyte*)_Dest;
            // The difference is taken on sbyte pointers, so _Count is in bytes, not elements. If
            // _Last lies before _First, the cast to uint wraps.
            _Count = (uint)(_Stream2 - _Stream1);
            memmove(_Pdest, _Stream1, _Count);
            result = (_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType**)(_Pdest + _Count);
            return result;
        }
        /// <summary>
        /// Sets the iterator's stored pointer to _Right through gpw and returns the same iterator.
        /// </summary>
        internal static unsafe std.fe* gox(std.fe* _Iter, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Right)
        {
            std.fe* result = gpw(_Iter, _Right);
            return result;
        }
        internal static unsafe void goy(std.qr* _This, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Ptr, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Val)
        {
            _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Where = (_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType**)@new(4u, (void*)_Ptr);
            if (_Where != null)
            {
                *_Where = *gct(_Val);
            }
        }
        /// <summary>
        /// Negates gqh, so the result is true exactly when gqp reports false for the two pointers
        /// viewed as std.qt.
        /// </summary>
        internal static unsafe bool goz(std.qe* _Left, std.qe* _Right)
        {
            bool result = !gqh(_Left, _Right);
            return result;
        }
        /// <summary>
        /// Performs the same byte-wise memmove copy as gou, for CInnersequenceBlockType pointers.
        /// The result is _Dest advanced by the byte distance from _First to _Last.
        /// </summary>
        internal static unsafe _gandalf.CsequenceBlockType.CInnersequenceBlockType** gpa(_gandalf.CsequenceBlockType.CInnersequenceBlockType** _First, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Last, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Dest)
        {
            uint _Count;
            sbyte* _Stream1 = (sbyte*)_First;
            _gandalf.CsequenceBlockType.CInnersequenceBlockType** result;
            sbyte* _Stream2 = (sbyte*)_Last;
            sbyte* _Pdest = (sbyte*)_Dest;
            _Count = (uint)(_Stream2 - _Stream1);
            memmove(_Pdest, _Stream1, _Count);
            result = (_gandalf.CsequenceBlockType.CInnersequenceBlockType**)(_Pdest + _Count);
            return result;
        }
        internal static unsafe std.ff* gpd(std.ff* _Iter, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Right)
        {
            std.ff* result = gpy(_Iter, _Right);
            return result;
        }
        internal static unsafe void gpe(std.qt* _This, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Ptr, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Val)
        {
            _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Where = (_gandalf.CsequenceBlockType.CInnersequenceBlockType**)@new(4u, (void*)_Ptr);
            if (_Where != null)
            {
                *_Where = *gdc(_Val);
            }
        }
        /// <summary>
        /// Forwards to gqj with _This viewed as std.oz. glt calls this once for each item in its
        /// range.
        /// </summary>
        internal static unsafe void gpf(std.nj* _This, lmx.s_namesapace_context_item* _Ptr)
        {
            gqj((std.oz*)_This, _Ptr);
        }
        internal static unsafe void gpg(std.pi* _This, char** _Ptr, char** _Val)
        {
            char** _Where = (char**)@new(4u, (void*)_Ptr);
            if (_Where != null)
            {
                *_Where = *glu(_Val);
            }
        }
        internal static unsafe std.mm* gph(std.mm* _Src)
        {
            std.mm* result = _Src;
            return result;
        }
        internal static unsafe std.mm** gpj(std.mm** _Dest, std.mm* _Src)
        {
            *_Dest = _Src; std.mm** result = _Dest;
            return result;
        }
        internal static unsafe void gpk(std.qr* _This, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Ptr, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Val)
        {
            _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Where = (_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType**)@new(4u, (void*)_Ptr);
            if (_Where != null)
            {
                *_Where = *gly(_Val);
            }
        }
        internal static unsafe void gpl(std.qr* _This, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Ptr, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Val)
        {
            _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Where = (_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType**)@new(4u, (void*)_Ptr);
            if (_Where != null)
            {
                *_Where = *gma(_Val);
            }
        }
        internal static unsafe void gpm(std.qt* _This, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Ptr, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Val)
        {
            _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Where = (_gandalf.CsequenceBlockType.CInnersequenceBlockType**)@new(4u, (void*)_Ptr);
            if (_Where != null)
            {
                *_Where = *gmd(_Val);
            }
        }
        internal static unsafe void gpn(std.qt* _This, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Ptr, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Val)
        {
            _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Where = (_gandalf.CsequenceBlockType.CInnersequenceBlockType**)@new(4u, (void*)_Ptr);
            if (_Where != null)
            {
                *_Where = *gmf(_Val);
            }
        }
        internal static unsafe _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** gpo(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Src)
        {
            _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** result = _Src;
            return result;
        }
        internal static unsafe _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType*** gpq(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType*** _Dest, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Src)
        {
            *_Dest = _Src; _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType*** result = _Dest;
            return result;
        }
        internal static unsafe _gandalf.CsequenceBlockType.CInnersequenceBlockType** gpr(_gandalf.CsequenceBlockType.CInnersequenceBlockType** _Src)
        {
            _gandalf.CsequenceBlockType.CInnersequenceBlockType** result = _Src;
            return result;
        }
        internal static unsafe _gandalf.CsequenceBlockType.CInnersequenceBlockType*** gpt(_gandalf.CsequenceBlockType.CInnersequenceBlockType*** _Dest, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Src)
        {
            *_Dest = _Src; _gandalf.CsequenceBlockType.CInnersequenceBlockType*** result = _Dest;
            return result;
        }
        internal static unsafe std.nj* gpu(std.nj* _Arg)
        {
            std.nj* result = _Arg;
            return result;
        }
        /// <summary>
        /// Reads the first pointer-sized field of the iterator, which gpw writes, and returns it as
        /// the current element pointer.
        /// </summary>
        internal static unsafe _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** gpv(std.fe* _This)
        {
            _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** result = *((_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType***)(_This));
            return result;
        }
        /// <summary>
        /// Overwrites that first field with _Right and returns the iterator, so a later gpv on it
        /// yields _Right.
        /// </summary>
        internal static unsafe std.fe* gpw(std.fe* _This, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Right)
        {
            *((_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType***)(_This)) = _Right;
            std.fe* result = _This;
            return result;
        }
        /// <summary>
        /// Reads the first field of a std.ff, the mirror of gpv. gpy is the matching setter.
        /// </summary>
        internal static unsafe _gandalf.CsequenceBlockType.CInnersequenceBlockType** gpx(std.ff* _This)
        {
            _gandalf.CsequenceBlockType.CInnersequenceBlockType** result = *((_gandalf.CsequenceBlockType.CInnersequenceBlockType***)(_This));
            return result;
        }
        internal static unsafe std.ff* gpy(std.ff* _This, _gandalf.CsequenceBlockType.CInnersequenceBlockType** _Right)
        {
            *((_gandalf.CsequenceBlockType.CInnersequenceBlockType***)(_This)) = _Right;
            std.ff* result = _This;
            return result;
        }
        /// <summary>
        /// Interprets the first field of the std.eq as an s_namesapace_context_item pointer and
        /// returns it.
        /// </summary>
        internal static unsafe lmx.s_namesapace_context_item* gpz(std.eq* _This)
        {
            lmx.s_namesapace_context_item* result = *((lmx.s_namesapace_context_item**)(_This));
            return result;
        }
        internal static unsafe sbyte* gqa(sbyte* _Arg)
        {
            sbyte* result = _Arg;
            return result;
        }
        /// <summary>
        /// Returns _This. The std.fc argument is not read.
        /// </summary>
        internal static unsafe std._Any_tag* gqd(std._Any_tag* _This, std.fc* _1)
        {
            return _This;
        }
        internal static unsafe void gqe(std.px* _Al, std.mm* _Ptr)
        {
            gqs(_Al, _Ptr);
        }
        internal static unsafe bool gqf(std.qa* _Left, std.qa* _Right)
        {
            bool result = gqo((std.qr*)_Left, (std.qr*)_Right);
            return result;
        }
        /// <summary>
        /// Calls gqt on three pairs in a fixed order: (_First, _Mid), then (_Mid, _Last), then
        /// (_First, _Last). It then returns _First advanced by the element count from _Mid to
        /// _Last. For example, if _Mid is 2 and _Last is 5 elements past _First, the result is
        /// _First + 3. The tag argument is not read.
        /// </summary>
        internal static unsafe _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** gqg(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _First, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Mid, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** _Last, std.random_access_iterator_tag _Unnamed_0)
        {
            gqt(_First, _Mid);
            gqt(_Mid, _Last);
            gqt(_First, _Last);
            _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType** result = _First + (_Last - _Mid);
            return result;
        }
        /// <summary>
        /// Forwards to gqp with both pointers viewed as std.qt. goz negates this result, and gcv
        /// terminates when goz is true.
        /// </summary>
        internal static unsafe bool gqh(std.qe* _Left, std.qe* _Right)
        {
            bool result = gqp((std.qt*)_Left, (std.qt*)_Right);
            return result;
        }
    }
}

internal partial class Module1 {
    /// <summary>
    /// Writes the first flag through the member that sits 88 bytes into the block and returns fjm's
    /// error code unchanged. BlockFirstFlagIsSet reads the same offset, so both must move together
    /// if the native layout changes.
    /// </summary>
    internal static unsafe lmx.elmx_error BlockSetFirstFlag(_gandalf.CblockType* a, bool* value) {
        // The address is built from raw byte arithmetic on nint, so 88 is a count of bytes, not an
        // element index. It lands on the intended member only while the native struct keeps the
        // layout these offsets were taken from.
        lmx.elmx_error b = fjm((lmx.je*)((nint)a + 88), value);
        return b;
    }
    /// <summary>
    /// U1 marshalling returns the bool as a single byte instead of the default four-byte form, so
    /// the managed result matches a one-byte native bool. Every predicate in this class carries the
    /// same attribute for the same reason.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BlockFirstFlagIsSet(_gandalf.CblockType* a) {
        // The check goes through fjl, not fjn, even though both touch the member at offset 88. The
        // getter and the predicate therefore answer through different helpers.
        bool b = fjl((lmx.je*)((nint)a + 88));
        return b;
    }
    /// <summary>
    /// The second flag lives at offset 90, two bytes after the first flag at 88. Unlike the first
    /// flag, it also has a getter, which hands back the pointer produced by fjn rather than a bool
    /// value.
    /// </summary>
    internal static unsafe bool* BlockGetSecondFlag(_gandalf.CblockType* a) {
        bool* b = fjn((lmx.je*)((nint)a + 90));
        return b;
    }
    /// <summary>
    /// Same setter shape as BlockSetFirstFlag, moved to offset 90. BlockGetSecondFlag and
    /// BlockSecondFlagIsSet use the same offset, so all three stay in step.
    /// </summary>
    internal static unsafe lmx.elmx_error BlockSetSecondFlag(_gandalf.CblockType* a, bool* value) {
        lmx.elmx_error b = fjm((lmx.je*)((nint)a + 90), value);
        return b;
    }
    /// <summary>
    /// Reads the second flag through fjl at offset 90. BlockGetSecondFlag reads the same member
    /// through fjn.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BlockSecondFlagIsSet(_gandalf.CblockType* a) {
        bool b = fjl((lmx.je*)((nint)a + 90));
        return b;
    }
    /// <summary>
    /// Equality is decided entirely by edr. This wrapper adds only the one-byte bool marshalling on
    /// the way out.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool InnerSequenceBlockEquals(_gandalf.CsequenceBlockType.CInnersequenceBlockType* a, _gandalf.CsequenceBlockType.CInnersequenceBlockType* r_rhs) {
        bool b = edr(a, r_rhs);
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool InnerSequenceBlockNotEquals(_gandalf.CsequenceBlockType.CInnersequenceBlockType* a, _gandalf.CsequenceBlockType.CInnersequenceBlockType* r_rhs) {
        // c holds the inverted result as an int, and c != 0 turns it back into a bool. Example:
        // two equal blocks make InnerSequenceBlockEquals return true, so c = 0 and the method
        // returns false.
        int c;
        if (!InnerSequenceBlockEquals(a, r_rhs)) {
            c = 1;
        } else {
            c = 0;
        }
        bool b = c != 0;
        return b;
    }
    internal static unsafe _gandalf.CsequenceBlockType.CInnersequenceBlockType.Chosen InnerSequenceBlockGetChoice(_gandalf.CsequenceBlockType.CInnersequenceBlockType* a) {
        // Reads the 32-bit int at offset 4 and casts it to Chosen exactly as stored. No check
        // against Chosen's named members takes place, so the caller receives whatever number the
        // native object holds.
        _gandalf.CsequenceBlockType.CInnersequenceBlockType.Chosen b = (_gandalf.CsequenceBlockType.CInnersequenceBlockType.Chosen)(*(int*)((nint)a + 4));
        return b;
    }
    /// <summary>
    /// Unlike the inner block, this type has no Equals wrapper here. The inversion is applied
    /// directly to dqn's result: c becomes 1 only when dqn reports the two blocks unequal.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool SequenceBlockNotEquals(_gandalf.CsequenceBlockType* a, _gandalf.CsequenceBlockType* r_rhs) {
        int c;
        if (!dqn(a, r_rhs)) {
            c = 1;
        } else {
            c = 0;
        }
        bool b = c != 0;
        return b;
    }
    internal static unsafe sbyte* SequenceBlockGetId(_gandalf.CsequenceBlockType* a) {
        // Returns the pointer held in bdk without reading anything from a. Every block passed in
        // yields the same pointer.
        sbyte* b = bdk;
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool SequenceBlockIsId(_gandalf.CsequenceBlockType* a, sbyte* id_in) {
        int b;
        // The first test compares addresses, not characters. When id_in is the very pointer in
        // bdk, the && short-circuits, dpv is never called, and the result is true. Otherwise dpv
        // decides, with the block reinterpreted as CblockType*. Example: the pointer returned by
        // SequenceBlockGetId gives true at once, while a separate buffer holding the same
        // characters has a different address and is judged by dpv.
        if ((nint)id_in != (nint)bdk && !dpv((_gandalf.CblockType*)a, id_in)) {
            b = 0;
        } else {
            b = 1;
        }
        bool c = b != 0;
        return c;
    }
    /// <summary>
    /// Delegates equality to eft. LatentVariablesMethodNotEquals builds on this method, so any
    /// change here flows into both.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool LatentVariablesMethodEquals(_gandalf.CNumberOfLatentVariablesMethodType* a, _gandalf.CNumberOfLatentVariablesMethodType* r_rhs) {
        bool b = eft(a, r_rhs);
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool LatentVariablesMethodNotEquals(_gandalf.CNumberOfLatentVariablesMethodType* a, _gandalf.CNumberOfLatentVariablesMethodType* r_rhs) {
        int c;
        // Negation through an int flag, as in the other NotEquals methods. Equals true gives c =
        // 0, which returns false.
        if (!LatentVariablesMethodEquals(a, r_rhs)) {
            c = 1;
        } else {
            c = 0;
        }
        bool b = c != 0;
        return b;
    }
    internal static unsafe std.ge* LatentVariablesMethodGetName(_gandalf.CNumberOfLatentVariablesMethodType* a) {
        // The name member sits at offset 8 and is read through fjz, the helper every text getter
        // in this class uses.
        std.ge* b = fjz((lmx.jf*)((nint)a + 8));
        return b;
    }
    internal static unsafe double* LatentVariablesMethodGetValue(_gandalf.CNumberOfLatentVariablesMethodType* a) {
        // The value is a double member at offset 40, read through fih.
        // LatentVariablesMethodSetValue writes the same offset through fig, so the two offsets
        // must match.
        double* b = fih((lmx.jb*)((nint)a + 40));
        return b;
    }
    internal static unsafe lmx.elmx_error LatentVariablesMethodSetValue(_gandalf.CNumberOfLatentVariablesMethodType* a, double* value) {
        // Passes the caller's double pointer to fig and returns its error code. Callers should
        // check the result rather than assume the write happened.
        lmx.elmx_error b = fig((lmx.jb*)((nint)a + 40), value);
        return b;
    }
    /// <summary>
    /// Equality is left to egq. SpectralRangeNotEquals inverts this result.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool SpectralRangeEquals(_gandalf.CspectralRangeType* a, _gandalf.CspectralRangeType* r_rhs) {
        bool b = egq(a, r_rhs);
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool SpectralRangeNotEquals(_gandalf.CspectralRangeType* a, _gandalf.CspectralRangeType* r_rhs) {
        int c;
        if (!SpectralRangeEquals(a, r_rhs)) {
            c = 1;
        } else {
            c = 0;
        }
        bool b = c != 0;
        return b;
    }
    internal static unsafe double* SpectralRangeGetFirstValue(_gandalf.CspectralRangeType* a) {
        // The three doubles sit at offsets 8, 24 and 40, sixteen bytes apart. Example: the third
        // value is at 8 + 2 × 16 = 40. Each get/set pair below reuses one of these offsets.
        double* b = fih((lmx.jb*)((nint)a + 8));
        return b;
    }
    internal static unsafe lmx.elmx_error SpectralRangeSetFirstValue(_gandalf.CspectralRangeType* a, double* value) {
        // Writes the first value through fig at offset 8, the same slot SpectralRangeGetFirstValue
        // reads.
        lmx.elmx_error b = fig((lmx.jb*)((nint)a + 8), value);
        return b;
    }
    internal static unsafe double* SpectralRangeGetSecondValue(_gandalf.CspectralRangeType* a) {
        // Second value at offset 24, read through fih like the other doubles.
        double* b = fih((lmx.jb*)((nint)a + 24));
        return b;
    }
    internal static unsafe lmx.elmx_error SpectralRangeSetSecondValue(_gandalf.CspectralRangeType* a, double* value) {
        // Writes the second value at offset 24 and returns fig's error code.
        lmx.elmx_error b = fig((lmx.jb*)((nint)a + 24), value);
        return b;
    }
    internal static unsafe double* SpectralRangeGetThirdValue(_gandalf.CspectralRangeType* a) {
        // Third value at offset 40. The same number is the value offset inside
        // CNumberOfLatentVariablesMethodType, but the two belong to different types.
        double* b = fih((lmx.jb*)((nint)a + 40));
        return b;
    }
    internal static unsafe lmx.elmx_error SpectralRangeSetThirdValue(_gandalf.CspectralRangeType* a, double* value) {
        // Writes the third value at offset 40 through fig.
        lmx.elmx_error b = fig((lmx.jb*)((nint)a + 40), value);
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool NormalizationBlockNotEquals(_gandalf.CvelvivelNormalizationBlockType* a, _gandalf.CvelvivelNormalizationBlockType* r_rhs) {
        int c;
        // Inverts dri. There is no separate Equals wrapper for the normalization block in this
        // class.
        if (!dri(a, r_rhs)) {
            c = 1;
        } else {
            c = 0;
        }
        bool b = c != 0;
        return b;
    }
    internal static unsafe sbyte* NormalizationBlockGetId(_gandalf.CvelvivelNormalizationBlockType* a) {
        // Returns the shared pointer in bga, the same for every instance passed.
        // NormalizationBlockIsId compares id_in against this address first.
        sbyte* b = bga;
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool NormalizationBlockIsId(_gandalf.CvelvivelNormalizationBlockType* a, sbyte* id_in) {
        int b;
        // An address match with bga returns true without calling dpv. Any other pointer is passed,
        // with the block cast to CblockType*, to dpv for the decision.
        if ((nint)id_in != (nint)bga && !dpv((_gandalf.CblockType*)a, id_in)) {
            b = 0;
        } else {
            b = 1;
        }
        bool c = b != 0;
        return c;
    }
    internal static unsafe std.ge* NormalizationBlockGetText(_gandalf.CvelvivelNormalizationBlockType* a) {
        // Text at offset 92. The same offset is used by the text getters of both baseline, both
        // normalization and both PCA predict block types. All of these are cast to CblockType* in
        // their IsId methods.
        std.ge* b = fjz((lmx.jf*)((nint)a + 92));
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BaselineBlockNotEquals(_gandalf.CvelvivelBaselineBlockType* a, _gandalf.CvelvivelBaselineBlockType* r_rhs) {
        int c;
        // Inverts dro. c is 1 only when dro reports the baseline blocks as different.
        if (!dro(a, r_rhs)) {
            c = 1;
        } else {
            c = 0;
        }
        bool b = c != 0;
        return b;
    }
    internal static unsafe sbyte* BaselineBlockGetId(_gandalf.CvelvivelBaselineBlockType* a) {
        // Returns the pointer held in bfe regardless of which block is passed.
        sbyte* b = bfe;
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BaselineBlockIsId(_gandalf.CvelvivelBaselineBlockType* a, sbyte* id_in) {
        int b;
        // Short-circuits to true when id_in is the bfe pointer itself. Otherwise the result is
        // whatever dpv returns for the block viewed as CblockType*.
        if ((nint)id_in != (nint)bfe && !dpv((_gandalf.CblockType*)a, id_in)) {
            b = 0;
        } else {
            b = 1;
        }
        bool c = b != 0;
        return c;
    }
    internal static unsafe std.ge* BaselineBlockGetText(_gandalf.CvelvivelBaselineBlockType* a) {
        // Reads the text at offset 92 through fjz, the same offset as the normalization block
        // text.
        std.ge* b = fjz((lmx.jf*)((nint)a + 92));
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool DetrendBlockNotEquals(_gandalf.CvelvivelDetrendBlockType* a, _gandalf.CvelvivelDetrendBlockType* r_rhs) {
        int c;
        // Inverts dru, the equality helper for this detrend block type.
        if (!dru(a, r_rhs)) {
            c = 1;
        } else {
            c = 0;
        }
        bool b = c != 0;
        return b;
    }
    internal static unsafe sbyte* DetrendBlockGetId(_gandalf.CvelvivelDetrendBlockType* a) {
        // Returns the pointer in beh, identical for every detrend block passed.
        sbyte* b = beh;
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool DetrendBlockIsId(_gandalf.CvelvivelDetrendBlockType* a, sbyte* id_in) {
        int b;
        // An address equal to beh gives true immediately. Other pointers fall through to dpv.
        if ((nint)id_in != (nint)beh && !dpv((_gandalf.CblockType*)a, id_in)) {
            b = 0;
        } else {
            b = 1;
        }
        bool c = b != 0;
        return c;
    }
    internal static unsafe byte* DetrendBlockGetValue(_gandalf.CvelvivelDetrendBlockType* a) {
        // Offset 92 here holds a member read through fhy as a byte pointer, not through fjz as
        // text. Code that treats offset 92 alike across block types must exclude the detrend
        // types.
        byte* b = fhy((lmx.ja*)((nint)a + 92));
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool PcaPredictBlock2NotEquals(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* a, _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* r_rhs) {
        int c;
        // Inverts dsa for the second PCA predict block type.
        if (!dsa(a, r_rhs)) {
            c = 1;
        } else {
            c = 0;
        }
        bool b = c != 0;
        return b;
    }
    internal static unsafe sbyte* PcaPredictBlock2GetId(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* a) {
        // Returns the pointer in bgf, independent of a.
        sbyte* b = bgf;
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool PcaPredictBlock2IsId(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* a, sbyte* id_in) {
        int b;
        // True when id_in is the bgf pointer. Otherwise dpv decides on the block cast to
        // CblockType*.
        if ((nint)id_in != (nint)bgf && !dpv((_gandalf.CblockType*)a, id_in)) {
            b = 0;
        } else {
            b = 1;
        }
        bool c = b != 0;
        return c;
    }
    internal static unsafe std.ge* PcaPredictBlock2GetFirstText(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* a) {
        // Offsets 92, 120, 136 and 164 here match those in the PcaPredictBlock methods below, so
        // the two PCA block types keep these members at the same places.
        std.ge* b = fjz((lmx.jf*)((nint)a + 92));
        return b;
    }
    internal static unsafe double* PcaPredictBlock2GetValue(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* a) {
        // Double at offset 120, read with fih. PcaPredictBlock2SetValue writes the same slot.
        double* b = fih((lmx.jb*)((nint)a + 120));
        return b;
    }
    internal static unsafe lmx.elmx_error PcaPredictBlock2SetValue(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* a, double* value) {
        // Writes through fig at offset 120 and returns its error code.
        lmx.elmx_error b = fig((lmx.jb*)((nint)a + 120), value);
        return b;
    }
    internal static unsafe std.ge* PcaPredictBlock2GetSecondText(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* a) {
        // Second text member at offset 136, 44 bytes after the first text at 92.
        std.ge* b = fjz((lmx.jf*)((nint)a + 136));
        return b;
    }
    internal static unsafe _gandalf.CNumberOfLatentVariablesMethodType* PcaPredictBlock2GetLatentVariablesMethod(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* a) {
        // Reads the latent-variables member at offset 164 through kkw. The ForWrite variant
        // reaches the same offset through fhp instead.
        _gandalf.CNumberOfLatentVariablesMethodType* b = kkw((lmx.iz*)((nint)a + 164));
        return b;
    }
    internal static unsafe _gandalf.CNumberOfLatentVariablesMethodType* PcaPredictBlock2GetLatentVariablesMethodForWrite(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* a) {
        // Same slot at 164, but through fhp. PcaPredictBlock2SetLatentVariablesMethod relies on
        // this variant, not on the plain getter.
        _gandalf.CNumberOfLatentVariablesMethodType* b = fhp((lmx.iz*)((nint)a + 164));
        return b;
    }
    internal static unsafe _gandalf.CNumberOfLatentVariablesMethodType* PcaPredictBlock2SetLatentVariablesMethod(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* a, _gandalf.CNumberOfLatentVariablesMethodType* value) {
        // Set first obtains the member through the ForWrite accessor, then hands that result and
        // value to efr. The pointer efr returns is passed back unchanged.
        _gandalf.CNumberOfLatentVariablesMethodType* b = efr(PcaPredictBlock2GetLatentVariablesMethodForWrite(a), value);
        return b;
    }
    internal static unsafe _gandalf.CNumberOfLatentVariablesMethodType* PcaPredictBlock2AssignLatentVariablesMethod(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* a, _gandalf.CNumberOfLatentVariablesMethodType* p) {
        // Assign skips the ForWrite accessor and gives the slot at 164 and p straight to fho. This
        // differs from PcaPredictBlock2SetLatentVariablesMethod, which goes through fhp and efr.
        _gandalf.CNumberOfLatentVariablesMethodType* b = fho((lmx.iz*)((nint)a + 164), p);
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool InnerSequenceBlock2Equals(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* r_rhs) {
        // Equality for the second inner sequence block is left entirely to ely.
        bool b = ely(a, r_rhs);
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool InnerSequenceBlock2NotEquals(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* r_rhs) {
        int c;
        // Equals true leads to c = 0 and a false result. Equals false leads to c = 1 and true.
        if (!InnerSequenceBlock2Equals(a, r_rhs)) {
            c = 1;
        } else {
            c = 0;
        }
        bool b = c != 0;
        return b;
    }
    internal static unsafe _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType.Chosen InnerSequenceBlock2GetChoice(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a) {
        // As in the first inner block, the choice is the 32-bit int at offset 4, cast to Chosen
        // without validation.
        _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType.Chosen b = (_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType.Chosen)(*(int*)((nint)a + 4));
        return b;
    }
    internal static unsafe _gandalf.CvelvivelDetrendBlockType* InnerSequenceBlock2GetDetrendBlock(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a) {
        // elz always runs on the block before the int at offset 8 is read and passed to fgu. Keep
        // that order, since the read follows whatever elz does to the block.
        elz(a);
        _gandalf.CvelvivelDetrendBlockType* b = fgu(*(int*)((nint)a + 8));
        return b;
    }
    internal static unsafe _gandalf.CvelvivelDetrendBlockType* InnerSequenceBlock2SetDetrendBlock(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a, _gandalf.CvelvivelDetrendBlockType* value) {
        // Calls InnerSequenceBlock2GetDetrendBlock, so elz also runs here before ejl receives the
        // current member and value.
        _gandalf.CvelvivelDetrendBlockType* b = ejl(InnerSequenceBlock2GetDetrendBlock(a), value);
        return b;
    }
    internal static unsafe _gandalf.CvelvivelDetrendBlockType* InnerSequenceBlock2AssignDetrendBlock(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a, _gandalf.CvelvivelDetrendBlockType* p) {
        // Assign repeats the elz call before reading offset 8, then passes that int and p to fgt.
        // This bypasses the getter but keeps the same order.
        elz(a);
        _gandalf.CvelvivelDetrendBlockType* b = fgt(*(int*)((nint)a + 8), p);
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool SequenceBlock2NotEquals(_gandalf.CsequenceBlockType2* a, _gandalf.CsequenceBlockType2* r_rhs) {
        int c;
        // Inverts dsq for the second sequence block type.
        if (!dsq(a, r_rhs)) {
            c = 1;
        } else {
            c = 0;
        }
        bool b = c != 0;
        return b;
    }
    internal static unsafe sbyte* SequenceBlock2GetId(_gandalf.CsequenceBlockType2* a) {
        // Returns the pointer in bfl for every block passed.
        sbyte* b = bfl;
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool SequenceBlock2IsId(_gandalf.CsequenceBlockType2* a, sbyte* id_in) {
        int b;
        // An address match with bfl gives true without calling dpv. Otherwise dpv decides.
        if ((nint)id_in != (nint)bfl && !dpv((_gandalf.CblockType*)a, id_in)) {
            b = 0;
        } else {
            b = 1;
        }
        bool c = b != 0;
        return c;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BaselineBlock2NotEquals(_gandalf.CvelvivelBaselineBlockType2* a, _gandalf.CvelvivelBaselineBlockType2* r_rhs) {
        int c;
        // Inverts dsx. c is 1 only when dsx returns false.
        if (!dsx(a, r_rhs)) {
            c = 1;
        } else {
            c = 0;
        }
        bool b = c != 0;
        return b;
    }
    internal static unsafe sbyte* BaselineBlock2GetId(_gandalf.CvelvivelBaselineBlockType2* a) {
        // Returns the pointer held in bdw, not read from a.
        sbyte* b = bdw;
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool BaselineBlock2IsId(_gandalf.CvelvivelBaselineBlockType2* a, sbyte* id_in) {
        int b;
        // True for the bdw address itself. Any other id pointer is checked by dpv against the
        // block cast to CblockType*.
        if ((nint)id_in != (nint)bdw && !dpv((_gandalf.CblockType*)a, id_in)) {
            b = 0;
        } else {
            b = 1;
        }
        bool c = b != 0;
        return c;
    }
    internal static unsafe std.ge* BaselineBlock2GetText(_gandalf.CvelvivelBaselineBlockType2* a) {
        // Text at offset 92, shared with the other baseline and normalization block getters.
        std.ge* b = fjz((lmx.jf*)((nint)a + 92));
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool NormalizationBlock2NotEquals(_gandalf.CvelvivelNormalizationBlockType2* a, _gandalf.CvelvivelNormalizationBlockType2* r_rhs) {
        int c;
        // Inverts dtd for the second normalization block type.
        if (!dtd(a, r_rhs)) {
            c = 1;
        } else {
            c = 0;
        }
        bool b = c != 0;
        return b;
    }
    internal static unsafe sbyte* NormalizationBlock2GetId(_gandalf.CvelvivelNormalizationBlockType2* a) {
        // Returns the pointer in bck, the same for all instances.
        sbyte* b = bck;
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool NormalizationBlock2IsId(_gandalf.CvelvivelNormalizationBlockType2* a, sbyte* id_in) {
        int b;
        // Short-circuits on the bck address. Otherwise the outcome is dpv's.
        if ((nint)id_in != (nint)bck && !dpv((_gandalf.CblockType*)a, id_in)) {
            b = 0;
        } else {
            b = 1;
        }
        bool c = b != 0;
        return c;
    }
    internal static unsafe std.ge* NormalizationBlock2GetText(_gandalf.CvelvivelNormalizationBlockType2* a) {
        // Reads the text member at offset 92 through fjz.
        std.ge* b = fjz((lmx.jf*)((nint)a + 92));
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool DetrendBlock2NotEquals(_gandalf.CvelvivelDetrendBlockType2* a, _gandalf.CvelvivelDetrendBlockType2* r_rhs) {
        int c;
        // Inverts dtj, the equality helper for this detrend block type.
        if (!dtj(a, r_rhs)) {
            c = 1;
        } else {
            c = 0;
        }
        bool b = c != 0;
        return b;
    }
    internal static unsafe sbyte* DetrendBlock2GetId(_gandalf.CvelvivelDetrendBlockType2* a) {
        // Returns the pointer held in bgi regardless of the block passed.
        sbyte* b = bgi;
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool DetrendBlock2IsId(_gandalf.CvelvivelDetrendBlockType2* a, sbyte* id_in) {
        int b;
        // True for the bgi pointer itself. Other pointers are decided by dpv.
        if ((nint)id_in != (nint)bgi && !dpv((_gandalf.CblockType*)a, id_in)) {
            b = 0;
        } else {
            b = 1;
        }
        bool c = b != 0;
        return c;
    }
    internal static unsafe byte* DetrendBlock2GetValue(_gandalf.CvelvivelDetrendBlockType2* a) {
        // Like the first detrend block, offset 92 is read through fhy as a byte pointer rather
        // than as text.
        byte* b = fhy((lmx.ja*)((nint)a + 92));
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool PredictionModelEquals(_gandalf.CPredictionModel* a, _gandalf.CPredictionModel* r_rhs) {
        // Model equality is decided by ero. PredictionModelNotEquals inverts it.
        bool b = ero(a, r_rhs);
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool PredictionModelNotEquals(_gandalf.CPredictionModel* a, _gandalf.CPredictionModel* r_rhs) {
        int c;
        if (!PredictionModelEquals(a, r_rhs)) {
            c = 1;
        } else {
            c = 0;
        }
        bool b = c != 0;
        return b;
    }
    internal static unsafe std.ge* PredictionModelGetText1(_gandalf.CPredictionModel* a) {
        // The nine text members of the model sit at 4 + 28 × k for k from 0 to 8. Example: Text5
        // has k = 4, giving 4 + 112 = 116, and Text9 gives 228. Getters use fjz, setters fjy.
        std.ge* b = fjz((lmx.jf*)((nint)a + 4));
        return b;
    }
    internal static unsafe lmx.elmx_error PredictionModelSetText1(_gandalf.CPredictionModel* a, std.ge* value) {
        // Writes Text1 through fjy at offset 4 and returns its error code. Callers should inspect
        // it before relying on the new value.
        lmx.elmx_error b = fjy((lmx.jf*)((nint)a + 4), value);
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool PredictionModelText1IsSet(_gandalf.CPredictionModel* a) {
        bool b = fjx((lmx.jf*)((nint)a + 4));
        return b;
    }
    internal static unsafe std.ge* PredictionModelGetText2(_gandalf.CPredictionModel* a) {
        // Text2 at offset 32, one 28-byte step after Text1.
        std.ge* b = fjz((lmx.jf*)((nint)a + 32));
        return b;
    }
    internal static unsafe lmx.elmx_error PredictionModelSetText2(_gandalf.CPredictionModel* a, std.ge* value) {
        // Setter for the offset-32 slot. Its offset must stay equal to PredictionModelGetText2's.
        lmx.elmx_error b = fjy((lmx.jf*)((nint)a + 32), value);
        return b;
    }
    internal static unsafe std.ge* PredictionModelGetText3(_gandalf.CPredictionModel* a) {
        // Text3 at offset 60.
        std.ge* b = fjz((lmx.jf*)((nint)a + 60));
        return b;
    }
    internal static unsafe lmx.elmx_error PredictionModelSetText3(_gandalf.CPredictionModel* a, std.ge* value) {
        // Writes Text3 at offset 60 through fjy.
        lmx.elmx_error b = fjy((lmx.jf*)((nint)a + 60), value);
        return b;
    }
    internal static unsafe std.ge* PredictionModelGetText4(_gandalf.CPredictionModel* a) {
        // Text4 at offset 88.
        std.ge* b = fjz((lmx.jf*)((nint)a + 88));
        return b;
    }
    internal static unsafe lmx.elmx_error PredictionModelSetText4(_gandalf.CPredictionModel* a, std.ge* value) {
        // Writes Text4 at offset 88 and returns the error code from fjy.
        lmx.elmx_error b = fjy((lmx.jf*)((nint)a + 88), value);
        return b;
    }
    internal static unsafe std.ge* PredictionModelGetText5(_gandalf.CPredictionModel* a) {
        // Text5 at offset 116.
        std.ge* b = fjz((lmx.jf*)((nint)a + 116));
        return b;
    }
    internal static unsafe lmx.elmx_error PredictionModelSetText5(_gandalf.CPredictionModel* a, std.ge* value) {
        // Writes Text5 at offset 116.
        lmx.elmx_error b = fjy((lmx.jf*)((nint)a + 116), value);
        return b;
    }
    internal static unsafe std.ge* PredictionModelGetText6(_gandalf.CPredictionModel* a) {
        // Text6 at offset 144.
        std.ge* b = fjz((lmx.jf*)((nint)a + 144));
        return b;
    }
    internal static unsafe lmx.elmx_error PredictionModelSetText6(_gandalf.CPredictionModel* a, std.ge* value) {
        // Writes Text6 at offset 144.
        lmx.elmx_error b = fjy((lmx.jf*)((nint)a + 144), value);
        return b;
    }
    internal static unsafe std.ge* PredictionModelGetText7(_gandalf.CPredictionModel* a) {
        // Text7 at offset 172 has a getter only. Like Text9, it has no setter in this class.
        std.ge* b = fjz((lmx.jf*)((nint)a + 172));
        return b;
    }
    internal static unsafe std.ge* PredictionModelGetText8(_gandalf.CPredictionModel* a) {
        // Text8 at offset 200, the member that PredictionModelText8IsSet also checks.
        std.ge* b = fjz((lmx.jf*)((nint)a + 200));
        return b;
    }
    internal static unsafe lmx.elmx_error PredictionModelSetText8(_gandalf.CPredictionModel* a, std.ge* value) {
        // Writes Text8 at offset 200. PredictionModelText8IsSet reads the same slot through fjx.
        lmx.elmx_error b = fjy((lmx.jf*)((nint)a + 200), value);
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool PredictionModelText8IsSet(_gandalf.CPredictionModel* a) {
        // Answers through fjx on offset 200, matching the Text8 getter and setter.
        bool b = fjx((lmx.jf*)((nint)a + 200));
        return b;
    }
    internal static unsafe std.ge* PredictionModelGetText9(_gandalf.CPredictionModel* a) {
        // Text9 at offset 228, the last 28-byte step, followed by the spectral range at 256.
        std.ge* b = fjz((lmx.jf*)((nint)a + 228));
        return b;
    }
    internal static unsafe _gandalf.CspectralRangeType* PredictionModelGetSpectralRange(_gandalf.CPredictionModel* a) {
        // The spectral range member sits at offset 256. The plain getter uses kku, the ForWrite
        // variant fgn, Set goes through ego, and Assign through fgm.
        _gandalf.CspectralRangeType* b = kku((lmx.iv*)((nint)a + 256));
        return b;
    }
    internal static unsafe _gandalf.CspectralRangeType* PredictionModelGetSpectralRangeForWrite(_gandalf.CPredictionModel* a) {
        _gandalf.CspectralRangeType* b = fgn((lmx.iv*)((nint)a + 256));
        return b;
    }
    internal static unsafe _gandalf.CspectralRangeType* PredictionModelSetSpectralRange(_gandalf.CPredictionModel* a, _gandalf.CspectralRangeType* value) {
        // Set takes the member from the ForWrite accessor and passes it with value to ego,
        // returning ego's pointer.
        _gandalf.CspectralRangeType* b = ego(PredictionModelGetSpectralRangeForWrite(a), value);
        return b;
    }
    internal static unsafe _gandalf.CspectralRangeType* PredictionModelAssignSpectralRange(_gandalf.CPredictionModel* a, _gandalf.CspectralRangeType* p) {
        // Assign hands the slot at 256 and p directly to fgm, without the ForWrite accessor.
        _gandalf.CspectralRangeType* b = fgm((lmx.iv*)((nint)a + 256), p);
        return b;
    }
    internal static unsafe _gandalf.CsequenceBlockType* PredictionModelGetSequenceBlock(_gandalf.CPredictionModel* a) {
        // The sequence block member is at offset 264, eight bytes after the spectral range. It
        // follows the same get, ForWrite, set and assign pattern with kkt, fgg, ecv and fgf.
        _gandalf.CsequenceBlockType* b = kkt((lmx.iu*)((nint)a + 264));
        return b;
    }
    internal static unsafe _gandalf.CsequenceBlockType* PredictionModelGetSequenceBlockForWrite(_gandalf.CPredictionModel* a) {
        _gandalf.CsequenceBlockType* b = fgg((lmx.iu*)((nint)a + 264));
        return b;
    }
    internal static unsafe _gandalf.CsequenceBlockType* PredictionModelSetSequenceBlock(_gandalf.CPredictionModel* a, _gandalf.CsequenceBlockType* value) {
        // Set obtains the member through fgg via the ForWrite accessor, then passes it and value
        // to ecv.
        _gandalf.CsequenceBlockType* b = ecv(PredictionModelGetSequenceBlockForWrite(a), value);
        return b;
    }
    internal static unsafe _gandalf.CsequenceBlockType* PredictionModelAssignSequenceBlock(_gandalf.CPredictionModel* a, _gandalf.CsequenceBlockType* p) {
        // Assign passes the slot at 264 and p straight to fgf.
        _gandalf.CsequenceBlockType* b = fgf((lmx.iu*)((nint)a + 264), p);
        return b;
    }
    internal static unsafe lmx.elmx_error PredictionModelUnmarshal(_gandalf.CPredictionModel* a, std.ge* r_string, lmx.s_debug_error* p_debug_error) {
        // C# evaluates arguments left to right, so fkp(r_string) runs before fko(r_string). Both
        // results go to duo together with p_debug_error, and duo's error code is returned
        // unchanged.
        lmx.elmx_error b = duo(a, fkp(r_string), fko(r_string), p_debug_error);
        return b;
    }
    internal static unsafe lmx.elmx_error PredictionModelUnmarshal(_gandalf.CPredictionModel* a, lmx.c_xml_reader* r_reader) {
        // The reader overload hands the whole reader to erz instead of splitting a string first.
        lmx.elmx_error b = erz(a, r_reader);
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool PcaPredictBlockNotEquals(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* a, _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* r_rhs) {
        int c;
        // Inverts duq for the first PCA predict block type.
        if (!duq(a, r_rhs)) {
            c = 1;
        } else {
            c = 0;
        }
        bool b = c != 0;
        return b;
    }
    internal static unsafe sbyte* PcaPredictBlockGetId(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* a) {
        // Returns the pointer in bei, the same for every block passed.
        sbyte* b = bei;
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool PcaPredictBlockIsId(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* a, sbyte* id_in) {
        int b;
        // Short-circuits to true on the bei address. Otherwise dpv decides on the block cast to
        // CblockType*.
        if ((nint)id_in != (nint)bei && !dpv((_gandalf.CblockType*)a, id_in)) {
            b = 0;
        } else {
            b = 1;
        }
        bool c = b != 0;
        return c;
    }
    internal static unsafe std.ge* PcaPredictBlockGetFirstText(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* a) {
        // First text at offset 92, the same layout position as in PcaPredictBlock2GetFirstText.
        std.ge* b = fjz((lmx.jf*)((nint)a + 92));
        return b;
    }
    internal static unsafe double* PcaPredictBlockGetValue(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* a) {
        // Double at offset 120 through fih, as in the second PCA block type.
        double* b = fih((lmx.jb*)((nint)a + 120));
        return b;
    }
    internal static unsafe lmx.elmx_error PcaPredictBlockSetValue(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* a, double* value) {
        // Writes offset 120 through fig and returns its error code.
        lmx.elmx_error b = fig((lmx.jb*)((nint)a + 120), value);
        return b;
    }
    internal static unsafe std.ge* PcaPredictBlockGetSecondText(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* a) {
        // Second text at offset 136.
        std.ge* b = fjz((lmx.jf*)((nint)a + 136));
        return b;
    }
    internal static unsafe _gandalf.CNumberOfLatentVariablesMethodType* PcaPredictBlockGetLatentVariablesMethod(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* a) {
        // Plain read of the latent-variables member at 164 through kkw.
        _gandalf.CNumberOfLatentVariablesMethodType* b = kkw((lmx.iz*)((nint)a + 164));
        return b;
    }
    internal static unsafe _gandalf.CNumberOfLatentVariablesMethodType* PcaPredictBlockGetLatentVariablesMethodForWrite(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* a) {
        // Write-side access to the same slot through fhp. PcaPredictBlockSetLatentVariablesMethod
        // depends on it.
        _gandalf.CNumberOfLatentVariablesMethodType* b = fhp((lmx.iz*)((nint)a + 164));
        return b;
    }
    internal static unsafe _gandalf.CNumberOfLatentVariablesMethodType* PcaPredictBlockSetLatentVariablesMethod(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* a, _gandalf.CNumberOfLatentVariablesMethodType* value) {
        // Set goes through the ForWrite accessor and then efr with value, mirroring the second PCA
        // block type.
        _gandalf.CNumberOfLatentVariablesMethodType* b = efr(PcaPredictBlockGetLatentVariablesMethodForWrite(a), value);
        return b;
    }
    internal static unsafe _gandalf.CNumberOfLatentVariablesMethodType* PcaPredictBlockAssignLatentVariablesMethod(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* a, _gandalf.CNumberOfLatentVariablesMethodType* p) {
        // Assign bypasses the ForWrite accessor and gives the slot at 164 and p directly to fho.
        _gandalf.CNumberOfLatentVariablesMethodType* b = fho((lmx.iz*)((nint)a + 164), p);
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool MatrixEquals(_gandalf.CmatrixType* a, _gandalf.CmatrixType* r_rhs) {
        // Matrix equality is left to eus. MatrixNotEquals inverts it.
        bool b = eus(a, r_rhs);
        return b;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool MatrixNotEquals(_gandalf.CmatrixType* a, _gandalf.CmatrixType* r_rhs) {
        int c;
        // MatrixEquals false gives c = 1 and a true result.
        if (!MatrixEquals(a, r_rhs)) {
            c = 1;
        } else {
            c = 0;
        }
        bool b = c != 0;
        return b;
    }
    internal static unsafe std.ge* MatrixGetText(_gandalf.CmatrixType* a) {
        // Matrix text sits at offset 4, read through fjz.
        std.ge* b = fjz((lmx.jf*)((nint)a + 4));
        return b;
    }
    internal static unsafe int* MatrixGetValue(_gandalf.CmatrixType* a) {
        // An int member at offset 32, read through ffz, which returns a pointer rather than a
        // copied int.
        int* b = ffz((lmx.it*)((nint)a + 32));
        return b;
    }
}

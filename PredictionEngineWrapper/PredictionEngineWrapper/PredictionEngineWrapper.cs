/*
 * Low-level routines that work on unmanaged objects only through pointer arithmetic at fixed byte
 * offsets. The upper routines handle whole block and model types. Each copy routine copies the
 * shared CblockType part through eal and then each member at its offset. Each comparison routine
 * checks the same members in the same order and stops at the first mismatch, and each
 * unmarshal-helper routine reads the two 4-byte slots at offsets 32 and 36 of the helper and
 * forwards them. The lower routines handle single-slot holders whose payload sits at offset 4
 * (set-or-detach, clear, presence test, copy, inverted equality), and the upper routines pass
 * member work down to them, so ezj reaches gbd through ffc.
 */
using System.Runtime.InteropServices;
using MPF_DataTypes;

internal partial class Module1
{
    /// <summary>
    /// Hands the member at byte 92 to feg, which calls fmk with that member and its slot value at
    /// offset 4 and then zeroes the slot, so feh on the same member returns false afterwards.
    /// </summary>
    internal static unsafe void eys ( _gandalf.CvelvivelRegressionVectorPredictBlockType2 * a )
    {
        feg ( ( lmx.io * ) ( ( byte * ) a + 92 ) ) ;
    }
    /// <summary>
    /// Reads the block pointer stored at offset 32 and the reader pointer stored at offset 36 of
    /// the helper, then passes both with p_error to ezc and returns its flag. The two slots are 4
    /// bytes apart, so this layout matches 4-byte pointers.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool eyx ( _gandalf.at.__l2.CvelvivelRegressionVectorPredictBlockType2UnmarshalHelper * a , lmx.elmx_error * p_error )
    {
        // The double dereference reads the pointer stored inside the helper rather than using the
        // helper's own address; ezc then views that block through its CblockType part.
        bool b = ezc ( * ( _gandalf.CvelvivelRegressionVectorPredictBlockType2 * * ) ( ( byte * ) a + ( 32 ) ) , * ( lmx.c_xml_reader * * ) ( ( byte * ) a + ( 36 ) ) , p_error ) ;
        return b ;
    }
    /// <summary>
    /// Same slot reads as eyx, but the result is the lmx.elmx_error code returned by ezd, so there
    /// is no out-parameter.
    /// </summary>
    internal static unsafe lmx.elmx_error eyy ( _gandalf.at.__l2.CvelvivelRegressionVectorPredictBlockType2UnmarshalHelper * a )
    {
        lmx.elmx_error b = ezd ( * ( _gandalf.CvelvivelRegressionVectorPredictBlockType2 * * ) ( ( byte * ) a + ( 32 ) ) , * ( lmx.c_xml_reader * * ) ( ( byte * ) a + ( 36 ) ) ) ;
        return b ;
    }
    /// <summary>
    /// Reads offsets 32 and 36 of the helper as two plain int values, not as pointers, and forwards
    /// them with p_error to eze.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool eyz ( _gandalf.at.__l2.CvelvivelRegressionVectorPredictBlockType2UnmarshalHelper * a , lmx.elmx_error * p_error )
    {
        bool b = eze ( * ( int * ) ( ( byte * ) a + ( 32 ) ) , * ( int * ) ( ( byte * ) a + ( 36 ) ) , p_error ) ;
        return b ;
    }
    /// <summary>
    /// Passes the helper to hzf through its lmx.c_unmarshal_helper view at the same address, so the
    /// helper's leading bytes are read with that layout.
    /// </summary>
    internal static unsafe void ezb ( _gandalf.at.__l2.CvelvivelRegressionVectorPredictBlockType2UnmarshalHelper * a )
    {
        hzf ( ( lmx.c_unmarshal_helper * ) ( a ) ) ;
    }
    /// <summary>
    /// Parsing for this type goes entirely through the shared CblockType routine ebc, and the
    /// member at byte 92 is not touched at this step.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool ezc ( _gandalf.CvelvivelRegressionVectorPredictBlockType2 * a , lmx.c_xml_reader * r_reader , lmx.elmx_error * p_error )
    {
        bool b = ebc ( ( _gandalf.CblockType * ) ( a ) , r_reader , p_error ) ;
        return b ;
    }
    internal static unsafe lmx.elmx_error ezd ( _gandalf.CvelvivelRegressionVectorPredictBlockType2 * a , lmx.c_xml_reader * r_reader )
    {
        lmx.elmx_error b = ( lmx.elmx_error ) ( 0 ) ;
        b = ebd ( ( _gandalf.CblockType * ) ( a ) , r_reader ) ;
        lmx.elmx_error c = default ;
        // Both branches yield b unchanged, so a nonzero code from ebd such as 3 comes back as 3
        // and zero comes back as zero.
        if ( ( int ) ( b ) != ( int ) ( 0 ) )
            c = ( lmx.elmx_error ) ( b ) ;
        else
            c = ( lmx.elmx_error ) ( ( lmx.elmx_error ) ( 0 ) ) ;
        return c ;
    }
    internal static unsafe void ezg ( _gandalf.CvelvivelConvolutionBlockType2 * a )
    {
    }
    /// <summary>
    /// Copies r_rhs into a. The shared CblockType part is copied first via eal, then the member at
    /// byte 92 via ffc, which passes the offset-4 slots of both members, bytes 96 of each block, to
    /// gbd.
    /// </summary>
    internal static unsafe void ezj ( _gandalf.CvelvivelConvolutionBlockType2 * a , _gandalf.CvelvivelConvolutionBlockType2 * r_rhs )
    {
        eal ( ( _gandalf.CblockType * ) ( a ) , ( _gandalf.CblockType * ) ( r_rhs ) ) ;
        ffc ( ( lmx.iq * ) ( ( byte * ) a + 92 ) , ( lmx.iq * ) ( ( byte * ) r_rhs + 92 ) ) ;
    }
    /// <summary>
    /// Returns true only when eao reports that the base parts match and fex reports no difference
    /// in the byte-92 members. The else-if chain means fex, and so fms, is never reached once the
    /// base parts differ.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool ezm ( _gandalf.CvelvivelConvolutionBlockType2 * a , _gandalf.CvelvivelConvolutionBlockType2 * r_rhs )
    {
        bool b = default ;
        if ( ! eao ( ( _gandalf.CblockType * ) ( a ) , ( _gandalf.CblockType * ) ( r_rhs ) ) )
            b = false ;
        else if ( fex ( ( lmx.iq * ) ( ( byte * ) a + 92 ) , ( lmx.iq * ) ( ( byte * ) r_rhs + 92 ) ) )
            b = false ;
        else
            b = true ;
        return b ;
    }
    /// <summary>
    /// Mirrors eyx for the convolution helper: the block pointer at offset 32 and the reader
    /// pointer at offset 36 go to ezx together with p_error.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool ezs ( _gandalf.ah.__l2.CvelvivelConvolutionBlockType2UnmarshalHelper * a , lmx.elmx_error * p_error )
    {
        bool b = ezx ( * ( _gandalf.CvelvivelConvolutionBlockType2 * * ) ( ( byte * ) a + ( 32 ) ) , * ( lmx.c_xml_reader * * ) ( ( byte * ) a + ( 36 ) ) , p_error ) ;
        return b ;
    }
    /// <summary>
    /// Error-code variant of ezs, returning what ezy returns.
    /// </summary>
    internal static unsafe lmx.elmx_error ezt ( _gandalf.ah.__l2.CvelvivelConvolutionBlockType2UnmarshalHelper * a )
    {
        lmx.elmx_error b = ezy ( * ( _gandalf.CvelvivelConvolutionBlockType2 * * ) ( ( byte * ) a + ( 32 ) ) , * ( lmx.c_xml_reader * * ) ( ( byte * ) a + ( 36 ) ) ) ;
        return b ;
    }
    /// <summary>
    /// Reads the same two helper slots as ints and forwards them to ezz with p_error.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool ezu ( _gandalf.ah.__l2.CvelvivelConvolutionBlockType2UnmarshalHelper * a , lmx.elmx_error * p_error )
    {
        bool b = ezz ( * ( int * ) ( ( byte * ) a + ( 32 ) ) , * ( int * ) ( ( byte * ) a + ( 36 ) ) , p_error ) ;
        return b ;
    }
    /// <summary>
    /// Same hzf call as ezb, applied to the convolution helper type.
    /// </summary>
    internal static unsafe void ezw ( _gandalf.ah.__l2.CvelvivelConvolutionBlockType2UnmarshalHelper * a )
    {
        hzf ( ( lmx.c_unmarshal_helper * ) ( a ) ) ;
    }
    /// <summary>
    /// As in ezc, only the shared CblockType routine ebc is called, with the block viewed as its
    /// CblockType part.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool ezx ( _gandalf.CvelvivelConvolutionBlockType2 * a , lmx.c_xml_reader * r_reader , lmx.elmx_error * p_error )
    {
        bool b = ebc ( ( _gandalf.CblockType * ) ( a ) , r_reader , p_error ) ;
        return b ;
    }
    internal static unsafe lmx.elmx_error ezy ( _gandalf.CvelvivelConvolutionBlockType2 * a , lmx.c_xml_reader * r_reader )
    {
        lmx.elmx_error b = ( lmx.elmx_error ) ( 0 ) ;
        b = ebd ( ( _gandalf.CblockType * ) ( a ) , r_reader ) ;
        lmx.elmx_error c = default ;
        // As in ezd, both branches return ebd's code unchanged, so a zero stays zero and any
        // nonzero code passes straight through.
        if ( ( int ) ( b ) != ( int ) ( 0 ) )
            c = ( lmx.elmx_error ) ( b ) ;
        else
            c = ( lmx.elmx_error ) ( ( lmx.elmx_error ) ( 0 ) ) ;
        return c ;
    }
    internal static unsafe void fab ( _gandalf.CPCAModelType * a )
    {
    }
    /// <summary>
    /// Copies a PCA model member by member from r_rhs: two lmx.it members at bytes 4 and 12 via
    /// fga, then five lmx.iq members at 20, 28, 36, 44 and 52 via ffc. There is no eal step here,
    /// unlike the block copy routines.
    /// </summary>
    internal static unsafe void fae ( _gandalf.CPCAModelType * a , _gandalf.CPCAModelType * r_rhs )
    {
        fga ( ( lmx.it * ) ( ( byte * ) a + 4 ) , ( lmx.it * ) ( ( byte * ) r_rhs + 4 ) ) ;
        fga ( ( lmx.it * ) ( ( byte * ) a + 12 ) , ( lmx.it * ) ( ( byte * ) r_rhs + 12 ) ) ;
        // The five lmx.iq members sit 8 bytes apart, and ffc only moves the slot at offset 4
        // inside each one. So the member at 20 uses byte 24 and the member at 52 uses byte 56.
        ffc ( ( lmx.iq * ) ( ( byte * ) a + 20 ) , ( lmx.iq * ) ( ( byte * ) r_rhs + 20 ) ) ;
        ffc ( ( lmx.iq * ) ( ( byte * ) a + 28 ) , ( lmx.iq * ) ( ( byte * ) r_rhs + 28 ) ) ;
        ffc ( ( lmx.iq * ) ( ( byte * ) a + 36 ) , ( lmx.iq * ) ( ( byte * ) r_rhs + 36 ) ) ;
        ffc ( ( lmx.iq * ) ( ( byte * ) a + 44 ) , ( lmx.iq * ) ( ( byte * ) r_rhs + 44 ) ) ;
        ffc ( ( lmx.iq * ) ( ( byte * ) a + 52 ) , ( lmx.iq * ) ( ( byte * ) r_rhs + 52 ) ) ;
    }
    /// <summary>
    /// Checks the same seven members in the same order that fae copies them and returns false at
    /// the first one flagged as different. ffu is the difference test for the lmx.it members and
    /// fex for the lmx.iq ones, so a true result means all seven passed.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fah ( _gandalf.CPCAModelType * a , _gandalf.CPCAModelType * r_rhs )
    {
        bool b = default ;
        if ( ffu ( ( lmx.it * ) ( ( byte * ) a + 4 ) , ( lmx.it * ) ( ( byte * ) r_rhs + 4 ) ) )
            b = false ;
        else if ( ffu ( ( lmx.it * ) ( ( byte * ) a + 12 ) , ( lmx.it * ) ( ( byte * ) r_rhs + 12 ) ) )
            b = false ;
        else if ( fex ( ( lmx.iq * ) ( ( byte * ) a + 20 ) , ( lmx.iq * ) ( ( byte * ) r_rhs + 20 ) ) )
            b = false ;
        else if ( fex ( ( lmx.iq * ) ( ( byte * ) a + 28 ) , ( lmx.iq * ) ( ( byte * ) r_rhs + 28 ) ) )
            b = false ;
        else if ( fex ( ( lmx.iq * ) ( ( byte * ) a + 36 ) , ( lmx.iq * ) ( ( byte * ) r_rhs + 36 ) ) )
            b = false ;
        else if ( fex ( ( lmx.iq * ) ( ( byte * ) a + 44 ) , ( lmx.iq * ) ( ( byte * ) r_rhs + 44 ) ) )
            b = false ;
        else if ( fex ( ( lmx.iq * ) ( ( byte * ) a + 52 ) , ( lmx.iq * ) ( ( byte * ) r_rhs + 52 ) ) )
            b = false ;
        else
            b = true ;
        return b ;
    }
    /// <summary>
    /// Passes the lmx.it member at byte 4 and the caller's int pointer to ffy and returns ffy's
    /// error code unchanged.
    /// </summary>
    internal static unsafe lmx.elmx_error fai ( _gandalf.CPCAModelType * a , int * value )
    {
        lmx.elmx_error b = ffy ( ( lmx.it * ) ( ( byte * ) a + 4 ) , value ) ;
        return b ;
    }
    /// <summary>
    /// Same as fai, but for the lmx.it member at byte 12.
    /// </summary>
    internal static unsafe lmx.elmx_error faj ( _gandalf.CPCAModelType * a , int * value )
    {
        lmx.elmx_error b = ffy ( ( lmx.it * ) ( ( byte * ) a + 12 ) , value ) ;
        return b ;
    }
    /// <summary>
    /// Unlike eyx and ezs, the PCA model helper routines read offsets 32 and 36 only as ints; here
    /// both values go to fat with p_error.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fao ( _gandalf.ab.__l2.CPCAModelTypeUnmarshalHelper * a , lmx.elmx_error * p_error )
    {
        bool b = fat ( * ( int * ) ( ( byte * ) a + ( 32 ) ) , * ( int * ) ( ( byte * ) a + ( 36 ) ) , p_error ) ;
        return b ;
    }
    /// <summary>
    /// Error-code form of fao, returning fau's result for the same two ints.
    /// </summary>
    internal static unsafe lmx.elmx_error fap ( _gandalf.ab.__l2.CPCAModelTypeUnmarshalHelper * a )
    {
        lmx.elmx_error b = fau ( * ( int * ) ( ( byte * ) a + ( 32 ) ) , * ( int * ) ( ( byte * ) a + ( 36 ) ) ) ;
        return b ;
    }
    /// <summary>
    /// Forwards the same two int slots to fav with p_error.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool faq ( _gandalf.ab.__l2.CPCAModelTypeUnmarshalHelper * a , lmx.elmx_error * p_error )
    {
        bool b = fav ( * ( int * ) ( ( byte * ) a + ( 32 ) ) , * ( int * ) ( ( byte * ) a + ( 36 ) ) , p_error ) ;
        return b ;
    }
    /// <summary>
    /// Same hzf call as ezb, on the PCA model helper.
    /// </summary>
    internal static unsafe void fas ( _gandalf.ab.__l2.CPCAModelTypeUnmarshalHelper * a )
    {
        hzf ( ( lmx.c_unmarshal_helper * ) ( a ) ) ;
    }
    internal static unsafe void fax ( _gandalf.CvelvivelPCAPredictBlockType * a )
    {
    }
    /// <summary>
    /// Delegates to feb with both objects viewed as lmx.im and returns a, so the call can be
    /// chained like an assignment that yields its left side.
    /// </summary>
    internal static unsafe lmx.hw * fba ( lmx.hw * a , lmx.hw * rhs )
    {
        feb ( ( lmx.im * ) ( a ) , ( lmx.im * ) ( rhs ) ) ;
        lmx.hw * b = ( a ) ;
        return b ;
    }
    /// <summary>
    /// Copies a PCA predict block. The shared part goes via eal, the lmx.jf members at 92 and 136
    /// via fka, and the lmx.jb member at 120 via fii. The lmx.im member at 164 goes via fea, which
    /// hands the offset-4 slots to gba. The order matches the comparison order in fbe.
    /// </summary>
    internal static unsafe void fbb ( _gandalf.CvelvivelPCAPredictBlockType * a , _gandalf.CvelvivelPCAPredictBlockType * r_rhs )
    {
        eal ( ( _gandalf.CblockType * ) ( a ) , ( _gandalf.CblockType * ) ( r_rhs ) ) ;
        fka ( ( lmx.jf * ) ( ( byte * ) a + 92 ) , ( lmx.jf * ) ( ( byte * ) r_rhs + 92 ) ) ;
        fii ( ( lmx.jb * ) ( ( byte * ) a + 120 ) , ( lmx.jb * ) ( ( byte * ) r_rhs + 120 ) ) ;
        fka ( ( lmx.jf * ) ( ( byte * ) a + 136 ) , ( lmx.jf * ) ( ( byte * ) r_rhs + 136 ) ) ;
        // For this member the slot actually handed to gba is at byte 168 of each block, 164 plus
        // the holder's offset 4.
        fea ( ( lmx.im * ) ( ( byte * ) a + 164 ) , ( lmx.im * ) ( ( byte * ) r_rhs + 164 ) ) ;
    }
    /// <summary>
    /// Returns false as soon as eao fails or any of fju, fie, fju, fdx flags a difference, checking
    /// bytes 92, 120, 136 and 164 in that order. fdx is true when fmh returns false.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fbe ( _gandalf.CvelvivelPCAPredictBlockType * a , _gandalf.CvelvivelPCAPredictBlockType * r_rhs )
    {
        bool b = default ;
        if ( ! eao ( ( _gandalf.CblockType * ) ( a ) , ( _gandalf.CblockType * ) ( r_rhs ) ) )
            b = false ;
        else if ( fju ( ( lmx.jf * ) ( ( byte * ) a + 92 ) , ( lmx.jf * ) ( ( byte * ) r_rhs + 92 ) ) )
            b = false ;
        else if ( fie ( ( lmx.jb * ) ( ( byte * ) a + 120 ) , ( lmx.jb * ) ( ( byte * ) r_rhs + 120 ) ) )
            b = false ;
        else if ( fju ( ( lmx.jf * ) ( ( byte * ) a + 136 ) , ( lmx.jf * ) ( ( byte * ) r_rhs + 136 ) ) )
            b = false ;
        else if ( fdx ( ( lmx.im * ) ( ( byte * ) a + 164 ) , ( lmx.im * ) ( ( byte * ) r_rhs + 164 ) ) )
            b = false ;
        else
            b = true ;
        return b ;
    }
    /// <summary>
    /// Passes the lmx.jf member at byte 92 and value to fjy and returns its error code.
    /// </summary>
    internal static unsafe lmx.elmx_error fbg ( _gandalf.CvelvivelPCAPredictBlockType * a , std.ge * value )
    {
        lmx.elmx_error b = fjy ( ( lmx.jf * ) ( ( byte * ) a + 92 ) , value ) ;
        return b ;
    }
    /// <summary>
    /// Same as fbg, but reads through the lmx.jf member at byte 136.
    /// </summary>
    internal static unsafe lmx.elmx_error fbj ( _gandalf.CvelvivelPCAPredictBlockType * a , std.ge * value )
    {
        lmx.elmx_error b = fjy ( ( lmx.jf * ) ( ( byte * ) a + 136 ) , value ) ;
        return b ;
    }
    /// <summary>
    /// Like the PCA model helpers and unlike eyx, this helper routine reads offsets 32 and 36 as
    /// ints and forwards them to fbv with p_error.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fbq ( _gandalf.ar.__l2.CvelvivelPCAPredictBlockTypeUnmarshalHelper * a , lmx.elmx_error * p_error )
    {
        bool b = fbv ( * ( int * ) ( ( byte * ) a + ( 32 ) ) , * ( int * ) ( ( byte * ) a + ( 36 ) ) , p_error ) ;
        return b ;
    }
    /// <summary>
    /// Error-code variant of fbq, returning fbw's result.
    /// </summary>
    internal static unsafe lmx.elmx_error fbr ( _gandalf.ar.__l2.CvelvivelPCAPredictBlockTypeUnmarshalHelper * a )
    {
        lmx.elmx_error b = fbw ( * ( int * ) ( ( byte * ) a + ( 32 ) ) , * ( int * ) ( ( byte * ) a + ( 36 ) ) ) ;
        return b ;
    }
    /// <summary>
    /// Forwards the two int slots to fbx with p_error.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fbs ( _gandalf.ar.__l2.CvelvivelPCAPredictBlockTypeUnmarshalHelper * a , lmx.elmx_error * p_error )
    {
        bool b = fbx ( * ( int * ) ( ( byte * ) a + ( 32 ) ) , * ( int * ) ( ( byte * ) a + ( 36 ) ) , p_error ) ;
        return b ;
    }
    /// <summary>
    /// Same hzf call as ezb, on this block's helper type.
    /// </summary>
    internal static unsafe void fbu ( _gandalf.ar.__l2.CvelvivelPCAPredictBlockTypeUnmarshalHelper * a )
    {
        hzf ( ( lmx.c_unmarshal_helper * ) ( a ) ) ;
    }
    internal static unsafe void fbz ( _gandalf.CvelvivelPCAPredictBlockType2 * a )
    {
    }
    /// <summary>
    /// Uses the same member offsets and call order as fbb: eal, fka at 92, fii at 120, fka at 136,
    /// then fea at 164.
    /// </summary>
    internal static unsafe void fcc ( _gandalf.CvelvivelPCAPredictBlockType2 * a , _gandalf.CvelvivelPCAPredictBlockType2 * r_rhs )
    {
        eal ( ( _gandalf.CblockType * ) ( a ) , ( _gandalf.CblockType * ) ( r_rhs ) ) ;
        fka ( ( lmx.jf * ) ( ( byte * ) a + 92 ) , ( lmx.jf * ) ( ( byte * ) r_rhs + 92 ) ) ;
        fii ( ( lmx.jb * ) ( ( byte * ) a + 120 ) , ( lmx.jb * ) ( ( byte * ) r_rhs + 120 ) ) ;
        fka ( ( lmx.jf * ) ( ( byte * ) a + 136 ) , ( lmx.jf * ) ( ( byte * ) r_rhs + 136 ) ) ;
        fea ( ( lmx.im * ) ( ( byte * ) a + 164 ) , ( lmx.im * ) ( ( byte * ) r_rhs + 164 ) ) ;
    }
    /// <summary>
    /// Same comparison chain as fbe over the same offsets. Any true result from fju, fie or fdx, or
    /// a false result from eao, makes the answer false.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fcf ( _gandalf.CvelvivelPCAPredictBlockType2 * a , _gandalf.CvelvivelPCAPredictBlockType2 * r_rhs )
    {
        bool b = default ;
        if ( ! eao ( ( _gandalf.CblockType * ) ( a ) , ( _gandalf.CblockType * ) ( r_rhs ) ) )
            b = false ;
        else if ( fju ( ( lmx.jf * ) ( ( byte * ) a + 92 ) , ( lmx.jf * ) ( ( byte * ) r_rhs + 92 ) ) )
            b = false ;
        else if ( fie ( ( lmx.jb * ) ( ( byte * ) a + 120 ) , ( lmx.jb * ) ( ( byte * ) r_rhs + 120 ) ) )
            b = false ;
        else if ( fju ( ( lmx.jf * ) ( ( byte * ) a + 136 ) , ( lmx.jf * ) ( ( byte * ) r_rhs + 136 ) ) )
            b = false ;
        else if ( fdx ( ( lmx.im * ) ( ( byte * ) a + 164 ) , ( lmx.im * ) ( ( byte * ) r_rhs + 164 ) ) )
            b = false ;
        else
            b = true ;
        return b ;
    }
    /// <summary>
    /// fjy on the lmx.jf member at byte 92, returning its error code.
    /// </summary>
    internal static unsafe lmx.elmx_error fch ( _gandalf.CvelvivelPCAPredictBlockType2 * a , std.ge * value )
    {
        lmx.elmx_error b = fjy ( ( lmx.jf * ) ( ( byte * ) a + 92 ) , value ) ;
        return b ;
    }
    /// <summary>
    /// fjy on the lmx.jf member at byte 136, returning its error code.
    /// </summary>
    internal static unsafe lmx.elmx_error fck ( _gandalf.CvelvivelPCAPredictBlockType2 * a , std.ge * value )
    {
        lmx.elmx_error b = fjy ( ( lmx.jf * ) ( ( byte * ) a + 136 ) , value ) ;
        return b ;
    }
    /// <summary>
    /// Forwards the two int slots at 32 and 36 to fcw with p_error.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fcr ( _gandalf.aq.__l2.CvelvivelPCAPredictBlockType2UnmarshalHelper * a , lmx.elmx_error * p_error )
    {
        bool b = fcw ( * ( int * ) ( ( byte * ) a + ( 32 ) ) , * ( int * ) ( ( byte * ) a + ( 36 ) ) , p_error ) ;
        return b ;
    }
    /// <summary>
    /// Error-code variant of fcr, returning fcx's result.
    /// </summary>
    internal static unsafe lmx.elmx_error fcs ( _gandalf.aq.__l2.CvelvivelPCAPredictBlockType2UnmarshalHelper * a )
    {
        lmx.elmx_error b = fcx ( * ( int * ) ( ( byte * ) a + ( 32 ) ) , * ( int * ) ( ( byte * ) a + ( 36 ) ) ) ;
        return b ;
    }
    /// <summary>
    /// Forwards the two int slots to fcy with p_error.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fct ( _gandalf.aq.__l2.CvelvivelPCAPredictBlockType2UnmarshalHelper * a , lmx.elmx_error * p_error )
    {
        bool b = fcy ( * ( int * ) ( ( byte * ) a + ( 32 ) ) , * ( int * ) ( ( byte * ) a + ( 36 ) ) , p_error ) ;
        return b ;
    }
    /// <summary>
    /// Same hzf call as ezb, on this helper type.
    /// </summary>
    internal static unsafe void fcv ( _gandalf.aq.__l2.CvelvivelPCAPredictBlockType2UnmarshalHelper * a )
    {
        hzf ( ( lmx.c_unmarshal_helper * ) ( a ) ) ;
    }
    /// <summary>
    /// Inverts fln, returning true when fln reports false. The same inversion is used by fde, fdj,
    /// fdo, fdx, fef, feo, fex and ffi, and the comparison chains treat a true result from these as
    /// a difference.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fcz ( lmx.hx * a , lmx.hx * r_rhs_in )
    {
        int c = default ;
        if ( ! fln ( a , r_rhs_in ) )
            c = 1 ;
        else
            c = 0 ;
        // c is 1 exactly when fln returned false, so b is the negation of fln's result.
        bool b = c != 0 ;
        return b ;
    }
    /// <summary>
    /// Sets or detaches the pointer kept at offset 4. With a null p_v_in it returns the stored
    /// pointer and zeroes the slot without calling fll, which leaves the holder empty. With a
    /// non-null p_v_in it first calls fll with the old value, then stores and returns the new
    /// pointer.
    /// </summary>
    internal static unsafe _gandalf.CvelvivelRegressionVectorPredictBlockType * fda ( lmx.hx * a , _gandalf.CvelvivelRegressionVectorPredictBlockType * p_v_in )
    {
        _gandalf.CvelvivelRegressionVectorPredictBlockType * b = default ;
        if ( p_v_in == null )
        {
            // The slot is read as a pointer here and then zeroed with a 4-byte int write, which
            // matches the 4-byte slot the offsets assume.
            _gandalf.CvelvivelRegressionVectorPredictBlockType * previous = * ( _gandalf.CvelvivelRegressionVectorPredictBlockType * * ) ( ( byte * ) a + 4 ) ;
            * ( int * ) ( ( byte * ) a + 4 ) = 0 ;
            b = previous ;
        }
        else
        {
            // fll has to receive the old slot value before the overwrite; if the store came first,
            // fll would be passed p_v_in instead.
            fll ( ( lmx.lx * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
            * ( _gandalf.CvelvivelRegressionVectorPredictBlockType * * ) ( ( byte * ) a + 4 ) = p_v_in ;
            b = p_v_in ;
        }
        return b ;
    }
    /// <summary>
    /// Calls fll with the current slot value but leaves the slot unchanged, unlike the null path of
    /// fda, which zeroes it.
    /// </summary>
    internal static unsafe void fdc ( lmx.hx * a )
    {
        fll ( ( lmx.lx * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
    }
    /// <summary>
    /// Inverted flq, the same pattern as fcz.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fde ( lmx.hy * a , lmx.hy * r_rhs_in )
    {
        int c = default ;
        if ( ! flq ( a , r_rhs_in ) )
            c = 1 ;
        else
            c = 0 ;
        bool b = c != 0 ;
        return b ;
    }
    /// <summary>
    /// Same set-or-detach logic as fda for a CvelvivelPCAPredictBlockType pointer, with flo taking
    /// the old value before replacement.
    /// </summary>
    internal static unsafe _gandalf.CvelvivelPCAPredictBlockType * fdf ( lmx.hy * a , _gandalf.CvelvivelPCAPredictBlockType * p_v_in )
    {
        _gandalf.CvelvivelPCAPredictBlockType * b = default ;
        if ( p_v_in == null )
        {
            _gandalf.CvelvivelPCAPredictBlockType * previous = * ( _gandalf.CvelvivelPCAPredictBlockType * * ) ( ( byte * ) a + 4 ) ;
            * ( int * ) ( ( byte * ) a + 4 ) = 0 ;
            b = previous ;
        }
        else
        {
            flo ( ( lmx.ly * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
            * ( _gandalf.CvelvivelPCAPredictBlockType * * ) ( ( byte * ) a + 4 ) = p_v_in ;
            b = p_v_in ;
        }
        return b ;
    }
    /// <summary>
    /// flo on the current slot value; the slot itself is not cleared.
    /// </summary>
    internal static unsafe void fdh ( lmx.hy * a )
    {
        flo ( ( lmx.ly * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
    }
    /// <summary>
    /// Inverted flt, the same pattern as fcz.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fdj ( lmx.hz * a , lmx.hz * r_rhs_in )
    {
        int c = default ;
        if ( ! flt ( a , r_rhs_in ) )
            c = 1 ;
        else
            c = 0 ;
        bool b = c != 0 ;
        return b ;
    }
    /// <summary>
    /// Set-or-detach for the directive pointer at offset 4, with flr called on the old value only
    /// when a non-null replacement arrives.
    /// </summary>
    internal static unsafe _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType * fdk ( lmx.hz * a , _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType * p_v_in )
    {
        _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType * b = default ;
        if ( p_v_in == null )
        {
            _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType * previous = * ( _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType * * ) ( ( byte * ) a + 4 ) ;
            * ( int * ) ( ( byte * ) a + 4 ) = 0 ;
            b = previous ;
        }
        else
        {
            flr ( ( lmx.lz * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
            * ( _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType * * ) ( ( byte * ) a + 4 ) = p_v_in ;
            b = p_v_in ;
        }
        return b ;
    }
    /// <summary>
    /// flr on the current slot value; the slot is kept.
    /// </summary>
    internal static unsafe void fdm ( lmx.hz * a )
    {
        flr ( ( lmx.lz * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
    }
    /// <summary>
    /// Inverted flw, the same pattern as fcz.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fdo ( lmx.ia * a , lmx.ia * r_rhs_in )
    {
        int c = default ;
        if ( ! flw ( a , r_rhs_in ) )
            c = 1 ;
        else
            c = 0 ;
        bool b = c != 0 ;
        return b ;
    }
    /// <summary>
    /// Set-or-detach for a CvelvivelConvolutionBlockType pointer, with flu taking the old value
    /// before the store.
    /// </summary>
    internal static unsafe _gandalf.CvelvivelConvolutionBlockType * fdp ( lmx.ia * a , _gandalf.CvelvivelConvolutionBlockType * p_v_in )
    {
        _gandalf.CvelvivelConvolutionBlockType * b = default ;
        if ( p_v_in == null )
        {
            _gandalf.CvelvivelConvolutionBlockType * previous = * ( _gandalf.CvelvivelConvolutionBlockType * * ) ( ( byte * ) a + 4 ) ;
            * ( int * ) ( ( byte * ) a + 4 ) = 0 ;
            b = previous ;
        }
        else
        {
            flu ( ( lmx.ma * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
            * ( _gandalf.CvelvivelConvolutionBlockType * * ) ( ( byte * ) a + 4 ) = p_v_in ;
            b = p_v_in ;
        }
        return b ;
    }
    /// <summary>
    /// flu on the current slot value; the slot is kept.
    /// </summary>
    internal static unsafe void fdr ( lmx.ia * a )
    {
        flu ( ( lmx.ma * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
    }
    /// <summary>
    /// Forwards a unchanged to fmb.
    /// </summary>
    internal static unsafe void fdt ( std.ii * a )
    {
        fmb ( a ) ;
    }
    /// <summary>
    /// Calls fma on a viewed as std.mn and returns a itself, so the call can be chained.
    /// </summary>
    internal static unsafe std.ii * fdu ( std.ii * a )
    {
        fma ( ( std.mn * ) ( a ) ) ;
        return a ;
    }
    /// <summary>
    /// Inverted fmh; fbe and fcf treat a true result as a mismatch in their byte-164 member.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fdx ( lmx.im * a , lmx.im * r_rhs_in )
    {
        int c = default ;
        if ( ! fmh ( a , r_rhs_in ) )
            c = 1 ;
        else
            c = 0 ;
        bool b = c != 0 ;
        return b ;
    }
    /// <summary>
    /// Set-or-detach for a CPCAModelType pointer, with fmg taking the old value before the new one
    /// is stored.
    /// </summary>
    internal static unsafe _gandalf.CPCAModelType * fdy ( lmx.im * a , _gandalf.CPCAModelType * p_v_in )
    {
        _gandalf.CPCAModelType * b = default ;
        if ( p_v_in == null )
        {
            _gandalf.CPCAModelType * previous = * ( _gandalf.CPCAModelType * * ) ( ( byte * ) a + 4 ) ;
            * ( int * ) ( ( byte * ) a + 4 ) = 0 ;
            b = previous ;
        }
        else
        {
            fmg ( ( lmx.mu * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
            * ( _gandalf.CPCAModelType * * ) ( ( byte * ) a + 4 ) = p_v_in ;
            b = p_v_in ;
        }
        return b ;
    }
    /// <summary>
    /// Hands the offset-4 slots of both holders to gba; fbb and fcc use this step for their
    /// byte-164 member.
    /// </summary>
    internal static unsafe void fea ( lmx.im * a , lmx.im * r_rhs_in )
    {
        gba ( ( _gandalf.CPCAModelType * * ) ( ( byte * ) a + 4 ) , ( _gandalf.CPCAModelType * * ) ( ( byte * ) r_rhs_in + 4 ) ) ;
    }
    /// <summary>
    /// Returns true when the slot at offset 4 is nonzero and false when it is zero.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fec ( lmx.hw * a , [ MarshalAs ( UnmanagedType . U1 ) ] bool flag )
    {
        int c = default ;
        if ( * ( int * ) ( ( byte * ) a + 4 ) != 0 )
            c = 1 ;
        else
            c = 0 ;
        bool b = c != 0 ;
        return b ;
    }
    /// <summary>
    /// Calls fmi with a viewed as lmx.im.
    /// </summary>
    internal static unsafe void fed ( lmx.hw * a )
    {
        fmi ( ( lmx.im * ) ( a ) ) ;
    }
    /// <summary>
    /// Inverted fmm, the same pattern as fcz.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fef ( lmx.io * a , lmx.io * r_rhs_in )
    {
        int c = default ;
        if ( ! fmm ( a , r_rhs_in ) )
            c = 1 ;
        else
            c = 0 ;
        bool b = c != 0 ;
        return b ;
    }
    /// <summary>
    /// Calls fmk with the current slot value, then zeroes the slot, so a second call passes fmk a
    /// zero value.
    /// </summary>
    internal static unsafe void feg ( lmx.io * a )
    {
        fmk ( ( lmx.mv * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
        * ( int * ) ( ( byte * ) a + 4 ) = 0 ;
    }
    /// <summary>
    /// True when the slot at offset 4 is nonzero, so it returns false right after feg or fen has
    /// run.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool feh ( lmx.io * a )
    {
        int c = default ;
        if ( * ( int * ) ( ( byte * ) a + 4 ) != 0 )
            c = 1 ;
        else
            c = 0 ;
        bool b = c != 0 ;
        return b ;
    }
    /// <summary>
    /// Set-or-detach for the inner regression vector pointer, with fmk taking the old value before
    /// replacement.
    /// </summary>
    internal static unsafe _gandalf.CvelvivelRegressionVectorPredictBlockType2.CvelvivelRegressionVectorPredictBlockType2InnervelvivelRegressionVectorPredictBlockType * fei ( lmx.io * a , _gandalf.CvelvivelRegressionVectorPredictBlockType2.CvelvivelRegressionVectorPredictBlockType2InnervelvivelRegressionVectorPredictBlockType * p_v_in )
    {
        _gandalf.CvelvivelRegressionVectorPredictBlockType2.CvelvivelRegressionVectorPredictBlockType2InnervelvivelRegressionVectorPredictBlockType * b = default ;
        if ( p_v_in == null )
        {
            _gandalf.CvelvivelRegressionVectorPredictBlockType2.CvelvivelRegressionVectorPredictBlockType2InnervelvivelRegressionVectorPredictBlockType * previous = * ( _gandalf.CvelvivelRegressionVectorPredictBlockType2.CvelvivelRegressionVectorPredictBlockType2InnervelvivelRegressionVectorPredictBlockType * * ) ( ( byte * ) a + 4 ) ;
            * ( int * ) ( ( byte * ) a + 4 ) = 0 ;
            b = previous ;
        }
        else
        {
            fmk ( ( lmx.mv * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
            * ( _gandalf.CvelvivelRegressionVectorPredictBlockType2.CvelvivelRegressionVectorPredictBlockType2InnervelvivelRegressionVectorPredictBlockType * * ) ( ( byte * ) a + 4 ) = p_v_in ;
            b = p_v_in ;
        }
        return b ;
    }
    /// <summary>
    /// Passes both offset-4 slots, as typed pointer slots, to gbb.
    /// </summary>
    internal static unsafe void fek ( lmx.io * a , lmx.io * r_rhs_in )
    {
        gbb ( ( _gandalf.CvelvivelRegressionVectorPredictBlockType2.CvelvivelRegressionVectorPredictBlockType2InnervelvivelRegressionVectorPredictBlockType * * ) ( ( byte * ) a + 4 ) , ( _gandalf.CvelvivelRegressionVectorPredictBlockType2.CvelvivelRegressionVectorPredictBlockType2InnervelvivelRegressionVectorPredictBlockType * * ) ( ( byte * ) r_rhs_in + 4 ) ) ;
    }
    /// <summary>
    /// fmk on the current slot value without zeroing it afterwards, unlike feg.
    /// </summary>
    internal static unsafe void fel ( lmx.io * a )
    {
        fmk ( ( lmx.mv * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
    }
    /// <summary>
    /// Runs fkz on a, then zeroes the slot so the holder starts empty whatever fkz leaves there,
    /// and returns a.
    /// </summary>
    internal static unsafe lmx.io * fen ( lmx.io * a )
    {
        fkz ( ( lmx.lg * ) ( a ) ) ;
        * ( int * ) ( ( byte * ) a + 4 ) = 0 ;
        return a ;
    }
    /// <summary>
    /// Inverted fmp, the same pattern as fcz.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool feo ( lmx.ip * a , lmx.ip * r_rhs_in )
    {
        int c = default ;
        if ( ! fmp ( a , r_rhs_in ) )
            c = 1 ;
        else
            c = 0 ;
        bool b = c != 0 ;
        return b ;
    }
    /// <summary>
    /// Calls fmn with the current slot value and then zeroes the slot, the same order as feg.
    /// </summary>
    internal static unsafe void fep ( lmx.ip * a )
    {
        fmn ( ( lmx.mw * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
        * ( int * ) ( ( byte * ) a + 4 ) = 0 ;
    }
    /// <summary>
    /// True when the slot at offset 4 holds a nonzero value.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool feq ( lmx.ip * a )
    {
        int c = default ;
        if ( * ( int * ) ( ( byte * ) a + 4 ) != 0 )
            c = 1 ;
        else
            c = 0 ;
        bool b = c != 0 ;
        return b ;
    }
    /// <summary>
    /// Set-or-detach for the inner regression vector pointer of the first block type, with fmn
    /// taking the old value.
    /// </summary>
    internal static unsafe _gandalf.CvelvivelRegressionVectorPredictBlockType.CInnervelvivelRegressionVectorPredictBlockType * fer ( lmx.ip * a , _gandalf.CvelvivelRegressionVectorPredictBlockType.CInnervelvivelRegressionVectorPredictBlockType * p_v_in )
    {
        _gandalf.CvelvivelRegressionVectorPredictBlockType.CInnervelvivelRegressionVectorPredictBlockType * b = default ;
        if ( p_v_in == null )
        {
            _gandalf.CvelvivelRegressionVectorPredictBlockType.CInnervelvivelRegressionVectorPredictBlockType * previous = * ( _gandalf.CvelvivelRegressionVectorPredictBlockType.CInnervelvivelRegressionVectorPredictBlockType * * ) ( ( byte * ) a + 4 ) ;
            * ( int * ) ( ( byte * ) a + 4 ) = 0 ;
            b = previous ;
        }
        else
        {
            fmn ( ( lmx.mw * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
            * ( _gandalf.CvelvivelRegressionVectorPredictBlockType.CInnervelvivelRegressionVectorPredictBlockType * * ) ( ( byte * ) a + 4 ) = p_v_in ;
            b = p_v_in ;
        }
        return b ;
    }
    /// <summary>
    /// Passes both offset-4 slots to gbc.
    /// </summary>
    internal static unsafe void fet ( lmx.ip * a , lmx.ip * r_rhs_in )
    {
        gbc ( ( _gandalf.CvelvivelRegressionVectorPredictBlockType.CInnervelvivelRegressionVectorPredictBlockType * * ) ( ( byte * ) a + 4 ) , ( _gandalf.CvelvivelRegressionVectorPredictBlockType.CInnervelvivelRegressionVectorPredictBlockType * * ) ( ( byte * ) r_rhs_in + 4 ) ) ;
    }
    /// <summary>
    /// fmn on the current slot value; the slot is kept.
    /// </summary>
    internal static unsafe void feu ( lmx.ip * a )
    {
        fmn ( ( lmx.mw * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
    }
    /// <summary>
    /// Runs fla on a, then zeroes the slot and returns a, the same order as fen.
    /// </summary>
    internal static unsafe lmx.ip * few ( lmx.ip * a )
    {
        fla ( ( lmx.lh * ) ( a ) ) ;
        * ( int * ) ( ( byte * ) a + 4 ) = 0 ;
        return a ;
    }
    /// <summary>
    /// Inverted fms; ezm and fah count a true result as a mismatch.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fex ( lmx.iq * a , lmx.iq * r_rhs_in )
    {
        int c = default ;
        if ( ! fms ( a , r_rhs_in ) )
            c = 1 ;
        else
            c = 0 ;
        bool b = c != 0 ;
        return b ;
    }
    /// <summary>
    /// Calls fmq with the current slot value, then zeroes the slot.
    /// </summary>
    internal static unsafe void fey ( lmx.iq * a )
    {
        fmq ( ( lmx.mx * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
        * ( int * ) ( ( byte * ) a + 4 ) = 0 ;
    }
    /// <summary>
    /// True when the slot at offset 4 is nonzero; false after fey or fff.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool fez ( lmx.iq * a )
    {
        int c = default ;
        if ( * ( int * ) ( ( byte * ) a + 4 ) != 0 )
            c = 1 ;
        else
            c = 0 ;
        bool b = c != 0 ;
        return b ;
    }
    /// <summary>
    /// Set-or-detach for a CmatrixType pointer, with fmq taking the old value before the new
    /// pointer is stored.
    /// </summary>
    internal static unsafe _gandalf.CmatrixType * ffa ( lmx.iq * a , _gandalf.CmatrixType * p_v_in )
    {
        _gandalf.CmatrixType * b = default ;
        if ( p_v_in == null )
        {
            _gandalf.CmatrixType * previous = * ( _gandalf.CmatrixType * * ) ( ( byte * ) a + 4 ) ;
            * ( int * ) ( ( byte * ) a + 4 ) = 0 ;
            b = previous ;
        }
        else
        {
            fmq ( ( lmx.mx * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
            * ( _gandalf.CmatrixType * * ) ( ( byte * ) a + 4 ) = p_v_in ;
            b = p_v_in ;
        }
        return b ;
    }
    /// <summary>
    /// Hands both offset-4 slots to gbd; every lmx.iq member copied by ezj and fae goes through
    /// here.
    /// </summary>
    internal static unsafe void ffc ( lmx.iq * a , lmx.iq * r_rhs_in )
    {
        gbd ( ( _gandalf.CmatrixType * * ) ( ( byte * ) a + 4 ) , ( _gandalf.CmatrixType * * ) ( ( byte * ) r_rhs_in + 4 ) ) ;
    }
    /// <summary>
    /// fmq on the current slot value; the slot is kept.
    /// </summary>
    internal static unsafe void ffd ( lmx.iq * a )
    {
        fmq ( ( lmx.mx * ) ( a ) , * ( int * ) ( ( byte * ) a + 4 ) ) ;
    }
    /// <summary>
    /// Runs flb on a, then zeroes the slot and returns a.
    /// </summary>
    internal static unsafe lmx.iq * fff ( lmx.iq * a )
    {
        flb ( ( lmx.li * ) ( a ) ) ;
        * ( int * ) ( ( byte * ) a + 4 ) = 0 ;
        return a ;
    }
    /// <summary>
    /// Treats the lmx.hv object as lmx.iq at the same address, so it reaches fmq through ffd and
    /// leaves the offset-4 slot unchanged.
    /// </summary>
    internal static unsafe void ffg ( lmx.hv * a )
    {
        ffd ( ( lmx.iq * ) ( a ) ) ;
    }
    /// <summary>
    /// Inverted fmt, the same pattern as fcz.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool ffi ( lmx.ir * a , lmx.ir * r_rhs_in )
    {
        int c = default ;
        if ( ! fmt ( a , r_rhs_in ) )
            c = 1 ;
        else
            c = 0 ;
        bool b = c != 0 ;
        return b ;
    }
    /// <summary>
    /// Clears the one-byte flag at offset 24, after which ffk reports false.
    /// </summary>
    internal static unsafe void ffj ( lmx.ir * a )
    {
        * ( sbyte * ) ( ( byte * ) a + 24 ) = 0 ;
    }
    /// <summary>
    /// Reads the flag byte at offset 24; any nonzero byte counts as set.
    /// </summary>
    [ return : MarshalAs ( UnmanagedType . U1 ) ]
    internal static unsafe bool ffk ( lmx.ir * a )
    {
        bool b = * ( byte * ) ( ( byte * ) a + 24 ) != 0 ;
        return b ;
    }
    /// <summary>
    /// Passes the result of klh on a, together with r_v_in, to fks, then sets the byte-24 flag to 1
    /// and returns 0. The returned code is zero on every path.
    /// </summary>
    internal static unsafe lmx.elmx_error ffl ( lmx.ir * a , std.ge * r_v_in )
    {
        // The flag is raised only after fks has returned, so ffk reports true once a value has
        // gone through this routine.
        fks ( klh ( ( lmx.lj * ) ( a ) ) , r_v_in ) ;
        * ( sbyte * ) ( ( byte * ) a + 24 ) = 1 ;
        lmx.elmx_error b = ( lmx.elmx_error ) ( 0 ) ;
        return b ;
    }
    /// <summary>
    /// Returns fpf's result for a viewed as lmx.lj; the byte-24 flag is not consulted.
    /// </summary>
    internal static unsafe std.ge * ffm ( lmx.ir * a )
    {
        std.ge * b = fpf ( ( lmx.lj * ) ( a ) ) ;
        return b ;
    }
}

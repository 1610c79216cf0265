/*
 * Provides copy, compare, teardown and XML-unmarshal routines for a family of block records and
 * for a prediction model, all reached through raw pointers and fixed byte offsets. Every block
 * record starts with a shared CblockType part, which is assigned or compared first, and keeps its
 * own fields from offset 92 on. Unmarshal helpers hold the record being filled at offset 32 and
 * the XML reader at offset 36; their isComplete, getRemaining and validate calls pass both on to
 * the record's own routine. A sequence block keeps a list of choice entries at offset 92; each
 * entry has a discriminator at offset 4 and a block pointer at offset 8, and the typed accessors
 * call an assert routine for the requested kind before using the pointer. The offsets must match
 * the native layout exactly, because nothing in these routines checks them.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Reports whether the baseline record bound to this helper is complete. It reads the record
	/// pointer at offset 32 and the XML reader at offset 36, then passes both, with the error slot,
	/// to the record's own isComplete. The bool is marshalled as one byte to match a one-byte
	/// native bool.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_ag_l2_CvelvivelBaselineBlockTypeUnmarshalHelper_isComplete(_gandalf.ag.__l2.CvelvivelBaselineBlockTypeUnmarshalHelper* a, lmx.elmx_error* p_error)
	{
		// The record pointer sits at offset 32 and the reader at offset 36, so the record pointer
		// has four bytes in this layout. Every helper in this file reads the same two offsets.
		bool result = _gandalf_CvelvivelBaselineBlockType_isComplete(*(_gandalf.CvelvivelBaselineBlockType**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36), p_error);
		return result;
	}

	/// <summary>
	/// Uses the same forwarding pattern as isComplete. The helper holds no parsing logic of its
	/// own; it supplies the record and reader pointers so the record can read whatever content is
	/// left and return an lmx error code.
	/// </summary>
	internal unsafe static lmx.elmx_error _gandalf_ag_l2_CvelvivelBaselineBlockTypeUnmarshalHelper_getRemaining(_gandalf.ag.__l2.CvelvivelBaselineBlockTypeUnmarshalHelper* a)
	{
		lmx.elmx_error result = _gandalf_CvelvivelBaselineBlockType_getRemaining(*(_gandalf.CvelvivelBaselineBlockType**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36));
		return result;
	}

	/// <summary>
	/// Passes validation on to the baseline record with the stored record and reader. The return
	/// value says pass or fail, and any error code goes through p_error.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_ag_l2_CvelvivelBaselineBlockTypeUnmarshalHelper_validate(_gandalf.ag.__l2.CvelvivelBaselineBlockTypeUnmarshalHelper* a, lmx.elmx_error* p_error)
	{
		bool result = _gandalf_CvelvivelBaselineBlockType_validate(*(_gandalf.CvelvivelBaselineBlockType**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36), p_error);
		return result;
	}

	/// <summary>
	/// Treats the type-specific helper as the generic lmx unmarshal helper for teardown. This cast
	/// depends on the specific helper beginning with the generic helper's layout.
	/// </summary>
	internal unsafe static void _gandalf_ag_l2_CvelvivelBaselineBlockTypeUnmarshalHelper_destroy(_gandalf.ag.__l2.CvelvivelBaselineBlockTypeUnmarshalHelper* a)
	{
		_lmx_c_unmarshal_helper_destroy((lmx.c_unmarshal_helper*)a);
	}

	/// <summary>
	/// Does nothing. It lets callers treat the detrend record like the other types that have a
	/// destruct routine, but no field is released here.
	/// </summary>
	internal unsafe static void _gandalf_CvelvivelDetrendBlockType_destruct(_gandalf.CvelvivelDetrendBlockType* a)
	{
	}

	/// <summary>
	/// Copies the shared CblockType part first, then the detrendMethod field at offset 92, where
	/// each block record here places its first own field. The result is a full copy of both parts
	/// from the same source.
	/// </summary>
	internal unsafe static void _gandalf_CvelvivelDetrendBlockType_assign(_gandalf.CvelvivelDetrendBlockType* a, _gandalf.CvelvivelDetrendBlockType* r_rhs)
	{
		_gandalf_CblockType_assign((_gandalf.CblockType*)a, (_gandalf.CblockType*)r_rhs);
		_gandalf_CvelvivelDetrendBlockType_detrendMethod_assign((lmx.ja*)((IntPtr)a + 92), (lmx.ja*)((IntPtr)r_rhs + 92));
	}

	/// <summary>
	/// Compares in two steps and stops early: the shared CblockType part first, and detrendMethod
	/// at offset 92 only if the bases match. Example: two records with equal bases but different
	/// detrend methods pass the first test and fail the second, so the result is false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_CvelvivelDetrendBlockType_eq(_gandalf.CvelvivelDetrendBlockType* a, _gandalf.CvelvivelDetrendBlockType* r_rhs)
	{
		bool result;
		if (!_gandalf_CblockType_eq((_gandalf.CblockType*)a, (_gandalf.CblockType*)r_rhs))
		{
			result = false;
		}
		else if (_gandalf_CvelvivelDetrendBlockType_detrendMethod_ne((lmx.ja*)((IntPtr)a + 92), (lmx.ja*)((IntPtr)r_rhs + 92)))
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
	/// Stores a detrend method read from XML. The raw byte pointer goes to the field's set routine,
	/// and that routine's lmx error is returned unchanged so the unmarshaller can stop on a
	/// rejected value.
	/// </summary>
	internal unsafe static lmx.elmx_error _gandalf_CvelvivelDetrendBlockType_detrendMethod_unmarshal(_gandalf.CvelvivelDetrendBlockType* a, byte* value)
	{
		lmx.elmx_error result = _gandalf_CvelvivelDetrendBlockType_detrendMethod_set((lmx.ja*)((IntPtr)a + 92), value);
		return result;
	}

	/// <summary>
	/// Uses the same forwarding as the baseline helper, with the detrend record read from offset 32
	/// and the reader from offset 36.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_al_l2_CvelvivelDetrendBlockTypeUnmarshalHelper_isComplete(_gandalf.al.__l2.CvelvivelDetrendBlockTypeUnmarshalHelper* a, lmx.elmx_error* p_error)
	{
		bool result = _gandalf_CvelvivelDetrendBlockType_isComplete(*(_gandalf.CvelvivelDetrendBlockType**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36), p_error);
		return result;
	}

	/// <summary>
	/// Lets the detrend record read its remaining content with the helper's stored reader and
	/// returns the record's error code.
	/// </summary>
	internal unsafe static lmx.elmx_error _gandalf_al_l2_CvelvivelDetrendBlockTypeUnmarshalHelper_getRemaining(_gandalf.al.__l2.CvelvivelDetrendBlockTypeUnmarshalHelper* a)
	{
		lmx.elmx_error result = _gandalf_CvelvivelDetrendBlockType_getRemaining(*(_gandalf.CvelvivelDetrendBlockType**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36));
		return result;
	}

	/// <summary>
	/// Validates the detrend record bound to the helper; failure details come back through p_error.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_al_l2_CvelvivelDetrendBlockTypeUnmarshalHelper_validate(_gandalf.al.__l2.CvelvivelDetrendBlockTypeUnmarshalHelper* a, lmx.elmx_error* p_error)
	{
		bool result = _gandalf_CvelvivelDetrendBlockType_validate(*(_gandalf.CvelvivelDetrendBlockType**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36), p_error);
		return result;
	}

	/// <summary>
	/// Tears down the helper through the generic lmx routine, as the baseline helper does.
	/// </summary>
	internal unsafe static void _gandalf_al_l2_CvelvivelDetrendBlockTypeUnmarshalHelper_destroy(_gandalf.al.__l2.CvelvivelDetrendBlockTypeUnmarshalHelper* a)
	{
		_lmx_c_unmarshal_helper_destroy((lmx.c_unmarshal_helper*)a);
	}

	/// <summary>
	/// Empty; no field of this directive record is released here.
	/// </summary>
	internal unsafe static void _gandalf_CModelBuilderDirective_velvivelPCAPredictBlockType2_destruct(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* a)
	{
	}

	/// <summary>
	/// Assignment operator for the regressionVectorPredictionModel field. It calls the field's set
	/// routine on the reinterpreted pointers and returns the left operand, so the result can be
	/// chained like a C++ assignment.
	/// </summary>
	internal unsafe static lmx.hm* _gandalf_CModelBuilderDirective_regressionVectorPredictionModel_operatorAssign(lmx.hm* a, lmx.hm* r_rhs)
	{
		_gandalf_CModelBuilderDirective_regressionVectorPredictionModel_set((lmx.iz*)a, (lmx.iz*)r_rhs);
		lmx.hm* result = a;
		return result;
	}

	/// <summary>
	/// Copies the shared part, then four fields in layout order: the regressionVectorBlockName
	/// string at 92, regSymbolType at 120, the datasourceName string at 136 and
	/// regressionVectorPredictionModel at 164. Each string is followed 28 bytes later by the next
	/// field (92 to 120, 136 to 164), the same spacing as the string fields in CPredictionModel.
	/// </summary>
	internal unsafe static void _gandalf_CModelBuilderDirective_velvivelPCAPredictBlockType2_assign(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* a, _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* r_rhs)
	{
		_gandalf_CblockType_assign((_gandalf.CblockType*)a, (_gandalf.CblockType*)r_rhs);
		_lmx_stringField_assign((lmx.jf*)((IntPtr)a + 92), (lmx.jf*)((IntPtr)r_rhs + 92));
		_gandalf_CModelBuilderDirective_regSymbolType_assign((lmx.jb*)((IntPtr)a + 120), (lmx.jb*)((IntPtr)r_rhs + 120));
		_lmx_stringField_assign((lmx.jf*)((IntPtr)a + 136), (lmx.jf*)((IntPtr)r_rhs + 136));
		_gandalf_CModelBuilderDirective_regressionVectorPredictionModel_assign((lmx.iz*)((IntPtr)a + 164), (lmx.iz*)((IntPtr)r_rhs + 164));
	}

	/// <summary>
	/// Checks the fields in the same order assign copies them and returns false at the first
	/// difference. Example: if the bases match but the strings at 92 differ, regSymbolType, the
	/// second string and the model field are never examined.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_CModelBuilderDirective_velvivelPCAPredictBlockType2_eq(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* a, _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* r_rhs)
	{
		bool result;
		if (!_gandalf_CblockType_eq((_gandalf.CblockType*)a, (_gandalf.CblockType*)r_rhs))
		{
			result = false;
		}
		else if (_lmx_stringField_ne((lmx.jf*)((IntPtr)a + 92), (lmx.jf*)((IntPtr)r_rhs + 92)))
		{
			result = false;
		}
		else if (_gandalf_CModelBuilderDirective_regSymbolType_ne((lmx.jb*)((IntPtr)a + 120), (lmx.jb*)((IntPtr)r_rhs + 120)))
		{
			result = false;
		}
		else if (_lmx_stringField_ne((lmx.jf*)((IntPtr)a + 136), (lmx.jf*)((IntPtr)r_rhs + 136)))
		{
			result = false;
		}
		else if (_gandalf_CModelBuilderDirective_regressionVectorPredictionModel_ne((lmx.iz*)((IntPtr)a + 164), (lmx.iz*)((IntPtr)r_rhs + 164)))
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
	/// Unmarshals regressionVectorBlockName into the string field at offset 92 from a std.ge value.
	/// The string field's own routine does the conversion, and its lmx error is returned directly.
	/// </summary>
	internal unsafe static lmx.elmx_error _gandalf_CModelBuilderDirective_velvivelPCAPredictBlockType2_regressionVectorBlockName_unmarshal(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* a, std.ge* value)
	{
		lmx.elmx_error result = _lmx_stringField_unmarshal((lmx.jf*)((IntPtr)a + 92), value);
		return result;
	}

	/// <summary>
	/// Works like the routine above but for datasourceName at offset 136. A wrong offset here would
	/// write into regSymbolType or the model field without any error being raised.
	/// </summary>
	internal unsafe static lmx.elmx_error _gandalf_CModelBuilderDirective_velvivelPCAPredictBlockType2_datasourceName_unmarshal(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2* a, std.ge* value)
	{
		lmx.elmx_error result = _lmx_stringField_unmarshal((lmx.jf*)((IntPtr)a + 136), value);
		return result;
	}

	/// <summary>
	/// Passes the completeness check on to the directive record, using the helper's stored record
	/// and reader pointers.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_u_l2_CModelBuilderDirective_velvivelPCAPredictBlockType2UnmarshalHelper_isComplete(_gandalf.u.__l2.CModelBuilderDirective_velvivelPCAPredictBlockType2UnmarshalHelper* a, lmx.elmx_error* p_error)
	{
		bool result = _gandalf_CModelBuilderDirective_velvivelPCAPredictBlockType2_isComplete(*(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36), p_error);
		return result;
	}

	/// <summary>
	/// Returns the directive record's own result for reading its remaining content.
	/// </summary>
	internal unsafe static lmx.elmx_error _gandalf_u_l2_CModelBuilderDirective_velvivelPCAPredictBlockType2UnmarshalHelper_getRemaining(_gandalf.u.__l2.CModelBuilderDirective_velvivelPCAPredictBlockType2UnmarshalHelper* a)
	{
		lmx.elmx_error result = _gandalf_CModelBuilderDirective_velvivelPCAPredictBlockType2_getRemaining(*(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36));
		return result;
	}

	/// <summary>
	/// Passes validation on to the directive record; any error goes through p_error.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_u_l2_CModelBuilderDirective_velvivelPCAPredictBlockType2UnmarshalHelper_validate(_gandalf.u.__l2.CModelBuilderDirective_velvivelPCAPredictBlockType2UnmarshalHelper* a, lmx.elmx_error* p_error)
	{
		bool result = _gandalf_CModelBuilderDirective_velvivelPCAPredictBlockType2_validate(*(_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType2**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36), p_error);
		return result;
	}

	/// <summary>
	/// Destroys the directive helper through the generic lmx helper routine.
	/// </summary>
	internal unsafe static void _gandalf_u_l2_CModelBuilderDirective_velvivelPCAPredictBlockType2UnmarshalHelper_destroy(_gandalf.u.__l2.CModelBuilderDirective_velvivelPCAPredictBlockType2UnmarshalHelper* a)
	{
		_lmx_c_unmarshal_helper_destroy((lmx.c_unmarshal_helper*)a);
	}

	/// <summary>
	/// Builds the inner-sequence entry factory in place by calling init on the same memory under
	/// its other pointer type. It returns the same address so construction can be used as an
	/// expression.
	/// </summary>
	internal unsafe static lmx.hn* _gandalf_CsequenceBlockType2_innersequenceBlockType_factory_construct(lmx.hn* a)
	{
		_gandalf_CsequenceBlockType2_innersequenceBlockType_factory_init((lmx.ho*)a);
		return a;
	}

	/// <summary>
	/// Matches construct above: it hands the factory to free, again under a reinterpreted pointer
	/// type.
	/// </summary>
	internal unsafe static void _gandalf_CsequenceBlockType2_innersequenceBlockType_factory_destruct(lmx.ho* a)
	{
		_gandalf_CsequenceBlockType2_innersequenceBlockType_factory_free((lmx.iy*)a);
	}

	/// <summary>
	/// Empty; the sequence record's entry list is not released here.
	/// </summary>
	internal unsafe static void _gandalf_CsequenceBlockType2_destruct(_gandalf.CsequenceBlockType2* a)
	{
	}

	/// <summary>
	/// Assignment operator for the entry factory. The set routine does the copying, and the left
	/// operand is returned for chaining.
	/// </summary>
	internal unsafe static lmx.hn* _gandalf_CsequenceBlockType2_innersequenceBlockType_factory_operatorAssign(lmx.hn* a, lmx.hn* r_rhs)
	{
		_gandalf_CsequenceBlockType2_innersequenceBlockType_factory_set((lmx.ho*)a, (lmx.ho*)r_rhs);
		lmx.hn* result = a;
		return result;
	}

	/// <summary>
	/// Copies the shared part, then the entry factory at offset 92. This is the list of choice
	/// entries that the items_ accessors below read and change.
	/// </summary>
	internal unsafe static void _gandalf_CsequenceBlockType2_assign(_gandalf.CsequenceBlockType2* a, _gandalf.CsequenceBlockType2* r_rhs)
	{
		_gandalf_CblockType_assign((_gandalf.CblockType*)a, (_gandalf.CblockType*)r_rhs);
		_gandalf_CsequenceBlockType2_innersequenceBlockType_factory_assign((lmx.hn*)((IntPtr)a + 92), (lmx.hn*)((IntPtr)r_rhs + 92));
	}

	/// <summary>
	/// Two sequences are equal only if their shared parts are equal and the factory ne routine
	/// finds no difference. The factory is not checked when the bases already differ.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_CsequenceBlockType2_eq(_gandalf.CsequenceBlockType2* a, _gandalf.CsequenceBlockType2* r_rhs)
	{
		bool result;
		if (!_gandalf_CblockType_eq((_gandalf.CblockType*)a, (_gandalf.CblockType*)r_rhs))
		{
			result = false;
		}
		else if (_gandalf_CsequenceBlockType2_innersequenceBlockType_factory_ne((lmx.hn*)((IntPtr)a + 92), (lmx.hn*)((IntPtr)r_rhs + 92)))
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
	/// Puts an entry into its empty state: the slot at offset 8 is cleared and the discriminator at
	/// offset 4 is set to 5. No switch in this file (cases 0 to 4) handles 5, so release destroys
	/// nothing for such an entry and eq treats two of them as equal.
	/// </summary>
	internal unsafe static void _gandalf_CsequenceBlockType2_innersequenceBlockType_init(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a)
	{
		*(int*)((IntPtr)a + 8) = 0;
		*(int*)((IntPtr)a + 4) = 5;
	}

	/// <summary>
	/// Frees whatever block the entry holds, choosing the destroy routine by the discriminator at
	/// offset 4, then resets the entry to the state init sets up. If the discriminator is 5, or any
	/// value outside 0 to 4, nothing is destroyed but the reset still happens. A second release on
	/// the same entry therefore sees state 5 and does not destroy the old pointer again.
	/// </summary>
	internal unsafe static void _gandalf_CsequenceBlockType2_innersequenceBlockType_release(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a)
	{
		switch (*(int*)((IntPtr)a + 4))
		{
		// Case 0 holds a regression-vector predict block. A null pointer is skipped, and every
		// case passes 1 as the second argument to its destroy routine.
		case 0:
		{
			lmx.hh* regressionBlock = *(lmx.hh**)((IntPtr)a + 8);
			if (regressionBlock != null)
			{
				_gandalf_CvelvivelRegressionVectorPredictBlockType_destroy(regressionBlock, 1);
			}

			break;
		}

		// Case 1 holds a PCA predict block, read through the same slot at offset 8 under a
		// different pointer type.
		case 1:
		{
			lmx.hi* pcaBlock = *(lmx.hi**)((IntPtr)a + 8);
			if (pcaBlock != null)
			{
				_gandalf_CvelvivelPCAPredictBlockType_destroy(pcaBlock, 1);
			}

			break;
		}

		// Case 2 holds a model-builder directive PCA predict block.
		case 2:
		{
			lmx.hj* directiveBlock = *(lmx.hj**)((IntPtr)a + 8);
			if (directiveBlock != null)
			{
				_gandalf_CModelBuilderDirective_velvivelPCAPredictBlockType_destroy(directiveBlock, 1);
			}

			break;
		}

		// Case 3 holds a convolution block.
		case 3:
		{
			lmx.hk* convolutionBlock = *(lmx.hk**)((IntPtr)a + 8);
			if (convolutionBlock != null)
			{
				_gandalf_CvelvivelConvolutionBlockType_destroy(convolutionBlock, 1);
			}

			break;
		}

		// Case 4 holds another sequence block, so one sequence entry can own a nested sequence.
		case 4:
		{
			lmx.hl* sequenceBlock = *(lmx.hl**)((IntPtr)a + 8);
			if (sequenceBlock != null)
			{
				_gandalf_CsequenceBlockType2_destroy(sequenceBlock, 1);
			}

			break;
		}
		}

		*(int*)((IntPtr)a + 8) = 0;
		*(int*)((IntPtr)a + 4) = 5;
	}

	/// <summary>
	/// Copies the payload slot at offset 8 through the union assign, then the discriminator at
	/// offset 4 through the Chosen assign. If only one of them were copied, the target would read
	/// its pointer as the wrong block kind.
	/// </summary>
	internal unsafe static void _gandalf_CsequenceBlockType2_innersequenceBlockType_assign(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* r_rhs)
	{
		_gandalf_CsequenceBlockType2_innersequenceBlockType_u_assign((_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType.u_sequenceBlockType2InnersequenceBlockType*)((IntPtr)a + 8), (_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType.u_sequenceBlockType2InnersequenceBlockType*)((IntPtr)r_rhs + 8));
		_gandalf_CsequenceBlockType2_innersequenceBlockType_Chosen_assign((_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType.Chosen*)((IntPtr)a + 4), (_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType.Chosen*)((IntPtr)r_rhs + 4));
	}

	/// <summary>
	/// Two entries are unequal if their discriminators differ; otherwise their blocks are compared
	/// with the ne routine for that kind. Example: two entries with discriminator 3 are compared as
	/// convolution blocks, while two empty entries (state 5) match no case and stay equal.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_CsequenceBlockType2_innersequenceBlockType_eq(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* r_rhs)
	{
		bool result;
		// The discriminators are checked first, so a block of one kind is never passed to another
		// kind's ne routine.
		if (*(int*)((IntPtr)a + 4) != *(int*)((IntPtr)r_rhs + 4))
		{
			result = false;
		}
		else
		{
			// The default of true covers discriminators with no case, such as the empty state 5.
			result = true;
			switch (*(int*)((IntPtr)a + 4))
			{
			case 0:
				if (_gandalf_CvelvivelRegressionVectorPredictBlockType_ne(*(lmx.hh**)((IntPtr)a + 8), *(lmx.hh**)((IntPtr)r_rhs + 8)))
				{
					result = false;
				}

				break;
			case 1:
				if (_gandalf_CvelvivelPCAPredictBlockType_ne(*(lmx.hi**)((IntPtr)a + 8), *(lmx.hi**)((IntPtr)r_rhs + 8)))
				{
					result = false;
				}

				break;
			case 2:
				if (_gandalf_CModelBuilderDirective_velvivelPCAPredictBlockType_ne(*(lmx.hj**)((IntPtr)a + 8), *(lmx.hj**)((IntPtr)r_rhs + 8)))
				{
					result = false;
				}

				break;
			case 3:
				if (_gandalf_CvelvivelConvolutionBlockType_ne(*(lmx.hk**)((IntPtr)a + 8), *(lmx.hk**)((IntPtr)r_rhs + 8)))
				{
					result = false;
				}

				break;
			case 4:
				if (_gandalf_CsequenceBlockType2_ne(*(lmx.hl**)((IntPtr)a + 8), *(lmx.hl**)((IntPtr)r_rhs + 8)))
				{
					result = false;
				}

				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Gives typed access to a convolution entry. The assert routine for that kind runs first, then
	/// the pointer at offset 8 is turned into a convolution block pointer through fromChoice.
	/// </summary>
	internal unsafe static _gandalf.CvelvivelConvolutionBlockType* _gandalf_CsequenceBlockType2_innersequenceBlockType_as_velvivelConvolutionBlockType(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a)
	{
		_gandalf_CsequenceBlockType2_innersequenceBlockType_assert_velvivelConvolutionBlockType(a);
		_gandalf.CvelvivelConvolutionBlockType* result = _gandalf_CvelvivelConvolutionBlockType_fromChoice(*(lmx.hk**)((IntPtr)a + 8));
		return result;
	}

	/// <summary>
	/// Overwrites the block in an entry that already holds a convolution block. It goes through the
	/// as_ accessor, so the same assert runs, and the block's operatorAssign copies value into the
	/// existing block. This method writes nothing to the discriminator at offset 4.
	/// </summary>
	internal unsafe static _gandalf.CvelvivelConvolutionBlockType* _gandalf_CsequenceBlockType2_innersequenceBlockType_assign_velvivelConvolutionBlockType(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a, _gandalf.CvelvivelConvolutionBlockType* value)
	{
		_gandalf.CvelvivelConvolutionBlockType* result = _gandalf_CvelvivelConvolutionBlockType_operatorAssign(_gandalf_CsequenceBlockType2_innersequenceBlockType_as_velvivelConvolutionBlockType(a), value);
		return result;
	}

	/// <summary>
	/// Runs the same assert, then passes the stored pointer and the caller-supplied p to
	/// copyFromChoice and returns its result.
	/// </summary>
	internal unsafe static _gandalf.CvelvivelConvolutionBlockType* _gandalf_CsequenceBlockType2_innersequenceBlockType_as_velvivelConvolutionBlockType_copy(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a, _gandalf.CvelvivelConvolutionBlockType* p)
	{
		_gandalf_CsequenceBlockType2_innersequenceBlockType_assert_velvivelConvolutionBlockType(a);
		_gandalf.CvelvivelConvolutionBlockType* result = _gandalf_CvelvivelConvolutionBlockType_copyFromChoice(*(lmx.hk**)((IntPtr)a + 8), p);
		return result;
	}

	/// <summary>
	/// Accessor for discriminator 2, the directive PCA block. It calls that kind's assert before
	/// converting the slot at offset 8.
	/// </summary>
	internal unsafe static _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* _gandalf_CsequenceBlockType2_innersequenceBlockType_as_modelBuilderDirective_velvivelPCAPredictBlockType(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a)
	{
		_gandalf_CsequenceBlockType2_innersequenceBlockType_assert_modelBuilderDirective_velvivelPCAPredictBlockType(a);
		_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* result = _gandalf_CModelBuilderDirective_velvivelPCAPredictBlockType_fromChoice(*(lmx.hj**)((IntPtr)a + 8));
		return result;
	}

	/// <summary>
	/// Assigns value into the directive block the entry already holds. The target is reached
	/// through the accessor above, so its assert runs first.
	/// </summary>
	internal unsafe static _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* _gandalf_CsequenceBlockType2_innersequenceBlockType_assign_modelBuilderDirective_velvivelPCAPredictBlockType(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a, _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* value)
	{
		_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* result = _gandalf_CModelBuilderDirective_velvivelPCAPredictBlockType_operatorAssign(_gandalf_CsequenceBlockType2_innersequenceBlockType_as_modelBuilderDirective_velvivelPCAPredictBlockType(a), value);
		return result;
	}

	/// <summary>
	/// Copy variant for the directive kind: after the assert, copyFromChoice receives the stored
	/// pointer and p.
	/// </summary>
	internal unsafe static _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* _gandalf_CsequenceBlockType2_innersequenceBlockType_as_modelBuilderDirective_velvivelPCAPredictBlockType_copy(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a, _gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* p)
	{
		_gandalf_CsequenceBlockType2_innersequenceBlockType_assert_modelBuilderDirective_velvivelPCAPredictBlockType(a);
		_gandalf.CModelBuilderDirective_velvivelPCAPredictBlockType* result = _gandalf_CModelBuilderDirective_velvivelPCAPredictBlockType_copyFromChoice(*(lmx.hj**)((IntPtr)a + 8), p);
		return result;
	}

	/// <summary>
	/// Accessor for discriminator 1, the PCA predict block. The assert comes before the conversion
	/// through fromChoice.
	/// </summary>
	internal unsafe static _gandalf.CvelvivelPCAPredictBlockType* _gandalf_CsequenceBlockType2_innersequenceBlockType_as_velvivelPCAPredictBlockType(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a)
	{
		_gandalf_CsequenceBlockType2_innersequenceBlockType_assert_velvivelPCAPredictBlockType(a);
		_gandalf.CvelvivelPCAPredictBlockType* result = _gandalf_CvelvivelPCAPredictBlockType_fromChoice(*(lmx.hi**)((IntPtr)a + 8));
		return result;
	}

	/// <summary>
	/// Assigns value into an existing PCA predict block through its operatorAssign, after the
	/// accessor's assert.
	/// </summary>
	internal unsafe static _gandalf.CvelvivelPCAPredictBlockType* _gandalf_CsequenceBlockType2_innersequenceBlockType_assign_velvivelPCAPredictBlockType(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a, _gandalf.CvelvivelPCAPredictBlockType* value)
	{
		_gandalf.CvelvivelPCAPredictBlockType* result = _gandalf_CvelvivelPCAPredictBlockType_operatorAssign(_gandalf_CsequenceBlockType2_innersequenceBlockType_as_velvivelPCAPredictBlockType(a), value);
		return result;
	}

	/// <summary>
	/// Copy variant for the PCA kind: it asserts, then passes the stored pointer and p to
	/// copyFromChoice.
	/// </summary>
	internal unsafe static _gandalf.CvelvivelPCAPredictBlockType* _gandalf_CsequenceBlockType2_innersequenceBlockType_as_velvivelPCAPredictBlockType_copy(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a, _gandalf.CvelvivelPCAPredictBlockType* p)
	{
		_gandalf_CsequenceBlockType2_innersequenceBlockType_assert_velvivelPCAPredictBlockType(a);
		_gandalf.CvelvivelPCAPredictBlockType* result = _gandalf_CvelvivelPCAPredictBlockType_copyFromChoice(*(lmx.hi**)((IntPtr)a + 8), p);
		return result;
	}

	/// <summary>
	/// Accessor for discriminator 0, the regression-vector predict block. The slot at offset 8 is
	/// read under that kind's pointer type.
	/// </summary>
	internal unsafe static _gandalf.CvelvivelRegressionVectorPredictBlockType* _gandalf_CsequenceBlockType2_innersequenceBlockType_as_velvivelRegressionVectorPredictBlockType(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a)
	{
		_gandalf_CsequenceBlockType2_innersequenceBlockType_assert_velvivelRegressionVectorPredictBlockType(a);
		_gandalf.CvelvivelRegressionVectorPredictBlockType* result = _gandalf_CvelvivelRegressionVectorPredictBlockType_fromChoice(*(lmx.hh**)((IntPtr)a + 8));
		return result;
	}

	/// <summary>
	/// Assigns value into the regression-vector block the entry holds. This goes through the
	/// accessor, so the kind's assert runs first.
	/// </summary>
	internal unsafe static _gandalf.CvelvivelRegressionVectorPredictBlockType* _gandalf_CsequenceBlockType2_innersequenceBlockType_assign_velvivelRegressionVectorPredictBlockType(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a, _gandalf.CvelvivelRegressionVectorPredictBlockType* value)
	{
		_gandalf.CvelvivelRegressionVectorPredictBlockType* result = _gandalf_CvelvivelRegressionVectorPredictBlockType_operatorAssign(_gandalf_CsequenceBlockType2_innersequenceBlockType_as_velvivelRegressionVectorPredictBlockType(a), value);
		return result;
	}

	/// <summary>
	/// Copy variant for the regression-vector kind: it asserts, then hands the stored pointer and p
	/// to copyFromChoice.
	/// </summary>
	internal unsafe static _gandalf.CvelvivelRegressionVectorPredictBlockType* _gandalf_CsequenceBlockType2_innersequenceBlockType_as_velvivelRegressionVectorPredictBlockType_copy(_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* a, _gandalf.CvelvivelRegressionVectorPredictBlockType* p)
	{
		_gandalf_CsequenceBlockType2_innersequenceBlockType_assert_velvivelRegressionVectorPredictBlockType(a);
		_gandalf.CvelvivelRegressionVectorPredictBlockType* result = _gandalf_CvelvivelRegressionVectorPredictBlockType_copyFromChoice(*(lmx.hh**)((IntPtr)a + 8), p);
		return result;
	}

	/// <summary>
	/// Returns the entry at index from the factory at offset 92 through the factory's get routine.
	/// items_at uses the factory's at routine, and items_set relies on items_at.
	/// </summary>
	internal unsafe static _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* _gandalf_CsequenceBlockType2_items_get(_gandalf.CsequenceBlockType2* a, uint index)
	{
		_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* result = _gandalf_CsequenceBlockType2_innersequenceBlockType_factory_get((lmx.hn*)((IntPtr)a + 92), index);
		return result;
	}

	/// <summary>
	/// Adds a new entry built in place by the factory's emplace and returns a pointer to it for the
	/// caller to fill.
	/// </summary>
	internal unsafe static _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* _gandalf_CsequenceBlockType2_items_append(_gandalf.CsequenceBlockType2* a)
	{
		_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* result = _gandalf_CsequenceBlockType2_innersequenceBlockType_factory_emplace((lmx.hn*)((IntPtr)a + 92));
		return result;
	}

	/// <summary>
	/// Returns the entry at index through the factory's at routine. items_set uses this to find the
	/// slot it overwrites.
	/// </summary>
	internal unsafe static _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* _gandalf_CsequenceBlockType2_items_at(_gandalf.CsequenceBlockType2* a, uint index)
	{
		_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* result = _gandalf_CsequenceBlockType2_innersequenceBlockType_factory_at((lmx.hn*)((IntPtr)a + 92), index);
		return result;
	}

	/// <summary>
	/// Empties the entry list through the factory's clear routine.
	/// </summary>
	internal unsafe static void _gandalf_CsequenceBlockType2_items_clear(_gandalf.CsequenceBlockType2* a)
	{
		_gandalf_CsequenceBlockType2_innersequenceBlockType_factory_clear((lmx.hn*)((IntPtr)a + 92));
	}

	/// <summary>
	/// Overwrites an existing entry: items_at finds the slot and the entry operatorAssign copies
	/// value into it. No entry is appended, so index must refer to an entry that already exists.
	/// </summary>
	internal unsafe static _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* _gandalf_CsequenceBlockType2_items_set(_gandalf.CsequenceBlockType2* a, uint index, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* value)
	{
		_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* result = _gandalf_CsequenceBlockType2_innersequenceBlockType_operatorAssign(_gandalf_CsequenceBlockType2_items_at(a, index), value);
		return result;
	}

	/// <summary>
	/// Passes index and the caller-supplied p to the factory's copy routine and returns its result.
	/// </summary>
	internal unsafe static _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* _gandalf_CsequenceBlockType2_items_copy(_gandalf.CsequenceBlockType2* a, uint index, _gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* p)
	{
		_gandalf.CsequenceBlockType2.CsequenceBlockType2InnersequenceBlockType* result = _gandalf_CsequenceBlockType2_innersequenceBlockType_factory_copy((lmx.hn*)((IntPtr)a + 92), index, p);
		return result;
	}

	/// <summary>
	/// Returns the number of entries reported by the factory, as an unsigned 32-bit count.
	/// </summary>
	internal unsafe static uint _gandalf_CsequenceBlockType2_items_size(_gandalf.CsequenceBlockType2* a)
	{
		uint result = _gandalf_CsequenceBlockType2_innersequenceBlockType_factory_size((lmx.hn*)((IntPtr)a + 92));
		return result;
	}

	/// <summary>
	/// Passes the completeness check on to the sequence record, using the record pointer at offset
	/// 32 and the reader at offset 36.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_av_l2_CsequenceBlockType2UnmarshalHelper_isComplete(_gandalf.av.__l2.CsequenceBlockType2UnmarshalHelper* a, lmx.elmx_error* p_error)
	{
		bool result = _gandalf_CsequenceBlockType2_isComplete(*(_gandalf.CsequenceBlockType2**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36), p_error);
		return result;
	}

	/// <summary>
	/// Returns the sequence record's own result for reading its remaining content.
	/// </summary>
	internal unsafe static lmx.elmx_error _gandalf_av_l2_CsequenceBlockType2UnmarshalHelper_getRemaining(_gandalf.av.__l2.CsequenceBlockType2UnmarshalHelper* a)
	{
		lmx.elmx_error result = _gandalf_CsequenceBlockType2_getRemaining(*(_gandalf.CsequenceBlockType2**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36));
		return result;
	}

	/// <summary>
	/// Passes validation on to the sequence record with the helper's stored pointers.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_av_l2_CsequenceBlockType2UnmarshalHelper_validate(_gandalf.av.__l2.CsequenceBlockType2UnmarshalHelper* a, lmx.elmx_error* p_error)
	{
		bool result = _gandalf_CsequenceBlockType2_validate(*(_gandalf.CsequenceBlockType2**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36), p_error);
		return result;
	}

	/// <summary>
	/// Destroys the sequence helper through the generic lmx helper routine.
	/// </summary>
	internal unsafe static void _gandalf_av_l2_CsequenceBlockType2UnmarshalHelper_destroy(_gandalf.av.__l2.CsequenceBlockType2UnmarshalHelper* a)
	{
		_lmx_c_unmarshal_helper_destroy((lmx.c_unmarshal_helper*)a);
	}

	/// <summary>
	/// A sequence counts as complete when its shared CblockType part does; the entry list adds no
	/// condition here.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_CsequenceBlockType2_isComplete(_gandalf.CsequenceBlockType2* a, lmx.c_xml_reader* r_reader, lmx.elmx_error* p_error)
	{
		bool result = _gandalf_CblockType_isComplete((_gandalf.CblockType*)a, r_reader, p_error);
		return result;
	}

	/// <summary>
	/// Asks the shared part to read its remaining content and returns its error code. Both branches
	/// return the same value as error, so the result always equals the base result.
	/// </summary>
	internal unsafe static lmx.elmx_error _gandalf_CsequenceBlockType2_getRemaining(_gandalf.CsequenceBlockType2* a, lmx.c_xml_reader* r_reader)
	{
		lmx.elmx_error error = lmx.elmx_error.ELMX_OK;
		error = _gandalf_CblockType_getRemaining((_gandalf.CblockType*)a, r_reader);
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
	/// Empty; no field of this baseline record is released here.
	/// </summary>
	internal unsafe static void _gandalf_CvelvivelBaselineBlockType2_destruct(_gandalf.CvelvivelBaselineBlockType2* a)
	{
	}

	/// <summary>
	/// Copies the shared part, then the one string field at offset 92, which the unmarshal routine
	/// below fills as regressionVectorBlockName.
	/// </summary>
	internal unsafe static void _gandalf_CvelvivelBaselineBlockType2_assign(_gandalf.CvelvivelBaselineBlockType2* a, _gandalf.CvelvivelBaselineBlockType2* r_rhs)
	{
		_gandalf_CblockType_assign((_gandalf.CblockType*)a, (_gandalf.CblockType*)r_rhs);
		_lmx_stringField_assign((lmx.jf*)((IntPtr)a + 92), (lmx.jf*)((IntPtr)r_rhs + 92));
	}

	/// <summary>
	/// Equal only when the bases match and the string at offset 92 matches. The string is not
	/// compared if the bases already differ.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_CvelvivelBaselineBlockType2_eq(_gandalf.CvelvivelBaselineBlockType2* a, _gandalf.CvelvivelBaselineBlockType2* r_rhs)
	{
		bool result;
		if (!_gandalf_CblockType_eq((_gandalf.CblockType*)a, (_gandalf.CblockType*)r_rhs))
		{
			result = false;
		}
		else if (_lmx_stringField_ne((lmx.jf*)((IntPtr)a + 92), (lmx.jf*)((IntPtr)r_rhs + 92)))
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
	/// Fills the string at offset 92 from a std.ge value and returns the string field's lmx error
	/// unchanged.
	/// </summary>
	internal unsafe static lmx.elmx_error _gandalf_CvelvivelBaselineBlockType2_regressionVectorBlockName_unmarshal(_gandalf.CvelvivelBaselineBlockType2* a, std.ge* value)
	{
		lmx.elmx_error result = _lmx_stringField_unmarshal((lmx.jf*)((IntPtr)a + 92), value);
		return result;
	}

	/// <summary>
	/// Passes the completeness check on to the second baseline record, with the record at offset 32
	/// and the reader at offset 36.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_af_l2_CvelvivelBaselineBlockType2UnmarshalHelper_isComplete(_gandalf.af.__l2.CvelvivelBaselineBlockType2UnmarshalHelper* a, lmx.elmx_error* p_error)
	{
		bool result = _gandalf_CvelvivelBaselineBlockType2_isComplete(*(_gandalf.CvelvivelBaselineBlockType2**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36), p_error);
		return result;
	}

	/// <summary>
	/// Returns the second baseline record's own result for reading its remaining content.
	/// </summary>
	internal unsafe static lmx.elmx_error _gandalf_af_l2_CvelvivelBaselineBlockType2UnmarshalHelper_getRemaining(_gandalf.af.__l2.CvelvivelBaselineBlockType2UnmarshalHelper* a)
	{
		lmx.elmx_error result = _gandalf_CvelvivelBaselineBlockType2_getRemaining(*(_gandalf.CvelvivelBaselineBlockType2**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36));
		return result;
	}

	/// <summary>
	/// Passes validation on to the second baseline record; errors come back through p_error.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_af_l2_CvelvivelBaselineBlockType2UnmarshalHelper_validate(_gandalf.af.__l2.CvelvivelBaselineBlockType2UnmarshalHelper* a, lmx.elmx_error* p_error)
	{
		bool result = _gandalf_CvelvivelBaselineBlockType2_validate(*(_gandalf.CvelvivelBaselineBlockType2**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36), p_error);
		return result;
	}

	/// <summary>
	/// Destroys the helper through the generic lmx routine.
	/// </summary>
	internal unsafe static void _gandalf_af_l2_CvelvivelBaselineBlockType2UnmarshalHelper_destroy(_gandalf.af.__l2.CvelvivelBaselineBlockType2UnmarshalHelper* a)
	{
		_lmx_c_unmarshal_helper_destroy((lmx.c_unmarshal_helper*)a);
	}

	/// <summary>
	/// Empty; the normalization record has the same layout as the second baseline record, and
	/// nothing is released here.
	/// </summary>
	internal unsafe static void _gandalf_CvelvivelNormalizationBlockType2_destruct(_gandalf.CvelvivelNormalizationBlockType2* a)
	{
	}

	/// <summary>
	/// Copies the shared part, then the string at offset 92, in the same order as the second
	/// baseline record.
	/// </summary>
	internal unsafe static void _gandalf_CvelvivelNormalizationBlockType2_assign(_gandalf.CvelvivelNormalizationBlockType2* a, _gandalf.CvelvivelNormalizationBlockType2* r_rhs)
	{
		_gandalf_CblockType_assign((_gandalf.CblockType*)a, (_gandalf.CblockType*)r_rhs);
		_lmx_stringField_assign((lmx.jf*)((IntPtr)a + 92), (lmx.jf*)((IntPtr)r_rhs + 92));
	}

	/// <summary>
	/// Compares the shared part first and the string at offset 92 second, stopping at the first
	/// difference.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_CvelvivelNormalizationBlockType2_eq(_gandalf.CvelvivelNormalizationBlockType2* a, _gandalf.CvelvivelNormalizationBlockType2* r_rhs)
	{
		bool result;
		if (!_gandalf_CblockType_eq((_gandalf.CblockType*)a, (_gandalf.CblockType*)r_rhs))
		{
			result = false;
		}
		else if (_lmx_stringField_ne((lmx.jf*)((IntPtr)a + 92), (lmx.jf*)((IntPtr)r_rhs + 92)))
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
	/// Fills the regressionVectorBlockName string at offset 92 and returns the field's lmx error.
	/// </summary>
	internal unsafe static lmx.elmx_error _gandalf_CvelvivelNormalizationBlockType2_regressionVectorBlockName_unmarshal(_gandalf.CvelvivelNormalizationBlockType2* a, std.ge* value)
	{
		lmx.elmx_error result = _lmx_stringField_unmarshal((lmx.jf*)((IntPtr)a + 92), value);
		return result;
	}

	/// <summary>
	/// Passes the completeness check on to the normalization record through the helper's pointers
	/// at offsets 32 and 36.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_an_l2_CvelvivelNormalizationBlockType2UnmarshalHelper_isComplete(_gandalf.an.__l2.CvelvivelNormalizationBlockType2UnmarshalHelper* a, lmx.elmx_error* p_error)
	{
		bool result = _gandalf_CvelvivelNormalizationBlockType2_isComplete(*(_gandalf.CvelvivelNormalizationBlockType2**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36), p_error);
		return result;
	}

	/// <summary>
	/// Returns the normalization record's own result for reading its remaining content.
	/// </summary>
	internal unsafe static lmx.elmx_error _gandalf_an_l2_CvelvivelNormalizationBlockType2UnmarshalHelper_getRemaining(_gandalf.an.__l2.CvelvivelNormalizationBlockType2UnmarshalHelper* a)
	{
		lmx.elmx_error result = _gandalf_CvelvivelNormalizationBlockType2_getRemaining(*(_gandalf.CvelvivelNormalizationBlockType2**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36));
		return result;
	}

	/// <summary>
	/// Passes validation on to the normalization record.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_an_l2_CvelvivelNormalizationBlockType2UnmarshalHelper_validate(_gandalf.an.__l2.CvelvivelNormalizationBlockType2UnmarshalHelper* a, lmx.elmx_error* p_error)
	{
		bool result = _gandalf_CvelvivelNormalizationBlockType2_validate(*(_gandalf.CvelvivelNormalizationBlockType2**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36), p_error);
		return result;
	}

	/// <summary>
	/// Destroys the helper through the generic lmx routine.
	/// </summary>
	internal unsafe static void _gandalf_an_l2_CvelvivelNormalizationBlockType2UnmarshalHelper_destroy(_gandalf.an.__l2.CvelvivelNormalizationBlockType2UnmarshalHelper* a)
	{
		_lmx_c_unmarshal_helper_destroy((lmx.c_unmarshal_helper*)a);
	}

	/// <summary>
	/// Empty; no field is released here.
	/// </summary>
	internal unsafe static void _gandalf_CvelvivelDetrendBlockType2_destruct(_gandalf.CvelvivelDetrendBlockType2* a)
	{
	}

	/// <summary>
	/// Reuses the first detrend type's detrendMethod assign for its field at offset 92, so both
	/// detrend records store that field the same way.
	/// </summary>
	internal unsafe static void _gandalf_CvelvivelDetrendBlockType2_assign(_gandalf.CvelvivelDetrendBlockType2* a, _gandalf.CvelvivelDetrendBlockType2* r_rhs)
	{
		_gandalf_CblockType_assign((_gandalf.CblockType*)a, (_gandalf.CblockType*)r_rhs);
		_gandalf_CvelvivelDetrendBlockType_detrendMethod_assign((lmx.ja*)((IntPtr)a + 92), (lmx.ja*)((IntPtr)r_rhs + 92));
	}

	/// <summary>
	/// Uses the same two-step comparison as the first detrend type: the base first, then
	/// detrendMethod at offset 92 through the shared ne routine.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_CvelvivelDetrendBlockType2_eq(_gandalf.CvelvivelDetrendBlockType2* a, _gandalf.CvelvivelDetrendBlockType2* r_rhs)
	{
		bool result;
		if (!_gandalf_CblockType_eq((_gandalf.CblockType*)a, (_gandalf.CblockType*)r_rhs))
		{
			result = false;
		}
		else if (_gandalf_CvelvivelDetrendBlockType_detrendMethod_ne((lmx.ja*)((IntPtr)a + 92), (lmx.ja*)((IntPtr)r_rhs + 92)))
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
	/// Sets detrendMethod through the first detrend type's set routine on the field at offset 92
	/// and returns its lmx error.
	/// </summary>
	internal unsafe static lmx.elmx_error _gandalf_CvelvivelDetrendBlockType2_detrendMethod_unmarshal(_gandalf.CvelvivelDetrendBlockType2* a, byte* value)
	{
		lmx.elmx_error result = _gandalf_CvelvivelDetrendBlockType_detrendMethod_set((lmx.ja*)((IntPtr)a + 92), value);
		return result;
	}

	/// <summary>
	/// Passes the completeness check on to the second detrend record using the stored record and
	/// reader pointers.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_ak_l2_CvelvivelDetrendBlockType2UnmarshalHelper_isComplete(_gandalf.ak.__l2.CvelvivelDetrendBlockType2UnmarshalHelper* a, lmx.elmx_error* p_error)
	{
		bool result = _gandalf_CvelvivelDetrendBlockType2_isComplete(*(_gandalf.CvelvivelDetrendBlockType2**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36), p_error);
		return result;
	}

	/// <summary>
	/// Returns the second detrend record's own result for reading its remaining content.
	/// </summary>
	internal unsafe static lmx.elmx_error _gandalf_ak_l2_CvelvivelDetrendBlockType2UnmarshalHelper_getRemaining(_gandalf.ak.__l2.CvelvivelDetrendBlockType2UnmarshalHelper* a)
	{
		lmx.elmx_error result = _gandalf_CvelvivelDetrendBlockType2_getRemaining(*(_gandalf.CvelvivelDetrendBlockType2**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36));
		return result;
	}

	/// <summary>
	/// Passes validation on to the second detrend record.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _gandalf_ak_l2_CvelvivelDetrendBlockType2UnmarshalHelper_validate(_gandalf.ak.__l2.CvelvivelDetrendBlockType2UnmarshalHelper* a, lmx.elmx_error* p_error)
	{
		bool result = _gandalf_CvelvivelDetrendBlockType2_validate(*(_gandalf.CvelvivelDetrendBlockType2**)((IntPtr)a + 32), *(lmx.c_xml_reader**)((IntPtr)a + 36), p_error);
		return result;
	}

	/// <summary>
	/// Destroys the helper through the generic lmx routine.
	/// </summary>
	internal unsafe static void _gandalf_ak_l2_CvelvivelDetrendBlockType2UnmarshalHelper_destroy(_gandalf.ak.__l2.CvelvivelDetrendBlockType2UnmarshalHelper* a)
	{
		_lmx_c_unmarshal_helper_destroy((lmx.c_unmarshal_helper*)a);
	}

	/// <summary>
	/// Assignment operator for the baseline block name field of a prediction model. The set routine
	/// does the copy, and the left operand is returned.
	/// </summary>
	internal unsafe static lmx.hp* _gandalf_CPredictionModel_baselineBlockType_name_operatorAssign(lmx.hp* a, lmx.hp* r_rhs)
	{
		_gandalf_CPredictionModel_baselineBlockType_name_set((lmx.iv*)a, (lmx.iv*)r_rhs);
		lmx.hp* result = a;
		return result;
	}

	/// <summary>
	/// Assignment operator for the baseline block field. It works like the name operator above, but
	/// with its own set routine and pointer types.
	/// </summary>
	internal unsafe static lmx.hq* _gandalf_CPredictionModel_baselineBlockType_operatorAssign(lmx.hq* a, lmx.hq* r_rhs)
	{
		_gandalf_CPredictionModel_baselineBlockType_set((lmx.iu*)a, (lmx.iu*)r_rhs);
		lmx.hq* result = a;
		return result;
	}

	/// <summary>
	/// Copies every field of a prediction model: nine string fields 28 bytes apart starting at
	/// offset 4 (4, 32, 60 and so on up to 228, since 4 + 8 × 28 = 228), then the baseline block
	/// name at 256 and the baseline block at 264. Unlike the block records, no CblockType part is
	/// copied first, and offset 0 is not written.
	/// </summary>
	internal unsafe static void _gandalf_CPredictionModel_assign(_gandalf.CPredictionModel* a, _gandalf.CPredictionModel* r_rhs)
	{
		_lmx_stringField_assign((lmx.jf*)((IntPtr)a + 4), (lmx.jf*)((IntPtr)r_rhs + 4));
		_lmx_stringField_assign((lmx.jf*)((IntPtr)a + 32), (lmx.jf*)((IntPtr)r_rhs + 32));
		_lmx_stringField_assign((lmx.jf*)((IntPtr)a + 60), (lmx.jf*)((IntPtr)r_rhs + 60));
		_lmx_stringField_assign((lmx.jf*)((IntPtr)a + 88), (lmx.jf*)((IntPtr)r_rhs + 88));
		_lmx_stringField_assign((lmx.jf*)((IntPtr)a + 116), (lmx.jf*)((IntPtr)r_rhs + 116));
		_lmx_stringField_assign((lmx.jf*)((IntPtr)a + 144), (lmx.jf*)((IntPtr)r_rhs + 144));
		_lmx_stringField_assign((lmx.jf*)((IntPtr)a + 172), (lmx.jf*)((IntPtr)r_rhs + 172));
		_lmx_stringField_assign((lmx.jf*)((IntPtr)a + 200), (lmx.jf*)((IntPtr)r_rhs + 200));
		_lmx_stringField_assign((lmx.jf*)((IntPtr)a + 228), (lmx.jf*)((IntPtr)r_rhs + 228));
		// The name field follows the last string (228 + 28 = 256) and is copied before the
		// baseline block field at 264, eight bytes further on.
		_gandalf_CPredictionModel_baselineBlockType_name_assign((lmx.iv*)((IntPtr)a + 256), (lmx.iv*)((IntPtr)r_rhs + 256));
		_gandalf_CPredictionModel_baselineBlockType_assign((lmx.iu*)((IntPtr)a + 264), (lmx.iu*)((IntPtr)r_rhs + 264));
	}
}

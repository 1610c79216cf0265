/*
 * Reads and writes fields of reader, writer, error, string-stack and UTF-8 getter structures
 * through raw pointers at fixed byte offsets, and hands the heavier work to other Module1 helpers.
 * Reader accessors pass its embedded object at +4, the local pointer stored at +284 and the name
 * buffer at +532. Errors live in a c_error whose getter slot at +4 supplies the file and line: a
 * binder saves the previous getter before installing its own, and the restore call puts one back.
 * The character layer encodes and decodes UTF-8, maps line breaks to LF while counting lines, and
 * reads from a stack at +80 before the base getter.
 */
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
  /// <summary>
  /// The spec value is a string object embedded 4 bytes into the spec, so the result is an interior
  /// pointer into the spec.
  /// </summary>
  internal static std.ge* GetSpecValue(lmx.c_untyped_validation_spec* a)
  {
    return (std.ge*)((byte*)a + 4);
  }
  internal static std.ge* GetCrackedName(lmx.c_cracked_name* a)
  {
    // The full name string sits at offset 0 of a cracked name, so the same address is
    // reinterpreted.
    return (std.ge*)a;
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsCrackedNameFlagSet(lmx.c_cracked_name* a)
  {
    // The flag is the byte at offset 24, and any nonzero value counts as set.
    return *((byte*)a + 24) != 0;
  }
  internal static int GetCrackedNamespaceId(lmx.c_cracked_name* a)
  {
    return *(int*)((byte*)a + 28);
  }
  internal static std.ge* GetCrackedPrefix(lmx.c_cracked_name* a)
  {
    return (std.ge*)((byte*)a + 56);
  }
  internal static std.ge* GetCrackedLocalName(lmx.c_cracked_name* a)
  {
    return (std.ge*)((byte*)a + 32);
  }
  internal static uint StringStackSize(lmx.c_string_stack* a)
  {
    // A string stack starts with one character buffer holding every entry and keeps an offset
    // collection at +12. The size is the number of entries in that collection.
    return ikg((std.ib*)((byte*)a + 12));
  }
  internal static sbyte* StringStackGet(lmx.c_string_stack* a, uint index_in)
  {
    // Reads the buffer offset stored at index_in in the offset collection and gives it to kpt as a
    // start position in the shared buffer.
    return kpt((std.ig*)a, (uint)(*(int*)ikf((std.ib*)((byte*)a + 12), index_in)));
  }
  internal static sbyte* StringStackTop(lmx.c_string_stack* a)
  {
    return kpt((std.ig*)a, (uint)(*(int*)ike((std.ib*)((byte*)a + 12))));
  }
  internal static uint StringStackLength(lmx.c_string_stack* a)
  {
    // Measures the whole shared buffer through ikz, not the number of entries.
    return ikz((std.ig*)a);
  }
  internal static sbyte* StringStackNodeGet(lmx.c_string_stack_node* a)
  {
    // A node stores the stack's address at offset 0 and its entry's start offset in the buffer at
    // offset 4.
    return ikx(*(int*)a, (uint)(*(int*)((byte*)a + 4)));
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool StringStackNodeEquals(lmx.c_string_stack_node* a, std.ge* r_string_in)
  {
    // The first test checks that the string fits between the node's offset and the end of the
    // buffer, leaving one byte for the terminator. For example, buffer length 10 and offset 4
    // leave room for 5 characters. The second test requires a 0 right after that length, so a
    // longer entry does not match. Short-circuiting means the later reads run only when the length
    // fits.
    return fko(r_string_in) <= (uint)((int)ikz((std.ig*)*(int*)a) - *(int*)((byte*)a + 4) - 1)
      && *ikx(*(int*)a, (uint)(*(int*)((byte*)a + 4)) + fko(r_string_in)) == 0
      && gac(r_string_in, ikx(*(int*)a, (uint)(*(int*)((byte*)a + 4))));
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool StringStackNodeNotEquals(lmx.c_string_stack_node* a, std.ge* r_string_in)
  {
    return !StringStackNodeEquals(a, r_string_in);
  }
  internal static void StringStackPop(lmx.c_string_stack_node* a)
  {
    // Drops the last offset entry and then truncates the buffer at this node's offset, which
    // discards the node's characters. The collection is expected to hold at least one entry.
    ikh(*(int*)a + 12, ikg((std.ib*)(*(int*)a + 12)) - 1u);
    ila(*(int*)a, (uint)(*(int*)((byte*)a + 4)));
  }
  internal static void SetAutoVersioning(lmx.c_xml_reader* a, [MarshalAs(UnmanagedType.U1)] bool want_auto_versioning_in)
  {
    *(bool*)((byte*)a + 520) = want_auto_versioning_in;
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool GetAutoVersioning(lmx.c_xml_reader* a)
  {
    // The auto-versioning flag is the byte at offset 520.
    return *((byte*)a + 520) != 0;
  }
  internal static lmx.c_string_stack* GetElementNameStack(lmx.c_xml_reader* a)
  {
    // The element name stack is embedded in the reader at +396 rather than pointed to.
    return (lmx.c_string_stack*)((byte*)a + 396);
  }
  internal static std.ge* GetLocalName(std.ge* r_name_in, std.ge* p_local_name_out_in)
  {
    return iff(r_name_in, p_local_name_out_in);
  }
  internal static std.ge* GetNamespacePrefix(std.ge* r_name_in, std.ge* p_namespace_prefix_out_in)
  {
    return ifg(r_name_in, p_namespace_prefix_out_in);
  }
  internal static lmx.elmx_error ReaderPassError(lmx.c_xml_reader* a, lmx.elmx_error error_in)
  {
    return error_in;
  }
  internal static lmx.elmx_error CaptureError(lmx.c_xml_reader* a, lmx.elmx_error error_in, int prog_line_in)
  {
    // Passes the source file pointer stored at +524 by SetSourceFile together with the caller's
    // line. The overload below uses the line stored at +528 by SetSourceLine instead.
    return hxp(a, error_in, (std.ge*)((byte*)a + 532), *(int*)((byte*)a + 524), prog_line_in);
  }
  internal static lmx.elmx_error CaptureError(lmx.c_xml_reader* a, lmx.elmx_error error_in)
  {
    return hxp(a, error_in, (std.ge*)((byte*)a + 532), *(int*)((byte*)a + 524), *(int*)((byte*)a + 528));
  }
  internal static lmx.s_debug_error* GetReaderDebugError(lmx.c_xml_reader* a)
  {
    return (lmx.s_debug_error*)((byte*)a + 356);
  }
  internal static int GetReaderLine(lmx.c_xml_reader* a)
  {
    // The line number comes from the embedded object at +4, not from the error fields.
    return hwd((lmx.c_xml*)((byte*)a + 4));
  }
  internal static std.ge* GetReaderErrorString(lmx.c_xml_reader* a)
  {
    return (std.ge*)((byte*)a + 360);
  }
  internal static lmx.elmx_error OnUnexpectedAttribute(lmx.c_xml_reader* a,
    std.ge* r_attribute_name_in,
    lmx.c_string_stack* r_element_name_stack_in,
    sbyte* p_prog_file_in,
    int prog_line_in)
  {
    return (lmx.elmx_error)0;
  }
  internal static lmx.elmx_error OnUnexpectedElement(lmx.c_xml_reader* a,
    std.ge* r_local_element_name_in,
    lmx.c_string_stack* r_element_name_stack_in,
    sbyte* p_prog_file_in,
    int prog_line_in)
  {
    return (lmx.elmx_error)0;
  }
  internal static lmx.elmx_error GetReaderError(lmx.c_xml_reader* a)
  {
    // The reader's c_error is embedded at +320, and GetReaderErrorDetails reads the same object.
    return hsa((lmx.c_error*)((byte*)a + 320));
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool GetReaderErrorDetails(lmx.c_xml_reader* a,
    lmx.elmx_error_type* p_type_in,
    lmx.elmx_error* p_code_in,
    int* p_line_in)
  {
    return GetErrorDetails((lmx.c_error*)((byte*)a + 320), p_type_in, p_code_in, p_line_in);
  }
  internal static lmx.c_xml_reader_local* GetReaderLocal(lmx.c_xml_reader* a)
  {
    // The local pointer is kept as a 32-bit int at +284. TestName, GetTypeName and
    // GetAttributeValue read this slot, so SetReaderLocal must run before them.
    return (lmx.c_xml_reader_local*)*(int*)((byte*)a + 284);
  }
  internal static void SetReaderLocal(lmx.c_xml_reader* a, lmx.c_xml_reader_local* p_reader_local_in)
  {
    *(int*)((byte*)a + 284) = (int)p_reader_local_in;
  }
  internal static std.ge* GetReaderName(lmx.c_xml_reader* a)
  {
    // The reader's current cracked name is embedded at +420. The name, flag, namespace id, code
    // and local-name getters all read it.
    return GetCrackedName((lmx.c_cracked_name*)((byte*)a + 420));
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsReaderNameFlagSet(lmx.c_xml_reader* a)
  {
    return IsCrackedNameFlagSet((lmx.c_cracked_name*)((byte*)a + 420));
  }
  internal static int GetReaderNamespaceId(lmx.c_xml_reader* a)
  {
    return GetCrackedNamespaceId((lmx.c_cracked_name*)((byte*)a + 420));
  }
  internal static int GetReaderNameCode(lmx.c_xml_reader* a)
  {
    return igq((lmx.c_cracked_name*)((byte*)a + 420));
  }
  internal static std.ge* GetLocalName(lmx.c_xml_reader* a)
  {
    return GetCrackedLocalName((lmx.c_cracked_name*)((byte*)a + 420));
  }
  internal static void SetKnownElements(lmx.c_xml_reader* a, lmx.s_known_elements* p_known_elements_in)
  {
    *(int*)((byte*)a + 516) = (int)p_known_elements_in;
  }
  internal static lmx.s_known_elements* GetKnownElements(lmx.c_xml_reader* a)
  {
    return (lmx.s_known_elements*)*(int*)((byte*)a + 516);
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsTerminalEvent(lmx.c_xml_reader* a)
  {
    // True when the current event at +500 is 7 or 1, or is 13 or greater. For example, event 5
    // gives false and event 13 gives true.
    return !(*(int*)((byte*)a + 500) != 7 && *(int*)((byte*)a + 500) != 1 && *(int*)((byte*)a + 500) < 13);
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool TestName(lmx.c_xml_reader* a)
  {
    // This overload tests against the reader's own name buffer at +532.
    return ifi((lmx.c_xml*)((byte*)a + 4), *(int*)((byte*)a + 284), (std.ge*)((byte*)a + 532));
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool TestName(lmx.c_xml_reader* a, std.ge* r_name_in)
  {
    return ifi((lmx.c_xml*)((byte*)a + 4), *(int*)((byte*)a + 284), r_name_in);
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool GetTypeName(lmx.c_xml_reader* a,
    int* p_type_ns_id_in,
    std.ge* p_type_local_name_in)
  {
    return ige((lmx.c_xml*)((byte*)a + 4), *(int*)((byte*)a + 284), p_type_ns_id_in, p_type_local_name_in);
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool GetAttributeValue(lmx.c_xml_reader* a,
    int ns_id_in,
    std.ge* r_local_name_in,
    std.ge* p_value_out)
  {
    return igd((lmx.c_xml*)((byte*)a + 4), *(int*)((byte*)a + 284), ns_id_in, r_local_name_in, p_value_out);
  }
  internal static void GetEvent(lmx.c_xml_reader* a, lmx.elmx_error* p_error_out)
  {
    // Each GetEvent variant passes the reader's name buffer at +532 along with the error output.
    hym(a, p_error_out, (std.ge*)((byte*)a + 532));
  }
  internal static void GetEvent(lmx.c_xml_reader* a,
    lmx.s_event_map* c_event_map_in,
    lmx.elmx_error* p_error_out)
  {
    hym(a, c_event_map_in, p_error_out, (std.ge*)((byte*)a + 532));
  }
  internal static void GetContentEvent(lmx.c_xml_reader* a,
    lmx.s_event_map* c_event_map_in,
    lmx.elmx_error* p_error_out)
  {
    hyn(a, c_event_map_in, p_error_out, (std.ge*)((byte*)a + 532));
  }
  internal static int GetCurrentEvent(lmx.c_xml_reader* a)
  {
    // The event slot at +500 is the one read by IsTerminalEvent and IsReadingDone.
    return *(int*)((byte*)a + 500);
  }
  internal static void SetCurrentEvent(lmx.c_xml_reader* a, int event_in)
  {
    *(int*)((byte*)a + 500) = event_in;
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsReadingDone(lmx.c_xml_reader* a)
  {
    // True when the current event is 6, or when ifq returns true for the embedded object and the
    // name buffer. ifq is not called when the event is already 6.
    return !(*(int*)((byte*)a + 500) != 6 && !ifq((lmx.c_xml*)((byte*)a + 4), (std.ge*)((byte*)a + 532)));
  }
  internal static void SetSourceFile(lmx.c_xml_reader* a, sbyte* p_file_in)
  {
    *(int*)((byte*)a + 524) = (int)p_file_in;
  }
  internal static void SetSourceLine(lmx.c_xml_reader* a, int line_in)
  {
    *(int*)((byte*)a + 528) = line_in;
  }
  internal static void SetAnyAttributes(lmx.c_unmarshal_helper* a, lmx.jg* p_anyattributes_in)
  {
    *(int*)((byte*)a + 24) = (int)p_anyattributes_in;
  }
  internal static void SetUnmarshalFlag(lmx.c_unmarshal_helper* a)
  {
    *((sbyte*)a + 28) = 1;
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool TryUnmarshalAny(lmx.c_unmarshal_helper* a, lmx.elmx_error* p_error_out)
  {
    return false;
  }
  internal static lmx.elmx_error GetUnmarshalError(lmx.c_unmarshal_helper* a)
  {
    return (lmx.elmx_error)0;
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsUnmarshalSkipping(lmx.c_unmarshal_helper* a)
  {
    return false;
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsUnmarshalOrdered(lmx.c_unmarshal_helper* a)
  {
    return true;
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsElementStarted(lmx.c_xml_writer_local* a)
  {
    // Writer-local state keeps three byte flags: element started at +8, ended at +9 and empty at
    // +10.
    return *((byte*)a + 8) != 0;
  }
  internal static void SetElementStarted(lmx.c_xml_writer_local* a)
  {
    *((sbyte*)a + 8) = 1;
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsElementEnded(lmx.c_xml_writer_local* a)
  {
    return *((byte*)a + 9) != 0;
  }
  internal static void SetElementEnded(lmx.c_xml_writer_local* a)
  {
    *((sbyte*)a + 9) = 1;
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsElementEmpty(lmx.c_xml_writer_local* a)
  {
    return *((byte*)a + 10) != 0;
  }
  internal static lmx.elmx_error WriterPassError(lmx.c_xml_writer* a, lmx.elmx_error error_in)
  {
    return error_in;
  }
  internal static lmx.s_debug_error* GetWriterDebugError(lmx.c_xml_writer* a)
  {
    // The writer's debug error is at +164, its error string at +168 and its c_error at +128.
    return (lmx.s_debug_error*)((byte*)a + 164);
  }
  internal static std.ge* GetWriterErrorString(lmx.c_xml_writer* a)
  {
    return (std.ge*)((byte*)a + 168);
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool GetWriterErrorDetails(lmx.c_xml_writer* a,
    lmx.elmx_error_type* p_type_in,
    lmx.elmx_error* p_code_in,
    int* p_line_in)
  {
    return GetErrorDetails((lmx.c_error*)((byte*)a + 128), p_type_in, p_code_in, p_line_in);
  }
  internal static std.go* WriteIndent(lmx.c_xml_writer* a, [MarshalAs(UnmanagedType.U1)] bool do_indent_in)
  {
    // Writes the indent string at +28 to the output at +4 once per level held at +24, so level 3
    // writes it three times. With do_indent_in false nothing is written. The output is returned so
    // calls can be chained.
    if (do_indent_in)
    {
      for (int i = 0; i < *(int*)((byte*)a + 24); i++)
      {
        ixg(*(int*)((byte*)a + 4), (std.ge*)((byte*)a + 28));
      }
    }
    return (std.go*)*(int*)((byte*)a + 4);
  }
  internal static void IncreaseIndent(lmx.c_xml_writer* a)
  {
    *(int*)((byte*)a + 24) = *(int*)((byte*)a + 24) + 1;
  }
  internal static void DecreaseIndent(lmx.c_xml_writer* a)
  {
    if (*(int*)((byte*)a + 24) > 0)
    {
      *(int*)((byte*)a + 24) = *(int*)((byte*)a + 24) - 1;
    }
  }
  internal static void ResetWriterError(lmx.c_xml_writer* a)
  {
    *(int*)((byte*)a + 204) = 0;
    *((sbyte*)a + 124) = 0;
  }
  internal static void SetWriterErrorFlag(lmx.c_xml_writer* a)
  {
    *((sbyte*)a + 124) = 1;
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsValueValid(lmx.c_xml_writer* a, std.ge* r_v_in, lmx.sb* p_spec_in)
  {
    // The result is decided by ixh on the value alone.
    return ixh(r_v_in);
  }
  internal static lmx.c_xml_writer_local* GetWriterLocal(lmx.c_xml_writer* a)
  {
    return (lmx.c_xml_writer_local*)*(int*)((byte*)a + 8);
  }
  internal static void SetWriterLocal(lmx.c_xml_writer* a, lmx.c_xml_writer_local* p_xml_writer_local_in)
  {
    *(int*)((byte*)a + 8) = (int)p_xml_writer_local_in;
  }
  internal static sbyte* GetExpectedClassIdentity(lmx.c_xml_writer* a)
  {
    // The expected class identity is a pointer stored at +232; the clear call stores null there.
    return (sbyte*)*(int*)((byte*)a + 232);
  }
  internal static void SetExpectedClassIdentity(lmx.c_xml_writer* a, sbyte* expected_class_identity_in)
  {
    *(int*)((byte*)a + 232) = (int)expected_class_identity_in;
  }
  internal static void ClearExpectedClassIdentity(lmx.c_xml_writer* a)
  {
    *(int*)((byte*)a + 232) = 0;
  }
  internal static void WriteAnyInfo(lmx.c_xml_writer* a, lmx.c_any_info* r_any_info_in)
  {
    // Writes the indent, then the text dpe returns for the info, then the string at +52. This
    // works because each ixg call returns the output it wrote to.
    ixg(ixg(WriteIndent(a, true), dpe(r_any_info_in)), (std.ge*)((byte*)a + 52));
  }
  internal static void InitGetEntityNameReader(lmx.c_entity_name_reader_for_c_get* a)
  {
    // The four Init*EntityNameReader functions all run the same base initializer htr on the
    // reader.
    htr((lmx.c_entity_name_reader*)a);
  }
  internal static int ReadFromGet(lmx.c_entity_name_reader_for_c_get* a)
  {
    // The reader's source pointer at +8 is treated as a c_get_with_entities, so characters come
    // through the entity stack first.
    return GetWithEntities((lmx.c_get_with_entities*)*(int*)((byte*)a + 8));
  }
  internal static void UngetToGet(lmx.c_entity_name_reader_for_c_get* a, int c_in)
  {
    ida(*(int*)((byte*)a + 8), c_in);
  }
  internal static void InitAttributeDataEntityNameReader(lmx.c_entity_name_reader_for_attribute_data* a)
  {
    htr((lmx.c_entity_name_reader*)a);
  }
  internal static int ReadFromAttributeData(lmx.c_entity_name_reader_for_attribute_data* a)
  {
    // A -1 from hvq is returned as end of data without calling hvr; otherwise hvr supplies the
    // character.
    return (hvq(*(int*)((byte*)a + 8)) == -1) ? -1 : hvr(*(int*)((byte*)a + 8));
  }
  internal static void UngetToAttributeData(lmx.c_entity_name_reader_for_attribute_data* a, int c_in)
  {
    // An end value of -1 is not pushed back into the attribute data.
    if (c_in != -1)
    {
      hvt(*(int*)((byte*)a + 8), c_in);
    }
  }
  internal static void InitEntityEntityNameReader(lmx.c_entity_name_reader_for_entity* a)
  {
    htr((lmx.c_entity_name_reader*)a);
  }
  internal static void InitStringEntityNameReader(lmx.c_entity_name_reader_for_c_str* a)
  {
    htr((lmx.c_entity_name_reader*)a);
  }
  internal static lmx.c_get_as_utf8* SwapErrorGetter(lmx.c_error* a, lmx.c_getter_error_binder* p_binder_in)
  {
    // Installs the getter that hsh derives from the binder and returns the getter that was there
    // before, so the caller can keep it.
    lmx.c_get_as_utf8* previous = (lmx.c_get_as_utf8*)*(int*)((byte*)a + 4);
    *(int*)((byte*)a + 4) = (int)hsh(p_binder_in);
    return previous;
  }
  internal static void RestoreErrorGetter(lmx.c_error* a, lmx.c_getter_error_binder* p_binder_in)
  {
    *(int*)((byte*)a + 4) = (int)hsi(p_binder_in);
  }
  internal static void ReportError(lmx.c_error* a,
    lmx.elmx_error_type type_in,
    lmx.elmx_error code_in,
    sbyte* p_msg_in)
  {
    // Without an installed getter the error is reported with a null file and line -1. Otherwise
    // hub and huc supply both values from the getter.
    int line = -1;
    sbyte* file = null;
    if (*(int*)((byte*)a + 4) != 0)
    {
      file = hub(*(int*)((byte*)a + 4));
      line = huc(*(int*)((byte*)a + 4));
    }
    ibq(a, type_in, code_in, file, line, p_msg_in);
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool GetErrorDetails(lmx.c_error* a,
    lmx.elmx_error_type* p_type_out,
    lmx.elmx_error* p_code_out,
    int* p_line_out)
  {
    // A zero code at +28 means nothing is recorded. In that case false is returned and the outputs
    // are not written.
    if (*(int*)((byte*)a + 28) == 0)
    {
      return false;
    }
    *(int*)p_type_out = *(int*)((byte*)a + 24);
    *(int*)p_code_out = *(int*)((byte*)a + 28);
    *p_line_out = *(int*)((byte*)a + 32);
    return true;
  }
  /// <summary>
  /// The binder layout is a bound flag at 0, the error at +4, the new getter at +8 and the saved
  /// getter at +12. The binder is returned so the call can be used inline.
  /// </summary>
  internal static lmx.c_getter_error_binder* InitGetterErrorBinder(lmx.c_getter_error_binder* a, lmx.c_error* r_error_in)
  {
    *(sbyte*)a = 0;
    *(int*)((byte*)a + 4) = (int)r_error_in;
    *(int*)((byte*)a + 8) = 0;
    *(int*)((byte*)a + 12) = 0;
    return a;
  }
  internal static void BindGetter(lmx.c_getter_error_binder* a, lmx.c_get_as_utf8* p_getter_in)
  {
    // Only the first call binds. Repeated calls are ignored, which keeps the saved previous getter
    // from being replaced.
    if (*(byte*)a == 0)
    {
      *(int*)((byte*)a + 8) = (int)p_getter_in;
      *(int*)((byte*)a + 12) = (int)SwapErrorGetter((lmx.c_error*)*(int*)((byte*)a + 4), a);
      *(sbyte*)a = 1;
    }
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool Utf8ToUnicode(sbyte* c_utf8_in, int* p_unicode_in)
  {
    int n;
    sbyte this_utf8_value;
    // A byte with the high bit clear is a complete one-byte character.
    if ((c_utf8_in[0] & 128) == 0)
    {
      *p_unicode_in = c_utf8_in[0];
      return true;
    }
    // The lead byte's pattern sets the length and keeps the payload bits: 110xxxxx gives 2 bytes,
    // 1110xxxx gives 3 and 11110xxx gives 4. Any other lead returns false with -1.
    if ((c_utf8_in[0] & 224) == 192)
    {
      this_utf8_value = (sbyte)(c_utf8_in[0] & 31);
      n = 2;
    }
    else if ((c_utf8_in[0] & 240) == 224)
    {
      this_utf8_value = (sbyte)(c_utf8_in[0] & 15);
      n = 3;
    }
    else if ((c_utf8_in[0] & 248) == 240)
    {
      this_utf8_value = (sbyte)(c_utf8_in[0] & 7);
      n = 4;
    }
    else
    {
      *p_unicode_in = -1;
      return false;
    }
    *p_unicode_in = this_utf8_value;
    // Each following byte must match 10xxxxxx and adds 6 bits. For example, C3 A9 gives 3 << 6 +
    // 41 = 233. On a bad byte the function returns false and leaves the partial value in the
    // output. The buffer must hold n bytes.
    for (int index = 1; index < n; index++)
    {
      if ((c_utf8_in[index] & 192) != 128)
      {
        return false;
      }
      *p_unicode_in = *p_unicode_in << 6;
      *p_unicode_in = *p_unicode_in + (c_utf8_in[index] & 63);
    }
    return true;
  }
  internal static sbyte* UnicodeToUtf8(int c_in, sbyte* c_utf8_in)
  {
    // Code points up to 127 are written as one byte followed by a terminator.
    if (c_in <= 127)
    {
      c_utf8_in[0] = (sbyte)c_in;
      c_utf8_in[1] = 0;
      return c_utf8_in;
    }
    int n;
    int base_byte;
    if (c_in <= 2047)
    {
      n = 2;
      base_byte = 192;
    }
    else if (c_in <= 65535)
    {
      n = 3;
      base_byte = 224;
    }
    else
    {
      n = 4;
      base_byte = 240;
    }
    // The terminator goes at index n, so the buffer needs n+1 bytes, at most 5. Continuation bytes
    // are filled from the last one backwards, taking 6 bits each.
    c_utf8_in[n] = 0;
    for (int index = n - 1; index >= 1; index--)
    {
      c_utf8_in[index] = (sbyte)(c_in & 63 | 128);
      c_in = c_in >> 6;
    }
    // ~base_byte >> 1 masks the bits left for the lead byte. For 233 the low byte becomes A9, c
    // becomes 3, and 3 & -97 | 192 gives 195, which is C3.
    c_utf8_in[0] = (sbyte)(c_in & ~base_byte >> 1 | base_byte);
    return c_utf8_in;
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsValidUtf8Start(sbyte* c_utf8_in)
  {
    // The second byte is always read, so two readable bytes are required even for ASCII.
    byte x = (byte)c_utf8_in[0];
    byte y = (byte)c_utf8_in[1];
    // Accepts only leads that start well-formed UTF-8. C0, C1 and F5 and above are excluded. The
    // second byte is limited after E0 and F0 to reject overlong forms, after ED to reject
    // surrogates, and after F4 to stay at or below U+10FFFF.
    return x <= 127
      || (x >= 194 && x <= 223)
      || (x == 224 && y >= 160 && y <= 191)
      || (x >= 225 && x <= 236)
      || (x == 237 && y >= 128 && y <= 159)
      || (x >= 238 && x <= 239)
      || (x == 240 && y >= 144 && y <= 191)
      || (x >= 241 && x <= 243)
      || (x == 244 && y >= 128 && y <= 143);
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsNameStartChar(int c_in)
  {
    // Every code above 127 counts as a name-start character. Below that, only letters, '_' (95)
    // and ':' (58) count.
    return !(c_in <= 127 && isalpha(c_in) == 0 && c_in != 95 && c_in != 58);
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsNameChar(int c_in)
  {
    // Name characters add digits, '.' (46) and '-' (45) to the start set. IsNcNameChar then
    // removes ':'.
    return !(!IsNameStartChar(c_in) && isdigit(c_in) == 0 && c_in != 46 && c_in != 45);
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsNcNameChar(int c_in)
  {
    return c_in != 58 && IsNameChar(c_in);
  }
  internal static void InitGetAsUtf8(lmx.c_get_as_utf8* a)
  {
    *(int*)((byte*)a + 28) = 0;
    *((sbyte*)a + 40) = 0;
    htl((lmx.c_unget_buffer*)((byte*)a + 44));
    *(int*)((byte*)a + 72) = 1;
    *((sbyte*)a + 60) = 0;
    *(int*)((byte*)a + 68) = 0;
  }
  internal static void SetDefaultTranscoderFactory(lmx.c_external_transcoder_factory* r_default_external_transcoder_factory_in)
  {
    // The default factory is one static value shared by every caller. Each getter also has its own
    // factory slot at +32.
    ckm = r_default_external_transcoder_factory_in;
  }
  internal static void ClearDefaultTranscoderFactory()
  {
    ckm = null;
  }
  internal static void SetTranscoderFactory(lmx.c_get_as_utf8* a, lmx.c_external_transcoder_factory* r_default_external_transcoder_factory_in)
  {
    *(int*)((byte*)a + 32) = (int)r_default_external_transcoder_factory_in;
  }
  internal static void ClearTranscoderFactory(lmx.c_get_as_utf8* a)
  {
    *(int*)((byte*)a + 32) = 0;
  }
  internal static int CharToUtf8(lmx.c_get_as_utf8* a, int c_in)
  {
    // U+0085 (133) and U+2028 (8232) are replaced by LF; other code points are encoded into the
    // buffer at +60.
    if (c_in == 133 || c_in == 8232)
    {
      *((sbyte*)a + 60) = 10;
      *((sbyte*)a + 61) = 0;
    }
    else
    {
      UnicodeToUtf8(c_in, (sbyte*)((byte*)a + 60));
    }
    // For multibyte output, +68 points at the second byte as pending output, and the first byte is
    // returned. For 233 the return is 195 and the pointer sits at A9.
    if (*((sbyte*)a + 61) != 0)
    {
      *(int*)((byte*)a + 68) = (int)((byte*)a + 61);
    }
    else
    {
      *(int*)((byte*)a + 68) = 0;
    }
    return *((byte*)a + 60);
  }
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsInRange(sbyte c_in, sbyte lower_c_in, sbyte upper_c_in)
  {
    // Comparing as unsigned bytes makes values of 128 and above sort after ASCII; for example,
    // (sbyte)-62 counts as 194.
    return (byte)c_in >= (byte)lower_c_in && (byte)c_in <= (byte)upper_c_in;
  }
  internal static void ReadUtf8Char(lmx.c_get_as_utf8* a, int first_c_in, sbyte* c_utf8_in)
  {
    c_utf8_in[0] = (sbyte)first_c_in;
    int expected_n;
    // The lead byte sets the total length, including 5- and 6-byte forms. The buffer needs
    // expected_n+1 bytes, up to 7.
    if (first_c_in >= 252)
    {
      expected_n = 6;
    }
    else if (first_c_in >= 248)
    {
      expected_n = 5;
    }
    else if (first_c_in >= 240)
    {
      expected_n = 4;
    }
    else if (first_c_in >= 224)
    {
      expected_n = 3;
    }
    else if (first_c_in >= 192)
    {
      expected_n = 2;
    }
    else
    {
      expected_n = 1;
    }
    int c = 0;
    int index;
    for (index = 1; index < expected_n; index++)
    {
      c = htz(a);
      c_utf8_in[index] = (sbyte)c;
    }
    c_utf8_in[index] = 0;
    // c holds the last value htz returned; when it is -1 the result is emptied. The C2 85 and E2
    // 80 A8 sequences collapse to LF, matching CharToUtf8.
    if (expected_n > 1 && c == -1)
    {
      c_utf8_in[0] = 0;
    }
    else if (c_utf8_in[0] == -62 && c_utf8_in[1] == -123 || c_utf8_in[0] == -30 && c_utf8_in[1] == -128 && c_utf8_in[2] == -88)
    {
      c_utf8_in[0] = 10;
      c_utf8_in[1] = 0;
    }
    // Any lead not allowed by IsValidUtf8Start, including every 5- and 6-byte lead, empties the
    // result.
    if (!IsValidUtf8Start(c_utf8_in))
    {
      c_utf8_in[0] = 0;
    }
  }
  internal static int GetChar(lmx.c_get_as_utf8* a)
  {
    int i = ics(a);
    // An LF right after a CR is skipped so CRLF yields one LF. The raw character is saved at +40,
    // so a CR is stored as 13 before it is turned into LF. For example, "a\r\nb" returns a, LF, b
    // and raises the line count once.
    if (i == 10 && *((sbyte*)a + 40) == 13)
    {
      i = ics(a);
    }
    *((sbyte*)a + 40) = (sbyte)i;
    if (i == 13)
    {
      i = 10;
    }
    if (i == 10)
    {
      *(int*)((byte*)a + 72) = *(int*)((byte*)a + 72) + 1;
    }
    return i;
  }
  internal static int GetWithEntities(lmx.c_get_with_entities* a)
  {
    // With an empty stack at +80 the getter is read directly. The cast relies on
    // c_get_with_entities starting with a c_get_as_utf8 layout.
    if (ilw((std.ik*)((byte*)a + 80)))
    {
      return GetChar((lmx.c_get_as_utf8*)a);
    }
    // Pops top entries for as long as hun returns true for them. A remaining entry supplies the
    // character through hul; otherwise reading falls back to GetChar.
    while (!ilw((std.ik*)((byte*)a + 80)) && hun(ilu((std.ik*)((byte*)a + 80))))
    {
      ilt((std.ik*)((byte*)a + 80));
    }
    return !ilw((std.ik*)((byte*)a + 80)) ? hul(ilu((std.ik*)((byte*)a + 80))) : GetChar((lmx.c_get_as_utf8*)a);
  }
}

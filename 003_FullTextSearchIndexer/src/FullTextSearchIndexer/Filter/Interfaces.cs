/*
 * Declares the managed side of the Windows IFilter COM contract, which pulls plain text out of
 * documents: the class-factory and filter interfaces, the flag and break-type enums, and the chunk
 * and property structs they marshal. The IFilter protocol expects Init first. After that the
 * caller alternates GetChunk and GetText calls on the current chunk. The structs declare their
 * fields in the native order so that marshalling matches the unmanaged layout, so reordering them
 * would corrupt the data read back.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace FullTextSearchIndexer.Filter
{
    /// <summary>
    /// Bit flags that say whether a chunk carries text, a property value, or a value that the
    /// filter keeps ownership of.
    /// </summary>
    public enum CHUNKSTATE
    {
        CHUNK_TEXT = 0x1,
        CHUNK_VALUE = 0x2,
        CHUNK_FILTER_OWNED_VALUE = 0x4
    }

    /// <summary>
    /// Gives the reason a chunk is separated from the previous one: no break, end of word,
    /// sentence, paragraph or chapter, numbered 0 to 4 in that order.
    /// </summary>
    public enum CHUNK_BREAKTYPE
    {
        CHUNK_NO_BREAK = 0,
        CHUNK_EOW = (CHUNK_NO_BREAK + 1),
        CHUNK_EOS = (CHUNK_EOW + 1),
        CHUNK_EOP = (CHUNK_EOS + 1),
        CHUNK_EOC = (CHUNK_EOP + 1)
    }

    [Flags]
    internal enum IFILTER_FLAGS
    {
        IFILTER_FLAGS_OLE_PROPERTIES = 1
    }

    /// <summary>
    /// Options for Init, OR-ed together; each member is a single bit, and NONE requests default
    /// behaviour.
    /// </summary>
    [Flags]
    internal enum IFILTER_INIT
    {
        NONE = 0x00,
        CANON_PARAGRAPHS = 0x01,
        HARD_LINE_BREAKS = 0x02,
        CANON_HYPHENS = 0x04,
        CANON_SPACES = 0x08,
        APPLY_INDEX_ATTRIBUTES = 0x10,
        APPLY_CRAWL_ATTRIBUTES = 0x100,
        APPLY_OTHER_ATTRIBUTES = 0x20,
        INDEXING_ONLY = 0x40,
        SEARCH_LINKS = 0x80,
        FILTER_OWNED_VALUE_OK = 0x200,
    }

    [ComVisible(false)]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000001-0000-0000-C000-000000000046")]
    internal interface IClassFactory
    {
        void CreateInstance(
            [MarshalAs(UnmanagedType.Interface)] object pUnkOuter,
            ref Guid refiid,
            [MarshalAs(UnmanagedType.Interface)] out object ppunk);
        void LockServer(bool fLock);
    }

    [Guid("89BCB740-6119-101A-BCB7-00DD010655AF"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    ComImport]
    internal interface IFilter
    {
        /// <summary>
        /// PreserveSig makes each call return the raw HRESULT instead of throwing, so failure codes
        /// and end-of-data statuses arrive as return values that the caller has to check.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IFilterReturnCode Init(IFILTER_INIT grfFlags, int cAttributes, IntPtr aAttributes, out IFILTER_FLAGS pdwFlags);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        IFilterReturnCode GetChunk(out STAT_CHUNK pStat);

        /// <summary>
        /// pcwcBuffer goes in as the capacity of awcBuffer in UTF-16 units and comes back as the
        /// number of units actually written.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IFilterReturnCode GetText(ref UInt32 pcwcBuffer,
            [MarshalAs(UnmanagedType.LPArray), Out] ushort[] awcBuffer);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetValue(ref IntPtr PropVal);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int BindRegion(ref FILTERREGION origPos, ref Guid riid, ref object ppunk);
    }

    internal struct FILTERREGION
    {
        public int idChunk;
        public int cwcStart;
        public int cwcExtent;
    }

    public struct FULLPROPSPEC
    {
        public Guid guidPropSet;
        public PROPSPEC psProperty;
    }

    /// <summary>
    /// ulKind selects which member the union in propidOrLpwstr holds: a numeric property id or a
    /// pointer to a wide string.
    /// </summary>
    public struct PROPSPEC
    {
        public uint ulKind;
        /// <summary>PROPID と LPOLESTR の共用体（ポインタ幅）</summary>
        public IntPtr propidOrLpwstr;
    }

    public struct STAT_CHUNK
    {
        public int idChunk;
        public CHUNK_BREAKTYPE breakType;
        public CHUNKSTATE flags;
        public int locale;
        public FULLPROPSPEC attribute;
        public int idChunkSource;
        public int cwcStartSource;
        public int cwcLenSource;
    }

    /// <summary>
    /// Only these two success codes are named; any other HRESULT still comes back as an unnamed
    /// uint value. FILTER_S_LAST_TEXT marks the last text of the current chunk.
    /// </summary>
    public enum IFilterReturnCode : uint
    {
        S_OK = 0,
        FILTER_S_LAST_TEXT = 0x00041709
    }
}

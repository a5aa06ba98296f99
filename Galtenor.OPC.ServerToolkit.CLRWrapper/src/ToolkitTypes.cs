/*
 * Defines the value types and event-argument classes that carry data between an OPC server toolkit
 * and the code that handles its events, plus P/Invoke entry points into kernel32 and ole32.
 * FileTime and Quality wrap the raw 64-bit file time and 16-bit quality code exchanged with native
 * code, and MarshalAs attributes fix their interop sizes. Each EventArgs class takes a request's
 * inputs in its constructor and exposes them read-only. Its settable members (ids, results,
 * EventHandlingError) are the outputs a handler fills in on that same object. The Culture
 * properties turn a raw locale id into a CultureInfo through ConvertDefaultLocale, and Helper
 * copies a Guid into unmanaged memory that the caller must later free.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Galtenor.OPC.ServerToolkit.CLRWrapper
{
    /// <summary>
    /// P/Invoke declarations for the Win32 and COM calls the wrapper uses; the ole32 calls return
    /// an HRESULT as int, where negative values mean failure.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// ConvertDefaultLocale maps the special system-default and user-default ids to a concrete
        /// LCID and returns other ids unchanged; both Culture properties below rely on this before
        /// building a CultureInfo.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint ConvertDefaultLocale(uint locale);

        [DllImport("ole32.dll")]
        public static extern int CoInitializeEx(IntPtr reserved, uint coInit);

        /// <summary>
        /// On success the out cookie identifies the registration, and CoRevokeClassObject needs
        /// that same cookie, so it has to be kept while the class object stays registered.
        /// </summary>
        [DllImport("ole32.dll")]
        public static extern int CoRegisterClassObject(ref Guid clsid,
                                                       [MarshalAs(UnmanagedType.IUnknown)] object classObject,
                                                       uint context, uint flags, out uint cookie);

        [DllImport("ole32.dll")]
        public static extern int CoRevokeClassObject(uint cookie);
    };

    /// <summary>
    /// The cultures that the server supports.
    /// </summary>
    public class CulturesList : List<CultureInfo> { };

    public class ReadItemsArgs : EventArgs { };

    public class WriteItemsArgs : EventArgs { };

    /// <summary>
    /// Wraps a Windows file time, a signed count of 100-nanosecond UTC ticks, in an 8-byte layout
    /// so it can cross to native code unchanged.
    /// </summary>
    public struct FileTime
    {
        [MarshalAs(UnmanagedType.I8)]
        private long m_filetime;

        /// <summary>
        /// Zero ticks; ToDateTime on this value returns the file-time epoch rather than failing, so
        /// test for it with == Unspecified rather than by looking at the date.
        /// </summary>
        public static FileTime Unspecified = new FileTime(0L);

        /// <summary>
        /// ToFileTimeUtc converts local or unspecified-kind times to UTC first and throws
        /// ArgumentOutOfRangeException for dates before the file-time epoch.
        /// </summary>
        public FileTime(DateTime datetime) { m_filetime = datetime.ToFileTimeUtc(); }

        public FileTime(long binary) { m_filetime = binary; }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator!=(FileTime a, FileTime b)
        {
            return (a.m_filetime != b.m_filetime);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator==(FileTime a, FileTime b)
        {
            return (a.m_filetime == b.m_filetime);
        }

        /// <summary>
        /// FromFileTimeUtc throws ArgumentOutOfRangeException for a negative tick count or one
        /// beyond DateTime.MaxValue.
        /// </summary>
        public DateTime ToDateTime()
        {
            return DateTime.FromFileTimeUtc(m_filetime);
        }

        public long ToInt64()
        {
            return m_filetime;
        }
    };

    /// <summary>
    /// Identifies one item by a tag id plus two pointer-sized slots; the IntPtr fields keep the
    /// native layout, and the int properties below are the managed view of them.
    /// </summary>
    public struct ItemId
    {
        public int TagId;
        public IntPtr UserIdPtr;
        public IntPtr AccessPathIdPtr;

        /// <summary>
        /// Set-then-get round-trips any int, but if UserIdPtr was filled elsewhere with a value
        /// outside Int32 range, ToInt32 throws OverflowException in a 64-bit process.
        /// </summary>
        public int UserId
        {
            get { return UserIdPtr.ToInt32(); }
            set { UserIdPtr = new IntPtr(value); }
        }

        /// <summary>
        /// The same round-trip rule as UserId applies to AccessPathIdPtr.
        /// </summary>
        public int AccessPathId
        {
            get { return AccessPathIdPtr.ToInt32(); }
            set { AccessPathIdPtr = new IntPtr(value); }
        }
    };

    /// <summary>
    /// Holds a 16-bit quality code laid out as in the table below: limit bits, quality and
    /// substatus bits, then a vendor byte on top. The properties edit one field in place without
    /// disturbing the others.
    /// </summary>
    [Serializable]
    public struct Quality
    {
        /// <summary>
        /// The field is stored signed but marshalled as two bytes; every conversion to and from
        /// UInt16 reinterprets the same bits without changing them.
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        private Int16 m_code;

        public static Quality Bad = new Quality(QualityBits.bad);
        public static Quality Good = new Quality(QualityBits.good);
        /// <summary>
        /// 0xFFFF is held as -1 in the signed field, and Code still returns 0xFFFF. Its low byte
        /// has both 0xC0 bits set, so IsBad, IsUncertain and IsGood classify it like any code with
        /// those bits set.
        /// </summary>
        public static Quality Unspecified = new Quality((UInt16)0xFFFF);

        public Quality(UInt16 code)
        {
            // In the default unchecked context, codes above 0x7FFF become negative here; e.g.
            // 0x80C0 is stored as -32576, and Code reads it back as 0x80C0.
            m_code = (Int16)code;
        }

        public Quality(QualityBits quality)
        {
            m_code = (Int16)quality;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator!=(Quality a, Quality b)
        {
            return (a.m_code != b.m_code);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator==(Quality a, Quality b)
        {
            return (a.m_code == b.m_code);
        }

        public LimitBits LimitStatus
        {
            get { return (LimitBits)(m_code & (Int32)QualityMasks.limitMask); }
            // & binds tighter than |, so this clears the limit bits and then ORs the new value in,
            // leaving the quality and vendor bits as they were.
            set { m_code = (Int16)(m_code & ~(Int32)QualityMasks.limitMask | (Int32)value); }
        }

        public QualityBits QualityStatus
        {
            get { return (QualityBits)(m_code & (Int32)QualityMasks.qualityMask); }
            // Uses the same clear-then-OR pattern as LimitStatus, applied to the quality mask.
            set { m_code = (Int16)(m_code & ~(Int32)QualityMasks.qualityMask | (Int32)value); }
        }

        public Byte VendorStatus
        {
            // Write-only: after the vendor-mask bits are cleared, the byte is shifted into bits
            // 8-15, so 0xAB is ORed in as 0xAB00. Bytes of 0x80 and above make m_code negative,
            // but Code still returns the right bits.
            set { m_code = (Int16)(m_code & ~(Int32)QualityMasks.vendorMask | (value << 8)); }
        }

        public UInt16 Code
        {
            get { return (UInt16)m_code; }
            set { m_code = (Int16)value; }
        }

        // from the OPC DA specification (27 March 2008 Release Candidate 1) 
        // appendix A
        // 
        // For manageability, it is recommended that these bits be grouped into 
        // generic categories as defined in the following table.
        // +-------------+---------------------+
        // | Quality Bit | Generic Category    |
        // +------+------+---------------------+
        // | Mask |  Hex |                     |
        // |------+------+---------------------|
        // | 0xC0 | 0x00 | Bad                 |
        // | 0xC0 | 0x40 | Uncertain           |
        // | 0xC0 | 0x80 | (Not Used)          |
        // | 0xC0 | 0xC0 | Good                |
        // | 0x3C | 0x04 | Configuration Error |
        // | 0x3C | 0x08 | Not Connected       |
        // | 0x3C | 0x0C | Device Failure      |
        // | 0x3C | 0x10 | Sensor Failure      |
        // | 0x3C | 0x14 | Last Known Value    |
        // | 0x3C | 0x18 | Comm Failure        |
        // | 0x3C | 0x1C | Out of Service      |
        // | 0x3C | 0x20 | Waiting For Initial |
        // | 0x3C | 0x24 | (Reserved)          |
        // | 0x3C | 0x28 | (Reserved)          |
        // | 0x3C | 0x2C | (Reserved)          |
        // | 0x3C | 0x30 | (Reserved)          |
        // | 0x3C | 0x34 | (Reserved)          |
        // | 0x3C | 0x38 | (Reserved)          |
        // | 0x3C | 0x3C | (Reserved)          |
        // | 0x03 | 0x00 | Non-Specific        |
        // | 0x03 | 0x01 | Constant            |
        // | 0x03 | 0x02 | Reserved            |
        // | 0x03 | 0x03 | Reserved            |
        // +------+------+---------------------+
        // 
        // In addition, the left-most 8 bits can be used to define
        // vendor-specific status codes.

        public bool IsBad
        {
            // Tests only bits 6-7 through the literal 0xC0, so limit, substatus and vendor bits
            // never affect the result; e.g. 0x1234 masks to 0x00. U1 marshals the bool as one byte
            // for interop callers rather than as a four-byte BOOL.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return ((m_code & 0xC0) == (Int32)QualityBits.bad); }
        }

        public bool IsUncertain
        {
            // Uses the same two-bit test as IsBad, compared against the uncertain category.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return ((m_code & 0xC0) == (Int32)QualityBits.uncertain); }
        }

        public bool IsGood
        {
            // Uses the same two-bit test, compared against the good category.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return ((m_code & 0xC0) == (Int32)QualityBits.good); }
        }
    };

    public class Helper
    {
        public static IntPtr GuidToHGlobal(Guid guid)
        {
            // Allocates 16 unmanaged bytes and copies in Guid.ToByteArray, whose byte order
            // matches a native GUID struct. The caller owns the block and must free it with
            // Marshal.FreeHGlobal. AllocHGlobal throws OutOfMemoryException if allocation fails.
            IntPtr ptr = Marshal.AllocHGlobal(16);
            Marshal.Copy(guid.ToByteArray(), 0, ptr, 16);
            return ptr;
        }
    };

    /// <summary>
    /// Carries the aggregation flag and client id of a request to create a server instance;
    /// ClientId and EventHandlingError are writable, so those are what a handler can change on the
    /// shared object.
    /// </summary>
    public class BeforeCreateInstanceArgs : EventArgs
    {
        private bool m_aggregating;
        private int m_clientid;
        /// <summary>
        /// Starts as Ok and stays Ok unless a handler assigns a different code.
        /// </summary>
        private ErrorCodes m_handling_error = ErrorCodes.Ok;
        
        public BeforeCreateInstanceArgs([MarshalAs(UnmanagedType.U1)] bool aggregating, int clientid) : base()
        {
            m_aggregating = aggregating;
            m_clientid = clientid;
        }

        public bool Aggregating
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_aggregating; }
        }
        
        public int ClientId
        {
            get { return m_clientid; }
            set { m_clientid = value; }
        }
        
        public ErrorCodes EventHandlingError
        {
            get { return m_handling_error; }
            set { m_handling_error = value; }
        }
    };

    public class CreateInstanceArgs : EventArgs
    {
        private int m_clientid;

        public CreateInstanceArgs(int clientid) : base() { m_clientid = clientid; }

        public int ClientId { get { return m_clientid; } }
    };

    public class DestroyInstanceArgs : EventArgs
    {
        private int m_clientid;

        public DestroyInstanceArgs(int clientid) : base() { m_clientid = clientid; }

        public int ClientId { get { return m_clientid; } }
    };

    public class LockArgs : EventArgs
    {
        public LockArgs() : base() { }
    };

    public class UnlockArgs : EventArgs
    {
        public UnlockArgs() : base() { }
    };

    public class ServerReleasedArgs : EventArgs
    {
        private bool m_suspend;

        /// <summary>
        /// The suspend flag is writable as well, so a handler can change it on the same object it
        /// receives.
        /// </summary>
        public ServerReleasedArgs([MarshalAs(UnmanagedType.U1)]bool suspend) : base() { m_suspend = suspend; }

        public bool Suspend
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_suspend; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_suspend = value; }
        }
    };

    /// <summary>
    /// Carries one data update as separate arrays for ids, values, qualities, timestamps and
    /// errors. The constructor keeps the caller's arrays by reference, so writing an element
    /// through these getters changes the caller's array.
    /// </summary>
    public class DataUpdateArgs : EventArgs
    {
        private ItemId[] m_tags;
        private Object[] m_values;
        private Quality[] m_qualities;
        private FileTime[] m_timestamps;
        private ErrorCodes[] m_errors;
        private int m_clientResult;
        private int m_clientid;

        public DataUpdateArgs(ItemId[] tags,
                              Object[] values,
                              Quality[] qualities,
                              FileTime[] timestamps,
                              ErrorCodes[] errors,
                              int clientResult,
                              int clientid)
            : base()
        {
            m_tags = tags;
            m_values = values;
            m_qualities = qualities;
            m_timestamps = timestamps;
            m_errors = errors;
            m_clientResult = clientResult;
            m_clientid = clientid;
        }

        public ItemId[] ItemIds
        {
            get { return m_tags; }
        }

        public Object[] Values
        {
            get { return m_values; }
        }

        public Quality[] Qualities
        {
            get { return m_qualities; }
        }

        public FileTime[] Timestamps
        {
            get { return m_timestamps; }
        }

        public ErrorCodes[] Errors
        {
            get { return m_errors; }
        }

        public int Count
        {
            // Reads only the ids array, so a null tags array makes this throw
            // NullReferenceException.
            get { return m_tags.Length; }
        }

        public ErrorCodes ClientResult
        {
            // Stored as a raw int and cast on read, so any int comes back even if ErrorCodes names
            // no member for it.
            get { return (ErrorCodes)m_clientResult; }
        }

        public int ClientId
        {
            get { return m_clientid; }
        }
    };

    public class ActivateItemsArgs : EventArgs
    {
        private ItemId[] m_tags;

        public ActivateItemsArgs(ItemId[] tags) : base() { m_tags = tags; }

        public ItemId[] ItemIds
        {
            get { return m_tags; }
        }

        public int Count
        {
            // The array is held by reference, and a null tags array makes Count throw
            // NullReferenceException.
            get { return m_tags.Length; }
        }
    };

    public class DeactivateItemsArgs : EventArgs
    {
        private ItemId[] m_tags;

        public DeactivateItemsArgs(ItemId[] tags) : base() { m_tags = tags; }

        public ItemId[] ItemIds
        {
            get { return m_tags; }
        }

        public int Count
        {
            // Same as ActivateItemsArgs.Count: held by reference, and it throws on a null tags
            // array.
            get { return m_tags.Length; }
        }
    };

    public class GetErrorStringArgs : EventArgs
    {
        private int m_errorcode;
        private int m_lcid;
        private string m_errorstring;
        private int m_clientid;
        private ErrorCodes m_handling_error = ErrorCodes.Ok;

        public GetErrorStringArgs(int errorcode, int lcid, int clientid) : base()
        {
            m_errorcode = errorcode;
            m_lcid = lcid;
            // RequestedErrorString stays null until a handler supplies the text.
            m_errorstring = null;
            m_clientid = clientid;
        }

        public int RequestedErrorCode
        {
            get { return m_errorcode; }
        }
       
        public int ClientId
        {
            get { return m_clientid; }
        }

        public string RequestedErrorString
        {
            get { return m_errorstring; }
            set { m_errorstring = value; }
        }

        public CultureInfo Culture
        {
            // Each call builds a new CultureInfo. ConvertDefaultLocale first resolves the
            // default-locale ids, then useUserOverride false ignores the user's custom regional
            // settings. An LCID the system does not know throws CultureNotFoundException.
            get { return new CultureInfo((int)NativeMethods.ConvertDefaultLocale((uint)m_lcid), false); }
        }

        public int Locale
        {
            // Returns the raw id as received, before any default-locale conversion.
            get { return m_lcid; }
        }

        public ErrorCodes EventHandlingError
        {
            get { return m_handling_error; }
            set { m_handling_error = value; }
        }
    };

    public class QueryLocalesArgs : EventArgs
    {
        private CulturesList m_cultures;
        private ErrorCodes m_handling_error = ErrorCodes.Ok;
       
        /// <summary>
        /// The list is stored by reference, so adding to Cultures fills the caller's list, while
        /// the setter swaps in a different list object.
        /// </summary>
        public QueryLocalesArgs(CulturesList cultures) : base() { m_cultures = cultures; }
        
        public CulturesList Cultures 
        {
            get { return m_cultures; }
            set { m_cultures = value; }
        }

        public ErrorCodes EventHandlingError
        {
            get { return m_handling_error; }
            set { m_handling_error = value; }
        }
    };

    public class BrowseAccessPathsArgs : EventArgs
    {
        private string m_itemid;
        private string[] m_paths;
        private int m_clientid;
        private ErrorCodes m_handling_error = ErrorCodes.Ok;

        public BrowseAccessPathsArgs(string itemid, int clientid) : base()
        {
            m_itemid = itemid;
            m_clientid = clientid;
        }

        public int ClientId
        {
            get { return m_clientid; }
        }

        public string TagName
        {
            get { return m_itemid; }
        }

        public string[] AccessPaths
        {
            // AccessPaths is null until a handler assigns an array.
            get { return m_paths; }
            set { m_paths = value; }
        }

        public ErrorCodes EventHandlingError
        {
            get { return m_handling_error; }
            set { m_handling_error = value; }
        }
    };

    public class QueryItemArgs : EventArgs
    {
        private string m_itemid;
        private string m_accpath;
        private int m_clientid;
        private Int16 m_reqtype;
        private bool m_additem;
        /// <summary>
        /// TagId and AccessPathId start at 0 and are writable, so they keep 0 unless a handler
        /// assigns ids for the queried tag and path.
        /// </summary>
        private int m_tagid = 0;
        private int m_accpathid = 0;
        private ErrorCodes m_handling_error = ErrorCodes.Ok;

        public QueryItemArgs(string itemid,
                             string accpath,
                             Int16 reqtype,
                             [MarshalAs(UnmanagedType.U1)] bool additem,
                             int clientid)
            : base()
        {
            m_itemid = itemid;
            m_accpath = accpath;
            m_reqtype = reqtype;
            m_additem = additem;
            m_clientid = clientid;
        }

        public int ClientId
        {
            get { return m_clientid; }
        }

        public string TagName
        {
            get { return m_itemid; }
        }

        public string AccessPath
        {
            get { return m_accpath; }
        }

        public bool CreateTag
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_additem; }
        }

        public Int16 DataType
        {
            // Returns the requested data type as the 16-bit code it was passed in, unchanged.
            get { return m_reqtype; }
        }

        public int TagId
        {
            get { return m_tagid; }
            set { m_tagid = value; }
        }

        public int AccessPathId
        {
            get { return m_accpathid; }
            set { m_accpathid = value; }
        }

        public ErrorCodes EventHandlingError
        {
            get { return m_handling_error; }
            set { m_handling_error = value; }
        }
    };

    public class ReadPropertiesArgs : EventArgs
    {
        private ItemId m_tag;
        private int[] m_propids;
        private int m_lcid;
        private int m_clientid;
        private ErrorCodes m_handling_error = ErrorCodes.Ok;
        private object[] m_values;
        private ErrorCodes[] m_errors;

        public ReadPropertiesArgs(ItemId tag, int[] propids, ErrorCodes[] errs, int lcid, int clientid) : base()
        {
            m_tag = tag;
            m_propids = propids;
            m_lcid = lcid;
            m_clientid = clientid;
            // The errors array is the caller's and is not copied, so entries written through
            // Errors land in it directly.
            m_errors = errs;
            // Gives one null slot per requested property id, so Values[i] lines up with
            // Properties[i]; a null propids throws NullReferenceException here.
            m_values = new Object[propids.Length];
            // Field initializers run before the constructor body, so this overrides the Ok
            // initializer, and these args start with EventHandlingError set to False.
            this.EventHandlingError = ErrorCodes.False;
        }
       
        public int ClientId
        {
            get { return m_clientid; }
        }

        public CultureInfo Culture
        {
            get { return new CultureInfo((int)NativeMethods.ConvertDefaultLocale((uint)m_lcid), false); }
        }

        public int Locale
        {
            get { return m_lcid; }
        }

        public int[] Properties
        {
            get { return m_propids; }
        }

        public ItemId Item
        {
            get { return m_tag; }
        }

        public int Count
        {
            get { return m_propids.Length; }
        }

        public object[] Values
        {
            get { return m_values; }
        }

        public ErrorCodes[] Errors
        {
            get { return m_errors; }
        }

        public ErrorCodes EventHandlingError
        {
            get { return m_handling_error; }
            set { m_handling_error = value; }
        }
    };
}

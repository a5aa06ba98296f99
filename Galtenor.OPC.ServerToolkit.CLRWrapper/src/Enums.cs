using System;
using System.Collections.Generic;
using System.Linq;

namespace Galtenor.OPC.ServerToolkit.CLRWrapper
{
    #region Enums

    /// <summary>
    /// Describes the access for the item
    /// </summary>
    public enum AccessRights
    {
        /// <summary>
        /// Item cannot be accessed.
        /// </summary>
        noAccess = 0x0,
        /// <summary>
        /// Item can be read.
        /// </summary>
        readable = 0x1,
        /// <summary>
        /// Item can be written.
        /// </summary>
        writable = 0x2,
        /// <summary>
        /// Item can be read or written.
        /// </summary>
        readWritable = 0x3
    }

    /// <summary>
    /// Engineering unit type.
    /// </summary>
    public enum EUType
    {
        /// <summary>
        /// No engineering units.
        /// </summary>
        noEnum = 0x0,
        /// <summary>
        /// Values represent amounts along a measurable range
        /// </summary>
        analog = 0x1,
        /// <summary>
        /// Values represent set of named states
        /// </summary>
        enumerated = 0x2
    }
   
    /// <summary>
    /// Common OPC error codes
    /// </summary>
    public enum ErrorCodes
    {
        /// <summary>
        /// Each code is an HRESULT cast into int. The unchecked cast is needed because values with
        /// the high bit set, such as 0xC0040001, overflow a positive int and would not compile in a
        /// checked context.
        /// </summary>
        InvalidHandle = unchecked((int)0xC0040001),
        BadType = unchecked((int)0xC0040004),
        GroupIsPublic = unchecked((int)0xC0040005),
        BadItemsAccessRights = unchecked((int)0xC0040006),
        UnknownItemId = unchecked((int)0xC0040007),
        InvalidItemId = unchecked((int)0xC0040008),
        InvalidFilter = unchecked((int)0xC0040009),
        UnknownAccessPath = unchecked((int)0xC004000A),
        OutOfRange = unchecked((int)0xC004000B),
        DuplicateName = unchecked((int)0xC004000C),
        /// <summary>
        /// The high bit is clear here, so UnsupportedRate, Clamped and InUse are success codes that
        /// carry a warning rather than failures. Tests of the form code &lt; 0 treat them as
        /// success.
        /// </summary>
        UnsupportedRate = unchecked((int)0x0004000D),
        Clamped = unchecked((int)0x0004000E),
        InUse = unchecked((int)0x0004000F),
        InvalidConfig = unchecked((int)0xC0040010),
        NotFound = unchecked((int)0xC0040011),
        InvalidPropertyId = unchecked((int)0xC0040203),
        DeadbandNotSet = unchecked((int)0xC0040400),
        DeadBandNotSupported = unchecked((int)0xC0040401),
        BufferingNotSupported = unchecked((int)0xC0040402),
        InvalidContinuationPoint = unchecked((int)0xC0040403),
        /// <summary>
        /// QueueOverflow is also a success code, because its high bit is clear.
        /// </summary>
        QueueOverflow = unchecked((int)0x00040404),
        RateNotSet = unchecked((int)0xC0040405),
        NotSupported = unchecked((int)0xC0040406),
        PrivateActive = unchecked((int)0xC0040301),
        LowImpersonation = unchecked((int)0xC0040302),
        LowAuthentication = unchecked((int)0xC0040303),
        // Common error codes.
        Ok = unchecked((int)0x00000000),        
        /// <summary>
        /// False is a success code, since it is not negative. Callers that compare against Ok alone
        /// will treat it as a failure.
        /// </summary>
        False = unchecked((int)0x00000001),        
        Fail = unchecked((int)0x80004005),        
        Abort = unchecked((int)0x80004004),        
        Unexpected = unchecked((int)0x8000FFFF),        
        NotImplemented = unchecked((int)0x80004001),        
        AccessDenied = unchecked((int)0x80070005),        
        OutOfMemory = unchecked((int)0x8007000E),        
        InvalidArguments = unchecked((int)0x80070057),        
    }

    /// <summary>
    /// Masks for extracting data from the bits returned
    /// as part of the quality.
    /// </summary>
    public enum QualityMasks
    {
        /// <summary>
        /// A quality word is read as vendor bits 8-15, quality/substatus bits 2-7 and limit bits
        /// 0-1. For 0x00C1, (q &amp; qualityMask) gives 0xC0 (good) and (q &amp; limitMask) gives
        /// 0x01 (low).
        /// </summary>
        vendorMask = 0xFF00,
        limitMask = 0x0003,
        qualityMask = 0x00FC
    }

    /// <summary>
    /// Quality bit masks.
    /// </summary>
    public enum QualityBits
    {
        /// <summary>
        /// Compare these values against the quality word after it is masked with qualityMask. The
        /// top two bits of the result give the major status: 0x00 is bad, 0x40 is uncertain and
        /// 0xC0 is good.
        /// </summary>
        bad = 0x00,
        badConfigurationError = 0x04,
        badNotConnected = 0x08,
        badDeviceFailure = 0x0C,
        badSensorFailure = 0x10,
        badLastKnownValue = 0x14,
        badCommFailure = 0x18,
        badOutOfService = 0x1C,
        badWaitingForInitialData = 0x20,
        /// <summary>
        /// The uncertain values jump from 0x44 to 0x50, so 0x48 and 0x4C have no names here.
        /// </summary>
        uncertain = 0x40,
        uncertainLastUsableValue = 0x44,
        uncertainSensorNotAccurate = 0x50,
        uncertainEUExceeded = 0x54,
        uncertainSubNormal = 0x58,
        good = 0xC0,
        /// <summary>
        /// 0xD8 is good (0xC0) with substatus bits 0x18 set, so it still passes a test of the form
        /// (q &amp; 0xC0) == 0xC0.
        /// </summary>
        goodLocalOverride = 0xD8
    }

    /// <summary>
    /// Limit bits (setting or limiting).
    /// </summary>
    public enum LimitBits
    {
        /// <summary>
        /// These values occupy only the two bits picked out by limitMask. constant is low | high.
        /// </summary>
        none = 0x00,
        low = 0x01,
        high = 0x02,
        constant = 0x03
    }

    /// <summary>
    /// Constants that can affect behavior of the server.
    /// </summary>
    [Flags]
    public enum ServerOptions
    {
        /// <summary>
        /// No options.
        /// </summary>
        Default = 0,
        /// <summary>
        /// The server will assume that any items not found
        /// in the dictionary will be a base item (indicates
        /// item consistency for leaf nodes)
        /// </summary>
        AssumeChildlessTags = 1,
        /// <summary>
        /// Indicates that the data source does not support any child items.
        /// This indicates item consistencey for all nodes.
        /// </summary>
        ChildlessTags = 2,
        /// <summary>
        /// Indicator that tell the server that the
        /// data provider does not support access paths.
        /// </summary>
        NoAccessPaths = 8,
        /// <summary>
        /// The server joins COM in the multithreaded apartment rather than a single-threaded one.
        /// </summary>
        CoInitMultiThreaded = 16,
        /// <summary>
        /// the [out] BSTRs of this interfaces are  
        /// not  filled in the automation proxy!  
        /// the client will own the Strings and has to free them using SysFreeString. 
        /// </summary>
        FreeStrings = 4096,
        /// <summary>
        /// Indicates that QueryEUInfoItems will always return E_FAIL because
        /// the data provider cannot support it. Indicates item consistency.
        /// </summary>
        ReturnAnyEUInfo = 8192,
        /// <summary>
        /// If set, the server will assume any group to which it's connected will
        /// only connect before the server locks.  This means that it will always
        /// ask for the locale rather then checking first.
        /// </summary>
        GroupCheckLocale = 16384,
        /// <summary>
        /// If set, the server will assume that the group itself will override 
        /// quality on its own.
        /// </summary>
        DefaultOverrideQuality = 16777216,
        /// <summary>
        /// If this is set, then the server will always pass the main object (not an
        /// interface to the main object) in the CreateInstance event args.  Newer
        /// versions of this object will pass in FullGroup objects instead of 
        /// just GroupBase objects and this flag will determine if what comes in is
        /// what went out.
        /// </summary>
        AlwaysDevice = 33554432,
        /// <summary>
        /// This option will configure the server to call the NotifyDataUpdate function
        /// in the event the primary handler cannot send the notifications itself.
        /// </summary>
        NotifyDataUpdates = 67108864
    }

    /// <summary>
    /// Constants for options to the TagItemBase constructor that
    /// profoundly change how the tag will be created in the 
    /// data source.
    /// </summary>
    [Flags]
    public enum TagOptions
    {
        /// <summary>
        /// No options
        /// </summary>
        Default = 0,
        /// <summary>
        /// Indicates that the data type of the tag should never be compared for INFO_DATATYPES (consistency)
        /// </summary>
        DontCompareValues = 512,
        /// <summary>
        /// Indicates that only a child BrowseDown call should be made to the item manager
        /// Leaf nodes will be loaded into the element lists as ItemBase objects and no
        /// BrowseDown calls will be made on these items.
        /// </summary>
        CanonicalOnly = 256,
        /// <summary>
        /// Prevents the native Tag Item from copying the name to its own name property.  
        /// This allows the name to be stored in a structure where the string has been
        /// "pinned" off by interop.  When pinned, the structure should be fixed and not moved.
        /// </summary>
        DontCopyName = 1
    }

    /// <summary>
    /// Standard properties defined in the DA specification.
    /// </summary>
    public enum StandardProperties
    {
        /// <summary>
        /// Each name maps to a fixed numeric property ID. Clients and servers exchange these
        /// numbers, so changing a value breaks interoperability. The members are not listed in
        /// numeric order.
        /// </summary>
        ItemAccessRights = 5,
        AlarmAreaList = 302,
        AlarmQuickHelp = 301,
        RateOfChangeLimit = 311,
        ContactCloseLabel = 106,
        ConditionLogic = 304,
        /// <summary>
        /// IDs 300-313 cover alarm and limit attributes.
        /// </summary>
        ConditionStatus = 300,
        ConsistencyWindow = 605,
        DataFilterValue = 609,
        /// <summary>
        /// IDs 1-8 cover the item's value, quality, timestamp, access rights, scan rate and EU
        /// data. IDs 100-108 cover display and range attributes.
        /// </summary>
        ItemCanonicalDataType = 1,
        Deadband = 306,
        ItemDescription = 101,
        DeviationLimit = 312,
        Dictionary = 603,
        DictionaryID = 601,
        ItemEUInfo = 8,
        ItemEUType = 7,
        EUUnits = 100,
        HiLimit = 308,
        HighEU = 102,
        HighInstrumentRange = 104,
        HiHiLimit = 307,
        LimitExceeded = 305,
        LoLimit = 309,
        LoLoLimit = 310,
        LowEU = 103,
        LowInstrumentRange = 105,
        ContactOpenLabel = 107,
        PrimaryAlarmArea = 303,
        ItemQuality = 3,
        ServerScanRate = 6,
        SoundFile = 313,
        ItemTimestamp = 4,
        ItemTimezone = 108,
        TypeDescription = 604,
        TypeID = 602,
        /// <summary>
        /// IDs 600-609 cover type-system and filtering attributes.
        /// </summary>
        TypeSystemID = 600,
        UnconvertedItemID = 607,
        UnfilteredItemID = 608,
        ItemValue = 2,
        WriteBehavior = 606
    }

    /// <summary>
    /// Server states.
    /// </summary>
    public enum ServerState
    {
        /// <summary>
        /// The numbers are part of the external contract and must not be renumbered. unknown = 0 is
        /// also the default value of an uninitialised ServerState.
        /// </summary>
        unknown = 0,
        running = 1,
        failed = 2,
        noConfig = 3,
        suspended = 4,
        test = 5,
        commFault = 6
    }

    #endregion
}

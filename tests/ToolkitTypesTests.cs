/*
 * Pins the behaviour of the toolkit's small value types: quality code bit fields, the FileTime
 * wrapper, copying a Guid to unmanaged memory and turning locale identifiers into cultures.
 */
using System;
using System.Runtime.InteropServices;
using Galtenor.OPC.ServerToolkit.CLRWrapper;
using Xunit;

public class ToolkitTypesTests
{
    [Fact]
    public void QualityBitsAreSetReadAndClassified()
    {
        Quality quality = Quality.Good;
        quality.LimitStatus = LimitBits.low;
        // Each setter changes only its own bits: the limit sets the low bits, the vendor status
        // then fills the high byte, and a new quality status keeps both.
        Assert.Equal(0x00C1, quality.Code);
        quality.VendorStatus = 0x12;
        Assert.Equal(0x12C1, quality.Code);
        quality.QualityStatus = QualityBits.uncertainEUExceeded;
        Assert.Equal(0x1255, quality.Code);
        Assert.Equal(LimitBits.low, quality.LimitStatus);
        Assert.Equal(QualityBits.uncertainEUExceeded, quality.QualityStatus);

        Assert.True(quality.IsUncertain);
        Assert.False(quality.IsGood || quality.IsBad);
        Assert.True(new Quality(QualityBits.goodLocalOverride).IsGood);
        Assert.True(new Quality(QualityBits.badCommFailure).IsBad);
        Assert.True(Quality.Unspecified.IsGood);
        Assert.Equal(0xFFFF, Quality.Unspecified.Code);
    }

    [Fact]
    public void FileTimeKeepsTheInstantInUtcAndComparesTheHeldValue()
    {
        DateTime local = new DateTime(2026, 12, 13, 10, 30, 0, DateTimeKind.Local);
        FileTime time = new FileTime(local);
        Assert.Equal(DateTimeKind.Utc, time.ToDateTime().Kind);
        Assert.Equal(local.ToUniversalTime(), time.ToDateTime());
        Assert.True(time == new FileTime(time.ToInt64()));
        Assert.True(time != FileTime.Unspecified);
        // Windows file times count from the start of 1601, so a date in 1600 cannot be held and
        // must throw.
        Assert.Throws<ArgumentOutOfRangeException>(() => new FileTime(new DateTime(1600, 1, 1, 0, 0, 0, DateTimeKind.Utc)));
    }

    [Fact]
    public void GuidToHGlobalCopiesTheGuidsBytes()
    {
        Guid guid = Guid.NewGuid();
        IntPtr block = Helper.GuidToHGlobal(guid);
        try
        {
            // The block is read back as a Guid and freed in finally even if the assert fails,
            // since the caller frees what GuidToHGlobal allocates.
            Assert.Equal(guid, Marshal.PtrToStructure<Guid>(block));
        }
        finally
        {
            Marshal.FreeHGlobal(block);
        }
    }

    [Fact]
    public void LocaleIdentifiersBecomeSpecificCultures()
    {
        Assert.Equal("de-DE", new GetErrorStringArgs(0, 0x0407, 0).Culture.Name);
        // A neutral identifier such as 0x0007 must resolve to the same specific culture as 0x0407.
        Assert.Equal("de-DE", new GetErrorStringArgs(0, 0x0007, 0).Culture.Name);
        Assert.Equal("en-US", new GetErrorStringArgs(0, 0x0800, 0).Culture.Name);
        Assert.Equal("de-DE", new ReadPropertiesArgs(new ItemId(), new int[0], new ErrorCodes[0], 0x0007, 0).Culture.Name);
    }
}
